using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Linq;
using System.Xml.Serialization;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
	///<summary>
	/// Boundary Representation. Solid representation defined by an outer shell and optional inners. Shells are composed of an array of faces.
	/// Faces are made up from a list of loops (at least one is required). Loops define edges, and they are categorized as: outer, inner, vertex and wire.
	/// </summary>
	public partial class Brep : Entity, IFace, IBrepShell, IFaceSelectable
	{
	    /// <summary>
	    /// Clears edge links on every trim curve so that getBreps can tell unassigned curves (-1)
	    /// from ones already mapped to an edge.
	    /// </summary>
	    void setEdgeIndex(Surface surface)
	    {
	        // Preccessing
	        for (var ccIndex = 0; ccIndex < surface.Trimming.ContourList.Count; ccIndex++)
	        {
	            var curves = surface.Trimming.ContourList[ccIndex].GetIndividualCurves();
	            for (var i = 0; i < curves.Length; i++)
	            {
	                // For trimmed ruled surfaces curves[i] is a Polyline.
	                curves[i].EdgeIndex = -1;
	                curves[i].FromBooleanIntersection = false;
	            }
	        }
	    }

        private static bool getBreps(Surface untrimmedSurface, ICurve[] bbsEdges, double tol, List<Point3D> bbsVertices, List<Edge> bbsEdgesList, List<Face> faces)
        {
            var untrimmedSurfaces = new List<Surface>();
            // Adding new trim curves based on intersection, by splitting untrimmedSurface further
            var trimSurface = (Surface)untrimmedSurface.Clone();

            // Fails only when the split neither succeeds nor yields any pieces; a failed split
            // that still produced pieces continues.
            if (!trimSurface.Split(bbsEdges, true, untrimmedSurfaces) && untrimmedSurfaces.Count == 0)
                return false;

            // The remaining clone is also a face, so it goes after the split-off pieces and every
            // piece gets its own face.
            untrimmedSurfaces.Add(trimSurface);

            for (var sIndex = 0; sIndex < untrimmedSurfaces.Count; sIndex++)
            {
                var region = untrimmedSurfaces[sIndex].Trimming;

                Loop[] bbsLoops = new Loop[region.ContourList.Count];

                // For each edge in the region, assign an edge index to the respective bbsEdge
                for (var ccIndex = 0; ccIndex < region.ContourList.Count; ccIndex++)
                {
                    OrientedEdge[] currOrientedEdges;

                    if (region.ContourList[ccIndex] is CompositeCurve)
                    {
                        var currCC = (CompositeCurve)region.ContourList[ccIndex];

                        currOrientedEdges = new OrientedEdge[currCC.CurveList.Count];

                        for (var cIndex = 0; cIndex < currCC.CurveList.Count; cIndex++)
                        {
                            var curr = (TrimCurve)currCC.CurveList[cIndex];

                            var edgeIndex = curr.EdgeIndex;

                            // For trimmed ruled surfaces curve[i] is a Polyline.
                            var iprev = (cIndex + currCC.CurveList.Count - 1) % currCC.CurveList.Count;
                            // Indices wrap around, so the first curve's previous is the last curve
                            // and the last curve's next is the first, because contours are closed.
                            var inext = (cIndex + 1) % currCC.CurveList.Count;

                            var prevEdgeIndex = currCC.CurveList[iprev].EdgeIndex;
                            var nextEdgeIndex = currCC.CurveList[inext].EdgeIndex;

                            // An unassigned curve between two assigned neighbours is a piece of an
                            // existing edge split by an intersection point, so a new edge joining
                            // the neighbours' shared vertices is built or looked up.
                            if (edgeIndex == -1 && prevEdgeIndex != -1 && nextEdgeIndex != -1)
                            {
                                // in this case the curr curve is already part of trimData
                                // and the point is intersected by other curves.
                                // The solution is to split the bbsEdge in 2 parts.

                                var ii = new SplitLineAtPointData();

                                var prevEdge = bbsEdgesList[prevEdgeIndex];
                                var nextEdge = bbsEdgesList[nextEdgeIndex];

                                var reverseL = Point3D.Distance(bbsVertices[prevEdge.StartPointIndex], ((TrimCurve)currCC.CurveList[iprev]).Edge.StartPoint) < tol
                                               && Vector3D.AreCoincident(((TrimCurve)currCC.CurveList[iprev]).Edge.StartTangent, prevEdge.Curve.StartTangent);

                                var reverseN = Point3D.Distance(bbsVertices[nextEdge.StartPointIndex], ((TrimCurve)currCC.CurveList[inext]).Edge.StartPoint) < tol
                                               && Vector3D.AreCoincident(((TrimCurve)currCC.CurveList[inext]).Edge.StartTangent, nextEdge.Curve.StartTangent);

                                // The new edge reuses vertices of its neighbours: the end of the
                                // previous edge that touches this curve and the start of the next
                                // one, chosen by whether each neighbour runs opposite to its
                                // stored edge.
                                ii.NewEdge = new Edge(curr.Edge, reverseL ? prevEdge.EndPointIndex : prevEdge.StartPointIndex, reverseN ? nextEdge.StartPointIndex : nextEdge.EndPointIndex);

                                // Searching starts at the last original bbsEdges slot, so only the
                                // final original edge and the split edges appended after it are
                                // compared; a matching edge is reused rather than added twice.
                                if ((edgeIndex = bbsEdgesList.FindIndex(bbsEdges.Length - 1, ii.EqualsEdge)) < 0)
                                {
                                    edgeIndex = bbsEdgesList.Count;
                                    bbsEdgesList.Add(ii.NewEdge);
                                }

                            }
                            else if (curr.EdgeIndex == -1) // Only in this case edgeIndex == -1 is an error!
                            {
                                return false;
                            }

                            // assign new edge index
                            curr.EdgeIndex = edgeIndex;

                            // The oriented edge is reversed only when the trim curve starts at the
                            // edge's start vertex and leaves with the same tangent; both checks
                            // are needed because a closed edge starts and ends at one point.
                            var reverse = Point3D.Distance(curr.Edge.StartPoint, bbsVertices[bbsEdgesList[edgeIndex].StartPointIndex]) < tol
                                          && Vector3D.AreCoincident(curr.Edge.StartTangent, bbsEdgesList[edgeIndex].Curve.StartTangent);

                            currOrientedEdges[cIndex] = new OrientedEdge(edgeIndex, reverse);
                        }

                    }
                    else // LinearPath (just one curve because I always put linear and nonlinear contours as different CompositeCurves)
                    {
                        var curr = (TrimCurve)region.ContourList[ccIndex];

                        var edgeIndex = curr.EdgeIndex;

                        var reverse = Point3D.Distance(curr.Edge.StartPoint, bbsVertices[bbsEdgesList[edgeIndex].StartPointIndex]) < tol
                                      && Vector3D.AreCoincident(curr.Edge.StartTangent, bbsEdgesList[edgeIndex].Curve.StartTangent);

                        currOrientedEdges = new OrientedEdge[1];
                        currOrientedEdges[0] = new OrientedEdge(edgeIndex, reverse);
                    }
                    
                    bbsLoops[ccIndex] = new Loop(currOrientedEdges, true);
                }

                // Every face takes the analytic surface of the clone, while the matching split
                // piece becomes its parametric surface.
                AnalyticSurf cs = trimSurface.GetAnalyticSurf();
                // The face index equals the position the face will take in the faces list, so it
                // must be set before the Add below.
                cs.Index = faces.Count;
                var bbsFace = new Face(cs, bbsLoops, true, null);

                // Adding parametric surface
                bbsFace.Parametric = new[] { untrimmedSurfaces[sIndex] };

                faces.Add(bbsFace);
            }

            return true;
        }

        ///<summary>
        /// Determines whether a point is inside the shell.
        /// </summary>
        /// <param name="point">The point to test.</param>
        /// <returns>True if point is inside the shell.</returns>
		public bool IsPointInside(Point3D point)
		{
			// The shell must be rebuilt and its bounding box known before casting rays, because
			// checkHit clips every ray to that box.
			Rebuild(0, true);

			if (boxMin == null || boxMax == null)
				FindBB(out boxMin, out boxMax);

			// checkHit returns -1 when no ray gives a clear answer, so the point is tested again
			// along Z and then Y; only the last result is taken as it comes.
			int ret = checkHit(point, UtilityEx.RayDirection.X);
			if (ret != -1) return ret == 1;

			ret = checkHit(point, UtilityEx.RayDirection.Z);
			if (ret != -1) return ret == 1;

			return checkHit(point, UtilityEx.RayDirection.Y) == 1;
		}

		/// <summary>
		/// Returns 1 inside, 0 outside, -1 if every test ray grazed a surface or hit a trim
		/// contour.
		/// </summary>
		private int checkHit(Point3D point, UtilityEx.RayDirection rayDirection)
		{
			int ret = 0;

			// Checking if internal point is inside the bounding box.
			if (!point.IsInside(BoxMin, BoxMax)) return 0;

			// faces could be circular without parametric surface.
			if (Faces.Length == 1 && Faces[0].Parametric.Length == 1)
			{
				if (Faces[0].Parametric[0] is ToroidalSurface)
				{
					var tSurf = (ToroidalSurface)Faces[0].Parametric[0];
					// Checking if the point is on the ToroidalSurface
					var dist = Math.Abs(point.DistanceTo(tSurf.Center));

					// Points outside the radial band from MajorRadius - MinorRadius to MajorRadius
					// + MinorRadius cannot lie within the torus.
					if (dist > tSurf.MajorRadius + tSurf.MinorRadius || dist < tSurf.MajorRadius - tSurf.MinorRadius) return 0;
				}
				else if (Faces[0].Parametric[0] is SphericalSurface)
				{
					var sSurf = (SphericalSurface)Faces[0].Parametric[0];
					// Checking if the point is on the SphericalSurface
					if (Math.Abs(point.DistanceTo(sSurf.Center)) > sSurf.Radius) return 0;

					// A single spherical face settles the test by distance alone, without casting
					// any ray.
					return 1;
				}
				else if (Faces[0].Parametric[0] is CylindricalSurface)
				{
					var cSurf = (CylindricalSurface)Faces[0].Parametric[0];
					// Checking if the point is on the CylindricalSurface
					if (Math.Abs(point.DistanceTo(cSurf.Center)) > cSurf.Radius) return 0;
				}
			}

			// Test line.
			var testLine = new Line[4];

			var internalSegment = UtilityEx.GetInternalIntersectionSegment(point, rayDirection, BoxMin, BoxMax, 0);
			// A second segment tilted by 10 degrees gives fresh rays when both axis-aligned rays
			// are ambiguous.
			var internalSegment2 = UtilityEx.GetInternalIntersectionSegment(point, rayDirection, BoxMin, BoxMax, Utility.DegToRad(10));

			// Rays are cast from the point toward each end of the box segment, giving four chances
			// for a clean hit count.
			testLine[0] = new Line(point, internalSegment.P1);
			testLine[1] = new Line(internalSegment.P0, point);
			testLine[2] = new Line(point, internalSegment2.P1);
			testLine[3] = new Line(internalSegment2.P0, point);

			for (var i = 0; i < testLine.Length; i++)
			{
				ret = getHitNumber(testLine[i], point);
				if (ret != -1)
					return ret;
			}

			return ret;
		}

	    /// <summary>
	    /// Even-odd rule: an odd number of distinct hits over all outer and inner faces means
	    /// inside, for example 3 hits gives 1 and 2 hits gives 0.
	    /// </summary>
	    private int getHitNumber(Line testLine, Point3D point)
	    {
	        int gFace;
            var numHits = 0;
	        int lastHit = 0;

	        var inIntersection = false;

	        // Hits are gathered across all surfaces into one list so a point shared by two
	        // adjacent faces is counted only once.
	        var pList = new List<Point3D>();

            // checking hits on external face.
	        for (gFace = 0; gFace < Faces.Length; gFace++)
	        {
	            var pSurfs = Faces[gFace].Parametric;
	            int i;
	            for (i = 0; i < pSurfs.Length; i++)
	            {
	                // I can not intersect a surface completely orthogonal to the test line.
	                if (!test(pSurfs[i], testLine.StartTangent, point))
	                    continue;

	                setTestIntersectionPoints(testLine, BoxSize.Diagonal, pSurfs[i], ref pList, ref inIntersection);

	                // Return a flag to search a new test line.
	                if (inIntersection)
	                    return -1;
	            }
	        }

	        // checking hits on internal inners.
	        for (var j = 0; j < Inners.GetLength(0); j++)
	        {
	            for (var k = 0; k < Inners[j].Length; k++)
	            {
                    var pSurfs = Inners[j][k].Parametric;
	                int i;
	                for (i = 0; i < pSurfs.Length; i++)
	                {
	                    // I can not intersect a surface completely orthogonal to the test line.
	                    if (!test(pSurfs[i], testLine.StartTangent, point))
	                        continue;

						setTestIntersectionPoints(testLine, BoxSize.Diagonal, pSurfs[i], ref pList, ref inIntersection);

                        // Return a flag to search a new test line.
                        if (inIntersection)
                            return -1;
	                }
	            }
            }

            // Counting stops early with -1 as soon as any surface reports an ambiguous hit, since
            // a partial count would give a wrong parity.
            numHits += pList.Count;

            if (numHits % 2 != 0)
                lastHit = 1;

	        return lastHit;
	    }

		private static void setTestIntersectionPoints(Line testLine, double boxSize, Surface pSurface, ref List<Point3D> pList, ref bool inIntersection)
		{
			// The intersection tolerance is one thousandth of the box diagonal, for example 0.1
			// for a diagonal of 100.
			var ips = pSurface.IntersectWith(testLine, boxSize * 1e-3);

			foreach (var ip in ips)
			{
				// Duplicate points are skipped before the tangency and contour checks, so a
				// repeated point never marks the ray as ambiguous.
				if (!UtilityEx.RemovePointDuplication(ip, pList, boxSize * 1e-3)) continue;

				var normal = pSurface.Normal(ip.s, ip.t);
				testLine.StartTangent.Normalize();

				// If the intersection point is on tangency we return and test on another line.
				if (Math.Abs(testLine.StartTangent * normal) < 1e-3)
				{
					inIntersection = true;
					return;
				}

				// Check if the intersection is at an edge of the surface (PointOnCurve)
				if (pSurface.Trimming.IsPointOnContour(new Point3D(ip.s, ip.t, 0), pSurface.GetParametricSize().Diagonal * 1e-3))
				{
					inIntersection = true;
					return;
				}
			}
		}

		/// <summary>
		/// Cheap filter: returns false only when the ray cannot cross the surface, so that surface
		/// is skipped in the count.
		/// </summary>
		private static bool test(Surface pSurface, Vector3D vec, Point3D loc)
		{
			vec.Normalize();

			// Planes with plane normal parallel to the test line can not hits.
			if (pSurface is PlanarSurface)
			{
				var planarSurf = (PlanarSurface)pSurface;
				var plane = planarSurf.Plane;

				if (Vector3D.AreOrthogonal(vec, plane.AxisZ))
					return false;
			}
			// Cylinders with its axis parallel to the test line can not hits.
			if (pSurface is CylindricalSurface && !(pSurface is ConicalSurface))
			{
				var cylindricalSurf = (CylindricalSurface)pSurface;
				if (Vector3D.AreParallel(vec, cylindricalSurf.Axis))
					return false;
			}

			// Preliminar test using bounding box.
			pSurface.ControlBoundingBox(out var min, out var max);
			if (!checkBoundingBoxes(loc, min, max, vec))
				return false;

			return true;
		}

	    /// <summary>
	    /// For an axis-aligned ray only the two cross coordinates must lie in the box, widened by
	    /// one unit; any other direction passes.
	    /// </summary>
	    private static bool checkBoundingBoxes(Point3D point3D, Point3D min, Point3D max, Vector3D vecTest)
	    {
	        const double delta = 1;

	        // Vector paralell to X-Axis.
	        if (Vector3D.AreParallel(vecTest, Vector3D.AxisX))
	        {
	            if (point3D.Y >= min.Y - delta && point3D.Y <= max.Y + delta && point3D.Z >= min.Z - delta && point3D.Z <= max.Z + delta)
	                return true;
	        }
            // Vector paralell to Y-Axis.
            else if (Vector3D.AreParallel(vecTest, Vector3D.AxisY))
	        {
	            if (point3D.X >= min.X - delta && point3D.X <= max.X + delta && point3D.Z >= min.Z - delta && point3D.Z <= max.Z + delta)
	                return true;
	        }
            // Vector paralell to Z-Axis.
            else if (Vector3D.AreParallel(vecTest, Vector3D.AxisZ))
	        {
	            if (point3D.X >= min.X - delta && point3D.X <= max.X + delta && point3D.Y >= min.Y - delta && point3D.Y <= max.Y + delta)
	                return true;
	        }
	        else
	            return true;

	        return false;
		}

		/// <summary>
		/// Sorts the three parallel lists in step, merging overlapping curves of el1; on success
		/// the lists are replaced by the sorted results.
		/// </summary>
		internal static bool getTrims(ref List<ICurve> el1, ref List<ICurve> ebbs1, ref List<ICurve> el2, double tol)
        {
            // The first half of the array holds minimum corners and the second half maximum
            // corners, so two curves give four entries.
            var bb = new Point3D[el1.Count * 2];

            // Calculating the Bounding Box for the full collection of ICurve.
            for (int i = 0; i < el1.Count; i++)
            {
                Point3D pMin, pMax;
                ((ICurveBoundingBox)el1[i]).GetBb(out pMin, out pMax);
                bb[i] = pMin;
                bb[i + el1.Count] = pMax;
            }

            Point3D min, max;
            Utility.BoundingBox(bb, out min, out max);
            // The intersection tolerance scales with the combined box, for example a diagonal of
            // 1000 gives 0.001.
            var delta = new Size3D(min, max).Diagonal * 1e-6;

            // With zero or one curve there is nothing to sort or merge, so the lists are left as
            // they are.
            if (el1.Count <= 1)
                return true;

            // Handling the sort
            var lealp = new List<ICurve>(el1.Count);
            var lebbsalp = new List<ICurve>(el1.Count);
            var lel2alp = new List<ICurve>(el1.Count);
            var ltr = new List<ICurve>(el1.Count);
            var lrebbs = new List<ICurve>(el1.Count);
            var lrel2 = new List<ICurve>(el1.Count);

            var a = el1[0];
            el1.RemoveAt(0);

            ICurve b = null;
            ICurve c = null;

            b = ebbs1[0];
            ebbs1.RemoveAt(0);

            c = el2[0];
            el2.RemoveAt(0);

            var iRemove = 0;

            while (el1.Count > 0)
            {
                var primeC = el1[iRemove];
                var primeB = ebbs1[iRemove];
                var primeA = el2[iRemove];

                var cit = UtilityEx.CurveIntersect(a, primeC, delta);

                // Disjoint curves, continue with the next "ICurve".
                if (cit == UtilityEx.CurveIntersection.Disjoint)
                {
                    ltr.Add(a);
                    lrebbs.Add(b);
                    lrel2.Add(c);

                    ltr.Add(el1[iRemove]);
                    el1.RemoveAt(iRemove);
                    lrebbs.Add(ebbs1[iRemove]);
                    ebbs1.RemoveAt(iRemove);
                    lrel2.Add(el2[iRemove]);
                    el2.RemoveAt(iRemove);

                    iRemove = 0;

                    // In case there are only two curves left, exit the while.
                    if (el1.Count == 1)
                    {
                        ltr.Add(el1[0]);
                        lrebbs.Add(ebbs1[0]);
                        lrel2.Add(el2[0]);
                        break;
                    }

                    // Updating "A"
                    if (lealp.Count == 0 && el1.Count > 0)
                    {
                        a = el1[0];
                        el1.RemoveAt(0);
                        b = ebbs1[0];
                        ebbs1.RemoveAt(0);
                        c = el2[0];
                        el2.RemoveAt(0);
                    }

                    if (lealp.Count > 0)
                    {
                        a = lealp[0];
                        lealp.RemoveAt(0);
                        b = lebbsalp[0];
                        lebbsalp.RemoveAt(0);
                        c = lel2alp[0];
                        lel2alp.RemoveAt(0);
                    }
                }
                    // Overlapped curves (the same curve copied, etc), but only execute when it's the last value.
                else if (cit == UtilityEx.CurveIntersection.Equals && iRemove < (el1.Count - 1))
                {
                    iRemove++;
                }
                else
                {
                    int i = 0;

                    // Try to fusion if they are the same curves, then generate an output with numbers of 
                    // fusionations.
                    if (fusionToCurve(a, b, c, primeC, primeB, primeA, lealp, lebbsalp, lel2alp, cit, delta, tol))
                    {
                        i++;
                        el1.RemoveAt(iRemove);
                        ebbs1.RemoveAt(iRemove);
                        el2.RemoveAt(iRemove);
                        iRemove = 0;
                    }
                        // Coldn't make the fusion, in that case we must cut this intersection from execution list
                        // and add the rest to the disjoints.
                    else if (cit != UtilityEx.CurveIntersection.Equals)
                    {
                        // Add the remaining lines from intersection (go out), then discard part.
                        el1.AddRange(ltr);
                        ebbs1.AddRange(lrebbs);
                        el2.AddRange(lrel2);

                        return false;
                    }

                    // retrieving a new A.
                    if (iRemove == (el1.Count - 1))
                    {
                        ltr.Add(a);
                        lrebbs.Add(b);
                        lrel2.Add(c);

                        iRemove = 0;

                        // In case there are only two curves left, exit the while.
                        if (el1.Count == 1)
                        {
                            ltr.Add(el1[0]);
                            lrebbs.Add(ebbs1[0]);
                            lrel2.Add(el2[0]);
                            break;
                        }
                    }

                    // Updating "A"
                    if (lealp.Count == 0 && el1.Count > 0)
                    {
                        a = el1[0];
                        el1.RemoveAt(0);
                        b = ebbs1[0];
                        ebbs1.RemoveAt(0);
                        c = el2[0];
                        el2.RemoveAt(0);
                    }

                    if (lealp.Count > 0)
                    {
                        a = lealp[0];
                        lealp.RemoveAt(0);
                        b = lebbsalp[0];
                        lebbsalp.RemoveAt(0);
                        c = lel2alp[0];
                        lel2alp.RemoveAt(0);
                    }
                }
            }

            // The outputs replace the caller's lists through ref, so the caller sees the sorted
            // order.
            el1 = ltr;
            ebbs1 = lrebbs;
            el2 = lrel2;

            return true;
        }
	}
}
