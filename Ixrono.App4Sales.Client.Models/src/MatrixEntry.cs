/*
 * One header or child of a matrix, ordered by Sequence.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class MatrixEntry
    {
        public int Id { get; set; }
        public int Sequence { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
