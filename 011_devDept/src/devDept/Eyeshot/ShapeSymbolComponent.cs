namespace devDept.Eyeshot
{
    /// <summary>
    /// One command of a shape symbol.
    /// </summary>
    internal class ShapeSymbolComponent
    {
        public ShapeCommand Command { get; private set; }

        public ShapeSymbolComponent(ShapeCommand command)
        {
            Command = command;
        }
    }
}
