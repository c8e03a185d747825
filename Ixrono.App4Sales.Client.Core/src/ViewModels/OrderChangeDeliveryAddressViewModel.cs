/*
 * Lets the user pick the order's delivery address from the current customer's addresses of type
 * DEL, or move on to the screen for a new one. A pick is published as an
 * OrderDeliveryAddressMessage, and then this screen closes.
 */
using MvvmCross.Commands;
using System;
using MvvmCross.Plugin.Messenger;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using System.Collections.ObjectModel;
using System.Linq;
using Ixrono.App4Sales.Client.Core.ViewModels.Messages;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class OrderChangeDeliveryAddressViewModel : A4SViewModelBase
    {
        private readonly IMvxMessenger _messenger;
        ObservableCollection<Address> _deliveryAddresses;

        public OrderChangeDeliveryAddressViewModel(IMvxMessenger messenger)
        {
            _messenger = messenger;

            SelectCommand = new MvxAsyncCommand<Address>(Select);
        }

        public ObservableCollection<Address> DeliveryAddresses
		{
			get => _deliveryAddresses;
			set => SetProperty(() => DeliveryAddresses, ref _deliveryAddresses, value);
		}

        public MvxAsyncCommand<Address> SelectCommand { get; set; }

        public bool ManualDeliveryAddressEnabled
        {
            get
            {
                // Returns true unconditionally, unlike the contact screen, which reads a profile
                // capability.
                return true;
            }
        }

        public override void Prepare()
        {
            if (OrderService.Customer?.Addresses != null)
            {
                // Main addresses are sorted first, and then only DEL addresses are kept.
                // OrderByDescending on a bool puts true before false and is stable, so DEL
                // addresses A (main), B and C come out as A, B, C. The field is assigned without a
                // change notification, and with no addresses the list stays null.
                _deliveryAddresses =
                    new ObservableCollection<Address>(
                        OrderService.Customer?.Addresses?.OrderByDescending(x => x.IsMainAddress)
                            .Where(x => x.AddressType == AddressType.DEL));
            }
        }

        public async System.Threading.Tasks.Task Cancel()
        {
            await NavigationService.Close(this);
        }

        public async System.Threading.Tasks.Task NewDeliveryAddress()
        {
            await NavigationService.Close(this);
            // This screen closes first, and the creation screen then publishes the new address
            // itself.
            await ShowViewModel<OrderCreateDeliveryAddressViewModel>();
        }

        public async System.Threading.Tasks.Task Select(Address address)
        {
            _messenger.Publish(new OrderDeliveryAddressMessage(this, address));
            await NavigationService.Close(this);
        }
    }
}
