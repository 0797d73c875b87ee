using devDept;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;


/// <summary>
/// The rest of RegionBoolean: curves to outlines and back. Moved unchanged out of RegionBoolean.cs,
/// whose Boolean part waits on ContourBoolean.
/// </summary>
internal static partial class RegionBoolean
{
	internal static Contour ConvertCurveToLoop(ICurve curve, Dictionary<int, EntityRecord> entities)
	{
		Contour contour = null;
		if (curve is Arc arc)
		{
			return FromArc(arc);
		}
		if (curve is Circle circle)
		{
			return FromCircle(circle);
		}
		if (curve is Line line)
		{
			return FromLine(line);
		}
		if (curve is LinearPath linearPath)
		{
			return FromLinearPath(linearPath);
		}
		if (curve is Curve nurbs)
		{
			return FromGenericCurve(nurbs, entities);
		}
		if (curve is EllipticalArc ellipticalArc)
		{
			return FromGenericCurve(ellipticalArc, entities);
		}
		if (curve is Ellipse ellipse)
		{
			return FromGenericCurve(ellipse, entities);
		}
		if (curve is CompositeCurve compositeCurve)
		{
			List<ICurve> subCurves = compositeCurve.CurveList.Where((ICurve currentCurve) => !(currentCurve is Point) && !currentCurve.IsPoint).ToList();
			if (subCurves.Count == 1)
			{
				return ConvertCurveToLoop(subCurves[0], entities);
			}
			// Each sub-curve becomes its vertices without the last one. Every vertex takes the end
			// anchor of the vertex after it, so that the joined chain keeps its links to the
			// source curves.
			BulgedSegment[][] pieceVertices = new BulgedSegment[subCurves.Count][];
			Contour last = null;
			for (int i = 0; i < subCurves.Count; i++)
			{
				last = ConvertCurveToLoop(subCurves[i], entities);
				pieceVertices[i] = new BulgedSegment[last.VerticesCopy().Count - 1];
				for (int j = 0; j < pieceVertices[i].Length; j++)
				{
					pieceVertices[i][j] = last.VerticesCopy()[j];
					pieceVertices[i][j].SetEndAnchor(last.VerticesCopy()[j + 1].GetEndAnchor());
				}
			}
			// The composite counts as closed when its first start point and its last end point
			// agree within Utility.alsn on both X and Y.
			bool closed = Math.Abs(pieceVertices[0][0].GetOriginX() - last.VerticesCopy()[last.VerticesCopy().Count - 1].GetOriginX()) <= Utility.alsn && Math.Abs(pieceVertices[0][0].GetOriginY() - last.VerticesCopy()[last.VerticesCopy().Count - 1].GetOriginY()) <= Utility.alsn;
			List<BulgedSegment> joinedVertices = new List<BulgedSegment>(pieceVertices.Length * 2);
			for (int k = 0; k < pieceVertices.Length; k++)
			{
				joinedVertices.AddRange(pieceVertices[k]);
			}
			if (!closed)
			{
				joinedVertices.Add(last.VerticesCopy()[last.VerticesCopy().Count - 1]);
			}
			else
			{
				int index = joinedVertices.Count - 1;
				// On a closed composite the last vertex can repeat the first one; it is dropped so
				// that the closing segment is not counted twice.
				if (Vector2.AreEqualWithTolerance(joinedVertices[0].GetOrigin(), joinedVertices[index].GetOrigin(), AngleMath.LinearTolerance))
				{
					joinedVertices.RemoveAt(index);
				}
			}
			contour = new Contour(closed, joinedVertices);
			// After joining, each vertex's end anchor is set to the start anchor of the vertex
			// before it, and vertex 0 wraps round to the last vertex when the contour is closed.
			for (int l = 1; l < contour.VerticesCopy().Count; l++)
			{
				contour.VerticesCopy()[l].SetEndAnchor(contour.VerticesCopy()[l - 1].GetStartAnchor());
			}
			if (contour.IsClosed())
			{
				contour.VerticesCopy()[0].SetEndAnchor(contour.VerticesCopy()[contour.VerticesCopy().Count - 1].GetStartAnchor());
			}
		}
		else
		{
			throw new Exception(StringResources.GetString(923195905));
		}
		return contour;
	}

	private static Contour FromLinearPath(LinearPath path)
	{
		Contour contour = new Contour();
		contour.SetClosed(path.IsClosed);
		// A closed path repeats its first point as its last, so that duplicate is left out.
		int vertexCount = (contour.IsClosed() ? (path.Vertices.Length - 1) : path.Vertices.Length);
		for (int i = 0; i < vertexCount; i++)
		{
			contour.AddVertex(path.Vertices[i].X, path.Vertices[i].Y, 0.0, null, false, null, null);
			contour.VerticesCopy()[i].SetEndAnchor(path);
			contour.VerticesCopy()[i].SetStartAnchor(path);
			contour.VerticesCopy()[i].SetStartAnchor(path);
			contour.VerticesCopy()[i].SetStartAnchor(path);
		}
		return contour;
	}

	private static Contour FromLine(Line line)
	{
		Contour contour = new Contour();
		contour.AddVertex(line.StartPoint.X, line.StartPoint.Y, 0.0, null, false, null, null);
		contour.AddVertex(line.EndPoint.X, line.EndPoint.Y, 0.0, null, false, null, null);
		contour.SetClosed(false);
		contour.VerticesCopy()[0].SetEndAnchor(line);
		contour.VerticesCopy()[1].SetEndAnchor(line);
		contour.VerticesCopy()[0].SetStartAnchor(line);
		contour.VerticesCopy()[1].SetStartAnchor(line);
		return contour;
	}

