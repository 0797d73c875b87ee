/*
 * A GraphNode whose count, shape and strides come from its Block2, which is read from a parameter
 * block along with a layer index, a thickness and an entity handle. CloneWith copies the node
 * under a new parent and clones each child recursively with the copy as its parent.
 */
using System;

internal sealed class ShapeNode : GraphNode
{
	private Block2 blkInfo;
	private int layerIndex;
	private float thickness;
	private long entityHandle;

	public ShapeNode(Block2 blkInfo, int layerIndex, float thickness, long entityHandle)
	{
		this.blkInfo = blkInfo;
		this.layerIndex = layerIndex;
		this.thickness = thickness;
		this.entityHandle = entityHandle;
	}

	public override int Count()
	{
		return blkInfo.Count();
	}

	public override int[] GetShape()
	{
		return blkInfo.Indices();
	}

	public override int[] GetStrides()
	{
		return blkInfo.Offsets();
	}

	public override GraphNode CloneWith(GraphNode entDest)
	{
		ShapeNode ret = new ShapeNode(blkInfo.Clone(), layerIndex, thickness, entityHandle);
		ret.SetDependencies(GetDependencies());
		ret.SetMappings(GetMappings());
		ret.SetParent(entDest);
		foreach (GraphNode item in GetChildren())
			ret.AddChild(item.CloneWith(ret));
		return ret;
	}

	public static ShapeNode Read(ParameterBlock block)
	{
		ByteBuffer br = block.GetSource();
		Block2 blkInfo = Block2.Read(block, false);
		int layerIndex = -1;
		// Blocks with a scale below 9.0 carry no layer index, which stays -1; blocks with a higher
		// scale must give 0, 1 or 2.
		if (block.GetScale() >= 9.0)
		{
			layerIndex = br.ReadAlignedShort();
			if (layerIndex < 0 || layerIndex > 2)
				throw new ArgumentException(StringResources.GetString(923153188) + layerIndex.ToString());
		}

		float thickness = br.ReadAlignedFloat();

		long entityHandle = -1;

		// The handle is read only when the scale is 9.0 or more and the layer index is not 1;
		// otherwise it stays -1.
		if (block.GetScale() >= 9.0 && layerIndex != 1)
			entityHandle = br.ReadAlignedLongLow();

		return new ShapeNode(blkInfo, layerIndex, thickness, entityHandle);
	}
}
