namespace Ixrono.App4Sales.Client.Models
{
    public class Country
    {
        public string IsoCode { get; set; }
        public string Value { get; set; }

        /// <summary>How a list shows it.</summary>
        public override string ToString() => Value;
    }
}
