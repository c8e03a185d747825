/*
 * An attribute that attaches a column name to a member; the name is fixed once at construction.
 */
using System;

namespace Ixrono.App4Sales.Client.Models.Attributes
{
    public class ColumnAttribute : Attribute
    {
        public ColumnAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
