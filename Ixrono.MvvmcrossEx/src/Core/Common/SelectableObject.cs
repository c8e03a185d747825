namespace Ixrono.MvvmcrossEx.Core.Common
{
    /// <summary>
    /// An entry of a pick list: the code that is stored and the name that is shown.
    /// </summary>
    public class SelectableObject
    {
        public string Code { get; set; }
        public string Name { get; set; }

        /// <summary>How a list shows it.</summary>
        public override string ToString() => Name;
    }
}
