using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// A NURBS curve in the (u, v) parameter space of a surface that trims it, together with the
	/// 3D edge it follows and where it stands in the trimming loops.
	/// </summary>
	[Serializable]
	public class TrimCurve : Curve
	{
		/// <summary>The 3D curve this trim follows on the surface.</summary>
		public ICurve Edge;

		/// <summary>Position of this trim in its loop.</summary>
		public int Index;

		/// <summary>Face, loop and shell the trim was made for.</summary>
		internal Brep.FaceKey afgj;

		/// <summary>Set once the trim was matched to a face edge.</summary>
		internal bool matchedToEdge;

		/// <summary>Surface whose parameter space the trim lies in.</summary>
		internal Surface OwnerSurface;

		/// <summary>Indices of the faces on either side of the trim.</summary>
		internal int[] BoundingFaces;

		/// <summary>Set on trims added only to close a loop, that lie on no real edge.</summary>
		internal bool isAuxiliary;

		internal TrimCurve()
		{
		}

		protected TrimCurve(TrimCurve another) : base(another)
		{
			Edge = another.Edge == null ? null : (ICurve)((Entity)another.Edge).Clone();
			Index = another.Index;
			afgj = another.afgj;
			matchedToEdge = another.matchedToEdge;
			OwnerSurface = another.OwnerSurface;
			BoundingFaces = another.BoundingFaces;
			isAuxiliary = another.isAuxiliary;
		}

		/// <summary>Face and loop the trim was made for, under the name most callers use.</summary>
		internal Brep.FaceKey ContourInfo
		{
			get { return afgj; }
			set { afgj = value; }
		}

		/// <inheritdoc />
		public override object Clone()
		{
			return new TrimCurve(this);
		}

		/// <summary>
		/// The writer's entry for a curve, as a B-spline record of its NURBS form: rational curves
		/// with their weights, others with the plain control points (each written with W as a
		/// fourth value).
		/// </summary>
		internal static GeometryEntry CreateFrom(ICurve curve)
		{
			Curve nurbs = curve.GetNurbsForm();
			Element2 element;
			if (nurbs.IsRational)
			{
				System.Collections.Generic.List<HomogeneousPoint> weightedPoints = new System.Collections.Generic.List<HomogeneousPoint>();
				foreach (Point4D controlPoint in nurbs.ControlPoints)
					weightedPoints.Add(new HomogeneousPoint(controlPoint.X / controlPoint.W, controlPoint.Y / controlPoint.W, controlPoint.Z / controlPoint.W, controlPoint.W));
				element = new CurveRecord(nurbs.Degree, new System.Collections.Generic.List<double>(nurbs.KnotVector), weightedPoints);
			}
			else
			{
				System.Collections.Generic.List<CartesianPointData> points = new System.Collections.Generic.List<CartesianPointData>();
				foreach (Point4D controlPoint in nurbs.ControlPoints)
					points.Add(new CartesianPointData(new double[] { controlPoint.X / controlPoint.W, controlPoint.Y / controlPoint.W, controlPoint.Z / controlPoint.W, controlPoint.W }));
				element = new SpectralSeries(nurbs.Degree, new System.Collections.Generic.List<double>(nurbs.KnotVector), points);
			}
			return new GeometryEntry(element);
		}

		/// <summary>The writer's entry for the base curve of a surface (see <see cref="CreateFrom"/>).</summary>
		internal static GeometryEntry GetCurveParams(ICurve curve)
		{
			return CreateFrom(curve);
		}
	}
}
