/*
 * Gender choices where Unknown is 0, the value of an unset field.
 */
namespace Ixrono.App4Sales.Client.Models.Enums
{
    public enum GenderType
    {
        Unknown,
        Female,
        Male
    }
}
