/*
 * Sorts the lines of each order, or a list of item view models, by a sort option remembered per
 * screen type. SaveAndSetSortOption records the user's pick: a new screen starts ascending, a new
 * field replaces the stored one, and the same field again flips direction, after which the list is
 * written to storage under "CurrentSort". The Sort overloads take the screen's option from
 * SelectedOption or storage, fall back to a default, group entries by the chosen key, order the
 * groups with a nested comparer and flatten them, reversed when descending. SelectedOption and
 * _selectedType carry state between these calls.
 */
namespace Ixrono.App4Sales.Client.Core.Services
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Acr.UserDialogs;
    using Core.Extensions;
	using Core.Interfaces;
	using Core.Models;
    using Ixrono.MvvmcrossEx.Core.Extensions;
	using Interfaces;
    using Ixrono.App4Sales.Client.Models;
    using Ixrono.App4Sales.Client.Models.Enums;
    using MvvmCross;
    using MvvmCross.Plugin.Messenger;
    using Ixrono.App4Sales.Client.Core.ChildViewModels;

    #endregion


    public class SortingService : ISortingService
    {
        private IStorageService _storageService = Mvx.IoCProvider.Resolve<IStorageService>();

        /// <summary>
        /// Replaced on every read of SortOptions; SaveAndSetSortOption adds to and stores the list
        /// loaded by its own lookup through this field.
        /// </summary>
        private List<TypeSortOption> _sortOptions;
		/// <summary>
		/// Service-wide direction used by the toggle in SaveAndSetSortOption; the Sort methods read
		/// SelectedOption.Ascending instead.
		/// </summary>
		private SortDirection _sortingDirection { get; set; }
        /// <summary>
        /// Resolved at each access, so a changed setting takes effect on the next sort.
        /// </summary>
        private bool _isSortNumeric => Mvx.IoCProvider.Resolve<ISettingsService>().GeneralSettings.SortItemCodeNumeric;
        /// <summary>
        /// Reloads from storage on every access and yields an empty list when nothing is stored, so
        /// callers get a list rather than null.
        /// </summary>
        private List<TypeSortOption> SortOptions
		{
			get
			{
				_sortOptions = _storageService.GetObject<List<TypeSortOption>>(string.Empty, "CurrentSort") ?? new List<TypeSortOption>();

				return _sortOptions;
			}
		}

        /// <summary>
        /// Reused by both Sort overloads while the screen type stays the same, and set directly by
        /// SaveAndSetSortOption.
        /// </summary>
        public SortOption SelectedOption { get; private set; }

        // The screen that SelectedOption belongs to.
        private Type _selectedType;

        public SortingService()
		{
			_sortingDirection = SortDirection.Ascending;
		}

		private SortDirection SwitchSortingDirection()
		{
			if (_sortingDirection == SortDirection.Ascending)
				_sortingDirection = SortDirection.Descending;
			else
				_sortingDirection = SortDirection.Ascending;
			return _sortingDirection;
		}
        
		/// <summary>
		/// Example: first pick of "ItemCode" on a screen stores it ascending; picking "ItemCode"
		/// again toggles the direction; then picking "Price" replaces the entry and keeps the
		/// direction the incoming option carries.
		/// </summary>
		public void SaveAndSetSortOption(SortOption option, Type viewModel)
		{
			var result = SortOptions.FirstOrDefault(x => x.SortingType == viewModel);

			// The Sort lookup only matches stored options with Selected set, so this lets a reload
			// find the choice.
			option.Selected = true;
			
			if (result == null)
			{
				option.Ascending = SortDirection.Ascending;
				_sortingDirection = option.Ascending;

				// Goes into the list just loaded by the lookup above, which is the list stored at
				// the end.
				_sortOptions.Add(new TypeSortOption()
				{
					SortingType = viewModel,
					SortOption = option
				});
			}
			else if (result.SortOption.Value.IsEquals(option.Value) == false)
			{
				result.SortOption = option;
				_sortingDirection = option.Ascending;
			}
			else
			{
				// The toggle starts from the service-wide direction, not from the stored option's
				// own direction.
				option.Ascending = SwitchSortingDirection();
			}

			SelectedOption = option;
			_selectedType = viewModel;

			_storageService.StoreObjectAsync(_sortOptions, null, "CurrentSort");
		}

		/// <summary>
		/// Reads storage directly and returns null when the screen has no entry; SelectedOption is
		/// left untouched.
		/// </summary>
		public SortOption GetSortingOption(Type viewModel)
		{
			var result = SortOptions.FirstOrDefault(x => x.SortingType == viewModel);

			return result?.SortOption;
		}

		public void Sort(List<Order> orders, Type typeofViewModel)
		{
			List<OrderLine> values = null;

            // SelectedOption stays set while the same screen sorts, so storage is read here only
            // on the first sort of a screen.
            if (SelectedOption == null || _selectedType != typeofViewModel)
                SelectedOption =
                    SortOptions?.FirstOrDefault(x => x.SortingType == typeofViewModel && x.SortOption.Selected)
                        ?.SortOption;
            _selectedType = typeofViewModel;

            // No stored choice: sort by line number ascending, with Selected false so it does not
            // count as a user pick.
            if (SelectedOption == null)
            {
                SelectedOption = new SortOption()
                {
                    Ascending = SortDirection.Ascending,
                    Name = "LineNumber".Translate(),
                    Selected = false,
                    Value = "LineNumber"
                };
            }

            foreach (var item in orders)
			{
				// Only "ItemCode" and "ItemDescription" are matched; any other value, such as
				// "Price" from the item screen, falls to line-number order.
				switch (SelectedOption.Value)
				{
					case "ItemCode":
						if (_isSortNumeric)
							values = Sort(item.OrderLines.GroupBy(x => x.ItemCode).ToArray(), new NumericStringComperer<OrderLine>());
						else 
						    values = Sort(item.OrderLines.GroupBy(x => x.ItemCode).ToArray(), new StringComparer<OrderLine>());
						break;

					case "ItemDescription":
						values = Sort(item.OrderLines.GroupBy(x => x.Description).ToArray(), new StringComparer<OrderLine>());
						break;

					default:
						values = Sort(item.OrderLines.GroupBy(x => x.LineNumber).ToArray(), new IntComparer<OrderLine>());
						break;
				}

                // Each order gets a new list; the old OrderLines list is not reordered.
                item.OrderLines = values;
			}
		}

        /// <summary>
        /// Unlike the order overload, an unmatched option value leaves values null and the source
        /// list is returned as it came; the default here is item code.
        /// </summary>
        public List<ItemViewModel> Sort(List<ItemViewModel> source, Type typeofViewModel)
        {
            List<ItemViewModel> values = null;

            if (SelectedOption == null || _selectedType != typeofViewModel)
                SelectedOption =
                    SortOptions?.FirstOrDefault(x => x.SortingType == typeofViewModel && x.SortOption.Selected)
                        ?.SortOption;
            _selectedType = typeofViewModel;

            if (SelectedOption == null)
            {
                SelectedOption = new SortOption()
                {
                    Ascending = SortDirection.Ascending,
                    Name = "ItemCode",
                    Selected = false,
                    Value = "ItemCode"
                };
            }

            switch (SelectedOption.Value)
			{
				case "ItemCode":
					if (_isSortNumeric)
						values = Sort(source.GroupBy(x => x.ItemCode).ToArray(), new NumericStringComperer<ItemViewModel>());
					else 
                        values = Sort(source.GroupBy(x => x.ItemCode).ToArray(), new StringComparer<ItemViewModel>());
					break;

				case "Description":
                    values = Sort(source.GroupBy(x => x.Description).ToArray(), new StringComparer<ItemViewModel>());
					break;

				case "DateCreated":
                    values = Sort(source.GroupBy(x => x.Created).ToArray(), new DateTimeComparer<ItemViewModel>());
					break;

				case "Price":
                    values = Sort(source.GroupBy(x => x.SalesPrice).ToArray(), new DecimalComparer<ItemViewModel>());
					break;

				case "FreeField":
                    values = Sort(source.GroupBy(x => x.FreeSortField).ToArray(), new NullableIntComparer<ItemViewModel>());
					break;
			}

            return values ?? source;
        }

        /// <summary>
        /// GroupBy keeps groups in order of first appearance and elements in input order; only the
        /// groups are reordered. Example with keys B, A, B for entries 1, 2, 3: ascending gives 2,
        /// 1, 3; descending reverses the groups only, giving 1, 3, 2.
        /// </summary>
        private List<TValue> Sort<TKey, TValue>(IGrouping<TKey, TValue>[] source, System.Collections.Generic.Comparer<IGrouping<TKey, TValue>> comparer)
        {
            if (source == null)
                return null;

            ParallelSort.QuickSortParallel(source, comparer);

            // Direction comes from the current SelectedOption, so it must be set before this call.
            if (SelectedOption.Ascending == SortDirection.Ascending)
                return source.SelectMany(x => x.ToArray()).ToList();
            else
                return source.Reverse().SelectMany(x => x.ToArray()).ToList();
        }
        
        #region Comparers
        /// <summary>
        /// A null key sorts before every other key; non-null keys use string.CompareTo, which
        /// follows the current culture.
        /// </summary>
        class StringComparer<T> : System.Collections.Generic.Comparer<IGrouping<string, T>>
        {
            #region IComparer<IGrouping<string,T>> implementation

            public override int Compare(IGrouping<string, T> x, IGrouping<string, T> y)
            {
                if (x.Key == null && y.Key == null)
                    return 0;
                if (x.Key == null)
                    return -1;
                if (y.Key == null)
                    return 1;

                return x.Key.CompareTo(y.Key);
            }
            #endregion
        }

        /// <summary>
        /// Plain numeric order of the grouped decimal key.
        /// </summary>
        class DecimalComparer<T> : System.Collections.Generic.Comparer<IGrouping<decimal, T>>
        {
            #region IComparer<IGrouping<decimal,T>> implementation

            public override int Compare(IGrouping<decimal, T> x, IGrouping<decimal, T> y)
            {
                return x.Key.CompareTo(y.Key);
            }
            #endregion
        }

        /// <summary>
        /// Plain numeric order of the grouped int key.
        /// </summary>
        class IntComparer<T> : System.Collections.Generic.Comparer<IGrouping<int, T>>
        {
            #region IComparer<IGrouping<int,T>> implementation

            public override int Compare(IGrouping<int, T> x, IGrouping<int, T> y)
            {
                return x.Key.CompareTo(y.Key);
            }
            #endregion
        }

        /// <summary>
        /// A missing value sorts after every number, the opposite of StringComparer's null
        /// handling.
        /// </summary>
        class NullableIntComparer<T> : System.Collections.Generic.Comparer<IGrouping<int?, T>>
        {
            #region IComparer<IGrouping<int?,T>> implementation

            public override int Compare(IGrouping<int?, T> x, IGrouping<int?, T> y)
            {
                if (!x.Key.HasValue && !y.Key.HasValue)
                    return 0;
                if (!x.Key.HasValue)
                    return 1;
                if (!y.Key.HasValue)
                    return -1;

                return x.Key.Value.CompareTo((int)y.Key);
            }
            #endregion
        }

        /// <summary>
        /// A missing date sorts after every date, as in NullableIntComparer.
        /// </summary>
        class DateTimeComparer<T> : System.Collections.Generic.Comparer<IGrouping<DateTime?, T>>
        {
            #region IComparer<IGrouping<DateTime?,T>> implementation

            public override int Compare(IGrouping<DateTime?, T> x, IGrouping<DateTime?, T> y)
            {
                if (!x.Key.HasValue && !y.Key.HasValue)
                    return 0;
                if (!x.Key.HasValue)
                    return 1;
                if (!y.Key.HasValue)
                    return -1;

                return x.Key.Value.CompareTo((DateTime)y.Key);
            }
            #endregion
        }

        /// <summary>
        /// Orders digit codes numerically by ranking shorter keys first. Example: "9" against "10"
        /// has lengths 1 and 2, so "9" comes first; "012" sorts after "12" because it is longer.
        /// </summary>
        class NumericStringComperer<T> : System.Collections.Generic.Comparer<IGrouping<string, T>>
        {
            #region IComparer<IGrouping<string,T>> implementation

            public override int Compare(IGrouping<string, T> x, IGrouping<string, T> y)
            {
                // A missing code counts as an empty one.
                if ((x.Key?.Length ?? 0) > (y.Key?.Length ?? 0))
                    return 1;
                if ((x.Key?.Length ?? 0) < (y.Key?.Length ?? 0))
                    return -1;

                // Only reached for keys of equal length, where character order matches numeric
                // order for digit strings.
                return string.Compare(x.Key, y.Key);
            }
            #endregion
        }

        #endregion
    }
}
