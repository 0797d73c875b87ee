using System;
using System.Collections.Generic;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The characters of one font family that the texts of a scene need, by font style, and the
    /// ones needed from SHX (shape) fonts, so their glyphs are made once for all texts.
    /// </summary>
    public class FontData : IDisposable
    {
        private readonly Dictionary<fontStyle, HashSet<char>> characters = new Dictionary<fontStyle, HashSet<char>>();

        private readonly Dictionary<string, HashSet<char>> shxCharacters = new Dictionary<string, HashSet<char>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Records the characters of a token written in the given family and style.</summary>
        public void Add(string token, RenderContextBase renderContext, string fontFamilyName, fontStyle style)
        {
            if (!characters.TryGetValue(style, out HashSet<char> set))
            {
                set = new HashSet<char>();
                characters.Add(style, set);
            }
            set.UnionWith(token);
        }

        /// <summary>Records the characters of a token written with an SHX text style.</summary>
        public void AddSHX(string token, string fontFamilyName, TextStyle textStyle)
        {
            if (!shxCharacters.TryGetValue(fontFamilyName, out HashSet<char> set))
            {
                set = new HashSet<char>();
                shxCharacters.Add(fontFamilyName, set);
            }
            set.UnionWith(token);
        }

        /// <summary>Whether the character was recorded for the style.</summary>
        public bool Contains(char character, fontStyle style)
        {
            return characters.TryGetValue(style, out HashSet<char> set) && set.Contains(character);
        }

        public void Dispose()
        {
            characters.Clear();
            shxCharacters.Clear();
        }
    }
}
