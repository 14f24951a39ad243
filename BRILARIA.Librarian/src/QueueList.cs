/*
 * Keeps pending downloads in insertion order, as a list with queue-style methods, and logs each
 * enqueue. Dequeue() removes the oldest item; Dequeue(bool) removes the oldest item whose
 * RequiresLogin matches, or returns null.
 */
using System.Collections.Generic;
using BRILARIA.Library.Shared;

namespace BRILARIA.Librarian
{
    class QueueList : List<DownloadFile>
    {
        public void Enqueue(DownloadFile NewItem)
        {
            EventLogging.WriteLog("Enqueuing file: " + NewItem.Source);
            base.Add(NewItem);
        }

        public DownloadFile Dequeue()
        {
            // Throws ArgumentOutOfRangeException on an empty list.
            DownloadFile ret = this[0];
            base.Remove(ret);
            return ret;
        }

        public DownloadFile Dequeue(bool RequiresLogin) 
        {
            DownloadFile ReturnItem = null;

            base.ForEach(x => 
                {
                    // The null check keeps the first match, though ForEach still visits every
                    // item.
                    if (x.RequiresLogin == RequiresLogin && ReturnItem == null)
                    {
                        ReturnItem = x;
                    }
                });

            if(ReturnItem != null)
            {
                base.Remove(ReturnItem);
            }

            return ReturnItem;

        }
    }
}
