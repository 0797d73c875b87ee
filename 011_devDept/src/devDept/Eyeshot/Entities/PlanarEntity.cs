using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// An entity lying in a plane (circles, arcs, ellipses and their kin): callers take the
    /// plane's normal from it.
    /// </summary>
    [Serializable]
    public abstract class PlanarEntity : Entity
    {
        /// <summary>Constructor requiring the nature of the entity.</summary>
        protected PlanarEntity(entityNatureType nature) : base(nature)
        {
        }

        /// <summary>Copy constructor.</summary>
        protected PlanarEntity(Entity another) : base(another)
        {
        }

        /// <summary>The plane the entity lies in.</summary>
        public abstract Plane Plane { get; set; }
    }
}
