/*
 * Stands in for a Quad8 element during serialization. Rebuilding creates a new Quad8 from the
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
    public class FemQuad8Surrogate:FemElement2DSurrogate
    {
        public FemQuad8Surrogate(Quad8 quad8):base(quad8)
        {
        }

        protected override Element ConvertToObject()
        {
            Quad8 q= new Quad8(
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
