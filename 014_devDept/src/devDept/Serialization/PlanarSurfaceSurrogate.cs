/*
 * Serializes a PlanarSurface as its Plane on top of the data that SurfaceSurrogate keeps. When
 * only tessellation was stored, ConvertToObject leaves construction to the base class. Otherwise
 * it rebuilds the surface from p, U, q, V, the Pw points and the plane. CopyDataToObject then
 * applies the plane again before the base copies the rest.
 */
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Serialization
{
    public class PlanarSurfaceSurrogate : SurfaceSurrogate
    {
        public PlanarSurfaceSurrogate(PlanarSurface planarSurf):base(planarSurf)
        {
        }

        private Plane plane;

        public Plane Plane
        {
            get { return plane; }
            set { plane = value; }
        }

        protected override Entity ConvertToObject()
        {
            if (DeserializationContent == contentType.Tessellation)
                return base.ConvertToObject();

            Point4D[,] pw = Pw.ToArray() as Point4D[,];
            PlanarSurface planeSurf = new PlanarSurface(this.p, this.U, this.q, this.V, pw, this.Plane);
            CopyDataToObject(planeSurf);
            return planeSurf;
        }

        protected override void CopyDataToObject(Entity entity)
        {
            PlanarSurface planeSurf = entity as PlanarSurface;
            // The null-conditional call skips SetPlane when the entity is not a PlanarSurface, and
            // the base data is still copied.
            planeSurf?.SetPlane(Plane);
            base.CopyDataToObject(entity);
        }

        protected override void CopyDataFromObject(Entity entity)
        {
            PlanarSurface planeSurf = entity as PlanarSurface;
            Plane = planeSurf.Plane;
            base.CopyDataFromObject(entity);
        }
    }
}
