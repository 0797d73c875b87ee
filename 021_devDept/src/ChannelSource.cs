/*
 * Resolves a channel source from two reference indices read from a ConfigRecord, binding it to
 * either an ItemShape or a SourceEntry. ResolveState tries both indices as shapes before trying
 * either as an entry; the first match wins and later candidates are ignored.
 */
using System.Collections;

internal sealed class ChannelSource : Element2
{
    internal ItemShape table;
    internal SourceEntry curve;
    private int firstIndex = -1;
    private int secondIndex = -1;

    internal ChannelSource(ConfigRecord record, Hashtable hashtable)
        : base(record.ffa, record.fez, string.Empty, hashtable)
    {
        firstIndex = record.ffr(0, 0);
        secondIndex = record.ffr(1, 0);
        // Three slots hold the X, Y and Z copied from a resolved shape; an entry leaves them at
        // zero.
        lqb = new double[3];
    }

    internal override void ResolveState()
    {
        ItemShape firstShape = lqf(firstIndex, lpx) as ItemShape;
        ItemShape secondShape = lqf(secondIndex, lpx) as ItemShape;
        SourceEntry firstEntry = lqf(firstIndex, lpx) as SourceEntry;
        SourceEntry secondEntry = lqf(secondIndex, lpx) as SourceEntry;

        if (firstShape != null)
        {
            table = firstShape;
            lqc = table.lpu;
            lqb[0] = table.X;
            lqb[1] = table.Y;
            lqb[2] = table.Z;
        }
        else if (secondShape != null)
        {
            table = secondShape;
            lqc = table.lpu;
            lqb[0] = table.X;
            lqb[1] = table.Y;
            lqb[2] = table.Z;
        }
        else if (firstEntry != null)
        {
            curve = firstEntry;
            lqc = curve.SourcePath;
        }
        else if (secondEntry != null)
        {
            curve = secondEntry;
            lqc = curve.SourcePath;
        }
    }
}
