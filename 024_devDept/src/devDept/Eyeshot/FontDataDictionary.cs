using System;
using System.Collections.Generic;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The glyph data of each font family the texts of a scene use, by family name (not case
    /// sensitive, as font family names are).
    /// </summary>
    public class FontDataDictionary : Dictionary<string, FontData>
    {
        public FontDataDictionary() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>Adds the entry unless the family has one already; tells whether it was added.</summary>
        public bool TryAdd(string fontFamilyName, FontData fontData)
        {
            if (ContainsKey(fontFamilyName))
                return false;
            Add(fontFamilyName, fontData);
            return true;
        }
    }
}
