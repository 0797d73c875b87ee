/// <summary>
/// Plain data for one link: an id, two flags, the next link in a chain, two anchors and an owner.
/// </summary>
internal sealed class Link3
{
    internal int id;

    internal bool isVisible;

    internal bool isDirty;

    internal Link3 next;

    internal Anchor2 start;

    internal Anchor2 end;

    internal LinkOwner owner;
}
