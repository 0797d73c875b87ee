/*
 * Converts Teigha/ODA drawing entities into Eyeshot entities: attribute definitions and
 * references, lightweight, 2D and 3D polylines, splines, faces and polyface meshes. The polyline
 * converters build an OCS plane from the entity normal and hand vertex data to ConvertBulgedCurve.
 * That method returns a LinearPath when no vertex has a bulge, and otherwise a CompositeCurve of
 * lines and arcs. When the source has a non-zero thickness and ExtrudeByThickness is set, the
 * resulting curve is extruded along the normal. Every converter ends by passing its result through
 * ApplyEntityProperties together with the source entity and blockData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teigha.Core;
using Teigha.TD;
using devDept.Eyeshot.Entities;
using Attribute = devDept.Eyeshot.Entities.Attribute;
using devDept.Geometry;
using Entity = devDept.Eyeshot.Entities.Entity;
using Surface = devDept.Eyeshot.Entities.Surface;
using Mesh = devDept.Eyeshot.Entities.Mesh;
using Point = devDept.Eyeshot.Entities.Point;
using Triangle = devDept.Eyeshot.Entities.Triangle;
using Text = devDept.Eyeshot.Entities.Text;
using Dimension = devDept.Eyeshot.Entities.Dimension;
using LinearPath = devDept.Eyeshot.Entities.LinearPath;

namespace devDept.Eyeshot.Translators
{
	public partial class ReadAutodesk : ReadFileAsyncWithDrawings
	{
		#region Attributes

		/// <summary>
		/// Creates an Attribute Reference
		/// </summary>
		private AttributeReference CreateAttributeReference(OdDbAttribute e, ReadEntityData blockData)
		{
			AttributeReference res;

			double height = e.height();

			// The horizontal and vertical modes are combined into one attachment point, which
			// drives both the Eyeshot alignment and the choice of insertion point below.
			OdDbMText.AttachmentPoint ap = WriteDatabase.GetAttachmentPoint(e.horizontalMode(), e.verticalMode());
			Text.alignmentType al = WriteDatabase.GetAlignment(ap);

			// The text plane is the OCS plane of the normal, turned by the attribute's rotation
			// about its own Z axis through the origin.
			Plane pl = CreateOcsPlane(VectorToCoordinates(e.normal()));
			pl.Rotate(e.rotation(), pl.AxisZ, Point3D.Origin);
			Point3D pt = new Point3D(ToCoordinates3d(e.position()));

			// Base-left, base-align and base-fit text is anchored at position(); every other
			// attachment point is anchored at alignmentPoint() instead.
			switch (ap)
			{
				case OdDbMText.AttachmentPoint.kBaseLeft:
				case OdDbMText.AttachmentPoint.kBaseAlign:
				case OdDbMText.AttachmentPoint.kBaseFit:
					break;
				default:
					pt = new Point3D(ToCoordinates3d(e.alignmentPoint()));
					break;
			}

			res = new AttributeReference(pl, pt, CleanTextFormatting(e.textString()), height);
			res.Alignment = al;
			res.Backward = e.isMirroredInX();
			res.UpsideDown = e.isMirroredInY();
			res.WidthFactor = e.widthFactor();
			res.Constant = e.isConstant();
			res.Verify = e.isVerifiable();
			res.Preset = e.isPreset();

			string styleName = OdDbTextStyleTableRecord.cast(e.textStyle().openObject(OpenMode.kForRead, false)).getName();
			// A style named "STANDARD" is stored as an empty StyleName, and any other name is kept
			// as it is.
			res.StyleName = styleName == "STANDARD" ? string.Empty : styleName;

			ApplyEntityProperties(res, e, blockData);
			res.Invisible = e.isInvisible();
			return res;
		}

		/// <summary>
		/// Creates a Block Attribute Definition
		/// </summary>
		private Entity CreateAttribute(OdDbEntity e, ReadEntityData blockData)
		{
			OdDbAttributeDefinition ad = e as OdDbAttributeDefinition;

			double height = ad.height();

			OdDbMText.AttachmentPoint ap = WriteDatabase.GetAttachmentPoint(ad.horizontalMode(), ad.verticalMode());
			Text.alignmentType al = WriteDatabase.GetAlignment(ap);

			Plane pl = CreateOcsPlane(VectorToCoordinates(ad.normal()));
			pl.Rotate(ad.rotation(), pl.AxisZ, Point3D.Origin);
			double[] pt = ToCoordinates3d(ad.position());

			// The anchor rule is the same as in CreateAttributeReference: the base-line modes keep
			// position(), and the rest switch to alignmentPoint().
			switch (ap)
			{
				case OdDbMText.AttachmentPoint.kBaseLeft:
				case OdDbMText.AttachmentPoint.kBaseAlign:
				case OdDbMText.AttachmentPoint.kBaseFit:
					break;
				default:
					pt = ToCoordinates3d(ad.alignmentPoint());
					break;
			}

			var res = new devDept.Eyeshot.Entities.Attribute(pl, new Point3D(pt), ad.tag(), CleanTextFormatting(ad.textString()), height)
			{
				Alignment = al,
				Backward = ad.isMirroredInX(),
				UpsideDown = ad.isMirroredInY(),
				WidthFactor = ad.widthFactor(),
				Prompt = ad.prompt(),
				Constant = ad.isConstant(),
				Verify = ad.isVerifiable(),
				Preset = ad.isPreset()
			};

			string styleName = OdDbTextStyleTableRecord.cast(ad.textStyle().openObject(OpenMode.kForRead, false)).getName();
			res.StyleName = styleName == "STANDARD" ? string.Empty : styleName;

			ApplyEntityProperties(res, ad, blockData);
			res.Invisible = ad.isInvisible();
			return res;
		}

		#endregion

		#region Polylines

		/// <summary>
		/// Creates a polyline/lwpolyline entity.
		/// </summary>
		private Entity ConvertPolylineToEntity(OdDbEntity e, int entType, ReadEntityData blockData, Plane dcsPlane)
		{
			OdDbPolyline cp = e as OdDbPolyline;

			// A DCS plane supplied by the caller takes precedence, and the OCS plane built from
			// the normal is used only when that argument is null.
			Plane pl = dcsPlane;

			if (pl == null)
				pl = CreateOcsPlane(VectorToCoordinates(cp.normal()));

			// ConvertBulgedCurve returns null when every segment of a bulged polyline is
			// degenerate, and that null is returned unchanged by the else branch.
			ICurve c = ConvertBulgedCurve(cp, entType, (int)cp.numVerts(), pl, cp.hasBulges(), blockData);

			// if thickness != 0 return the extrusion.
			if (c != null && cp.thickness() != 0 && ExtrudeByThickness)
			{
				Vector3D normal = new Vector3D(VectorToCoordinates(cp.normal()));
				double chordTol = GetEntityTolerance(e);

				// If the extrusion yields exactly one surface, that surface is used; any other
				// count falls back to a smooth mesh built with the entity's chord tolerance.
				Surface[] res = c.ExtrudeAsSurface(normal * (double)cp.thickness());

				Entity tmp;
				if (res.Length == 1)
					tmp = res[0];
				else
					tmp = c.ExtrudeAsMesh(normal * (double)cp.thickness(), chordTol, Eyeshot.Entities.Mesh.natureType.Smooth);

				ApplyEntityProperties(tmp, cp, blockData);
				return tmp;
			}
			else
				return (Entity)c;
		}

		/// <summary>
		/// Creates a LinearPath entity from an OdDb2dPolyline entity.
		/// </summary>
		private Entity ConvertStraight2dPolyline(OdDb2dPolyline e, int numberOfVertex, ReadEntityData blockData)
		{
			// Builds a LinearPath only for polylines without bulges and throws otherwise, so a
			// caller that needs arcs must use Convert2dPolylineToEntity.
			Plane pl = CreateOcsPlane(VectorToCoordinates(e.normal()));

			int cont = 0;
			bool hasBulges = HasBulges(e, ref cont);

			if (hasBulges)
				throw new EyeshotException("2dPolyline with vertex bulges not supported.");

			List<Point3D> ptl = new List<Point3D>();

			OdDbObjectIterator vertexIterator = e.vertexIterator();
			vertexIterator.start();
			while (!vertexIterator.done())
			{
				OdDb2dVertex x = vertexIterator.entity() as OdDb2dVertex;

				if (x != null)
				{
					cont++;
					// Z comes from the polyline elevation, not the vertex, and the point is mapped
					// through the OCS plane.
					ptl.Add(pl.PointAt(ClampCoordinate(x.position().x), ClampCoordinate(x.position().y), ClampCoordinate(e.elevation())));//important use original elevation
				}

				vertexIterator.step();
			}

			// The first point is appended as a clone whenever the polyline is closed, even when
			// the last point already equals it.
			if (e.isClosed())
				ptl.Add((Point3D)ptl[0].Clone());

			LinearPath ccmp = new LinearPath(ptl);
			ApplyEntityProperties(ccmp, e, blockData);

			return (Entity)ccmp;
		}

		/// <summary>
		/// Returns True if any bulge is detected.
		/// </summary>
		private static bool HasBulges(OdDb2dPolyline e, ref int num)
		{
			// Scans 2D vertices until it meets the first non-zero bulge, so num ends up counting
			// only the vertices up to and including that one. The count is added to whatever value
			// the caller passed in.
			bool hasBulges = false;

			OdDbObjectIterator vertexIterator = e.vertexIterator();
			vertexIterator.start();
			while (!vertexIterator.done())
			{
				OdDb2dVertex x = vertexIterator.entity() as OdDb2dVertex;
				if (x != null)
				{
					num++;
					if (x.bulge() != 0)
					{
						hasBulges = true;
						break;
					}
				}
				vertexIterator.step();
			}

			return hasBulges;
		}

		/// <summary>
		/// Creates a 2dpolyline entity
		/// </summary>
		private Entity Convert2dPolylineToEntity(OdDbEntity e, int entType, ReadEntityData blockData)
		{
			OdDb2dPolyline cp = e as OdDb2dPolyline;

			// First pass: count the 2D vertices and note whether any of them has a bulge. The
			// count sizes the arrays in ConvertBulgedCurve, so this pass must filter vertex types
			// exactly as that method does.
			Plane pl = CreateOcsPlane(VectorToCoordinates(cp.normal()));
			bool hasBulges = false;
			int cont = 0;

			OdDbObjectIterator vertexIterator = cp.vertexIterator();
			vertexIterator.start();
			while (!vertexIterator.done())
			{
				// Each vertex is opened read-only by id and disposed by the using block;
				// non-vertex objects are skipped.
				using (OdDbObject t2 = vertexIterator.objectId().openObject(OpenMode.kForRead, false))
				{
					if (t2 is OdDb2dVertex)
					{
						OdDb2dVertex x = (OdDb2dVertex)t2;
						cont++;

						if (x.bulge() != 0)
							hasBulges = true;
					}
				}
				vertexIterator.step();
			}

			ICurve c = ConvertBulgedCurve(cp, entType, cont, pl, hasBulges, blockData);

			// if thickness != 0 return the extrusion.
			if (c != null && cp.thickness() != 0 && ExtrudeByThickness)
			{
				Vector3D normal = new Vector3D(VectorToCoordinates(cp.normal()));
				double chordTol = GetEntityTolerance(e);

				Surface[] res = c.ExtrudeAsSurface(normal * (double)cp.thickness());

				Entity tmp;
				if (res.Length == 1)
					tmp = res[0];
				else
					tmp = c.ExtrudeAsMesh(normal * (double)cp.thickness(), chordTol, Eyeshot.Entities.Mesh.natureType.Smooth);

				ApplyEntityProperties(tmp, cp, blockData);
				return tmp;
			}
			else
				return (Entity)c;
		}

		/// <summary>
		/// Creates a given curve from an OdDbCurve.
		/// </summary>
		/// <param name="entType">2=OdDbPolyline, 3=OdDb2dPolyline</param>
		private ICurve ConvertBulgedCurve(OdDbCurve e, int entType, int numberOfVertex, Plane pl, bool hasBulges, ReadEntityData blockData)
		{
			Point2D p1;
			Point2D p2;

			// Without bulges, the vertices become a single LinearPath whose GlobalWidth is taken
			// from the source widths.
			if (!hasBulges)
			{
				int i;
				List<Point3D> ptl = new List<Point3D>();

				double globWidth = 0;

				if (entType == 2)    // *POLYLINE
				{
					#region OdDbPolyline
					OdDbPolyline p = e as OdDbPolyline;
					globWidth = p.getConstantWidth();

					// The index i always lies below numberOfVertex, so the modulo leaves it
					// unchanged.
					for (i = 0; i < numberOfVertex; i++)
					{
						OdGePoint2d p0 = new OdGePoint2d();
						p.getPointAt((uint)(i % numberOfVertex), p0);
						ptl.Add(pl.PointAt(ClampCoordinate(p0.x), ClampCoordinate(p0.y), ClampCoordinate(p.elevation())));//important use original elevation
					}

					#endregion
				}
				else
				{
					#region OdDb2dPolyline

					OdDb2dPolyline p = e as OdDb2dPolyline;
					// The default start width is only a fallback, because the loop overwrites
					// globWidth with each vertex's start width and the last vertex's value is the
					// one kept.
					globWidth = p.defaultStartWidth();

					OdDbObjectIterator vertexIterator = p.vertexIterator();
					vertexIterator.start();
					while (!vertexIterator.done())
					{
						using (OdDbObject t2 = vertexIterator.objectId().openObject(OpenMode.kForRead, false))
						{
							if (t2 is OdDb2dVertex)
							{
								OdDb2dVertex x = (OdDb2dVertex)t2;

								globWidth = x.startWidth();

								ptl.Add(pl.PointAt(ClampCoordinate(x.position().x), ClampCoordinate(x.position().y), ClampCoordinate(p.elevation())));//important use original elevation
							}
						}
						vertexIterator.step();
					}
					#endregion
				}

				// A closing point is added only when the polyline is closed and its last point
				// differs from its first.
				if (e.isClosed() && !ptl[0].Equals(ptl.Last()))
					ptl.Add((Point3D)ptl[0].Clone());

				LinearPath ccmp = new LinearPath(ptl) { GlobalWidth = globWidth };
				ApplyEntityProperties(ccmp, e, blockData);

				return ccmp;
			}
			else
			{
				#region When the 2dpolyline or polyline has bulges...
				int i;
				List<ICurve> curveList = new List<ICurve>();

				OdGePoint2d[] points2D = null;
				OdGePoint3d[] points3D = null;

				// Bulge i belongs to the segment that starts at vertex i. Only one point array is
				// filled, points2D for lightweight polylines and points3D otherwise, and the
				// segment loop picks the array by the same entType test.
				double[] bulges = new double[numberOfVertex];

				double elevation;

				if (entType == 2) // *POLYLINE
				{
					OdDbPolyline p = e as OdDbPolyline;

					elevation = p.elevation();

					points2D = new OdGePoint2d[numberOfVertex];
					for (i = 0; i < numberOfVertex; i++)
					{
						points2D[i] = new OdGePoint2d();
						p.getPointAt((uint)i, points2D[i]);
						bulges[i] = p.getBulgeAt((uint)i);
					}
				}
				else // *2D POLYLINE
				{
					OdDb2dPolyline p = e as OdDb2dPolyline;

					elevation = p.elevation();

					int j = 0;
					points3D = new OdGePoint3d[numberOfVertex];

					OdDbObjectIterator vertexIterator = p.vertexIterator();
					vertexIterator.start();
					while (!vertexIterator.done())
					{
						using (OdDbObject t2 = vertexIterator.objectId().openObject(OpenMode.kForRead, false))
						{
							if (t2 is OdDb2dVertex)
							{
								OdDb2dVertex x = (OdDb2dVertex)t2;
								points3D[j] = x.position();
								bulges[j++] = x.bulge();
							}
						}
						vertexIterator.step();
					}

					#endregion
				}

				// For a closed polyline, one extra iteration covers the wrap-around segment. With
				// 4 vertices, maxIte is 5 and the loop runs i = 0..3, so the last segment runs
				// from vertex 3 back to (3+1)%4 = 0. An open polyline with 4 vertices runs i =
				// 0..2, giving 3 segments.
				int maxIte = e.isClosed() ? numberOfVertex + 1 : numberOfVertex;

				for (i = 0; i < maxIte - 1; i++)
				{
					if (entType == 2)
					{
						p1 = new Point2D(ToCoordinates2d(points2D[i]));
						p2 = new Point2D(ToCoordinates2d(points2D[(i + 1) % numberOfVertex]));
					}
					else
					{
						p1 = new Point2D(ToCoordinates3d(points3D[i]));
						p2 = new Point2D(ToCoordinates3d(points3D[(i + 1) % numberOfVertex]));
					}

					// Zero-length segments are dropped, so a repeated vertex produces no curve.
					if (Point2D.AreEqual(p1, p2))
						continue;

					double bulge = bulges[i];

					if (bulge == 0)
					{
						#region Line
						// Both endpoints take Z from the polyline elevation and are mapped from
						// OCS into the plane.
						Line lin = new Line(pl.PointAt(ClampCoordinate(p1.X), ClampCoordinate(p1.Y), ClampCoordinate(elevation)), pl.PointAt(ClampCoordinate(p2.X), ClampCoordinate(p2.Y), ClampCoordinate(elevation)));
						curveList.Add(lin);
						#endregion
					}
					else
					{
						#region Arc

						// The bulge is the tangent of a quarter of the included angle, and the
						// sagitta equals halfLength·bulge. The radius comes from the chord-sagitta
						// relation. Example: p1=(0,0), p2=(2,0), bulge=1 gives halfLength=1,
						// sagitta=1, radius=(1+1)/2=1, and totalAngle=4·atan(1)=π, so the segment
						// is a semicircle.
						double halfLength = (Vector2D.Subtract(p2, p1).Length / 2);
						if (halfLength <= 0) continue;

						double verticalDistance = halfLength * bulge;
						double radius = (halfLength * halfLength + verticalDistance * verticalDistance) / (2 * verticalDistance);

						// Calculates the center of the arc
						double distanceFromCenterToMidPoint = radius - verticalDistance;
						double totalAngle = Math.Atan(bulge) * 4;
						Point2D midPoint = p1 + 0.5 * (p2 - p1);
						Vector2D rotateNormalized = new Vector2D(-(p2.Y - p1.Y), p2.X - p1.X);
						rotateNormalized.Normalize();
						Vector2D centerOffset = distanceFromCenterToMidPoint * rotateNormalized;
						Point2D tmpCtr = new Point2D(midPoint.X + centerOffset.X, midPoint.Y + centerOffset.Y);
						// Calculates the angle of the firstVertex point with respect to the center of the arc

						double param1 = Utility.ArcTanProblem(p1.X - tmpCtr.X, p1.Y - tmpCtr.Y);

						// Arcs with a near-zero radius or sweep are omitted; the radius sign is
						// removed because the direction is already carried by the sweep.
						if (Math.Abs(radius) > 1e-12 && Math.Abs(totalAngle) > 1e-12)
						{
							Arc arc1 = new Arc(pl, pl.PointAt(ClampCoordinate(tmpCtr.X), ClampCoordinate(tmpCtr.Y), ClampCoordinate(elevation)), Math.Abs(radius), param1, param1 + totalAngle);
							curveList.Add(arc1);
						}
						#endregion
					}
				}

				if (curveList.Count == 0) return null;

				// The composite is created empty and receives the source properties before the
				// collected segments are assigned as its CurveList.
				CompositeCurve cc = new CompositeCurve(new ICurve[0]);
				ApplyEntityProperties(cc, e, blockData);
				cc.CurveList = curveList;
				return cc;
			}
		}

		#endregion
		#region Polyline3D

		/// <summary>
		/// Creates a polyline entity
		/// </summary>
		private Entity Convert3dPolyline(OdDbEntity e, ReadEntityData blockData)
		{
			OdDb3dPolyline ply = e as OdDb3dPolyline;
			// The poly type decides the output: quadratic and cubic spline types become NURBS
			// curves, and every other type becomes a LinearPath.
			Poly3dType polyType = ply.polyType();

			List<Point3D> ptl = new List<Point3D>();

			OdDbObjectIterator vertexIterator = ply.vertexIterator();
			vertexIterator.start();
			while (!vertexIterator.done())
			{
				using (OdDbObject t2 = vertexIterator.entity())
				{
					if (t2 is OdDb3dPolylineVertex)
					{
						OdGePoint3d pos = ((OdDb3dPolylineVertex)t2).position();
						ptl.Add(new Point3D(ToCoordinates3d(pos)));
					}
				}
				vertexIterator.step();
			}

			// The closing point is added before the degree is chosen, so for a closed spline
			// polyline it also becomes an extra control point.
			if (ply.isClosed() && !ptl[0].Equals(ptl.Last()))
				ptl.Add((Point3D)ptl[0].Clone());

			int degree = 0;
			int numOfVertices = ptl.Count;
			switch (polyType)
			{
				case Poly3dType.kQuadSplinePoly:
					// The degree is capped by the point count, since a degree-p curve needs at
					// least p+1 control points. Two points give degree 1. A cubic type with three
					// points gives degree 2.
					if (numOfVertices == 2)
						degree = 1;
					else
						degree = 2;

					double[] knots = devDept.Eyeshot.Entities.NurbsBase.UniformKnotVector(degree, numOfVertices);

					Point4D[] contolPoints = new Point4D[numOfVertices];

					// Vertices are used directly as control points of a uniform-knot NURBS, and no
					// weight is passed to Point4D.
					for (int i = 0; i < ptl.Count; i++)
						contolPoints[i] = new Point4D(ptl[i].X, ptl[i].Y, ptl[i].Z);

					Entity curve1 = new Curve(degree, knots, contolPoints);
					ApplyEntityProperties(curve1, ply, blockData);
					return curve1;

				case Poly3dType.kCubicSplinePoly:
					if (numOfVertices == 2)
						degree = 1;
					else if (numOfVertices == 3)
						degree = 2;
					else
						degree = 3;

					knots = devDept.Eyeshot.Entities.NurbsBase.UniformKnotVector(degree, numOfVertices);

					contolPoints = new Point4D[numOfVertices];

					for (int i = 0; i < ptl.Count; i++)
						contolPoints[i] = new Point4D(ptl[i].X, ptl[i].Y, ptl[i].Z);

					Entity curve2 = new Curve(degree, knots, contolPoints);
					ApplyEntityProperties(curve2, ply, blockData);
					return curve2;
			}

			LinearPath lpe = new LinearPath(ptl);
			ApplyEntityProperties(lpe, ply, blockData);
			return lpe;
		}

		#endregion

		#region Splines

		/// <summary>
		/// Creates a Spline entity.
		/// </summary>
		private Entity ConvertSpline(OdDbEntity e, ReadEntityData blockData)
		{
			OdDbSpline s = e as OdDbSpline;

			var contolPoints = new Point4D[s.numControlPoints()];

			int degree;
			OdGePoint3dArray controlPoints = new OdGePoint3dArray();
			OdGeDoubleArray knots = new OdGeDoubleArray();
			OdGeDoubleArray weights = new OdGeDoubleArray();
			double controlPointTol, knotTol;

			// getNurbsData fills the control point, knot and weight arrays and reports the degree
			// and the knot tolerance used below.
			s.getNurbsData(out degree, out bool rational, out bool closed, out bool periodic, controlPoints, knots, weights, out controlPointTol, out knotTol);

			// Rational control points are stored in homogeneous form as (x·w, y·w, z·w, w).
			// Example: (1,2,0) with weight 2 becomes (2,4,0,2).
			if (s.isRational())
			{
				for (int i = 0; i < contolPoints.Length; i++)
				{
					OdGePoint3d pointTemp = controlPoints[i];
					double w = weights[i];
					contolPoints[i] = new Point4D(pointTemp.x * w, pointTemp.y * w, pointTemp.z * w, w);
				}
			}
			else
			{
				for (int i = 0; i < contolPoints.Length; i++)
				{
					OdGePoint3d pointTemp = controlPoints[i];
					contolPoints[i] = new Point4D(pointTemp.x, pointTemp.y, pointTemp.z);
				}
			}

			// Knot runs are simplified before the curve is built, using ten times the spline's
			// knot tolerance as the comparison allowance.
			ReduceNurbsData(degree, knots.ToArray(), contolPoints, knotTol * 10, out List<double> knts, out List<Point4D> cntrlPoints);

			// If the Curve constructor throws for the simplified data, the spline is converted to
			// null.
			try
			{
				Entity curve = new Curve(degree, knts.ToArray(), cntrlPoints.ToArray(), true);
				ApplyEntityProperties(curve, s, blockData);
				return curve;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Collapses each interior knot whose value recurs degree places later into degree copies,
		/// and drops one control point at that joint. Trace with degree 1, knots [0,0,1,1,2,2] and
		/// four control points: knotsTotal=5, and knts starts as [0,0]. At i=2, knots[2]==knots[3],
		/// so 1 is added once, cp[0] is kept, oldJ becomes 2 and i skips ahead. The tail adds [2,2]
		/// and then cp[2], cp[3]. The result is knots [0,0,1,2,2] with cp[0], cp[2], cp[3].
		/// </summary>
		private static void ReduceNurbsData(int degree, double[] knots, Point4D[] contolPoints, double fitTol, out List<double> knts, out List<Point4D> cntrlPoints)
		{
			int k;
			knts = new List<double>();
			cntrlPoints = new List<Point4D>();

			int knotsTotal = knots.Length - degree;

			// The curve start is clamped with degree+1 copies of the first knot.
			for (k = 0; k <= degree; k++)
				knts.Add(knots[0]);

			int j = 0;
			int oldJ = 0;

			for (int i = degree + 1; i < knotsTotal - 1; i++)
			{
				double knotTemp = knots[i];
				if (knotTemp == knots[i + degree] || knotTemp == knots[i + degree] - fitTol)
				{
					for (k = 0; k < degree; k++)
						knts.Add(knotTemp);

					for (int l = oldJ; l < oldJ + i - j - 1; l++)
						cntrlPoints.Add(contolPoints[l]);

					oldJ += i - j;
					j = i;
					// The knots that were just merged are skipped, and the loop's i++ moves past
					// the run.
					i += degree;
				}
				else
				{
					knts.Add(knotTemp);
				}
			}

			// The end is clamped with degree+1 copies of knots[knotsTotal], which is the knot at
			// Length−degree.
			for (k = 0; k <= degree; k++)
				knts.Add(knots[knotsTotal]);

			// Every control point from the last joint onward is kept.
			for (int i = oldJ; i < contolPoints.Length; i++)
				cntrlPoints.Add(contolPoints[i]);
		}

		#endregion

		#region Solids

		/// <summary>
		/// Creates a Face, either a Triangle or a Quad.
		/// </summary>
		private Entity ConvertFace(OdDbEntity e, ReadEntityData blockData)
		{
			OdDbFace cp = e as OdDbFace;

			Point3D[] vertices = new Point3D[4];

			//the last is only used for quads, triangles have the last two points with the same value.
			for (ushort i = 0; i < 4; i++)
			{
				OdGePoint3d p = new OdGePoint3d();
				cp.getVertexAt(i, p);
				vertices[i] = new Point3D(ToCoordinates3d(p));
			}

			// The face is a triangle when the third and fourth corners compare equal under
			// Point3D's == operator, and a quad otherwise.
			if (vertices[2] == vertices[3])
			{
				Triangle tri = new Triangle(vertices[0], vertices[1], vertices[2]) {VisibleEdgeFlag = 0};
				// Each visible edge sets one bit in VisibleEdgeFlag, with edge 0 as bit 0x01
				// through edge 3 as 0x08. Example: edges 0 and 2 visible on a triangle give 0x05.
				if (cp.isEdgeVisibleAt(0)) { tri.VisibleEdgeFlag |= 0x01; }
				if (cp.isEdgeVisibleAt(1)) { tri.VisibleEdgeFlag |= 0x02; }
				if (cp.isEdgeVisibleAt(2)) { tri.VisibleEdgeFlag |= 0x04; }
				ApplyEntityProperties(tri, cp, blockData);

				return tri;
			}
			else
			{
				Quad quad = new Quad(vertices[0], vertices[1], vertices[2], vertices[3]) {VisibleEdgeFlag = 0};
				if (cp.isEdgeVisibleAt(0)) { quad.VisibleEdgeFlag |= 0x01; }
				if (cp.isEdgeVisibleAt(1)) { quad.VisibleEdgeFlag |= 0x02; }
				if (cp.isEdgeVisibleAt(2)) { quad.VisibleEdgeFlag |= 0x04; }
				if (cp.isEdgeVisibleAt(3)) { quad.VisibleEdgeFlag |= 0x08; }
				ApplyEntityProperties(quad, cp, blockData);

				return quad;
			}
		}

		private Entity ConvertPolyFaceMesh(OdDbEntity e, ReadEntityData blockData)
		{
			OdDbPolyFaceMesh pfc = e as OdDbPolyFaceMesh;

			Mesh msh = BuildPolyFaceMesh(pfc);

			ApplyEntityProperties(msh, pfc, blockData);

			return msh;
		}

		/// <summary>
		/// Vertices and face records come through the same iterator. Faces store only indices, so
		/// the triangles are resolved against vertexList once the loop ends.
		/// </summary>
		private Mesh BuildPolyFaceMesh(OdDbPolyFaceMesh pfc)
		{
			Mesh msh = new Mesh();
			List<Point3D> vertexList = new List<Point3D>((int)pfc.numVertices());
			List<IndexTriangle> triangleList = new List<IndexTriangle>();

			OdDbObjectIterator vertexIterator = pfc.vertexIterator();
			vertexIterator.start();
			while (!vertexIterator.done())
			{
				using (OdDbObject t2 = vertexIterator.entity())
				{
					if (t2 is OdDbPolyFaceMeshVertex)
					{
						OdGePoint3d pos = (t2 as OdDbPolyFaceMeshVertex).position();
						vertexList.Add(new Point3D(ToCoordinates3d(pos)));
					}
					else if (t2 is OdDbFaceRecord)
					{
						OdDbFaceRecord faceRecord = (OdDbFaceRecord)t2;

						// Face indices are 1-based, and 0 marks an unused slot. Math.Abs removes
						// the sign, so only the magnitude selects a vertex.
						int vertexIndex1 = faceRecord.getVertexAt(0);
						int vertexIndex2 = faceRecord.getVertexAt(1);
						int vertexIndex3 = faceRecord.getVertexAt(2);
						int vertexIndex4 = faceRecord.getVertexAt(3);

						// A face needs three non-zero indices. Each triangle is added only if its
						// three vertices are distinct.
						if (vertexIndex1 != 0 && vertexIndex2 != 0 && vertexIndex3 != 0)
						{
							if (Math.Abs(vertexIndex1) != Math.Abs(vertexIndex2) && Math.Abs(vertexIndex1) != Math.Abs(vertexIndex3) &&
								Math.Abs(vertexIndex2) != Math.Abs(vertexIndex3))
							{
								triangleList.Add(new SmoothTriangle(Math.Abs(vertexIndex1) - 1,
									Math.Abs(vertexIndex2) - 1, Math.Abs(vertexIndex3) - 1));
							}

							// A fourth non-zero index splits the quad along the 1–3 diagonal.
							// Example: indices 1, -2, 3, 4 give triangles (0,1,2) and (0,2,3).
							if (vertexIndex3 != vertexIndex4 && vertexIndex4 != 0 && Math.Abs(vertexIndex1) != Math.Abs(vertexIndex3) &&
								Math.Abs(vertexIndex1) != Math.Abs(vertexIndex4) && Math.Abs(vertexIndex3) != Math.Abs(vertexIndex4))
							{
								triangleList.Add(new SmoothTriangle(Math.Abs(vertexIndex1) - 1,
									Math.Abs(vertexIndex3) - 1, Math.Abs(vertexIndex4) - 1));
							}
						}
					}
				}
				vertexIterator.step();
			}

			// The triangles are assigned before the vertices, and both arrays are set before the
			// mesh is returned.
			msh.Triangles = triangleList.ToArray();
			msh.Vertices = vertexList.ToArray();
			msh.RegenMode = regenType.CompileOnly;

			return msh;
		}
		#endregion
	}
}
