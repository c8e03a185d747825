/*
 * One note on a customer, linked by CustomerGuid, with its type, dates, sales rep, subject and
 * text.
 */
using System;

namespace Ixrono.App4Sales.Client.Models
{
    public class CustomerNote
    {
        public CustomerNoteTypeBase NoteType { get; set; }
        public DateTime Date { get; set; }
        public DateTime LastUpdated { get; set; }
        public Guid CustomerGuid { get; set; }
        /// <summary>
        /// Nullable, unlike the integer Id, so a note may lack this second id.
        /// </summary>
        public Guid? InternalNoteId { get; set; }
        public int Id { get; set; }
        public string Message { get; set; }
        public string SalesRep { get; set; }
        public string Subject { get; set; }
    }
}
