/*
 * Screen that locks or unlocks the app with a password, plus the message published when it closes.
 * When the app is locked, the entered password must equal the stored unlock password. When
 * unlocked, a non-blank password typed twice becomes the new one. The settings are then stored,
 * and the screen either opens the main view or closes through Close, which publishes
 * LockApp4SalesMessage.
 */
using System;
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Settings;
using MvvmCross.Plugin.Messenger;
using MvvmCross;
using MvvmCross.ViewModels;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class LockApp4SalesMessage : MvxMessage
    {
        public LockApp4SalesMessage(object sender) : base(sender)
        {
        }
    }

    public class LockApp4SalesViewModel : A4SViewModelBase
    {
        public bool Locked => SettingsService.GeneralSettings.Locked;

        /// <summary>
        /// Empty while locked; the setter ignores any value.
        /// </summary>
        public override string Title
        {
            get
            {
                if (Locked)
                {
                    return "";
                }
                return "LockApp4Sales".Translate();
            }
            set
            {

            }
        }

        private string _password;

        public string Header => Locked ? "Unlock".Translate() : "Lock".Translate();

        public string Password
        {
            get { return _password; }
            set { SetProperty(() => this.Password, ref _password, value); }
        }

        private string _confirmPassword;

        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set { SetProperty(() => this.ConfirmPassword, ref _confirmPassword, value); }
        }

        public async Task LockOrUnlockApp4Sales()
        {
            if (Locked)
            {
                if (Password != SettingsService.GeneralSettings.UnlockPassword)
                {
                    ShowError("PasswordDoesNotMatch".Translate());
                    return;
                }
            }
            else
            {
                if (string.IsNullOrWhiteSpace(Password))
                {
                    ShowError("PasswordNotFilledIn".Translate());
                    return;
                }

                if (Password != ConfirmPassword)
                {
                    ShowError("PasswordDoesNotMatch".Translate());
                    return;
                }
            }

            // Locked is evaluated before the assignment, so unlocking stores an empty password and
            // locking stores the one entered.
            SettingsService.GeneralSettings.UnlockPassword = Locked ? "" : Password;
            await StorageService.StoreObjectAsync(SettingsService.GeneralSettings);

            Menu = null;

            // Locked is read again after the settings were stored, so this branch follows the
            // setting's value as it is now.
            if (Locked)
            {
                await base.ShowMainViewModel();
            }
            else
            {
                await Close();
            }
        }

        public async Task Close()
        {
            // Published on every close through this method, including after a successful lock,
            // before the view is closed.
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new LockApp4SalesMessage(this));
            await NavigationService.Close(this);
        }
    }
}
