/*
 * Block that reads one source id when it is constructed and, in ResolveSources, looks that id up
 * as either an aln or a bid. An aln supplies zen from its zef and the three zem values from mrd,
 * mre and mrf; otherwise a bid supplies only zen.
 */
using System.Collections;

internal sealed class Point3Binding : BlockBase
{
    internal aln pointSource;
    internal bid indexSource;
    private int sourceId = -1;

    internal Point3Binding(LoadContext context, Hashtable table) : base(context.jez, context.jey, string.Empty, table)
    {
        this.sourceId = context.jfq(0, 0);
        // zem is sized for three values before ResolveSources fills it, and it stays all zeros
        // when only a bid resolves or when nothing resolves.
        this.zem = new double[3];
    }

    internal override void ResolveSources()
    {
        aln collection = this.zeq(this.sourceId, this.zei) as aln;
        this.indexSource = (this.zeq(this.sourceId, this.zei) as bid);
        if (collection != null)
        {
            this.pointSource = collection;
            bool flag = this.pointSource != null;
            if (flag)
            {
                this.zen = this.pointSource.zef;
                this.zem[0] = this.pointSource.mrd;
                this.zem[1] = this.pointSource.mre;
                this.zem[2] = this.pointSource.mrf;
                return;
            }
        }
        else
        {
            bool flag2 = this.indexSource != null;
            if (flag2)
            {
                this.zen = this.indexSource.sbb;
            }
        }
    }
}
