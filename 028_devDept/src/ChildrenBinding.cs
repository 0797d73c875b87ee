/*
 * Block that reads a list of child ids when it is constructed and later, in ResolveChildren, turns
 * them into cjw objects collected in a list that GetChildren hands out. The ids are read in the
 * constructor because ResolveChildren acts only on a list that already holds two or three ids.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed class ChildrenBinding : BlockBase
{
    internal ChildrenBinding(LoadContext context, Hashtable table) : base(context.jez, context.jey, string.Empty, table)
    {
        this.first = null;
        this.second = null;
        this.third = null;
        this.childIds = null;
        this.children = new List<cjw>();
        context.jfr(0, ref this.childIds);
    }

    internal override void ResolveChildren()
    {
        // Only lists of exactly three or exactly two ids are resolved, and a null list or any
        // other count leaves children empty. A lookup that is not a cjw stores null both in its
        // slot and in the list.
        bool flag = this.childIds != null && this.childIds.Count == 3;
        if (flag)
        {
            this.first = (this.zeq(this.childIds[0], this.zei) as cjw);
            this.second = (this.zeq(this.childIds[1], this.zei) as cjw);
            this.third = (this.zeq(this.childIds[2], this.zei) as cjw);
            this.children.Add(this.first);
            this.children.Add(this.second);
            this.children.Add(this.third);
        }
        bool flag2 = this.childIds != null && this.childIds.Count == 2;
        if (flag2)
        {
            this.first = (this.zeq(this.childIds[0], this.zei) as cjw);
            this.second = (this.zeq(this.childIds[1], this.zei) as cjw);
            this.children.Add(this.first);
            this.children.Add(this.second);
        }
    }

    /// <summary>
    /// Hands out the block's own list by reference, so changes the caller makes show up in this
    /// block.
    /// </summary>
    internal void GetChildren(ref List<cjw> references)
    {
        references = this.children;
    }

    private cjw first;

    private cjw second;

    private cjw third;

    private List<int> childIds;

    private List<cjw> children;
}
