using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// The identity of an entity that the OBJ writer prints after the entity's index in the comment
    /// line it writes before the entity.
    /// </summary>
    internal static class EntityIdExtensions
    {
        /// <summary>
        /// The text of the entity's EntityData, the tag an application sets on an entity to know it
        /// again; nothing when the entity carries none.
        /// </summary>
        internal static string Id(this Entity entity)
        {
            return entity.EntityData == null ? string.Empty : entity.EntityData.ToString();
        }
    }
}
