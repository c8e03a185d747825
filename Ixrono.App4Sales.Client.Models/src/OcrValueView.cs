/*
 * One recognized text value, with the fields it may go to and the one chosen.
 */
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models
{
    public class OcrValueView
    {
        public List<OcrFieldSelection> Options { get; set; }
        public OcrFieldSelection SelectedValue { get; set; }
        public int SortNumber { get; set; }
        public string TextValue { get; set; }
    }
}
