using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public abstract partial class Entity
    {
        /// <summary>
        /// How far the far end of a drafted extrusion lies off the profile: the extrusion length
        /// along the unit direction times the tangent of the draft angle.
        /// </summary>
        internal static double GetOffsetDistance(Vector3D direction, Vector3D amount, double draftAngleInRadians)
        {
            return Vector3D.Dot(amount, direction) * Math.Tan(draftAngleInRadians);
        }
    }
}
