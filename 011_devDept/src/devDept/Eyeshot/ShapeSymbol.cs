using System.Collections.Generic;

namespace devDept.Eyeshot
{
    /// <summary>
    /// A symbol of a shape file: its number, name, byte length in the file and commands.
    /// </summary>
    internal class ShapeSymbol
    {
        public uint Number { get; private set; }

        public string Name { get; set; }

        public int LengthInStream { get; private set; }

        public ShapeFile Owner { get; private set; }

        public List<ShapeSymbolComponent> Items { get; private set; }

        public ShapeSymbol(uint number, int lengthInStream, ShapeFile owner)
        {
            Number = number;
            LengthInStream = lengthInStream;
            Owner = owner;
            Items = new List<ShapeSymbolComponent>();
        }
    }
}
