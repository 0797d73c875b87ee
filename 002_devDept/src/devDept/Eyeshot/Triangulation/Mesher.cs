/*
 * Builds a planar triangle mesh from boundary curves, holes and optional internal curves. The
 * constructors store the element size and smoothing settings, then DoTriangulate splits each curve
 * into points about elementSize apart and passes them to the base ProcessContours. Either
 * Triangulate override then runs the shared pipeline: refinement passes that insert points along
 * boundary edges until a pass adds none, followed by smoothing of the vertices added during
 * refinement. boundaryVertexCount, set when refinement starts, splits the fixed original vertices
 * from the movable added ones. A failed step or a cancelled worker yields null output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Eyeshot.Meshing;

namespace devDept.Eyeshot.Triangulation
{
    [Obsolete("Mesher class is deprecated, please use UtilityEx.Triangulate() method instead.")]
    public class Mesher : Delaunay
    {
        /// <summary>
        /// Target spacing, used to split the input curves, to choose how many points go on an edge,
        /// and as the minimum distance a new point must keep from points already placed near that
        /// edge.
        /// </summary>
        protected double elementSize;

        /// <summary>
        /// Vertex count when ProcessTriangulation starts, so every index below it is an original
        /// contour point; DoSmoothing only moves vertices at or above this index.
        /// </summary>
        protected int boundaryVertexCount;

        #region Constructors

        /// <summary>
        /// Triangulates the outer and inner regions defined by the input parameters.
        /// Note that the outer and inner contours are meshed in a first stage without adding any inner or boundary point. This is needed to avoid adding points if outer vs inner intersection range converges to zero.
        /// </summary>
        public Mesher(ICurve outer, IList<ICurve> inners, double elementSize) : 
            this ( outer, inners, elementSize, mesherSmoothingType.AreaCentroidWeighted, 1 ) 
        {
        }

        /// <summary>
        /// Uses area-centroid weighted smoothing with one pass.
        /// </summary>
        public Mesher(Region region, double elementSize) : 
            this ( region, elementSize, mesherSmoothingType.AreaCentroidWeighted, 1 )
        {
        }

        public Mesher(ICurve outer, IList<ICurve> inners, IList<ICurve> internals, double elementSize) : 
            this ( outer, inners, internals, elementSize, mesherSmoothingType.AreaCentroidWeighted, 1 ) 
        {
        }

        /// <summary>
        /// Triangulates the outer and inner regions defined by the input parameters.
        /// Note that the outer and inner contours are meshed in a first stage without adding any inner or boundary point. This is needed to avoid adding points if outer vs inner intersection range converges to zero.
        /// </summary>
        /// <param name="outer">Boundary</param>
        /// <param name="inners">Holes in the boundary</param>
        /// <param name="elementSize">Mesh density</param>
        /// <param name="smoothingMode">Smoothing method.</param>
        /// <param name="smoothingPasses">Number of smoothing passes.</param>
        public Mesher(ICurve outer, IList<ICurve> inners, double elementSize, mesherSmoothingType smoothingMode, int smoothingPasses) : 
            this(outer, inners, null, elementSize, smoothingMode, smoothingPasses)
        { 
        }

        /// <summary>
        /// The first contour of the region is the outer boundary and every later contour is treated
        /// as a hole.
        /// </summary>
        public Mesher(Region region, double elementSize, mesherSmoothingType smoothingMode, int smoothingPasses) : 
            this ( elementSize, smoothingMode, smoothingPasses )
        {
            ICurve outer = region.ContourList[0];
            int contourCount = region.ContourList.Count;
            // For example, three contours give an inners array of length two holding contours 1
            // and 2; a single contour gives an empty array.
            ICurve[] inners = new ICurve[contourCount-1];
            for ( int i = 1; i < contourCount; i++ )
            {
                inners [i - 1] = region.ContourList [i];
            }

            DoTriangulate( outer, inners, null );
        }

        /// <summary>
        /// Every public constructor ends up here or in the region constructor, so the settings are
        /// stored by the internal constructor before DoTriangulate reads elementSize.
        /// </summary>
        public Mesher(ICurve outer, IList<ICurve> inners, IList<ICurve> internals, double elementSize, mesherSmoothingType smoothingMode, int smoothingPasses) : 
            this ( elementSize, smoothingMode, smoothingPasses )
        {
            DoTriangulate( outer, inners, internals );
        }

        /// <summary>
        /// Message passed with each progress report during smoothing; it can be replaced through
        /// SmoothingText.
        /// </summary>
        protected string smoothing = StringTable.plg( -908601768 );

        protected mesherSmoothingType smoothingMode = mesherSmoothingType.AreaCentroidWeighted;

        protected int smoothingPasses = 1;

        internal Mesher( double elementSize, mesherSmoothingType smoothingMode, int smoothingPasses )
        {
            this.elementSize = elementSize;
            this.smoothingMode = smoothingMode;
            this.smoothingPasses = smoothingPasses;
            // TriangulatingText is later used as the prefix of each refinement pass message,
            // followed by the one-based pass number.
            TriangulatingText = StringTable.plg( -908601667 );
        }

        #endregion

        /// <summary>
        /// Text to display while smoothing. Localizable.
        /// </summary>
        public string SmoothingText
        {
            get
            {
                return smoothing;
            }

            set
            {
                smoothing = value;
            }
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private bool computeMeshQuality = false;

        public bool ComputeMeshQuality
        {
            get
            {
                return computeMeshQuality;
            }

            set
            {
                computeMeshQuality = value;
            }
        }

        #region Methods

        /// <summary>
        /// Triangulates the outer and inner regions defined by the input parameters.
        /// Note that the outer and inner contours are meshed in a first stage without adding any inner or boundary point. This is needed to avoid adding points if outer vs inner intersection range converges to zero.
        /// </summary>
        /// <param name="outer">Boundary. Note: must have CCW orientation.</param>
        /// <param name="inners">Holes in the boundary. Note: must have CCW orientation.</param>
        private void DoTriangulate(ICurve outer, IList<ICurve> inners, IList<ICurve> internals)
        {
            // Holes and internal curves below use the same spacing, so all contour points start
            // roughly elementSize apart.
            Point3D[] outer2d = outer.GetPointsByLengthPerSegment(elementSize);     // Breaks outer curve by length keeping target segment length
            Point3D[][] inners2d = null;
            if (inners != null)
            {
                inners2d = new Point3D[inners.Count][];
                for (int i = 0; i < inners.Count; i++)
                {
                    inners2d[i] = inners[i].GetPointsByLengthPerSegment(elementSize);
                }
            }

            Point3D[][] internals2d = null;
            if (internals != null)
            {
                internals2d = new Point3D[internals.Count][];
                for (int i = 0; i < internals.Count; i++)
                {
                    internals2d[i] = internals[i].GetPointsByLengthPerSegment(elementSize);
                    // A closed internal curve loses its final point before it is passed on; open
                    // internal curves keep all their points.
                    if (internals[i].IsClosed)
                        Array.Resize(ref internals2d[i],internals2d[i].Length-1);
                }
            }

            ProcessContours(null, outer2d, inners2d, internals2d, true);
        }

        /// <summary>
        /// Background-worker path: base triangulation first, then refinement, smoothing and
        /// MakeMesh; an empty triangle list, a failed refinement or a cancelled smoothing all
        /// return null.
        /// </summary>
        protected override Mesh Triangulate(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            if (TriangulateInternal(worker, doWorkEventArgs))
            {
                if (triangles.First == null)
                    return null;

                if (!ProcessTriangulation(worker, doWorkEventArgs))
                    return null;

                if (!DoSmoothing(worker, doWorkEventArgs))
                    return null;

                return MakeMesh();
            }
            else
                return null;
        }

        /// <summary>
        /// The base call builds the initial triangulation in the shared vertices and triangles
        /// lists; its own output arrays are ignored because the results are read back after
        /// refinement and smoothing.
        /// </summary>
        public override void Triangulate(out Point3D[] ecVertices, out IndexTriangle[] ecTriangles)
        {
            base.Triangulate(out Point3D[] initialVertices, out IndexTriangle[] initialTriangles);

            // if no triangles...
            if (triangles.First == null)
            {
                ecVertices = null;
                ecTriangles = null;
                return;
            }

            // process triangulation
            if (!ProcessTriangulation(null, null))
            {
                ecVertices = null;
                ecTriangles = null;
                return;
            }

            // smoothing
            if (!DoSmoothing(null, null))
            {
                ecVertices = null;
                ecTriangles = null;
                return;
            }

            // make inputs to be returned
            ecVertices = new Point3D[vertices.Count];
            for (int i = 0; i < vertices.Count; i++)
                ecVertices[i] = vertices[i].Position;
            ecTriangles = new IndexTriangle[triangles.Count];
            int counter = 0;
            LinkedListNode<DelaunayTriangle> node = triangles.First;
            // The do-while can read node.Value at once because an empty triangle list already
            // returned above.
            do
            {
                DelaunayTriangle triangle = node.Value;
                ecTriangles[counter++] = new IndexTriangle(triangle.V1, triangle.V2, triangle.V3);
                node = node.Next;
            } while (node != null);
        }

        /// <summary>
        /// Each pass moves every vertex from boundaryVertexCount upward to a weighted average over
        /// its incident triangles and writes it in place, so later vertices in the same pass see
        /// positions already moved. Returns false only when the worker asks to cancel; with zero or
        /// fewer passes nothing moves and it returns true.
        /// </summary>
        protected virtual bool DoSmoothing(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            if (smoothingPasses > 0)
            {
                // build a list of connected triangles for each vertex
                // For triangles[] create a vertex-base adjacency list
                LinkedList<DelaunayTriangle>[] pList = new LinkedList<DelaunayTriangle>[vertices.Count];
                for (int i = 0; i < pList.Length; i++)
                    pList[i] = new LinkedList<DelaunayTriangle>();

                foreach (DelaunayTriangle triangle in triangles)
                {
                    pList[triangle.V1].AddLast(triangle);
                    pList[triangle.V2].AddLast(triangle);
                    pList[triangle.V3].AddLast(triangle);
                }

                double area, totX, totY, sumOfWeights;
                int vertexCount;
                double progress;
                TriangulationVertex vertex;
                TriangulationVertex p1, p2;
                Point2D localCentroid = new Point2D();

                // smooth inner points using Laplacian or area centroid weighted method
                int oldPercentage = 0;
                for (int k = 0; k < smoothingPasses; k++)
                {
                    for (vertexCount = boundaryVertexCount; vertexCount < vertices.Count; vertexCount++)
                    {
                        totX = 0;
                        totY = 0;
                        sumOfWeights = 0;

                        foreach (DelaunayTriangle triangle in pList[vertexCount])
                        {
                            int v1 = triangle.V1;
                            int v2 = triangle.V2;
                            int v3 = triangle.V3;
                            // vertex, p1 and p2 are just the three corners in stored order; the
                            // vertex being smoothed may be any of them and is picked out by
                            // comparing indices with vertexCount.
                            vertex = vertices[v1];
                            p1 = vertices[v2];
                            p2 = vertices[v3];
                            switch (smoothingMode)
                            {
                                // Each incident triangle adds its two other corners, so a
                                // neighbour shared by two incident triangles counts twice in the
                                // average.
                                case mesherSmoothingType.Laplacian:
                                    if (v1 != vertexCount)
                                    {
                                        totX += vertex.Position.X;
                                        totY += vertex.Position.Y;
                                        sumOfWeights += 1;
                                    }
                                    if (v2 != vertexCount)
                                    {
                                        totX += p1.Position.X;
                                        totY += p1.Position.Y;
                                        sumOfWeights += 1;
                                    }
                                    if (v3 != vertexCount)
                                    {
                                        totX += p2.Position.X;
                                        totY += p2.Position.Y;
                                        sumOfWeights += 1;
                                    }

                                    break;

                                // Each triangle's centroid is weighted by its area; it is added
                                // once per corner other than the smoothed vertex, so twice per
                                // triangle, and that factor cancels in the division. Example:
                                // areas 1 and 3 with centroid x of 0 and 4 give x = (2*0 + 2*12) /
                                // (2 + 6) = 3.
                                case mesherSmoothingType.AreaCentroidWeighted:

                                    localCentroid.X = (vertex.Position.X + p1.Position.X + p2.Position.X) / 3;
                                    localCentroid.Y = (vertex.Position.Y + p1.Position.Y + p2.Position.Y) / 3;
                                    area = Triangle.Area2D(vertex.Position.X, vertex.Position.Y, p1.Position.X, p1.Position.Y, p2.Position.X, p2.Position.Y);

                                    if (v1 != vertexCount)
                                    {
                                        totX += area * localCentroid.X;
                                        totY += area * localCentroid.Y;
                                        sumOfWeights += area;
                                    }
                                    if (v2 != vertexCount)
                                    {
                                        totX += area * localCentroid.X;
                                        totY += area * localCentroid.Y;
                                        sumOfWeights += area;
                                    }
                                    if (v3 != vertexCount)
                                    {
                                        totX += area * localCentroid.X;
                                        totY += area * localCentroid.Y;
                                        sumOfWeights += area;
                                    }

                                    break;
                            }
                        }

                        vertices[vertexCount].Position.X = totX / sumOfWeights;
                        vertices[vertexCount].Position.Y = totY / sumOfWeights;
                    
                        // Progress within a pass, for example 200 added vertices and index
                        // boundaryVertexCount + 50 give 25; oldPercentage is not reset between
                        // passes, so a later pass reports only once it passes the highest value
                        // already sent.
                        progress = 100f * (vertexCount - boundaryVertexCount) / (vertices.Count - boundaryVertexCount);
                        int newPercentage = (int)progress;
                        if (worker != null && newPercentage > oldPercentage)
                        {
                            oldPercentage = newPercentage;
                            worker.ReportProgress(newPercentage, smoothing);
                        }

                        if (worker != null && worker.CancellationPending)
                        {
                            doWorkEventArgs.Cancel = true;
                            return false;
                        }
                    }
                }
                // Sends a final 100 percent report once all passes are done.
                UpdateProgressTo100(smoothing, worker);
            }
            return true;
        }

        /// <summary>
        /// Repeats refinement passes: collect boundary edges, add points along them, then let the
        /// base class insert the new vertices. Stops when a pass adds no vertex, or returns false
        /// when the base processing does.
        /// </summary>
        private bool ProcessTriangulation(BackgroundWorker worker, DoWorkEventArgs e)
        {
            int numRefinements = 0;
            List<IndexLine> currentBoundaryEdges;

            int oldVertexCounter = vertices.Count;
            // Everything present now is contour input, so this count marks the vertices that
            // smoothing must leave in place.
            boundaryVertexCount = vertices.Count;

            string message;

            int addedCount;

            do
            {
                addedCount = 0;

                currentBoundaryEdges = new List<IndexLine>();
                // Edges are collected again every pass because the previous pass changed the
                // triangulation.
                GetBoundaryEdges(currentBoundaryEdges);
                if (currentBoundaryEdges.Count > 0)
                    foreach (IndexLine current in currentBoundaryEdges)
                    {
                        AddPointsAlongEdge(current, ref addedCount);
                    }

                message = TriangulatingText + (numRefinements + 1).ToString();
                // Given the vertex count before and after this pass, so the base processing deals
                // with the vertices just added.
                if (!ProcessTriangulation(oldVertexCounter, vertices.Count, message, false, worker, e))
                    return false;

                UpdateProgressTo100(message, worker);
                ++numRefinements;
                oldVertexCounter = vertices.Count;
            } while (addedCount > 0);

            return true;
        }

        /// <summary>
        /// Splits an edge into np equal parts, np being the length divided by elementSize rounded
        /// down, raised by one when the resulting spacing exceeds 1.5 times elementSize, and
        /// returns the np - 1 inner points. Example: length 10 and size 4 give np 2, spacing 5 is
        /// not above 6, so one midpoint. Length 5 and size 6 give np 0, 5 / 0 is infinity, so np
        /// becomes 1 and no point is returned.
        /// </summary>
        private TriangulationVertex[] GetPointsInsideEdge(IndexLine current)
        {
            Point3D p1 = vertices[current.V1].Position;
            Point3D p2 = vertices[current.V2].Position;
            double a = Point2D.Distance(p1, p2);
            int np = (int)(a / elementSize);
            if (a / np > elementSize * 1.5)
                ++np;

            TriangulationVertex[] newVertices = new TriangulationVertex[np - 1];
            for (int k = 1; k < np; k++)
                newVertices[k - 1] = new TriangulationVertex(new Point3D(p1.X + (k * (p2.X - p1.X)) / np, p1.Y + (k * (p2.Y - p1.Y)) / np), brMin, brRange, gridSize);
            return newVertices;
        }

        /// <summary>
        /// Flags every triangle, copies the corners of each flagged one into an array, clears the
        /// flags again and hands the array to Utility.GetEdgesWithoutDuplicates, keeping the edges
        /// whose fourth column is not -1.
        /// </summary>
        private void GetBoundaryEdges(List<IndexLine> boundaryEdges)
        {
            foreach (DelaunayTriangle triangle in triangles)
            {
                 triangle.visited = true;
            }

            // All triangles were flagged just above, so every row is filled and count ends equal
            // to triangles.Count.
            int[,] triangleList = new int[triangles.Count, 3];
            LinkedListNode<DelaunayTriangle> node = triangles.First;
            int count = 0;
            do
            {
                DelaunayTriangle triangle = node.Value;
                if (triangle.visited)
                {
                    triangleList[count, 0] = triangle.V1;
                    triangleList[count, 1] = triangle.V2;
                    triangleList[count, 2] = triangle.V3;
                    ++count;
                }
                node = node.Next;
            } while (node != null);

            // The visited flags are left false for any later code that reads them.
            foreach (DelaunayTriangle node2 in triangles)
            {
                node2.visited = false;
            }

            LinkedList<SharedEdge>[] edgeList;
            int[,] data = Utility.GetEdgesWithoutDuplicates(triangleList, vertices.Count, out edgeList);

            int numEdges = data.GetLength(0);
            for (int i = 0; i < numEdges; i++)
            {
                if (data[i, 3] != -1)
                {
                    int v1 = data[i, 0];
                    int v2 = data[i, 1];
                    boundaryEdges.Add(new IndexLine(v1, v2));
                }
            }
        }

        /// <summary>
        /// A candidate point is kept only if it lies more than elementSize from every point already
        /// recorded in the PointChain of either edge endpoint; with no chains yet, dMin stays at
        /// double.MaxValue and every candidate is kept. Kept points are recorded in both chains
        /// only after the loop, so points of the same edge are never tested against each other, but
        /// later edges sharing an endpoint see them.
        /// </summary>
        protected virtual void AddPointsAlongEdge(IndexLine current, ref int addedCount)
        {
            TriangulationVertex[] vpis = GetPointsInsideEdge(current);
            List<Point3D> newVertices = new List<Point3D>();

            foreach (TriangulationVertex verti in vpis)
            {
                double dMin = double.MaxValue;
                LinkedList<Point3D> temporaryList1 = vertices[current.V1].PointChain;
                LinkedList<Point3D> temporaryList2 = vertices[current.V2].PointChain;

                if (temporaryList1 != null)
                {
                    foreach (Point3D pointi in temporaryList1)
                    {
                        FindMin(pointi, verti.Position, ref dMin);
                    }
                }

                if (temporaryList2 != null)
                {
                    foreach (Point3D pointi in temporaryList2)
                    {
                        FindMin(pointi, verti.Position, ref dMin);
                    }
                }
                
                // dMin holds a squared distance, so its root is compared with elementSize.
                if (Math.Sqrt(dMin) > elementSize)
                {
                    vertices.Add(verti);
                    // adjacency gets one entry per vertex, so it must grow together with vertices.
                    adjacency.Add(new LinkedList<LinkedListNode<DelaunayTriangle>>());
                    newVertices.Add(verti.Position);
                    ++addedCount;
                }
            }

            foreach (Point3D point in newVertices)
            {
                if (vertices[current.V1].PointChain == null)
                    vertices[current.V1].PointChain = new LinkedList<Point3D>();
                vertices[current.V1].PointChain.AddLast(point);

                if (vertices[current.V2].PointChain == null)
                    vertices[current.V2].PointChain = new LinkedList<Point3D>();
                vertices[current.V2].PointChain.AddLast(point);
            }
        }

        /// <summary>
        /// Squared distance in the XY plane, Z ignored; it replaces dMin only when smaller.
        /// </summary>
        private void FindMin(Point3D p1, Point3D p2, ref double dMin)
        {
            double dX = p1.X - p2.X;
            double dY = p1.Y - p2.Y;
            double dXY = dX * dX + dY * dY;
            if (dXY < dMin)
                dMin = dXY;
        }
        
        #endregion
    }
}
