using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep
    {
        // The box along the principal directions of the tessellation points, made when the bounding box is computed.
        private OrientedBoundingBox _localOB;

        /// <summary>
        /// Gets the box of the solid along the principal directions of its tessellation points (null before
        /// the bounding box is first computed).
        /// </summary>
        public OrientedBoundingBox OrientedBounding
        {
            get { return _localOB; }
            private set { _localOB = value; }
        }
    }
}
