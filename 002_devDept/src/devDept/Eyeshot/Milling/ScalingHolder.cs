/*
 * Caches the scaling level from Utility.GetScalingLevel once, when the class is first initialized,
 * in a shared mutable field.
 */
namespace devDept.Eyeshot.Milling {
    using System.Drawing;

    using devDept.Geometry;
    using devDept.Graphics;
    using devDept.Eyeshot;
    using devDept.Eyeshot.Milling;

    internal static class ScalingHolder
    {
        internal static SizeF scalingSize = devDept.Geometry.Utility.GetScalingLevel();
    }
}
