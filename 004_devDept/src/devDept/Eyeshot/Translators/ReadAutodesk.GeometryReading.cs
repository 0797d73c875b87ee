/*
 * Converts database entities read through the Teigha API into Eyeshot entities: B-reps, hatches,
 * points, lines, xlines, arcs, circles, ellipses and single-line text. A B-rep is walked face by
 * face into Region entities. A hatch is either rebuilt loop by loop into a HatchRegion or exploded
 * through a callback. Exploded geometry goes into a new BlockEx added to data.importedBlocks and
 * is returned as a BlockReferenceEx at the origin. The simple readers cast the entity, convert
 * coordinates with ToCoordinates3d or VectorToCoordinates, build the Eyeshot entity and call
 * ApplyEntityProperties before returning it; degenerate radii or blank text give null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
	public partial class ReadAutodesk
	{
		/// <summary>
		/// Walks complexes, then shells, then faces of the entity's B-rep, and turns each face
		/// whose loops CollectLoopCurves accepts into a Region. A face that throws is skipped. An
		/// exception elsewhere in the walk ends it but keeps the regions built so far. Returns null
		/// when no region results, the single region itself when there is one, or a reference to a
		/// block holding several.
		/// </summary>
		private Entity/*?*/ ImportBrep(Teigha.TD.OdDbEntity/*dotLiquid*/ e, ReadEntityData data)
		{
			// The block gets a name based on "Region$0" that is not yet used in
			// data.importedBlocks, but it is only registered there when more than one region
			// results.
			var r = new BlockEx(UtilityEx.GetUnusedBlockName<BlockEx>("Region$0", data.importedBlocks, false));

			bool isTransformed;
			// When GetBrepFromEntity reports a transformation, it is applied to the finished
			// regions after the walk rather than to each face's curves.
			Teigha.Core.OdBrBrep brep1 = GetBrepFromEntity(e, out isTransformed, out var transformation);
			var brep = brep1;
			try
			{
				try
				{
					var tBrep = new Teigha.Core.OdBrBrepComplexTraverser();
					tBrep.setBrep(brep);

					while (!tBrep.done())
					{
						var complex = tBrep.getComplex();

						var tShell = new Teigha.Core.OdBrComplexShellTraverser();
						tShell.setComplex(complex);

						while (!tShell.done())
						{
							var shell = tShell.getShell();

							var tFace = new Teigha.Core.OdBrShellFaceTraverser();
							tFace.setShell(shell);

							while (!tFace.done())
							{
								Teigha.Core.OdBrFace face = tFace.getFace();

								try
								{
									var curves = new List<ICurve>();

									if (CollectLoopCurves(face, curves, Simplify, errorLog, GetHandleString(e)))
									{
										for (int i = 0; i < curves.Count; i++)
										{
											// Each loop curve is split into its pieces, which are
											// sorted and oriented, then joined again with SmartAdd
											// so the loop is rebuilt as a chain.
											var individualCurves = curves[i].GetIndividualCurves();
											UtilityEx.SortAndOrient(individualCurves, false, true, 0);
											curves[i] = UtilityEx.SmartAdd(individualCurves, false);
										}

										// When getOrientToSurface returns true, every loop of the
										// face is reversed, so the region's orientation follows
										// the face's.
										if (face.getOrientToSurface())
										{
											foreach (var curve in curves)
												curve.Reverse();
										}

										r.Entities.Add(new Region(curves));
									}
								}
								catch
								{}

								tFace.next();
							}

							tShell.next();
						}

						tBrep.next();
					}
				}
				catch {}

				if (isTransformed)
					foreach (Entity entity in r.Entities)
						entity.TransformBy(transformation);

				// With several regions, properties go on the reference (origin, unit scale, no
				// rotation) and not on the individual regions.
				if (r.Entities.Count > 1)
				{
					data.importedBlocks.Add(r);
					var br = new BlockReferenceEx(0, 0, 0, r.Name, 1, 1, 1, 0);
					ApplyEntityProperties(br, e, data);
					return br;
				}
				else if (r.Entities.Count == 1)
				{
					ApplyEntityProperties(r.Entities[0], e, data);
					return r.Entities[0];
				}
			}
			finally
			{
				// The finally block disposes the native B-rep on every exit, including the early
				// returns above.
				if (brep != null)
					brep.Dispose();
			}

			return null;
		}

		/// <summary>
		/// Calls deleg to fill a native array with exploded objects. On eOk it converts them and
		/// stores them in a new block, which is added to data.importedBlocks, and returns a
		/// reference to that block with the source entity's properties. Any other result gives null
		/// and creates no block.
		/// </summary>
		private BlockReference ExplodeToBlockReference(ReadEntityData/*dotLiquid*/ data, Teigha.TD.OdDbEntity/*dotLiquid*/ e, string nameLabel, ResultCallback/*dotLiquid*/ deleg, bool worldCoordinate)
		{
			var objects = new Teigha.Core.OdRxObjectPtrArray();
			try
			{
				if (deleg(objects) == Teigha.Core.OdResult.eOk)
				{
					List<Entity>/*dotLiquid*/ entities = ReadExplodedEntities(objects, data);

					// The block name is made unique by the entity handle: label "Hatch" and handle
					// string H give "Hatch$0H".
					string bName = nameLabel + "$0" + GetHandleString(e);

					var block = new BlockEx(bName);
					block.BlockSource = autodeskSourceType.Exploded;

					block.Entities.AddRange(entities);
					data.importedBlocks.Add(block);

					var br = new BlockReferenceEx(0, 0, 0, bName, 1, 1, 1, 0);
					ApplyEntityProperties(br, e, data);

					return br;
				}
				else
					return null;
			}
			finally
			{
				// Only the array is disposed here; ReadExplodedEntities disposes each item as it
				// reads it.
				objects.Dispose();
			}
		}

		/// <summary>
		/// Converts each exploded object. 2D polylines and lightweight polylines go through their
		/// dedicated converters; everything else goes through ReadEntity. Null or empty results add
		/// nothing. Each native object is disposed right after conversion, so the array must not be
		/// read again afterwards.
		/// </summary>
		private List<Entity>/*?*/ ReadExplodedEntities(Teigha.Core.OdRxObjectPtrArray array, ReadEntityData data)
		{
			var aux = new List<Entity>();

			foreach (Teigha.Core.OdRxObject ptr in array)
			{
				IEnumerable<Entity>/*?*/ list = null;

				if (ptr is Teigha.TD.OdDb2dPolyline)
				{
					list = new List<Entity>(new Entity[] { ConvertStraight2dPolyline((Teigha.TD.OdDb2dPolyline) ptr, 2, data) });
				}
				else if (ptr is Teigha.TD.OdDbPolyline)
				{
					list = new List<Entity>(new Entity[] { ConvertPolylineToEntity((Teigha.TD.OdDbPolyline) ptr, 2, data, null) });
				}
				else
					list = ReadEntity((Teigha.TD.OdDbEntity)ptr, data);

				if (list != null && list.Any())
					aux.AddRange(list);

				ptr.Dispose();
			}

			return aux;
		}

		/// <summary>
		/// Same loop as ReadExplodedEntities, but every object goes through ReadEntity and its
		/// result is cast to List&lt;Entity&gt;; each native object is disposed after reading.
		/// </summary>
		private List<Entity>/*?*/ ReadEntityArray(Teigha.Core.OdRxObjectPtrArray array, ReadEntityData data)
		{
			var aux = new List<Entity>();

			foreach (Teigha.Core.OdRxObject ptr in array)
			{
				var obj = (List<Entity>) ReadEntity((Teigha.TD.OdDbEntity)ptr, data);
				if (obj != null && obj.Count > 0)
					aux.AddRange(obj);

				ptr.Dispose();
			}

			return aux;
		}

		private List<Entity>/*?*/ ReadHatch(Teigha.TD.OdDbEntity/*dotLiquid*/ e, ReadEntityData data)
		{
			var hatch = e as Teigha.TD.OdDbHatch;

			// ByPatternName keeps only "SOLID" hatches as regions and explodes all other patterns.
			// HatchRegion always rebuilds the boundaries. BlockReference always explodes.
			switch(HatchImportMode)
			{
				case hatchImportType.ByPatternName:

					string exportedHatchName = hatch.patternName();

					if (exportedHatchName == "SOLID")
						return ReadSolidHatch(hatch, data);
					else
					{
						var br = ExplodeToBlockReference(data, hatch, "Hatch", hatch.explode, true);
						// The list holds whatever ExplodeToBlockReference returned, which is null
						// when exploding fails.
						return new List<Entity> { br };
					}

				case hatchImportType.HatchRegion:
					return ReadSolidHatch(hatch, data);
				case hatchImportType.BlockReference:
					var br1 = ExplodeToBlockReference(data, hatch, "Hatch", hatch.explode, true);
					return new List<Entity> { br1 };
				default:
					// Any hatchImportType value not handled above throws.
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Rebuilds every boundary loop in the hatch plane as one curve. Polyline loops go through
		/// a temporary OdDbPolyline. Edge loops are converted edge by edge and joined into a
		/// CompositeCurve. A duplicated line edge, an unsupported edge type or a NURBS edge that
		/// Curve rejects returns null for the whole hatch, not only for that loop. When no loop
		/// yields a curve, the result is also null rather than an empty list.
		/// </summary>
		protected List<Entity>/*!*/ ReadSolidHatch(Teigha.TD.OdDbHatch/*dotLiquid*/ hatch, ReadEntityData data)
		{
			var entitiesList = new List<ICurve>();

			Plane hatchPlane;
			Teigha.Core.OdGePlane opPlane = new Teigha.Core.OdGePlane();
			Teigha.TD.Planarity myPlanarity;

			// The hatch plane is what lifts the 2D loop and edge coordinates into 3D throughout
			// this method.
			hatch.getPlane(opPlane, out myPlanarity);
			hatchPlane = ToPlane(opPlane);

			// Loop for each boundary loop
			for (int i = 0; i < hatch.numLoops(); i++)
			{
				var type = (Teigha.TD.OdDbHatch.HatchLoopType) hatch.loopTypeAt(i);

				// The loop type is a bit set, so the polyline flag is tested with a mask.
				if ((type & Teigha.TD.OdDbHatch.HatchLoopType.kPolyline) == Teigha.TD.OdDbHatch.HatchLoopType.kPolyline)
				{
					Teigha.Core.OdGePoint2dArray pts = new Teigha.Core.OdGePoint2dArray();
					Teigha.Core.OdGeDoubleArray pArray = new Teigha.Core.OdGeDoubleArray();
					hatch.getLoopAt(i, pts, pArray);

					using (Teigha.TD.OdDbPolyline polyline = Teigha.TD.OdDbPolyline.createObject())
					{
						// Capacity is one more than the point count to make room for the closing
						// vertex.
						polyline.reset(false, (uint) (pts.Count + 1));

						Teigha.Core.OdGePoint2d firstPnt = new Teigha.Core.OdGePoint2d();

						// Bulge
						if (pArray.Count > 0)
						{
							// The first point is added again at the end with its own bulge, so 4
							// loop points give 5 vertices whose last equals the first.
							double firstBulge = double.NaN;
							for (int j = 0; j < pts.Count; j++)
							{
								polyline.addVertexAt((uint) j, pts[j], pArray[j], 0.0, 0.0);
								if (j == 0)
								{
									firstPnt = new Teigha.Core.OdGePoint2d(pts[j]);
									firstBulge = pArray[j];
								}
							}

							if (firstPnt != null) polyline.addVertexAt((uint) pts.Count, firstPnt, firstBulge, 0.0, 0.0);
						}
						else
						{
							for (int j = 0; j < pts.Count; j++)
							{
								polyline.addVertexAt((uint) j, pts[j]);
								if (j == 0)
								{
									firstPnt = new Teigha.Core.OdGePoint2d(pts[j]);
								}
							}

							if (firstPnt != null) polyline.addVertexAt((uint) pts.Count, firstPnt);
						}

						// Passing hatchPlane lets ConvertPolylineToEntity place the 2D vertices in
						// the hatch plane. The "as" cast yields null if the result is not a curve.
						var curve = ConvertPolylineToEntity(polyline, 2, data, hatchPlane) as ICurve;
						entitiesList.Add(curve);
					}
				}
				else
				{
					var er = new Teigha.TD.EdgeArray();
					hatch.getLoopAt(i, er);

					var aux = new List<ICurve>();

					for (int j = 0; j < er.Count; j++)
					{
						var ge2d = er[j];

						try
						{
							switch (ge2d.type())
							{
								case Teigha.Core.OdGe.EntityId.kLineSeg2d:
									// The concrete wrapper is created over the edge's native
									// pointer with false as the ownership flag; the edge itself is
									// disposed in the finally block below.
									var refS = Teigha.Core.OdGeCurve2d.getCPtr(ge2d);
									var lineSeg = new Teigha.Core.OdGeLineSeg2d(refS.Handle, false);

									var s1 = new Point2D(lineSeg.startPoint().x, lineSeg.startPoint().y);
									var e1 = new Point2D(lineSeg.endPoint().x, lineSeg.endPoint().y);

									var line = new Line(hatchPlane.PointAt(s1), hatchPlane.PointAt(e1));
									// A line whose start and end points both lie within 1e-12 of
									// an earlier line in this loop is treated as a multiplied
									// border. The whole hatch is then dropped.
									foreach (var curve in aux)
									{
										if (curve is Line
											&& Point3D.Distance(curve.StartPoint, line.StartPoint) < 1e-12
											&& Point3D.Distance(curve.EndPoint, line.EndPoint) < 1e-12)
										{
											errorLog.AppendLine($@"Hatch-association {GetHandleString(hatch)} -> {ge2d} failed (border element multiplied). Border is skipped.");
											return null; // Eliminate multiple boundaries
										}
									}
									aux.Add(line);
									break;

								case Teigha.Core.OdGe.EntityId.kCircArc2d:
									var refArc = Teigha.Core.OdGeCurve2d.getCPtr(ge2d);
									var arc = new Teigha.Core.OdGeCircArc2d(refArc.Handle, false);

									Point2D c = new Point2D(arc.center().x, arc.center().y);

									var p1 = hatchPlane;
									double start = arc.startAng();
									double end = arc.endAng();
									// A clockwise arc is built in a plane whose Y axis is negated,
									// so its start and end angles can be used unchanged. The
									// center is projected again into that flipped plane.
									if (arc.isClockWise())
									{
										p1 = new Plane(hatchPlane.Origin, hatchPlane.AxisX, -1 * hatchPlane.AxisY);
										c = p1.Project(hatchPlane.PointAt(c));
									}

									// A sweep that Utility.AreEqual judges equal to 2π gives a
									// Circle; any other sweep gives an Arc.
									if (Utility.AreEqual(arc.endAng() - arc.startAng(), 2 * Math.PI, 2 * Math.PI))
									{
										aux.Add(new Circle(p1, c, arc.radius()));
									}
									else
									{
										aux.Add(new Arc(p1, c, arc.radius(), start, end));
									}

									break;

								case Teigha.Core.OdGe.EntityId.kEllipArc2d:
									var refEll = Teigha.Core.OdGeCurve2d.getCPtr(ge2d);
									var ell = new Teigha.Core.OdGeEllipArc2d(refEll.Handle, false);

									var center = new Point2D(ell.center().x, ell.center().y);

									var majorAxis = new Vector3D(ell.majorAxis().x, ell.majorAxis().y);
									var minorAxis = new Vector3D(ell.minorAxis().x, ell.minorAxis().y);

									// The 2D axis directions are lifted into 3D as offsets from
									// the plane origin and normalised. They then span the
									// ellipse's own plane, and the center is projected into it.
									majorAxis = Vector3D.Subtract(hatchPlane.PointAt(majorAxis), hatchPlane.Origin);
									minorAxis = Vector3D.Subtract(hatchPlane.PointAt(minorAxis), hatchPlane.Origin);
									majorAxis.Normalize();
									minorAxis.Normalize();

									var ep = new Plane(hatchPlane.Origin, majorAxis, minorAxis);
									center = ep.Project(hatchPlane.PointAt(center));

									if (Utility.AreEqual(ell.endAng() - ell.startAng(), 2 * Math.PI, 2 * Math.PI))
									{
										aux.Add(new Ellipse(ep, center, ell.majorRadius(), ell.minorRadius()));
									}
									else
									{
										aux.Add(new EllipticalArc(ep, ep.PointAt(center), ell.majorRadius(), ell.minorRadius(), ell.startAng(), ell.endAng()));
									}
									break;

								case Teigha.Core.OdGe.EntityId.kNurbCurve2d:
									var refSpl = Teigha.Core.OdGeCurve2d.getCPtr(ge2d);
									var spl = new Teigha.Core.OdGeNurbCurve2d(refSpl.Handle, false);

									var controlPoints = new Point4D[spl.numControlPoints()];

									// Rational control points are stored in homogeneous form: a
									// point at (1, 2, 0) with weight 0.5 becomes (0.5, 1, 0, 0.5).
									if (spl.isRational())
									{
										for (int k = 0; k < controlPoints.Length; k++)
										{
											var tmp = spl.controlPointAt(k);
											double weight1 = spl.weightAt(k);
											var wpt = hatchPlane.PointAt(tmp.x, tmp.y);

											controlPoints[k] = new Point4D(wpt.X * weight1, wpt.Y * weight1, wpt.Z * weight1, weight1);
										}
									}
									else
									{
										for (int k = 0; k < controlPoints.Length; k++)
										{
											var tmp = spl.controlPointAt(k);
											var wpt = hatchPlane.PointAt(tmp.x, tmp.y);

											controlPoints[k] = new Point4D(wpt.X, wpt.Y, wpt.Z);
										}
									}

									// The knots are copied from the native array one by one into a
									// managed array for ReduceNurbsData.
									var knots = new double[spl.knots().length()];
									for (int k = 0; k < knots.Length; k++)
									{
										knots[k] = spl.knots()[k];
									}

									// ReduceNurbsData takes the degree, knots, control points and
									// knot tolerance and returns the knot vector and control
									// points that the Curve is actually built from.
									ReduceNurbsData(spl.degree(), knots, controlPoints, spl.knots().tolerance(), out List<double> knotVector, out List<Point4D> transformedControlPoints);

									Curve sr;
									try
									{
										sr = new Curve(spl.degree(),
														  knotVector.ToArray(),
														  transformedControlPoints.ToArray(),
														  true);
									}
									catch (Exception)
									{
										// If the Curve constructor rejects the data, the whole
										// hatch is dropped.
										return null;
									}

									aux.Add(sr);
									break;

								default:
									errorLog.AppendLine($@"Hatch-association {GetHandleString(hatch)} -> {ge2d} failed (type currently not supported). Border is skipped.");
									return null;
							}
						}
						finally
						{
							if (ge2d != null)
								ge2d.Dispose();
						}
					} // for

					// A loop with several edges becomes a CompositeCurve and a single edge is used
					// as is; a loop with no edges adds nothing.
					if (aux.Count > 1)
						entitiesList.Add(new CompositeCurve(aux));
					else if (aux.Count == 1)
						entitiesList.Add(aux[0]);
				}
			} // for

			List<Entity> l = null;
			if (entitiesList.Count > 0)
			{
				l = new List<Entity>();
				Entity region = new HatchRegion(entitiesList);
				ApplyEntityProperties(region, hatch, data);
				l.Add(region);
			}

			return l;
		}

		/// <summary>
		/// Explodes the entity with its own explodeGeometry method into a block labelled
		/// "Explodable" and returns the reference, or null when exploding fails.
		/// </summary>
		private Entity ReadExplodedGeometry(Teigha.TD.OdDbEntity/*dotLiquid*/ e, ReadEntityData data)
		{
			return ExplodeToBlockReference(data, e, "Explodable", e.explodeGeometry, true);
		}

		/// <summary>
		/// Autocad Point
		/// </summary>
		/// <returns>A new <see cref="Point"/> entity</returns>
		private Entity ReadPoint(Teigha.TD.OdDbEntity/*dotLiquid*/ e, ReadEntityData data)
		{
			var myPnt = e as Teigha.TD.OdDbPoint;
			// ToCoordinates3d returns the X, Y and Z values as a three-element array.
			double[] p = ToCoordinates3d(myPnt.position());
			var point = new Point(p[0], p[1], p[2]);

			ApplyEntityProperties(point, myPnt, data);
			return point;
		}

		private Entity ReadLine(Teigha.TD.OdDbEntity/*dotLiquid*/ e, ReadEntityData data)
		{
			var myLine = e as Teigha.TD.OdDbLine;
			double[] p0 = ToCoordinates3d(myLine.startPoint());
			double[] p1 = ToCoordinates3d(myLine.endPoint());
			var line = new Line(p0[0], p0[1], p0[2], p1[0], p1[1], p1[2]);

			double thickness = myLine.thickness();
			if ((thickness == 0) || !ExtrudeByThickness) // line without thickness
			{
				ApplyEntityProperties(line, myLine, data);
				return line;
			}
			else
			{
				var normal = new Vector3D(VectorToCoordinates(myLine.normal()));
				Entity extrusion;
				double scale = GetEntityTolerance(e);

				// The extrusion vector is the normal times the thickness. Scale comes from
				// GetEntityTolerance(e).
				extrusion = line.ExtrudeAsSurface(normal * thickness, 0, scale)[0];
				ApplyEntityProperties(extrusion, myLine, data);
				return extrusion;
			}
		}

		private Entity ReadXline(Teigha.TD.OdDbEntity/*dotLiquid*/ e, ReadEntityData data)
		{
			var x = e as Teigha.TD.OdDbXline;

			double[] p = ToCoordinates3d(x.basePoint());
			double[] n = VectorToCoordinates(x.unitDir());

			var xline = new Xline(new Point3D(p), new Vector3D(n));

			ApplyEntityProperties(xline, x, data);
			return xline;
		}

		private Entity ReadArc(Teigha.TD.OdDbEntity/*dotLiquid*/ e, ReadEntityData data)
		{
			var myArc = e as Teigha.TD.OdDbArc;
			// The center is taken in the OCS plane built from the arc normal. FixEndAngle adjusts
			// the end angle against the start before the Arc is built.
			Plane p = CreateOcsPlane(VectorToCoordinates(myArc.normal()));

			double end = myArc.endAngle();
			Utility.FixEndAngle(myArc.startAngle(), ref end);

			Arc arc;
			Entity extrusion;

			// An arc with a radius of 1e-12 or less is not imported and gives null.
			if (myArc.radius() > 1e-12)
			{
				arc = new Arc(p, new Point3D(ToCoordinates3d(myArc.center())), myArc.radius(), myArc.startAngle(), end);

				double thickness = myArc.thickness();
				if ((thickness == 0) || !ExtrudeByThickness) // arc without thickness
				{
					ApplyEntityProperties(arc, myArc, data);
					return arc;
				}
				else
				{
					GetEntityTolerance(e);

					// The extrusion follows the arc plane's Z axis scaled by the thickness; only
					// the first surface is returned.
					extrusion = arc.ExtrudeAsSurface(arc.Plane.AxisZ * thickness)[0];
					ApplyEntityProperties(extrusion, myArc, data);
					return extrusion;
				}
			}

			return null;
		}

		private Entity ReadCircle(Teigha.TD.OdDbEntity/*dotLiquid*/ e, ReadEntityData data)
		{
			var myCircle = e as Teigha.TD.OdDbCircle;

			Plane plane = CreateOcsPlane(VectorToCoordinates(myCircle.normal()));

			// A circle with a radius of 1e-12 or less gives null. A thick circle is extruded along
			// its plane's Z axis when ExtrudeByThickness is on.
			if (myCircle.radius() > 1e-12)
			{
				var circle = new Circle(plane, new Point3D(ToCoordinates3d(myCircle.center())), myCircle.radius());

				double thickness = myCircle.thickness();
				if ((thickness == 0) || !ExtrudeByThickness) // circle without thickness
				{
					ApplyEntityProperties(circle, myCircle, data);
					return circle;
				}
				else
				{
					GetEntityTolerance(e);

					Entity extrusion = circle.ExtrudeAsSurface(circle.Plane.AxisZ * thickness)[0];
					ApplyEntityProperties(extrusion, myCircle, data);
					return extrusion;
				}
			}

			return null;
		}

		private Entity ReadEllipse(Teigha.TD.OdDbEntity/*dotLiquid*/ e, ReadEntityData data)
		{
			var myEllipse = e as Teigha.TD.OdDbEllipse;

			var ocsAxisX = new Vector3D();
			var ocsAxisY = new Vector3D();
			Transformation.AutocadOCS(new Vector3D(VectorToCoordinates(myEllipse.normal())), out ocsAxisX, out ocsAxisY);

			Vector3D majorAxis = new Vector3D(VectorToCoordinates(myEllipse.majorAxis()));
			Vector3D minorAxis = new Vector3D(VectorToCoordinates(myEllipse.minorAxis()));

			// The ellipse plane is spanned directly by the major and minor axis vectors. Their
			// lengths become the radii, and the start and end parameters are used as angles.
			Plane plane = new Plane(Point3D.Origin, majorAxis, minorAxis);

			double endAngle;
			double startAngle;
			myEllipse.getEndParam(out endAngle);
			myEllipse.getStartParam(out startAngle);
			Utility.FixEndAngle(startAngle, ref endAngle);

			double majorRadius = majorAxis.Length;
			double minorRadius = minorAxis.Length;

			// Both radii must exceed 1e-12, otherwise no entity is returned.
			if (majorRadius > 1e-12 && minorRadius > 1e-12)
			{
				var ellipseArc = new EllipticalArc(plane, new Point3D(ToCoordinates3d(myEllipse.center())),
												   majorRadius, minorRadius, startAngle, endAngle);
				ApplyEntityProperties(ellipseArc, myEllipse, data);
				return ellipseArc;
			}

			return null;
		}

		private Entity/*?*/ ReadText(Teigha.TD.OdDbEntity/*dotLiquid*/ e, ReadEntityData data)
		{
			var ot = e as Teigha.TD.OdDbText;

			string text = ot.textString();

			double height = ot.height();
			// The horizontal and vertical modes are mapped to an MText attachment point, which
			// then picks the Eyeshot alignment.
			Teigha.TD.OdDbMText.AttachmentPoint attachment = WriteDatabase.GetAttachmentPoint(ot.horizontalMode(), ot.verticalMode());
			Text.alignmentType alignment = WriteDatabase.GetAlignment(attachment);

			Plane plane = CreateOcsPlane(VectorToCoordinates(ot.normal()));
			// The OCS plane from the text normal is turned about its own Z axis by the text
			// rotation.
			plane.Rotate(ot.rotation(), plane.AxisZ, Point3D.Origin);

			double[] position = ToCoordinates3d(ot.position());

			// Base-left, aligned and fit text keep the insertion position; every other attachment
			// anchors at the alignment point.
			switch (attachment)
			{
				case Teigha.TD.OdDbMText.AttachmentPoint.kBaseLeft:
				case Teigha.TD.OdDbMText.AttachmentPoint.kBaseAlign:
				case Teigha.TD.OdDbMText.AttachmentPoint.kBaseFit:
					break;

				default:
					position = ToCoordinates3d(ot.alignmentPoint());
					break;
			}

			// The text style record is opened for read only to get its name. "STANDARD" is passed
			// on as an empty style name.
			string styleName = ((Teigha.TD.OdDbTextStyleTableRecord)
				Teigha.TD.OdDbTextStyleTableRecord.cast((Teigha.Core.OdRxObject)ot.textStyle().openObject(Teigha.TD.OpenMode.kForRead, false))).getName();

			var textNormal = new Text(plane, new Point3D(position), CleanTextFormatting(text), height, alignment, styleName != "STANDARD" ? styleName : String.Empty);

			textNormal.Backward = ot.isMirroredInX();
			textNormal.UpsideDown = ot.isMirroredInY();
			textNormal.WidthFactor = ot.widthFactor();

			ApplyEntityProperties(textNormal, ot, data);

			// Properties are applied before this check, but text that is blank after
			// CleanTextFormatting and trimming still returns null.
			if (textNormal.TextString.Trim().Length > 0)
				return textNormal;

			return null;
		}

		/// <summary>
		/// Replaces every "%%" with Environment.NewLine, searching again from the start after each
		/// replacement. For example, "A%%B" becomes "A", a new line, then "B". The loop ends
		/// because each pass removes one "%%" and inserts no '%'.
		/// </summary>
		private string ReplaceLineBreaks(string text)
		{
			while (true)
			{
				int startText = text.IndexOf(@"%%");

				if (startText < 0)
					break;

				string begin = text.Substring(0, startText);
				string end = text.Substring(startText + 2, text.Length - startText - 2);

				text = begin + System.Environment.NewLine + end;
			}

			return text;
		}
	}
}
