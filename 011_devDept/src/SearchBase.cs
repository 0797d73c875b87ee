/*
 * Finds the cell that contains a point in a SelectionIndex and interpolates samples at that cell's
 * four nodes. TrySolve picks a cell and, if the constraints reject it, retries under them.
 * Interpolate then reads four consecutive node values from the primary store and blends them with
 * the pick's weights. GetVertexLabel maps a vertex through the tree's index store.
 */
using System;

internal class SearchBase
{

    private BoundedWork samples;
    private SelectionIndex tree;
    private TetraElement element;
    private DomainGraph.TagView constraints;
    /// <summary>
    /// Shared by every pick; seeded with 1 and sized by the tetrahedron boundary count.
    /// </summary>
    private Criteria criteria = new Criteria(new BoundedRandom(1U), Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES));

    public SearchBase(BoundedWork samples, SelectionIndex tree, DomainGraph.TagView constraints)
    {
        this.samples = samples;
        this.tree = tree;
        element = new TetraElement();
        this.constraints = constraints;
    }

    public SelectionIndex GetTree()
    {
        return tree;
    }

    public void SetTree(SelectionIndex tree)
    {
        this.tree = tree;
    }

    public DomainGraph.TagView GetConstraints()
    {
        return constraints;
    }

    public uint GetVertexLabel(uint vertex)
    {
        UIntVector labels = tree.GetIndexStore();
        // uint.MaxValue is returned for a vertex past the end of the label store.
        uint label = uint.MaxValue;
        if (vertex < labels.GetLength())
        {
            label = labels.GetValueAt(vertex);
        }

        return label;
    }

    public bool HasVertexLabel(uint vertex)
    {
        return !(GetVertexLabel(vertex) == uint.MaxValue);
    }

    public bool TrySolve(double[] point, ref uint cell, Sample result)
    {
        double tolerance = 1e-12d;
        double[] weights = new double[3];
        bool found = tree.TryPickDefault(point, ref cell, weights, tolerance, false, criteria);
        // A rejected cell is retried with constraints as the filter only when ClassifyWeights at
        // tolerance -1e-12 gives a non-negative result; otherwise the search fails.
        if (found && !constraints.Accepts(cell))
        {
            if (TetraElement.ClassifyWeights(weights, -tolerance) >= 0)
            {
                found = tree.TryPick(point, ref cell, weights, tolerance, true, criteria, (ElementFilter)constraints);
            }
            else
            {
                found = false;
            }
        }

        if (found)
        {
            found = Interpolate(tree.GetPrimaryStore().RowOffset(cell), tree.GetPrimaryStore(), weights, result, element);
        }

        return found;
    }

    private bool Interpolate(uint offset, PixelGrid grid, double[] weights, Sample result, TetraElement tetra)
    {
        Sample first = new Sample();
        Sample second = new Sample();
        Sample third = new Sample();
        Sample fourth = new Sample();
        // The cell's nodes are four consecutive grid entries starting at offset, each copied into
        // its own Sample.
        samples.CopyValueTo(grid.GetValueAt(offset), first);
        samples.CopyValueTo(grid.GetValueAt(offset + 1U), second);
        samples.CopyValueTo(grid.GetValueAt(offset + 2U), third);
        samples.CopyValueTo(grid.GetValueAt(offset + 3U), fourth);
        // Two weights select triangle interpolation. Any other length uses the tetrahedron form: the
        // pick gives a tetrahedron's three local coordinates, the fourth being 1 minus their sum.
        if (weights.Length == 2)
        {
            return Sample.InterpolateTriangle(weights, first, second, third, fourth, result);
        }

        return Sample.InterpolateTetrahedron(weights, first, second, third, fourth, result);
    }

}
