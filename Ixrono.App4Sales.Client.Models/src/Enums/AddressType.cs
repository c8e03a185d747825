/*
 * Four address kinds numbered 0 to 3 in declaration order, ALT first.
 */
namespace Ixrono.App4Sales.Client.Models.Enums
{
    public enum AddressType
    {
        ALT,
        VIS,
        DEL,
        INV
    }
}
