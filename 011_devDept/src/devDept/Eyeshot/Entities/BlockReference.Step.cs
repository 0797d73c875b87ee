using devDept.Eyeshot.Translators;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class BlockReference
    {
        /// <summary>
        /// The reference as the STEP writer's placement of a nested product, the reverse of the
        /// reader's block reference: named after the block (with '\' made '/' when
        /// <paramref name="sanitizeName"/>), described by the translation identifier, and placing
        /// the world frame (origin, axis Z, direction X) on that frame moved by the reference's
        /// transformation and the block's base point (<paramref name="definition"/> when given,
        /// else the block named in <paramref name="blocks"/>). The first three coefficients are the
        /// placed frame, the last three the world frame, as the reader takes them.
        /// </summary>
        internal CoordinateSystemInfo ConvertToStepBlock(BlockKeyedCollection blocks, Block definition, bool sanitizeName)
        {
            Transformation placement = GetFullTransformation(blocks, definition);

            Point3D origin = placement * new Point3D(0, 0, 0);
            Vector3D axis = placement * Vector3D.AxisZ;
            axis.Normalize();
            Vector3D direction = placement * Vector3D.AxisX;
            direction.Normalize();

            CoordinateSystemInfo info = new CoordinateSystemInfo();
            info.SetName(sanitizeName ? WriteSTEP.SanitizeName(BlockName) : BlockName);
            if (TranslationID is object && !string.IsNullOrEmpty(TranslationID.Name))
                info.SetDescription(TranslationID.Name);
            info.SetCoefficients(new[] { origin.X, origin.Y, origin.Z }, new[] { axis.X, axis.Y, axis.Z }, new[] { direction.X, direction.Y, direction.Z },
                new double[] { 0, 0, 0 }, new double[] { 0, 0, 1 }, new double[] { 1, 0, 0 });
            return info;
        }
    }
}
