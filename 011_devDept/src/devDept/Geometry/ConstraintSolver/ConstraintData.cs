using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// The geometry of an assembly face that a mate binds, moved into assembly space: each kind of
    /// face has its own subclass. The component is the block reference the face moves with.
    /// </summary>
    internal abstract class ConstraintData
    {
        /// <summary>The top-level block reference of the face: the component the mate moves.</summary>
        public BlockReference Component;

        /// <summary>
        /// The transformations of the block references above the face, outermost first, multiplied
        /// together: it moves the face's geometry from its block into assembly space.
        /// </summary>
        public Transformation AccTrans;

        /// <summary>
        /// parents holds the block references from the face up, the innermost on top (as a walk
        /// down the assembly pushes them); the bottom one is the component.
        /// </summary>
        protected ConstraintData(Stack<BlockReference> parents)
        {
            AccTrans = new Identity();
            // A stack enumerates from its top, so walking it backwards goes from the component in.
            BlockReference[] path = parents.ToArray();
            for (int i = path.Length - 1; i >= 0; i--)
                AccTrans = AccTrans * path[i].Transformation;
            Component = path.Length > 0 ? path[path.Length - 1] : null;
        }

        protected ConstraintData(ConstraintDataSurrogate surrogate)
        {
            Component = surrogate.Component;
            AccTrans = surrogate.AccTrans;
        }

        /// <summary>The serializable copy of the data.</summary>
        public abstract ConstraintDataSurrogate ConvertToSurrogate();
    }
}
