internal static class VerticalMoveOperators
{
    public static readonly byte DefaultPrecision = 7;

    public static readonly byte? OptionalFlags = null;

    private static readonly bool Active = true;
    private static readonly bool Traced = true;

    private static readonly NamedHandler Handler = new NamedHandler(
        ResourceStrings.GetString(984688194),
        ExecuteVerticalMove);

    public static bool IsActive() => Active;

    public static bool IsTraced() => Traced;

    public static NamedHandler GetHandler() => Handler;

    /// <summary>
    /// Moves the end of the last element vertically by the queued distance and updates the current point.
    /// </summary>
    /// <param name="state">The current operator state.</param>
    public static void ExecuteVerticalMove(ItemIndex state)
    {
        // Only the first queued value is used. The buffer is cleared afterwards, so extra operands
        // are dropped.
        double distance = state.GetPrimaryBuffer().Dequeue();
        Point2D2 current = state.GetCurrentItem();
        double y = current.GetY() + distance;
        // At least one item must exist, because with none the index is -1.
        ContentElement last = state.GetItems()[state.GetItems().Count - 1];
        // x is unchanged. For example, current (2,5) and distance 3 give an end point and new
        // current point of (2,8).
        last.LineTo(current.GetX(), y);
        state.SetCurrentItem(new Point2D2(current.GetX(), y));
        state.GetPrimaryBuffer().Clear();
    }
}
