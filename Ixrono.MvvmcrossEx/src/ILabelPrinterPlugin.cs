/*
 * Generic print contract taking a label design, printable lines and a cancellation token; the
 * optional callbacks receive each line's object and an int.
 */
using Ixrono.MvvmcrossEx.Models.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Ixrono.MvvmcrossEx.Plugins
{
    public interface ILabelPrinterPlugin
    {
        Task<bool> Print<TObject>(string labelDesign, List<IPrintable<TObject>> printLines, CancellationToken cancellationToken, Action<TObject, int> beforePrint = null, Action<TObject, int> afterPrint = null);
    }
}
