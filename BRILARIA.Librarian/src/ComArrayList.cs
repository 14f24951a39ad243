/*
 * Exposes an ArrayList to COM with virtual GetByIndex and SetByIndex, which read and write items
 * by position through the base indexer.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace BRILARIA.Librarian
{
    [ComVisible(true)]
    public class ComArrayList : ArrayList
    {
        public ComArrayList()
            : base()
        {
        }

        public virtual object GetByIndex(Int32 index)
        {
            return this[index];
        }

        public virtual void SetByIndex(Int32 index, object value)
        {
            this[index] = value;
        }
    }
}
