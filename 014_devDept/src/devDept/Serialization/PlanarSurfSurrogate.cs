/*
 * Serializes a PlanarSurf as its Plane plus the data that AnalyticSurfSurrogate keeps.
 * CopyDataFromObject saves the plane before the base copies the rest. ConvertToObject builds a
 * PlanarSurf from the plane and the inherited Index, and CopyDataToObject then fills in the
 * remaining data.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;

namespace devDept.Serialization
{
    public class PlanarSurfSurrogate : AnalyticSurfSurrogate
    {
        public PlanarSurfSurrogate(PlanarSurf planarSurf):base(planarSurf)
        {
        }

        private Plane plane;

        public Plane Plane
        {
            get { return plane; }
            set { plane = value; }
        }

        protected override AnalyticSurf ConvertToObject()
        {
            PlanarSurf planarSurf = new PlanarSurf(plane, Index);
            CopyDataToObject(planarSurf);
            return planarSurf;
        }

        protected override void CopyDataFromObject(AnalyticSurf anSurf)
        {
            PlanarSurf planarSurf = anSurf as PlanarSurf;
            Plane = planarSurf.Plane;
            base.CopyDataFromObject(planarSurf);
        }
    }
}
