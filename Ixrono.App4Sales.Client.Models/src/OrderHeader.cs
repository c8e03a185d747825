/*
 * One column of an order line table. Position sets its place, and Width stays null when no width
 * is given.
 */
using System;
using Ixrono.App4Sales.Client.Models.Enums;

namespace Ixrono.App4Sales.Client.Models
{
    public class OrderHeader
    {
        public int Position { get; set; }
        public string Name { get; set; }
        public Alignment Alignment { get; set; }
        public string Type { get; set; }
        public bool Bold { get; set; }
        public int? Width { get; set; }
        public bool NameVisible { get; set; }
    }
}
