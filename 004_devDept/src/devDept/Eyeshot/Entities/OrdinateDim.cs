using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// An ordinate dimension: the X (<see cref="IsVertical"/>) or Y coordinate of the defining
	/// point, measured from the origin of the dimension plane along its axis, written at the end
	/// of the leader.
	/// </summary>
	[Serializable]
	public class OrdinateDim : Dimension
	{
		/// <summary>
		/// Constructor requiring the plane (its origin is the datum), the defining point, the
		/// leader end point, whether the X coordinate is measured and the text height.
		/// </summary>
		public OrdinateDim(Plane plane, Point3D definingPoint, Point3D leaderEndPoint, bool isVertical, double textHeight)
			: base(plane, plane.Origin, definingPoint, leaderEndPoint, textHeight)
		{
			IsVertical = isVertical;
			UpdateText();
		}

		protected OrdinateDim(OrdinateDim another) : base(another)
		{
			IsVertical = another.IsVertical;
		}

		/// <summary>True when the X coordinate is measured (the leader runs along the Y axis).</summary>
		public bool IsVertical { get; set; }

		/// <summary>The datum the coordinate is measured from, the origin of the plane.</summary>
		public Point3D Origin
		{
			get { return Plane.Origin; }
		}

		/// <summary>The point whose coordinate is measured.</summary>
		public Point3D DefiningPoint
		{
			get { return ExtLine2; }
			set { ExtLine2 = value; }
		}

		/// <summary>The end of the leader, where the text is written.</summary>
		public Point3D LeaderEndPoint
		{
			get { return DimLinePosition; }
			set { DimLinePosition = value; }
		}

		public override double Value => Math.Abs(Vector3D.Dot(new Vector3D(Origin, DefiningPoint), IsVertical ? Plane.AxisX : Plane.AxisY));

		/// <summary>
		/// Adds the leader, from the defining point to the leader end point.
		/// </summary>
		protected override void AddLines(System.Collections.Generic.List<Point3D[]> pairs, bool includeExtensionLines)
		{
			pairs.Add(new[] { (Point3D)DefiningPoint.Clone(), (Point3D)LeaderEndPoint.Clone() });
		}

		public override object Clone()
		{
			return new OrdinateDim(this);
		}
	}
}
