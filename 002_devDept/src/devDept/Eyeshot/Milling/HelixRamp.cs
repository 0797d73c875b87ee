using System;
using System.Diagnostics;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Milling
{
	public class HelixRamp : Ramp
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly double radius;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly double initialAngle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly bool reverseTwist;

		public HelixRamp(double radius, double angleInRad, double clearanceHeight, bool reverseTwist = true) : base(clearanceHeight)
		{
			this.radius = radius;
			this.initialAngle = angleInRad;
			this.reverseTwist = reverseTwist;
			BuildAsLollipop(radius, 0);
		}

		public override void Init(cutDirectionType cutDirection, double tolerance, double height)
		{
			LinearPath helix = LinearPath.CreateHelix(radius, initialAngle, height + clearanceHeight, tolerance, reverseTwist);
			helix.Rotate(-Math.PI / 2, Vector3D.AxisZ);
			helix.Translate(0, radius, 0);
			Points = helix.Vertices;
			base.Init(cutDirection,tolerance,height);
		}
	}
}
