/*
 * Stores a Rotation's matrix as a serializable ProtoArray of doubles and turns it back into a
 * Rotation. CopyDataFromObject fills Matrix from the rotation. ConvertToObject rebuilds the
 * rotation from that array, and the implicit operators let a Rotation and this surrogate be
 * assigned to each other, with null mapping to null.
 */
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Graphics;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Fem;
using Rotation = devDept.Eyeshot.Fem.Rotation;
namespace devDept.Serialization
{
    public class FemRotationSurrogate : Surrogate<Rotation>
    {
        private ProtoArray<double> m_matrix;




        public ProtoArray<double> Matrix
        {
            get
            {
                return m_matrix;

            }
            set
            {
                m_matrix = value;

            }
        }




        public FemRotationSurrogate(Rotation rotation) : base(rotation)
        {
        }

        protected override Rotation ConvertToObject()
        {
            // The flat ProtoArray is turned back into a two-dimensional matrix. The constructor
            // receives the whole matrix, so nothing is left for CopyDataToObject to apply.
            return new Rotation(Matrix.ToArray() as double[,]);

        }

        /// <summary>
        /// Left empty because the matrix, which is the only stored value, is already passed to the
        /// Rotation constructor.
        /// </summary>
        protected override void CopyDataToObject(Rotation obj)
        {

        }

        protected override void CopyDataFromObject(Rotation rotation)
        {
            Matrix = rotation.Matrix.ToProtoArray();

        }

        public static implicit operator Rotation(FemRotationSurrogate surrogate)
        {
            if (surrogate != null) return surrogate.ConvertToObject();
            return null;
        }

        /// <summary>
        /// The rotation builds its own surrogate. If that surrogate is not a FemRotationSurrogate,
        /// the as-cast gives null.
        /// </summary>
        public static implicit operator FemRotationSurrogate(Rotation source)
        {
            if (source != null) return source.ConvertToSurrogate() as FemRotationSurrogate;
            return null;
        }

    }

}
