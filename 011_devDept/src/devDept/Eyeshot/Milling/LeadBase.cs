using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using static devDept.Eyeshot.Entities.Toolpath;

namespace devDept.Eyeshot.Milling
{
	/// <summary>
	/// A move that brings the cutter onto a pass or takes it off (a lead or a ramp), given in its own
	/// frame: the pass runs along +X from the origin, where the lead meets it, and +Y is the left of
	/// the pass. A subclass builds <see cref="Motions"/> (or <see cref="Points"/>) in Init.
	/// </summary>
	public abstract class LeadBase
	{
		protected LeadBase()
		{
		}

		/// <summary>
		/// The moves of the lead, in its frame.
		/// </summary>
		public Motion[] Motions { get; set; }

		/// <summary>
		/// The lead as a polyline, in its frame; Init turns it into <see cref="Motions"/>.
		/// </summary>
		public Point3D[] Points { get; set; }

		/// <summary>
		/// The outline of the room the lead needs beside the pass, in its frame, checked against the
		/// part before the lead is used; null when the lead's own points are checked.
		/// </summary>
		internal Point3D[] InterPoints { get; set; }

		/// <summary>
		/// The cut direction the lead was last initialized for.
		/// </summary>
		protected cutDirectionType CutDirection { get; private set; }

		/// <summary>
		/// Initializes the lead for a cut direction: a lead given by <see cref="Points"/> gets one
		/// feed move per span (a ramp when it changes height, else a lead).
		/// </summary>
		public virtual void Init(cutDirectionType cutDirection)
		{
			CutDirection = cutDirection;

			if (Points == null || Points.Length < 2)
				return;

			approachType approach = Points[0].Z != Points[Points.Length - 1].Z ? approachType.Ramp : approachType.Lead;
			Motion[] motions = new Motion[Points.Length - 1];
			for (int i = 0; i < motions.Length; i++)
				motions[i] = new LinearMotion((Point3D)Points[i].Clone(), (Point3D)Points[i + 1].Clone(), motionType.G01, 0, 0, string.Empty) { Approach = approach };
			Motions = motions;
		}

		/// <summary>
		/// Sets <see cref="InterPoints"/> to a lollipop: the circle of the given radius that touches
		/// the pass at the origin from the left, with a stick of the given length back along the
		/// pass from the origin.
		/// </summary>
		protected void BuildAsLollipop(double radius, double stickLength)
		{
			const int sides = 16;
			List<Point3D> points = new List<Point3D>(sides + 2);
			if (stickLength > 0)
				points.Add(new Point3D(-stickLength, 0, 0));
			for (int i = 0; i <= sides; i++)
			{
				double a = 1.5 * Math.PI + 2 * Math.PI * i / sides;
				points.Add(new Point3D(radius * Math.Cos(a), radius + radius * Math.Sin(a), 0));
			}
			InterPoints = points.ToArray();
		}

		/// <summary>
		/// The points of the lead placed on the path at the index: its motions' points (or, when
		/// <paramref name="useMotions"/> is false and there is one, the lollipop), turned to run
		/// along the path and mirrored to the other side for conventional cuts. With an unknown
		/// cut direction (<paramref name="knownCutDirection"/> false) the lead's own is used.
		/// </summary>
		internal Point3D[] GetLeadShapeConsideringCutDirection(Point3D[] path, int index, bool knownCutDirection, bool useMotions)
		{
			bool forward = index < path.Length - 1;
			cutDirectionType direction = knownCutDirection ? CutDirection : cutDirectionType.Climb;
			Vector2D dir = forward ? new Vector2D(path[index], path[index + 1]) : new Vector2D(path[index - 1], path[index]);
			Transformation mirror = direction == cutDirectionType.Conventional ? (Transformation)new Mirror(Plane.XZ) : new Identity();
			Transformation placement = new Translation(path[index].AsVector) * new Rotation(dir.Angle, Vector3D.AxisZ) * mirror;

			List<Point3D> points = new List<Point3D>();
			if (!useMotions && InterPoints != null)
				points.AddRange(InterPoints);
			else if (Motions != null)
				foreach (Motion m in Motions)
					points.AddRange(m.GetPoints(0));

			Point3D[] result = new Point3D[points.Count];
			for (int i = 0; i < result.Length; i++)
				result[i] = placement * points[i];
			return result;
		}

		/// <summary>
		/// True when none of the passes crosses the points (the pass the lead belongs to included).
		/// </summary>
		internal bool ThereAreNotCrashingPointsAlongTheLead(IList<ToolpathBase> passes, ToolpathBase pass, Point3D[] points)
		{
			if (points == null || points.Length < 2)
				return true;
			foreach (ToolpathBase p in passes)
				if (p.IntersectsPath(points))
					return false;
			return true;
		}
	}
}
