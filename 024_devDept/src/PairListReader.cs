/*
 * Reads a counted list of byte-string pairs from an item source and hands them to a decoder
 * builder as its layers.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;

internal sealed class PairListReader : IRenderPass<NumericObject>
{
    public PairListReader()
    {
    }

    public void Visit(NumericObject repair, IItemSource backup, PrefixCodeDecoderBuilder restore)
    {
        // The count from repair sizes the list up front and bounds the loop. A negative count
        // makes the List constructor throw ArgumentOutOfRangeException.
        List<CodeEntry> points = new List<CodeEntry>(repair.ToInt());

        for (int i = 0; i < repair.ToInt(); i++)
        {
            if (!backup.HasItem())
                throw new InvalidOperationException(StringTable.lha(873969137));

            // Skips the marker check when the item is not an EndMarker, so a ByteStringValue falls through
            // to the x read.
            EndMarker tokenType = backup.GetItem() as EndMarker;
            // An EndMarker with the expected value ends the list early, so fewer pairs than the
            // count may be collected.
            if (tokenType != null && tokenType.GetValue() == StringTable.lha(873969092))
                break;

            // Each pair needs two ByteStringValue items in a row. A missing or mistyped item
            // throws, with the offending item appended to the message.
            ByteStringValue xExpr = backup.GetItem() as ByteStringValue;
            if (xExpr == null)
                throw new InvalidOperationException(StringTable.lha(873966140) + backup.GetItem());

            ByteStringValue yExpr;
            if (!backup.HasItem())
                throw new InvalidOperationException(StringTable.lha(873966140) + backup.GetItem());
            yExpr = backup.GetItem() as ByteStringValue;
            if (yExpr == null)
                throw new InvalidOperationException(StringTable.lha(873966140) + backup.GetItem());

            points.Add(new CodeEntry(xExpr.GetBytes(), yExpr.GetBytes()));
        }

        // SetLayers receives the collected pairs even when the end marker stopped the loop early.
        restore.SetLayers(points);
    }
}
