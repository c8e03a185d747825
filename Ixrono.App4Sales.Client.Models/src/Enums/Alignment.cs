/*
 * Alignment choices numbered from 0, so an unset value means Left.
 */
namespace Ixrono.App4Sales.Client.Models.Enums
{
    public enum Alignment
    {
        Left,
        Center,
        Right,
        Start
    }
}
