/*
 * Declares an internal marker attribute, usable only on classes, that has no members and carries
 * no data.
 */
namespace devDept.Eyeshot.Milling {
    using System;

    using devDept.Geometry;
    using devDept.Graphics;
    using devDept.Eyeshot;
    using devDept.Eyeshot.Milling;

    [AttributeUsage(System.AttributeTargets.Class)]
    internal sealed class ClassMarkerAttribute : Attribute
    {
        public ClassMarkerAttribute()
        {
        }
    }
}
