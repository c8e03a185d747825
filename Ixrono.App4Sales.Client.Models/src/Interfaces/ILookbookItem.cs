/*
 * Requires a settable Name and a settable list of Translation entries.
 */
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models.Interfaces
{
    public interface ILookbookItem
    {
        string Name { get; set; }
        List<Translation> Descriptions { get; set; }
    }
}
