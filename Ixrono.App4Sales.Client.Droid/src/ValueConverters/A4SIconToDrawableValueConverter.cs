/*
 * Maps each A4SIcon value to the id of a drawable resource for icon bindings, so view models can
 * name icons without Android resource ids. Each listed member has its own drawable, and the switch
 * returns as soon as a case matches.
 */
using MvvmCross.Converters;
using Ixrono.App4Sales.Client.Models.Enums;
using System;
using System.Globalization;

namespace Ixrono.App4Sales.Client.Droid.ValueConverters
{
    public class A4SIconToDrawableValueConverter : MvxValueConverter<A4SIcon, int>
    {
        protected override int Convert(A4SIcon value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case A4SIcon.Order:
                    return Resource.Drawable.ic_order;
                case A4SIcon.Calculator:
                    return Resource.Drawable.ic_perm_calc_white_24dp;
                case A4SIcon.Admin:
                    return Resource.Drawable.ic_admin;
                case A4SIcon.Database:
                    return Resource.Drawable.ic_database;
                case A4SIcon.Tag:
                    return Resource.Drawable.ic_local_offer_black_24dp;
                case A4SIcon.Cart:
                    return Resource.Drawable.ic_cart;
                case A4SIcon.Quotation:
                    return Resource.Drawable.ic_quotation;
                case A4SIcon.ItemReference:
                    return Resource.Drawable.ic_item;
                case A4SIcon.RetailItems:
                    return Resource.Drawable.ic_shopping_basket;
                case A4SIcon.Information:
                    return Resource.Drawable.icon_info_black_24dp;
                case A4SIcon.Role:
                    return Resource.Drawable.ic_role;
                case A4SIcon.Camera:
                    return Resource.Drawable.ic_camera;
                // Any member not listed here yields 0, which Android does not use as a valid
                // resource id.
                default:
                    return 0;
            }
        }
    }
}
