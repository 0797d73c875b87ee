namespace devDept.Eyeshot
{
    /// <summary>
    /// A shape symbol command followed by its signed byte parameters.
    /// </summary>
    internal class ShapeSymbolComponentWithParams : ShapeSymbolComponent
    {
        public int[] Params { get; private set; }

        public ShapeSymbolComponentWithParams(ShapeCommand command, int[] parameters) : base(command)
        {
            Params = parameters;
        }
    }
}
