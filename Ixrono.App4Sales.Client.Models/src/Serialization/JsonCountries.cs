/*
 * Wraps a Countries list of Country objects under one property.
 */
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models.Serialization
{
    public class JsonCountries
    {
        public List<Country> Countries { get; set; }
    }
}
