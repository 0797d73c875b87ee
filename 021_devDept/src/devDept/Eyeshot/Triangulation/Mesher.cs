using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Triangulation
{
	/// <summary>
	/// Triangulator with vertex insertion. Can honor internal constraints.
	/// </summary>
    [Obsolete("Mesher class is deprecated, please use UtilityEx.Triangulate() method instead.")]
	public class Mesher : Delaunay 
	{
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        double elementSize;

        /// <summary>
        /// Indicates whether a mesh quality has been computed.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool computeMeshQuality;

        /// <summary>
        /// Index of the first vertex that is moved by smoothing (vertices before it are the original ones).
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int originalVertexCount;

        /// <summary>
        /// Mesher constructor
        /// </summary>
        /// <param name="outer">Closed set of points describing the outer boundary</param>
        /// <param name="inners">Closed sets of points describing the internal holes</param>
        /// <param name="elementSize">target element size (approximate edge length)</param>
        public Mesher(ICurve outer, IList<ICurve> inners, double elementSize) : this(outer, inners, elementSize, mesherSmoothingType.AreaCentroidWeighted, 1) { }

        /// <summary>
        /// Mesher constructor for a 2D region 
        /// </summary>
        /// <param name="region">2D region</param>
        /// <param name="elementSize">target element size (approximate edge length)</param>
        public Mesher(Region region, double elementSize) : this(region, elementSize, mesherSmoothingType.AreaCentroidWeighted, 1) { }

        /// <summary>
        /// Mesher constructor
        /// </summary>
        /// <param name="outer">Closed set of points describing the outer boundary</param>
        /// <param name="inners">Closed sets of points describing the internal holes</param>
        /// <param name="internals">Closed sets of points describing the internal constraints</param>
        /// <param name="elementSize">target element size (approximate edge length)</param>
        public Mesher(ICurve outer, IList<ICurve> inners, IList<ICurve> internals, double elementSize) : this(outer, inners, internals, elementSize, mesherSmoothingType.AreaCentroidWeighted, 1) { }

        /// <summary>
        /// Mesher constructor
        /// </summary>
        /// <param name="outer">Closed set of points describing the outer boundary</param>
        /// <param name="inners">Closed sets of points describing the internal holes</param>
        /// <param name="elementSize">target element size (approximate edge length)</param>
        /// <param name="smoothingMode">smoothing type to use</param>
        /// <param name="smoothingPasses">number of passes</param>
		public Mesher(ICurve outer, IList<ICurve> inners, double elementSize, mesherSmoothingType smoothingMode, int smoothingPasses) : this (outer, inners, null, elementSize, smoothingMode, smoothingPasses){ }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string smoothingText = "Smoothing mesh nodes...";

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        mesherSmoothingType smoothingMode = mesherSmoothingType.AreaCentroidWeighted;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int smoothingPasses = 1;

        /// <summary>
        /// Mesher constructor for a 2D region 
        /// </summary>
        /// <param name="region">2D region</param>
        /// <param name="elementSize">target element size (approximate edge length)</param>
        /// <param name="smoothingMode">smoothing type to use</param>
        /// <param name="smoothingPasses">number of passes</param>
        public Mesher(Region region, double elementSize, mesherSmoothingType smoothingMode, int smoothingPasses)
        { 
            // The first contour is the outer boundary and the rest are holes; an empty ContourList
            // throws here.
            ICurve outer = region.ContourList[0];
            int count = region.ContourList.Count;
            ICurve[] inners = new ICurve[count - 1];
            for (int i = 1; i < count; i++)
                inners[i - 1] = region.ContourList[i];

            Initialize(outer, inners, null, elementSize, smoothingMode, smoothingPasses);
        }

        /// <summary>
        /// Mesher constructor
        /// </summary>
        /// <param name="outer">Closed set of points describing the outer boundary</param>
        /// <param name="inners">Closed sets of points describing the internal holes</param>
        /// <param name="internals">Closed sets of points describing the internal constraints</param>
        /// <param name="elementSize">target element size (approximate edge length)</param>
        /// <param name="smoothingMode">smoothing type to use</param>
        /// <param name="smoothingPasses">number of passes</param>
        public Mesher(ICurve outer, IList<ICurve> inners, IList<ICurve> internals, double elementSize, mesherSmoothingType smoothingMode, int smoothingPasses)
        {
            Initialize(outer, inners, internals, elementSize, smoothingMode, smoothingPasses);
        }

        /// <summary>
        /// Initializes the mesher.
        /// </summary>
        /// <param name="outer">Closed set of points describing the outer boundary</param>
        /// <param name="inners">Closed sets of points describing the internal holes</param>
        /// <param name="internals">Closed sets of points describing the internal constraints</param>
        /// <param name="elementSize">target element size (approximate edge length)</param>
        /// <param name="smoothingMode">smoothing type to use</param>
        /// <param name="smoothingPasses">number of passes</param>
        void Initialize(ICurve outer, IList<ICurve> inners, IList<ICurve> internals, double elementSize, mesherSmoothingType smoothingMode, int smoothingPasses)
		{
            // Boundaries are sampled at elementSize spacing so the initial triangulation already
            // has edges near the target length along them.
            Point3D[] outerPts = outer.GetPointsByLengthPerSegment(elementSize);

            Point3D[][] innerPts = null;
            if (inners != null)
            {
                innerPts = new Point3D[inners.Count][];
                for (int i = 0; i < inners.Count; i++)
                    innerPts[i] = inners[i].GetPointsByLengthPerSegment(elementSize);
            }
			
            Point3D[][] internalPts = null;

            if (internals != null)
            {
                internalPts = new Point3D[internals.Count][];
                
                for (int i = 0; i < internals.Count; i++)
                {
                    internalPts[i] = internals[i].GetPointsByLengthPerSegment(elementSize);
                    
                    // Closed constraints repeat the first point at the end; dropping it avoids a
                    // duplicate vertex in the triangulation.
                    if (internals[i].IsClosed) 
                        // Remove last point if equal to first
                        Array.Resize(ref internalPts[i], internalPts[i].Length - 1);
                }             
            }

            ProcessContours(null, outerPts, innerPts, internalPts, true);

            // Smoothing settings
            this.elementSize = elementSize;
            this.smoothingMode = smoothingMode;
            this.smoothingPasses = smoothingPasses;

            TriangulatingText = "Computing initial triangulation...";
        }

        /// <summary>
        /// Text used when smoothing
        /// </summary>
        public string SmoothingText 
        { 
            get { return smoothingText; }
            set 
            { 
                smoothingText = value;
            } 
        }

        /// <summary>
        /// Indicates whether mesher should compute a mesh quality
        /// </summary>
        public bool ComputeMeshQuality 
        { 
            get { return computeMeshQuality; }
            set 
            { 
                computeMeshQuality = value;
            }
        }

        /// <summary>
        /// Computes the triangulation and returns it as an Eyeshot mesh.
        /// </summary>
        /// <param name="worker">BackgroundWorker</param>
        /// <param name="doWorkEventArgs">BackgroundEventArgs</param>
        /// <returns>The resulting Eyeshot mesh</returns>
        protected override Mesh Triangulate(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            if (TriangulateInternal(worker, doWorkEventArgs))
            {
                // An empty triangulation yields null instead of a mesh.
                if (triangles.First == null)
                    return null;

                if (!RefineTriangulation(worker, doWorkEventArgs))
                    return null;

                if (!Smooth(worker, doWorkEventArgs))
                    return null;

                return MakeMesh();
            }
            else
                return null;
        }

        /// <summary>
        /// Computes the triangulation
        /// </summary>
        /// <param name="ecVertices">Array of vertices</param>
        /// <param name="ecTriangles">Array of index triangles</param>
        public override void Triangulate(out Point3D[] ecVertices, out IndexTriangle[] ecTriangles)
        {

            base.Triangulate(out ecVertices, out ecTriangles);

            // Outputs are null whenever triangulation is empty or refinement or smoothing is
            // cancelled.
            if (triangles.First == null)
            {
                ecVertices = null;
                ecTriangles = null;
                return;
            }
            
            if (!RefineTriangulation(null, null))
            {
                ecVertices = null;
                ecTriangles = null;
                return;
            }

            if (!Smooth(null, null))
            {
                ecVertices = null;
                ecTriangles = null;
                return;
            }

            ecVertices = new Point3D[vertices.Count];
            for (int i = 0; i < vertices.Count; i++)
                ecVertices[i] = vertices[i].Position;

            ecTriangles = new IndexTriangle[triangles.Count];
            int j = 0;
            LinkedListNode<DelaunayTriangle> triNode = triangles.First;

            // The do loop assumes at least one triangle, guaranteed by the emptiness check above.
            do
            {
                DelaunayTriangle tri = triNode.Value;
                ecTriangles[j++] = new IndexTriangle(tri.V1, tri.V2, tri.V3);
                triNode = triNode.Next;
            }
            while (triNode != null);
        }

		#region Mesh smoothing methods

        /// <summary>
		/// Creates splits on edges that are longer than elementSize
		/// </summary>
		/// <param name="worker">BackgroundWorker</param>
		/// <param name="doWorkEventArgs">BackgroundEventArgs</param>
		/// <returns>false if background worker triggered cancel</returns>
		private bool RefineTriangulation(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            // The loop repeats split-then-retriangulate until a pass inserts no vertex; n counts
            // insertions across all edges of the pass.
            int n = 0; // number of splits this iteration
            int numberOfBatchesDone = 0;

            int numThisBatch = vertices.Count; //num processed
            // Vertices from here on are the inserted split points; only these are moved by
            // smoothing, so the boundary and constraint vertices keep their positions.
            originalVertexCount = vertices.Count;

            string worker_Text;

            do
            {
                n = 0;
                List<IndexLine> splitList = new List<IndexLine>();
                BuildSplitList(splitList);

                if (splitList.Count > 0)
                {
                    foreach (IndexLine split1 in splitList)
                        RunSplit(split1, ref n);
                }

                int thisBatchNum = numberOfBatchesDone + 1;
                worker_Text = TriangulatingText + thisBatchNum.ToString();
                // Only vertices added since the previous batch (from numThisBatch up to the
                // current count) are inserted into the triangulation; a false result means the
                // worker cancelled.
                bool done = ProcessTriangulation(numThisBatch, vertices.Count, worker_Text, false, worker, doWorkEventArgs);
                if (!done) return false;

                UpdateProgressTo100(worker_Text, worker);

                numberOfBatchesDone++;
                numThisBatch = vertices.Count;
            }
            while (n > 0); //we found and split at least one edge this iteration

            return true;
        }

        /// <summary>
        /// Returns the nodes of long edges.
        /// </summary>
        /// <param name="split">An edge represented as a couple of integers.</param>
        /// <returns>Array of new vertices to split the edge.</returns>
        TriangulationVertex[] getSlicesToSplit(IndexLine split) //vertex1 and vertex2 in split are integers
        {
            int i;

            Point3D vertex1 = vertices[split.V1].Position;
            Point3D vertex2 = vertices[split.V2].Position;

            double dist = Point2D.Distance(vertex1, vertex2);

            // Number of equal segments the edge is cut into; a remainder is rounded up only when
            // the segments would exceed 1.5 times elementSize. Example: dist 25, elementSize 10
            // gives 2 segments of 12.5, while dist 35 gives 3 then 11.67 stays at 3.
            int numSplits = (int)(dist / elementSize);
            if ((dist / numSplits) > elementSize * 1.5)
                numSplits++;

            // numSplits - 1 interior points divide the edge evenly, so an edge shorter than
            // elementSize (numSplits 0) or one segment long yields no points only when numSplits
            // is at least 1.
            TriangulationVertex[] splitPoints = new TriangulationVertex[numSplits - 1];
            for (i = 1; i < numSplits; i++)
            {
                TriangulationVertex splitPoint = new TriangulationVertex(new Point3D(vertex1.X + i * (vertex2.X - vertex1.X) / numSplits,
                                                                 vertex1.Y + i * (vertex2.Y - vertex1.Y) / numSplits), brMin, brRange, gridSize);
                splitPoints[i - 1] = splitPoint;
            }

            return splitPoints;
        }

        /// <summary>
        /// Build a list of all edges to split.
        /// </summary>
        /// <param name="splitList">List of long edges.</param>
        void BuildSplitList(List<IndexLine> splitList)
        {
            int i, j, indexV1, indexV2;

            //clear old marks
            foreach (DelaunayTriangle tri in triangles)
                tri.visited = true;

            int[,] triangleVertices = new int[triangles.Count, 3];
            LinkedListNode<DelaunayTriangle> currNode = triangles.First;

            j = 0;

            // build a direct access table of connected vertices ie. used edges
            do
            {
                DelaunayTriangle tri = currNode.Value;
                if (tri.visited)
                {
                    triangleVertices[j, 0] = ((IndexLine)tri).V1;
                    triangleVertices[j, 1] = ((IndexLine)tri).V2;
                    triangleVertices[j, 2] = tri.V3;
                    j++;
                }
                currNode = currNode.Next;
            }
            while (currNode != null);

            // clear marks.
            foreach (DelaunayTriangle t in triangles)
                t.visited = false;

            // get a list of edges without duplicates (ie a list of used edges)
            LinkedList<SharedEdge>[] sharedEdgesDummy;
            // Each edge shared by triangles appears once; column 3 is -1 when the edge has no
            // second entry, and only edges that are not -1 there are queued for splitting.
            int[,] edgeList = devDept.Geometry.Utility.GetEdgesWithoutDuplicates(triangleVertices, vertices.Count, out sharedEdgesDummy);
            int triRow = edgeList.GetLength(0);

            for (i = 0; i < triRow; i++)
            {
                // does the edge connect with something aka is it "valid"

                if (edgeList[i, 3] != -1)
                {
                    indexV1 = edgeList[i, 0];
                    indexV2 = edgeList[i, 1];
                    splitList.Add(new IndexLine(indexV1, indexV2));
                }
            }
        }

        /// <summary>
		/// Computes the split of the edge identified by the indexes of the given edge
		/// </summary>
		/// <param name="splitEdgeCouple">Edge to split</param>
		/// <param name="nrSplitsMade">Number of splits made</param>
		void RunSplit(IndexLine splitEdgeCouple, ref int nrSplitsMade)
        {
            TriangulationVertex[] newSplitPoints = getSlicesToSplit(splitEdgeCouple);
            List<Point3D> newSplitPointsList = new List<Point3D>();

            foreach (TriangulationVertex p in newSplitPoints)
            {
                double nearestDistance = double.MaxValue;

                LinkedList<Point3D> lp0 = vertices[splitEdgeCouple.V1].PointChain;
                LinkedList<Point3D> lp1 = vertices[splitEdgeCouple.V2].PointChain;

                // we iterate both list of split points because the split is visible from both sides 

                if (lp0 != null)
                {
                    foreach (Point3D pb in lp0)
                        CompareDistance(pb, p.Position, ref nearestDistance);
                }

                if (lp1 != null)
                {
                    foreach (Point3D pb in lp1)
                        CompareDistance(pb, p.Position, ref nearestDistance);
                }

                // nearestDistance holds a squared distance, so the root is compared with
                // elementSize; a candidate closer than elementSize to a point already inserted on
                // either endpoint's chain is dropped, which stops the same edge being split again
                // on later passes.
                if (Math.Sqrt(nearestDistance) > elementSize)
                {
                    vertices.Add(p);
                    adjacency.Add(new LinkedList<LinkedListNode<DelaunayTriangle>>());

                    newSplitPointsList.Add(p.Position);
                    nrSplitsMade++;
                }
            }

            // Accepted points are recorded on both endpoints' chains after the loop, so candidates
            // of this edge are only tested against points from earlier splits, not against each
            // other.
            foreach (Point3D p in newSplitPointsList)
            {
                if (vertices[splitEdgeCouple.V1].PointChain == null)
                    vertices[splitEdgeCouple.V1].PointChain = new LinkedList<Point3D>();
                vertices[splitEdgeCouple.V1].PointChain.AddLast(p);

                if (vertices[splitEdgeCouple.V2].PointChain == null)
                    vertices[splitEdgeCouple.V2].PointChain = new LinkedList<Point3D>();
                vertices[splitEdgeCouple.V2].PointChain.AddLast(p);
            }
        }

        /// <summary>
        /// Computes distance between 2 points and stores it if less than current minimum value.
        /// </summary>
        /// <param name="a">Point A</param>
        /// <param name="b">Point B</param>
        /// <param name="nearestDistance">Current minimum distance value.</param>
        void CompareDistance(Point3D a, Point3D b, ref double nearestDistance)
        {
            // we are only interested in 2D distance for the purpose of determining
            // if we are to small to split node properly

            double xdif = a.X - b.X;
            double ydif = a.Y - b.Y;

            double distsqr = xdif * xdif + ydif * ydif;
            if (distsqr < nearestDistance)
                nearestDistance = distsqr;
        }

        /// <summary>
        /// Smooths the computed triangulation
        /// </summary>
        /// <param name="worker">BackgroundWorker</param>
        /// <param name="doWorkEventArgs">Background event args.</param>
        /// <returns>false if background worker triggered cancel</returns>
        private bool Smooth(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            if (smoothingPasses > 0)
            {
                //List of triangles
                LinkedList<DelaunayTriangle>[] triangleList = new LinkedList<DelaunayTriangle>[vertices.Count];

                for (int i = 0; i < triangleList.Length; i++)
                    triangleList[i] = new LinkedList<DelaunayTriangle>();

                // build triangle list
                foreach (DelaunayTriangle tri in triangles)
                {
                    triangleList[tri.V1].AddLast(tri);
                    triangleList[tri.V2].AddLast(tri);
                    triangleList[tri.V3].AddLast(tri);
                }
                {
                    int i, j;
                    double newX, newY, sumOfAreas;
                    Point2D centerOfTriangle;
                    TriangulationVertex datVertex1, datVertex2, datVertex3;

                    int oldProgress = 0;
                    int smoothingVertex1 = originalVertexCount;

                    centerOfTriangle = new Point2D();

                    for (i = 0; i < smoothingPasses; i++)
                    {
                        for (j = smoothingVertex1; j < vertices.Count; j++)
                        {
                            newX = newY = sumOfAreas = 0.0;
                            foreach (DelaunayTriangle tri in triangleList[j])
                            {
                                // Laplacian averages the neighbour positions; AreaCentroidWeighted
                                // averages triangle centroids weighted by area. Each triangle adds
                                // its contribution twice, once per vertex other than j, which
                                // cancels in the division.
                                switch (smoothingMode)
                                {
                                    case mesherSmoothingType.Laplacian:
                                        if (tri.V1 != j)
                                        {
                                            newX += vertices[tri.V1].Position.X;
                                            newY += vertices[tri.V1].Position.Y;
                                            sumOfAreas++;
                                        }

                                        if (tri.V2 != j)
                                        {
                                            newX += vertices[tri.V2].Position.X;
                                            newY += vertices[tri.V2].Position.Y;
                                            sumOfAreas++;
                                        }

                                        if (tri.V3 != j)
                                        {
                                            newX += vertices[tri.V3].Position.X;
                                            newY += vertices[tri.V3].Position.Y;
                                            sumOfAreas++;
                                        }

                                        break;

                                    case mesherSmoothingType.AreaCentroidWeighted:
                                        datVertex1 = vertices[tri.V1];
                                        datVertex2 = vertices[tri.V2];
                                        datVertex3 = vertices[tri.V3];

                                        centerOfTriangle.X = (datVertex1.Position.X + datVertex2.Position.X + datVertex3.Position.X) / 3.0;
                                        centerOfTriangle.Y = (datVertex1.Position.Y + datVertex2.Position.Y + datVertex3.Position.Y) / 3.0;

                                        double area = Entities.Triangle.Area2D(datVertex1.Position.X, datVertex1.Position.Y, datVertex2.Position.X, datVertex2.Position.Y, datVertex3.Position.X, datVertex3.Position.Y);

                                        if (tri.V1 != j)
                                        {
                                            newX += area * centerOfTriangle.X;
                                            newY += area * centerOfTriangle.Y;
                                            sumOfAreas += area;
                                        }

                                        if (tri.V2 != j)
                                        {
                                            newX += area * centerOfTriangle.X;
                                            newY += area * centerOfTriangle.Y;
                                            sumOfAreas += area;
                                        }

                                        if (tri.V3 != j)
                                        {
                                            newX += area * centerOfTriangle.X;
                                            newY += area * centerOfTriangle.Y;
                                            sumOfAreas += area;
                                        }

                                        break;
                                }
                            }
                            // A vertex with no triangles leaves sumOfAreas at zero and the
                            // division gives NaN.
                            vertices[j].Position.X = newX / sumOfAreas;
                            vertices[j].Position.Y = newY / sumOfAreas;                            

                            int vj = vertices.Count - smoothingVertex1;
                            // Progress is the share of movable vertices handled in the current
                            // pass, so it restarts at zero each pass and only rises reports within
                            // a pass.
                            int progress = (int)(100.0f * (j - smoothingVertex1) / vj);

                            if (worker != null && progress > oldProgress)
                            {
                                oldProgress = progress;
                                worker.ReportProgress(progress, smoothingText);
                            }

                            if (worker != null && worker.CancellationPending)
                            {
                                doWorkEventArgs.Cancel = true;
                                return false;
                            }
                        }
                    }
                    UpdateProgressTo100(smoothingText, worker);
                }
            }
            return true;
        }

		#endregion
	}
}
