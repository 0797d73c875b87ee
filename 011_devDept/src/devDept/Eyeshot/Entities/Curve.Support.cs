using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Curve
	{
		/// <summary>State flags of the NURBS data, carried over by the copy constructor.</summary>
		[NonSerialized]
		internal int nurbsState;

		/// <summary>
		/// The first knot strictly inside the domain where the curve stops (its squared speed is
		/// below tol, as where control points coincide): index is the last occurrence of the knot
		/// and mult its count. False when there is none.
		/// </summary>
		internal bool FindDegenerateKnot(double tol, out int index, out int mult)
		{
			int end = adkd.Length - adkc - 1;
			for (int i = adkc + 1; i < end; i++)
			{
				if (adkd[i] == adkd[i - 1])
					continue;

				int last = i;
				while (last + 1 < end && adkd[last + 1] == adkd[i])
					last++;

				Vector3D speed = Evaluate(adkd[i], 1)[1];
				if (speed.X * speed.X + speed.Y * speed.Y + speed.Z * speed.Z < tol)
				{
					index = last;
					mult = last - i + 1;
					return true;
				}
				i = last;
			}

			index = -1;
			mult = 0;
			return false;
		}

		/// <summary>
		/// The directions of the control points of the derivative (the hodograph) of a polynomial
		/// curve: the legs of the control polygon, zero legs left out (positive knot factors do not
		/// turn them). Null for a rational curve, whose derivative is not a B-spline of these, or
		/// when every leg is zero.
		/// </summary>
		private static Vector3D[] ComputeHodograph(int degree, Point4D[] controlPoints)
		{
			double w = controlPoints[0].W;
			List<Vector3D> legs = new List<Vector3D>(controlPoints.Length - 1);
			for (int i = 0; i < controlPoints.Length - 1; i++)
			{
				if (controlPoints[i + 1].W != w)
					return null;

				Vector3D leg = new Vector3D(controlPoints[i].Euclid, controlPoints[i + 1].Euclid);
				if (!leg.IsZero)
					legs.Add(leg);
			}

			return legs.Count > 0 ? legs.ToArray() : null;
		}

		/// <summary>
		/// The cone around the given directions: its axis is the mean of their unit vectors, its
		/// half angle the widest angle from the axis (half a turn when they cancel out).
		/// </summary>
		private static BoundingCone ComputeConeFromVectors(Vector3D[] vectors)
		{
			Vector3D axis = new Vector3D();
			Vector3D[] units = new Vector3D[vectors.Length];
			for (int i = 0; i < vectors.Length; i++)
			{
				units[i] = (Vector3D)vectors[i].Clone();
				units[i].Normalize();
				axis = axis + units[i];
			}

			BoundingCone cone = new BoundingCone();
			if (axis.Length < Utility.ZeroTolerance)
			{
				cone.Axis = units[0];
				cone.HalfAngle = Math.PI;
				return cone;
			}

			axis.Normalize();
			double halfAngle = 0;
			foreach (Vector3D u in units)
				halfAngle = Math.Max(halfAngle, Vector3D.AngleBetween(axis, u));

			cone.Axis = axis;
			cone.HalfAngle = halfAngle;
			return cone;
		}

		/// <summary>The current tessellation of the curve as a polyline, with the curve's attributes.</summary>
		private LinearPath TessellationAsLinearPath()
		{
			LinearPath path = new LinearPath(Vertices);
			path.CopyAttributes(this);
			return path;
		}
	}
}
