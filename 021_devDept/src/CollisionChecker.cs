/*
 * Tests two entities for collision in two ways. The first is a direct triangle-overlap test, run
 * after face entities are merged into plain meshes. The second walks two spatial trees and pairs
 * the nodes whose oriented bounds overlap, or also touch when the work item is enabled; it
 * descends the first tree's children in parallel. The triangles or segments of each pair are then
 * tested in parallel in the primary node's frame, and the test stops at the first hit. Progress is
 * reported before each primitive test, and a cancellation marks the work item completed without
 * counting as a collision.
 */
#pragma warning disable 1591

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Serialization;
using devDept.Graphics;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;

internal sealed class CollisionChecker
{
    #region Merge face meshes

    /// <summary>
    /// Concatenates the vertex arrays of all tessellation meshes and shifts each triangle's indices
    /// by the number of vertices placed before its mesh. When there is only one mesh, that mesh
    /// itself is returned.
    /// </summary>
    internal static Mesh MergeFaceMeshes(Entity entity)
    {
        Mesh[] meshes = ((IFace)entity).GetTessellation();
        Mesh result;

        if (meshes.Length > 1)
        {
            // The counts are summed first so that the combined arrays are allocated once, at their
            // final length.
            int vertexCount = 0;
            int triangleCount = 0;
            foreach (Mesh mesh in meshes)
            {
                vertexCount += mesh.Vertices.Length;
                triangleCount += mesh.Triangles.Length;
            }

            Point3D[] vertices = new Point3D[vertexCount];
            IndexTriangle[] triangles = new IndexTriangle[triangleCount];

            int offset = 0;
            int triangleIndex = 0;
            foreach (Mesh mesh in meshes)
            {
                Array.Copy(mesh.Vertices, 0, vertices, offset, mesh.Vertices.Length);
                for (int i = 0; i < mesh.Triangles.Length; i++)
                {
                    IndexTriangle triangle = mesh.Triangles[i];
                    // Example: with meshes of 4 and 3 vertices, the offset is 4 while the second
                    // mesh is copied. Its triangle (0,1,2) becomes (4,5,6), which points at the
                    // copies of its own vertices.
                    triangles[triangleIndex] = new IndexTriangle(triangle.V1 + offset, triangle.V2 + offset, triangle.V3 + offset);
                    triangleIndex++;
                }
                // The offset grows only after this mesh's triangles are remapped, because they
                // refer to its vertices starting at the current offset.
                offset += mesh.Vertices.Length;
            }

            result = new Mesh(vertices, triangles);
        }
        else
            result = meshes[0];

        return result;
    }

    /// <summary>
    /// Makes the two entities of one kind for the triangle checks: each face entity (a Brep, a
    /// mesh of any nature ...) becomes a plain mesh of its merged faces, welded or not; other
    /// entities are left as they are.
    /// </summary>
    internal static void SetMonochromatic(ref Entity first, ref Entity second, bool weld)
    {
        first = ToPlainMesh(first, weld);
        second = ToPlainMesh(second, weld);
    }

    /// <summary>
    /// Non-face entities come back untouched. Face entities are merged, and converted to plain
    /// nature (with the weld choice passed on) only when the merged mesh isn't plain already.
    /// </summary>
    private static Entity ToPlainMesh(Entity entity, bool weld)
    {
        if (!(entity is IFace))
            return entity;

        Mesh mesh = MergeFaceMeshes(entity);
        return mesh.MeshNature == Mesh.natureType.Plain ? mesh : mesh.ConvertToMesh(0, 0, Mesh.natureType.Plain, weld);
    }

    /// <summary>
    /// Triangle against triangle check of two meshes as they are placed: true when they cross (or,
    /// with <paramref name="coincidenceAsCollision"/>, touch) or one closed mesh holds a vertex of
    /// the other; the points found are given as Point entities. Other entities can't be checked:
    /// the log says so.
    /// </summary>
    internal static bool CheckAccurateIntersection(Entity first, Entity second, bool coincidenceAsCollision, out List<Entity> intersectionData, out string log)
    {
        // When no points are found, or the entities aren't both meshes, intersectionData stays
        // null rather than an empty list, so callers must test it for null.
        intersectionData = null;
        log = string.Empty;

        // Only Mesh instances can be compared here; ToPlainMesh, through SetMonochromatic, is what
        // turns face entities into meshes.
        Mesh firstMesh = first as Mesh, secondMesh = second as Mesh;
        if (firstMesh == null || secondMesh == null)
        {
            log = "Accurate collision check between entities of type " + first.GetType() + " and " + second.GetType() + " can't be computed.";
            return false;
        }

        // The boolean and the points are separate results. Any returned points are wrapped as
        // Point entities of size 4, whatever the boolean says.
        bool result = UtilityEx.CheckMeshOverlap(firstMesh, secondMesh, coincidenceAsCollision, out List<Point3D> points);
        if (points.Count > 0)
            intersectionData = points.Select(p => (Entity)new devDept.Eyeshot.Entities.Point(p, 4f)).ToList();

        return result;
    }

