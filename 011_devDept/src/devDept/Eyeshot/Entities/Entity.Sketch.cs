using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Entities
{
    public abstract partial class Entity
    {
        /// <summary>This entity's side of its link with the sketch item it draws, or null.</summary>
        [System.NonSerialized]
        internal LinkedPair<Entity, SketchItem> sketchLink;

        /// <summary>The sketch item this entity draws, or null for an entity outside a sketch.</summary>
        internal SketchItem GetSketchIndex()
        {
            return sketchLink?.GetPartnerValue();
        }
    }
}
