using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Regeneration of an entity and the quick box estimate the scene uses before it.
    /// </summary>
    public abstract partial class Entity
    {
        /// <summary>
        /// Rebuilds what the entity draws from its definition: here the bounding box. Compilation
        /// is still needed afterwards.
        /// </summary>
        public virtual void Regen(RegenParams data)
        {
            UpdateBoundingBox();
            RegenMode = regenType.CompileOnly;
        }

        /// <summary>
        /// A quick box estimate: the bounding box when it is up to date, else the vertices.
        /// </summary>
        public virtual Point3D[] EstimateBoundingBox(BlockKeyedCollection blocks, LayerKeyedCollection layers)
        {
            if (RegenMode != regenType.RegenAndCompile || _vertices == null)
                return new Point3D[] { BoxMin, BoxMax };

            return _vertices;
        }
    }
}
