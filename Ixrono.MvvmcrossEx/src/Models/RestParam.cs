namespace Ixrono.MvvmcrossEx.Models
{
    /// <summary>
    /// One query parameter of a REST call.
    /// </summary>
    public class RestParam
    {
        public RestParam(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public object Value { get; set; }
    }
}
