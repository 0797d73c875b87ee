/*
 * Computes a tight axis-aligned bounding box for the solid, repairs face and loop orientation,
 * snaps edge curves onto their vertices, and cuts or splits the solid with a plane or a surface.
 * GetTightBBox starts from the vertex box and does exact work only where a control-hull box still
 * pokes outside, refining down to Bezier patches. OrientFaces decides flips from loop winding on
 * planar faces and from the summed signed turning angle on other single-loop faces, using
 * TurnAngleAtJoin, SumTurnAlongCurve and GetNormalAtPoint. SplitBy clones the solid twice, copies
 * cached trimmed surfaces onto each clone, then cuts one clone normally and the other with flipped
 * orientation.
 */
using devDept.Serialization;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;

namespace devDept.Eyeshot.Entities
{
	public partial class Brep : Entity, IFace, System.ICloneable, ISelectableSubItems, IFaceSelectable
	{
        /// <summary>
        /// An index outside faceArray throws; after the flip the entity is marked for regeneration
        /// and recompilation so the new orientation is displayed.
        /// </summary>
        public void FlipFace(int outerFaceIndex)
		{
			faceArray[outerFaceIndex].Flip();

			RegenMode = regenType.RegenAndCompile;
		}

		/// <summary>
		/// Returns this same instance, so anything done to the result changes this solid.
		/// </summary>
		public Brep ConvertToBrep()
		{
			return this;
		}

