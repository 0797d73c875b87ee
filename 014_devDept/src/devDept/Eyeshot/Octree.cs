/*
 * Builds an octree over a mesh's triangles and uses it to find the triangles a segment hits.
 * DoWork first calls SpatialSubdivision, which splits octants recursively and places each triangle
 * in the first child that fully contains it, using usedTri to mark triangles already placed.
 * RemoveTri then strips from each octant the indices its children also hold, and any triangle
 * still unplaced is stored on the root. FindClosestTriangle walks the finished tree and gathers
 * hits in a list sorted by distance.
 */
#region Usings

using System.Collections.Generic;

using devDept.Geometry;
using devDept.Eyeshot.Entities;
using System.ComponentModel;

#endregion

namespace devDept.Eyeshot
{
	/// <summary>
	/// Octree is a spatial subdivision data structure of the triangles of a mesh.
	/// </summary>
	public class Octree : QuadTree
	{
        /// <summary>
        /// One flag per triangle, true once the triangle has been given to an octant at the current
        /// subdivision level. SpatialSubdivision clears and resets flags around its recursion.
        /// </summary>
        private readonly bool[] usedTri;
        private int currTriAnalized;

        #region Octree

        /// <summary>
        /// Constructor for Octree.
        /// </summary>
        /// <param name="mesh">Mesh param</param>
        public Octree(Mesh mesh) : base(mesh)
        {
            triangleCount = mesh.Triangles.Length;
            // The default split threshold is about one percent of the triangles: 250 triangles
            // give 1 + 2 = 3, and fewer than 100 give 1.
            elementCountLimit = 1 + triangleCount / 100;
            _root = new Octant(mesh.BoxMin, mesh.BoxMax, this);

            usedTri = new bool[triangleCount];

            this._elementsToAnalyze = new HashSet<int>();
            for (int i = 0; i < mesh.Triangles.Length; i++)
                _elementsToAnalyze.Add(i);
        }


        protected internal Octree() { }


        protected internal Octree(Octree other)
            : base(other)
        {
            if (other == null) return;

            // The copy shares the same flag array with the source octree. If the source is null,
            // usedTri is left null.
            usedTri = other.usedTri;
        }


        /// <summary>
        /// Constructor for Octree
        /// </summary>
        /// <param name="mesh"></param>
        /// <param name="limit"></param>
        public Octree(Mesh mesh, int limit) : this(mesh)
        {
            // Replaces the one-percent default that the chained constructor sets.
            elementCountLimit = limit;
        }


        #endregion


        #region Properties

        public Octant Root
        {
            get { return (Octant)_root; }
        }

        #endregion


        /// <summary>
        /// The order matters. RemoveTri relies on the children already being filled, and the final
        /// loop collects only the triangles that subdivision never placed in any child.
        /// </summary>
        protected internal override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            int trianglesInCells = 0;
            SpatialSubdivision(this._root, this._elementsToAnalyze, this.elementCountLimit, ref trianglesInCells, worker);
            RemoveTri((Octant)this._root, worker);
            for (int i = 0; i < usedTri.Length; i++)
                if (!(usedTri[i]))
                {
                    _root.indexOfTriangles.Add(i);
                    usedTri[i] = true;
                }
        }


        /// <summary>
        /// Collects the triangles hit by the segment, sorted by their distance from the segment start.
        /// </summary>
        /// <param name="seg"></param>
        /// <param name="transf"></param>
        /// <param name="triList"></param>
        public void FindClosestTriangle(Segment3D seg, Transformation transf, SortedList<double, HitTriangle> triList)
        {
            // The segment is moved into the mesh's untransformed space with the inverse
            // transformation, so the tree's boxes and vertices can be tested as they are stored.
            Segment3D transfSeg = seg;
            if (transf != null && !transf.IsIdentity())
            {
                Transformation invTransf = (Transformation)transf.Clone();
                invTransf.Invert();
                Point3D transfP0 = (Point3D)seg.P0.Clone();
                transfP0.TransformBy(invTransf);
                Point3D transfP1 = (Point3D)seg.P1.Clone();
                transfP1.TransformBy(invTransf);

                transfSeg = new Segment3D(transfP0, transfP1);
            }

            FindClosestTriangleRec((Octant)this._root, transfSeg, transf, triList, null, null);
        }


