    /// <summary>
    /// Holds two Point2D3 values in public fields and has no behaviour.
    /// </summary>
    internal sealed class WorkspacePair
    {
        public Point2D3 FirstBuffer;
        public Point2D3 SecondBuffer;

        public WorkspacePair()
        {
        }
    }
