/*
 * Defines a view model that adds no state or behaviour to what A4SViewModelBase already supplies.
 */
using MvvmCross.ViewModels;

using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Core.Extensions;
using MvvmCross;
using Ixrono.App4Sales.Client.Core.Interfaces;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
	public class AboutViewModel : A4SViewModelBase
	{
		public AboutViewModel() { }
    }
}
