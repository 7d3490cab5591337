/*
 * Compares Ebook rows by Remotepath for Distinct, while the hash comes from the lower-cased
 * ToString of the book.
 */
using QualaRix.Model.Client;
using System;
using System.Collections.Generic;

namespace QualaRix.Medias.ViewModels
{
    public class CustomerPhoneCompare : IEqualityComparer<Ebook>
    {
        public bool Equals(Ebook x, Ebook y)
        {
            return x.Remotepath == y.Remotepath;
        }

        public int GetHashCode(Ebook obj)
        {
            return obj.ToString().ToLower().GetHashCode();
        }

    }
}
