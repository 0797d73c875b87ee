/*
 * Records a block index and a name read at load time and resolves the index later into a
 * ChildReference. Resolve looks the index up in Blocks and resolves that target too; target stays
 * null when no block is found.
 */
using System.Collections;

internal sealed class DeferredReference : BlockBase
{
	internal ChildReference target;

	private string targetName;

	private int targetIndex = -1;

	internal DeferredReference(LoadContext context, Hashtable table) : base(context.Owner, context.Header, string.Empty, table)
	{
		targetIndex = context.ReadInt(0, 0);
		targetName = context.ReadString(0);
	}

	internal override void Resolve()
	{
		BlockBase block = FindBlock(targetIndex, Blocks);
		if (block != null)
		{
			target = block as ChildReference;
			target.Resolve();
		}
	}
}
