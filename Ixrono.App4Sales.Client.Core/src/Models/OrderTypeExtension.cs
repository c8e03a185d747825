/*
 * Holds a named quantity of one item for an order type and notifies bindings whenever it changes.
 * Plus and Minus step the quantity through the Add and Minus extensions, using the settings
 * service and the item's purchase package size.
 */
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Models;

namespace Ixrono.App4Sales.Client.Core.Models
{
	public class OrderTypeExtension : NotifyPropertyChanged
	{
		#region Constructors

		private readonly ISettingsService _settingsService;

		private readonly Item _item;

		public OrderTypeExtension(ISettingsService settingsService, Item item)
		{
			_settingsService = settingsService;
			_item = item;
		}

		#endregion

		#region Public properties & methods

		public string Name { get; set; }
		public void Minus()
		{
			Quantity = Quantity.Minus(_settingsService, _item.PurchasePackageSize);
		}

		private decimal _quantity;
		public decimal Quantity
		{
			get => _quantity;
			set
			{
				_quantity = value;
				// This is raised on every set, even when the value is the same.
				RaisePropertyChanged(() => Quantity);
			}
		}

		public void Plus()
		{
			Quantity = Quantity.Add(_settingsService, _item.PurchasePackageSize);
		}

		#endregion

		#region Overridden methods

		public override string ToString()
		{
			return $"{Name} | Q: {Quantity} | I: {_item.ItemCode}";
		}

		#endregion

	}
}
