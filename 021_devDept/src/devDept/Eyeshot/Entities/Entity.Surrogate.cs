using devDept.Serialization;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// The serialization hook, apart from Entity.Regen.cs so that it builds with the surrogate
    /// types alone.
    /// </summary>
    public abstract partial class Entity
    {
        /// <summary>The serialization surrogate of the entity; null for an entity without one.</summary>
        public virtual EntitySurrogate ConvertToSurrogate()
        {
            return null;
        }
    }
}
