using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Fem;
namespace devDept.Serialization
{
    /// <summary>
    /// Rebuilds a Tetra10 element from its stored connection and material.
    /// </summary>
    public class FemTetra10Surrogate:FemElement3DSurrogate
    {
        public FemTetra10Surrogate(Tetra10 tetra10):base(tetra10)
        {
        }

        /// <summary>
        /// The constructor needs connection and material; CopyDataToObject then restores the other
        /// inherited fields.
        /// </summary>
        protected override Element ConvertToObject()
        {
            Tetra10 t= new Tetra10(
                Connection,
                Material 
            );

            CopyDataToObject(t);
            return t;

        }

    }

}
