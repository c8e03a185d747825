/*
 * A matrix item that adds its header entries and child entries to MatrixBase.
 */
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models
{
    public class Matrix : MatrixBase
    {
        public List<MatrixEntry> Children { get; set; }
        public List<MatrixEntry> Headers { get; set; }
    }
}