	private static Contour FromNurbs(Curve curve)
	{
		curve.UpdateGeometricalAttributes();
		Contour contour = new Contour();
		if (curve.IsClosed)
		{
			// A closed spline is kept as a single vertex that carries the curve. ExtractCurves
			// accepts one vertex only when it has a curve.
			contour.AddVertex(curve.ControlPoints[0].Euclid.X, curve.ControlPoints[0].Euclid.Y, 0.0, curve, false, null, null);
			contour.SetClosed(curve.IsClosed);
			contour.VerticesCopy()[0].SetEndAnchor(curve);
			contour.VerticesCopy()[0].SetStartAnchor(curve);
		}
		else
		{
			contour.AddVertex(curve.ControlPoints[0].Euclid.X, curve.ControlPoints[0].Euclid.Y, 0.0, curve, false, null, null);
			contour.AddVertex(curve.ControlPoints.Last().Euclid.X, curve.ControlPoints.Last().Euclid.Y, 0.0, null, false, null, null);
			contour.SetClosed(curve.IsClosed);
			contour.VerticesCopy()[0].SetEndAnchor(curve);
			contour.VerticesCopy()[1].SetEndAnchor(curve);
			contour.VerticesCopy()[0].SetStartAnchor(curve);
			contour.VerticesCopy()[1].SetStartAnchor(curve);
		}
		return contour;
	}

	private static Contour FromCircle(Circle circle)
	{
		Contour contour = new Contour();
		// A circle turns into two half-circle segments from the start point to the domain
		// midpoint. Their bulge is ±1 because tan(π/4) = 1, and the sign follows which way the
		// plane normal faces.
		double bulge = (Vector3D.AreOpposite(circle.Plane.AxisZ, Vector3D.AxisZ) ? (-1) : 1);
		Point3D point3D = circle.PointAt(circle.Domain.Mid);
		contour.AddVertex(circle.StartPoint.X, circle.StartPoint.Y, bulge, null, false, null, null);
		contour.AddVertex(point3D.X, point3D.Y, bulge, null, false, null, null);
		contour.SetClosed(true);
		contour.VerticesCopy()[0].SetStartAnchor(circle);
		contour.VerticesCopy()[0].SetEndAnchor(circle);
		contour.VerticesCopy()[1].SetStartAnchor(circle);
		contour.VerticesCopy()[1].SetEndAnchor(circle);
		return contour;
	}

	private static Contour FromArc(Arc arc)
	{
		double bulge;
		// Arcs longer than π are split at the domain midpoint so that each bulge stays within a
		// half turn. The three vertices are start, mid and end, and all are anchored to the
		// original arc.
		if (arc.AngleInRadians > Math.PI)
		{
			arc.SubCurve(arc.Domain.Low, arc.Domain.Mid, out var firstHalf);
			arc.SubCurve(arc.Domain.Mid, arc.Domain.High, out var secondHalf);
			Contour first = ConvertCurveToLoop((Arc)firstHalf, null);
			Contour second = ConvertCurveToLoop((Arc)secondHalf, null);
			Contour contour = new Contour();
			contour.AddVertex(first.VerticesCopy()[0]);
			contour.AddVertex(second.VerticesCopy()[0]);
			contour.AddVertex(second.VerticesCopy()[1]);
			foreach (BulgedSegment item in contour.VerticesCopy())
			{
				item.SetStartAnchor(arc);
				item.SetEndAnchor(arc);
			}
			return contour;
		}
		Vector2 center = new ArcGeometry(arc.Radius, ToVector2(arc.Center.AsVector)).Center;
		double endAngle = PlanarOps.DirectionAngle(center, ToVector2(arc.EndPoint.AsVector));
		double sweep = AngleMath.AngleDelta(PlanarOps.DirectionAngle(center, ToVector2(arc.StartPoint.AsVector)), endAngle);
		// The bulge is tan(sweep/4). For example, a quarter arc gives tan(π/8) ≈ 0.414. Values
		// below 1e-5 are treated as straight, and the sign is flipped for arcs whose plane faces
		// −Z.
		if ((bulge = Math.Abs(Math.Tan(sweep / 4.0))) < 1E-05)
		{
			bulge = 0.0;
		}
		else if (Vector3D.AreOpposite(arc.Plane.AxisZ, Plane.XY.AxisZ))
		{
			bulge *= -1.0;
		}
		Contour contour2 = new Contour();
		contour2.AddVertex(arc.StartPoint.X, arc.StartPoint.Y, bulge, null, false, null, null);
		contour2.AddVertex(arc.EndPoint.X, arc.EndPoint.Y, 0.0, null, false, null, null);
		contour2.SetClosed(false);
		contour2.VerticesCopy()[0].SetStartAnchor(arc);
		contour2.VerticesCopy()[0].SetEndAnchor(arc);
		contour2.VerticesCopy()[1].SetStartAnchor(arc);
		contour2.VerticesCopy()[1].SetEndAnchor(arc);
		return contour2;
	}

	private static Contour FromGenericCurve(ICurve curve, Dictionary<int, EntityRecord> entities)
	{
		return FromNurbs(curve.GetNurbsForm());
	}

	internal static Point3D ToPoint3D(object value)
	{
		if (value is BulgedSegment segment)
		{
			return new Point3D(segment.GetOriginX(), segment.GetOriginY());
		}
		if (value is Vector2 vector)
		{
			return new Point3D(vector.GetX(), vector.GetY());
		}
		return null;
	}

	internal static BulgedSegment CreateVertex(Point3D point, double bulge)
	{
		return new BulgedSegment(point.X, point.Y, bulge);
	}

	internal static Vector2 ToVector2(Vector3D vector)
	{
		return new Vector2(vector.X, vector.Y);
	}
}
