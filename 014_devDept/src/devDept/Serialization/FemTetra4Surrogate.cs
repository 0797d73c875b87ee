using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Fem;
namespace devDept.Serialization
{
    /// <summary>
    /// Rebuilds a Tetra4 element from its stored connection and material.
    /// </summary>
    public class FemTetra4Surrogate:FemElement3DSurrogate
    {
        public FemTetra4Surrogate(Tetra4 tetra4):base(tetra4)
        {
        }

        /// <summary>
        /// Connection and material are passed in, and the rest follows through CopyDataToObject on
        /// the new instance.
        /// </summary>
        protected override Element ConvertToObject()
        {
            Tetra4 t= new Tetra4(
                Connection,
                Material 
            );

            CopyDataToObject(t);
            return t;

        }

    }

}
