using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// What an entity needs to draw itself: the drawing context and viewport, the tables its
    /// attributes refer to, the block references it is nested in, and the colors and materials of
    /// the current pass (normal, selected, grayed out).
    /// </summary>
    public class DrawParams : GraphicsEnvironmentParams
    {
        /// <summary>
        /// Viewport being drawn, reachable without going through the public property.
        /// </summary>
        internal Viewport viewportInternal;

        /// <summary>
        /// Set when the entity must draw into its own buffers instead of the shared ones.
        /// </summary>
        internal bool shouldUseSeparateBuffers;

        public DrawParams() : this((Stack<BlockReference>)null)
        {
        }

        /// <summary>
        /// Parameters for entities nested in <paramref name="parents"/>, the innermost on top; null
        /// for entities at the root.
        /// </summary>
        public DrawParams(Stack<BlockReference> parents)
        {
            Parents = parents ?? new Stack<BlockReference>();
            LineWeightFactor = 1;
            SelectionLineWeightScaleFactor = 1;
            Transformation = Transformation.CreateIdentity();
        }

        /// <summary>
        /// Parameters for drawing in <paramref name="viewport"/>, with its drawing context.
        /// </summary>
        public DrawParams(Viewport viewport, BlockKeyedCollection blocks, ShaderParameters shaderParams) : this((Stack<BlockReference>)null)
        {
            Viewport = viewport;
            Blocks = blocks;
            ShaderParams = shaderParams;
            if (shaderParams != null)
                RenderContext = shaderParams.RenderContext;
        }

        public virtual Viewport Viewport
        {
            get { return viewportInternal; }
            set { viewportInternal = value; }
        }

        public ShaderParameters ShaderParams { get; set; }

        /// <summary>
        /// Gets the block references the entity is nested in, the innermost on top.
        /// </summary>
        public Stack<BlockReference> Parents { get; internal set; }

        /// <summary>
        /// Gets or sets the whole chain of references down from the root, when it differs from <see cref="Parents"/>.
        /// </summary>
        public Stack<BlockReference> FullParents { get; set; }

        public BlockKeyedCollection Blocks { get; set; }

        public LayerKeyedCollection Layers { get; set; }

        public LineTypeKeyedCollection LineTypes { get; set; }

        public TextStyleKeyedCollection TextStyles { get; set; }

        public FontDataDictionary FontDefs { get; set; }

        /// <summary>
        /// Gets or sets the transformation of the block references the entity is drawn through.
        /// </summary>
        public Transformation Transformation { get; set; }

        /// <summary>
        /// Gets or sets the size of a screen pixel in world units.
        /// </summary>
        public float ScreenToWorld { get; set; }

        /// <summary>
        /// Gets or sets the color, line weight and line type resolved for the entity.
        /// </summary>
        public Environment.GfxAttributes Attributes { get; set; }

        public colorType ColorMode { get; set; }

        public actionType ActionMode { get; set; }

        public selectionStatusType SelectionStatus { get; set; }

        public bool Selected { get; set; }

        public bool ParentSelected { get; set; }

        /// <summary>
        /// Gets or sets whether the entity is drawn gray, as entities outside the open block are.
        /// </summary>
        public bool ForceGray { get; set; }

        public bool ParentForceGray { get; set; }

        /// <summary>
        /// Gets or sets whether the entity may draw a lighter representation.
        /// </summary>
        public bool Simplify { get; set; }

        public bool PlanarReflections { get; set; }

        public bool IsDrawingForHaloStatic { get; set; }

        public bool IsDrawingForHaloDynamic { get; set; }

        /// <summary>
        /// Gets whether the pass draws the halo around selected entities.
        /// </summary>
        public bool IsDrawingForHalo
        {
            get { return IsDrawingForHaloStatic || IsDrawingForHaloDynamic; }
        }

        /// <summary>
        /// Gets whether the drawing context is Direct3D.
        /// </summary>
        public bool Direct3D
        {
            get { return RenderContext != null && RenderContext.IsDirect3D; }
        }

        public float LineWeightFactor { get; set; }

        public float SelectionLineWeightScaleFactor { get; set; }

        public float EdgeThickness { get; set; }

        /// <summary>Whether the internal wires (isocurves) of the entities are drawn.</summary>
        public bool Isocurves { get; set; }

        /// <summary>How the back faces are coloured in the workspace being drawn.</summary>
        public backfaceColorMethodType BackFaceColorMethod { get; set; }

        public Color SelectionColor { get; set; }

        public Color WireSelectionColor { get; set; }

        public Color InsideColor { get; set; }

        public Color InsideSelectionColor { get; set; }

        public Material SelectionMaterial { get; set; }

        public Material InsideMaterial { get; set; }

        public Material InsideSelectionMaterial { get; set; }

        /// <summary>
        /// Takes from <paramref name="environment"/> the layers and the selection color the entities are drawn with.
        /// </summary>
        internal void SetEnvironment(Environment environment)
        {
            Layers = environment.LayerCollection;
            SelectionColor = environment.SelectionColor;
        }
    }
}
