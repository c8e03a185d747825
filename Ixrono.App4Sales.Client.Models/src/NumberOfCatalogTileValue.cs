/*
 * A tile count with its label. The one-argument constructor uses the number's text as the label,
 * so new NumberOfCatalogTileValue(4) shows "4".
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class NumberOfCatalogTileValue
    {
        public NumberOfCatalogTileValue()
        {
        }

        public NumberOfCatalogTileValue(int value) : this(value, value.ToString())
        {
        }

        public NumberOfCatalogTileValue(int value, string displayName)
        {
            Value = value;
            DisplayName = displayName;
        }

        public string DisplayName { get; set; }
        public int Value { get; set; }
    }
}
