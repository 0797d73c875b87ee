using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// What a test of entities against a view frustum carries: the frustum planes (null once an
    /// enclosing box was found wholly inside), the transformation of the entity's space and the
    /// small-entity test.
    /// </summary>
    public class FrustumParams
    {
        public FrustumParams(Plane[] frustum, Environment environment)
        {
            Frustum = frustum;
            Environment = environment;
        }

        public FrustumParams(Plane[] frustum, Environment environment, Transformation transformation)
            : this(frustum, environment)
        {
            Transformation = transformation;
        }

        /// <summary>
        /// Frustum test of a workspace's entities, with the blocks their references point to.
        /// </summary>
        public FrustumParams(Plane[] frustum, Control.Workspace workspace, BlockKeyedCollection blocks)
        {
            Frustum = frustum;
            Workspace = workspace;
            Blocks = blocks;
        }

        /// <summary>Planes bounding the frustum; null means everything is inside.</summary>
        public Plane[] Frustum { get; set; }

        public Environment Environment { get; set; }

        public Control.Workspace Workspace { get; set; }

        internal IWorkspaceInternal workspaceInternal
        {
            get { return Workspace; }
        }

        /// <summary>Blocks the block references of the tested entities point to.</summary>
        public BlockKeyedCollection Blocks { get; set; }

        public Transformation Transformation { get; set; }

        public RenderContextBase RenderContext { get; set; }

        public IsSmallParams SmallParams { get; set; }

        /// <summary>Leaves the found entity out of the leaf selection.</summary>
        public bool ForceSkipLeafAdd { get; set; }

        public bool Selected { get; set; }

        public bool IsLeafSelection { get; set; }

        /// <summary>Stop at the first entity found.</summary>
        public bool FirstOnly { get; set; }
    }
}
