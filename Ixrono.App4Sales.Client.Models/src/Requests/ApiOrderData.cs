/*
 * The order's free text: notes and three remark fields.
 */
namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class ApiOrderData
    {
        public string Notes { get; set; }
        public string Remark1 { get; set; }
        public string Remark2 { get; set; }
        public string Remark3 { get; set; }
    }
}
