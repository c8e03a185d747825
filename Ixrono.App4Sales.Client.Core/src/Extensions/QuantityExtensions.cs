/*
 * Steps an order quantity up or down by either one or the purchase package size, depending on
 * catalog settings. Quantities are kept from reaching zero or below unless negative order lines
 * are allowed.
 */
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Models;

namespace Ixrono.App4Sales.Client.Core.Extensions
{
    public static class QuantityExtensions
    {
        /// <summary>
        /// Any positive quantity is allowed; zero and negative quantities are allowed only when
        /// NegativeOrderLinesAllowed is set.
        /// </summary>
        public static bool QuantityMinusIsAllowed(this decimal quantity, UserSettings userSettings)
        {
            return ((quantity > 0) || ((quantity <= 0) && (userSettings.NegativeOrderLinesAllowed)));
        }

        public static decimal Add(this decimal quantity, ISettingsService settingsService, decimal purchasePackageSize)
        {
            // The += changes only the local copy of the value, so the caller must use the returned
            // sum.
            return quantity += settingsService.CatalogSettings.UsePurchasePackageSize ? purchasePackageSize : 1;
        }

        /// <summary>
        /// Quantity cannot become less then 0, unless negative order lines are allowed
        /// </summary>
        public static decimal Minus(this decimal quantity, ISettingsService settingsService, decimal purchasePackageSize)
        {
            // Decreasing also uses the package size when DontDeviateFromPackageSize is set, which
            // Add does not check. For example, with package size 6 and only that flag set, 12
            // becomes 13 through Add but 6 through Minus.
            decimal decrease = settingsService.CatalogSettings.UsePurchasePackageSize || settingsService.CatalogSettings.DontDeviateFromPackageSize ? purchasePackageSize : 1;
            //negative quantity is not allowed -> set to 0
            if (!(quantity - decrease).QuantityMinusIsAllowed(settingsService.UserSettings))
            {
                return 0;
            }

            return (quantity -= decrease);
        }
    }
}
