/*
 * A named item with a color that produces one color-marker entity.
 */
using System.Drawing;

internal sealed class ColoredItem : ItemCollection
{
    public ColoredItem(int id, string name, Color color)
        : base(new object[] { id, name }, name)
    {
        ItemColor = color;
        HasColor = true;
        Keyword = StringResolver.Lookup(965893889);
        Level = 3;
    }

    /// <summary>
    /// AssignId takes the next id through the ref parameter, so successive calls give distinct ids.
    /// </summary>
    public override void CreateEntities(ref int nextId, string name)
    {
        EntityBase entity = new ColorMarker(ItemColor, name);
        entity.AssignId(ref nextId);
        Entities.Add(entity);
    }
}
