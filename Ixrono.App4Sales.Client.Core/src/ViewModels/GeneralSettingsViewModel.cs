/*
 * Exposes the general app settings as bindable properties backed by one GeneralSettings object,
 * which is fetched from the settings service when the view model is built. Most setters write into
 * that shared object, raise the change notification and then persist it through SaveChanges.
 * Language selection goes through the JSON text provider builder, and a real change rebuilds the
 * navigation stack on the settings screen. The lock setting stores nothing itself: it opens the
 * lock view model and listens once for a lock message to refresh its binding.
 */
using Ixrono.App4Sales.Client.Core.Settings;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Core.Interfaces;
using Ixrono.MvvmcrossEx.Core.Services;
using System.Collections.Generic;
using System.Linq;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class GeneralSettingsViewModel : ViewModelSettingsBase
	{
        /// <summary>
        /// Stays null until LockApp4Sales is first assigned, so each instance subscribes to the
        /// lock message at most once.
        /// </summary>
        private MvvmCross.Plugin.Messenger.MvxSubscriptionToken _token;
        private GeneralSettings _settings;
        private MvvmCross.Plugin.Messenger.IMvxMessenger _messenger;
        private TextProviderBuilder _textProvider;
        private Ixrono.MvvmcrossEx.Models.AppLanguage _selectedLanguage;

        public GeneralSettingsViewModel()
        {
            _settings = MvvmCross.Mvx.IoCProvider.Resolve<Ixrono.App4Sales.Client.Core.Interfaces.ISettingsService>().GeneralSettings;
            // The registered builder must be a TextProviderBuilder, because the constructor reads
            // its CurrentLanguage straight after this cast.
            _textProvider = MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Plugin.JsonLocalization.IMvxTextProviderBuilder>() as TextProviderBuilder;
            _messenger = MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>();

            Languages = Ixrono.App4Sales.Client.Models.Languages.SupportedLanguages;
            // Assigning through the setter with the current language's id makes changed false, so
            // construction never navigates. If no language matches, the value is null, which also
            // skips navigation.
            SelectedLanguage = Languages.FirstOrDefault(x => x.Id == _textProvider.CurrentLanguage.Id);
        }

        public List<Ixrono.MvvmcrossEx.Models.AppLanguage> Languages { get; }

        public Ixrono.MvvmcrossEx.Models.AppLanguage SelectedLanguage 
        {
            get => _selectedLanguage;
            set
            {
                // The ids are compared before the provider is updated. Null on either side
                // compares as a null id, so current "en" with new "de" gives true.
                var changed = _textProvider.CurrentLanguage?.Id != value?.Id;
                _textProvider.CurrentLanguage = value;
                SetProperty(() => SelectedLanguage, ref _selectedLanguage, value);

                if (_selectedLanguage != null && changed)
                {
                    // The static Index is set before the stack is cleared, so the rebuilt
                    // SettingsViewModel starts with that value.
                    SettingsViewModel.Index = 3;
                    this.ClearStackAndShowViewModel<SettingsViewModel>(true);
                }
            }
        }

        public bool UseExternalPdfViewer
        {
            get => _settings.UseExternalPdfViewer;
            set
            {
                _settings.UseExternalPdfViewer = value;
                RaisePropertyChanged(() => UseExternalPdfViewer);

                // The shared settings object is persisted after every change, not batched.
                this.SaveChanges(_settings);
            }
        }

        public bool LockApp4Sales
        {
            get => _settings.Locked;
            set
            {
                if (_token == null)
                {
                    // The handler only re-reads _settings.Locked through the getter, so the
                    // binding shows whatever the lock screen stored.
                    _token = _messenger.Subscribe<LockApp4SalesMessage>((message) =>
                    {
                        RaisePropertyChanged(() => LockApp4Sales);
                    });
                }

                // The assigned value is not written to _settings here. The lock view model decides
                // the state, and the message above refreshes the binding.
                this.ShowViewModel<LockApp4SalesViewModel>();
            }
        }

        public bool ShowMoodPictureName
        {
            get => _settings.ShowMoodPictureName;
            set
            {
                _settings.ShowMoodPictureName = value;
                RaisePropertyChanged(() => ShowMoodPictureName);

                this.SaveChanges(_settings);
            }
        }

        public bool SortItemCodeNumeric
        {
            get => _settings.SortItemCodeNumeric;
            set
            {
                _settings.SortItemCodeNumeric = value;
                RaisePropertyChanged(() => SortItemCodeNumeric);

                this.SaveChanges(_settings);
            }
        }

        public int DistanceForNearbyCustomers
        {
            get => _settings.DistanceForNearbyCustomers;

            set
            {
                // Negative distances are replaced by 10, for example -5 becomes 10. Zero and
                // positive values are kept as given.
                if (value < 0)
                {
                    value = 10;
                }

                _settings.DistanceForNearbyCustomers = value;
                RaisePropertyChanged(() => DistanceForNearbyCustomers);
                this.SaveChanges(_settings);
            }
        }
    }
}
