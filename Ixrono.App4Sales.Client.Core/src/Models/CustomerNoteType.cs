namespace Ixrono.App4Sales.Client.Core.Models
{
    using Ixrono.App4Sales.Client.Models;
    using Ixrono.MvvmcrossEx.Core.Extensions;

    /// <summary>
    /// Key and Name share one field: Key returns the stored text that is sent to the server, and
    /// Name returns its translation.
    /// </summary>
    public class CustomerNoteType : CustomerNoteTypeBase
    {
        /// <summary>
        /// Field which local name is saved to the server.
        /// </summary>
        private string _name;
        public int Id { get; set; }

        /// <summary>
        /// Overwriting the <see cref="CustomerNoteTypeBase"/> Key.
        /// The local name is send to the server for the key.
        /// </summary>
        public override string Key { get => _name; set => _name = value; }

        /// <summary>
        /// Setting Name also changes Key, because both write the same field.
        /// </summary>
        public string Name { get => _name.Translate(); set => _name = value; }

        public bool Default { get; set; }
    }
}
