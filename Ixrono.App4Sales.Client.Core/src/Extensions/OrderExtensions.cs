/*
 * Helpers for preparing and sending an order. PrepareAndValidate checks an order before sending
 * and returns a translated message for the first problem it finds, or null, and it consumes the
 * order's NewSignatureRequired flag along the way. SendOrderWithErrorHandling runs the sending
 * action and turns the exceptions it throws into a translated ErrorMessage on the order instead of
 * rethrowing them. SetOrderDiscount copies a header discount onto each line.
 */
using MvvmCross;
using Newtonsoft.Json;
using Ixrono.App4Sales.Client.Core.Exceptions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Exceptions;
using Ixrono.MvvmcrossEx.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.Extensions
{
    public static class OrderExtensions
    {
        /// <summary>
        /// A null discount is copied as well, which clears the order discount on every line.
        /// </summary>
        public static void SetOrderDiscount(this List<OrderLine> orderLines, decimal? orderDiscount)
        {
            foreach (var orderLine in orderLines)
            {
                orderLine.OrderDiscount = orderDiscount;
            }
        }

        /// <summary>
        /// Reads and resets the flag in one call, so a second call returns false until something
        /// sets the flag again. Calling this only to inspect the flag therefore clears it.
        /// </summary>
        public static bool NewSignatureRequired(this Order order)
        {
            if (order == null)
            {
                return false;
            }

            var requireOrderConfirmation = order.NewSignatureRequired;
            order.NewSignatureRequired = false;
            return requireOrderConfirmation;
        }

        /// <summary>
        /// In the order extension you can call .SendOrderWitherrorHandling(action)
        /// This way you can handle the exceptions and actions to perform 
        /// when there is a changed price or license expired happened
        /// </summary>
        public static async Task SendOrderWithErrorHandling(this Order order, Func<Task> action, Logger log)
        {
            // Every exception thrown by action is caught here and logged. Except for a customer
            // that could not be created, each case also stores a text in order.ErrorMessage. The
            // specific catch clauses must stay ahead of the general Exception clause, or they
            // would never be reached.
            try
            {
                await action();
            }
            catch (LicenseExpiredException exception)
            {
                log.Error(message: @"Your license has been expired", exception: exception);
                order.ErrorMessage = "LicenseExpired".Translate();
            }
            catch (PriceHasBeenChangedException exception)
            {
                log.Error(message: @"Please place your signature again, because the prices are changed", exception: exception);
                order.ErrorMessage = "PriceHasBeenChanged".Translate();
            }
            catch (NoOrderNumberReceivedException exception)
            {
                log.Error(message: @"No order number received from the backoffice", exception: exception);
                // The order type name is passed into the translated text.
                order.ErrorMessage = "NoOrderNumberReceived".Translate(order.OrderType.Name);
            }
            catch (CouldNotCreateCustomerException exception)
            {
                // Only logged; ErrorMessage keeps whatever value it held before.
                log.Error(message: @"The customer could not be created, the order is not send to the backoffice", exception: exception);
            }
            catch (RestException exception)
            {
                log.Error(message: @"error while sending the order", exception: exception);
                // When no message can be extracted, ErrorMessage is set to an empty string rather
                // than null.
                order.ErrorMessage = exception.GetErrorMessage() ?? "";
            }
            catch (Exception exception)
            {
                log.Error(message: @"error while sending the order", exception: exception);
                // Reads the message as a JSON ErrorMessage and shows its Message field when
                // present, otherwise the raw text, which is also shown when it is no JSON.
                string messageToShow;
                try
                {
                    messageToShow = JsonConvert.DeserializeObject<ErrorMessage>(exception.Message)?.Message ?? exception.Message;
                }
                catch (JsonException)
                {
                    messageToShow = exception.Message;
                }
                // For example, an exception message of {"Message":"Out of stock"} shows "Out of
                // stock" below the UnknownError and ExtraInfo texts.
                order.ErrorMessage = "UnknownError".Translate() + "\r\n\r\n" + "ExtraInfo".Translate() + "\r\n" + messageToShow;
            }
        }

        /// <summary>
        /// The checks run in a fixed order and the first failure wins; for example, an order with
        /// no lines and no customer reports NoOrderLines. The signature flag is cleared only once
        /// the order, line and customer checks have passed, and it stays cleared even when a later
        /// check fails.
        /// </summary>
        public static string PrepareAndValidate(this Order order, Customer customer)
        {
            if (order == null)
            {
                return "NoOrderSelected".Translate();
            }

            if (order.OrderLines.Count == 0)
            {
                return "NoOrderLines".Translate(order.OrderType?.Name);
            }

            if (customer == null)
            {
                return @"NoCustomerSelected".Translate();
            }

            if (order.NewSignatureRequired())
            {
                return "NewSignatureRequired".Translate(order.OrderType?.Name.Translate());
            }

            // A reference that is only whitespace counts as missing.
            if (Mvx.Resolve<ISettingsService>().UserSettings.YourReferenceMandatory == true && string.IsNullOrWhiteSpace(order.YourReference))
            {
                return "YourReferenceMandatory".Translate();
            }

            // ISettingsService is resolved from the MvvmCross container on each check, so it must
            // be registered before validation runs.
            if (Mvx.Resolve<ISettingsService>().UserSettings.NotesMandatory && string.IsNullOrWhiteSpace(order.Notes))
            {
                return "NotesMandatory".Translate();
            }

            return null;
        }
    }
}
