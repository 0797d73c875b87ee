using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep
    {
        // The box along the principal directions of the tessellation points, made when the bounding box is computed
        // (null before); it is the entity's oriented box.
        private OrientedBoundingBox _localOB => OrientedBounding as OrientedBoundingBox;
    }
}
