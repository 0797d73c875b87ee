/*
 * Extends a 3D coordinate with a ColoredPoint3D normal and uses Z as a running maximum. The
 * TryRaiseMax methods replace Z only for a strictly higher value, and the first overload also
 * replaces the normal. The two TryUpdate methods first require the candidate to project onto a
 * segment or lie inside a triangle.
 */
using devDept.Geometry;

namespace devDept.Eyeshot
{
	internal sealed class TrackedPoint : Coord3
	{
		public ColoredPoint3D normal;

		public TrackedPoint()
		{
			this.normal = new ColoredPoint3D();
		}

		public TrackedPoint(double x, double y, double z) : base(x, y, z)
		{
			this.normal = new ColoredPoint3D();
		}

		public TrackedPoint(double x, double y, double z, ColoredPoint3D normal) : base(x, y, z)
		{
			this.normal = new ColoredPoint3D(normal);
		}

		/// <summary>
		/// Builds a new ColoredPoint3D from other.normal instead of storing other's normal object.
		/// </summary>
		public TrackedPoint(TrackedPoint other) : base(other.X, other.Y, other.Z)
		{
			this.normal = new ColoredPoint3D(other.normal);
		}

		public TrackedPoint(Coord3 vector) : base(vector.X, vector.Y, vector.Z)
		{
			this.normal = new ColoredPoint3D();
		}

		public bool TryUpdateFromPair(double value, ColoredPoint3D candidate, Coord3 start, Coord3 end)
		{
			bool inside = candidate.IsProjectedOnSegment(start, end);
			return (!inside ? false : this.TryRaiseMax(value, candidate));
		}

		public bool TryUpdateFromCandidate(double value, ColoredPoint3D candidate, Triangle2 triangle)
		{
			bool inside = candidate.IsInsideTriangle(triangle);
			return (!inside ? false : this.TryRaiseMax(value, candidate));
		}

		public bool TryRaiseMax(double value, ColoredPoint3D candidate)
		{
			// Ties are rejected, so among equal values the first candidate keeps its normal.
			bool higher = value > this.Z;
			if (!higher)
			{
				return false;
			}
			this.Z = value;
			this.normal = new ColoredPoint3D(candidate);
			return true;
		}

		public bool TryRaiseMax(double value)
		{
			bool higher = value > this.Z;
			if (!higher)
			{
				return false;
			}
			this.Z = value;
			return true;
		}

		public bool IsBelowMinimum(Triangle2 triangle)
		{
			// Compares against the Z of triangle.Owner.Max and returns true only when this Z is
			// strictly smaller.
			bool below = this.Z < triangle.Owner.Max.Z;
			return (!below ? false : true);
		}

		public ColoredPoint3D GetNormal()
		{
			return this.normal;
		}

		public TrackedPoint CopyFrom(TrackedPoint other)
		{
			bool same = this == other;
			if (same)
			{
				return this;
			}
			this.X = other.X;
			this.Y = other.Y;
			this.Z = other.Z;
			this.normal = new ColoredPoint3D(other.normal);
			return this;
		}

		/// <summary>
		/// The sum gets a fresh default normal; the left operand's normal is not carried over.
		/// </summary>
		public static TrackedPoint operator +(TrackedPoint point, Coord3 vector)
		{
			return new TrackedPoint(point.X + vector.X, point.Y + vector.Y, point.Z + vector.Z);
		}

		public override string ToString()
		{
			return string.Format(StringResolver.Lookup(965905300), base.ToString(), StringResolver.Lookup(965905272), this.normal);
		}
	}
}
