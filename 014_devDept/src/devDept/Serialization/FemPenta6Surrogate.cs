/*
 * Stands in for a Penta6 element during serialization. Rebuilding creates a new Penta6 from the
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
    public class FemPenta6Surrogate:FemElement3DSurrogate
    {
        public FemPenta6Surrogate(Penta6 penta6):base(penta6)
        {
        }

        protected override Element ConvertToObject()
        {
            Penta6 p= new Penta6(
                Connection,
                Material 
            );

            // Only connectivity and material go through the constructor, so this call applies the
            // remaining stored data to the new element.
            CopyDataToObject(p);
            return p;

        }

    }

}
