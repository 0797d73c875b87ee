using System.Collections.Generic;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
    /// <summary>
    /// What a walk through entities and nested block references carries: the accumulated
    /// transformation (pushed on entering a reference, popped on leaving it), the blocks to look
    /// references up in and the references passed through.
    /// </summary>
    public class TraversalParams
    {
        private readonly Stack<Transformation> transformations = new Stack<Transformation>();

        public TraversalParams(Transformation transformation, BlockKeyedCollection blocks)
        {
            Transformation = transformation;
            Blocks = blocks;
            Parents = new Stack<BlockReference>();
        }

        /// <summary>
        /// Parameters of a traversal of the blocks of <paramref name="environment"/>, placed by <paramref name="transformation"/>.
        /// </summary>
        public TraversalParams(Transformation transformation, Environment environment) : this(transformation, environment?.Blocks)
        {
            Environment = environment;
        }

        /// <summary>
        /// Parameters of a traversal of the blocks of <paramref name="workspace"/>, placed by <paramref name="transformation"/>.
        /// </summary>
        public TraversalParams(Control.Workspace workspace, Transformation transformation) : this(transformation, workspace?.GetAllBlocks())
        {
            Workspace = workspace;
        }

        /// <summary>
        /// Parameters of a traversal of <paramref name="blocks"/> made by <paramref name="workspace"/>, placed by <paramref name="transformation"/>.
        /// </summary>
        public TraversalParams(Control.Workspace workspace, BlockKeyedCollection blocks, Transformation transformation) : this(transformation, blocks)
        {
            Workspace = workspace;
        }

        /// <summary>
        /// Parameters of a traversal of the entities of <paramref name="parent"/>, entered already,
        /// looking references up in <paramref name="blocks"/>.
        /// </summary>
        public TraversalParams(BlockReference parent, BlockKeyedCollection blocks, Control.Workspace workspace) : this((Transformation)null, blocks)
        {
            Workspace = workspace;
            if (parent != null)
                Parents.Push(parent);
        }

        /// <summary>The workspace walked; null when the traversal was made otherwise.</summary>
        public Control.Workspace Workspace { get; set; }

        /// <summary>Transformation from the current entity's space to the world; null for none.</summary>
        public Transformation Transformation { get; set; }

        public BlockKeyedCollection Blocks { get; set; }

        /// <summary>The environment walked; null when the traversal was made from blocks only.</summary>
        public Environment Environment { get; set; }

        /// <summary>Block references entered, the innermost on top.</summary>
        public Stack<BlockReference> Parents { get; set; }

        public RenderContextBase RenderContext { get; set; }

        /// <summary>Enters a space: the transformation becomes the current one times the given one.</summary>
        public void PushTransformation(Transformation transformation)
        {
            transformations.Push(Transformation);
            if (Transformation == null)
                Transformation = transformation;
            else if (transformation != null)
                Transformation = Transformation * transformation;
        }

        /// <summary>Leaves the space entered by the matching <see cref="PushTransformation"/>.</summary>
        public void PopTransformation()
        {
            Transformation = transformations.Pop();
        }
    }
}
