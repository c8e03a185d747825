using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Models
{
    /// <summary>
    /// Display name is the technical name run through translation, so it follows the current
    /// language.
    /// </summary>
    public class PdfType
    {
        /// <summary>
        /// The technical name.
        /// </summary>
        public string TechnicalName { get; set; }

        /// <summary>
        /// The name.
        /// </summary>
        public string Name => TechnicalName.Translate();
    }
}
