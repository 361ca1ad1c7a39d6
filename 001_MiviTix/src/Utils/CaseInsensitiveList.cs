/*
 * A string list whose Contains and IndexOf ignore case, comparing with the current culture. They
 * hide the base methods rather than override them, so calls made through a List<string> reference
 * still match case.
 */
using System.Collections.Generic;

namespace MiviTix.Utils
{
    public class CaseInsensitiveList : List<string>
    {
        public CaseInsensitiveList() : base() { }

        public new bool Contains(string item)
        {
            foreach (string str in this)
            {
                if (string.Compare(str, item, true) == 0)
                    return true;
            }
            return false;
        }

        public new int IndexOf(string item)
        {
            for (int i = 0; i < this.Count; ++i)
            {
                if (string.Compare(this[i], item, true) == 0)
                    return i;
            }

            return -1;
        }
    }
}
