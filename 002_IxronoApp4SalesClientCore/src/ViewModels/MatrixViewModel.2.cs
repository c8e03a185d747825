using System.Collections.Generic;
using MoreLinq;
using Ixrono.MvvmcrossEx.Core;
using Ixrono.MvvmcrossEx.Commands;
using Ixrono.MvvmcrossEx.Interfaces;
using Ixrono.MvvmcrossEx.Messengers;
using Ixrono.MvvmcrossEx.Services;
using Ixrono.MvvmcrossEx.Visitors;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Services;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Logging;
using MvvmCross.ViewModels;
using Ixrono.MvvmcrossEx.ViewModels;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
	/// <summary>
	/// The quantity defaults to null, so handlers must accept a change that carries items but no
	/// quantity value.
	/// </summary>
	public delegate void MatrixChangedEventHandler(List<Item> items, decimal? quantity = null);
}
