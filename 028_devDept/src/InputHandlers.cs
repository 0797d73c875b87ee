/// <summary>
/// Static holder for fixed settings and a shared drag command built around MoveBy. MoveBy takes two
/// successive stepper values as x and y offsets, moves the view to the shifted position, stores
/// that position in the context and resets the stepper.
/// </summary>
internal static class InputHandlers
{
    public static readonly byte DefaultSpacing = 5;

    public static readonly byte? FallbackLevel = null;

    private static readonly bool enabled = true;

    private static readonly bool shown = true;

    private static readonly Command mover = new Command(StringResolver.GetString(-436585800), MoveBy);

    public static bool CanEnable()
    {
        return enabled;
    }

    public static bool CanShow()
    {
        return shown;
    }

    public static Command GetMover()
    {
        return mover;
    }

    public static void MoveBy(DragContext context)
    {
        double x, y;
        double offsetX = context.GetStepper().Next();
        double offsetY = context.GetStepper().Next();

        x = context.GetPosition().X() + offsetX;
        y = context.GetPosition().Y() + offsetY;

        context.GetView().MoveTo(x, y);
        context.SetPosition(new Coordinate(x, y));
        context.GetStepper().Reset();
    }
}
