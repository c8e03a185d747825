/*
 * Pairs a saved order with its customer and status, and exposes the strings used to list it.
 */
using System;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.Models
{
	public class StoredOrder
	{
		public StoredOrder()
		{
		}

		public StoredOrder(Order order, Customer customer, OrderStatus status)
		{
			Order = order;
			Customer = customer;
			OrderStatus = status;
		}

		public OrderStatus OrderStatus { get; set; }

		public Customer Customer { get; set; }

		public Order Order { get; set; }

		/// <summary>
		/// The order's own delivery address is used first. Otherwise the customer's delivery
		/// address is taken through the CustomerLite conversion.
		/// </summary>
		public string DeliveryAddress => Order.DeliveryAddress?.ToString() ?? ((CustomerLite) Customer)?.DeliveryAddress;

		public string ContactPerson => Order.ContactPerson?.FullName ?? ((CustomerLite) Customer)?.ContactFullName;

		public string LastTimeSaved => "LastTimeSaved".Translate() + ": " + Order.LastTimeSaved.ToString("g");

		/// <summary>
		/// An order without a date shows today, in the current culture's short date format.
		/// </summary>
		public string OrderDate => (Order.OrderDate ?? DateTime.Now).ToString("d");

		public string DisplayValue
		{
			get
			{
				if (Order == null)
					return "";

				// An order type "Offer" with no number gives "Offer". With number "42" it gives
				// "Offer 42".
				if (string.IsNullOrEmpty(Order.OrderNumber))
					return Order.OrderType.Name;

				// Else
				return Order.OrderType.Name + " " + Order.OrderNumber;
			}
		}
	}
}
