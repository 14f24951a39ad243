/*
 * Holds a catalog state as an enum value, a text form and a list of queued completed files; both
 * constructors leave that list non-null.
 */
namespace BRILARIA.Library.Shared
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class CatalogStatus
    {
        /// <summary>
        /// Enumerable status
        /// </summary>
        public CatalogStatuses Enumeration;
        /// <summary>
        /// String status representation
        /// </summary>
        public string Status;
        /// <summary>
        /// List of files in queue
        /// </summary>
        public List<CompletedFile> QueuedFiles;

        public CatalogStatus()
        {
            QueuedFiles = new List<CompletedFile>();
        }

        public CatalogStatus(CatalogStatuses Enumeration, string Status, List<CompletedFile> QueuedFiles = null)
        {
            this.Enumeration = Enumeration;
            this.Status = Status;
            // A null or omitted list becomes a new empty one; a supplied list is stored by
            // reference, not copied.
            if (QueuedFiles == null) {
                this.QueuedFiles = new List<CompletedFile>();
            } else {
                this.QueuedFiles = QueuedFiles;
            }

        }

        public CatalogStatus Clone()
        {
            // The clone shares the same QueuedFiles list object, so queue changes made through
            // either copy show in both.
            return new CatalogStatus() { Enumeration = Enumeration, QueuedFiles = this.QueuedFiles, Status = Status };
        }
    }
}
