/*
 * The basic fields of a matrix: numeric id, index, code, description and picture id.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class MatrixBase
    {
        public int Id { get; set; }
        public int Index { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string PictureId { get; set; }
    }
}
