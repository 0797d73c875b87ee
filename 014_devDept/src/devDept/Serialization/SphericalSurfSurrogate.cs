/*
 * Rebuilds a SphericalSurf from the Plane, Radius and Index kept by CylindricalSurfSurrogate, then
 * copies the rest onto it, and leaves storing entirely to that base class.
 */
using System;
using devDept.Geometry;

namespace devDept.Serialization
{
    public class SphericalSurfSurrogate : CylindricalSurfSurrogate
    {
        public SphericalSurfSurrogate(SphericalSurf sphericalSurf):base(sphericalSurf)
        {
        }

        protected override AnalyticSurf ConvertToObject()
        {
            SphericalSurf sphericalSurf = new SphericalSurf(Plane, Radius, Index);
            CopyDataToObject(sphericalSurf);
            return sphericalSurf;
        }
    }
}