    #endregion

    #region Update Quad structure

    /// <summary>
    /// Keeps first fixed and walks the second tree below second, appending each pair whose bounds
    /// meet to both lists at the same position, so firstNodes[k] pairs with secondNodes[k]. A
    /// parent pair is added before its children, so interior nodes appear too. A branch is
    /// abandoned as soon as its bounds don't meet.
    /// </summary>
    private static void CollectOverlappingNodes(QuadTreeWorkItem workItem, Tuple<QuadEntityDataNode, OrientedBoundingRect> first, Tuple<QuadEntityDataNode, OrientedBoundingRect> second, ref List<Tuple<QuadEntityDataNode, OrientedBoundingRect>> firstNodes, ref List<Tuple<QuadEntityDataNode, OrientedBoundingRect>> secondNodes)
    {
        bool isOverlapOrTouch = false;
        // Octants carry 3D oriented boxes and are tested as boxes; other nodes use 2D rectangles.
        // Because && binds tighter than ||, touching bounds count only when the work item is
        // enabled; otherwise only a strict overlap does.
        if (first.Item1 is Octant)
            isOverlapOrTouch = workItem.GetIsEnabled() && OrientedBoundingBox.DoOverlapOrTouch((OrientedBoundingBox)first.Item2, (OrientedBoundingBox)second.Item2) || OrientedBoundingBox.DoOverlap((OrientedBoundingBox)first.Item2, (OrientedBoundingBox)second.Item2);
        else
            isOverlapOrTouch = workItem.GetIsEnabled() && OrientedBoundingRect.DoOverlapOrTouch(first.Item2, second.Item2) || OrientedBoundingRect.DoOverlap(first.Item2, second.Item2);

        if (isOverlapOrTouch)
        {
            firstNodes.Add(first); //Add parent          
            secondNodes.Add(second);

            //Check the children
            if (second.Item1.HasChildren)
                for (int i = 0; i < second.Item1.Children.Length; i++)
                {
                    QuadEntityDataNode quadNode = second.Item1.Children[i];

                    Point2D min; //bounding box min
                    Point2D max; //bounding box max
                    quadNode.GetBoudingBox(out min, out max);

                    Size3D size;
                    OrientedBoundingRect obR;

                    if (quadNode is Octant)
                    {
                        // For octants, min and max are cast to Point3D, so the node must hand out
                        // Point3D objects here or the cast throws.
                        size = new Size3D((Point3D)min, (Point3D)max);
                        obR = new OrientedBoundingBox((Point3D)min, size.X, size.Y, size.Z);
                    }
                    else
                    {
                        Size2D size2d = new Size2D(min, max);
                        obR = new OrientedBoundingRect(min, size2d.X, size2d.Y);
                    }


                    // The child's box is built from the node's own min and max, so it takes the
                    // parent's accumulated transformation to be compared in the same frame as
                    // first's bounds.
                    obR.AccumulateTransformation(second.Item2.AccumulatedTransformation);


                    Tuple<QuadEntityDataNode, OrientedBoundingRect> matchingCopy = new Tuple<QuadEntityDataNode, OrientedBoundingRect>(quadNode, obR);

                    //Call recursively for the children
                    CollectOverlappingNodes(workItem, first, matchingCopy, ref firstNodes, ref secondNodes);
                }
            }
        }

