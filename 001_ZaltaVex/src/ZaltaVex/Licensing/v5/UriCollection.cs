/*
 * Keeps an ordered list of URI strings. While VerifyUrls is on, each value reported through the
 * base collection's insert hook is checked with Enums.CheckUrl. Join and Split convert between the
 * list and a single string using '|' as the separator.
 */
using System;
using System.Text;
using System.Web;

namespace ZaltaVex.Licensing.v5
{
    [Serializable]
    internal sealed class UriCollection : WithEventsCollection
    {
        /// <summary>
        /// Defaults to true in the constructor. UseLimit.ReadXml turns it off while loading stored
        /// product URIs so they are added without the check.
        /// </summary>
        private bool _verifyUrls;

        public UriCollection()
        {            
            VerifyUrls = true;
        }

        public static readonly string[] VALID_PROTOCOLS = new string[] { Uri.UriSchemeFile, Uri.UriSchemeHttps };
        public static readonly string[] CHECK_PROTOCOLS = new string[] { Uri.UriSchemeFile, Uri.UriSchemeFtp, Uri.UriSchemeHttp, Uri.UriSchemeHttps, "urn", "uuid" };

        public string this[int index] { get { return this.InnerList[index] as string; } set { InnerList[index] = value; } }

        public bool VerifyUrls { get { return _verifyUrls; } set { _verifyUrls = value; } }

        protected override void InsertComplete(CollectionEventArgs e)
        {
            string str = e.Value as string;
            if (VerifyUrls)
                Enums.CheckUrl(str, true);
            base.InsertComplete(e);
        }

        public int Add(string value)
        {
            return InnerList.Add(value);
        }

        public void AddRange(string[] values)
        {
            if (values == null) return;
            foreach (string value in values)
                Add(value);
        }

        /// <summary>
        /// Pieces are added untrimmed; only blank ones are dropped. For example, "a| b ||" adds "a"
        /// and " b ".
        /// </summary>
        public void AddSplit(string values)
        {
            if (values == null || values.Length == 0) return;
            foreach (string v in values.Split(new char[] { '|' }))
                if (v.Trim().Length != 0) Add(v);
        }
        public void AddRange(UriCollection values)
        {
            if (values == null) return;
            foreach (string value in values)
                Add(value);
        }

        public void Insert(int index, string value)
        {
            InnerList.Insert(index, value);
        }

        public void Remove(string value)
        {
            InnerList.Remove(value);
        }

        public void CopyTo(string[] array, int index)
        {
            InnerList.CopyTo(array, index);
        }

        public int IndexOf(string value)
        {
            return InnerList.IndexOf(value);
        }

        public bool Contains(string value)
        {
            return InnerList.Contains(value);
        }


        /// <summary>
        /// An empty collection gives null rather than "". For example, ["x", "y"] gives "x|y".
        /// </summary>
        public string Join()
        {
            if (Count == 0) return null;
            StringBuilder b = new StringBuilder();
            foreach (string s in this)
            {
                if (b.Length > 0)
                    b.Append('|');
                b.Append(s);
            }
            return b.ToString();
        }

        /// <summary>
        /// Unlike AddSplit, this trims each piece and runs CheckUrl on it before testing for
        /// emptiness. For example, " a | |b" gives ["a", "b"]. Input that yields no pieces returns
        /// null rather than an empty collection.
        /// </summary>
        public static UriCollection Split(string value)
        {
            if (value == null || value.Length == 0)
                return null;
            string[] vals = value.Split(new char[] { '|' });
            UriCollection uris = new UriCollection();
            foreach (string val in vals)
            {
                string uri = val.Trim();
                Enums.CheckUrl(uri, true);
                if (uri.Length != 0)
                    uris.Add(uri);
            }
            if (uris.Count == 0)
                return null;
            return uris;
        }

        /// <summary>
        /// Follows Join, so an empty collection prints as null.
        /// </summary>
        public override string ToString()
        {
            return Join();
        }
    }
}
