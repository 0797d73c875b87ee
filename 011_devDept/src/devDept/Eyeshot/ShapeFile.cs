using System.Collections.Generic;

namespace devDept.Eyeshot
{
    /// <summary>
    /// A compiled shape or unifont file: its symbols by character code.
    /// </summary>
    internal class ShapeFile
    {
        public string Name { get; private set; }

        public ShapeFileType ShapeFileType { get; set; }

        public Dictionary<char, ShapeSymbol> Shapes { get; private set; }

        public ShapeFile(string name)
        {
            Name = name;
            Shapes = new Dictionary<char, ShapeSymbol>();
        }

        public void Add(ShapeSymbol symbol)
        {
            Shapes[(char)symbol.Number] = symbol;
        }
    }
}
