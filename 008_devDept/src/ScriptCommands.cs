internal static class ScriptCommands
{
    public static readonly byte DefaultIndex = 21;
    public static readonly System.Nullable<byte> OptionalIndex = default(System.Nullable<byte>);
    private static readonly bool loaded = true;
    private static readonly bool ready = true;
    private static readonly NamedHandler definition = new NamedHandler(ResourceStrings.GetString(984688334), new System.Action<ItemIndex>(ApplyOffset));
    public static bool IsLoaded()
    {
        return loaded;
    }
    public static bool IsReady()
    {
        return ready;
    }
    public static NamedHandler GetDefinition()
    {
        return definition;
    }
    /// <summary>
    /// Two values are read in order, dx then dy, so swapping the calls swaps the axes. When active,
    /// the offset is queued instead of applied. Otherwise it moves the current point and starts a
    /// new element there.
    /// </summary>
    public static void ApplyOffset(ItemIndex index)
    {
        double dx = index.GetPrimaryBuffer().joh();
        double dy = index.GetPrimaryBuffer().joh();
        if (index.GetIsActive())
        {
            index.Enqueue(new Point2D2(dx, dy));
        }
        else
        {
            double x = index.GetCurrentItem().aaqg() + dx;
            double y = index.GetCurrentItem().aaqh() + dy;
            index.SetCurrentItem(new Point2D2(x, y));
            index.GetItems().Add(new ContentElement());
            index.GetItems()[index.GetItems().Count - 1].xns(x, y);
        }
        index.GetPrimaryBuffer().jok();
    }
}
