using System;

internal sealed class EdgePair
{
    public BulgedSegment PrimaryBuffer = new BulgedSegment();
    public BulgedSegment SecondaryBuffer = new BulgedSegment();
}