    /// <summary>
    /// Pairs the nodes of two trees whose bounds meet. At each first node it collects the matching
    /// second nodes, then recurses over first's children, each against the same second subtree.
    /// </summary>
    private static void UpdateQuadStructure(QuadTreeWorkItem workItem, Tuple<QuadEntityDataNode, OrientedBoundingRect> first, Tuple<QuadEntityDataNode, OrientedBoundingRect> second, ref List<Tuple<QuadEntityDataNode, OrientedBoundingRect>> firstNodes, ref List<Tuple<QuadEntityDataNode, OrientedBoundingRect>> secondNodes)
    {
        bool isOverlapOrTouch = false;
        if (first.Item1 is Octant)
            isOverlapOrTouch = (workItem.GetIsEnabled() && OrientedBoundingBox.DoOverlapOrTouch((OrientedBoundingBox)first.Item2, (OrientedBoundingBox)second.Item2) || OrientedBoundingBox.DoOverlap((OrientedBoundingBox)first.Item2, (OrientedBoundingBox)second.Item2));
        else
            isOverlapOrTouch = (workItem.GetIsEnabled() && OrientedBoundingRect.DoOverlapOrTouch(first.Item2, second.Item2) || OrientedBoundingRect.DoOverlap(first.Item2, second.Item2));

        if (isOverlapOrTouch)
        {
            // Pairs for the current first node are collected before its children are descended, so
            // a parent's pairs precede its children's in the lists.
            CollectOverlappingNodes(workItem, first, second, ref firstNodes, ref secondNodes);

            #region Check other levels in parallel
            
            //Do the check in parallel for every child of the first level
            if (first.Item1.HasChildren)
            {
                int nChildren = first.Item1.children.Length;

                // Each child gets its own pair of lists, so the parallel workers never write to a
                // shared list; the lists are merged after Parallel.For returns.
                var childOverlapsA = new List<Tuple<QuadEntityDataNode, OrientedBoundingRect>>[nChildren];
                var childOverlapsB = new List<Tuple<QuadEntityDataNode, OrientedBoundingRect>>[nChildren];
                // The degree of parallelism is capped at the number of children of this node.
                Parallel.For(0, nChildren, new ParallelOptions { MaxDegreeOfParallelism = nChildren }, (i, loop) =>
                {
                    QuadEntityDataNode quadNode = first.Item1.Children[i];

                    Point2D min; //bounding box min
                    Point2D max; //bounding box max
                    quadNode.GetBoudingBox(out min, out max);

                    Size3D size;
                    OrientedBoundingRect obR;

                    if (quadNode is Octant)
                    {
                        size = new Size3D((Point3D)min, (Point3D)max);
                        obR = new OrientedBoundingBox((Point3D)min, size.X, size.Y, size.Z);
                    }
                    else
                    {
                        Size2D size2d = new Size2D(min, max);
                        obR = new OrientedBoundingRect(min, size2d.X, size2d.Y);
                    }

                    // As in CollectOverlappingNodes, the child's local box takes first's
                    // accumulated transformation so that both bounds share one frame.
                    obR.AccumulateTransformation(first.Item2.AccumulatedTransformation);

                    Tuple<QuadEntityDataNode, OrientedBoundingRect> matchingCopy = new Tuple<QuadEntityDataNode, OrientedBoundingRect>(quadNode, obR);
                    childOverlapsA[i] = new List<Tuple<QuadEntityDataNode, OrientedBoundingRect>>();
                    childOverlapsB[i] = new List<Tuple<QuadEntityDataNode, OrientedBoundingRect>>();
                       
                    // Each child is checked against the same second node, not against second's
                    // children; CollectOverlappingNodes does the descent in the second tree.
                    UpdateQuadStructure(workItem, matchingCopy, second, ref childOverlapsA[i], ref childOverlapsB[i]);
                });


                // Merging in child-index order keeps the pair order independent of thread timing
                // and keeps the two lists aligned.
                for (int i = 0; i < childOverlapsA.Length; i++)
                {
                    firstNodes.AddRange(childOverlapsA[i]);
                    secondNodes.AddRange(childOverlapsB[i]);
                }
            }
            #endregion
        }
    }

    #endregion

