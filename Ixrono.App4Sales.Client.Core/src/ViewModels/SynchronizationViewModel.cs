using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Settings;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.MvvmcrossEx.Core.Extensions;
using MvvmCross;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    /// <summary>
    /// Synchronises the administration with the server and shows each group's progress. A full
    /// sync or an update starts at once; a custom sync starts when the chosen groups are confirmed.
    /// After a sync without errors the home screen opens; errors stay on screen.
    /// </summary>
    public class SynchronizationViewModel : A4SViewModelBase<SynchronizationViewModelRequest>
    {
        // Opened without a request (StartFullSync clears the stack and passes none), it runs a full sync.
        private SynchronizationViewModelRequest _request = new SynchronizationViewModelRequest(true, false, false);
        private string _progressText;
        private string _errorText;
        private bool _isRunning;

        /// <summary>
        /// The groups, each with its state; a custom sync switches them on or off before Synchronize.
        /// </summary>
        public SynchronizationSettings Settings { get; } = Mvx.IoCProvider.Resolve<SynchronizationSettings>();

        public List<SyncInfo> Groups => new List<SyncInfo>
        {
            Settings.Items, Settings.Matrix, Settings.ItemClasses, Settings.FreeFields, Settings.Customers, Settings.PaymentConditions,
            Settings.PriceLists, Settings.Dashboards, Settings.ItemPictures, Settings.UserSettings, Settings.Lookbooks
        };

        /// <summary>
        /// A custom sync shows its groups to choose from before it starts.
        /// </summary>
        public bool IsCustom => !_request.FullUpdate;

        public string ProgressText { get => _progressText; set => SetProperty(() => ProgressText, ref _progressText, value); }

        public string ErrorText { get => _errorText; set => SetProperty(() => ErrorText, ref _errorText, value); }

        public bool IsRunning { get => _isRunning; set => SetProperty(() => IsRunning, ref _isRunning, value); }

        public override void Prepare(SynchronizationViewModelRequest parameter)
        {
            _request = parameter ?? _request;
        }

        public override Task Initialize()
        {
            return _request.FullUpdate ? Synchronize() : Task.CompletedTask;
        }

        public async Task Synchronize()
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;
            ErrorText = null;
            var errors = new List<string>();
            var service = Mvx.IoCProvider.Resolve<ISynchronizationService>();

            // A full sync or an update reports on settings of its own: each row is the group of the same name.
            SyncInfo Row(SyncInfo syncInfo) => Groups.Find(g => g.Name == syncInfo.Name) ?? syncInfo;

            void OnUpdate(SyncInfo syncInfo, SyncStatus status, int? currentCount, int? totalCount)
            {
                Row(syncInfo).Status = status;
                ProgressText = currentCount.HasValue && totalCount.HasValue
                    ? $"{syncInfo.Name.Translate()} {currentCount}/{totalCount}"
                    : $"{syncInfo.Name.Translate()} {status.ToString().Translate()}";
                RaisePropertyChanged(() => Groups);
            }

            void OnError(SyncInfo syncInfo, Exception exception)
            {
                Row(syncInfo).HasError = true;
                lock (errors)
                {
                    errors.Add(exception.Message);
                    ErrorText = string.Join(Environment.NewLine, errors);
                }

                RaisePropertyChanged(() => Groups);
            }

            try
            {
                if (!_request.FullUpdate)
                {
                    await service.CustomUpdate(Settings, OnUpdate, OnError);
                }
                else if (_request.UpdateClient)
                {
                    await service.Update(OnUpdate, OnError);
                }
                else
                {
                    await service.FullUpdate(OnUpdate, OnError);
                }
            }
            catch (Exception ex)
            {
                OnError(Settings.UserProfile, ex);
            }
            finally
            {
                IsRunning = false;
            }

            if (errors.Count == 0)
            {
                await ShowMainViewModel();
            }
        }
    }
}
