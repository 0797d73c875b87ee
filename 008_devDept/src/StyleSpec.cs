/// <summary>
/// One filter entry of a parameter dictionary: its direction, its order and its count, each
/// read from the entry (a missing one reads as the default).
/// </summary>
internal sealed class StyleSpec
{
    internal enum DirectionMode
    {
        Default,
        Forward,
        Backward,
        Both,
    }

    internal enum OrderMode
    {
        Normal,
        Reversed,
    }

    private readonly DirectionMode direction;
    private readonly OrderMode order;
    private readonly int count;

    public StyleSpec(DirectionMode direction, OrderMode order, int count)
    {
        this.direction = direction;
        this.order = order;
        this.count = count;
    }

    /// <summary>
    /// The entry a dictionary without one stands for: default direction, normal order, no count.
    /// </summary>
    public static StyleSpec CreateDefault()
    {
        return new StyleSpec(DirectionMode.Default, OrderMode.Normal, 0);
    }

    public DirectionMode GetDirection()
    {
        return direction;
    }

    public OrderMode GetOrder()
    {
        return order;
    }

    public int GetCount()
    {
        return count;
    }
}