    #region Triangle-Level Check
    /// <summary>
    /// Collects the overlapping node pairs of the two octrees, then tests their triangles in
    /// parallel. It returns true only when a pair reports a real hit rather than a cancellation,
    /// and throws when either tree has no root.
    /// </summary>
    internal static bool HasOctreeCollision(QuadTreeWorkItem workItem)
    {
        if (workItem.GetPrimaryNode().root == null || workItem.GetSecondaryNode().root == null)
            throw new EyeshotException(StringResolver.Lookup(966234007));

        #region Update progress variables

        // Progress step is 100 divided by the work unit's progressMax; for example, a progressMax
        // of 50 gives 2.
        double factor = 100d / ((CollisionDetection)workItem.GetWorkUnit()).progressMax;
        #endregion

        #region Update quad structure

        var firstNodes = new List<Tuple<QuadEntityDataNode, OrientedBoundingRect>>();
        var secondNodes = new List<Tuple<QuadEntityDataNode, OrientedBoundingRect>>();

        Tuple<QuadEntityDataNode, OrientedBoundingRect> root1 = new Tuple<QuadEntityDataNode, OrientedBoundingRect>((Octant)workItem.GetPrimaryNode(), (OrientedBoundingBox)workItem.GetPrimaryBounds());
        Tuple<QuadEntityDataNode, OrientedBoundingRect> root2 = new Tuple<QuadEntityDataNode, OrientedBoundingRect>((Octant)workItem.GetSecondaryNode(), (OrientedBoundingBox)workItem.GetSecondaryBounds());


        // Per-vertex coordinate caches, one slot per vertex of each root entity. CheckTriangles
        // fills them lazily, so each vertex is turned into an array once and then reused across
        // all pairs.
        double[][] firstCache = new double[workItem.GetPrimaryNode().root.entity.Vertices.Length][];
        double[][] secondCache = new double[workItem.GetSecondaryNode().root.entity.Vertices.Length][];

        //Update quad structure
        UpdateQuadStructure(workItem, root1, root2, ref firstNodes, ref secondNodes);
        #endregion

        // With no overlapping bounds, no triangles can meet, so the triangle phase is skipped.
        if (firstNodes.Count == 0)
            return false;

        #region Collision detection

        bool[] collided = new bool[firstNodes.Count];
        ParallelLoopResult result = Parallel.For(0, firstNodes.Count, (i, loop) =>
        {
            int index = i;
            // CheckTriangles also returns true when progress reports a cancellation. That path
            // sets IsCompleted, so collided[index] stays false and only a true hit is recorded;
            // Stop still ends the remaining iterations.
            if (CheckTriangles(workItem, firstNodes[index], secondNodes[index], factor, ref firstCache, ref secondCache))
            {
                collided[index] = !workItem.GetIsCompleted();
                loop.Stop();
            }
        });

        //Last progress update (in case for loop is completed)
        ReportProgress(workItem, true, workItem.GetPrimaryNode().root.triangleCount + workItem.GetSecondaryNode().root.triangleCount, workItem.GetPrimaryNode().root.triangleCount + workItem.GetSecondaryNode().root.triangleCount);
        // A completed loop means no iteration called Stop, so there was no hit. Otherwise the
        // flags tell a hit from a cancellation.
        if (!result.IsCompleted)
        {
            foreach (bool collision in collided)
            {
                if (collision)
                    return true;
            }
        }
        #endregion

        return false;
    }

    /// <summary>
    /// Tests every triangle of the first node against every triangle of the second in the first
    /// node's local frame. m12, the inverse of first's transformation times second's, maps second's
    /// vertices into that frame. Returns true on a hit that counts or when progress reports a
    /// cancellation.
    /// </summary>
    private static bool CheckTriangles(QuadTreeWorkItem workItem, Tuple<QuadEntityDataNode, OrientedBoundingRect> first, Tuple<QuadEntityDataNode, OrientedBoundingRect> second, double progressStep, ref double[][] firstCache, ref double[][] secondCache)
    {
        int i = 0;

        if (first.Item1.indexOfTriangles.Count > 0 && second.Item1.indexOfTriangles.Count > 0)
        {
            i = 0;
            // The transformation is cloned so that Invert doesn't alter the bounds' own
            // accumulated transformation.
            var matrix2Inverse = (Transformation)first.Item2.AccumulatedTransformation.Clone();
            matrix2Inverse.Invert();
            var m12 = matrix2Inverse * second.Item2.AccumulatedTransformation;
            foreach (int index1 in first.Item1.indexOfTriangles)
            {
                // i counts the first-node triangles reached and is passed to ReportProgress as its
                // count.
                i++;

                Point3D[] vertices1 = first.Item1.root.entity.Vertices;
                IndexTriangle temp1 = ((Mesh)first.Item1.root.entity).Triangles[index1];

                // The vertices of the first mesh are used untransformed, so their cached arrays
                // are read directly once filled.
                if (firstCache[temp1.V1] == null)
                    firstCache[temp1.V1] = vertices1[temp1.V1].ToArray();

                if (firstCache[temp1.V2] == null)
                    firstCache[temp1.V2] = vertices1[temp1.V2].ToArray();

                if (firstCache[temp1.V3] == null)
                    firstCache[temp1.V3] = vertices1[temp1.V3].ToArray();

                double[] t0 = firstCache[temp1.V1];
                double[] t0a = firstCache[temp1.V2];
                double[] t0b = firstCache[temp1.V3];

                //check for timeout
                foreach (int index2 in second.Item1.indexOfTriangles)
                {
                    if (ReportProgress(workItem, true, progressStep, i))
                        return true;

                    Point3D[] vertices2 = second.Item1.root.entity.Vertices;
                    IndexTriangle temp2 = ((Mesh)second.Item1.root.entity).Triangles[index2];

                    if (secondCache[temp2.V1] == null)
                        secondCache[temp2.V1] = vertices2[temp2.V1].ToArray();

                    if (secondCache[temp2.V2] == null)
                        secondCache[temp2.V2] = vertices2[temp2.V2].ToArray();

                    if (secondCache[temp2.V3] == null)
                        secondCache[temp2.V3] = vertices2[temp2.V3].ToArray();

                    // These are fresh copies because TRANSFORM rewrites the array in place.
                    // Transforming the cached arrays would leave them in this pair's frame and
                    // corrupt them for later pairs.
                    double[] s0 = new double[] { secondCache[temp2.V1][0], secondCache[temp2.V1][1], secondCache[temp2.V1][2] };
                    double[] s0a = new double[] { secondCache[temp2.V2][0], secondCache[temp2.V2][1], secondCache[temp2.V2][2] };
                    double[] s0b = new double[] { secondCache[temp2.V3][0], secondCache[temp2.V3][1], secondCache[temp2.V3][2] };

                    UtilityMacros.TRANSFORM(ref s0, m12);
                    UtilityMacros.TRANSFORM(ref s0a, m12);
                    UtilityMacros.TRANSFORM(ref s0b, m12);

                    bool cop = false;
                    // A crossing always counts. A coplanar overlap (cop true) counts only when the
                    // work item is enabled.
                    if (TriangleIntersector.TestTriangleOverlap(t0, t0a, t0b, s0, s0a, s0b, out cop) != 0)
                    {
                        if (workItem.GetIsEnabled() || !cop)
                            return true;
                    }
                }
            }
        }

        return false;
    }
    #endregion

