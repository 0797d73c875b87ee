using System;
using System.Text;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	public abstract partial class AnalyticSurf
	{
		/// <summary>Number given to the surface when the model is written out.</summary>
		public TranslationIdentifier TranslationID { get; set; }

		/// <summary>
		/// Where the edges of the parameter rectangle (V start, V end, U start, U end) shrink to a
		/// point, and whether that point is a pole the surface passes smoothly through.
		/// </summary>
		internal sealed class CollapsedEdges
		{
			/// <summary>The point each edge shrinks to; null where it does not.</summary>
			public readonly Point3D[] Points = new Point3D[4];

			/// <summary>True where the point is a pole (the normal turns smoothly round it).</summary>
			public readonly bool[] Poles = new bool[4];

			private bool calculated;

			public bool isCalculated() => calculated;

			internal void SetCalculated() => calculated = true;
		}

		/// <summary>The collapsed edges, found by <see cref="areGenDefCollapsedEdgesCalculated"/>.</summary>
		[NonSerialized]
		internal CollapsedEdges collapsedEdges = new CollapsedEdges();

		/// <summary>Finds the collapsed edges once; true when they are known.</summary>
		internal bool areGenDefCollapsedEdgesCalculated()
		{
			if (collapsedEdges == null)
				collapsedEdges = new CollapsedEdges();
			if (!collapsedEdges.isCalculated() && FindCollapsedEdges(collapsedEdges.Points, collapsedEdges.Poles))
				collapsedEdges.SetCalculated();
			return collapsedEdges.isCalculated();
		}

		/// <summary>Fills the points and poles of the collapsed edges; false when they cannot be found.</summary>
		internal virtual bool FindCollapsedEdges(Point3D[] points, bool[] poles) => true;

		/// <summary>
		/// The surface made large enough to hold loops: the kinds given by an equation have no
		/// edges and hold them as they are.
		/// </summary>
		public virtual AnalyticSurf GetExtended(ICurve[] loops) => this;

		/// <summary>A text with the kind of the surface and its data.</summary>
		public string Dump(linearUnitsType linearUnits = linearUnitsType.Unitless, massUnitsType massUnits = massUnitsType.Unitless, LayerKeyedCollection layers = null, MaterialKeyedCollection materials = null, BlockKeyedCollection blocks = null)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(GetType().Name + " " + Index);
			AppendData(sb);
			return sb.ToString();
		}

		internal virtual void AppendData(StringBuilder sb)
		{
		}
	}

	public partial class PlanarSurf
	{
		internal override void AppendData(StringBuilder sb)
		{
			sb.AppendLine("Origin: " + Plane.Origin);
			sb.AppendLine("Axis X: " + Plane.AxisX);
			sb.AppendLine("Axis Z: " + Plane.AxisZ);
		}
	}

	public partial class CylindricalSurf
	{
		internal override void AppendData(StringBuilder sb)
		{
			base.AppendData(sb);
			sb.AppendLine("Radius: " + Radius);
		}
	}

	public partial class ConicalSurf
	{
		internal override void AppendData(StringBuilder sb)
		{
			base.AppendData(sb);
			sb.AppendLine("Half angle: " + HalfAngle);
		}

		/// <summary>The apex, where the V edge at radius zero shrinks to a point that is not a pole.</summary>
		internal override bool FindCollapsedEdges(Point3D[] points, bool[] poles)
		{
			double tan = Math.Tan(HalfAngle);
			if (Math.Abs(tan) < 1e-12)
				return true;
			points[0] = Plane.Origin - (Radius / tan) * Plane.AxisZ;
			return true;
		}
	}

	public partial class SphericalSurf
	{
		/// <summary>The two poles on the axis, ends of the V edges.</summary>
		internal override bool FindCollapsedEdges(Point3D[] points, bool[] poles)
		{
			points[0] = Plane.Origin - Radius * Plane.AxisZ;
			points[1] = Plane.Origin + Radius * Plane.AxisZ;
			poles[0] = poles[1] = true;
			return true;
		}
	}

	public partial class ToroidalSurf
	{
		internal override void AppendData(StringBuilder sb)
		{
			base.AppendData(sb);
			sb.AppendLine("Major radius: " + MajorRadius);
			sb.AppendLine("Minor radius: " + MinorRadius);
		}
	}

	public partial class RevolvedSurf
	{
		/// <summary>
		/// Each end of the generatrix lying on the axis; a pole when the generatrix meets the
		/// axis square to it.
		/// </summary>
		internal override bool FindCollapsedEdges(Point3D[] points, bool[] poles)
		{
			if (Generatrix == null)
				return false;
			double tolerance = 1e-6 * Math.Max(1.0, Point3D.Distance(Generatrix.StartPoint, Generatrix.EndPoint));
			Interval domain = Generatrix.Domain;
			for (int end = 0; end < 2; end++)
			{
				double t = end == 0 ? domain.t0 : domain.t1;
				Point3D p = Generatrix.PointAt(t);
				Local(p, out double x, out double y, out _);
				if (Math.Sqrt(x * x + y * y) > tolerance)
					continue;
				Vector3D tangent = Generatrix.TangentAt(t);
				tangent.Normalize();
				points[end] = p;
				poles[end] = Math.Abs(Vector3D.Dot(tangent, Plane.AxisZ)) < 1e-6;
			}
			return true;
		}
	}

	public partial class NurbsSurf
	{
		/// <summary>Seam 0 at the start of U when closed along U, seam 1 at the start of V when closed along V.</summary>
		internal override int SeamCount => 2;

		internal override bool IsOnSeam(Point3D point, int index, double tolerance)
		{
			Surface surface = ToSurface();
			if (index == 0 ? !surface.IsClosedU : !surface.IsClosedV)
				return false;
			Curve seam = index == 0 ? surface.IsocurveV(surface.DomainU.t0) : surface.IsocurveU(surface.DomainV.t0);
			seam.ClosestPointTo(point, out double t);
			return Point3D.Distance(seam.PointAt(t), point) <= tolerance;
		}

		/// <summary>Each edge of the control grid whose points all coincide.</summary>
		internal override bool FindCollapsedEdges(Point3D[] points, bool[] poles)
		{
			int lastU = ControlPoints.GetLength(0) - 1, lastV = ControlPoints.GetLength(1) - 1;
			points[0] = CommonPoint(i => ControlPoints[i, 0], lastU);
			points[1] = CommonPoint(i => ControlPoints[i, lastV], lastU);
			points[2] = CommonPoint(j => ControlPoints[0, j], lastV);
			points[3] = CommonPoint(j => ControlPoints[lastU, j], lastV);
			return true;
		}

		private static Point3D CommonPoint(Func<int, Point4D> at, int last)
		{
			Point3D first = at(0).Euclid;
			for (int k = 1; k <= last; k++)
				if (Point3D.Distance(first, at(k).Euclid) > Utility.TOL9 * Math.Max(1.0, at(k).MaximumCoordinate))
					return null;
			return first;
		}

		/// <summary>
		/// A copy enlarged by a quarter in each open direction (up to four times) until every
		/// start point of the loops lies on it within 1e-6 of its control box diagonal; this
		/// surface when they already do.
		/// </summary>
		public override AnalyticSurf GetExtended(ICurve[] loops)
		{
			Surface surface = new Surface(DegreeU, KnotVectorU, DegreeV, KnotVectorV, ControlPoints);
			if (HoldsLoops(surface, loops))
				return this;
			surface = (Surface)surface.Clone();
			for (int i = 0; i < 4; i++)
			{
				surface.Enlarge(0.25);
				if (HoldsLoops(surface, loops))
					break;
			}
			return new NurbsSurf(surface.DegreeU, surface.KnotVectorU, surface.DegreeV, surface.KnotVectorV, surface.ControlPoints, Index);
		}

		private static bool HoldsLoops(Surface surface, ICurve[] loops)
		{
			double tolerance = surface.GetControlBoxSize().Diagonal * 1e-6;
			foreach (ICurve loop in loops)
				foreach (ICurve curve in loop.GetIndividualCurves())
					if (!surface.ContainsPoint(curve.StartPoint, tolerance))
						return false;
			return true;
		}
	}
}
