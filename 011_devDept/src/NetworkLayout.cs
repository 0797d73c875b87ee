/*
 * Builds a triangulated body model from tagged plane points. A large triangle enclosing their
 * bounds is seeded, every point is inserted into it one by one, and then the triangles attached to
 * the three enclosing vertices are dissolved. All steps share one ContourData, created per call to
 * Create, holding the vertices, the SuperTriangle cell and the enclosing vertices.
 * CreateBoundingTriangle must therefore run before insertion and RemoveBoundingTriangle after it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using devDept.Eyeshot.v2025;

internal sealed class NetworkLayout : IBodyFactory {

    private ContourData data;

    public NetworkLayout() {
    }

    /// <summary>
    /// Triangulates the points by inserting them one at a time into a bounding triangle.
    /// </summary>
    /// <param name="points"></param>
    /// <param name="constraints"></param>
    /// <returns></returns>
    public IBodyModel Create(IList<TaggedPlanePoint> points, ConstraintSet constraints) {
        data = new ContourData(constraints);
        data.LoadVertices(points);

        Edge3 start = default(Edge3);

        CreateBoundingTriangle();

        foreach (TaggedPlanePoint point in data.Vertices.Values) {
            // Each insertion search starts again from the SuperTriangle cell.
            start.Cell = data.SuperTriangle;
            CursorState state = default(CursorState);

            // A point reported as a duplicate is kept but marked Undead and counted in
            // UndeadCount; the message is queued only when MessageQueue is enabled.
            if (data.InsertVertex(point, ref start, ref state, false, false) == InsertResult.Duplicate) {
                if (MessageQueue.IsEnabled())
                    MessageQueue.GetInstance().MoveEntry(StringResources.GetString(923149938), StringResources.GetString(923149887));

                point.kind = EdgeKind2.Undead;
                data.UndeadCount++;
            }
        }

        // The value from the removal walk becomes the hull size.
        data.HullSize = RemoveBoundingTriangle();

        return data;
    }

    private void CreateBoundingTriangle() {
        Edge3 triangle = default(Edge3);
        BoundingBox2D bounds = data.Bounds;

        // The triangle is scaled from the larger side of the bounds, and a zero size becomes 1 so
        // coincident points still get a non-degenerate triangle. Example: x 0..10, y 0..4 give
        // size 10 and corners (-500, -400), (510, -400), (5, 610).
        double size = bounds.GetWidth();
        if (bounds.GetHeight() > size)
            size = bounds.GetHeight();
        if (size == 0)
            size = 1;

        data.InfVertex1 = new TaggedPlanePoint(bounds.GetMinX() - 50 * size, bounds.GetMinY() - 40 * size);
        data.InfVertex2 = new TaggedPlanePoint(bounds.GetMaxX() + 50 * size, bounds.GetMinY() - 40 * size);
        data.InfVertex3 = new TaggedPlanePoint(0.5 * (bounds.GetMinX() + bounds.GetMaxX()), bounds.GetMaxY() + 60 * size);

        data.MakeTriangle(ref triangle);
        triangle.SetNextVertex(data.InfVertex1);
        triangle.SetPreviousVertex(data.InfVertex2);
        triangle.SetVertex(data.InfVertex3);

        // SuperTriangle's link 0 is the entry edge the insertions and the removal walk start from.
        data.SuperTriangle.links[0] = triangle;
    }

    private int RemoveBoundingTriangle() {
        int hullSize;
        TaggedPlanePoint origin;
        Edge3 deadTriangle = default(Edge3);
        Edge3 searchEdge = default(Edge3);
        Edge3 checkEdge = default(Edge3);
        Edge3 nextEdge = default(Edge3);
        Edge3 finalEdge = default(Edge3);
        Edge3 dissolveEdge = default(Edge3);

        // Hull vertices are tagged only when the options' network check is off.
        bool markVertices = !data.Options.GetUseNetworkCheck();

        // find a boundary triangle and mark where to stop
        nextEdge.Cell = data.SuperTriangle;
        // Steps from SuperTriangle into the mesh; finalEdge marks where the walk around the outer
        // boundary stops.
        nextEdge.Edge = 0;
        nextEdge.MoveToTwin();
        nextEdge.RotatePrevious(ref finalEdge);
        nextEdge.RotateNext();
        nextEdge.MoveToTwin();

        // find a boundary triangle that is not part of the bounding triangle
        nextEdge.RotatePrevious(ref searchEdge);
        searchEdge.MoveToTwin();
        nextEdge.RotateNext(ref checkEdge);
        checkEdge.MoveToTwin();
        // When the cell reached has Id -1, searchEdge is rotated once more and crosses again
        // before being stored as the new entry edge.
        if (checkEdge.Cell.Id == -1) {
            searchEdge.RotatePrevious();
            searchEdge.MoveToTwin();
        }

        data.SuperTriangle.links[0] = searchEdge;

        // hullSize starts at -2 and grows by one per triangle freed in the loop.
        hullSize = -2;
        while (!nextEdge.IsSameEdge(finalEdge)) {
            hullSize++;
            nextEdge.RotatePrevious(ref dissolveEdge);
            dissolveEdge.MoveToTwin();

            // The vertex gets Group 1 only if its Group is still 0 and the edge's cell has an Id
            // other than -1.
            if (markVertices && dissolveEdge.Cell.Id != -1) {
                origin = dissolveEdge.GetNextVertex();
                if (origin.Group == 0)
                    origin.Group = 1;
            }

            // The edge is rebound to SuperTriangle before its triangle is freed, so the surviving
            // neighbour no longer links to the freed cell.
            dissolveEdge.SetCellOfEdge(data.SuperTriangle);
            nextEdge.RotateNext(ref deadTriangle);
            deadTriangle.MoveToTwin(ref nextEdge);
            data.DeallocateTriangle(deadTriangle.Cell);

            // If the step lands on a cell with Id -1, the walk resumes from the edge just
            // dissolved.
            if (nextEdge.Cell.Id == -1)
                dissolveEdge.CopyTo(ref nextEdge);
        }

        // The triangle at finalEdge is freed last, after the loop.
        data.DeallocateTriangle(finalEdge.Cell);
        return hullSize;
    }
}
