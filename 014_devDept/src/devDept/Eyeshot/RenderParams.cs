using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Drawing parameters of the shaded and rendered passes, which also need the materials and layers.
    /// </summary>
    public class RenderParams : DrawParams
    {
        /// <summary>
        /// Materials the entities refer to by name.
        /// </summary>
        internal MaterialKeyedCollection materials;

        /// <summary>
        /// Data of the high quality rendering pass; null outside it.
        /// </summary>
        internal HqrData hqrData;

        public RenderParams()
        {
        }

        public RenderParams(Stack<BlockReference> parents) : base(parents)
        {
        }

        public RenderParams(Viewport viewport, BlockKeyedCollection blocks) : this(viewport, blocks, null)
        {
        }

        public RenderParams(Viewport viewport, BlockKeyedCollection blocks, ShaderParameters shaderParams) : base(viewport, blocks, shaderParams)
        {
        }

        /// <summary>
        /// Parameters for drawing the entities of <paramref name="environment"/> in <paramref name="viewport"/>.
        /// </summary>
        public RenderParams(Environment environment, Viewport viewport) : base(environment.ParentStack)
        {
            Viewport = viewport;
            RenderContext = environment.renderContext;
            Blocks = environment.Blocks;
            Layers = environment.Layers;
            LineTypes = environment.LineTypes;
            TextStyles = environment.TextStyles;
            materials = environment.Materials;
        }

        /// <summary>
        /// Gets or sets the test that tells entities too small on screen to be drawn in full.
        /// </summary>
        internal IsSmallParams SmallParams { get; set; }
    }
}
