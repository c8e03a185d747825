namespace Ixrono.App4Sales.Client.Models
{
    public class CustomDropdownValue
    {
        public int? Id { get; set; }
        public string Name { get; set; }

        /// <summary>How a list shows it.</summary>
        public override string ToString() => Name;
    }
}