        private void FindClosestTriangleRec(Octant octant, Segment3D seg,
            Transformation transf, SortedList<double, HitTriangle> triList, int[] segDirSigns, Vector3D invSegDir)
        {
            bool transformed = transf != null && !transf.IsIdentity();

            // The reciprocal direction is computed once at the top call and passed down the
            // recursion. A zero direction component gives an infinite reciprocal under
            // floating-point rules.
            if (invSegDir == null || invSegDir.IsZero)
            {
                Vector3D segDir = new Vector3D(seg.P0, seg.P1);
                invSegDir = new Vector3D(1 / segDir.X, 1 / segDir.Y, 1 / segDir.Z);
            }
            if (segDirSigns == null)
            {
                // A flag of 1 marks an axis along which the segment runs in the negative
                // direction; these flags go to the box test together with the reciprocal
                // direction.
                segDirSigns = new int[] { invSegDir.X < 0 ? 1 : 0, invSegDir.Y < 0 ? 1 : 0, invSegDir.Z < 0 ? 1 : 0 };
            }

            Point2D boxMin;
            Point2D boxMax;
            octant.GetBoudingBox(out boxMin, out boxMax);

            if (seg.IntersectWithInternal(segDirSigns, (Point3D)boxMin, (Point3D)boxMax, invSegDir, 0d, double.PositiveInfinity))
            {
                foreach (int index in octant.indexOfTriangles)
                {
                    IndexTriangle[] tris = ((Mesh)entity).Triangles;
                    Point3D intersection;
                    if (seg.IntersectWith(entity.Vertices[tris[index].V1], entity.Vertices[tris[index].V2], entity.Vertices[tris[index].V3], false, out intersection, out _, out _))
                    {
                        double distance = Point3D.Distance(intersection, seg.P0);
                        // The distance is measured in the mesh's local space before the hit point
                        // is moved back to world space. SortedList.Add throws ArgumentException
                        // when the key already exists, so a second hit at exactly the same
                        // distance is dropped.
                        try
                        {
                            if (transformed)
                                intersection.TransformBy(transf);

                            triList.Add(distance, new HitTriangle(intersection, index, 0, -1, -1));
                        }
                        catch (System.ArgumentException)
                        {
                        }
                    }
                }
            }

            if (!octant.HasChildren)
                return;

            foreach (Octant o in octant.children)
            {
                // Recursion skips children that have neither triangles nor children of their own.
                if ((o.indexOfTriangles != null && o.indexOfTriangles.Count > 0) || o.HasChildren)
                    FindClosestTriangleRec(o, seg, transf, triList, segDirSigns, invSegDir);
            }
        }


        private HashSet<int> FindIntersectedTriangle(Octant node)
        {
            // Returns the union of the direct children's triangle indices. A leaf returns an empty
            // set.
            HashSet<int> sharedTri = new HashSet<int>();
            if (!node.HasChildren) return sharedTri;

            foreach (Octant child in node.children)
                sharedTri.UnionWith(child.indexOfTriangles);

            return sharedTri;
        }


        private void RemoveTri(Octant parent, BackgroundWorker worker)
        {
            //Find common elements
            HashSet<int> sharedTri = FindIntersectedTriangle(parent);
            // After subdivision a split octant still lists every triangle it passed down to its
            // children. This removes those triangles, so each index stays only at the deepest
            // octant that holds it.
            parent.indexOfTriangles.ExceptWith(sharedTri);

            currTriAnalized++;
            // The counter goes up once per octant visited, measured against triangleCountTotal,
            // which SpatialSubdivision raised by eight for every split.
            UpdateProgress(currTriAnalized, triangleCountTotal, StringResolver.Lookup(965891243), worker, false);

            if (!parent.HasChildren)
                return;

            foreach (Octant child in parent.children)
            {
                RemoveTri(child, worker);
            }
        }


        protected override void SpatialSubdivision(QuadEntityDataNode parent, HashSet<int> indexOfTriangles, int maxTriCount, ref int trCount, BackgroundWorker worker)
        {
            // Each split adds eight nodes to the total that RemoveTri later reports progress
            // against.
            triangleCountTotal += 8;

            ((Octant)parent).createChildren();
            // Each triangle goes to the first child that fully contains it and has not already
            // been placed. Triangles that fit no child keep their flag false.
            foreach (int index in indexOfTriangles)
            {
                foreach (Octant child in parent.children)
                {
                    if (!usedTri[index] && child.IsElemInsideNode(index))
                    {
                        child.indexOfTriangles.Add(index);
                        usedTri[index] = true;
                        break;
                    }
                }
            }
            for (int i = 0; i < 8; i++)
            {
                // A child is split only when it holds more than the limit and fewer triangles than
                // its parent's set. With a limit of 3 and a parent set of 10, a child holding 5 is
                // split. A child holding all 10 is not, which stops the recursion on a cluster
                // that cannot be separated.
                if (parent.children[i].indexOfTriangles.Count > maxTriCount &&
                    parent.children[i].indexOfTriangles.Count < indexOfTriangles.Count)
                {
                    // The child's triangles are unflagged so the recursive call can place them
                    // among the grandchildren. They are flagged again afterwards, so the triangles
                    // stay marked as placed at this level even if no grandchild took them.
                    foreach (int item in parent.children[i].indexOfTriangles)
                        usedTri[item] = false;
                    SpatialSubdivision(parent.children[i], parent.children[i].indexOfTriangles, maxTriCount, ref trCount, worker);
                    foreach (int item in parent.children[i].indexOfTriangles)
                        usedTri[item] = true;
                }
                else if (parent.children[i].indexOfTriangles.Count != 0)
                {
                    // Only leaf children that hold triangles add to the progress count, measured
                    // against the mesh's triangle count.
                    trCount += parent.children[i].indexOfTriangles.Count;
                    UpdateProgress(trCount, this.triangleCount, StringResolver.Lookup(965891208), worker, false);
                }
            }
        }
	}
}
