using System;
using System.Collections.Generic;

namespace devDept.Eyeshot
{
    /// <summary>
    /// A named hatch pattern: the pattern lines that, repeated, fill a hatched region.
    /// </summary>
    [Serializable]
    public class HatchPattern : ICloneable, devDept.Graphics.IKeyedCollectionItem<HatchPattern>
    {
        public HatchPattern(string name, IEnumerable<HatchPatternLine> lines)
        {
            Name = name;
            Lines = new List<HatchPatternLine>(lines);
        }

        public string Name { get; set; }

        public List<HatchPatternLine> Lines { get; }

        public string GetKey()
        {
            return Name;
        }

        /// <summary>
        /// A copy with its own copies of the lines.
        /// </summary>
        public virtual object Clone()
        {
            return new HatchPattern(Name, Lines.ConvertAll(line => (HatchPatternLine)line.Clone()));
        }
    }

    /// <summary>
    /// The hatch patterns of a model, reached by index or by name (ignoring case).
    /// </summary>
    [Serializable]
    public class HatchPatternKeyedCollection : EyeshotKeyedCollection<HatchPattern>
    {
        public HatchPatternKeyedCollection() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        protected override string GetKeyForItem(HatchPattern item)
        {
            return item.Name;
        }
    }
}