    #region Triangle-Level Check 2D
    /// <summary>
    /// Follows the same two phases as HasOctreeCollision, but each node pair is dispatched by
    /// entity kind through CheckNodePair2D.
    /// </summary>
    internal static bool HasQuadCollision(QuadTreeWorkItem workItem)
    {
        #region Update progress variables

        // For example, a progressMax of 25 gives a step of 4.
        double progressStep = 100d / ((CollisionDetection2D)workItem.GetWorkUnit()).progressMax;
        #endregion

        #region Update quad structure

        var firstNodes = new List<Tuple<QuadEntityDataNode, OrientedBoundingRect>>();
        var secondNodes = new List<Tuple<QuadEntityDataNode, OrientedBoundingRect>>();

        Tuple<QuadEntityDataNode, OrientedBoundingRect> root1 = new Tuple<QuadEntityDataNode, OrientedBoundingRect>(workItem.GetPrimaryNode(), workItem.GetPrimaryBounds());
        Tuple<QuadEntityDataNode, OrientedBoundingRect> root2 = new Tuple<QuadEntityDataNode, OrientedBoundingRect>(workItem.GetSecondaryNode(), workItem.GetSecondaryBounds());

        //Update quad structure
        UpdateQuadStructure(workItem, root1, root2, ref firstNodes, ref secondNodes);
        #endregion

        if (firstNodes.Count == 0)
            return false;

        #region Collision detection

        bool[] collided = new bool[firstNodes.Count];
        ParallelLoopResult result = Parallel.For(0, firstNodes.Count, (i, loop) =>
        {
            int index = i;
            // As in the octree path, a cancellation sets IsCompleted, so it stops the loop without
            // marking a collision.
            if (CheckNodePair2D(workItem, firstNodes[index], secondNodes[index], progressStep))
            {
                collided[index] = !workItem.GetIsCompleted();
                loop.Stop();
            }
        });

        //Last progress update (in case for loop is completed)
        ReportProgress(workItem, true, workItem.GetPrimaryNode().root.triangleCount + workItem.GetSecondaryNode().root.triangleCount, workItem.GetPrimaryNode().root.triangleCount + workItem.GetSecondaryNode().root.triangleCount);
        if (!result.IsCompleted)
        {
            foreach (bool collision in collided)
            {
                if (collision)
                    return true;
            }
        }
        #endregion

        return false;
    }

