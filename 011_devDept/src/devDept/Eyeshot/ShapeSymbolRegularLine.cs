namespace devDept.Eyeshot
{
    /// <summary>
    /// A vector byte of a shape symbol: a direction (one of 16 steps counter-clockwise from +X) and a length.
    /// </summary>
    internal class ShapeSymbolRegularLine : ShapeSymbolComponent
    {
        public int Direction { get; private set; }

        public int Length { get; private set; }

        public ShapeSymbolRegularLine(int direction, int length) : base(ShapeCommand.RegularLine)
        {
            Direction = direction;
            Length = length;
        }
    }
}
