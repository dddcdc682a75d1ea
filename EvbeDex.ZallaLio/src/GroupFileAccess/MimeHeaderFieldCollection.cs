/*
 * A typed list of MimeHeaderField items built on CollectionBase. Each method passes its call
 * straight to the inner List, which stores the items, and the indexer casts each item back to
 * MimeHeaderField when it is read.
 */
using System.Collections;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
    public class MimeHeaderFieldCollection : CollectionBase
    {
        public int Add(MimeHeaderField part)
        {
            return List.Add(part);
        }

        public void Insert(int index, MimeHeaderField part)
        {
            List.Insert(index, part);
        }

        public void Remove(MimeHeaderField part)
        {
            List.Remove(part);
        }

        public bool Contains(MimeHeaderField part)
        {
            return List.Contains(part);
        }

        public int IndexOf(MimeHeaderField part)
        {
            return List.IndexOf(part);
        }

        public void CopyTo(MimeHeaderField[] array, int index)
        {
            List.CopyTo(array, index);
        }

        public MimeHeaderField this[int index]
        {
            get { return (MimeHeaderField)List[index]; }
            set { List[index] = value; }
        }
    }
}
