/*
 * Collects first name, last name, email and phone for a new contact on the order. Save builds a
 * ContactPerson from them and publishes it as an OrderContactPersonMessage, the same message the
 * contact picker sends, then closes the screen. Nothing is stored by this class.
 */
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using Ixrono.App4Sales.Client.Core.ViewModels.Messages;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class OrderCreateContactViewModel : A4SViewModelBase
    {
        private readonly IMvxMessenger _messenger;
        string _firstName;
        string _lastName;
        string _email;
        string _phoneNumber;

        public OrderCreateContactViewModel(IMvxMessenger messenger)
        {
            _messenger = messenger;
        }

        public string FirstName
        {
            get => _firstName;
            set => SetProperty(() => FirstName, ref _firstName, value);
        }

        public string LastName
        {
            get => _lastName;
            set => SetProperty(() => LastName, ref _lastName, value);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(() => Email, ref _email, value);
        }

        public string PhoneNumber
        {
            get => _phoneNumber;
            set => SetProperty(() => PhoneNumber, ref _phoneNumber, value);
        }

        public void Cancel()
        {
            NavigationService.Close(this);
        }

        public void Save()
        {
            // Both names are required, while email and phone may be null or empty. Names made only
            // of whitespace pass this check.
            if (string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(LastName))
            {
                ShowError("ContactPersonMandatory".Translate());
                return;
            }

            // FullName joins the two names with one space, so "Ann" and "Lee" give "Ann Lee".
            var contactPerson = new ContactPerson()
            {
                FirstName = FirstName,
                LastName  = LastName,
                FullName = FirstName + " " + LastName,
                Email = Email,
                Phone = PhoneNumber
            };


            _messenger.Publish(new OrderContactPersonMessage(this, contactPerson));
            // Close is called without awaiting it, so Save returns before the screen has closed.
            NavigationService.Close(this);
        }
    }
}
