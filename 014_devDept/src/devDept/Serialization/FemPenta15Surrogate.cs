/*
 * Stands in for a Penta15 element during serialization. Rebuilding creates a new Penta15 from the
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
    public class FemPenta15Surrogate:FemElement3DSurrogate
    {
        public FemPenta15Surrogate(Penta15 penta15):base(penta15)
        {
        }

        protected override Element ConvertToObject()
        {
            Penta15 p= new Penta15(
                Connection,
                Material 
            );

            // The constructor takes only connectivity and material, so any other stored data has
            // to be applied here before the element is returned.
            CopyDataToObject(p);
            return p;

        }

    }

}
