/*
 * Declares the handler for a matrix change, carrying the items involved and a nullable quantity
 * that defaults to null.
 */
using System.Collections.Generic;
using Ixrono.MvvmcrossEx.Core;
using Ixrono.MvvmcrossEx.Interfaces;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Services;
using Ixrono.App4Sales.Client.Models;
using MvvmCross.ViewModels;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
	public delegate void MatrixChangedEventHandler(List<Item> items, decimal? quantity = null);
}
