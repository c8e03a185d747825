/*
 * Base order line holding an item and an Id that is a new Guid per instance.
 */
namespace Ixrono.App4Sales.Client.Core.Models
{
    using System;

    using Ixrono.App4Sales.Client.Models;

    public class OrderLineBase
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public ItemBase Item { get; set; }
    }
}
