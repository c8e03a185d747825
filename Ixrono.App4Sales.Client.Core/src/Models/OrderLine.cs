/*
 * Represents one order line whose prices, discounts and display strings are computed again on
 * every read. Services are resolved once through the MvvmCross container. Currency and customer
 * fall back to the order service when the line has none. LinePrice is reduced by the combined line
 * and order discount to give Price, and Price times Quantity gives Total. Column-tagged properties
 * feed export, and JsonIgnore keeps the computed values out of serialized lines.
 */
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using MvvmCross;
using Newtonsoft.Json;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Attributes;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.App4Sales.Client.Models.Interfaces;
using System;

namespace Ixrono.App4Sales.Client.Core.Models
{
    public class OrderLine : OrderLineBase, IOrderLine, ISelectable
	{
		/// <summary>
		/// These statics are resolved when the type is first used, so the three services must
		/// already be registered before any OrderLine is created or deserialized.
		/// </summary>
		private static IOrderService _orderService = Mvx.IoCProvider.Resolve<IOrderService>();
		private static ISettingsService _settingsService = Mvx.IoCProvider.Resolve<ISettingsService>();
		private static IItemService _itemService = Mvx.IoCProvider.Resolve<IItemService>();

		private string _currencySymbol;
		private Customer _customer;

		#region Calculated properties

		/// <summary>
		/// Discount ratio calculated between CustomerPriceWithoutDiscount and Price
		/// </summary>
		[JsonIgnore]
		public decimal? CalculatedDiscount
		{
			get
			{
				// This guard avoids dividing by zero. Otherwise, with a customer price of 50 and a
				// Price of 40, the result is (10 * 100) / 50 = 20.
				if (CustomerPriceWithoutDiscount == 0)
					return 0;

				// formule: (customer price - price) * 100 / customer price
				return ((CustomerPriceWithoutDiscount - Price) * 100) / CustomerPriceWithoutDiscount;
			}
		}

		[JsonIgnore]
		public string CurrencySymbol
		{
			get
			{
				if (!string.IsNullOrEmpty(_currencySymbol))
					return _currencySymbol;

				return _orderService.CurrencySymbol;
			}
			set => _currencySymbol = value;
		}

		[JsonIgnore]
		public Customer Customer
		{
			get
			{
				if (_customer != null)
					return _customer;

				return _orderService.Customer;
			}
			set => _customer = value;
		}

		#endregion

		#region Public properties

		public decimal Quantity { get; set; }
		public decimal? CustomPrice { get; set; }
		public decimal? CustomDiscount { get; set; }
		public ChangeStatus ChangeStatus { get; set; }

		#endregion

		#region Extra properties for calculated or availability

		[JsonIgnore]
		public bool IsSelected { get; set; }

		[JsonIgnore]
		public decimal CustomerPrice => _orderService.GetCustomerPrice(Item, true, Customer);

		[JsonIgnore]
		public decimal CustomerPriceWithoutDiscount => _orderService.GetCustomerPrice(Item, false, Customer);

		[JsonIgnore]
		public decimal CustomerDiscount
		{
			get
			{
				// Item must be set. Items that do not accept the default discount get 0, whatever
				// the customer's discount is.
				if (!Item.AcceptsDefaultDiscount)
					return 0;
				return Customer?.Discount ?? 0;
			}
		}

		[JsonIgnore]
		public decimal LinePrice => CustomPrice ?? CustomerPriceWithoutDiscount;

		[JsonIgnore]
		public decimal LineDiscountWithOrderDiscount
		{
			get
			{
				var result = CustomDiscount ?? CustomerDiscount;
				// A zero or missing order discount leaves the line discount unchanged.
				if (OrderDiscount != null && OrderDiscount != 0)
				{
					// The order discount applies only to what remains after the line discount. For
					// example, a line discount of 10 and an order discount of 5 give 10 + 5 * 0.9
					// = 14.5.
					result += OrderDiscount.Value * ((100 - result) / 100);
				}
				return result;
			}
		}

		[JsonIgnore]
		public decimal LineDiscount => CustomDiscount ?? CustomerDiscount;

		/// <summary>
		/// With a LinePrice of 20 and a combined discount of 14.5, this gives 0.2 * 85.5 = 17.1.
		/// </summary>
		[JsonIgnore]
		public decimal Price => (LinePrice / 100) * (100 - LineDiscountWithOrderDiscount);

		[JsonIgnore]
		public decimal? OrderDiscount { get; set; }

		[JsonIgnore]
		public decimal Total => Quantity * Price;

		#endregion

		#region Fields for export

		[Column("DeliveryDate")]
		public DateTime? DeliveryDate { get; set; }
		[Column("Instruction")]
		public string Instruction { get; set; }

		[JsonIgnore]
		[Column("ItemDescription")]
		public string Description => _itemService.GetItemDescription(Item.Descriptions, Item.Description, Customer?.LanguageCode);

		[JsonIgnore]
		[Column("ProductImage")]
		public string PictureId => Item?.PictureId;

		[JsonIgnore]
		[Column("EanCode")]
		public string EanCode => Item?.EanCode;

		[JsonIgnore]
		[Column("Itemcode")]
		public string ItemCode => Item?.ItemCode;

		[JsonIgnore]
		[Column("CustomerPrice")]
		public string DisplayPrice
		{
			get
			{
				var price = Price;
				// The price including VAT is worked out with the order service's customer, not
				// with this line's Customer property.
				if (_settingsService.CatalogSettings.ShowPricesIncludingVat)
					price = price.GetPriceIncl(_orderService.Customer, Item.VatPercentage);

				// Trim drops the leading space when there is no currency symbol, so the result is
				// "17.10" rather than " 17.10".
				return (CurrencySymbol + " " + price.ToString("N2")).Trim();
			}
		}

		[JsonIgnore]
		[Column("Total")]
		public string DisplayTotal
		{
			get
			{
				var total = Total;
				if (_settingsService.CatalogSettings.ShowPricesIncludingVat)
					total = total.GetPriceIncl(_orderService.Customer, Item.VatPercentage);

				return (CurrencySymbol + " " + total.ToString("N2")).Trim();
			}
		}

		[JsonIgnore]
		[Column("OldPrice")]
		public string DisplayCustomerPriceWithoutDiscount
		{
			get
			{
				var price = CustomerPriceWithoutDiscount;
				if (_settingsService.CatalogSettings.ShowPricesIncludingVat)
					price = price.GetPriceIncl(_orderService.Customer, Item.VatPercentage);

				return (CurrencySymbol + " " + price.ToString("N2")).Trim();
			}
		}

		[JsonIgnore]
		[Column("Amount")]
		public string DisplayQuantity => Quantity.ToString("0.####");

		[JsonIgnore]
		[Column("Discount")]
		public string DisplayCalculatedDiscount => CalculatedDiscount.GetValueOrDefault().ToString("N2") + "%";

		[JsonIgnore]
		[Column("DiscountFromOriginalPrice")]
		public string DiscountFromOriginalPrice => DisplayCalculatedDiscount;

		[Column("LineNumber")]
		public int LineNumber { get; set; }

		#endregion

		#region Constructor

		/// <summary>
		/// Empty constructor for deserialization
		/// </summary>
		public OrderLine()
		{

		}

		#endregion
	}
}
