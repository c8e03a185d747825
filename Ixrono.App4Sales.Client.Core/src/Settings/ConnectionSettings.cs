/*
 * Holds one bindable connection option, OnlineMode, which starts true and is written through
 * SetProperty.
 */
using Ixrono.MvvmcrossEx.Models;

namespace Ixrono.App4Sales.Client.Core.Settings
{
    public class ConnectionSettings : NotifyPropertyChanged
    {
        private bool _onlineMode = true;

        public bool OnlineMode
        {
            get => _onlineMode;
            set => SetProperty(() => OnlineMode, ref _onlineMode, value);
        }
    }
}
