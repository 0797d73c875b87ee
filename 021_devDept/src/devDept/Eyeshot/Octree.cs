/*
 * Builds an octree over a mesh's triangles so that a segment is tested only against triangles in
 * boxes it crosses. Construction seeds the root box from the mesh bounds and collects every
 * triangle index. DoWork, which reports progress to a BackgroundWorker, then subdivides
 * recursively, prunes each node down to the triangles its children cannot hold, and parks any
 * triangle still unplaced at the root. The _assigned flags are shared across the recursion to mark
 * which triangles already sit in a node. FindClosestTriangle walks the finished tree and fills a
 * distance-sorted list of hits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

#pragma warning disable 1591

namespace devDept.Eyeshot
{
    #region Octree

    public class Octree : QuadTree
    {
        #region Constructors

        #region _fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly bool[] _assigned;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _visitedCount;

        #endregion

        public Octree(Mesh mesh) : base(mesh)
        {
            triCount = mesh.Triangles.Length;
            // Default per-node triangle limit is one percent of the mesh plus one, e.g. 2500
            // triangles give 1 + 25 = 26.
            limit = 1 + triCount / 100;

            _root = new Octant(mesh.BoxMin, mesh.BoxMax, this);
            _assigned = new bool[triCount];

            _elementsToAnalyze = new HashSet<int>();
            for (int i = 0; i < mesh.Triangles.Length; i++)
                _elementsToAnalyze.Add(i);
        }

        protected internal Octree()
        {
        }

        protected internal Octree(Octree other) : base(other)
        {
            if (other == null) return;
            // Shares the same flags array with other rather than copying it, so changes made
            // through either tree are seen by both.
            _assigned = other._assigned;
        }

        public Octree(Mesh mesh, int limit) : this(mesh)
        {
            // Runs after the mesh constructor, replacing its default limit.
            this.limit = limit;
        }

        #endregion

        public Octant Root => (Octant)_root;

        protected internal override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            int countTriangles = 0;
            SpatialSubdivision(_root, _elementsToAnalyze, limit, ref countTriangles, worker);
            // Pruning must follow subdivision: until then a subdivided node still holds every
            // triangle it passed to its children.
            RemoveChildrenElements((Octant)_root, worker);

            // Triangles that fit inside no first-level child, such as those crossing the root's
            // midplanes, are never flagged during subdivision and end up at the root.
            for (int i = 0; i < _assigned.Length; i++)
            {
                if (!_assigned[i])
                {
                    _root.elementsIndexes.Add(i);
                    _assigned[i] = true;
                }
            }
        }

        #region Find closest triangle

        public void FindClosestTriangle(Segment3D seg, Transformation transf, SortedList<double, HitTriangle> triList)
        {
            Segment3D s = seg;
            // The segment is moved into the mesh's untransformed space by the inverse
            // transformation, so node boxes and vertices are compared as stored; hits are
            // transformed back before being listed, while distances stay in that local space.
            if (transf != null && !transf.IsIdentity())
            {
                var inv = (Transformation)transf.Clone();
                inv.Invert();
                var p0 = (Point3D)seg.P0.Clone();
                p0.TransformBy(inv);
                var p1 = (Point3D)seg.P1.Clone();
                p1.TransformBy(inv);
                s = new Segment3D(p0, p1);
            }

            FindClosestTriangleInNode((Octant)_root, s, transf, triList, null, null);
        }

        private void FindClosestTriangleInNode(Octant o, Segment3D seg, Transformation transf, SortedList<double, HitTriangle> triList, int[] intSign, Vector3D invDir)
        {
            // Calculation of the intersection of a ray with a three-dimensional axially oriented box.
            // Decoding minimum and maximum of the node.

            bool tr = transf != null && !transf.IsIdentity();

            // Calculation of invDir and intSign if not one of the optional recursive parameters.
            if (invDir == null || invDir.IsZero)
            {
                Vector3D dir = new Vector3D(seg.P0, seg.P1);
                // Dividing by a zero component gives an infinity rather than an exception, so
                // axis-parallel segments still reach the box test.
                invDir = new Vector3D(1 / dir.X, 1 / dir.Y, 1 / dir.Z);
            }

            // intSign marks per axis whether the direction is negative; both it and invDir are
            // computed at the top call and passed unchanged down the recursion.
            if (intSign == null)
            {
                intSign = new int[3];
                intSign[0] = invDir.X < 0 ? 1 : 0;
                intSign[1] = invDir.Y < 0 ? 1 : 0;
                intSign[2] = invDir.Z < 0 ? 1 : 0;
            }

            double d;
            o.GetBoudingBox(out Point2D localMin, out Point2D localMax);
            // Triangles in this node are tested only when the segment meets the node box, checked
            // with a parameter range from 0 to positive infinity.
            if (seg.IntersectWithInternal(intSign, (Point3D)localMin, (Point3D)localMax, invDir, 0, double.PositiveInfinity))
            {
                foreach (int i in o.elementsIndexes)
                {
                    IndexTriangle[] tri = ((Mesh)scn).Triangles;
                    if (seg.IntersectWith(scn.Vertices[tri[i].V1], scn.Vertices[tri[i].V2], scn.Vertices[tri[i].V3], out Point3D ptInt))
                    {
                        d = Point3D.Distance(ptInt, seg.P0);
                        try
                        {
                            if (tr) ptInt.TransformBy(transf);
                            // SortedList rejects a duplicate key with ArgumentException, so a
                            // second hit at exactly the same distance is dropped.
                            triList.Add(d, new HitTriangle(ptInt, i, 0, -1, -1));
                        }
                        catch (ArgumentException) { }
                    }
                }
            }

            if (!o.HasChildren) return;

            foreach (Octant child in o.children)
            {
                // Children with no triangles and no descendants are skipped.
                if ((child.elementsIndexes != null && child.elementsIndexes.Count > 0) || child.HasChildren)
                    FindClosestTriangleInNode(child, seg, transf, triList, intSign, invDir);
            }

        }

        #endregion


        #region SpacialSubdivision

        private HashSet<int> GetChildrenElements(Octant o)
        {
            HashSet<int> tmp = new HashSet<int>();
            if (o.HasChildren)
            {
                foreach (Octant child in o.children)
                {
                    // Only direct children are united; since each child still holds all of its
                    // descendants' triangles at pruning time, this covers the whole subtree.
                    tmp.UnionWith(child.elementsIndexes);
                }
            }
            return tmp;
        }

        private void RemoveChildrenElements(Octant o, BackgroundWorker worker)
        {
            var tmp = GetChildrenElements(o);
            // The parent keeps only triangles no child holds. Top-down order matters: a child's
            // full set is read here before its own recursive call strips it.
            o.elementsIndexes.ExceptWith(tmp);
            _visitedCount++;
            UpdateProgress(_visitedCount, progMax, StringResolver.Lookup(965891243), worker, false);

            if (!o.HasChildren) return;
            foreach (Octant child in o.children)
            {
                RemoveChildrenElements(child, worker);
            }
        }

        protected override void SpatialSubdivision(QuadEntityDataNode parent, HashSet<int> indexOfTriangles, int maxTriCount, ref int trCount, BackgroundWorker worker)
        {
            // Each subdivision adds eight nodes to the progress maximum, matching the one-per-node
            // count _visitedCount reaches during pruning.
            progMax += 8;
            ((Octant)parent).createChildren();

            foreach (int triIndex in indexOfTriangles)
            {
                foreach (Octant octant in parent.children)
                {
                    // A triangle goes to the first child that fully contains it; the break keeps
                    // it out of later siblings sharing a boundary.
                    if (!_assigned[triIndex])
                    {
                        if (octant.IsElemInsideNode(triIndex))
                        {
                            octant.elementsIndexes.Add(triIndex);
                            _assigned[triIndex] = true;
                            break;
                        }
                    }
                }
            }

            // CHECK TREE DEPTH BY CHECKING HOW MANY TRIANGLES ARE ASSOCIATED WITH EACH TREE NODE. IF THE NUMBER OF TRIANGLES IS BIGGER THAN THE LIMIT KEEP CREATING NEW CHILDREN.
            for (int i = 0; i < 8; i++)
            {
                // A child is split further only if it exceeds the limit and holds fewer triangles
                // than were passed in; if every triangle fell into one child, recursion would
                // repeat the same set. Example: with limit 26, a child holding 40 of 100 triangles
                // is split, one holding all 100 is not.
                if (parent.children[i].elementsIndexes.Count > maxTriCount &&
                    parent.children[i].elementsIndexes.Count < indexOfTriangles.Count)
                {
                    // Its triangles are unflagged so the recursive call can redistribute them
                    // among grandchildren, then all are flagged again so none is later parked at
                    // the root.
                    foreach (int d in parent.children[i].elementsIndexes) _assigned[d] = false;

                    SpatialSubdivision(parent.children[i], parent.children[i].elementsIndexes, maxTriCount, ref trCount, worker);
                    foreach (int d in parent.children[i].elementsIndexes) _assigned[d] = true;
                }
                else if (parent.children[i].elementsIndexes.Count != 0)
                {
                    // Triangles in a child that is not split count as done for progress against
                    // triCount.
                    trCount = trCount + parent.children[i].elementsIndexes.Count;
                    UpdateProgress(trCount, triCount, StringResolver.Lookup(965891208), worker, false);
                }
            }
        }

        #endregion
    }

    #endregion
}

#pragma warning restore 1591
