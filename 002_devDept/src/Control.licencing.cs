/*
 * Holds two TimeSetting node types that read their arguments from a CallNode and later resolve a
 * numeric id into a ResolverBase, plus a dictionary key that names an entity together with the
 * chain of block references leading to it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;

internal sealed class TextReference : TimeSetting
{
    string text;
    string format;
    string key;
    int referenceId = -1;

    internal TextReference(CallNode node, Hashtable table) : base(node, table)
    {
        key = node.GetStringArg(0);
        text = node.GetStringArg(1);
        format = node.GetStringArg(2);
        timeLimit = node.GetNumber(0, 0);
        referenceId = node.GetInt(0, 0);
    }

    /// <summary>
    /// Looks the stored id up in the registry; if nothing is found, tagInfo keeps its value, and a
    /// node that is not a ResolverBase sets it to null.
    /// </summary>
    internal override void Resolve()
    {
        CachedNode found = FindById(referenceId, Registry);
        if (found != null)
        {
            tagInfo = found as ResolverBase;
        }
    }
}



internal sealed class IndexReference : TimeSetting
{
    internal string label;
    int referenceId = -1;

    internal IndexReference(CallNode node, Hashtable table) : base(node, table)
    {
        timeLimit = node.GetNumber(0, 0);
        label = node.GetStringArg(0);
        referenceId = node.GetInt(0, 0);
    }

    internal override void Resolve()
    {
        CachedNode found = FindById(referenceId, Registry);
        if (found != null)
        {
            tagInfo = found as ResolverBase;
        }
    }
}
internal sealed class EntityPathKey
{
    internal Entity entity;
    internal Stack<BlockReference> blockPath;

    public EntityPathKey(Entity entity, Stack<BlockReference> blockPath)
    {
        this.entity = entity;
        this.blockPath = blockPath;
    }

    /// <summary>
    /// Mixes the entity hash and each block reference's hash with the multiplier 397 in the stack's
    /// enumeration order, top first, so the same references in a different nesting order usually
    /// hash differently.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = 0;
        hash = hash * 397 ^ entity.GetHashCode();
        foreach (var item in blockPath)
        {
            hash = hash * 397 ^ item.GetHashCode();
        }

        return hash;
    }

    /// <summary>
    /// Equal only for the same entity instance and block paths that match element by element in
    /// order.
    /// </summary>
    public override bool Equals(object obj)
    {
        EntityPathKey other = obj as EntityPathKey;
        return other != null && other.blockPath.SequenceEqual(blockPath) && (object)other.entity == entity;
    }
}
