/*
 * Splits and cuts a Brep by a plane or a surface, computes a tight axis-aligned bounding box, and
 * writes the Brep topology to XML. SplitBy clones the Brep twice and cuts one clone with the
 * cutter as given and the other with it flipped. CutBy clones the cutter, flips it if asked, and
 * calls CutCore. CutCore turns the section curves into shared vertices and edges, builds cap faces
 * and split faces, then breaks the result into connected components. The first component replaces
 * this Brep's topology and the rest are returned as leftovers. GetTightBBox starts from the vertex
 * box and grows it only where edge or face control hulls reach past it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
	{
        /// <summary>
        /// Builds a Brep edge for the loop curve at curveIndex and connects its ends to vertices of
        /// the nearest neighbouring loop curves whose edges are not degenerate points. Returns the
        /// index AddOrReuseEdge reports for it in currEdges.
        /// </summary>
        private static int BuildTrimEdge(List<Point3D> Vertices, List<Edge> currEdges, ICurve[] intLoops, int curveIndex, double rebuildTol)
        {
            TrimCurve currInnerTc = (TrimCurve)intLoops[curveIndex];

            // Wraps around the loop, so curveIndex 0 in a loop of 4 starts from curve 3.
            TrimCurve prevLoopTc = (TrimCurve)intLoops[(curveIndex + intLoops.Length - 1) % intLoops.Length];

            // Walks backwards, skipping point-like edges. With curveIndex 1 and length 4, index
            // visits 0, 3, 2 and then 1, so if every other curve is a point the current curve
            // itself ends up as its own neighbour.
            for (int i = curveIndex + intLoops.Length - 1; i >= curveIndex; i--)
            {
                int index = i % intLoops.Length;
                prevLoopTc = (TrimCurve)intLoops[index];
                if (!prevLoopTc.Edge.IsPoint) break;
            }

            Entities.Brep.Vertex prevVertex;
            int prevIndex;

            // A neighbour without an edge index (-1) gives no vertex to share, so a new vertex at
            // this curve's start point is appended and used.
            if(prevLoopTc.EdgeIndex == -1) 
            {
                prevVertex = new Entities.Brep.Vertex(currInnerTc.Edge.StartPoint.X, currInnerTc.Edge.StartPoint.Y, currInnerTc.Edge.StartPoint.Z);
                prevIndex = Vertices.Count;
                Vertices.Add(prevVertex);
            } 
            else 
            {
                // Of the neighbour edge's two vertices, the one nearer to either end of this curve
                // becomes the start vertex.
                Entities.Brep.Edge lastLoopEdge = currEdges[prevLoopTc.EdgeIndex];
                prevIndex = Brep.PickNearerVertex(Vertices, lastLoopEdge.StartPointIndex, lastLoopEdge.EndPointIndex, currInnerTc.Edge);
            }
          
            TrimCurve nextLoopTc = (TrimCurve)intLoops[(curveIndex + 1) % intLoops.Length];

            // Forward walk, mirroring the backward one: it visits curveIndex+1 onward and reaches
            // curveIndex itself last.
            for (int i = curveIndex + 1; i <= curveIndex + intLoops.Length; i++)
            {
                int index = i % intLoops.Length;
                nextLoopTc = (TrimCurve)intLoops[index];
                if (!nextLoopTc.Edge.IsPoint) break;
            }

            Entities.Brep.Vertex nextVertex;
            int nextIndex;

            if(nextLoopTc.EdgeIndex == -1) 
            {
                nextVertex = new Entities.Brep.Vertex(currInnerTc.Edge.EndPoint.X, currInnerTc.Edge.EndPoint.Y, currInnerTc.Edge.EndPoint.Z);
                nextIndex = Vertices.Count;
                Vertices.Add(nextVertex);
            }
            else 
            {
                Edge firstLoopEdge = currEdges[nextLoopTc.EdgeIndex];
                nextIndex = Brep.PickNearerVertex(Vertices, firstLoopEdge.StartPointIndex, firstLoopEdge.EndPointIndex, currInnerTc.Edge);
            }

            // The new edge runs from the vertex chosen on the previous side to the one chosen on
            // the next side.
            var currEdge = new Brep.Edge(currInnerTc.Edge, prevIndex, nextIndex);

            return AddOrReuseEdge(currEdge, currEdges, null);
        }

		/// <summary>
		/// Scores each candidate vertex by its distance to the nearer end of the curve and returns
		/// the index with the smaller score. For example, if the start vertex is 0.1 from an end
		/// and the end vertex is 2.0 away, startPoint wins.
		/// </summary>
		private static int PickNearerVertex( List<Point3D> verts, int startPoint, int endPoint, ICurve curve)
		{
	        Point3D p1 = verts[startPoint];
	        Point3D p2 = verts[endPoint];
	        double d1 = Math.Min(p1.DistanceTo(curve.StartPoint), p1.DistanceTo(curve.EndPoint));
	        double d2 = Math.Min(p2.DistanceTo(curve.StartPoint), p2.DistanceTo(curve.EndPoint));
	        // Ties go to endPoint, because the comparison is strict.
	        return d1 < d2 ? startPoint : endPoint;
        }

        /// <summary>
        /// Emits a Brep element with attributes, then Vertices, Edges and Faces children in that
        /// order, each child serialized by its own element's method.
        /// </summary>
        internal override XElement ToXElement(bool includeIndex = true)
		{
			var root = new XElement("Brep", GetAttributesXml(includeIndex));

			XElement vertices = new XElement("Vertices");

			foreach(Vertex v in Vertices)
				vertices.Add(v.GetXElement());

			root.Add(vertices);


			var edges = new XElement("Edges");

			foreach(Edge e in Edges)
				edges.Add(e.GetXElement());

			root.Add(edges);

            XElement faces = new XElement("Faces");
			AppendFaces(_faces, faces);

			root.Add(faces);

			// The Inners element is written only when there are inner face groups; each group
			// becomes an InnerLoop holding its own Faces element.
			if (_inners.Length != 0)
			{
				XElement inn = new XElement("Inners");

				foreach (Face[] innerLoop in _inners)
				{
					XElement innerLoopElem = new XElement("InnerLoop");

					XElement faces2 = new XElement("Faces");

					AppendFaces(innerLoop, faces2);
					innerLoopElem.Add(faces2);

					inn.Add(innerLoopElem);
				}

				root.Add(inn);
			}

			return root;
		}

		private static void AppendFaces(Face[] _faces, XElement faces)
		{
			foreach(Face f in _faces)
                faces.Add(f.ToXElement());
        }

		/// <summary>
		/// Searches every parametric surface of the given faces for the point nearest p, and
		/// updates min, minD and side only when a strictly closer point is found. The caller must
		/// seed minD, because it drives the pruning below.
		/// </summary>
		private static void FindClosestFacePoint(Face[] faces, Point3D p, ref Point3D min, ref double minD, ref double side)
		{
			foreach (Face aFace in faces) // loop on all faces
			{
				foreach (Surface par in aFace.Parametric)
				{
					Point3D P;
					double D;

					// A surface can hold a point closer than minD only if p lies within minD of
					// its control box, since a NURBS surface lies inside its control hull. The
					// 1.001 factor adds a small margin, and surfaces that fail the test are never
					// projected onto.
					par.ControlBoundingBox(minD * 1.001, out Point3D ip1, out Point3D ip2);

					if (Utility.IsPointInside(p, ip1, ip2, 0, true))
					{
						par.ClosestPointTo(p, out double u2, out double v2);

						par.PointAt(u2, v2, out P, out Vector3D VU, out _, out Vector3D n);
							
						D = P.DistanceTo(p);

						if (D < minD)
						{
							min = P;
							minD = D;
							Plane x = new Plane(P, n);
							var d = x.DistanceTo(p);
							// side is the sign of p's offset from the tangent plane at the closest
							// point: +1 when p is on the normal side, and also when it lies
							// exactly on the plane.
							side = Math.Abs(d) > 0 ? Math.Sign(d) : 1;
						}
					}
				}
			}		
		}

		/// <summary>
		/// Flips the outer face at the given index and marks the entity for regeneration so its
		/// display is rebuilt.
		/// </summary>
		public void FlipFace(int outerFaceIndex)  
		{
			_faces[outerFaceIndex].Flip();

			RegenMode = regenType.RegenAndCompile;
		}

		/// <summary>
		/// Obtains the tight bbox of the brep as a box.
		/// </summary>
		/// <param name="boxMin">Bottom left point of the box.</param>
		/// <param name="boxMax">Top right point of the box.</param>
		public void GetTightBBox(out Point3D boxMin, out Point3D boxMax)
		{
			// Compute Quick bbox
			Utility.ComputeBoundingBox(_vertices, out Point3D tmpMin, out Point3D tmpMax);
			// ExpandBox writes coordinates of boxMin and boxMax directly, so they are built here
			// as separate points from the vertex box.
			boxMin = new Point3D(tmpMin.X, tmpMin.Y, tmpMin.Z);
			boxMax = new Point3D(tmpMax.X, tmpMax.Y, tmpMax.Z);
			
			// An edge's NURBS control box always encloses the curve, so the costlier tight box is
			// computed only when the control box reaches outside the current box.
			foreach (Edge e in _edges)
			{
				Curve c2 = e.Curve.GetNurbsForm();
				c2.ControlBoundingBox(out tmpMin, out tmpMax);

				if (tmpMin.X < boxMin.X || tmpMax.X > boxMax.X || tmpMin.Y < boxMin.Y || tmpMax.Y > boxMax.Y || tmpMin.Z < boxMin.Z || tmpMax.Z > boxMax.Z)
				{
					c2.GetTightBBox(out Point3D bboxMin, out Point3D bboxMax);
					ExpandBox(ref boxMin, ref boxMax, bboxMin, bboxMax);
				}
			}

			foreach (Face aFace in _faces)
			{
				// Only spheres or tori that reach outside the current box, revolved surfaces with
				// a non-line generatrix, and NURBS surfaces curved in both directions are
				// examined. For every other face, the box is taken from the vertices and edges
				// alone.
				if (!((aFace.Surface is SphericalSurf sphs && IsSphereOutsideBox(sphs, boxMin, boxMax)) 
					|| (aFace.Surface is ToroidalSurf ts && IsTorusOutsideBox(ts, boxMin, boxMax)) 
					|| ((aFace.Surface is RevolvedSurf rs && !Utility.IsLine(rs.Generatrix)) 
					|| (aFace.Surface is NurbsSurf nurbs && (nurbs.DegreeU > 1 && nurbs.DegreeV > 1)))))
					continue;

				// Gets the face's oriented trim loops and the untrimmed surface restricted by
				// them; untrimmedFull is kept for the spherical case below.
				ICurve[] untrimmedCurves = aFace.GetOrientedTrimLoops(_edges);

				Surface untrimmed = aFace.Surface.GetUntrimmed(untrimmedCurves, aFace.Sense, out Surface untrimmedFull);

				// If the control box of the untrimmed surface fits inside the current box, the
				// face cannot enlarge it and is skipped.
				untrimmed.ControlBoundingBox(out Point3D aa, out Point3D bb); // tightens entities bounding box

				if (aa.X < boxMin.X || bb.X > boxMax.X || aa.Y < boxMin.Y || bb.Y > boxMax.Y || aa.Z < boxMin.Z || bb.Z > boxMax.Z)
				{
					// Collects the start point of each individual trim curve to size a tolerance
					// for the steps below.
					List<Point3D> disc = new List<Point3D>();
					foreach (var curve in untrimmedCurves)
					{
						ICurve[] individualCrvs = curve.GetIndividualCurves();
						for (int k = 0; k < individualCrvs.Length; k++)
						{
							ICurve cr = individualCrvs[k];
							disc.Add(cr.StartPoint);							
						}
					}

					Utility.ComputeBoundingBox(disc, out Point3D bMin, out Point3D bMax);

					Size3D dim = new Size3D(bMin, bMax);
					// Tolerance is one thousandth of the trim-points box diagonal; loops spanning
					// 30 by 40 by 0 give diagonal 50 and tolerance 0.05.
					double tolerance = dim.Diagonal/1000;

					// Tessellates any trim curve that has no vertices yet, using the same
					// tolerance that is passed to Surface.GetUntrimmed next.
					foreach (var curve in untrimmedCurves)
					{
						ICurve[] individualCrvs = curve.GetIndividualCurves();
						for (int k = 0; k < individualCrvs.Length; k++)
						{
							var ent = (Entity)individualCrvs[k];
							if(ent.Vertices == null)
								ent.Regen(new RegenParams(tolerance, 0.5, null));
						}
					}

					Surface[] pieces = Surface.GetUntrimmed(untrimmed, untrimmedCurves, tolerance, 0.5, null);

					// When IsSphericalSplitRequired says so, the pieces are recomputed from the
					// full untrimmed surface instead.
					if (pieces != null && pieces.Length != 0 && IsSphericalSplitRequired(pieces, untrimmed, untrimmedCurves))
						pieces = Surface.GetUntrimmed(untrimmedFull, untrimmedCurves, tolerance, 0.5, null);

					// A null result is treated as no pieces.
					foreach (Surface piece in pieces ?? new Surface[0])
					{
						piece.ControlBoundingBox(out aa,out bb);
						
						if (aa.X < boxMin.X || bb.X > boxMax.X || aa.Y < boxMin.Y || bb.Y > boxMax.Y || aa.Z < boxMin.Z || bb.Z > boxMax.Z)
						{
							// First grows the box by the tight boxes of the edges in the piece's
							// first trim contour, then tests the piece's control box again.
							foreach (var ln in piece.Trimming.ContourList[0].GetIndividualCurves())
							{
								((TrimCurve)ln).Edge.GetTightBBox(out Point3D bboxMin, out Point3D bboxMax);
								ExpandBox(ref boxMin, ref boxMax, bboxMin , bboxMax);
							}

							piece.ControlBoundingBox(out aa, out bb);
							
							if (aa.X < boxMin.X || bb.X > boxMax.X || aa.Y < boxMin.Y || bb.Y > boxMax.Y || aa.Z < boxMin.Z || bb.Z > boxMax.Z)
							{
								// Split
                                var split = piece.Subdivide();

                                for (int i = split.GetLowerBound(0); i <= split.GetUpperBound(0); i++)
								{
									for (int j = split.GetLowerBound(1); j <= split.GetUpperBound(1); j++)
									{
										Surface portion = split[i, j];

										portion.ControlBoundingBox(out aa, out bb);

										if (aa.X < boxMin.X || bb.X > boxMax.X || aa.Y < boxMin.Y || bb.Y > boxMax.Y || aa.Z < boxMin.Z || bb.Z > boxMax.Z)
										{
											// try the approach of cone subdivision only if control points are not enough
											portion.ComputeNormalCone();
											BoundingCone cone = portion.NormalCone;

											// An interior extreme along an axis can occur only
											// where the surface normal is parallel to that axis.
											// An axis is kept only if the normal cone contains its
											// positive or negative direction within 0.01; with no
											// cone, all three axes stay enabled.
											bool[] useCone = new[] { true, true, true };

											if (portion.NormalCone != null)
											{
												// For each near axis or plane
												useCone[0] = cone.Contains(Vector3D.AxisX, 0.01) || cone.Contains(Vector3D.AxisMinusX, 0.01);
												useCone[1] = cone.Contains(Vector3D.AxisY, 0.01) || cone.Contains(Vector3D.AxisMinusY, 0.01);
												useCone[2] = cone.Contains(Vector3D.AxisZ, 0.01) || cone.Contains(Vector3D.AxisMinusZ, 0.01);
											}
											
											// UpdateBBoxWithCone is called only when at least one
											// axis can still yield an extreme.
											if (useCone[0] || useCone[1] || useCone[2])
											{
												portion.UpdateBBoxWithCone(piece.Trimming, useCone, ref boxMin, ref boxMax);
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Compares the whole sphere's box, origin plus or minus radius on each axis, against the
		/// given box. With origin (0,0,0), radius 2 and box [-1,1] on all axes, the result is true.
		/// </summary>
		private bool IsSphereOutsideBox(SphericalSurf surf, Point3D boxMin, Point3D boxMax)
		{
			return surf.Plane.Origin.X - surf.Radius < boxMin.X || surf.Plane.Origin.X + surf.Radius > boxMax.X ||
				surf.Plane.Origin.Y - surf.Radius < boxMin.Y || surf.Plane.Origin.Y + surf.Radius > boxMax.Y ||
				surf.Plane.Origin.Z - surf.Radius < boxMin.Z || surf.Plane.Origin.Z + surf.Radius > boxMax.Z;
		}

		/// <summary>
		/// For each world axis, finds the torus points with the largest and smallest coordinate
		/// along it, then reports whether either of them falls outside the box.
		/// </summary>
		private bool IsTorusOutsideBox(ToroidalSurf surf, Point3D boxMin, Point3D boxMax)
		{
			double center_X_u, center_X_u_pi;
			double center_Y_u, center_Y_u_pi;
			double center_Z_u, center_Z_u_pi;

			Point3D max_u = new Point3D(0, 0, 0);
			Point3D min_u = new Point3D(0, 0, 0);
			double n1_w;
			double delta_u;
			double delta_w;
			int i;
			double n2_w;
			double n3_w;

			// Column i of the alignment matrix gives the direction components (n1, n2, n3) that
			// the torus coordinates below are projected on.
			var M = new Align3D(surf.Plane, Plane.XY).Matrix;

			double R = surf.MajorRadius;
			double r = surf.MinorRadius;

			for (i = 0; i < 3; i++)
			{
				n1_w = M[0, i];
				n2_w = M[1, i];
				n3_w = M[2, i];

				// delta_u is the angle around the torus axis where the in-plane part of the
				// direction is largest.
				delta_u = Math.Atan2(n2_w, n1_w);

				// Both branches reduce to atan2(n3, sqrt(n1²+n2²)), the elevation of the direction
				// above the torus plane. When n1 and n2 are both zero, the direction lies along
				// the axis and π/2 is used.
				if (n1_w != 0)
					delta_w = Math.Atan2(n3_w, (n1_w + n2_w * n2_w / n1_w) * Math.Cos(delta_u));
				else
				{
					if (n2_w != 0)
						delta_w = Math.Atan2(n3_w, ((n2_w + n1_w * n1_w / n2_w) * Math.Sin(delta_u)));
					else
						delta_w = Math.PI / 2;
				}

				// The value at (delta_u, delta_w) gives one extreme, and the value with both
				// angles shifted by π gives the other. For a torus in plane XY at the origin with
				// R 5 and r 1, X ranges from -6 to 6 and Z from -1 to 1.
				switch (i)
				{
					case 0:
						{
							max_u.X = (R + r * Math.Cos(delta_w)) * (n1_w * Math.Cos(delta_u) + n2_w * Math.Sin(delta_u)) + n3_w * r * Math.Sin(delta_w);
							min_u.X = (R + r * Math.Cos(delta_w)) * (n1_w * Math.Cos(delta_u + Math.PI) + n2_w * Math.Sin(delta_u + Math.PI)) + n3_w * r * Math.Sin(delta_w + Math.PI);

							break;
						}
					case 1:
						{
							max_u.Y = (R + r * Math.Cos(delta_w)) * (n1_w * Math.Cos(delta_u) + n2_w * Math.Sin(delta_u)) + n3_w * r * Math.Sin(delta_w);
							min_u.Y = (R + r * Math.Cos(delta_w)) * (n1_w * Math.Cos(delta_u + Math.PI) + n2_w * Math.Sin(delta_u + Math.PI)) + n3_w * r * Math.Sin(delta_w + Math.PI);

							break;
						}
					case 2:
						{
							max_u.Z = (R + r * Math.Cos(delta_w)) * (n1_w * Math.Cos(delta_u) + n2_w * Math.Sin(delta_u)) + n3_w * r * Math.Sin(delta_w);
							min_u.Z = (R + r * Math.Cos(delta_w)) * (n1_w * Math.Cos(delta_u + Math.PI) + n2_w * Math.Sin(delta_u + Math.PI)) + n3_w * r * Math.Sin(delta_w + Math.PI);

							break;
						}
				}
			}

			// The extremes were computed relative to the torus centre, so the plane origin is
			// added back.
			max_u += surf.Plane.Origin;
			min_u += surf.Plane.Origin;

			center_X_u = max_u.X;
			center_Y_u = max_u.Y;
			center_Z_u = max_u.Z;
			center_X_u_pi = min_u.X;
			center_Y_u_pi = min_u.Y;
			center_Z_u_pi = min_u.Z;

			// The max and min names are not guaranteed to be ordered, so Min and Max pick the
			// lower and upper value per axis before comparing.
			return Math.Min(center_X_u, center_X_u_pi) < boxMin.X || Math.Max(center_X_u, center_X_u_pi) > boxMax.X ||
				   Math.Min(center_Y_u, center_Y_u_pi) < boxMin.Y || Math.Max(center_Y_u, center_Y_u_pi) > boxMax.Y ||
				   Math.Min(center_Z_u, center_Z_u_pi) < boxMin.Z || Math.Max(center_Z_u, center_Z_u_pi) > boxMax.Z;
		}

		/// <summary>
		/// Widens boxMin and boxMax independently per axis so that they enclose the second box;
		/// axes already covering it are left unchanged.
		/// </summary>
		private void ExpandBox(ref Point3D boxMin, ref Point3D boxMax, Point3D bboxMin, Point3D bboxMax)
		{
			if (bboxMin.X < boxMin.X)
				boxMin.X = bboxMin.X;

			if (bboxMax.X > boxMax.X)
				boxMax.X = bboxMax.X;

			if (bboxMin.Y < boxMin.Y)
				boxMin.Y = bboxMin.Y;

			if (bboxMax.Y > boxMax.Y)
				boxMax.Y = bboxMax.Y;

			if (bboxMin.Z < boxMin.Z)
				boxMin.Z = bboxMin.Z;

			if (bboxMax.Z > boxMax.Z)
				boxMax.Z = bboxMax.Z;
		}

        /// <summary>
        /// Cuts a clone with the plane as given to form left, that clone plus its leftovers. The
        /// right side is computed only if that succeeds; if the second cut fails, left stays
        /// filled, right stays null, and the second failure code is returned.
        /// </summary>
        public booleanFailureType SplitBy(Plane pln, out Brep[] left, out Brep[] right)        
        {
            left = null;
            right = null;

            booleanFailureType bft;

            Brep brepA = (Brep)this.Clone();

            bft = brepA.CutBy(pln, out Brep[] temp);

            if (bft == booleanFailureType.Success)
            {
                var list = new List<Brep>() { brepA };
                list.AddRange(temp);
                left = list.ToArray();

                // The second clone is cut with flip true, so it keeps the opposite side of the
                // plane.
                Brep brepB = (Brep)this.Clone();
                bft = brepB.CutBy(pln, out temp, true);

                if (bft == booleanFailureType.Success)
                {
                    var list2 = new List<Brep>() { brepB };
                    list2.AddRange(temp);
                    right = list2.ToArray();
                }
            }

            return bft;
        }		

        /// <summary>
        /// Same two-clone scheme as the plane version, but each resulting Brep also receives this
        /// Brep's attributes.
        /// </summary>
        public booleanFailureType SplitBy(Surface G, out Brep[] left, out Brep[] right)
        {
            left = null;
            right = null;

            booleanFailureType bft;

            Brep brepA = (Brep)this.Clone();

            bft = brepA.CutBy(G, out Brep[] temp);

            if (bft == booleanFailureType.Success)
            {
                var list = new List<Brep>() { brepA };
                list.AddRange(temp);
                left = list.ToArray();

                foreach (var l in left)
                    l.CopyAttributes(this);

                Brep brepB = (Brep)this.Clone();
                bft = brepB.CutBy(G, out temp, true);

                if (bft == booleanFailureType.Success)
                {
                    var list2 = new List<Brep>() { brepB };
                    list2.AddRange(temp);
                    right = list2.ToArray();

                    foreach (var r in right)
                        r.CopyAttributes(this);
                }
            }

            return bft;
        }

        /// <summary>
        /// Convenience overload that cuts in place and discards any disconnected leftover pieces.
        /// </summary>
        public booleanFailureType CutBy(Plane pln, bool flip = false, Color? capColor = null)
        {
            return CutBy(pln, out Brep[] temp, flip, capColor);
        }

        /// <summary>
        /// Cuts this Brep in place by a plane, keeping one side; flip selects the other side.
        /// Leftovers are the extra disconnected components.
        /// </summary>
        public booleanFailureType CutBy(Plane pln, out Brep[] leftOvers, bool flip = false, Color? capColor = null)
        {
            Brep currentObject = this;
            
            // The plane is cloned so that flipping it never changes the caller's plane.
            Plane plGiven = (Plane)pln.Clone();

            if (flip)
                plGiven.Flip();

            // IsClosed is passed as the closed flag, so cap faces are built only for closed Breps.
            booleanFailureType returnValue = currentObject.CutCore(plGiven, null, out leftOvers, IsClosed, capColor);

            if (returnValue == booleanFailureType.Success)
            {
                foreach (Brep b in leftOvers)
					b.CopyAttributes(this);

                RegenMode = regenType.RegenAndCompile;                
            }

            return returnValue;
        }
        
        /// <summary>
        /// Convenience overload that cuts in place by a surface and discards the leftovers.
        /// </summary>
        public booleanFailureType CutBy(Surface surface, bool flip = false)
		{
			return CutBy(surface, out Brep[] temp, flip);
		}

        /// <summary>
        /// Cuts this Brep in place by a surface; the surface is cloned so that reversing its U
        /// direction does not affect the caller's object.
        /// </summary>
        public booleanFailureType CutBy(Surface surface, out Brep[] leftOvers, bool flip = false)
        {
            Surface cuttingSurfToClone = (Surface)surface.Clone();

            // Reversing the U parameter direction flips the surface normal, which selects the
            // opposite side.
            if (flip)
				cuttingSurfToClone.ReverseU();

            Brep currentObject = this;

            Color? cuttingSurfParentColor = null;
            // The cutter's own colour becomes the cap colour only when it is coloured by entity;
            // otherwise no cap colour is passed.
            if (surface.ColorMethod == colorMethodType.byEntity)
                cuttingSurfParentColor = new Color? (surface.Color);

            // A surface cut always passes closed as true, so caps are attempted whether or not the
            // Brep is closed.
            booleanFailureType returnValue = currentObject.CutCore(null, cuttingSurfToClone, out leftOvers, true, cuttingSurfParentColor);

			if (returnValue == booleanFailureType.Success)
				RegenMode = regenType.RegenAndCompile;

            return returnValue;
        }

        /// <summary>
        /// Core of the cut: builds the splitting surface, pairs section curves, creates shared
        /// vertices and edges, caps and split faces, and finally rebuilds this Brep from the first
        /// connected component.
        /// </summary>
        private booleanFailureType CutCore(Plane pln, Surface cuttingSurf, out Brep[] outLeftOvers, bool closed, Color? capColor)
        {
            Brep currentObj = this;

            var newShells = new List<Brep>();

            // Splitting plane creation
            Point3D min;
            Point3D max;

            // The cached face bounding box is recomputed, after a rebuild, on first use or when a
            // regeneration is pending.
            if (localMin is null || regenMode == regenType.RegenAndCompile)
            {
                Rebuild(0, true);
                ComputeFacesBoundingBox(out min, out max, true);
                localMin = min;
                localMax = max;
            }
            else
            {
                min = localMin;
                max = localMax;
            }

            Surface splittingSurf;

            // A plane cut uses a finite planar surface sized to the faces' bounding box.
            if (cuttingSurf is null)
                splittingSurf = Surface.CreatePlaneFor(pln, min, max);
            else
                splittingSurf = cuttingSurf;

            // paired back-and-forth vertex lookups...
            var vert2new = new Dictionary<int, int>();
            var new2vert = new Dictionary<int, int>();

            // Lookup method for vertexes
            var vertLookup = new Dictionary<int, Dictionary<double, int>>();

            var loops = new Dictionary<int, List<int>>();

            var newFaceLoops = new Dictionary<int, List<ICurve>>();

            var tol = currentObj.RebuildTolerance;

            // collect the intersection information
            Surface.SurfaceSplitState curvePerFace = new Surface.SurfaceSplitState();
            curvePerFace.paramSurf = splittingSurf;

            // The splitting surface is replaced by its reparametrized form, and the scale factors
            // are kept in the split state.
            Surface.Reparametrize(curvePerFace.paramSurf, out curvePerFace.XfactorPar, out curvePerFace.YfactorPar,out curvePerFace.ParSurf);
            splittingSurf = curvePerFace.ParSurf;

            ResetContourCurves(splittingSurf);

            // intCurves[i] (on a face of this Brep) and inners[i] (on the cutting surface) are
            // paired by index throughout the loop below.
            var boundsForEachCurve = ComputeSectionCurves(cuttingSurf, pln, false, out ICurve[] intCurves, out ICurve[] inners);

            // Set before any early return so that callers always receive an array.
            outLeftOvers = new Brep[0];

            if (intCurves is null || intCurves.Length == 0)
                return booleanFailureType.NotIntersecting;

            var currEdges = Edges.ToList();

            var currVertices = new List<Point3D>();
            var newEdges = new List<Edge>();            
            var newFaces = new List<Face>();

            // there can only be a maximum of this many nurbs curves -- usually much fewer
            var tangentNormalCurves = new List<TrimCurve>(inners.Length);

            // For each section curve, decides whether it feeds the cap (normals) and/or the split
            // of its face (tangents), and registers one shared edge for it.
            for (int i = 0; i < intCurves.Length; i++)
            {
                var boundsCurveContainsNormals = true;
                var boundsCurveContainsTangents = true;

                TrimCurve iCurve = (TrimCurve)inners[i];
                TrimCurve bCurve = (TrimCurve)intCurves[i];

                Surface.SurfaceSplitState faceSurf = new Surface.SurfaceSplitState();
                faceSurf.paramSurf = Faces[bCurve.FaceInfo.FaceIndex].Parametric[bCurve.FaceInfo.LoopIndex];

                Surface.Reparametrize(faceSurf.paramSurf, out faceSurf.XfactorPar, out faceSurf.YfactorPar, out faceSurf.ParSurf);
                bool contains = faceSurf.ParSurf.ContainsCurve(intCurves[i], out bool isTan, out int numContains, false);

                // Tangent-type and opposite-type contacts switch off both roles under the opposite
                // containment result: same-direction types when the face contains the curve
                // without tangency, opposite types when it contains it with tangency.
                if (iCurve.onTangentType == Face.tangentType.coplanar ||
                    iCurve.onTangentType == Face.tangentType.tangent ||
                    iCurve.onTangentType == Face.tangentType.coincident)
                {
                    if (contains && !isTan)
                    {
                        boundsCurveContainsTangents = false;
                        boundsCurveContainsNormals = false;
                    }
                }
                else if (iCurve.onTangentType == Face.tangentType.coplanarOpposite ||
                         iCurve.onTangentType == Face.tangentType.coincidentOpposite)
                {
                    if (contains & isTan)
                    {
                        boundsCurveContainsNormals = false;
                        boundsCurveContainsTangents = false;
                    }
                }

                var currCurve = bCurve.Edge;
                int curStart = -1;
                int curEnd = -1;

                Point3D iStart = currCurve.StartPoint;
                Point3D iEnd = currCurve.EndPoint;

                Vertex p1 = new Entities.Brep.Vertex(iStart.X, iStart.Y, iStart.Z);
                // An existing vertex is reused when FindTrimVertexIndex locates one; otherwise, on
                // -1, the point is appended to currVertices.
                curStart = FindTrimVertexIndex(p1, this, bCurve, currEdges, vertLookup, vert2new, currVertices, false);
                if (curStart == -1)
                {
                    curStart = currVertices.Count;
                    currVertices.Add(p1);
                }

                Vertex p2 = new Entities.Brep.Vertex(iEnd.X, iEnd.Y, iEnd.Z);
                curEnd = FindTrimVertexIndex(p2, this, bCurve, currEdges, vertLookup, vert2new, currVertices, false);
                if (curEnd == -1)
                {
                    curEnd = currVertices.Count;
                    currVertices.Add(p2);
                }

                var currEdge = new Brep.Edge(currCurve, curStart, curEnd);

                // This edge will disappear after the boolean op so it can be marked as coming from intersection operation. 
                bCurve.FromBooleanIntersection = true;
                // The count before adding shows whether AddOrReuseEdge appended a new edge or
                // reused an existing one.
                var edgeIndex = newEdges.Count;

                // The same edge index is written to the face-side curve, its edge curve and the
                // cutting-surface curve, so both sides of the cut share one edge.
                int newEdgeIndex = AddOrReuseEdge(currEdge, newEdges, null);
                ((ICurve)bCurve).EdgeIndex = newEdgeIndex;
                currEdge.Curve.EdgeIndex = newEdgeIndex;
                ((ICurve)iCurve).EdgeIndex = newEdgeIndex;
                
                // Only curves whose edge was newly appended go to the cap list, so a reused edge
                // is not capped twice.
                if (edgeIndex < newEdges.Count & boundsCurveContainsNormals)
                    tangentNormalCurves.Add(iCurve);
                

                // Curves kept for tangents are grouped by face index, giving the loops that split
                // each face later.
                if (boundsCurveContainsTangents)
                {
                    var faceIndex = bCurve.FaceInfo.FaceIndex;

                    if (!newFaceLoops.ContainsKey(faceIndex))
                        newFaceLoops.Add(faceIndex, new List<ICurve>());
                    
                    newFaceLoops[faceIndex].Add(bCurve);
                }
            }

            // Caps are built only when cap curves exist and closed is true.
            if (tangentNormalCurves.Count > 0 & closed)
            {
                Surface.SurfaceSplitState c2 = curvePerFace;

                var bitCurves = tangentNormalCurves.ToArray();

                // If cap building fails, a plane cut whose first bounds loop is open falls back to
                // one planar face made of that loop's edges, all oriented forward and coloured
                // with capColor; any other case fails.
                if (!BuildTrimmedFaces(c2, bitCurves, tol, currVertices, newEdges, newFaces, capColor))
                {
                    if (pln != null && !boundsForEachCurve[0].IsClosed)
                    {
                        var loopCrvs = boundsForEachCurve[0].GetIndividualCurves();
                        Brep.OrientedEdge[] orientedEdges = new Brep.OrientedEdge[loopCrvs.Length];

                        for (int k = 0; k < loopCrvs.Length; k++)
                            orientedEdges[k] = new Brep.OrientedEdge(loopCrvs[k].EdgeIndex,true);

                        var face = new Brep.Face(new PlanarSurf((Plane)pln.Clone(), newFaces.Count), new Brep.Loop(orientedEdges, false), true, null, null);
                        face.Color = capColor;
                        newFaces.Add(face);
                    }
                    else
                        return booleanFailureType.Failed;
                }
            }

            // The split edges are added before the faces are split below.
            AddSplitEdges(vertLookup, currEdges, loops, false);

            try
            {
                // Each face with an entry in newFaceLoops is marked visited, and those with at
                // least one loop are split; the first split failure aborts the cut.
                for (int faceIndex = 0; faceIndex < Faces.Length; faceIndex++)
                {
                    if (newFaceLoops.ContainsKey(faceIndex))
                    {
                        Faces[faceIndex].Visited = true;
                        if (newFaceLoops[faceIndex].Count > 0)
                        {
                            if (!AddSplitFaces(this, faceIndex, currEdges, loops, new2vert, vert2new, newFaceLoops, newEdges, currVertices, newFaces, null, null, null, false))
                                return booleanFailureType.Failed;
                        }
                    }
                }
            }
            catch (EyeshotException)
            {
                throw;
            }

            // A Brep is assembled only when vertices, edges and faces were all produced, and it is
            // split into connected components.
            if (currVertices.Count > 0 && newEdges.Count > 0 && newFaces.Count > 0)
            {
                // The cut brep can then be used for another cutting plane or saved to a model.
                Brep[] BrepNew = SplitIntoComponents(new Brep(currVertices.ToArray(), newEdges.ToArray(), newFaces.ToArray(), null, 0.001));

                // A null component list means the assembly failed.
                if (BrepNew is null)
                    return booleanFailureType.Failed;

                // The first component becomes this Brep's topology; the remaining components are
                // returned as leftovers carrying this Brep's attributes.
                SetTopology(BrepNew[0].Vertices, BrepNew[0].Edges, BrepNew[0].Faces, BrepNew[0].Inners);
                
                newShells = BrepNew.ToList();
                newShells.RemoveAt(0);
                outLeftOvers = newShells.ToArray();

                foreach (Brep b in outLeftOvers)
					b.CopyAttributes(this);

                RegenMode = regenType.RegenAndCompile;

                return booleanFailureType.Success;

            }

            // Reached when no usable vertices, edges or faces resulted from the cut.
            return booleanFailureType.NotIntersecting;
        }

		/// <summary>
		/// For a given face subdivide the Brep on a contour.
		/// </summary>
		/// <param name="faceIndex">Index of the face to be subdivided.</param>
		/// <param name="contours">Curves contour to base cut on.</param>
		/// <returns>A boolean failure type detailing the most common boolean issues that can crop up with parametric data. </returns>
		public booleanFailureType SubdivideBy(int faceIndex, IList<ICurve> contours)
		{
			// Delegates to the face, passing this Brep, and marks the entity for regeneration only
			// on success.
			var result = Faces[faceIndex].SubdivideBy(contours, this);

			if (result == booleanFailureType.Success)
				RegenMode = regenType.RegenAndCompile;

			return result;
		}

		/// <summary>
		/// Plane variant of the face subdivision; it also regenerates only on success.
		/// </summary>
		public booleanFailureType SubdivideBy(int faceIndex, Plane plane)
		{
			var result = Faces[faceIndex].SubdivideBy(plane, this);

			if (result == booleanFailureType.Success)
				RegenMode = regenType.RegenAndCompile;

			return result;
		}
	}
}
