/*
 * An archive node that reports the Array kind and whose AddAt can require a new child to match the
 * existing children; the readOnly flag given at construction decides whether that check runs.
 */
using System;

internal sealed class ReadOnlyNode : PathNode
{
    private bool readOnly;

    public ReadOnlyNode(
        ArchiveReader reader,
        bool readOnly)
    : base(reader)
    {
        this.readOnly = readOnly;
    }

    public override ValueKind GetKind()
    {
        return ValueKind.Array;
    }

    public bool IsReadOnly()
    {
        RequireArchive(StringResources.GetString(922953245), 25, StringResources.GetString(922953136));
        return readOnly;
    }

    public override void AddAt(long position, ArchiveNode node)
    {
        RequireArchive(StringResources.GetString(922953245), 30, StringResources.GetString(922953255));
        // The match check runs only when readOnly is false: if MatchesNode fails for any existing
        // child, the add throws before base.AddAt runs. With readOnly true, any node is added.
        if (!readOnly)
        {
            foreach (ArchiveNode child in children)
            {
                if (!child.MatchesNode(node))
                {
                    throw new Exception();
                }
            }
        }

        base.AddAt(position, node);
    }
}
