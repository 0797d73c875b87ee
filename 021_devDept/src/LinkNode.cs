/*
 * Reads a position, path and mesh index from a config record; ResolveTarget looks that index up in
 * the table, keeping the result only as a ContainerEntity.
 */
using System.Collections;

internal sealed class LinkNode : ReferenceBase
{
	internal string Path;

	private int meshRef = -1;

	internal LinkNode(ConfigRecord node, Hashtable table) : base(node, table)
	{
		this.position = node.GetPoint(0, 0);
		this.Path = node.GetField(0);
		this.meshRef = node.GetInt(0, 0);
	}

	internal override void ResolveTarget()
	{
		Element2 optimizedNodeBase = base.GetOptimizedNode(this.meshRef, this.table);
		if (optimizedNodeBase != null)
		{
			this.meshNode = (optimizedNodeBase as ContainerEntity);
		}
	}
}
