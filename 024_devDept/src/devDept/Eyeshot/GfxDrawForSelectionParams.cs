using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Drawing parameters of a selection pass: whether leaf items or internal items are picked,
    /// and the map from false-color ids to the items drawn with them.
    /// </summary>
    public class GfxDrawForSelectionParams : DrawParams, IIsolateParams
    {
        public GfxDrawForSelectionParams(Stack<BlockReference> parents) : base(parents)
        {
        }

        public GfxDrawForSelectionParams(Viewport viewport, BlockKeyedCollection blocks, devDept.Graphics.ShaderParameters shaderParams) : base(viewport, blocks, shaderParams)
        {
        }

        public bool LeafSelection { get; set; }

        /// <summary>Set for the pass that picks the workspace's own elements rather than the model.</summary>
        public bool UiElementSelection { get; set; }

        public bool InternalSelection { get; set; }

        /// <summary>Id of the false color the next item is drawn with; the caller advances it per item.</summary>
        public int FalseColorIndex { get; set; }

        /// <summary>Items drawn for leaf selection by their false-color id; null otherwise.</summary>
        public Dictionary<int, SelectedItem> IdItemsMap { get; set; }

        /// <summary>Whether a block reference above the entities drawn is isolated.</summary>
        public bool ParentIsolated { get; set; }
    }
}