		/// <summary>
		/// Each stage first tests a cheap control-point box; a NURBS curve or surface lies inside
		/// the hull of its control points, so if that box fits inside the current box nothing exact
		/// is needed, and only overflowing geometry gets a tight box.
		/// </summary>
		public void GetTightBBox(out Point3D boxMin, out Point3D boxMax)
		{
			Utility.ComputeBoundingBox(_vertices, out Point3D cornerMin, out Point3D cornerMax);
			boxMin = new Point3D(cornerMin.X, cornerMin.Y, cornerMin.Z);
			boxMax = new Point3D(cornerMax.X, cornerMax.Y, cornerMax.Z);

			foreach (Edge line in edgeItems)
			{
				// Edges are converted to NURBS form so every edge type can use the same
				// control-box test and exact tight box.
				Curve curve = line.Curve.GetNurbsForm();
				curve.ControlBoundingBox(out cornerMin, out cornerMax);

				if (cornerMin.X < boxMin.X || cornerMax.X > boxMax.X || cornerMin.Y < boxMin.Y || cornerMax.Y > boxMax.Y || cornerMin.Z < boxMin.Z || cornerMax.Z > boxMax.Z)
				{
					curve.GetTightBBox(out Point3D curveMin, out Point3D curveMax);

					ExpandBox(ref boxMin, ref boxMax, curveMin, curveMax);
				}
			}

			foreach (Face face in faceArray)
			{
				// A face reaches the expensive stage only if it is a sphere or torus whose full
				// extent exceeds the current box, a revolved surface whose generatrix is not a
				// line, or a NURBS surface above degree 1 in both directions; every other face is
				// skipped by the continue.
				if (!(face.Surface is SphericalSurf sp && IsSphereOutsideBox(sp, boxMin, boxMax)))
                {
					if (!(face.Surface is ToroidalSurf ts && IsTorusOutsideBox(ts, boxMin, boxMax)))
                    {
						if (!(face.Surface is RevolvedSurf rs && !devDept.Geometry.UtilityEx.IsLine(rs.Generatrix)))
                        {
							if (!(face.Surface is NurbsSurf ns && ns.DegreeU > 1 && ns.DegreeV > 1))
                            {
								continue;
							}
						}
					}
				}

				ICurve[] orientedTrimLoops = face.GetOrientedTrimLoops(edgeItems, true);
				Surface cutter;
				// Besides the untrimmed source surface, this returns a cutter surface that is used
				// instead if NeedsSphereSplit rejects the first result.
				Surface source = face.Surface.GetUntrimmed(orientedTrimLoops, face.Sense, out cutter);
				source.ControlBoundingBox(out cornerMin, out cornerMax);

				if (cornerMin.X < boxMin.X || cornerMax.X > boxMax.X || cornerMin.Y < boxMin.Y || cornerMax.Y > boxMax.Y || cornerMin.Z < boxMin.Z || cornerMax.Z > boxMax.Z)
				{
					// The start points of all loop curves give a rough box of the trimmed region;
					// the chord tolerance is one thousandth of its diagonal, so a loop box of 100
					// by 0 by 0 yields a tolerance of 0.1.
					List<Point3D> loopStartPoints = new List<Point3D>();

					foreach (ICurve edges in orientedTrimLoops)
					{
						ICurve[] loopCurves = edges.GetIndividualCurves();

						int i = 0;
						for (; i < loopCurves.Length; i++)
						{
							ICurve edge = loopCurves[i];
							loopStartPoints.Add(edge.StartPoint);
						}
					}

					Utility.ComputeBoundingBox(loopStartPoints, out Point3D min, out Point3D max);

					Size3D size3 = new Size3D(min, max);
					double chordTol = size3.Diagonal / 1000.0;

					foreach (ICurve edge2 in orientedTrimLoops)
					{
						ICurve[] loopCurves = edge2.GetIndividualCurves();

						for (int k = 0; k < loopCurves.Length; k++)
						{
							// Loop curves without vertices are regenerated with that tolerance
							// before they are handed to Surface.aevq.
							Entity entity = (Entity)loopCurves[k];

							if (entity.Vertices == null)
							{
								entity.Regen(new RegenParams(chordTol, 0.5));
							}
						}
					}

					Surface[] trimmedSurfaces = Surface.aevq(source, orientedTrimLoops, chordTol, 0.5);

					if (trimmedSurfaces != null && trimmedSurfaces.Length > 0)
					{
						// The sphere check runs only on a non-empty result; when it asks for it,
						// the cutter surface is used in place of the source.
						if (NeedsSphereSplit(trimmedSurfaces, source, orientedTrimLoops))
						{
							trimmedSurfaces = Surface.aevq(cutter, orientedTrimLoops, chordTol, 0.5);
						}
					}

					// A null result counts as no surfaces, so the loop just does nothing.
					foreach (Surface surface in trimmedSurfaces ?? new Surface[0])
					{
						surface.ControlBoundingBox(out cornerMin, out cornerMax);

						if (cornerMin.X < boxMin.X || cornerMax.X > boxMax.X || cornerMin.Y < boxMin.Y || cornerMax.Y > boxMax.Y || cornerMin.Z < boxMin.Z || cornerMax.Z > boxMax.Z)
						{
							// Only the outer contour, ContourList[0], is used; each of its curves
							// is cast to TrimCurve and its 3D edge's tight box grows the running
							// box.
							ICurve[] outerCurves = surface.Trimming.ContourList[0].GetIndividualCurves();

							for (int i = 0; i < outerCurves.Length; i++)
							{
								((TrimCurve)outerCurves[i]).Edge.GetNurbsForm().GetTightBBox(out var edgeMin, out var edgeMax);

								ExpandBox(ref boxMin, ref boxMax, edgeMin, edgeMax);
							}

							// The control box is tested again against the grown box; only if it
							// still overflows is the surface split into Bezier patches.
							surface.ControlBoundingBox(out cornerMin, out cornerMax);

							if (cornerMin.X < boxMin.X || cornerMax.X > boxMax.X || cornerMin.Y < boxMin.Y || cornerMax.Y > boxMax.Y || cornerMin.Z < boxMin.Z || cornerMax.Z > boxMax.Z)
							{
								Surface[,] generatedSrfs = surface.SplitIntoBezierPatches();

								// Loop bounds come from the array itself, so the code does not
								// assume the patch grid starts at index zero.
								int lastRow = generatedSrfs.GetUpperBound(0);
								int lastColumn = generatedSrfs.GetUpperBound(1);

								for (int j = generatedSrfs.GetLowerBound(0); j <= lastRow; j++)
								{
									for (int m = generatedSrfs.GetLowerBound(1); m <= lastColumn; m++)
									{
										Surface surface2 = generatedSrfs[j, m];
										surface2.ControlBoundingBox(out cornerMin, out cornerMax);

										if (cornerMin.X < boxMin.X || cornerMax.X > boxMax.X || cornerMin.Y < boxMin.Y || cornerMax.Y > boxMax.Y || cornerMin.Z < boxMin.Z || cornerMax.Z > boxMax.Z)
										{
											// A point that is extreme along an axis has its normal
											// parallel to that axis, so an axis is flagged only
											// when the patch's normal cone holds plus or minus
											// that axis within 0.01; with no cone all three axes
											// stay flagged.
											surface2.ComputeNormalCone();
											BoundingCone clone = surface2.normalCone;
											var cutSimple = new bool[3] { true, true, true };

											if (surface2.normalCone != null)
											{
												cutSimple[0] = clone.Contains(Vector3D.AxisX, 0.01) || clone.Contains(Vector3D.AxisMinusX, 0.01);
												cutSimple[1] = clone.Contains(Vector3D.AxisY, 0.01) || clone.Contains(Vector3D.AxisMinusY, 0.01);
												cutSimple[2] = clone.Contains(Vector3D.AxisZ, 0.01) || clone.Contains(Vector3D.AxisMinusZ, 0.01);
											}

											if (cutSimple[0] || cutSimple[1] || cutSimple[2])
											{
												// Only the flagged axes are grown, and only inside
												// the original surface's trimming.
												surface2.GrowBoxInsideTrimming(surface.Trimming, cutSimple, ref boxMin, ref boxMax);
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
		/// Tests the full sphere, center plus or minus radius on each axis, against all six sides;
		/// five tests sit in the if and the sixth is returned, so center (0,0,0) with radius 2
		/// against box [-1,1] on every axis gives -2 &lt; -1 and returns true.
		/// </summary>
		private bool IsSphereOutsideBox(SphericalSurf sphere, Point3D boxMin, Point3D boxMax)
		{
			if (!(sphere.Plane.Origin.X - (sphere.Radius) < boxMin.X) && !(sphere.Plane.Origin.X + (sphere.Radius) > boxMax.X) && !(sphere.Plane.Origin.Y - (sphere.Radius) < boxMin.Y) && !(sphere.Plane.Origin.Y + (sphere.Radius) > boxMax.Y) && !(sphere.Plane.Origin.Z - (sphere.Radius) < boxMin.Z))
			{
				return sphere.Plane.Origin.Z + (sphere.Radius) > boxMax.Z;
			}

			return true;
		}

		/// <summary>
		/// For each world axis, column i of the matrix aligning the torus plane to XY gives
		/// direction components; the angles chosen for them give two opposite candidate extremes,
		/// extremeA and extremeB (both angles shifted by pi), which are moved by the plane origin
		/// and tested against the box.
		/// </summary>
		private bool IsTorusOutsideBox(ToroidalSurf torus, Point3D boxMin, Point3D boxMax)
		{
			double axisZ;

			int i;
			double majorRadius;
			double minorRadius;
			double axisX;
			double axisY;
			Point3D extremeA = new Point3D(0.0, 0.0, 0.0);
			Point3D extremeB = new Point3D(0.0, 0.0, 0.0);
			double[,] matrix = new Align3D(torus.Plane, Plane.XY).Matrix;
			majorRadius = torus.MajorRadius;
			minorRadius = torus.MinorRadius;

			for (i = 0; i < 3; i++)
			{
				axisX = matrix[0, i];
				axisY = matrix[1, i];
				axisZ = matrix[2, i];
				double majorAngle = Math.Atan2(axisY, axisX);
				double minorAngle;

				// The two branches avoid dividing by zero; when both in-plane components are zero
				// the direction is along the torus axis, and with axisZ 1 and minorAngle pi/2 the
				// extremes come out as plus and minus the minor radius.
				if (axisX != 0.0)
				{
					minorAngle = Math.Atan2(axisZ, (axisX + axisY * axisY / axisX) * Math.Cos(majorAngle));
				}
				else if (axisY != 0.0)
				{
					minorAngle = Math.Atan2(axisZ, (axisY + axisX * axisX / axisY) * Math.Sin(majorAngle));
				}
				else
				{
					minorAngle = Math.PI / 2.0;
				}

				switch (i)
				{
					case 0:
						extremeA.X = (majorRadius + minorRadius * Math.Cos(minorAngle)) * ((axisX * Math.Cos(majorAngle)) + (axisY * Math.Sin(majorAngle))) + (axisZ * minorRadius * Math.Sin(minorAngle));
						extremeB.X = (majorRadius + minorRadius * Math.Cos(minorAngle)) * ((axisX * Math.Cos(majorAngle + Math.PI)) + (axisY * Math.Sin(majorAngle + Math.PI))) + (axisZ * minorRadius * Math.Sin(minorAngle + Math.PI));
						break;

					case 1:
						extremeA.Y = (majorRadius + minorRadius * Math.Cos(minorAngle)) * ((axisX * Math.Cos(majorAngle)) + (axisY * Math.Sin(majorAngle))) + (axisZ * minorRadius * Math.Sin(minorAngle));
						extremeB.Y = (majorRadius + minorRadius * Math.Cos(minorAngle)) * ((axisX * Math.Cos(majorAngle + Math.PI)) + (axisY * Math.Sin(majorAngle + Math.PI))) + (axisZ * minorRadius * Math.Sin(minorAngle + Math.PI));
						break;

					case 2:
						extremeA.Z = (majorRadius + minorRadius * Math.Cos(minorAngle)) * ((axisX * Math.Cos(majorAngle)) + (axisY * Math.Sin(majorAngle))) + (axisZ * minorRadius * Math.Sin(minorAngle));
						extremeB.Z = (majorRadius + minorRadius * Math.Cos(minorAngle)) * ((axisX * Math.Cos(majorAngle + Math.PI)) + (axisY * Math.Sin(majorAngle + Math.PI))) + (axisZ * minorRadius * Math.Sin(minorAngle + Math.PI));
						break;
				}
			}

			extremeA += torus.Plane.Origin;
			extremeB += torus.Plane.Origin;

			if (Math.Min(extremeA.X, extremeB.X) < boxMin.X || Math.Max(extremeA.X, extremeB.X) > boxMax.X || Math.Min(extremeA.Y, extremeB.Y) < boxMin.Y || Math.Max(extremeA.Y, extremeB.Y) > boxMax.Y || Math.Min(extremeA.Z, extremeB.Z) < boxMin.Z || Math.Max(extremeA.Z, extremeB.Z) > boxMax.Z)
			{
				return true;
            }

			return false;
		}

		/// <summary>
		/// Grows each coordinate on its own and never shrinks the box; equal values leave it
		/// unchanged.
		/// </summary>
		private void ExpandBox(ref Point3D boxMin, ref Point3D boxMax, Point3D otherMin, Point3D otherMax)
        {
			if (otherMin.X < boxMin.X)
			{
				boxMin.X = otherMin.X;
			}

			if (otherMax.X > boxMax.X)
			{
				boxMax.X = otherMax.X;
			}

			if (otherMin.Y < boxMin.Y)
			{
				boxMin.Y = otherMin.Y;
			}

			if (otherMax.Y > boxMax.Y)
			{
				boxMax.Y = otherMax.Y;
			}

			if (otherMin.Z < boxMin.Z)
			{
				boxMin.Z = otherMin.Z;
			}

			if (otherMax.Z > boxMax.Z)
			{
				boxMax.Z = otherMax.Z;
			}
		}

		/// <summary>
		/// The outer face array is processed first and then each inner face array, all writing to
		/// the same log.
		/// </summary>
		private void OrientAllFaces(StringBuilder log)
		{
			OrientFaces(faceArray, log);
			foreach (Face[] inner in inners)
			{
				OrientFaces(inner, log);
			}
		}

		/// <summary>
		/// Planar faces are fixed by loop winding; other single-loop faces are fixed by the sign of
		/// their total turning angle; each change is logged with the face index.
		/// </summary>
		private void OrientFaces(Face[] faces, StringBuilder log)
		{
			int faceCount = faces.Length;
			StringBuilder str = log;

			for (int i = 0; i < faceCount; i++)
			{
				Face face = faces[i];
				// An exact type test, so subclasses of PlanarSurf do not enter this branch.
				if (face.Surface.GetType() == typeof(PlanarSurf))
				{
					PlanarSurf targetSrf = (PlanarSurf)face.Surface;
					IList<ICurve>[] projectedLoops = new IList<ICurve>[face.Loops.Length];

					// With several loops, each loop is projected onto the plane and loops with
					// Sense false are reversed into travel order, so GetOuterIndex can find the
					// outer loop; later steps expect loop 0 to be the outer one, and -1 leaves the
					// order unchanged.
					if (face.Loops.Length > 1)
					{
						for (int j = 0; j < face.Loops.Length; j++)
						{
							ICurve[] loopCurves = new ICurve[face.Loops[j].Segments.Length];

							for (int k = 0; k < face.Loops[j].Segments.Length; k++)
							{
								Curve nurbsForm = face.Loops[j].Segments[k].GetOrientedCurve(edgeItems).GetNurbsForm();
								loopCurves[k] = nurbsForm.Drop(targetSrf.Plane);
							}

							if (!face.Loops[j].Sense)
							{
								Array.Reverse(loopCurves);
								foreach (ICurve item in loopCurves)
								{
									Utility.InvertIfNurbsCurve(item, false);
								}
							}

							projectedLoops[j] = loopCurves;
						}

						int outerIndex = Utility.GetOuterIndex(projectedLoops);
						if (outerIndex != -1 && outerIndex != 0)
						{
							Utility.Swap(ref face.Loops[outerIndex], ref face.Loops[0]);
							str.AppendLine("** LOOP SWITCH FACE " + i);
						}
					}

					ICurve[] orientedTrimLoops = face.GetOrientedTrimLoops(edgeItems, true);
					if (orientedTrimLoops.Length != 0)
					{
						bool outerClockwise = Utility.IsLoopClockwise(orientedTrimLoops[0], ((PlanarSurf)face.Surface).Plane);

						// The outer loop must run counterclockwise in the plane when Sense is true
						// and clockwise when it is false; otherwise Sense is flipped and the
						// cached parametric surface cleared so it gets rebuilt.
						if ((outerClockwise && face.Sense) || (!outerClockwise && !face.Sense))
						{
							face.Sense = !face.Sense;
							face.SetParametric(null);
							log.AppendLine("** FLIPPED EXTERNAL LOOP  " + i);
						}

						// Holes need the opposite winding to the outer loop; this test reads
						// face.Sense after any flip above, so the two steps must stay in this
						// order.
						for (int l = 1; l < orientedTrimLoops.Length; l++)
						{
							bool holeClockwise = Utility.IsLoopClockwise(orientedTrimLoops[l], ((PlanarSurf)face.Surface).Plane);

							if ((!holeClockwise && face.Sense) || (holeClockwise && !face.Sense))
							{
								face.Loops[l].Sense = !face.Loops[l].Sense;
								str.AppendLine("** LOOP " + l + " OF FACE " + i + " FLIPPED");
							}
						}
					}
				}
				else if (!(face.Surface is ToroidalSurf) && !(face.Surface is SphericalSurf) && !IsPoleCap(face))
				{
					ICurve[] orientedTrimLoops2 = face.GetOrientedTrimLoops(edgeItems, true);
					if (orientedTrimLoops2.Length == 1)
					{
						ICurve[] loopEdges = orientedTrimLoops2[0].GetIndividualCurves();
						bool onSeam = false;

						foreach (ICurve edge in loopEdges)
						{
							if (face.Surface.LiesOnSeam(edge, out _))
							{
								onSeam = true;
								break;
							}
						}

						// When no loop edge lies on the seam, the first edge that lies along an
						// isocurve and whose edge index appears twice in the loop sets a rotation
						// about the plane's AxisZ by the angle of that edge's projected midpoint,
						// and the parametric cache is cleared.
						if (!onSeam)
						{
							foreach (ICurve edge2 in loopEdges)
							{
								EdgeCurveProbe v = new EdgeCurveProbe
								{
									TargetCurve = edge2
								};

								if (face.Surface.LiesAlongIsocurve(v.TargetCurve, out _) && loopEdges.Count(v.MatchesEdgeIndex) == 2)
								{
									PlanarSurf planarSurf = (PlanarSurf)face.Surface;
									Plane plane = planarSurf.Plane;
									ICurve targetCurve = v.TargetCurve;
									Interval domain = v.TargetCurve.Domain;
									Point2D point2D = plane.Project(targetCurve.PointAt(domain.ParameterAt(0.5)));
									face.Surface.TransformBy(Transformation.CreateRotation(point2D.AsVector.Angle, planarSurf.Plane.AxisZ, planarSurf.Plane.Origin));
									face.SetParametric(null);
									break;
								}
							}
						}
						// Starting with the last curve as the previous one makes the first join
						// close the loop; summing join angles and turning along curves gives about
						// plus 2 pi for a loop turning left about the normal and minus 2 pi for
						// one turning right.
						ICurve previousCurve = loopEdges.Last();
						double totalTurn = 0.0;
						bool canFlip = true;
						Surface surface = null;
						// For NURBS faces a plain Surface is built from degrees, knot vectors and
						// control points, and GetNormalAtPoint then reads normals from it instead
						// of from the analytic surface.
						if (face.Surface is NurbsSurf nurbsSurf)
						{
							surface = new Surface(nurbsSurf.DegreeU, nurbsSurf.KnotVectorU, nurbsSurf.DegreeV, nurbsSurf.KnotVectorV, nurbsSurf.ControlPoints);
						}

						foreach (ICurve edge4 in loopEdges)
						{
							// On seamed PlanarSurf faces, canFlip is toggled each time the
							// previous curve ends on the half-plane tested by IsPointInPlaneHalf
							// and neither curve lies on the seam, so an even number of such ends
							// leaves it unchanged.
							if (face.Surface.HasSeam)
							{
								PlanarSurf planarSurf2 = face.Surface as PlanarSurf;
								if (planarSurf2 != null && IsPointInPlaneHalf(planarSurf2.Plane, previousCurve.EndPoint) && !face.Surface.LiesOnSeam(edge4, out _) && !face.Surface.LiesOnSeam(previousCurve, out _))
								{
									canFlip = !canFlip;
								}
							}

							// A line turns only at its start join; a failed join disables flipping
							// and ends the walk over the loop.
							if (edge4 is Line line)
							{
								if (!TurnAngleAtJoin(line, previousCurve, face.Surface, face.Sense, out double joinAngle, surface))
								{
									canFlip = false;
									break;
								}

								totalTurn += joinAngle;
								previousCurve = edge4;

								continue;
							}

							Curve nurbsForm2 = edge4.GetNurbsForm();
							// Other curves are split at discontinuities so each smooth piece adds
							// its start join and its own turning; a failure here ends only this
							// edge's pieces.
							ICurve[] splitCurves = nurbsForm2.SplitAtDiscontinuities(true);
							ICurve[] pieces = splitCurves;
							int k = 0;

							while (k < pieces.Length)
							{
								Curve curve = (Curve)pieces[k].GetNurbsForm();
								if (!TurnAngleAtJoin(curve, previousCurve, face.Surface, face.Sense, out var curveJoinAngle, surface))
								{
									canFlip = false;
									break;
								}

								totalTurn += curveJoinAngle;
								if (!SumTurnAlongCurve(curve, face.Surface, face.Sense, out var curveTurn, surface))
								{
									canFlip = false;
									break;
								}

								totalTurn += curveTurn;
								previousCurve = curve;

								k++;
							}
						}

						surface = null;
						// For example a square run clockwise gives four joins of -pi/2 and a total
						// of -2 pi, so Sense is flipped; the small threshold keeps a total near
						// zero from flipping.
						if (canFlip && totalTurn < -1E-12)
						{
							face.Sense = !face.Sense;
							face.SetParametric(null);
							log.AppendLine("** FLIPPED CLOSED LOOP  " + i);
						}
					}
				}
			}
		}

		/// <summary>
		/// True for a revolved circle whose center, measured along the revolve AxisX, lies closer
		/// than its radius (so the circle reaches the AxisZ line) and whose own plane normal
		/// coincides with the revolve AxisY; center at 3 with radius 5 passes the first test.
		/// </summary>
		private static bool IsPoleCap(Face face)
		{
			if (face.Surface is RevolvedSurf revolvedSurf && revolvedSurf.Generatrix is Circle)
			{
				Plane plane = new Plane(revolvedSurf.Plane.Origin, revolvedSurf.Plane.AxisX, revolvedSurf.Plane.AxisZ);

				double projectedX;
				double projectedY;

				plane.Project(((Circle)revolvedSurf.Generatrix).Center, out projectedX, out projectedY);

				if (projectedX < ((Circle)revolvedSurf.Generatrix).Radius)
				{
					if (Vector3D.AreCoincident(((Circle)revolvedSurf.Generatrix).Plane.AxisZ, revolvedSurf.Plane.AxisY))
					{
						return true;
					}
				}

				return false;
			}

			return false;
		}

		/// <summary>
		/// Forces each edge curve to start and end at its indexed vertices, choosing the method by
		/// curve type.
		/// </summary>
		private void SnapEdgesToVertices()
		{
			foreach (Edge item in edgeItems)
			{
				ICurve curve = item.Curve;
				Point3D startPoint = _vertices[item.StartPointIndex];
				Point3D endPoint = _vertices[item.EndPointIndex];

				if (curve is Line line)
				{
					line.StartPoint = (Point3D)startPoint.Clone();
					line.EndPoint = (Point3D)endPoint.Clone();
				}
				else if (curve.GetType() == typeof(Circle) || curve.GetType() == typeof(Ellipse))
				{
					// Only exact Circle and Ellipse types reach this; closed curves have no ends,
					// so they are reopened at the start vertex.
					item.Curve = SnapCurveEndToPoint(item.Curve, _vertices[item.StartPointIndex]);
				}
				else if (curve is Arc arc)
				{
					// The arc is extended to the projected vertex parameters, but if its domain
					// length changes by more than 10 percent the clone replaces it, so 1.0 grown
					// to 1.15 (ratio 1.15) is rejected.
					Arc original = (Arc)arc.Clone();

					if (arc.Project(startPoint, out double startParam))
					{
						arc.ExtendAt(startParam);
					}

					if (arc.Project(endPoint, out double endParam))
					{
						arc.ExtendAt(endParam);
					}

					double ratio = arc.Domain.Length / original.Domain.Length;

					if (ratio > 1.1 || ratio < 0.9)
					{
						item.Curve = original;
					}
				}
				else if (curve is Curve curve2)
				{
					curve2.RemoveStartEndNearbyControlPoints();
					curve2.RemoveStartEndFoldedControlPoints(3.1101767270538954);

					// The first control point is moved by the vector from curve2.acdr[0].Euclid to
					// the start vertex; with more than three control points the second one moves
					// too, so the end tangent direction is kept, and the same is done at the end.
					Translation translation = new Translation(new Vector3D(curve2.acdr[0].Euclid, startPoint));
					if (curve2.ControlPoints.Length > 3)
					{
						curve2.ControlPoints[1].TransformBy(translation);
					}

					curve2.ControlPoints[0].TransformBy(translation);

					Translation translation2 = new Translation(new Vector3D(curve2.ControlPoints[curve2.acdr.Length - 1].Euclid, endPoint));
					if (curve2.ControlPoints.Length > 3)
					{
						curve2.ControlPoints[curve2.acdr.Length - 2].TransformBy(translation2);
					}

					curve2.ControlPoints[curve2.acdr.Length - 1].TransformBy(translation2);
					curve2.RegenMode = regenType.RegenAndCompile;
				}
			}
		}

		/// <summary>
		/// Returns the curve unchanged if it already starts at the point or if the point is not on
		/// the curve; both tests compare squared distance against Utility.also.
		/// </summary>
		private static ICurve SnapCurveEndToPoint(ICurve curve, Point3D point)
		{
			if (Point3D.DistanceSquared(curve.StartPoint, point) <= Utility.also)
			{
				return curve;
			}

			curve.ClosestPointTo(point, out var t);

			if (Point3D.DistanceSquared(curve.PointAt(t), point) >= Utility.also)
			{
				return curve;
			}

			if (curve is Ellipse ellipse)
			{
				// A full turn from t to t plus 2 pi rebuilds the closed curve as an arc whose
				// start is the point.
				return new EllipticalArc(ellipse.Plane, ellipse.Center, ellipse.RadiusX, ellipse.RadiusY, t, t + (Math.PI * 2.0));
			}

			if (curve is Circle circle)
			{
				return new Arc(circle.Plane, circle.Center, circle.Radius, t, t + (Math.PI * 2.0));
			}

			return curve;
		}


		/// <summary>
		/// True only when the point lies on the plane spanned by the axes AxisX and AxisZ, within
		/// Utility.alsm, and on its positive AxisX side.
		/// </summary>
		private static bool IsPointInPlaneHalf(Plane plane, Point3D point)
		{
			Plane sidePlane = new Plane(plane.Origin, plane.AxisX, plane.AxisZ);
			if (Math.Abs(sidePlane.DistanceTo(point)) < Utility.alsm && sidePlane.Project(point).X > 0.0)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Adds the signed angle between successive sampled tangents, measured about the surface
		/// normal, which is negated when sense is false; returns false if a normal is missing or a
		/// tangent pair gives both sine and cosine near zero.
		/// </summary>
		private static bool SumTurnAlongCurve(ICurve curve, AnalyticSurf surface, bool sense, out double turn, Surface nurbsSurface)
		{
			Curve nurbsForm = curve.GetNurbsForm();
			int sampleIndex;
			Point3D[] samples = CurveSampler.SampleCurvePoints(nurbsForm, 0.0, Math.PI / 2.0);
			turn = 0.0;
			Vector3D previousTangent = nurbsForm.StartTangent;
			Vector3D normal;
			double sine;
			double cosine;
			Vector3D tangent;
			Vector3D startDirU;
			Vector3D startDirV;
			GetNormalAtPoint(nurbsForm.StartPoint, surface, nurbsSurface, out startDirU, out startDirV);

			for (sampleIndex = 1; sampleIndex < samples.Length; sampleIndex++)
			{
				// Each sample is a PointTangentU whose U is the curve parameter at which the
				// tangent is read.
				double u = ((PointTangentU)samples[sampleIndex]).U;
				tangent = curve.TangentAt(u);
				normal = GetNormalAtPoint(samples[sampleIndex], surface, nurbsSurface, out var pointDirU, out var pointDirV);

				if (normal == null)
				{
					return false;
				}

				if (!sense)
				{
					normal.Negate();
				}

				// When all direction vectors are non-zero, the tangent is rotated from the
				// sample's surface frame into the start frame so tangents are compared in one
				// frame; if the alignment throws, the sample is skipped and the previous tangent
				// kept.
				if (!startDirU.IsZero && !startDirV.IsZero && !pointDirU.IsZero && !pointDirV.IsZero)
				{
					try
					{
						Transformation transformation =
							Transformation.CreateAlignment(new Plane(Point3D.Origin, pointDirU, pointDirV),
								new Plane(Point3D.Origin, startDirU, startDirV));

						tangent.TransformBy(transformation);
					}
					catch (Exception)
					{
						continue;
					}
				}

				sine = Vector3D.Cross(previousTangent, tangent) * normal;
				cosine = previousTangent * tangent;

				if (Math.Abs(sine) < 1E-12 && Math.Abs(cosine) < 1E-12)
				{
					return false;
				}

				// Tangents (1,0,0) then (0,1,0) with normal (0,0,1) give sine 1 and cosine 0,
				// adding pi/2.
				turn += Math.Atan2(sine, cosine);
				previousTangent = tangent;
			}

			return true;
		}

		/// <summary>
		/// Signed angle from the previous curve's end tangent to this curve's start tangent about
		/// the normal at the join; previous end (1,0,0), start (0,-1,0) and normal (0,0,1) give
		/// sine -1, cosine 0, so -pi/2.
		/// </summary>
		private static bool TurnAngleAtJoin(ICurve curve, ICurve previous, AnalyticSurf surface, bool sense, out double angle, Surface nurbsSurface)
		{
			angle = 0.0;
			Vector3D previousTangent = previous.EndTangent;
			Vector3D startTangent = curve.StartTangent;

			Vector3D normal = GetNormalAtPoint(curve.StartPoint, surface, nurbsSurface, out var dirU, out var dirV);

			if (normal == null)
			{
				return false;
			}

			if (!sense)
			{
				normal.Negate();
			}

			double sine = Vector3D.Cross(previousTangent, startTangent) * normal;
			// When the tangents are almost parallel or opposite the sign is unclear, so both are
			// read again 1 percent into their domains; the cosine uses the tangents that are
			// finally chosen.
			if (Math.Abs(sine) < 0.01)
			{
				previousTangent = previous.TangentAt(previous.Domain.Right - (previous.Domain.Length * 0.01));
				startTangent = curve.TangentAt(curve.Domain.Left + (curve.Domain.Length * 0.01));
				sine = Vector3D.Cross(previousTangent, startTangent) * normal;
			}

			double cosine = previousTangent * startTangent;

			if (Math.Abs(sine) < 1E-12 && Math.Abs(cosine) < 1E-12)
			{
				return false;
			}

			angle = Math.Atan2(sine, cosine);

			return true;
		}

		/// <summary>
		/// Uses the analytic surface when no NURBS copy is given and the copy otherwise; both also
		/// return the two surface directions.
		/// </summary>
		private static Vector3D GetNormalAtPoint(Point3D point, AnalyticSurf surface, Surface nurbsSurface, out Vector3D dirU, out Vector3D dirV)
		{
			if (nurbsSurface == null)
			{
				return surface.Normal(point, out dirU, out dirV);
			}

			return NormalOnNurbsCopy(point, nurbsSurface, out dirU, out dirV);
		}

		/// <summary>
		/// The target must have the same face and inner layout as this solid, as a clone does;
		/// Array.Clone makes a new array that holds the same surface objects.
		/// </summary>
		private void CopyTrimmedSurfaces(Brep target)
		{
			for (int i = 0; i < Faces.Length; i++)
			{
				if (Faces[i].Parametric != null)
				{
					target.Faces[i].SetParametric((Surface[])Faces[i].Parametric.Clone());
				}
			}

			for (int j = 0; j < Inners.Length; j++)
			{
				for (int k = 0; k < Inners[j].Length; k++)
				{
					if (Inners[j][k].Parametric != null)
					{
						target.Inners[j][k].SetParametric((Surface[])Inners[j][k].Parametric.Clone());
					}
				}
			}
		}

		#region Overrides
        /// <summary>
        /// The getter returns the base value, but the setter ignores the value and always stores
        /// byEntity.
        /// </summary>
        public override colorMethodType LineTypeMethod
        {
            get { return base.LineTypeMethod; }
            set { base.LineTypeMethod = colorMethodType.byEntity; }
        }

        /// <summary>
        /// Always null; assignments are discarded.
        /// </summary>
        public override string LineTypeName
        {
            get { return null; }
            set { }
        }
        #endregion Overrides

        /// <summary>
        /// The right side is only tried if the left cut succeeds; if the first cut fails both
        /// outputs stay null, and if the second fails left is set, right stays null and the failure
        /// is returned.
        /// </summary>
        public booleanFailureType SplitBy(Plane pln, out Brep[] left, out Brep[] right)
		{
			left = null;
			right = null;

			Brep clone = (Brep)Clone();
			CopyTrimmedSurfaces(clone);

			booleanFailureType result = clone.CutBy(pln, out Brep[] leftOvers);

			if (result == booleanFailureType.Success)
			{
				List<Brep> leftPieces = new List<Brep> { clone };
				leftPieces.AddRange(leftOvers);
				left = leftPieces.ToArray();

				Brep clone2 = (Brep)Clone();
				CopyTrimmedSurfaces(clone2);
				result = clone2.CutBy(pln, out leftOvers, flip: true);

				if (result == booleanFailureType.Success)
				{
					List<Brep> rightPieces = new List<Brep> { clone2 };
					rightPieces.AddRange(leftOvers);
					right = rightPieces.ToArray();
				}
			}

			return result;
		}

		/// <summary>
		/// Unlike the plane version, attributes are copied here onto every piece, the cut clone
		/// included, because CutBy with a surface does not copy them.
		/// </summary>
		public booleanFailureType SplitBy(Surface G, out Brep[] left, out Brep[] right)
		{
			left = null;
			right = null;
			Brep clone = (Brep)Clone();
			CopyTrimmedSurfaces(clone);
			booleanFailureType result = clone.CutBy(G, out Brep[] leftOvers);

			if (result == booleanFailureType.Success)
			{
				List<Brep> leftPieces = new List<Brep> { clone };
				leftPieces.AddRange(leftOvers);
				left = leftPieces.ToArray();
				foreach (Brep brep in left)
				{
					brep.CopyAttributes(this);
				}

				Brep clone2 = (Brep)Clone();
				CopyTrimmedSurfaces(clone2);
				result = clone2.CutBy(G, out leftOvers, flip: true);
				if (result == booleanFailureType.Success)
				{
					List<Brep> rightPieces = new List<Brep> { clone2 };
					rightPieces.AddRange(leftOvers);
					right = rightPieces.ToArray();
					foreach (Brep brep2 in right)
					{
						brep2.CopyAttributes(this);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Same as the overload below with the leftover pieces thrown away.
		/// </summary>
		public booleanFailureType CutBy(Plane pln, bool flip = false, Nullable<System.Drawing.Color> capColor = null)
		{
			Brep[] leftOvers;
			return CutBy(pln, out leftOvers, flip, capColor);
		}

		/// <summary>
		/// The plane is cloned before flipping so the caller's plane is left unchanged; on success
		/// leftover pieces get this solid's attributes and the solid is marked for regeneration.
		/// </summary>
		public booleanFailureType CutBy(Plane pln, out Brep[] leftOvers, bool flip = false, Nullable<System.Drawing.Color> capColor = null)
		{
			Brep brep = this;
			Plane plane = (Plane)pln.Clone();
			if (flip)
			{
				plane.Flip();
			}

			booleanFailureType booleanFailureType = (devDept.Eyeshot.booleanFailureType)brep.IntersectWithSurface(plane, null, out leftOvers, IsClosed, capColor);
			if (booleanFailureType == booleanFailureType.Success)
			{
				foreach (Brep brep2 in leftOvers)
				{
					brep2.CopyAttributes(this);
				}

				RegenMode = regenType.RegenAndCompile;
			}

			return booleanFailureType;
		}

		public booleanFailureType CutBy(Surface surface, bool flip = false)
		{
			Brep[] leftOvers;
			return CutBy(surface, out leftOvers, flip);
		}

		/// <summary>
		/// The surface is cloned before ReverseU so the caller's surface is left unchanged;
		/// reversing U reverses the normal and so the kept side. The cap color is the surface color
		/// only when its color method is byEntity.
		/// </summary>
		public booleanFailureType CutBy(Surface surface, out Brep[] leftOvers, bool flip = false)
		{
			Surface clone = (Surface)surface.Clone();
			if (flip)
			{
				clone.ReverseU();
			}

			Brep brep = this;
			System.Drawing.Color? v;
			if (surface.ColorMethod == colorMethodType.byEntity)
			{
				v = new System.Drawing.Color?(surface.Color);
			}
			else
			{
				v = null;
			}

			booleanFailureType booleanFailureType = (devDept.Eyeshot.booleanFailureType)brep.IntersectWithSurface(null, clone, out leftOvers, true, v);
			if (booleanFailureType == booleanFailureType.Success)
			{
				RegenMode = regenType.RegenAndCompile;
			}

			return booleanFailureType;
		}
	}
}
