/// <summary>
/// Holds a data block, a value array and a tolerance, plus an Annotation handler exposed through
/// the IHandlerSlot get and set methods.
/// </summary>
internal sealed class SolverRecord : IHandlerSlot
{
    private Annotation handler;

    public BlockInfo dataBlock;

    public double[] values;

    public double tolerance;

    public Annotation GetHandler()
    {
        return handler;
    }

    public void SetHandler(Annotation value)
    {
        handler = value;
    }
}
