/*
 * Adds a Generatrix curve, stored as an Entity, to the PlanarSurf serialization.
 * CopyDataFromObject saves the generatrix before the plane and base data. ConvertToObject builds a
 * RevolvedSurf from Plane, the generatrix cast back to ICurve, and Index.
 */
using System;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Serialization
{
    public class RevolvedSurfSurrogate : PlanarSurfSurrogate
    {
        public RevolvedSurfSurrogate(RevolvedSurf revolvedSurf):base(revolvedSurf)
        {
        }

        private Entity generatrix;
        public Entity Generatrix
        {
            get { return generatrix; }
            set { generatrix = value; }
        }

        protected override AnalyticSurf ConvertToObject()
        {
            // If the stored generatrix is not an ICurve, the as cast passes null to the
            // constructor.
            RevolvedSurf revolvedSurf = new RevolvedSurf(Plane, generatrix as ICurve, Index);
            CopyDataToObject(revolvedSurf);
            return revolvedSurf;
        }

        protected override void CopyDataFromObject(AnalyticSurf anSurf)
        {
            RevolvedSurf revolvedSurf = anSurf as RevolvedSurf;
            // A generatrix that is not an Entity is stored as null by this cast.
            Generatrix = revolvedSurf.Generatrix as Entity;
            base.CopyDataFromObject(revolvedSurf);
        }
    }
}
