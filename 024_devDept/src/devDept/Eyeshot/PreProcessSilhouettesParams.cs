using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
    /// <summary>
    /// What an entity needs to build its silhouette data before a hidden-lines draw or computation.
    /// </summary>
    public class PreProcessSilhouettesParams
    {
        /// <summary>
        /// The block references the entity is nested in; null at the top level.
        /// </summary>
        public Stack<BlockReference> Parents { get; set; }

        /// <summary>
        /// The blocks that block references resolve against.
        /// </summary>
        public BlockKeyedCollection Blocks { get; set; }

        /// <summary>
        /// The camera the silhouettes are seen from.
        /// </summary>
        public Camera Camera { get; set; }

        /// <summary>
        /// The frustum of the view, with the transformation of the entity's block references.
        /// </summary>
        public FrustumParams FrustumParams { get; set; }

        /// <summary>
        /// Whether hidden segments are kept, so faces turned away are kept as candidates too.
        /// </summary>
        public bool KeepHiddenSegments { get; set; }
    }
}
