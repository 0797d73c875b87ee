/// <summary>
/// Holds a fixed layer index, drag and drop switches that are always true, and one shared command
/// whose action is ApplyDragMove, exposed through static getters.
/// </summary>
internal static class DragBehaviors
{
    public static readonly byte LayerIndex = 21;
    public static readonly byte? OptionalLayerIndex = null;
    private static readonly bool DragEnabled = true;
    private static readonly bool DropEnabled = true;
    /// <summary>
    /// Built once when the class initializes, so every GetBehavior call returns this same instance.
    /// </summary>
    private static readonly Command BehaviorCommand = new Command(StringResolver.GetString(-436585944), ApplyDragMove);

    public static bool IsDragEnabled()
    {
        return DragEnabled;
    }

    public static bool IsDropEnabled()
    {
        return DropEnabled;
    }

    public static Command GetBehavior()
    {
        return BehaviorCommand;
    }

    public static void ApplyDragMove(DragContext context)
    {
        double deltaX = context.iwd().wpw();
        double deltaY = context.iwd().wpw();
        // When ivx() is true, the raw deltas go to iwg; otherwise they are added to iwb's
        // coordinate, e.g. x 10 plus delta 2.5 gives 12.5.
        if (context.ivx())
        {
            context.iwg(new Coordinate(deltaX, deltaY));
        }
        else
        {
            double x = context.iwb().xki() + deltaX;
            double y = context.iwb().xkj() + deltaY;
            context.iwc(new Coordinate(x, y));
            context.ivz().mhq(x, y);
        }

        // Runs after either branch.
        context.iwd().wpz();
    }
}
