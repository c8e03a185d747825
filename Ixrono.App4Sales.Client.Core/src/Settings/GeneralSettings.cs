/*
 * Holds general app options as bindable properties written through SetProperty, plus a computed
 * Locked flag derived from the stored unlock password.
 */
using Newtonsoft.Json;
using Ixrono.MvvmcrossEx.Models;

namespace Ixrono.App4Sales.Client.Core.Settings
{
    public class GeneralSettings : NotifyPropertyChanged
    {
        private bool _useExternalPdfViewer = true;

        public bool UseExternalPdfViewer
        {
            get => _useExternalPdfViewer;
            set => SetProperty(() => UseExternalPdfViewer, ref _useExternalPdfViewer, value);
        }

        private string _unlockPassword;

        public string UnlockPassword
        {
            get => _unlockPassword;
            set => SetProperty(() => UnlockPassword, ref _unlockPassword, value);
        }

        private bool _showMoodPictureName = true;
        public bool ShowMoodPictureName
        {
            get => _showMoodPictureName;
            set => SetProperty(() => ShowMoodPictureName, ref _showMoodPictureName, value);
        }

        /// <summary>
        /// Starts at 10. The setter applies no range check, so zero or negative values are stored
        /// as given.
        /// </summary>
        private int _distanceForNearbyCustomers = 10;

        public int DistanceForNearbyCustomers
        {
            get => _distanceForNearbyCustomers;
            set => SetProperty(() => DistanceForNearbyCustomers, ref _distanceForNearbyCustomers, value);
        }

        /// <summary>
        /// Recomputed on every read and true for any non-blank password, so null, empty or
        /// whitespace-only leaves it false. JsonIgnore keeps it out of serialized settings, where
        /// only UnlockPassword is stored.
        /// </summary>
        [JsonIgnore]
        public bool Locked => !string.IsNullOrWhiteSpace(UnlockPassword);

        /// <summary>
        /// Has no initializer, so it starts false.
        /// </summary>
        private bool _sortItemCodeNumeric;

        public bool SortItemCodeNumeric
        {
            get => _sortItemCodeNumeric;
            set => SetProperty(() => SortItemCodeNumeric, ref _sortItemCodeNumeric, value);
        }
    }
}
