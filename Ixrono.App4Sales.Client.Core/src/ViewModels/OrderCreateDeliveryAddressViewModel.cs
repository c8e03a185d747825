/*
 * Collects a typed delivery address for the order, with the country chosen from the stored country
 * list. Save builds an Address of type DEL that is not the main address and publishes it as an
 * OrderDeliveryAddressMessage, the same message the address picker sends, then closes the screen.
 * No field is checked, so even an all-empty address is published.
 */
using MvvmCross.Commands;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.App4Sales.Client.Core.ViewModels.Messages;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class OrderCreateDeliveryAddressViewModel : A4SViewModelBase
    {
        private readonly IMvxMessenger _messenger;
        string _addressLine1;
        string _addressLine2;
        string _addressLine3;
        string _postalCode;
        string _city;
        string _state;

        public OrderCreateDeliveryAddressViewModel(IMvxMessenger messenger)
        {
            _messenger = messenger;
        }

        public string AddressLine1
        {
            get => _addressLine1;
            set => SetProperty(() => AddressLine1, ref _addressLine1, value);
        }
        public string AddressLine2
        {
            get => _addressLine2;
            set => SetProperty(() => AddressLine2, ref _addressLine2, value);
        }
        public string AddressLine3
        {
            get => _addressLine3;
            set => SetProperty(() => AddressLine3, ref _addressLine3, value);
        }
        public string PostalCode
        {
            get => _postalCode;
            set => SetProperty(() => PostalCode, ref _postalCode, value);
        }
        public string City
        {
            get => _city;
            set => SetProperty(() => City, ref _city, value);
        }
        public string State
        {
            get => _state;
            set => SetProperty(() => State, ref _state, value);
        }
        public string Country
        {
            // Null when no country is picked, like any other line left empty.
            get => CountryValue?.Value;
        }
        /// <summary>
        /// Holds the ISO code of the chosen country, which is sent as CountryCode. It is null when
        /// no country is picked.
        /// </summary>
        public string IsoCode
        {
            get => CountryValue?.IsoCode;
        }
        /// <summary>
        /// The list is fetched from storage on every read and not cached here.
        /// </summary>
        public List<Country> Countries { get => StorageService.GetCountries(); }
        Country _countryValue;
        /// <summary>
        /// Both Country and IsoCode come from this value, and only this setter raises a change
        /// notification. Views bound to those two do not hear about a new selection through them.
        /// </summary>
        public Country CountryValue
        {
            get => _countryValue;
            set => SetProperty(() => CountryValue, ref _countryValue, value);
        }

        public override void Prepare()
        {
        }

        public void Cancel()
        {
            NavigationService.Close(this);
        }

        public void Save()
        {
            // The country name and its code come from the same selected entry, so they always
            // match.
            var address = new Address()
            {
                AddressLine1 = AddressLine1,
                AddressLine2 = AddressLine2,
                AddressLine3 = AddressLine3,
                PostalCode = PostalCode,
                AddressType = AddressType.DEL,
                City = City,
                Country = Country,
                IsMainAddress = false,
                State = State,
                CountryCode = IsoCode
            };

            // The address is published before the screen closes, and Close is not awaited.
            _messenger.Publish(new OrderDeliveryAddressMessage(this, address));
            NavigationService.Close(this);
        }
    }
}
