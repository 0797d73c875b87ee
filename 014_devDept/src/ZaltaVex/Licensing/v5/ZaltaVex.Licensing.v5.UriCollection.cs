using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters;
using System.Text;

namespace ZaltaVex.Licensing.v5
{
    [Serializable]
    internal sealed class UriCollection : WithEventsCollection
    {
        /// <summary>
        /// URI scheme names kept as public lists. Nothing in this class reads them.
        /// </summary>
        public static readonly string[] DefaultExternalSources = new string[] { "file", "http" };

        public static readonly string[] ReadableExternalSources = new string[] {
            "file",
            "https",
            "isostore",
            "http",
            "net.pipe",
            "net.tcp"
        };
        /// <summary>
        /// Set to true by the constructor. A caller loading stored data can switch it off
        /// temporarily; UseLimit's XML loader does this.
        /// </summary>
        private bool _validateExternalSources;

        public UriCollection()
        {
            ValidateExternalSources = true;
        }

        [IndexerName("Item")]
        public string this[int index]
        {
            get { return this.InnerList[index] as string; }
            set { this.InnerList[index] = value; }
        }

        public bool ValidateExternalSources
        {
            get { return _validateExternalSources; }
            set { _validateExternalSources = value; }
        }

        protected override void OnInsert(CollectionEventArgs value)
        {
            string uriString = value.Value as string;
            // The validator is not consulted while the flag is false.
            if (ValidateExternalSources)
            {
                SourceUriValidator.IsAcceptableSourceUri(uriString, true);
            }
            base.OnInsert(value);
        }

        public int Add(string value)
        {
            return this.InnerList.Add(value);
        }

        public void AddRange(string[] values)
        {
            if (values == null)
            {
                return;
            }

            foreach (string val in values)
            {
                this.Add(val);
            }
        }

        public void AddRange(string values)
        {
            // Blank parts are skipped, but non-blank parts are added without trimming, so "a| b"
            // adds "a" and " b".
            if (values == null || values.Length == 0)
            {
                return;
            }

            foreach (string val in values.Split('|'))
            {
                if (val.Trim().Length == 0)
                {
                    continue;
                }
                this.Add(val);
            }
        }

        public void AddRange(UriCollection values)
        {
            if (values == null)
            {
                return;
            }

            // Copies the other collection's items one by one through Add.
            foreach (string val in (IEnumerable)values)
            {
                this.Add(val);
            }
        }

        public void Insert(int index, string value)
        {
            this.InnerList.Insert(index, value);
        }

        public void Remove(string value)
        {
            this.InnerList.Remove(value);
        }

        public void CopyTo(string[] array, int index)
        {
            this.InnerList.CopyTo(array, index);
        }

        public int IndexOf(string value)
        {
            return this.InnerList.IndexOf(value);
        }

        public bool Contains(string value)
        {
            return this.InnerList.Contains(value);
        }

        /// <summary>
        /// Returns null for an empty collection rather than an empty string. The items "a" and "b"
        /// compile to "a|b".
        /// </summary>
        public string Compile()
        {
            if (this.Count == 0)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            foreach (string str in (IEnumerable)this)
            {
                if (sb.Length > 0)
                {
                    sb.Append('|');
                }
                sb.Append(str);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns null for null or empty input, and also when every part is blank, as in " | ".
        /// </summary>
        public static UriCollection Create(string strValues)
        {
            if (strValues == null || strValues.Length == 0)
            {
                return null;
            }

            string[] strParts = strValues.Split('|');

            UriCollection uris = new UriCollection();
            foreach (string strPart in strParts)
            {
                string s = strPart.Trim();
                // Each trimmed part, including blank ones, is passed to the validator before
                // blanks are dropped.
                SourceUriValidator.IsAcceptableSourceUri(s, true);

                if (s.Length == 0)
                {
                    continue;
                }
                uris.Add(s);
            }

            if (uris.Count == 0)
            {
                return null;
            }
            return uris;
        }

        public override string ToString()
        {
            // Because Compile returns null for an empty collection, ToString does too.
            return Compile();
        }
    }
}
