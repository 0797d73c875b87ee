using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Fem;
namespace devDept.Serialization
{
    /// <summary>
    /// Rebuilds a Tria6 element from its stored connection and material.
    /// </summary>
    public class FemTria6Surrogate:FemElement2DSurrogate
    {
        public FemTria6Surrogate(Tria6 tria6):base(tria6)
        {
        }

        /// <summary>
        /// Connection and material feed the constructor; CopyDataToObject adds the rest of the
        /// inherited data.
        /// </summary>
        protected override Element ConvertToObject()
        {
            Tria6 t= new Tria6(
                Connection,
                Material 
            );

            CopyDataToObject(t);
            return t;

        }

    }

}
