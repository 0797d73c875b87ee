/*
 * Caches glyph data for one font style in a dictionary keyed by text, where each value is a
 * FontStyleCharData built either from supplied entities or on demand from a render context. The
 * stored scale is passed to every entry that AddCharacter creates, and Dispose disposes every
 * cached entry.
 */
namespace devDept.Eyeshot
{
    using devDept.Eyeshot.Entities;
    using devDept.Geometry;
    using devDept.Graphics;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    [Serializable]
    public class FontStyleData : Dictionary<string, FontStyleCharData>, IDisposable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double scaleToUnitSize;

        internal FontStyleData(double scaleToUnitSize)
        {
            this.scaleToUnitSize = scaleToUnitSize;
        }

        /// <summary>
        /// Each char key becomes a one-character string key, and the int scale is widened to
        /// double.
        /// </summary>
        public FontStyleData(int scaleToUnitSize, Dictionary<char, IList<Entity>> characterDictionary)
        {
            this.scaleToUnitSize = scaleToUnitSize;
            foreach (var entry in characterDictionary)
            {
                this[entry.Key.ToString()] = new FontStyleCharData(characterDictionary[entry.Key]);
            }
        }

        internal double GetUnitSize()
        {
            return this.scaleToUnitSize;
        }

        public void Dispose()
        {
            if (this.Values != null)
            {
                foreach (var charData in this.Values)
                {
                    charData.Dispose();
                }
            }
        }

        internal void AddCharacter(string Text, RenderContextBase renderContext, string fontName, FontStyle fontStyle)
        {
            try
            {
                // A duplicate text keeps its first entry and is never rebuilt.
                if (this.ContainsKey(Text) == false)
                {
                    this.Add(Text, new FontStyleCharData(Text, renderContext, fontName, fontStyle, this.GetUnitSize()));
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Unlike the overload above, this one builds the entry from textStyle, ignores fontName
        /// and fontStyle, and lets exceptions propagate.
        /// </summary>
        internal void AddCharacter(string Text, RenderContextBase renderContext, string fontName, FontStyle fontStyle, TextStyle textStyle)
        {
            if (this.ContainsKey(Text) == false)
            {
                this.Add(Text, new FontStyleCharData(Text, renderContext, textStyle, this.GetUnitSize()));
            }
        }
    }
}
