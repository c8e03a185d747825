/*
 * One named value for display, with hyperlink, popup and collapsing flags and a line limit. The
 * ShowDescription callback stays null unless it is assigned.
 */
using System;

namespace Ixrono.App4Sales.Client.Models
{
    public class FreeField
    {
        public Action ShowDescription { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public bool IsHyperlink { get; set; }
        public bool IsPopUp { get; set; }
        public int MaximumLines { get; set; }
        public bool IsCollapsible { get; set; }
    }
}
