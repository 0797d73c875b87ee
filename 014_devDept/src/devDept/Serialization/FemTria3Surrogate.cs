using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Fem;
namespace devDept.Serialization
{
    /// <summary>
    /// Rebuilds a Tria3 element from its stored connection and material.
    /// </summary>
    public class FemTria3Surrogate:FemElement2DSurrogate
    {
        public FemTria3Surrogate(Tria3 tria3):base(tria3)
        {
        }

        /// <summary>
        /// The element is built from connection and material, then CopyDataToObject fills the other
        /// fields.
        /// </summary>
        protected override Element ConvertToObject()
        {
            Tria3 t= new Tria3(
                Connection,
                Material 
            );

            CopyDataToObject(t);
            return t;

        }

    }

}
