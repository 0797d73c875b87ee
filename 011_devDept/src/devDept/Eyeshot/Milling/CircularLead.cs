using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Diagnostics;
using static devDept.Eyeshot.Entities.Toolpath;

namespace devDept.Eyeshot.Milling
{
    /// <summary>
    /// Arc shaped lead-in/out move.
    /// </summary>
    public class CircularLead:Lead
    {
		/// <summary>
		/// Lead constructor.
		/// </summary>
		/// <param name="radius">Lead radius.</param>
        public CircularLead(double radius)
        {
            // The arc centre sits one radius along +Y from the origin, so an arc of this radius
            // passes through the origin at angle 1.5π, where the lead meets the path. For example,
            // radius 2 gives centre (0,2) and the touch point (0,0).
            center = Plane.XY;
            center.Translate(0, radius, 0);
            this.radius = radius;
            BuildAsLollipop(radius, 0);
        }

        /// <summary>
        /// Builds the quarter arc motion of the lead.
        /// </summary>
        /// <param name="tolerance">Tolerance.</param>
        /// <param name="leadIn">True for a lead-in, false for a lead-out.</param>
        public override void Init(cutDirectionType cutDirection, double tolerance, bool leadIn)
        {
            CircularMotion motion;
            // A lead-in runs from π to 1.5π and ends at the origin. A lead-out runs from 1.5π to
            // 2π and starts there, so both join the path at the same point.
            if (leadIn)
                motion = new CircularMotion(center, radius, new Interval(Math.PI, 1.5 * Math.PI), motionType.G01, 0, 0, string.Empty) { Approach = approachType.Lead };
            else
                motion = new CircularMotion(center, radius, new Interval(1.5 * Math.PI, 2 * Math.PI), motionType.G01, 0, 0, string.Empty) { Approach = approachType.Lead };

            // Motions has to be set before base.Init runs, so the base initialisation works on
            // this arc.
            Motions = new Motion[] { motion };
            base.Init(cutDirection, tolerance, leadIn);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Plane center;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly double radius;
	}
}
