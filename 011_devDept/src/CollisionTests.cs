/// <summary>
/// Decides whether two tree-indexed entities collide, and converts pairs of CAD entities to a
/// common type before an intersection callback runs. CheckMeshTreesIntersect (3D meshes) and
/// CheckNodePairsIntersect (meshes and linear paths in 2D) both walk the two spatial trees in
/// CollectCandidatePairs and CollectTargetCandidates to build matching lists of node pairs whose
/// transformed bounds overlap. Those lists are then tested in parallel, element by element, by the
/// nested job classes. A work item is shared across the run: it carries the node roots, the bounds,
/// the touch-counts flag (GetIsSwapped) and a cancellation flag, which CheckCancelled sets whenever
/// a progress update asks to stop.
/// </summary>
internal sealed class CollisionTests
{
    /// <summary>
    /// Signature for an intersection operation between two entities: it fills a result list and a
    /// message and returns success.
    /// </summary>
    internal delegate bool IntersectionCallback(devDept.Eyeshot.Entities.Entity first, devDept.Eyeshot.Entities.Entity second, bool firstOption, bool secondOption, out System.Collections.Generic.List<devDept.Eyeshot.Entities.Entity> results, out string message);

    /// <summary>
    /// With a positive edgeSize and a Brep, tessellates every Brep edge at that same target size,
    /// so a larger value gives coarser triangles. Any other case casts the entity to IFace and
    /// merges its per-face tessellation into one plain mesh.
    /// </summary>
    internal static devDept.Eyeshot.Entities.Mesh ConvertEntityToMesh(devDept.Eyeshot.Entities.Entity entity, int edgeSize)
    {
        if (edgeSize > 0)
        {
            devDept.Eyeshot.Entities.Brep brep = entity as devDept.Eyeshot.Entities.Brep;
            if (brep != null)
            {
                devDept.Geometry.Point3D[] vertices;
                devDept.Geometry.IndexTriangle[] triangles;
                int[] faceIndices;
                // One SizesOnCurve per edge, all holding the same edge size, so the array length
                // matches brep.Edges.
                devDept.Eyeshot.Meshing.SizesOnCurve[] sizes = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(new devDept.Eyeshot.Meshing.SizesOnCurve((double)edgeSize), brep.Edges.Length));
                brep.TryTessellateWithProgress(sizes, null, null, null, string.Empty, new System.Text.StringBuilder(), out vertices, out triangles, out faceIndices);
                return new devDept.Eyeshot.Entities.Mesh((System.Collections.Generic.IList<devDept.Geometry.Point3D>)vertices, (System.Collections.Generic.IList<devDept.Geometry.IndexTriangle>)triangles);
            }
        }

        // Reached for edgeSize <= 0 or non-Brep input; the entity must implement IFace and its
        // tessellation must contain at least one mesh, since element 0 is read unconditionally.
        devDept.Eyeshot.Entities.Mesh[] tessellation = ((devDept.Eyeshot.Entities.IFace)entity).GetTessellation();
        // The remaining face meshes are merged into this first mesh in place, so it becomes the
        // merged result.
        devDept.Eyeshot.Entities.Mesh merged = tessellation[0];
        for (int index = 1; index < tessellation.Length; index++)
        {
            merged.MergeWith(tessellation[index], false, false);
        }

