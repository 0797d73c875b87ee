using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// What a test of entities against a view frustum carries: the frustum planes (null once an
    /// enclosing box was found wholly inside), the transformation of the entity's space and the
    /// small-entity test.
    /// </summary>
    public class FrustumParams : IIsolateParams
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
        /// <summary>
        /// Parameters of a selection by a frustum given as plane equations, with the segments along
        /// its edges, the display mode of the viewport picked in and the transformation of the
        /// block references above the entities.
        /// </summary>
        public FrustumParams(PlaneEquation[] frustum, Segment3D[] frustumLines, displayType displayMode, float minimumLineWidth, IsSmallParams smallParams, int maxPatternRepetitions, Environment environment, Transformation transformation)
            : this(ToPlanes(frustum), environment, transformation)
        {
            FrustumLines = frustumLines;
            DisplayMode = displayMode;
            SmallParams = smallParams;
        }

        /// <summary>
        /// As the constructor above, for a selection made in the active viewport of
        /// <paramref name="environment"/>, whose display mode it takes; the viewport size in pixels
        /// is given as well.
        /// </summary>
        public FrustumParams(PlaneEquation[] frustum, Segment3D[] frustumLines, int screenWidth, int screenHeight, IsSmallParams smallParams, int maxPatternRepetitions, Environment environment, Transformation transformation)
            : this(frustum, frustumLines, environment.GetActiveViewport().DisplayMode, 0, smallParams, maxPatternRepetitions, environment, transformation)
        {
        }

        /// <summary>
        /// As the constructor above, for a selection made in a workspace.
        /// </summary>
        public FrustumParams(PlaneEquation[] frustum, Segment3D[] frustumLines, displayType displayMode, float minimumLineWidth, IsSmallParams smallParams, int maxPatternRepetitions, Control.Workspace workspace, Transformation transformation)
            : this(ToPlanes(frustum), workspace, null)
        {
            FrustumLines = frustumLines;
            DisplayMode = displayMode;
            SmallParams = smallParams;
            Transformation = transformation;
        }

        private static Plane[] ToPlanes(PlaneEquation[] equations)
        {
            return equations == null ? null : Array.ConvertAll(equations, e => new Plane(e));
        }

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

        /// <summary>The segments along the edges of the frustum.</summary>
        public Segment3D[] FrustumLines { get; set; }

        /// <summary>The display mode of the viewport the selection is made in.</summary>
        public displayType DisplayMode { get; set; }

        /// <summary>The block references above the entities tested.</summary>
        public Stack<BlockReference> Parents { get; set; } = new Stack<BlockReference>();

        /// <summary>Whether a block reference above the entities tested is isolated.</summary>
        public bool ParentIsolated { get; set; }

        /// <summary>The items picked one by one in leaf selection.</summary>
        public List<SelectedItem> LeafSelectionInfo { get; set; } = new List<SelectedItem>();

    }
}
