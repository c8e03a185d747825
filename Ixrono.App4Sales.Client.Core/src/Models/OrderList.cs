using System;
using System.Collections.Generic;
using System.Linq;
using Ixrono.App4Sales.Client.Models;

namespace Ixrono.App4Sales.Client.Core.Models
{
	/// <summary>
	/// Holds several orders for one customer and keeps track of which one is selected.
	/// </summary>
	public class OrderList
	{
		#region Public properties

		public List<Order> List { get; set; } = new List<Order>();

		/// <summary>
		/// Customer assigned to the list of orders.
		/// </summary>
		public Customer Customer { get; set; }

		/// <summary>
		/// Selected index if used in a multiple order taking layout
		/// </summary>
		public int SelectedIndex { get; set; }

		/// <summary>
		/// Count of the amount of orders.
		/// </summary>
		public int Count => List.Count;

		/// <summary>
		/// Returns the instance of the selected element.
		/// </summary>
		/// <returns></returns>
		public Order SelectedElement()
		{
			if (List.Count == 0)
				return null;

			// An index past the end is reset to the first order, for example after orders were
			// removed.
			if (List.Count > 0 && SelectedIndex >= List.Count)
				SelectedIndex = 0;

			return List[SelectedIndex];
		}

		#endregion

		#region Public methods

		public void Add(Order order)
		{
			List.Add(order);
		}

		public void Clear()
		{
			List.Clear();
		}

		public bool Any(Func<Order, bool> predicate)
		{
			return List.Any(predicate);
		}

		public void RemoveAll(Predicate<Order> predicate)
		{
			List.RemoveAll(predicate);
		}

		public bool All(Func<Order, bool> predicate)
		{
			return List.All(predicate);
		}

		public override string ToString()
		{
			// Throws when Customer is not set.
			return $"{Count} - {Customer.Name}";
		}

		#endregion
	}
}
