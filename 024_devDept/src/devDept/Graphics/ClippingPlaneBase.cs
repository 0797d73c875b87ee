using devDept.Geometry;

namespace devDept.Graphics
{
    /// <summary>
    /// A plane that cuts away the part of the scene on its positive side while active; the render
    /// context turns the active ones on and off.
    /// </summary>
    public abstract class ClippingPlaneBase
    {
        protected ClippingPlaneBase(Plane plane, bool active)
        {
            Plane = plane;
            Active = active;
        }

        /// <summary>Whether the plane cuts the scene.</summary>
        public bool Active { get; set; }

        /// <summary>The cutting plane.</summary>
        public Plane Plane { get; set; }
    }
}
