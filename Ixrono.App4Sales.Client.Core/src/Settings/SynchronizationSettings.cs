/*
 * Describes which data areas a synchronization covers and the group currently running: each area
 * is a SyncInfo built with a name and a starting flag, SyncInProgress is a bindable property, and
 * ClearStatus resets the Status of all twelve areas together.
 */
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.MvvmcrossEx.Models;
using Ixrono.MvvmcrossEx.Plugins;

namespace Ixrono.App4Sales.Client.Core.Settings
{
    public class SynchronizationSettings : NotifyPropertyChanged
    {
        private SyncGroup _syncInProgress;

        /// <summary>
        /// Same as passing false for both defaultValue and updateOnly.
        /// </summary>
        public SynchronizationSettings() : this(false, false)
        {
        }

        public SynchronizationSettings(bool defaultValue, bool updateOnly)
        {
            UpdateOnly = updateOnly;
            // UserProfile always starts with true whatever defaultValue is; the other eleven areas
            // take defaultValue, e.g. new SynchronizationSettings(false, true) starts with true
            // only for UserProfile.
            UserProfile = new SyncInfo(true, "UserProfile");
            Items = new SyncInfo(defaultValue, "Items");
            Matrix = new SyncInfo(defaultValue, "Matrix");
            ItemClasses = new SyncInfo(defaultValue, "ItemClasses");
            FreeFields = new SyncInfo(defaultValue, "FreeFields");
            Customers = new SyncInfo(defaultValue, "Customers");
            PaymentConditions = new SyncInfo(defaultValue, "PaymentConditions");
            PriceLists = new SyncInfo(defaultValue, "PriceLists");
            Dashboards = new SyncInfo(defaultValue, "Dashboards");
            ItemPictures = new SyncInfo(defaultValue, "ItemPictures");
            UserSettings = new SyncInfo(defaultValue, "UserSettings");
            Lookbooks = new SyncInfo(defaultValue, "Lookbooks");
        }

        public bool UpdateOnly { get; }

        public SyncGroup SyncInProgress
        {
            get { return _syncInProgress; } set { SetProperty(() => SyncInProgress, ref _syncInProgress, value); }
        }

        public SyncInfo UserProfile { get; set; }

        public SyncInfo Items { get; set; }

        public SyncInfo Matrix { get; set; }

        public SyncInfo ItemClasses { get; set; }

        public SyncInfo FreeFields { get; set; }

        public SyncInfo Customers { get; set; }

        public SyncInfo PaymentConditions { get; set; }

        public SyncInfo PriceLists { get; set; }

        public SyncInfo Dashboards { get; set; }

        public SyncInfo ItemPictures { get; set; }

        public SyncInfo UserSettings { get; set; }

        public SyncInfo Lookbooks { get; set; }

        public void ClearStatus()
        {
            // Each area is dereferenced, so none of these settable properties may be null when
            // this runs.
            UserProfile.Status = null;
            Items.Status = null;
            Matrix.Status = null;
            ItemClasses.Status = null;
            Customers.Status = null;
            Dashboards.Status = null;
            ItemPictures.Status = null;
            UserSettings.Status = null;
            PaymentConditions.Status = null;
            PriceLists.Status = null;
            Lookbooks.Status = null;
            FreeFields.Status = null;
        }
    }
}
