/*
 * A block that reads a target id from the load context, and later, in ResolveBoundTarget, looks it
 * up with zeq and keeps it only if it is a ResolvedTarget.
 */
using System.Collections;

internal sealed class SectionBinding : BlockBase
{
    private ResolvedTarget target;

    private int targetId = -1;

    internal SectionBinding(LoadContext context, Hashtable idMap)
        : base(context.jez, context.jey, string.Empty, idMap)
    {
        target = null;

        targetId = context.jfq(0, 0);
    }

    internal override void ResolveBoundTarget()
    {
        BlockBase obj = zeq(targetId, zei);

        if (obj != null)
        {
            target = obj as ResolvedTarget;
        }
    }
}
