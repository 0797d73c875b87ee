using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// The block reference that stands for the block the user has entered for editing: the scene
    /// is drawn through it, and callers tell it from ordinary references by its type.
    /// </summary>
    public partial class ParentBlockReference : BlockReference
    {
        public ParentBlockReference(Transformation transformation, string blockName)
            : base(transformation, blockName)
        {
        }

        public ParentBlockReference(double x, double y, double z, string blockName, double rotationInRadians = 0)
            : base(x, y, z, blockName, rotationInRadians)
        {
        }
    }
}
