/*
 * Splits a list of indices into a tree that follows the shape of a HiddenLinesQuadNode tree. Build
 * starts the recursion. At each node, InitLeaves calls HiddenLinesView.Quadrant three times to
 * divide that node's indices into four child lists, then clears the node's own list. Recursion
 * stops where the matching quad has no children.
 */
#pragma warning disable CS1591 
#pragma warning disable CS1584 
#pragma warning disable CS1658
using System.Collections.Generic;
using devDept.Eyeshot;

internal sealed class PartitionNode : PartitionNodeBase
{
    /// <summary>
    /// Null on nodes that have been split. It is also null on a node made with the one-argument
    /// constructor.
    /// </summary>
    internal IList<int> VisibleIndices;

    public PartitionNode(HiddenLinesQuadNode quadTree) : this(quadTree, null)
    {

    }

    public PartitionNode(HiddenLinesQuadNode quadTree, IList<int> indices)
    {
        this.VisibleIndices = indices;
        // Four slots for GetChildren to cast back. InitLeaves sets this to null on leaves, so
        // GetChildren then returns null.
        leaves = new PartitionNode[4];
    }

    public PartitionNode[] GetChildren()
    {
        return (PartitionNode[])leaves;
    }

    public void Build(IntGrid[] points, double[,] transf, HiddenLinesQuadNode quadTree, bool isNeViewinfDefined)
    {
        BuildLeaves(points, transf, quadTree, false);
    }

    private void BuildLeaves(IntGrid[] points, double[,] transf, HiddenLinesQuadNode quadTree, bool isNeViewinfDefined)
    {
        if (!InitLeaves(points, transf, quadTree))
            return;

        // Child i of this node is built against child i of the quad, keeping the two trees in
        // step.
        for (int i = 0; i < 4; i++)
            GetChildren()[i].BuildLeaves(points, transf, quadTree.GetChildren()[i], isNeViewinfDefined);
    }

    private bool InitLeaves(IntGrid[] points, double[,] transf, HiddenLinesQuadNode quadTree)
    {
        if (quadTree.GetChildren() == null)
        {

            leaves = null;
            return false;
        }
        // The lower X bound of quad child 1 is used as the X value where the parent's region is
        // split.
        double splitX = quadTree.GetChildren()[1].MinX;

        // The first pass covers MinX to splitX over the full Y range and yields two lists.
        HiddenLinesView.Quadrant(quadTree.MinX, splitX, quadTree.MinY, quadTree.MaxY, points, transf, VisibleIndices, out List<int> upIndexes, out List<int> downIndexes);

        List<int>[] upLeaves = new List<int>[2];
        List<int>[] donwLeves = new List<int>[2];

        HiddenLinesQuadNode quad = quadTree.GetChildren()[0];
        HiddenLinesView.Quadrant(quad.MinX, quad.MaxX, quad.MinY, quad.MaxY, points, transf, upIndexes, out upLeaves[0], out upLeaves[1]);


        quad = quadTree.GetChildren()[1];
        HiddenLinesView.Quadrant(quad.MinX, quad.MaxX, quad.MinY, quad.MaxY, points, transf, downIndexes, out donwLeves[0], out donwLeves[1]);



        // Children 0 and 2 take the two lists split against quad child 0. Children 1 and 3 take
        // those split against quad child 1.
        GetChildren()[0] = new PartitionNode(quadTree, upLeaves[0]);
        GetChildren()[1] = new PartitionNode(quadTree, donwLeves[0]);
        GetChildren()[2] = new PartitionNode(quadTree, upLeaves[1]);
        GetChildren()[3] = new PartitionNode(quadTree, donwLeves[1]);

        VisibleIndices = null;

        return true;
    }

}
