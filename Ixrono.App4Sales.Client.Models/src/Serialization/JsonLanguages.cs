/*
 * Wraps a Languages list of Language objects under one property.
 */
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models.Serialization
{
    public class JsonLanguages
    {
        public List<Language> Languages { get; set; }
    }
}