        // Converts the merged mesh to a plain-nature mesh as the returned entity.
        return merged.ConvertToMesh(0d, 0d, devDept.Eyeshot.Entities.Mesh.natureType.Plain, true);
    }

    /// <summary>
    /// Rewrites both references so the two entities end up as a pair of the same kind: Brep,
    /// Surface, Solid, or meshes. The arguments are swapped on recursion, so the converted entity
    /// is always inspected as the first argument next time. Because they are ref parameters,
    /// assignments still land in the caller's own variables. Example: Brep + Region converts the
    /// Region to a Brep, then the swapped call sees Brep + Brep and returns.
    /// </summary>
    internal static void UnifyEntityTypes(ref devDept.Eyeshot.Entities.Entity first, ref devDept.Eyeshot.Entities.Entity second, bool convertMeshesToSolids)
    {
        if (first is devDept.Eyeshot.Entities.Brep)
        {
            if (second is devDept.Eyeshot.Entities.Brep)
            {
                return;
            }

            if (second is devDept.Eyeshot.Entities.Surface)
            {
                // The Surface is rebuilt as a Brep using the first Brep's rebuild tolerance so
                // both sides share one tolerance.
                second = ((devDept.Eyeshot.Entities.Surface)second).ToBrep(((devDept.Eyeshot.Entities.Brep)first).RebuildTolerance, true);
            }
            else if (second is devDept.Eyeshot.Entities.Region)
            {
                second = ((devDept.Eyeshot.Entities.Region)second).ConvertToSurface().ToBrep(((devDept.Eyeshot.Entities.Brep)first).RebuildTolerance, true);
            }

            // Swapped recursion: for a Solid or a mesh in second, the branch for that type then
            // converts this Brep to match it.
            UnifyEntityTypes(ref second, ref first, convertMeshesToSolids);
        }
        else if (first is devDept.Eyeshot.Entities.Surface)
        {
            if (second is devDept.Eyeshot.Entities.Surface)
            {
                return;
            }

            if (second is devDept.Eyeshot.Entities.Region)
            {
                // A Region next to a Surface becomes a Surface; the swapped call then returns at
                // once because both are Surfaces.
                second = ((devDept.Eyeshot.Entities.Region)second).ConvertToSurface();
            }

            // For Brep, Solid or mesh partners, the swapped call lets the partner's branch pick
            // the conversion, e.g. Surface + Brep turns the Surface into a Brep.
            UnifyEntityTypes(ref second, ref first, convertMeshesToSolids);
        }
        else if (first is devDept.Eyeshot.Entities.Solid)
        {
            if (second is devDept.Eyeshot.Entities.Solid)
            {
                return;
            }

            if (second is devDept.Eyeshot.Entities.Brep)
            {
                // Brep, Surface and Region partners are all promoted to Solid, because Solid is
                // the common type for them here.
                second = ((devDept.Eyeshot.Entities.Brep)second).ConvertToSolid(0d, 0d);
            }
            else if (second is devDept.Eyeshot.Entities.Surface)
            {
                second = ((devDept.Eyeshot.Entities.Surface)second).ConvertToSolid(0d, 0d);
            }
            else if (second is devDept.Eyeshot.Entities.Region)
            {
                second = ((devDept.Eyeshot.Entities.Region)second).ConvertToSolid(0d);
            }
            else if (second is devDept.Eyeshot.Entities.Mesh)
            {
                // The mesh is re-tessellated through ConvertEntityToMesh with edge size 0, then it
                // either becomes a Solid or the Solid is meshed too.
                second = ConvertEntityToMesh(second, 0);
                if (convertMeshesToSolids)
                {
                    second = ((devDept.Eyeshot.Entities.Mesh)second).ConvertToSolid();
                    // Swapped recursion with two Solids returns immediately; it only confirms the
                    // pair.
                    UnifyEntityTypes(ref second, ref first, true);
                }
                else
                {
                    // Without mesh-to-solid conversion, the Solid is tessellated so the pair
                    // compares mesh to mesh.
                    first = ConvertEntityToMesh(first, 0);
                }
            }
        }
        else if (first is devDept.Eyeshot.Entities.Region)
        {
            if (second is devDept.Eyeshot.Entities.Region)
            {
                // Two Regions become Surfaces when the standard-license check passes, and meshes
                // otherwise.
                if (RuntimeHelper.HasStandardLicense())
                {
                    first = ((devDept.Eyeshot.Entities.Region)first).ConvertToSurface();
                    second = ((devDept.Eyeshot.Entities.Region)second).ConvertToSurface();
                }
                else
                {
                    first = ConvertEntityToMesh(first, 0);
                    second = ConvertEntityToMesh(second, 0);
                }
            }
            else
            {
                // A Region paired with anything else defers to the partner's branch, which
                // converts the Region.
                UnifyEntityTypes(ref second, ref first, convertMeshesToSolids);
            }
        }
        else if (first is devDept.Eyeshot.Entities.IFace)
        {
            // In this branch the first entity is cast to Mesh, so the code expects a Mesh here;
            // with conversion enabled it becomes a Solid and is unified again as a Solid.
            if (convertMeshesToSolids)
            {
                first = ((devDept.Eyeshot.Entities.Mesh)first).ConvertToSolid();
                UnifyEntityTypes(ref first, ref second, true);
            }
            else
            {
                // Otherwise the partner is tessellated, giving two meshes.
                second = ConvertEntityToMesh(second, 0);
            }
        }
    }

    /// <summary>
    /// Forwards the arguments to the callback unchanged and returns its result.
    /// </summary>
    internal static bool InvokeIntersection(IntersectionCallback callback, devDept.Eyeshot.Entities.Entity first, devDept.Eyeshot.Entities.Entity second, bool firstOption, bool secondOption, out System.Collections.Generic.List<devDept.Eyeshot.Entities.Entity> results, out string message)
    {
        return callback(first, second, firstOption, secondOption, out results, out message);
    }

    /// <summary>
    /// Holds the source node fixed and walks down the target subtree. It records a (source, target
    /// node) pair for every target node whose bounds overlap the source bounds, and descends only
    /// below overlapping nodes. leftNodes and rightNodes grow together, so index i in one list
    /// always pairs with index i in the other.
    /// </summary>
    private static void CollectTargetCandidates(RenderWorkItem item, System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect> source, System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect> target, ref System.Collections.Generic.List<System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>> leftNodes, ref System.Collections.Generic.List<System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>> rightNodes)
    {
        bool overlap;
        // Octant nodes carry 3D oriented boxes and are cast accordingly; other nodes use 2D
        // oriented rectangles.
        if (source.Item1 is devDept.Geometry.Octant)
        {
            // When the work item's GetIsSwapped flag is set, bounds that merely touch also count
            // as overlapping; otherwise only a true overlap counts.
            overlap = (item.GetIsSwapped() && devDept.Eyeshot.OrientedBoundingBox.DoOverlapOrTouch((devDept.Eyeshot.OrientedBoundingBox)source.Item2, (devDept.Eyeshot.OrientedBoundingBox)target.Item2)) || devDept.Eyeshot.OrientedBoundingBox.DoOverlap((devDept.Eyeshot.OrientedBoundingBox)source.Item2, (devDept.Eyeshot.OrientedBoundingBox)target.Item2);
        }
        else
        {
            overlap = (item.GetIsSwapped() && devDept.Eyeshot.OrientedBoundingRect.DoOverlapOrTouch(source.Item2, target.Item2)) || devDept.Eyeshot.OrientedBoundingRect.DoOverlap(source.Item2, target.Item2);
        }

        if (overlap)
        {
            leftNodes.Add(source);
            rightNodes.Add(target);
            if (target.Item1.HasChildren)
            {
                for (int index = 0; index < target.Item1.Children.Length; index++)
                {
                    devDept.Geometry.QuadEntityDataNode child = target.Item1.Children[index];
                    devDept.Geometry.Point2D min;
                    devDept.Geometry.Point2D max;
                    devDept.Eyeshot.OrientedBoundingRect bounds;
                    child.GetBoudingBox(out min, out max);
                    if (child is devDept.Geometry.Octant)
                    {
                        // The child's box is rebuilt from its min and max corners, with the 2D
                        // corner values cast to Point3D for octants.
                        devDept.Geometry.Size3D size = new devDept.Geometry.Size3D((devDept.Geometry.Point3D)min, (devDept.Geometry.Point3D)max);
                        bounds = new devDept.Eyeshot.OrientedBoundingBox((devDept.Geometry.Point3D)min, size.X, size.Y, size.Z);
                    }
                    else
                    {
                        devDept.Geometry.Size2D size = new devDept.Geometry.Size2D(min, max);
                        bounds = new devDept.Eyeshot.OrientedBoundingRect(min, size.X, size.Y);
                    }

                    // The child inherits the parent's accumulated transformation, so its bounds
                    // sit in the same world placement as the parent's.
                    bounds.AccumulateTransformation(target.Item2.AccumulatedTransformation);
                    System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect> childEntry = new System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>(child, bounds);
                    CollectTargetCandidates(item, source, childEntry, ref leftNodes, ref rightNodes);
                }
            }
        }
    }

    /// <summary>
    /// Builds every candidate node pair between two subtrees. If the roots overlap, the source is
    /// paired against the whole target subtree. Each source child is then handled in parallel
    /// through ChildBoundsJob, which recurses back into this method with the child as the new
    /// source.
    /// </summary>
    private static void CollectCandidatePairs(RenderWorkItem item, System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect> source, System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect> target, ref System.Collections.Generic.List<System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>> leftNodes, ref System.Collections.Generic.List<System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>> rightNodes)
    {
        ChildBoundsJob job = new ChildBoundsJob();
        job.Source = source;
        job.Context = item;
        job.Target = target;
        bool overlap;
        if (job.Source.Item1 is devDept.Geometry.Octant)
        {
            overlap = (job.Context.GetIsSwapped() && devDept.Eyeshot.OrientedBoundingBox.DoOverlapOrTouch((devDept.Eyeshot.OrientedBoundingBox)job.Source.Item2, (devDept.Eyeshot.OrientedBoundingBox)job.Target.Item2)) || devDept.Eyeshot.OrientedBoundingBox.DoOverlap((devDept.Eyeshot.OrientedBoundingBox)job.Source.Item2, (devDept.Eyeshot.OrientedBoundingBox)job.Target.Item2);
        }
        else
        {
            overlap = (job.Context.GetIsSwapped() && devDept.Eyeshot.OrientedBoundingRect.DoOverlapOrTouch(job.Source.Item2, job.Target.Item2)) || devDept.Eyeshot.OrientedBoundingRect.DoOverlap(job.Source.Item2, job.Target.Item2);
        }

        if (overlap)
        {
            // Pairs the current source node with the overlapping part of the target subtree before
            // descending into the source's children.
            CollectTargetCandidates(job.Context, job.Source, job.Target, ref leftNodes, ref rightNodes);
            if (job.Source.Item1.HasChildren)
            {
                int childCount = job.Source.Item1.Children.Length;
                job.LeftChildren = new System.Collections.Generic.List<System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>>[childCount];
                job.RightChildren = new System.Collections.Generic.List<System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>>[childCount];
                // One parallel iteration per child, with parallelism capped at the child count;
                // for example, an octant with 8 children can run all 8 at once.
                System.Threading.Tasks.Parallel.For(0, childCount, new System.Threading.Tasks.ParallelOptions() { MaxDegreeOfParallelism = childCount }, (System.Action<int, System.Threading.Tasks.ParallelLoopState>)job.ProcessChild);
                // Each child wrote only into its own slot, so concatenating the slots in index
                // order keeps the result in child order no matter which thread finished first.
                for (int index = 0; index < job.LeftChildren.Length; index++)
                {
                    leftNodes.AddRange(job.LeftChildren[index]);
                    rightNodes.AddRange(job.RightChildren[index]);
                }
            }
        }
    }

    /// <summary>
    /// Answers whether two mesh octrees have intersecting triangles. It requires both nodes to have
    /// a tree source, gathers candidate node pairs, then runs the triangle test for each pair in
    /// parallel. The loop stops at the first hit.
    /// </summary>
    internal static bool CheckMeshTreesIntersect(RenderWorkItem item)
    {
        MeshPairJob job = new MeshPairJob();
        job.Context = item;
        if (job.Context.GetNodeA().TreeSource == null || job.Context.GetNodeB().TreeSource == null)
        {
            // A missing tree source on either node is reported as an EyeshotException with a
            // resource message.
            throw new devDept.Eyeshot.EyeshotException(StringResources.GetString(923201042));
        }

        job.Scale = 100d / ((devDept.Eyeshot.CollisionDetection)job.Context.GetUnit()).ScaleFactor;
        job.LeftNodes = new System.Collections.Generic.List<System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>>();
        job.RightNodes = new System.Collections.Generic.List<System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>>();
        // Both roots are cast to Octant and their bounds to OrientedBoundingBox, so this path only
        // accepts 3D trees.
        System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect> leftRoot = new System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>((devDept.Geometry.Octant)job.Context.GetNodeA(), (devDept.Eyeshot.OrientedBoundingBox)job.Context.GetBoundsA());
        System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect> rightRoot = new System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>((devDept.Geometry.Octant)job.Context.GetNodeB(), (devDept.Eyeshot.OrientedBoundingBox)job.Context.GetBoundsB());
        // One lazily filled coordinate array per mesh vertex, shared by all pairs, so a vertex is
        // converted to an array at most once per side.
        job.LeftVertexCache = new double[((devDept.Eyeshot.Entities.Mesh)job.Context.GetNodeA().TreeSource.OriginalDataSource).Vertices.Length][];
        job.RightVertexCache = new double[((devDept.Eyeshot.Entities.Mesh)job.Context.GetNodeB().TreeSource.OriginalDataSource).Vertices.Length][];
        CollectCandidatePairs(job.Context, leftRoot, rightRoot, ref job.LeftNodes, ref job.RightNodes);
        // No overlapping bounds anywhere means no collision, and no triangle is tested.
        if (job.LeftNodes.Count == 0)
        {
            return false;
        }

        job.Hits = new bool[job.LeftNodes.Count];
        System.Threading.Tasks.ParallelLoopResult result = System.Threading.Tasks.Parallel.For(0, job.LeftNodes.Count, (System.Action<int, System.Threading.Tasks.ParallelLoopState>)job.TestPairAt);
        // Refreshes progress and the cancellation flag after the parallel loop.
        CheckCancelled(job.Context);
        // IsCompleted is false only when a job called Stop on a hit. A hit slot is true only if
        // the work item was not cancelled at that moment, so a cancelled run yields false.
        if (!result.IsCompleted)
        {
            foreach (bool hit in job.Hits)
            {
                if (hit)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Tests every triangle of the left node against every triangle of the right node, in the left
    /// node's local frame. It returns true on a qualifying intersection, and also returns true on
    /// cancellation, which the caller tells apart through the item's cancelled flag.
    /// </summary>
    private static bool MeshTrianglesIntersect(RenderWorkItem item, System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect> left, System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect> right, double scale, ref double[][] leftCache, ref double[][] rightCache)
    {
        int[] leftIndices = left.Item1.ElementsIndices;
        int[] rightIndices = right.Item1.ElementsIndices;
        // A node without triangle indices on either side cannot intersect.
        if (leftIndices.Length != 0 && rightIndices.Length != 0)
        {
            devDept.Geometry.Transformation inverse = (devDept.Geometry.Transformation)left.Item2.AccumulatedTransformation.Clone();
            inverse.Invert();
            // Maps right-local coordinates into the left frame by applying the right
            // transformation and then the inverse of the left one, so only the right triangle
            // needs moving.
            devDept.Geometry.Transformation relative = inverse * right.Item2.AccumulatedTransformation;
            foreach (int leftIndex in leftIndices)
            {
                devDept.Geometry.Point3D[] leftVertices = ((devDept.Eyeshot.Entities.Mesh)left.Item1.TreeSource.OriginalDataSource).Vertices;
                devDept.Geometry.IndexTriangle leftTriangle = ((devDept.Eyeshot.Entities.Mesh)left.Item1.TreeSource.OriginalDataSource).Triangles[leftIndex];
                // Vertices are copied to coordinate arrays on first use and reused from the cache
                // afterwards.
                if (leftCache[leftTriangle.V1] == null)
                {
                    leftCache[leftTriangle.V1] = leftVertices[leftTriangle.V1].ToArray();
                }

                if (leftCache[leftTriangle.V2] == null)
                {
                    leftCache[leftTriangle.V2] = leftVertices[leftTriangle.V2].ToArray();
                }

                if (leftCache[leftTriangle.V3] == null)
                {
                    leftCache[leftTriangle.V3] = leftVertices[leftTriangle.V3].ToArray();
                }

                double[] leftA = leftCache[leftTriangle.V1];
                double[] leftB = leftCache[leftTriangle.V2];
                double[] leftC = leftCache[leftTriangle.V3];
                foreach (int rightIndex in rightIndices)
                {
                    // Cancellation is polled before each triangle pair, so a stop request ends the
                    // loop within one pair test.
                    if (CheckCancelled(item))
                    {
                        return true;
                    }

                    devDept.Geometry.Point3D[] rightVertices = ((devDept.Eyeshot.Entities.Mesh)right.Item1.TreeSource.OriginalDataSource).Vertices;
                    devDept.Geometry.IndexTriangle rightTriangle = ((devDept.Eyeshot.Entities.Mesh)right.Item1.TreeSource.OriginalDataSource).Triangles[rightIndex];
                    if (rightCache[rightTriangle.V1] == null)
                    {
                        rightCache[rightTriangle.V1] = rightVertices[rightTriangle.V1].ToArray();
                    }

                    if (rightCache[rightTriangle.V2] == null)
                    {
                        rightCache[rightTriangle.V2] = rightVertices[rightTriangle.V2].ToArray();
                    }

                    if (rightCache[rightTriangle.V3] == null)
                    {
                        rightCache[rightTriangle.V3] = rightVertices[rightTriangle.V3].ToArray();
                    }

                    // Fresh copies are made because TRANSFORM rewrites the array it is given, and
                    // the cached coordinates must stay in the right mesh's own frame.
                    double[] rightA = new double[] { rightCache[rightTriangle.V1][0], rightCache[rightTriangle.V1][1], rightCache[rightTriangle.V1][2] };
                    double[] rightB = new double[] { rightCache[rightTriangle.V2][0], rightCache[rightTriangle.V2][1], rightCache[rightTriangle.V2][2] };
                    double[] rightC = new double[] { rightCache[rightTriangle.V3][0], rightCache[rightTriangle.V3][1], rightCache[rightTriangle.V3][2] };
                    devDept.Geometry.UtilityMacros.TRANSFORM(ref rightA, relative);
                    devDept.Geometry.UtilityMacros.TRANSFORM(ref rightB, relative);
                    devDept.Geometry.UtilityMacros.TRANSFORM(ref rightC, relative);
                    bool touching;
                    if (devDept.Geometry.Utility.TriangleTriangleIntersection(leftA, leftB, leftC, rightA, rightB, rightC, out touching))
                    {
                        // A contact that only touches counts when the GetIsSwapped flag is set;
                        // otherwise only a real crossing is a hit.
                        if (item.GetIsSwapped() || !touching)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Same flow as the mesh version, but for trees of any node type, including 2D. Each candidate
    /// pair is sent to NodePairIntersects, which picks a mesh or path test.
    /// </summary>
    internal static bool CheckNodePairsIntersect(RenderWorkItem item)
    {
        NodePairJob job = new NodePairJob();
        job.Context = item;
        job.LeftNodes = new System.Collections.Generic.List<System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>>();
        job.RightNodes = new System.Collections.Generic.List<System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>>();
        // Roots are used without casts, so quadtree and octree nodes are both accepted.
        System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect> leftRoot = new System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>(job.Context.GetNodeA(), job.Context.GetBoundsA());
        System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect> rightRoot = new System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>(job.Context.GetNodeB(), job.Context.GetBoundsB());
        CollectCandidatePairs(job.Context, leftRoot, rightRoot, ref job.LeftNodes, ref job.RightNodes);
        if (job.LeftNodes.Count == 0)
        {
            return false;
        }

        job.Hits = new bool[job.LeftNodes.Count];
        System.Threading.Tasks.ParallelLoopResult result = System.Threading.Tasks.Parallel.For(0, job.LeftNodes.Count, (System.Action<int, System.Threading.Tasks.ParallelLoopState>)job.TestNodePairAt);
        CheckCancelled(job.Context);
        // As in the mesh check, only a stopped loop with a stored true hit reports a collision.
        if (!result.IsCompleted)
        {
            foreach (bool hit in job.Hits)
            {
                if (hit)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Builds a work item for one node pair that copies the caller's depth, flag, unit, worker,
    /// arguments and path. It then dispatches on whether each side's source entity is a Mesh, and
    /// any non-mesh side is treated as a LinearPath.
    /// </summary>
    private static bool NodePairIntersects(RenderWorkItem item, System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect> left, System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect> right)
    {
        int[] leftIndices = left.Item1.ElementsIndices;
        int[] rightIndices = right.Item1.ElementsIndices;
        if (leftIndices.Length != 0 && rightIndices.Length != 0)
        {
            // The node and bounds setters repeat the constructor values, so the accessors return
            // these exact nodes and bounds.
            RenderWorkItem pairItem = new RenderWorkItem(left.Item2, left.Item1, right.Item2, right.Item1, item.GetDepth(), item.GetIsSwapped(), item.GetUnit(), item.GetWorker(), item.GetWorkArgs(), item.GetPath());
            pairItem.SetNodeA(left.Item1);
            pairItem.SetBoundsA(left.Item2);
            pairItem.SetNodeB(right.Item1);
            pairItem.SetBoundsB(right.Item2);
            bool leftIsMesh = left.Item1.TreeSource.OriginalDataSource is devDept.Eyeshot.Entities.Mesh;
            bool rightIsMesh = right.Item1.TreeSource.OriginalDataSource is devDept.Eyeshot.Entities.Mesh;
            // Non-short-circuit operators evaluate both flags; the four branches cover mesh/mesh,
            // path/mesh, mesh/path and path/path.
            if (leftIsMesh & rightIsMesh)
            {
                if (MeshesIntersect2D(pairItem))
                {
                    // Cancellation seen inside the pair check is copied back to the outer item, so
                    // the job can store a false hit for it.
                    item.SetIsCancelled(pairItem.GetIsCancelled());
                    return true;
                }
            }
            else if (!leftIsMesh & rightIsMesh)
            {
                // The path is left and the mesh right, so the sides are swapped so that A is
                // always the mesh, as MeshPathIntersect2D expects.
                pairItem.SetNodeB(left.Item1);
                pairItem.SetBoundsB(left.Item2);
                pairItem.SetNodeA(right.Item1);
                pairItem.SetBoundsA(right.Item2);
                if (MeshPathIntersect2D(pairItem))
                {
                    item.SetIsCancelled(pairItem.GetIsCancelled());
                    return true;
                }
            }
            else if (leftIsMesh)
            {
                if (MeshPathIntersect2D(pairItem))
                {
                    item.SetIsCancelled(pairItem.GetIsCancelled());
                    return true;
                }
            }
            else if (PathsIntersect2D(pairItem))
            {
                item.SetIsCancelled(pairItem.GetIsCancelled());
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The 2D analogue of the triangle test: each triangle becomes a closed four-point outline, the
    /// first vertex repeated, and the right outline is moved into the left node's frame before the
    /// polygon test.
    /// </summary>
    private static bool MeshesIntersect2D(RenderWorkItem item)
    {
        devDept.Geometry.Transformation inverse = (devDept.Geometry.Transformation)item.GetBoundsA().AccumulatedTransformation.Clone();
        inverse.Invert();
        devDept.Geometry.Transformation relative = inverse * item.GetBoundsB().AccumulatedTransformation;
        foreach (int leftIndex in item.GetNodeA().ElementsIndices)
        {
            devDept.Geometry.Point3D[] leftVertices = ((devDept.Eyeshot.Entities.Mesh)item.GetNodeA().TreeSource.OriginalDataSource).Vertices;
            devDept.Geometry.IndexTriangle leftTriangle = ((devDept.Eyeshot.Entities.Mesh)item.GetNodeA().TreeSource.OriginalDataSource).Triangles[leftIndex];
            // Left points are used as stored, with no clone, because they are never transformed.
            devDept.Geometry.Point2D[] leftPolygon = new devDept.Geometry.Point2D[] { leftVertices[leftTriangle.V1],
                        leftVertices[leftTriangle.V2],
                        leftVertices[leftTriangle.V3],
                        leftVertices[leftTriangle.V1] };
            foreach (int rightIndex in item.GetNodeB().ElementsIndices)
            {
                devDept.Geometry.Point3D[] rightVertices = ((devDept.Eyeshot.Entities.Mesh)item.GetNodeB().TreeSource.OriginalDataSource).Vertices;
                devDept.Geometry.IndexTriangle rightTriangle = ((devDept.Eyeshot.Entities.Mesh)item.GetNodeB().TreeSource.OriginalDataSource).Triangles[rightIndex];
                // Right vertices are cloned because TransformBy changes the point in place and
                // would otherwise move the mesh's own vertices.
                devDept.Geometry.Point2D[] rightPolygon = new devDept.Geometry.Point2D[] {(devDept.Geometry.Point3D)rightVertices[rightTriangle.V1].Clone(),
                        (devDept.Geometry.Point3D)rightVertices[rightTriangle.V2].Clone(),
                        (devDept.Geometry.Point3D)rightVertices[rightTriangle.V3].Clone(),
                        (devDept.Geometry.Point3D)rightVertices[rightTriangle.V1].Clone() };
                rightPolygon[0].TransformBy(relative);
                rightPolygon[1].TransformBy(relative);
                rightPolygon[2].TransformBy(relative);
                rightPolygon[3].TransformBy(relative);
                // Returns true on cancellation; the caller reads the cancelled flag to tell this
                // apart from a hit.
                if (CheckCancelled(item))
                {
                    return true;
                }

                bool touching;
                if (TrianglesIntersect2D(leftPolygon, rightPolygon, out touching))
                {
                    if (item.GetIsSwapped() || !touching)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Tests mesh triangles of node A against path segments of node B. Segment index i spans path
    /// vertices i and i+1, so every index in the node must be less than the last vertex index.
    /// </summary>
    private static bool MeshPathIntersect2D(RenderWorkItem item)
    {
        devDept.Geometry.Transformation inverse = (devDept.Geometry.Transformation)item.GetBoundsA().AccumulatedTransformation.Clone();
        inverse.Invert();
        devDept.Geometry.Transformation relative = inverse * item.GetBoundsB().AccumulatedTransformation;
        foreach (int triangleIndex in item.GetNodeA().ElementsIndices)
        {
            devDept.Geometry.Point3D[] meshVertices = ((devDept.Eyeshot.Entities.Mesh)item.GetNodeA().TreeSource.OriginalDataSource).Vertices;
            devDept.Geometry.IndexTriangle triangle = ((devDept.Eyeshot.Entities.Mesh)item.GetNodeA().TreeSource.OriginalDataSource).Triangles[triangleIndex];
            devDept.Geometry.Point2D[] polygon = new devDept.Geometry.Point2D[] { meshVertices[triangle.V1],
                        meshVertices[triangle.V2],
                        meshVertices[triangle.V3],
                        meshVertices[triangle.V1]};
            foreach (int segmentIndex in item.GetNodeB().ElementsIndices)
            {
                devDept.Geometry.Point3D[] pathVertices = ((devDept.Eyeshot.Entities.LinearPath)item.GetNodeB().TreeSource.OriginalDataSource).Vertices;
                int nextIndex = segmentIndex + 1;
                // Segment ends are cloned before transformation so the path's vertices are not
                // modified.
                devDept.Geometry.Point2D[] segment = new devDept.Geometry.Point2D[] {(devDept.Geometry.Point3D)pathVertices[segmentIndex].Clone(),
                        (devDept.Geometry.Point3D)pathVertices[nextIndex].Clone() };
                segment[0].TransformBy(relative);
                segment[1].TransformBy(relative);
                if (CheckCancelled(item))
                {
                    return true;
                }

                bool touching;
                if (TriangleSegmentIntersect2D(polygon, segment, out touching))
                {
                    if (item.GetIsSwapped() || !touching)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Tests path segments against path segments. Each index i again stands for the segment from
    /// vertex i to vertex i+1, and only the right segment is cloned and moved into the left frame.
    /// </summary>
    private static bool PathsIntersect2D(RenderWorkItem item)
    {
        devDept.Geometry.Transformation inverse = (devDept.Geometry.Transformation)item.GetBoundsA().AccumulatedTransformation.Clone();
        inverse.Invert();
        devDept.Geometry.Transformation relative = inverse * item.GetBoundsB().AccumulatedTransformation;
        foreach (int leftIndex in item.GetNodeA().ElementsIndices)
        {
            devDept.Geometry.Point3D[] leftVertices = ((devDept.Eyeshot.Entities.LinearPath)item.GetNodeA().TreeSource.OriginalDataSource).Vertices;
            int leftNext = leftIndex + 1;
            devDept.Geometry.Point2D[] leftSegment = new devDept.Geometry.Point2D[] { leftVertices[leftIndex],
                        leftVertices[leftNext] };
            foreach (int rightIndex in item.GetNodeB().ElementsIndices)
            {
                devDept.Geometry.Point3D[] rightVertices = ((devDept.Eyeshot.Entities.LinearPath)item.GetNodeB().TreeSource.OriginalDataSource).Vertices;
                int rightNext = rightIndex + 1;
                devDept.Geometry.Point2D[] rightSegment = new devDept.Geometry.Point2D[] {(devDept.Geometry.Point3D)rightVertices[rightIndex].Clone(),
                        (devDept.Geometry.Point3D)rightVertices[rightNext].Clone() };
                rightSegment[0].TransformBy(relative);
                rightSegment[1].TransformBy(relative);
                if (CheckCancelled(item))
                {
                    return true;
                }

                bool touching;
                if (SegmentsIntersect2D(leftSegment, rightSegment, out touching))
                {
                    if (item.GetIsSwapped() || !touching)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Reports a 2D overlap of two closed triangle outlines. A containment or overlap result other
    /// than Out counts as a real intersection. If that test says Out, any triangle vertex lying on
    /// the other outline's boundary counts as touching.
    /// </summary>
    private static bool TrianglesIntersect2D(devDept.Geometry.Point2D[] first, devDept.Geometry.Point2D[] second, out bool touching)
    {
        touching = false;
        devDept.Geometry.Polygon2D firstPolygon = new devDept.Geometry.Polygon2D((System.Collections.Generic.IList<devDept.Geometry.Point2D>)first);
        devDept.Geometry.Polygon2D secondPolygon = new devDept.Geometry.Polygon2D((System.Collections.Generic.IList<devDept.Geometry.Point2D>)second);
        firstPolygon.UpdateBoundingRect();
        secondPolygon.UpdateBoundingRect();
        // All tolerance arguments use the first polygon's diagonal, so the tolerance scales with
        // the first triangle's size.
        if (firstPolygon.IsPolygonInside(secondPolygon, firstPolygon.Size.Diagonal) != devDept.Geometry.polygonStatusType.Out)
        {
            return true;
        }

        // Only the first three points of each outline are checked, because the fourth repeats the
        // first.
        if (firstPolygon.IsPointInside(second[0], firstPolygon.Size.Diagonal) == devDept.Geometry.pointStatusType.Onto || firstPolygon.IsPointInside(second[1], firstPolygon.Size.Diagonal) == devDept.Geometry.pointStatusType.Onto || firstPolygon.IsPointInside(second[2], firstPolygon.Size.Diagonal) == devDept.Geometry.pointStatusType.Onto || secondPolygon.IsPointInside(first[0], firstPolygon.Size.Diagonal) == devDept.Geometry.pointStatusType.Onto || secondPolygon.IsPointInside(first[1], firstPolygon.Size.Diagonal) == devDept.Geometry.pointStatusType.Onto || secondPolygon.IsPointInside(first[2], firstPolygon.Size.Diagonal) == devDept.Geometry.pointStatusType.Onto)
        {
            touching = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// A segment crossing the triangle's edges is a real hit; failing that, a segment end lying on
    /// the boundary is reported as touching.
    /// </summary>
    private static bool TriangleSegmentIntersect2D(devDept.Geometry.Point2D[] triangle, devDept.Geometry.Point2D[] segment, out bool touching)
    {
        touching = false;
        devDept.Geometry.Polygon2D polygon = new devDept.Geometry.Polygon2D((System.Collections.Generic.IList<devDept.Geometry.Point2D>)triangle);
        polygon.UpdateBoundingRect();
        if (polygon.Intersect(new devDept.Geometry.Segment2D(segment[0], segment[1])))
        {
            return true;
        }

        devDept.Geometry.pointStatusType startStatus = polygon.IsPointInside(segment[0], polygon.Size.Diagonal);
        devDept.Geometry.pointStatusType endStatus = polygon.IsPointInside(segment[1], polygon.Size.Diagonal);
        if (startStatus == devDept.Geometry.pointStatusType.Onto || endStatus == devDept.Geometry.pointStatusType.Onto)
        {
            touching = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Any intersection found by the library counts as a hit; the out flag only marks whether it
    /// lies at a segment end.
    /// </summary>
    private static bool SegmentsIntersect2D(devDept.Geometry.Point2D[] first, devDept.Geometry.Point2D[] second, out bool touching)
    {
        touching = false;
        devDept.Geometry.Segment2D firstSegment = new devDept.Geometry.Segment2D(first[0], first[1]);
        devDept.Geometry.Segment2D secondSegment = new devDept.Geometry.Segment2D(second[0], second[1]);
        devDept.Geometry.Point2D intersection;
        if (devDept.Geometry.Segment2D.IntersectionAndT(firstSegment, secondSegment, out intersection))
        {
            // An intersection at any endpoint, within the library's zero tolerance, is reported
            // as touching rather than as a crossing.
            if (devDept.Geometry.Point2D.AreEqual(intersection, firstSegment.P0, devDept.Geometry.Utility.ZeroTolerance) || devDept.Geometry.Point2D.AreEqual(intersection, firstSegment.P1, devDept.Geometry.Utility.ZeroTolerance) || devDept.Geometry.Point2D.AreEqual(intersection, secondSegment.P0, devDept.Geometry.Utility.ZeroTolerance) || devDept.Geometry.Point2D.AreEqual(intersection, secondSegment.P1, devDept.Geometry.Utility.ZeroTolerance))
            {
                touching = true;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Enlarges total when current reaches it, so current sits at about 99 percent. Example:
    /// current 99, total 50 gives ceil(9900 / 99) = 100; current 200 gives ceil(20000 / 99) = 203.
    /// </summary>
    internal static void AdvanceProgress(int current, ref int total)
    {
        if (current >= total)
        {
            total = (int)System.Math.Ceiling((double)(current * 100) / 99d);
        }
    }

    /// <summary>
    /// Sends a zero-progress update mainly to poll cancellation. A false return from the unit means
    /// stop, and the flag is then saved on the item for later checks.
    /// </summary>
    protected static bool CheckCancelled(RenderWorkItem item)
    {
        if (!item.GetUnit().UpdateProgressAndCheckCancelled(0, 0, item.GetPath(), item.GetWorker(), item.GetWorkArgs(), false, System.Array.Empty<string>()))
        {
            item.SetIsCancelled(true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Shared state for one CollectCandidatePairs level: the source and target nodes, the work
    /// item, and one result list pair per source child, filled by ProcessChild.
    /// </summary>
    private sealed class ChildBoundsJob
    {
        public System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect> Source;
        public RenderWorkItem Context;
        public System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect> Target;
        public System.Collections.Generic.List<System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>>[] LeftChildren;
        public System.Collections.Generic.List<System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>>[] RightChildren;

        /// <summary>
        /// Builds the child's transformed bounds exactly as CollectTargetCandidates does for target
        /// children, then recurses with the child against the full target. Each index owns its own
        /// list pair, so parallel calls never write to the same list.
        /// </summary>
        internal void ProcessChild(int index, System.Threading.Tasks.ParallelLoopState state)
        {
            devDept.Geometry.QuadEntityDataNode child = Source.Item1.Children[index];
            devDept.Geometry.Point2D min;
            devDept.Geometry.Point2D max;
            devDept.Eyeshot.OrientedBoundingRect bounds;
            child.GetBoudingBox(out min, out max);
            if (child is devDept.Geometry.Octant)
            {
                devDept.Geometry.Size3D size = new devDept.Geometry.Size3D((devDept.Geometry.Point3D)min, (devDept.Geometry.Point3D)max);
                bounds = new devDept.Eyeshot.OrientedBoundingBox((devDept.Geometry.Point3D)min, size.X, size.Y, size.Z);
            }
            else
            {
                devDept.Geometry.Size2D size = new devDept.Geometry.Size2D(min, max);
                bounds = new devDept.Eyeshot.OrientedBoundingRect(min, size.X, size.Y);
            }

            // The child takes the source's accumulated transformation, not the target's.
            bounds.AccumulateTransformation(Source.Item2.AccumulatedTransformation);
            System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect> childEntry = new System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>(child, bounds);
            LeftChildren[index] = new System.Collections.Generic.List<System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>>();
            RightChildren[index] = new System.Collections.Generic.List<System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>>();
            CollectCandidatePairs(Context, childEntry, Target, ref LeftChildren[index], ref RightChildren[index]);
        }
    }

    /// <summary>
    /// State for the parallel node-pair test; Hits holds one slot per index of the paired lists.
    /// </summary>
    private sealed class NodePairJob
    {
        public RenderWorkItem Context;
        public System.Collections.Generic.List<System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>> LeftNodes;
        public System.Collections.Generic.List<System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>> RightNodes;
        public bool[] Hits;

        /// <summary>
        /// On a positive result, stores whether it was a genuine hit (not cancelled) and stops the
        /// loop so other iterations end early.
        /// </summary>
        internal void TestNodePairAt(int index, System.Threading.Tasks.ParallelLoopState state)
        {
            if (CollisionTests.NodePairIntersects(Context, LeftNodes[index], RightNodes[index]))
            {
                Hits[index] = !Context.GetIsCancelled();
                state.Stop();
            }
        }
    }

    /// <summary>
    /// State for the parallel mesh triangle test, including both vertex caches shared by all
    /// iterations.
    /// </summary>
    private sealed class MeshPairJob
    {
        public RenderWorkItem Context;
        public System.Collections.Generic.List<System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>> LeftNodes;
        public System.Collections.Generic.List<System.Tuple<devDept.Geometry.QuadEntityDataNode, devDept.Eyeshot.OrientedBoundingRect>> RightNodes;
        public double Scale;
        public double[][] LeftVertexCache;
        public double[][] RightVertexCache;
        public bool[] Hits;

        /// <summary>
        /// Same stop-on-hit rule as the node-pair job, using the 3D triangle test.
        /// </summary>
        internal void TestPairAt(int index, System.Threading.Tasks.ParallelLoopState state)
        {
            if (CollisionTests.MeshTrianglesIntersect(Context, LeftNodes[index], RightNodes[index], Scale, ref LeftVertexCache, ref RightVertexCache))
            {
                Hits[index] = !Context.GetIsCancelled();
                state.Stop();
            }
        }
    }
}
