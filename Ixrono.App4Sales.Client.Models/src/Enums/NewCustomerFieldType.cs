/*
 * Field input kinds numbered 0 to 11, Text first; the trailing comma after Date adds no member.
 */
namespace Ixrono.App4Sales.Client.Models.Enums
{
    public enum NewCustomerFieldType
    {
        Text,
        Password,
        Numeric,
        Dropdown,
        Language,
        Country,
        Gender,
        PriceList,
        PaymentCondition,
        VatLiable,
        Boolean,
        Date,
    }
}
