namespace Ixrono.App4Sales.Client.Models
{
    public class CustomDropdownValue
    {
        public int? Id { get; set; }
        public string Name { get; set; }
    }
}
