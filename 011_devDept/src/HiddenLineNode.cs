using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot;
using devDept.Geometry;
internal sealed class HiddenLineNode : TreeNode3
{
	internal IList<int> VisibleIndices;
	public HiddenLineNode(QuadNode node) : this(node, null)
	{
	}
	public HiddenLineNode(QuadNode node, IList<int> visibleIndices)
	{
		VisibleIndices = visibleIndices;
		children = new HiddenLineNode[4];
	}
	public HiddenLineNode[] GetChildren()
	{
		return (HiddenLineNode[])children;
	}
	public void BuildVisibility(SpatialRows[] rows, double[,] bounds, QuadNode node)
	{
		if (!Split(rows, bounds, node))
		{
			return;
		}
		for (int index = 0; index < 4; index++)
		{
			GetChildren()[index].BuildVisibility(rows, bounds, node.GetChildren()[index]);
		}
	}
	/// <summary>
	/// Mirrors one level of the QuadNode tree. A node with no children becomes a leaf and keeps its
	/// indices.
	/// </summary>
	private bool Split(SpatialRows[] rows, double[,] bounds, QuadNode node)
	{
		if (node.GetChildren() == null)
		{
			children = null;
			return false;
		}
		// The x split sits at child 1's MinX. Each side's first output goes to children 0 and 1
		// and its second output to children 2 and 3.
		double splitX = node.GetChildren()[1].MinX;
		List<int> leftIndices, rightIndices;
		HiddenLinesView.SplitIndices(node.MinX, splitX, node.MinY, node.MaxY, rows, bounds, VisibleIndices, out leftIndices, out rightIndices);
		List<int>[] leftParts = new List<int>[2];
		List<int>[] rightParts = new List<int>[2];
		QuadNode child = node.GetChildren()[0];
		HiddenLinesView.SplitIndices(child.MinX, child.MaxX, child.MinY, child.MaxY, rows, bounds, leftIndices, out leftParts[0], out leftParts[1]);
		child = node.GetChildren()[1];
		HiddenLinesView.SplitIndices(child.MinX, child.MaxX, child.MinY, child.MaxY, rows, bounds, rightIndices, out rightParts[0], out rightParts[1]);
		GetChildren()[0] = new HiddenLineNode(node, leftParts[0]);
		GetChildren()[1] = new HiddenLineNode(node, rightParts[0]);
		GetChildren()[2] = new HiddenLineNode(node, leftParts[1]);
		GetChildren()[3] = new HiddenLineNode(node, rightParts[1]);
		// After a split only the leaves keep index lists.
		VisibleIndices = null;
		return true;
	}
}
