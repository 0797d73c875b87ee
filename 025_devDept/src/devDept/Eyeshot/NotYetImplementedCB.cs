/*
 * Holds a serializable 3D region as two corner points, and a selectable flag, true by default,
 * layered onto InstanceInfo, optionally built from a stack of block references.
 */
using System;
namespace devDept.Eyeshot
{
    [Serializable]
    internal sealed class Region3D
    {
        public Geometry.Point3D min;
        public Geometry.Point3D max;

        public Region3D()
        {
            this.min = new Geometry.Point3D();
            this.max = new Geometry.Point3D();
        }

        public Region3D(Geometry.Point3D a, Geometry.Point3D b)
        {
            // Copies the coordinates into new points, so later changes to a or b leave this region
            // unchanged; the corners are not reordered.
            this.min = new Geometry.Point3D(a.X, a.Y, a.Z);
            this.max = new Geometry.Point3D(b.X, b.Y, b.Z);
        }
    }

    internal sealed class SelectabilityInfo : InstanceInfo
    {
        internal bool Selectable = true;

        public SelectabilityInfo()
        {
        }

        public SelectabilityInfo(System.Collections.Generic.Stack<Entities.BlockReference> a)
            : base(a)
        {
        }
    }
}
