using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// An entity that lies on a plane (a circle, an ellipse and their arcs).
    /// </summary>
    public interface PlanarEntity
    {
        /// <summary>The plane the entity lies on.</summary>
        Plane Plane { get; }
    }
}
