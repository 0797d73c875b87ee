/*
 * Holds static defaults (a level of 7, no optional level, and enabled and visible flags) plus one
 * named action, whose handler moves the context's current point vertically.
 */
using System;

internal static class NodeShiftDefaults
{
    public static readonly byte DefaultLevel = 7;

    public static readonly byte? OptionalLevel = null;

    private static readonly bool enabled = true;

    private static readonly bool visible = true;

    /// <summary>
    /// The handler is bound once during type initialisation, and GetRule hands out this one
    /// instance.
    /// </summary>
    private static readonly NamedAction rule = new NamedAction(StringTable.plg(-908918087), new Action<OperationContext>(ApplyShift));

    public static bool IsEnabled()
    {
        return NodeShiftDefaults.enabled;
    }

    public static bool IsVisible()
    {
        return NodeShiftDefaults.visible;
    }

    public static NamedAction GetRule()
    {
        return NodeShiftDefaults.rule;
    }

    /// <summary>
    /// Reads the offset from iys().yqi() and adds it to the current point's Y. It sends the old X
    /// and the new Y to the object from iyo(), stores the moved point back through iyr, and finally
    /// calls yql on the iys() object.
    /// </summary>
    public static void ApplyShift(OperationContext context)
    {
        double shift = context.iys().yqi();
        Point2 point = context.iyq();
        double y = point.Y + shift;
        jb target = context.iyo();
        point = context.iyq();
        target.fik(point.X, y);
        OperationContext operation = context;
        point = context.iyq();
        operation.iyr(new Point2(point.X, y));
        context.iys().yql();
    }
}
