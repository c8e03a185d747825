/*
 * Flags with Ascending as 0, so HasFlag(Ascending) is always true.
 */
using System;

namespace Ixrono.App4Sales.Client.Models.Enums
{
    [Flags]
    public enum SortDirection
    {
        Ascending = 0,
        Descending = 1
    }
}
