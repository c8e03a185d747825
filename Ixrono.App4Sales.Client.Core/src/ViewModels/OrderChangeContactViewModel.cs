/*
 * Lets the user pick the order's contact person from the current customer's contacts, or move on
 * to the screen that creates a new one. A pick publishes an OrderContactPersonMessage through the
 * messenger and then closes this screen.
 */
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using System.Collections.ObjectModel;
using MvvmCross.ViewModels;
using Ixrono.App4Sales.Client.Core.ViewModels.Messages;
using Ixrono.App4Sales.Client.Models;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class OrderChangeContactViewModel : A4SViewModelBase
    {
        private readonly IMvxMessenger _messenger;
        ObservableCollection<ContactPerson> _contactPersons;

        public OrderChangeContactViewModel(IMvxMessenger messenger)
        {
            _messenger = messenger;

            SelectCommand = new MvxAsyncCommand<ContactPerson>(Select);
        }

        public bool AddNewContactPersonOnOrderEnabled
        {
            get
            {
                // Read straight from the stored user profile's connector capabilities on every
                // access.
                return StorageService.UserProfile.ConnectorCapabilities.AddNewContactPersonOnOrderEnabled;
            }
        }

        public ObservableCollection<ContactPerson> ContactPersons
        {
            get => _contactPersons;
            set => SetProperty(() => ContactPersons, ref _contactPersons, value);
        }

        public IMvxAsyncCommand<ContactPerson> SelectCommand { get; private set; }

        public override void Prepare(object parameter)
        {
        }

        public override void Prepare()
        {
            // Contacts are copied only when the customer has at least one, so otherwise the list
            // stays null. The field is assigned directly, with no change notification.
            if (OrderService.Customer?.ContactPersons?.Count > 0)
            {
                _contactPersons = new ObservableCollection<ContactPerson>(OrderService.Customer.ContactPersons);
            }
        }

        public async System.Threading.Tasks.Task Cancel()
        {
            await NavigationService.Close(this);
        }

        public async System.Threading.Tasks.Task NewContactPerson()
        {
            // This screen closes before the creation screen opens. The new contact is therefore
            // published from that screen and does not come back here.
            await NavigationService.Close(this);
            await NavigationService.Navigate<OrderCreateContactViewModel>();
        }

        public async System.Threading.Tasks.Task Select(ContactPerson contactPerson)
        {
            // The message is published before the screen closes, so subscribers get the chosen
            // contact while this view model is still open.
            _messenger.Publish(new OrderContactPersonMessage(this, contactPerson));
            await NavigationService.Close(this);
        }
    }
}
