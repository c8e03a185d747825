using System;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Widget;
using Java.Lang;

namespace Ixrono.App4Sales.Client.Droid.Fragments
{
    /// <summary>
    /// Source :
    /// https://developer.xamarin.com/guides/android/user_interface/pickers_spinners/creating_and_using_dialogs_with_fragments/
    /// </summary>
    public class DatePickerFragment : DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        #region Class variables

        /// <summary>
        /// Tag for the fragment
        /// </summary>
        public static readonly string TAG = "X:" + typeof(DatePickerFragment).Name.ToUpper();

        #endregion

        #region Handlers

        readonly Action<DateTime> _dateSelectedHandler;
        DateTime? _currentSelectedDate;

        #endregion

        /// <summary>
        /// Used by the system when it recreates the fragment; the chosen date is then dropped.
        /// </summary>
        public DatePickerFragment()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="currentSelectedDate">Currently selected date</param>
        /// <param name="onDateSelected">Delegate to return results</param>
        public DatePickerFragment(DateTime? currentSelectedDate, Action<DateTime> onDateSelected)
        {
            _currentSelectedDate = currentSelectedDate;
            _dateSelectedHandler = onDateSelected;
        }

        /// <summary>
        /// Opens on the given date, or on today when no date was passed.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            DateTime date;
            date = _currentSelectedDate ?? DateTime.Now;

            // DatePickerDialog months are zero based, so January is passed as 0.
            return new DatePickerDialog(Activity, this, date.Year, date.Month - 1, date.Day);
        }

        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // The picker reports zero based months; adding 1 turns monthOfYear 0 into January for
            // DateTime.
            DateTime selectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);

            // A null handler means the chosen date is dropped without error.
            _dateSelectedHandler?.Invoke(selectedDate);
        }
    }
}