    /// <summary>
    /// Builds a separate work item for the pair, so the test reads this pair's nodes and bounds. It
    /// picks the test by whether each root entity is a Mesh. Non-mesh roots are read as polylines
    /// whose indexOfTriangles holds segment start indices. The pair item's completion flag is
    /// copied back to the caller's item on a hit.
    /// </summary>
    private static bool CheckNodePair2D(QuadTreeWorkItem workItem, Tuple<QuadEntityDataNode, OrientedBoundingRect> first, Tuple<QuadEntityDataNode, OrientedBoundingRect> second, double progressStep)
    {
        if (first.Item1.indexOfTriangles.Count > 0 && second.Item1.indexOfTriangles.Count > 0)
        {
            QuadTreeWorkItem pairItem = new QuadTreeWorkItem(first.Item2, first.Item1, second.Item2, second.Item1, workItem.GetLevel(), workItem.GetIsEnabled(), workItem.GetWorkUnit(), workItem.GetWorker(), workItem.GetWorkArgs());
            
            pairItem.SetPrimaryNode(first.Item1);
            pairItem.SetPrimaryBounds(first.Item2);
            pairItem.SetSecondaryNode(second.Item1);
            pairItem.SetSecondaryBounds(second.Item2);


            bool firstIsMesh = first.Item1.root.entity is Mesh;
            bool secondIsMesh = second.Item1.root.entity is Mesh;
            if (firstIsMesh && secondIsMesh)
            {
                if (CheckMeshMesh(pairItem, progressStep))
                {
                    workItem.SetIsCompleted(pairItem.GetIsCompleted());
                    return true;
                }
            }
            else if (!firstIsMesh && secondIsMesh)
            {
                // The roles are swapped so that the mesh is primary, because CheckMeshCurve reads
                // triangles from the primary node and segments from the secondary.
                pairItem.SetSecondaryNode(first.Item1);
                pairItem.SetSecondaryBounds(first.Item2);
                pairItem.SetPrimaryNode(second.Item1);
                pairItem.SetPrimaryBounds(second.Item2);
                if (CheckMeshCurve(pairItem, progressStep))
                {
                    workItem.SetIsCompleted(pairItem.GetIsCompleted());
                    return true;
                }
            }
            else if (firstIsMesh)
            {
                // Here first is a mesh and second is not, so the roles already fit CheckMeshCurve.
                if (CheckMeshCurve(pairItem, progressStep))
                {
                    workItem.SetIsCompleted(pairItem.GetIsCompleted());
                    return true;
                }
            }
            else
            {
                if (CheckCurveCurve(pairItem, progressStep))
                {
                    workItem.SetIsCompleted(pairItem.GetIsCompleted());
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Compares triangles as closed 2D polygons, with the secondary's vertices mapped into the
    /// primary frame by matrix21.
    /// </summary>
    private static bool CheckMeshMesh(QuadTreeWorkItem workItem, double progressStep)
    {
        int i = 0;
        var inverse = (Transformation)workItem.GetPrimaryBounds().AccumulatedTransformation.Clone();
        inverse.Invert();
        var matrix21 = inverse * workItem.GetSecondaryBounds().AccumulatedTransformation;
        foreach (int iv in workItem.GetPrimaryNode().indexOfTriangles)
        {
            i++;
            var vertices = workItem.GetPrimaryNode().root.entity.Vertices;
            var points1 = vertices;
            var temp1 = ((Mesh)workItem.GetPrimaryNode().root.entity).Triangles[iv];
            // The first vertex is repeated at the end, so the four points close the triangle as a
            // polygon.
            var p1s = new Point2D[] { ((Point3D)points1[temp1.V1]), ((Point3D)points1[temp1.V2]), ((Point3D)points1[temp1.V3]), ((Point3D)points1[temp1.V1]) };
            foreach (int iv2 in workItem.GetSecondaryNode().indexOfTriangles)
            {
                vertices = workItem.GetSecondaryNode().root.entity.Vertices;
                var points2 = vertices;
                var temp2 = ((Mesh)workItem.GetSecondaryNode().root.entity).Triangles[iv2];
                // Each slot gets its own clone because TransformBy changes the point in place.
                // This leaves the entity's vertices unchanged and keeps slots 0 and 3 from being
                // transformed twice through one shared object.
                var p2s = new Point2D[] { (Point3D)points2[temp2.V1].Clone(), (Point3D)points2[temp2.V2].Clone(), (Point3D)points2[temp2.V3].Clone(), (Point3D)points2[temp2.V1].Clone() };
                p2s[0].TransformBy(matrix21);
                p2s[1].TransformBy(matrix21);
                p2s[2].TransformBy(matrix21);
                p2s[3].TransformBy(matrix21);
                // Progress is reported before every pair test. A true return here means a
                // cancellation, not a hit.
                if (ReportProgress(workItem, true, progressStep, i))
                    return true;
                if (TrianglesIntersect(p1s, p2s, out var planar))
                {
                    // A touch (planar true) counts only when the work item is enabled.
                    if (workItem.GetIsEnabled() || !planar)
                        return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Tests triangles of the primary against segments of the secondary. Each segment runs from
    /// vertex iv2 to vertex iv2+1; for example, index 5 joins vertices 5 and 6, so a listed index
    /// must not be the last vertex.
    /// </summary>
    private static bool CheckMeshCurve(QuadTreeWorkItem workItem, double progressStep)
    {
        int i = 0;
        var inverse = (Transformation)workItem.GetPrimaryBounds().AccumulatedTransformation.Clone();
        inverse.Invert();
        var matrix21 = inverse * workItem.GetSecondaryBounds().AccumulatedTransformation;
        foreach (int iv in workItem.GetPrimaryNode().indexOfTriangles)
        {
            i++;
            var vertices = workItem.GetPrimaryNode().root.entity.Vertices;
            var points1 = vertices;
            var temp1 = ((Mesh)workItem.GetPrimaryNode().root.entity).Triangles[iv];
            var p1s = new Point2D[] { (Point3D)points1[temp1.V1], (Point3D)points1[temp1.V2], (Point3D)points1[temp1.V3], (Point3D)points1[temp1.V1] };
            foreach (int iv2 in workItem.GetSecondaryNode().indexOfTriangles)
            {
                vertices = workItem.GetSecondaryNode().root.entity.Vertices;
                var points2 = vertices;
                int iv2a = iv2 + 1;
                var p2s = new Point2D[] { (Point3D)points2[iv2].Clone(), (Point3D)points2[iv2a].Clone() };
                p2s[0].TransformBy(matrix21);
                p2s[1].TransformBy(matrix21);
                if (ReportProgress(workItem, true, progressStep, i))
                    return true;
                if (TriangleSegmentIntersect(p1s, p2s, out var planar))
                {
                    if (workItem.GetIsEnabled() || !planar)
                        return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Both nodes hold segment start indices, each read as vertex iv to iv+1. Only the secondary's
    /// points are cloned, since only they are transformed.
    /// </summary>
    private static bool CheckCurveCurve(QuadTreeWorkItem workItem, double progressStep)
    {
        int i = 0;
        var inverse = (Transformation)workItem.GetPrimaryBounds().AccumulatedTransformation.Clone();
        inverse.Invert();
        var matrix21 = inverse * workItem.GetSecondaryBounds().AccumulatedTransformation;
        foreach (int iv in workItem.GetPrimaryNode().indexOfTriangles)
        {
            i++;
            int iv2 = iv + 1;
            var vertices = workItem.GetPrimaryNode().root.entity.Vertices;
            var points1 = vertices;
            var p1s = new Point2D[] { ((Point3D)points1[iv]), ((Point3D)points1[iv2]) };
            foreach (int iv2b in workItem.GetSecondaryNode().indexOfTriangles)
            {
                vertices = workItem.GetSecondaryNode().root.entity.Vertices;
                var points2 = vertices;
                int iv2a = iv2b + 1;
                var p2s = new Point2D[] { (Point3D)points2[iv2b].Clone(), (Point3D)points2[iv2a].Clone() };
                p2s[0].TransformBy(matrix21);
                p2s[1].TransformBy(matrix21);
                if (ReportProgress(workItem, true, progressStep, i))
                    return true;
                if (SegmentsIntersect(p1s, p2s, out var planar))
                {
                    if (workItem.GetIsEnabled() || !planar)
                        return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Any status other than Out from IsPolygonInside is a hit with planar false. Otherwise, a
    /// vertex of either triangle lying Onto the other makes a touch with planar true. Both tests
    /// pass p1's bounding diagonal as the second argument.
    /// </summary>
    private static bool TrianglesIntersect(Point2D[] firstPoints, Point2D[] secondPoints, out bool planar)
    {
        planar = false;
        var p1 = new Polygon2D(firstPoints);
        var p2 = new Polygon2D(secondPoints);
        // The bounding rectangles are updated before Size is read for the diagonal.
        p1.UpdateBoundingRect();
        p2.UpdateBoundingRect();
        var polygonToPolygon = p1.IsPolygonInside(p2, p1.Size.Diagonal);
        if (polygonToPolygon != polygonStatusType.Out)
            return true;
        if (p1.IsPointInside(secondPoints[0], p1.Size.Diagonal) == pointStatusType.Onto
            || p1.IsPointInside(secondPoints[1], p1.Size.Diagonal) == pointStatusType.Onto
            || p1.IsPointInside(secondPoints[2], p1.Size.Diagonal) == pointStatusType.Onto
            || p2.IsPointInside(firstPoints[0], p1.Size.Diagonal) == pointStatusType.Onto
            || p2.IsPointInside(firstPoints[1], p1.Size.Diagonal) == pointStatusType.Onto
            || p2.IsPointInside(firstPoints[2], p1.Size.Diagonal) == pointStatusType.Onto)
        {
            planar = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The segment crossing the triangle is a hit with planar false. Otherwise, a segment end lying
    /// Onto the triangle is a touch with planar true.
    /// </summary>
    private static bool TriangleSegmentIntersect(Point2D[] firstPoints, Point2D[] secondPoints, out bool planar)
    {
        planar = false;
        var p1 = new Polygon2D(firstPoints);
        p1.UpdateBoundingRect();
        if (p1.Intersect(new Segment2D(secondPoints[0], secondPoints[1])))
            return true;
        var p2s = p1.IsPointInside(secondPoints[0], p1.Size.Diagonal);
        var p2e = p1.IsPointInside(secondPoints[1], p1.Size.Diagonal);
        if (p2s == pointStatusType.Onto || p2e == pointStatusType.Onto)
        {
            planar = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// planar marks a meeting at an end point; a crossing away from all four end points leaves it
    /// false, and callers then count the hit even when disabled.
    /// </summary>
    private static bool SegmentsIntersect(Point2D[] firstPoints, Point2D[] secondPoints, out bool planar)
    {
        planar = false;
        var s1 = new Segment2D(firstPoints[0], firstPoints[1]);
        var s2 = new Segment2D(secondPoints[0], secondPoints[1]);
        if (Segment2D.IntersectionAndT(s1, s2, out var p))
        {
            // An intersection at any segment end point, within the zero tolerance, is touching.
            if (Point2D.AreEqual(p, s1.P0, devDept.Geometry.Utility.ZeroTolerance)
                || Point2D.AreEqual(p, s1.P1, devDept.Geometry.Utility.ZeroTolerance)
                || Point2D.AreEqual(p, s2.P0, devDept.Geometry.Utility.ZeroTolerance)
                || Point2D.AreEqual(p, s2.P1, devDept.Geometry.Utility.ZeroTolerance))
                planar = true;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Raises maximum so that value sits at no more than 99% of it. Example: value 150 with maximum
    /// 120 gives ceil(15000/99) = 152. value * 100 is computed in int arithmetic before the
    /// division.
    /// </summary>
    internal static void RaiseProgressThreshold(int value, ref int maximum)
    {
        if (value >= maximum)
            maximum = (int)Math.Ceiling(value * 100 / 99d);
    }

    #endregion

    #region Progress methods

    /// <summary>
    /// Turns a count of processed triangles into an increase of the work item's level, reports the
    /// level as newValue out of progressMax * 100, and optionally checks for cancellation.
    /// </summary>
    protected static bool ReportProgress(QuadTreeWorkItem workItem, bool check, double progressStep, int count)
    {
        double surface2total = workItem.GetPrimaryNode().root.triangleCount + workItem.GetSecondaryNode().root.triangleCount;
        // Example: with 100 + 100 triangles, count 50 and step 2, x is (5000/200) * 2 / 200 =
        // 0.25, which truncates to 0 and leaves the level unchanged. The final call with step and
        // count both 200 gives 100.
        double x = ((count * 100) / surface2total ) * progressStep / surface2total;

        #region Progress variables
        workItem.SetLevel(workItem.GetLevel() + (int)x);

        int newValue = workItem.GetLevel() * 100;
        int maximum = ((CollisionDetection2D)workItem.GetWorkUnit()).progressMax * 100;

        // Caps the reported value at 99% of the maximum, for example 4950 of 5000 when progressMax
        // is 50.
        if (newValue >= maximum)
            newValue = ((CollisionDetection2D)workItem.GetWorkUnit()).progressMax * 99;
        #endregion

        // When check is set and UpdateProgressAndCheckCancelled returns false, the item is marked
        // completed and true is returned, which the loops above pass up as a stop. Otherwise
        // UpdateProgress is called with the same values.
        if (check && !workItem.GetWorkUnit().UpdateProgressAndCheckCancelled(newValue, maximum, CollisionDetection.octreeCollisionText, workItem.GetWorker(), workItem.GetWorkArgs(), false))
        {
            workItem.SetIsCompleted(true);
            return true;
        }
        else
            workItem.GetWorkUnit().UpdateProgress(newValue, maximum, CollisionDetection.octreeCollisionText, workItem.GetWorker(), false);

        return false;
    }
    #endregion
}
#pragma warning restore 1591
