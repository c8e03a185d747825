/*
 * Wraps the attachment list so that an order nests it under Attachments.
 */
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class ApiAttachmentList
    {
        public List<ApiAttachment> Attachments { get; set; }
    }
}
