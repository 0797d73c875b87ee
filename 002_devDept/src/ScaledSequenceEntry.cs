/*
 * Reads a Container record from a DataSource and exposes its element count through ICounter.
 */
using System;

internal sealed class ScaledSequenceEntry : ICounter
{
    private Container mContainer;
    public ScaledSequenceEntry(Container container, Single scale)
    {
        this.mContainer = container;
    }

    public Int32 Count => this.mContainer.Count;

    public static ScaledSequenceEntry FromSource(DataSource source)
    {
        return new ScaledSequenceEntry(Container.ReadRecord(source), source.GetHeader().GetScale());
    }
}
