/*
 * Stands in for a Quad4 element during serialization. Rebuilding creates a new Quad4 from the
 * stored Connection and Material, then CopyDataToObject copies the rest of the stored data onto
 * it.
 */
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Fem;
namespace devDept.Serialization
{
    public class FemQuad4Surrogate:FemElement2DSurrogate
    {
        public FemQuad4Surrogate(Quad4 quad4):base(quad4)
        {
        }

        protected override Element ConvertToObject()
        {
            Quad4 q= new Quad4(
                Connection,
                Material 
            );

            // The constructor sets only connectivity and material, so the rest of the stored data
            // is applied here.
            CopyDataToObject(q);
            return q;

        }

    }

}
