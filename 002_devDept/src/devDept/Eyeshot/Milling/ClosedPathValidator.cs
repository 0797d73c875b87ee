/*
 * A machining region that rejects degenerate or self-intersecting outlines when it is built from
 * points, and accepts a path only when its enabled flag is set and the base region reports the
 * points inside.
 */
namespace devDept.Eyeshot.Milling {
    using System;
    using System.Diagnostics;

    using devDept.Geometry;
    using devDept.Graphics;
    using devDept.Eyeshot;
    using devDept.Eyeshot.Milling;

    internal sealed class ClosedPathValidator : MachiningRegionBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly bool enabled;

        /// <summary>
        /// The outline check runs before the flag is stored, so a bad outline throws instead of
        /// producing an instance. Enabled defaults to false, and with that value IsValidPath always
        /// returns false.
        /// </summary>
        public ClosedPathValidator(Point3D[] points, bool enabled = false) : base(points)
        {
            if (devDept.Eyeshot.Milling.Machining.IsDegenerate(points) || devDept.Eyeshot.Milling.Machining.IsSelfIntersecting(points))
            {
                throw new Exception(StringTable.Get(-908593491));
            }

            this.enabled = enabled;
        }

        public ClosedPathValidator(MachiningRegionBase other) : base(other)
        {
            // Copies the flag only from another ClosedPathValidator, so any other region leaves it
            // false; the outline checks are not repeated here.
            ClosedPathValidator source = other as ClosedPathValidator;
            if (source != null)
            {
                this.enabled = source.enabled;
            }
        }

        public override bool IsValidPath(Point3D[] points)
        {
            return this.enabled && this.IsInside(points);
        }

        public override Object Clone()
        {
            ClosedPathValidator copy = new ClosedPathValidator(this);
            return copy;
        }
    }
}
