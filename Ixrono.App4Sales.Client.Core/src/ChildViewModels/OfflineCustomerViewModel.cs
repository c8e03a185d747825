/*
 * Exposes a customer's name, initials and visit address for an offline-customer list row, plus a
 * translated "Send" label and a command that runs the caller-supplied action.
 */
using MvvmCross.Commands;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;
using System;

namespace Ixrono.App4Sales.Client.Core.ChildViewModels
{
    public class OfflineCustomerViewModel
    {
        public Customer Customer { get; }
        public string Initials => Customer.Initials;
        public string Name => Customer.Name;
        public string VisitAddress => Customer.VisitAddress;
        /// <summary>
        /// Always an empty string, whatever the customer.
        /// </summary>
        public string Code => "";

        public IMvxCommand OnSend { get; }

        /// <summary>
        /// Translated again on every read.
        /// </summary>
        public string Send => "Send".Translate();

        /// <summary>
        /// Constructor for the OfflineCustomerViewModel
        /// </summary>
        public OfflineCustomerViewModel(Customer customer, Action onSend)
        {
            Customer = customer;
            OnSend = new MvxCommand(onSend);
        }
    }
}
