using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
using MIConvexHull;
using System;
using System.Collections.Generic;
using System.Linq;
#if NETCORE
#endif

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// A Brep (Boundary representation) stores a three-dimensional model in terms of its edges, faces and vertices.
	/// </summary>
	public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
	{
		#region Loft

		/// <summary>
		/// Creates a Brep loft from an array of curves.
		/// </summary>
		/// <param name="curveList">List of curves to be contemporarily passing through. All curves must either be open or closed.</param>
		/// <returns> Brep loft</returns>
		public static Brep Loft(params ICurve[] curveList)
		{
			return Loft(curveList, 3, true, true, true, 0);
		}

		#endregion

		#region Ruled

		private static void AddRevolutionSector(ICurve curve, bool closed, int index, int count, double angle, Vector3D axis, Point3D center, int firstVertexIndex, int firstEdgeIndex, ref List<Point3D> vertices, ref List<Edge> edges, ref List<Face> faces, ref OrientedEdge[] bEdges, ref OrientedEdge[] tEdges)
		{
			bool mergeStart;
			int mergeEnd;

			bool revolveCheck = Math.Abs(angle % (Math.PI * 2)) < 1e-6;
			bool isLast = index == count - 1;

			Segment3D axV = new Segment3D(center, center + axis);
			double arcLength;
			Vector3D radial = curve.GetNurbsForm().ComputeMaxDeviationDirection(axV, out arcLength);
			Vector3D cross = Vector3D.Cross(axis, radial);
			Point3D ccP = curve.StartPoint.ProjectTo(axV);
			double d1 = Point3D.Distance(ccP, curve.StartPoint);
			bool cs = d1 < 1e-6;
			Point3D ccP1 = curve.EndPoint.ProjectTo(axV);
			double d2 = Point3D.Distance(ccP1, curve.EndPoint);
			bool ce = d2 < 1e-6;

			int indexV0;
			Point3D startPoint, endPoint;
			int startHalfEdgeIndex, startFullEdgeIndex, endFullEdgeIndex, endHalfEdgeIndex, lowAngle;
			Entity crv;

			bool fullCircleMerge = false;
			bool isRichting = false;
			mergeStart = false;

			if (devDept.Geometry.UtilityEx.IsLine(curve))
			{
				Vector3D cAxis = curve.StartTangent;
				isRichting = Vector3D.AreOrthogonal(cAxis, axis) && Vector3D.AreParallel(cAxis, radial);
				if (isRichting)
					mergeStart = Vector3D.AreOpposite(radial, cAxis);

				fullCircleMerge = cs && ce;
			}

			startFullEdgeIndex = -1;
			indexV0 = -1;
			startHalfEdgeIndex = -1;
			endFullEdgeIndex = -1;

			startPoint = (Point3D)curve.StartPoint.Clone();
			endPoint = (Point3D)curve.EndPoint.Clone();

			indexV0 = vertices.Count;
			if (!(cs && isRichting && revolveCheck))
				vertices.Add((Point3D)new Vertex(startPoint.X, startPoint.Y, startPoint.Z));
			startFullEdgeIndex = indexV0;

			if (!revolveCheck && !cs)
			{
				startFullEdgeIndex = vertices.Count;
				startPoint.TransformBy(new Rotation(angle, axis, center));
				vertices.Add((Point3D)new Vertex(startPoint.X, startPoint.Y, startPoint.Z));
			}

			startHalfEdgeIndex = startFullEdgeIndex + 1;
			if (!(revolveCheck && ce && isRichting) && !closed && isLast)
			{
				startHalfEdgeIndex = vertices.Count;
				vertices.Add((Point3D)new Vertex(endPoint.X, endPoint.Y, endPoint.Z));
			}
			else if (isLast)
				startHalfEdgeIndex = firstVertexIndex;

			endFullEdgeIndex = (revolveCheck || ce) ? startHalfEdgeIndex : startHalfEdgeIndex + 1;

			if (!revolveCheck && !ce && !closed && isLast)
			{
				endFullEdgeIndex = vertices.Count;
				endPoint.TransformBy(new Rotation(angle, axis, center));
				vertices.Add((Point3D)new Vertex(endPoint.X, endPoint.Y, endPoint.Z));
			}

			endHalfEdgeIndex = -1;
			int highAngle = -1;
			lowAngle = -1;
			mergeEnd = -1;
			crv = (Entity)curve.Clone();

			Arc crvLine;
			if (!cs)
			{
				lowAngle = edges.Count;
				crvLine = new Arc(new Plane(ccP, radial, cross), ccP, d1, (Point3D)vertices[indexV0].Clone(), (Point3D)vertices[startFullEdgeIndex].Clone(), false);
				edges.Add(new Edge(crvLine, indexV0, startFullEdgeIndex));
			}

			if (!(revolveCheck && isRichting))
			{
				endHalfEdgeIndex = edges.Count;

				edges.Add(new Edge((ICurve)crv.Clone(), indexV0, startHalfEdgeIndex));
			}

			highAngle = endHalfEdgeIndex;

			if (!revolveCheck && !fullCircleMerge)
			{
				highAngle = edges.Count;
				crv.TransformBy(new Rotation(angle, axis, center));
				edges.Add(new Edge((ICurve)crv.Clone(), startFullEdgeIndex, endFullEdgeIndex));
			}

			if (!closed && isLast && !ce)
			{
				Arc crvLine2;
				crvLine2 = new Arc(new Plane(ccP1, radial, cross), ccP1, d2, (Point3D)vertices[startHalfEdgeIndex].Clone(), (Point3D)vertices[endFullEdgeIndex].Clone(), false);
				mergeEnd = edges.Count;
				edges.Add(new Edge(crvLine2, startHalfEdgeIndex, endFullEdgeIndex));
			}
			else if (closed && isLast && !ce)
				mergeEnd = firstEdgeIndex;
			else if (!isLast && !ce)
				mergeEnd = edges.Count;

			//Loop
			List<OrientedEdge> orientedEdges = new List<OrientedEdge>(1);
			List<OrientedEdge> secOrientedEdges = new List<OrientedEdge>(1);
			if (revolveCheck && isRichting)
			{
				if (mergeStart)
				{
					orientedEdges.Add(new OrientedEdge(lowAngle, true));
					if (mergeEnd != -1)
						secOrientedEdges.Add(new OrientedEdge(mergeEnd, false));
				}
				else
				{
					orientedEdges.Add(new OrientedEdge(mergeEnd, false));
					if (lowAngle != -1)
						secOrientedEdges.Add(new OrientedEdge(lowAngle, true));
				}
			}
			else
			{
				orientedEdges = new List<OrientedEdge>(4);
				if (lowAngle != -1)
					orientedEdges.Add(new OrientedEdge(lowAngle, true));
				if (highAngle != -1)
					orientedEdges.Add(new OrientedEdge(highAngle, true));
				if (mergeEnd != -1)
					orientedEdges.Add(new OrientedEdge(mergeEnd, false));
				if (endHalfEdgeIndex != -1)
					orientedEdges.Add(new OrientedEdge(endHalfEdgeIndex, false));
			}

			bEdges[index] = new OrientedEdge(endHalfEdgeIndex, true);
			tEdges[index] = new OrientedEdge(highAngle, true);

			if (fullCircleMerge)
				return;

			//Faces
			AnalyticSurf crvSurface = null;
			Plane crvPlane = new Plane(center, radial, axis);
			if (curve.IsInPlane(crvPlane, arcLength * Utility.ArcLengthShrink) && isRichting)
			{
				Vector3D n = (mergeStart ? axis : axis * -1.0);
				crvSurface = new PlanarSurf(curve.StartPoint, n, radial, 0);
			}
			else
			{
				Surface[] surfaceArray = curve.GetNurbsForm().RevolveAsSurface(0.0, angle, axis, center);

				if (surfaceArray.Length > 0)
				{
					if (surfaceArray[0] is RevolvedSurface revS)
						crvSurface = new RevolvedSurf((Point3D)revS.Center.Clone(), (Vector3D)revS.Axis.Clone(), (Vector3D)revS.Plane.AxisX.Clone(), (ICurve)revS.Generatrix.Clone(), 0);
					else
						crvSurface = surfaceArray[0].GetAnalyticSurface();
				}
			}

			if (crvSurface != null)
			{
				Loop[] loops;
				if (secOrientedEdges.Count != 0)
				{
					loops = new Loop[2] { new Loop(orientedEdges.ToArray()), new Loop(secOrientedEdges.ToArray()) };
				}
				else
				{
					loops = new Loop[1] { new Loop(orientedEdges.ToArray()) };
				}
				Face crvFace = new Face(crvSurface, loops, true);
				faces.Add(crvFace);
			}
		}

		/// <summary>
		/// Creates a Brep ruled solid between two surfaces.
		/// </summary>
		/// <param name="bottom">Surface.</param>
		/// <param name="top">Surface.</param>
		/// <param name="tolerance">Tolerance used to check if contours and vertices are coincident.</param>
		/// <returns>Brep representing ruled surface/solid between specified surfaces.</returns>
		/// <remarks>
		/// <para>
		/// Both surfaces need the same number of trimming contours, each made of the same number of curves, and need to be closed the same way in every direction.
		/// </para>
		/// </remarks>
		public static Brep Ruled(Surface bottom, Surface top, double tolerance = 0)
		{
			if (tolerance == 0)
			{
				tolerance = 0;
			}

			if (bottom.Trimming.ContourList.Count != top.Trimming.ContourList.Count)
				throw new EyeshotException(devDept.Eyeshot.Control.Localization.GetString("inAtLeastOneTheSelectSurfaceDoNot", devDept.Eyeshot.Control.Localization.UsedCulture));

			if (bottom.IsClosedU != top.IsClosedU || bottom.IsClosedV != top.IsClosedV)
				throw new EyeshotException(devDept.Eyeshot.Control.Localization.GetString("surfacesNeedToBeClosedInTheSameWay", devDept.Eyeshot.Control.Localization.UsedCulture));

			// Obtaining surfaces contours
			#region Obtaining surfaces contours

			ICurve[] bottomContour;

			bottomContour = bottom.Trimming.ContourList[0].GetIndividualCurves();

			ICurve[] topContour;
			topContour = top.Trimming.ContourList[0].GetIndividualCurves();

			List<ICurve> bottomContourCurves = new List<ICurve>(bottomContour.Length);
			List<ICurve> topContourCurves = new List<ICurve>(bottomContour.Length);

			if (bottomContour.Length != topContour.Length)
				throw new EyeshotException(devDept.Eyeshot.Control.Localization.GetString("topAndBottomOuterContourMustHaveTheSameNumberOfEntities", devDept.Eyeshot.Control.Localization.UsedCulture));

			List<ICurve[]> bInnerContours = new List<ICurve[]>(bottom.Trimming.ContourList.Count - 1);
			List<ICurve[]> tInnerContours = new List<ICurve[]>(top.Trimming.ContourList.Count - 1);

			double bCV;
			TrimCurve bottomCurve;
			TrimCurve topCurve;

			// Checking both surfaces start/end points for vertices coincidences
			Dictionary<double, int> selectedStart = new Dictionary<double, int>();
			Dictionary<int, int> vertCoincidence = new Dictionary<int, int>();
			for (int i = 0; i < bottomContour.Length; i++)
			{
				bottomCurve = (TrimCurve)bottomContour[i];
				topCurve = (TrimCurve)topContour[i];

				if (bottom.IsClosedU && bottom.IsOnSeamU(bottomCurve.Edge, 0.0))
				{
					double bStart = Math.Round(bottomCurve.StartPoint.Y, 9);
					bCV = Math.Round(bottomCurve.EndPoint.Y, 9);

					if (!selectedStart.ContainsKey(bCV))
					{
						selectedStart.Add(bStart, i);
					}
					else //Match with other curve
					{
						double selU = bottomContour[selectedStart[bCV]].StartPoint.X;
						double currU = bottomContour[i].StartPoint.X;

						//Different closing point
						if (Utility.AreEqual(selU, bottom.DomainU.Low, bottom.DomainU.Length))
						{
							if (Utility.AreEqual(currU, bottom.DomainU.High, bottom.DomainU.Length))
							{
								if (!Utility.AreEqual(topContour[i].StartPoint.X, top.DomainU.High, top.DomainU.Length) || !Utility.AreEqual(topContour[i].StartPoint.Y, topContour[selectedStart[bCV]].EndPoint.Y, top.DomainV.Length))
									throw new EyeshotException(devDept.Eyeshot.Control.Localization.GetString("contourCurvesDoNotMatch", devDept.Eyeshot.Control.Localization.UsedCulture));

								vertCoincidence.Add(selectedStart[bCV], i);
								selectedStart.Remove(bCV);
							}
							else if (Utility.AreEqual(currU, bottom.DomainU.Low, bottom.DomainU.Length))
							{
								selectedStart.Add(bStart, i);
							}
						}
						else if (Utility.AreEqual(selU, bottom.DomainU.High, bottom.DomainU.Length))
						{
							if (Utility.AreEqual(currU, bottom.DomainU.Low, bottom.DomainU.Length))
							{
								if (!Utility.AreEqual(topContour[i].StartPoint.X, top.DomainU.Low, top.DomainU.Length) || !Utility.AreEqual(topContour[i].StartPoint.Y, topContour[selectedStart[bCV]].EndPoint.Y, top.DomainV.Length))
									throw new EyeshotException(devDept.Eyeshot.Control.Localization.GetString("contourCurvesDoNotMatch", devDept.Eyeshot.Control.Localization.UsedCulture));

								vertCoincidence.Add(i, selectedStart[bCV]);
								selectedStart.Remove(bCV);
							}
							else if (Utility.AreEqual(currU, bottom.DomainU.High, bottom.DomainU.Length))
							{
								selectedStart.Add(bStart, i);
							}
						}
					}
				}
				else if (bottom.IsClosedV && bottom.IsOnSeamV(bottomCurve.Edge, 0.0))
				{
					double bStart = Math.Round(bottomCurve.StartPoint.X, 9);
					double bEnd = Math.Round(bottomCurve.EndPoint.X, 9);

					if (!selectedStart.ContainsKey(bEnd))
					{
						selectedStart.Add(bStart, i);
					}
					else //Match with other curve
					{
						double selV = bottomContour[selectedStart[bEnd]].StartPoint.Y;
						double currV = bottomContour[i].StartPoint.Y;

						//Different closing point
						if (Utility.AreEqual(selV, bottom.DomainV.Low, bottom.DomainV.Length))
						{
							if (Utility.AreEqual(currV, bottom.DomainV.High, bottom.DomainV.Length))
							{
								if (!Utility.AreEqual(topContour[i].StartPoint.Y, top.DomainV.High, top.DomainV.Length) || !Utility.AreEqual(topContour[i].StartPoint.X, topContour[selectedStart[bEnd]].EndPoint.X, top.DomainU.Length))
									throw new EyeshotException(devDept.Eyeshot.Control.Localization.GetString("contourCurvesDoNotMatch", devDept.Eyeshot.Control.Localization.UsedCulture));

								vertCoincidence.Add(selectedStart[bEnd], i);
								selectedStart.Remove(bEnd);
							}
							else if (Utility.AreEqual(currV, bottom.DomainV.Low, bottom.DomainV.Length))
							{
								selectedStart.Add(bStart, i);
							}
						}
						else if (Utility.AreEqual(selV, bottom.DomainV.High, bottom.DomainV.Length))
						{
							if (Utility.AreEqual(currV, bottom.DomainV.Low, bottom.DomainV.Length))
							{
								if (!Utility.AreEqual(topContour[i].StartPoint.Y, top.DomainV.Low, top.DomainV.Length) || !Utility.AreEqual(topContour[i].StartPoint.X, topContour[selectedStart[bEnd]].EndPoint.X, top.DomainU.Length))
									throw new EyeshotException(devDept.Eyeshot.Control.Localization.GetString("contourCurvesDoNotMatch", devDept.Eyeshot.Control.Localization.UsedCulture));

								vertCoincidence.Add(i, selectedStart[bEnd]);
								selectedStart.Remove(bEnd);
							}
							else if (Utility.AreEqual(currV, bottom.DomainV.High, bottom.DomainV.Length))
							{
								selectedStart.Add(bStart, i);
							}
						}
					}
				}

				bottomContourCurves.Add(bottomCurve.Edge);
				topContourCurves.Add(topCurve.Edge);
			}

			// Checking inner contours coincidences
			if (bottom.Trimming.ContourList.Count > 1)
			{
				for (int i = 1; i < bottom.Trimming.ContourList.Count; i++)
				{
					ICurve[] bInnerCurves = bottom.Trimming.ContourList[i].GetIndividualCurves();
					bInnerContours.Add(new ICurve[bInnerCurves.Length]);

					ICurve[] tInnerCurves = top.Trimming.ContourList[i].GetIndividualCurves();
					tInnerContours.Add(new ICurve[tInnerCurves.Length]);

					if (bInnerCurves.Length != tInnerCurves.Length)
						throw new EyeshotException(devDept.Eyeshot.Control.Localization.GetString("topAndBottomInnerContoursNumMustBeTheSame", devDept.Eyeshot.Control.Localization.UsedCulture));

					for (int j = 0; j < bInnerCurves.Length; j++)
					{
						bottomCurve = (TrimCurve)bInnerCurves[j];
						bInnerContours[bInnerContours.Count - 1][j] = bottomCurve.Edge;

						topCurve = (TrimCurve)tInnerCurves[j];
						tInnerContours[tInnerContours.Count - 1][j] = topCurve.Edge;
					}
				}
			}

			#endregion

			// Creating bottom/top surfaces edges and faces
			Point3D[] vertices;
			List<Edge> edges;
			List<Face> faces;
			Loop[] bLoops, tLoops;
			BuildRuledTopology(bottomContourCurves.ToArray(), bInnerContours.ToArray(), topContourCurves.ToArray(), tInnerContours.ToArray(), out vertices, out edges, out faces, out bLoops, out tLoops, vertCoincidence);

			AnalyticSurf bAnalyticSurfDestination = bottom.GetAnalyticSurface();
			bool bRevSr = false;
			ToggleOrientationIfReversed(bottom, bAnalyticSurfDestination, ref bRevSr);
			faces.Add(new Face(bAnalyticSurfDestination, bLoops, bRevSr));

			AnalyticSurf tAnalyticSurfDestination = top.GetAnalyticSurface();
			bRevSr = true;
			ToggleOrientationIfReversed(top, tAnalyticSurfDestination, ref bRevSr);
			faces.Add(new Face(tAnalyticSurfDestination, tLoops, bRevSr));

			#region Brep result

			return new Brep(vertices, edges.ToArray(), faces.ToArray(), null, tolerance);

			#endregion

		}

		#endregion

		#region BuildRuledTopology

		private static void BuildRuledTopology(ICurve[] bottomContourCurves, ICurve[][] bInnerContours, ICurve[] topContourCurves, ICurve[][] tInnerContours, out Point3D[] vertices, out List<Edge> edges, out List<Face> faces, out Loop[] bLoops, out Loop[] tLoops, Dictionary<int, int> vertCoincidence)
		{
			int bottomCountDef = bottomContourCurves.Length;

			int innConCount = 0;
			for (int i = 0; i < bInnerContours.Length; i++)
				innConCount += bInnerContours[i].Length;

			int facesDefinedCount = (bottomCountDef - (2 * vertCoincidence.Count) + innConCount);
			vertices = new Point3D[facesDefinedCount * 2];
			edges = new List<Edge>(facesDefinedCount * 3);

			OrientedEdge[] bottomOrientedEdge = new OrientedEdge[bottomCountDef];
			List<OrientedEdge> topOrientedEdge = new List<OrientedEdge>(bottomCountDef);
			List<OrientedEdge>[] topOrientedEdgeFaces = new List<OrientedEdge>[bottomCountDef];

			int verticesDefined = 0;

			// Adding edges and vertices coincidence in the curves closing
			foreach (KeyValuePair<int, int> item in vertCoincidence)
			{
				ICurve bottomSel = (ICurve)bottomContourCurves[item.Key].Clone();
				ICurve topSel = (ICurve)topContourCurves[item.Key].Clone();

				vertices[verticesDefined] = new Vertex(((Point3D)bottomSel.StartPoint.Clone()).ToArray());
				verticesDefined++;
				vertices[verticesDefined] = new Vertex(((Point3D)topSel.StartPoint.Clone()).ToArray());
				verticesDefined++;

				vertices[verticesDefined] = new Vertex(((Point3D)bottomSel.EndPoint.Clone()).ToArray());
				verticesDefined++;
				vertices[verticesDefined] = new Vertex(((Point3D)topSel.EndPoint.Clone()).ToArray());
				verticesDefined++;

				edges.Add(new Edge(bottomSel, verticesDefined - 4, verticesDefined - 2));
				bottomSel.EdgeIndex = edges.Count - 1;
				bottomContourCurves[item.Key].EdgeIndex = edges.Count - 1;
				bottomContourCurves[item.Value].EdgeIndex = edges.Count - 1;

				edges.Add(new Edge(topSel, verticesDefined - 3, verticesDefined - 1));
				topSel.EdgeIndex = edges.Count - 1;
				topContourCurves[item.Key].EdgeIndex = edges.Count - 1;
				topContourCurves[item.Value].EdgeIndex = edges.Count - 1;
			}

			int edgesCountAfterClose = edges.Count;
			int edgesDefinedInLoop = edgesCountAfterClose;

			bool contourCloses = false, contourStartCloses = false;
			for (int i = 0; i < bottomCountDef; i++)
			{
				ICurve bottomCurve = (ICurve)bottomContourCurves[i].Clone();
				ICurve topCurve = (ICurve)topContourCurves[i].Clone();

				int bottomStartVertexIndex = -1, bottomEndVertexIndex = -1, topStartVertexIndex = -1, topEndVertexIndex = -1;
				int previousIndex = i - 1;
				if (i == 0)
				{
					contourStartCloses = vertCoincidence.ContainsKey(bottomCountDef - 1);
					bool contourStartClosesVal = vertCoincidence.ContainsValue(bottomCountDef - 1);
					contourCloses = contourStartCloses || contourStartClosesVal;
					previousIndex = bottomCountDef - 1;
				}

				bool contourSegClose = vertCoincidence.ContainsKey(i), contourSegCloseVal = vertCoincidence.ContainsValue(i), segCloses = contourSegClose || contourSegCloseVal;
				bool nextSegClose = false, nextSegCloseVal = false, nextSegmentCloses = false;
				if (i < bottomCountDef - 1)
				{
					nextSegClose = vertCoincidence.ContainsKey(i + 1);
					nextSegCloseVal = vertCoincidence.ContainsValue(i + 1);
					nextSegmentCloses = nextSegClose || nextSegCloseVal;
				}

				// Define bottom and top start/end vertices and loop oriented edges only in not coincidence vertices
				if (!segCloses)
				{
					if (!contourCloses)
					{
						vertices[verticesDefined] = new Vertex(((Point3D)bottomCurve.StartPoint.Clone()).ToArray());
						verticesDefined++;
						vertices[verticesDefined] = new Vertex(((Point3D)topCurve.StartPoint.Clone()).ToArray());
						verticesDefined++;

						bottomStartVertexIndex = verticesDefined - 2;
						topStartVertexIndex = verticesDefined - 1;

						if (i > 0)
						{
							edges[bottomContourCurves[previousIndex].EdgeIndex].EndPointIndex = bottomStartVertexIndex;
							edges[topContourCurves[previousIndex].EdgeIndex].EndPointIndex = topStartVertexIndex;
						}
					}
					else
					{
						if (contourStartCloses)
						{
							bottomStartVertexIndex = edges[bottomContourCurves[previousIndex].EdgeIndex].EndPointIndex;
							topStartVertexIndex = edges[topContourCurves[previousIndex].EdgeIndex].EndPointIndex;
						}
						else
						{
							bottomStartVertexIndex = edges[bottomContourCurves[previousIndex].EdgeIndex].StartPointIndex;
							topStartVertexIndex = edges[topContourCurves[previousIndex].EdgeIndex].StartPointIndex;
						}
					}

					if (nextSegmentCloses)
					{
						if (nextSegClose)
						{
							bottomEndVertexIndex = edges[bottomContourCurves[i + 1].EdgeIndex].StartPointIndex;
							topEndVertexIndex = edges[topContourCurves[i + 1].EdgeIndex].StartPointIndex;
						}
						else
						{
							bottomEndVertexIndex = edges[bottomContourCurves[i + 1].EdgeIndex].EndPointIndex;
							topEndVertexIndex = edges[topContourCurves[i + 1].EdgeIndex].EndPointIndex;
						}
					}

					if (i == bottomCountDef - 1)
					{
						if (bottomCountDef <= 1)
						{
							bottomEndVertexIndex = bottomStartVertexIndex;
							topEndVertexIndex = topStartVertexIndex;
						}
						else
						{
							bottomEndVertexIndex = edges[bottomContourCurves[0].EdgeIndex].StartPointIndex;
							topEndVertexIndex = edges[topContourCurves[0].EdgeIndex].StartPointIndex;
						}
					}

					int edgeLineIndex = 0, topEdgeLIneIndex = 0, topTopEdge = 0;

					// Index edges numbers
					edgesDefinedInLoop += 1;
					if (!topCurve.IsPoint)
					{
						edgeLineIndex = edgesDefinedInLoop;
						edgesDefinedInLoop += 1;
					}

					topTopEdge = edgesDefinedInLoop;

					edgesDefinedInLoop += 1;
					topEdgeLIneIndex = (i + 1 == bottomCountDef) ? (topCurve.IsPoint ? edgesCountAfterClose + 1 : edgesCountAfterClose + 2) : edgesDefinedInLoop + 2;

					edges.Add(new Edge(bottomCurve, bottomStartVertexIndex, bottomEndVertexIndex));
					int edgeIndex = edges.Count - 1;

					bottomOrientedEdge[i] = new OrientedEdge(edgeIndex, true);
					bottomContourCurves[i].EdgeIndex = edgeIndex;
					bottomCurve.EdgeIndex = edgeIndex;

					if (!topCurve.IsPoint)
					{
						edges.Add(new Edge(topCurve, topStartVertexIndex, topEndVertexIndex));
						edgeLineIndex = edges.Count - 1;

						topOrientedEdge.Add(new OrientedEdge(edgeLineIndex, true));
						topContourCurves[i].EdgeIndex = edgeLineIndex;
						topCurve.EdgeIndex = edgeLineIndex;
					}

					bool bEdgeLine = false;
					if (contourCloses)
					{
						int bSIV = bottomStartVertexIndex, tSIV = topStartVertexIndex;
						for (int k = edgesCountAfterClose; k < edges.Count; k++)
						{
							if (edges[k].StartPointIndex == bSIV && edges[k].EndPointIndex == tSIV)
							{
								bEdgeLine = true;
								topTopEdge = k;
								break;
							}
						}
					}

					if (!bEdgeLine)
					{
						Line bottomLine = new Line((Point3D)bottomCurve.StartPoint.Clone(), (Point3D)topCurve.StartPoint.Clone());
						edges.Add(new Edge(bottomLine, bottomStartVertexIndex, topStartVertexIndex));
						topTopEdge = edges.Count - 1;
					}

					bEdgeLine = false;
					if (nextSegmentCloses)
					{
						int bEIV = bottomEndVertexIndex, tEIV = topEndVertexIndex;
						for (int k = edgesCountAfterClose; k < edges.Count; k++)
						{
							if (edges[k].StartPointIndex == bEIV && edges[k].EndPointIndex == tEIV)
							{
								bEdgeLine = true;
								topEdgeLIneIndex = k;
								break;
							}
						}

						if (!bEdgeLine)
						{
							Line bottomLine = new Line((Point3D)bottomCurve.EndPoint.Clone(), (Point3D)topCurve.EndPoint.Clone());
							edges.Add(new Edge(bottomLine, bEIV, tEIV));
							topEdgeLIneIndex = edges.Count - 1;
						}
					}

					topOrientedEdgeFaces[i] = new List<OrientedEdge>(4);
					topOrientedEdgeFaces[i].Add(new OrientedEdge(edgeIndex, true));
					topOrientedEdgeFaces[i].Add(new OrientedEdge(topEdgeLIneIndex, true));
					if (!topCurve.IsPoint)
						topOrientedEdgeFaces[i].Add(new OrientedEdge(edgeLineIndex, false));
					topOrientedEdgeFaces[i].Add(new OrientedEdge(topTopEdge, false));
				}
				else
				{
					bottomOrientedEdge[i] = new OrientedEdge(bottomContourCurves[i].EdgeIndex, contourSegClose);
					topOrientedEdge.Add(new OrientedEdge(topContourCurves[i].EdgeIndex, contourSegClose));
				}

				contourStartCloses = contourSegClose;
				contourCloses = segCloses;
			}

			edgesCountAfterClose = edges.Count;
			OrientedEdge[][] bInnerOrientedEdge = new OrientedEdge[bInnerContours.Length][];
			List<OrientedEdge>[] tInnerOrientedEdge = new List<OrientedEdge>[tInnerContours.Length];
			List<OrientedEdge>[][] bInnerOrientedEdgeListArray = new List<OrientedEdge>[bInnerContours.Length][];
			for (int i = 0; i < bInnerContours.Length; i++)
			{
				int bInnerCurvesLength = bInnerContours[i].Length;
				bInnerOrientedEdge[i] = new OrientedEdge[bInnerCurvesLength];
				tInnerOrientedEdge[i] = new List<OrientedEdge>(bInnerCurvesLength);
				bInnerOrientedEdgeListArray[i] = new List<OrientedEdge>[bInnerCurvesLength];

				int nextOrientIndexF = edgesCountAfterClose;
				int nextIndexVertF = verticesDefined;

				for (int j = 0; j < bInnerCurvesLength; j++)
				{
					ICurve bottomCurve = (ICurve)bInnerContours[i][j].Clone();
					ICurve topCurve = (ICurve)tInnerContours[i][j].Clone();

					vertices[verticesDefined] = new Vertex(((Point3D)bottomCurve.StartPoint.Clone()).ToArray());
					verticesDefined++;

					vertices[verticesDefined] = new Vertex(((Point3D)topCurve.StartPoint.Clone()).ToArray());
					verticesDefined++;

					int bInnerEdgeIndex = edgesCountAfterClose;
					edgesCountAfterClose++;

					int bInnerTopEdge = 0;
					if (!topCurve.IsPoint)
					{
						bInnerTopEdge = edgesCountAfterClose;
						edgesCountAfterClose++;
					}
					int bInnerSideEdge = edgesCountAfterClose;
					edgesCountAfterClose++;

					int orientIndex = (j + 1 == bInnerCurvesLength) ? (topCurve.IsPoint ? nextOrientIndexF + 1 : nextOrientIndexF + 2) : edgesCountAfterClose + 2;

					bInnerOrientedEdge[i][j] = new OrientedEdge(bInnerEdgeIndex, true);
					edges.Add(new Edge(bottomCurve, verticesDefined - 2, (j == bInnerCurvesLength - 1 ? nextIndexVertF : verticesDefined)));

					if (!topCurve.IsPoint)
					{
						tInnerOrientedEdge[i].Add(new OrientedEdge(bInnerTopEdge, true));
						edges.Add(new Edge(topCurve, verticesDefined - 1, (j == bInnerCurvesLength - 1 ? nextIndexVertF + 1 : verticesDefined + 1)));
					}

					Line bSide = new Line((Point3D)bottomCurve.StartPoint.Clone(), (Point3D)topCurve.StartPoint.Clone());
					edges.Add(new Edge(bSide, verticesDefined - 2, verticesDefined - 1));

					bInnerOrientedEdgeListArray[i][j] = new List<OrientedEdge>(4);
					bInnerOrientedEdgeListArray[i][j].Add(new OrientedEdge(bInnerEdgeIndex, true));
					bInnerOrientedEdgeListArray[i][j].Add(new OrientedEdge(orientIndex, true));
					if (!topCurve.IsPoint)
						bInnerOrientedEdgeListArray[i][j].Add(new OrientedEdge(bInnerTopEdge, false));
					bInnerOrientedEdgeListArray[i][j].Add(new OrientedEdge(bInnerSideEdge, false));
				}
			}

			faces = new List<Face>(facesDefinedCount + 2);

			// Creating outer contour ruled faces
			for (int i = 0; i < bottomContourCurves.Length; i++)
			{
				bool selectedCont = vertCoincidence.ContainsKey(i), selectedContVal = vertCoincidence.ContainsValue(i);
				if (!(selectedCont || selectedContVal))
				{
					Surface crvSurface = Surface.Ruled(bottomContourCurves[i], topContourCurves[i]);
					Surface promoted = crvSurface.Promote();
					if (promoted != null)
					{
						crvSurface = promoted;
					}
					Face crvFace = new Face(crvSurface.GetAnalyticSurface(), new Loop(topOrientedEdgeFaces[i].ToArray()), true);
					faces.Add(crvFace);
				}
			}

			// Creating inner contours ruled faces
			for (int i = 0; i < bInnerContours.Length; i++)
			{
				for (int j = 0; j < bInnerContours[i].Length; j++)
				{
					Surface crvSurface = Surface.Ruled(bInnerContours[i][j], tInnerContours[i][j]);
					Surface promoted = crvSurface.Promote();
					if (promoted != null)
					{
						crvSurface = promoted;

					}
					AnalyticSurf asurf = crvSurface.GetAnalyticSurface();
					faces.Add(new Face(asurf, new Loop(bInnerOrientedEdgeListArray[i][j].ToArray()), true));
				}
			}

			bLoops = new Loop[bInnerContours.Length + 1];
			tLoops = new Loop[bInnerContours.Length + 1];

			// Bottom and top surface loops
			for (int i = 0; i < bInnerContours.Length + 1; i++)
			{
				bLoops[i] = (i == 0) ? new Loop(bottomOrientedEdge, false) : new Loop(bInnerOrientedEdge[i - 1], false);
				tLoops[i] = (i == 0) ? new Loop(topOrientedEdge.ToArray()) : new Loop(tInnerOrientedEdge[i - 1].ToArray());
			}
		}

		#endregion

	}
}
