/*
 * Adds a Radius to the serialization that RevolvedSurfaceSurrogate provides. When only
 * tessellation was stored, ConvertToObject goes to the base class. Otherwise it rebuilds a
 * SphericalSurface from p, U, q, V, the Pw points, the Generatrix cast to ICurve, Radius and
 * SeamPlane, and then CopyDataToObject copies the rest.
 */
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Serialization;

namespace devDept.Serialization
{
    public class SphericalSurfaceSurrogate : RevolvedSurfaceSurrogate
    {
        public SphericalSurfaceSurrogate(SphericalSurface spericalSurf):base(spericalSurf)
        {

        }

        private double _Radius;
        public double Radius
        {
            get { return _Radius; }
            set { _Radius = value; }
        }

        protected override Entity ConvertToObject()
        {
            if(DeserializationContent == contentType.Tessellation)
                return base.ConvertToObject();

            Point4D[,] pw = Pw.ToArray() as Point4D[,];
            SphericalSurface sphericalSurf = new SphericalSurface(this.p, this.U, this.q, this.V, pw, this.Generatrix as ICurve, this.Radius, this.SeamPlane);
            CopyDataToObject(sphericalSurf);
            return sphericalSurf;
        }

        protected override void CopyDataFromObject(Entity entity)
        {
            // Radius is captured before the base stores the generatrix and the other surface data.
            // Because CopyDataToObject is not overridden, Radius reaches a rebuilt object only
            // through the constructor.
            SphericalSurface sphericalSurf = entity as SphericalSurface;
            Radius = sphericalSurf.Radius;
            base.CopyDataFromObject(entity);
        }
    }
}
