/*
 * Describes a cone of directions by an axis and a half-angle, tests whether one cone fits inside
 * another or a direction lies inside it, and formats it as text.
 */
using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities {
    public class BoundingCone {
        public Vector3D Axis;
        public double HalfAngle;

        public BoundingCone() {
        }

        public bool IsSubsetOf(BoundingCone other) {
            var angle = Vector3D.AngleBetween(Axis, other.Axis);
            // The second test measures against the reversed axis, so an opposite-pointing cone
            // also counts; e.g. axes 0.1 rad apart, half-angles 0.2 and 0.4: 0.3 < 0.4 gives true.
            if (angle + HalfAngle < other.HalfAngle ||
                3.1415926535897931 - angle + HalfAngle < other.HalfAngle)
                return true;
            return false;
        }

        public override string ToString() {
            return string.Format(
                StringResources.GetString(923180855),
                (object)Axis.X, (object)Axis.Y, (object)Axis.Z,
                (object)HalfAngle, (object)Utility.RadToDeg(HalfAngle));
        }

        public bool Contains(Vector3D v, double tol = 0.01) {
            var axis = (Vector3D)Axis.Clone();
            axis.Normalize();
            // Only the axis copy is normalized, so v must be unit length for Acos to give the
            // angle.
            var angle = Math.Acos(Vector3D.Dot(v, axis));
            // A direction outside the half-angle by up to tol radians still counts as inside.
            return angle <= HalfAngle || Math.Abs(angle - HalfAngle) <= tol;
        }
    }
}
