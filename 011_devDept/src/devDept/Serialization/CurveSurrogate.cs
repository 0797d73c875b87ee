using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a NURBS <see cref="Curve"/>: degree, knot vector and control points,
	/// over the common entity attributes.
	/// </summary>
	public class CurveSurrogate : EntitySurrogate
	{
		public CurveSurrogate(Curve curve) : base(curve)
		{
		}

		public int Degree { get; set; }

		public double[] KnotVector { get; set; }

		public Point4D[] ControlPoints { get; set; }

		internal int GetP()
		{
			return Degree;
		}

		internal double[] GetU()
		{
			return KnotVector;
		}

		internal Point4D[] GetPw()
		{
			return ControlPoints;
		}

		protected override Entity ConvertToObject()
		{
			Curve curve = new Curve(this);
			CopyDataToObject(curve);
			return curve;
		}

		protected override void CopyDataFromObject(Entity entity)
		{
			Curve curve = (Curve)entity;
			Degree = curve.Degree;
			KnotVector = curve.KnotVector;
			ControlPoints = curve.ControlPoints;

			base.CopyDataFromObject(entity);
		}
	}
}
