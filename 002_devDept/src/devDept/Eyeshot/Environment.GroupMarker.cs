using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        /// <summary>
        /// Stands for an entity selected inside block references: it draws the entity (afop) with
        /// the parents' accumulated transformation (afoo) and the parent chain
        /// (blockReferenceStack), and with the attributes resolved through the parents.
        /// </summary>
        internal sealed partial class GroupMarker
        {
            #region Fields

            private Transformation afoo;

            private Entity afop;

            private Stack<BlockReference> blockReferenceStack = new Stack<BlockReference>();

            #endregion

            #region Constructors

            public GroupMarker(SelectedItem selectedItem, LayerKeyedCollection layers, BlockKeyedCollection blocks, MaterialKeyedCollection materials)
            {
                afoo = new Identity();
                afop = (Entity)selectedItem.Item;

                Color = afop.Color;
                ColorMethod = afop.ColorMethod;
                MaterialName = afop.MaterialName;
                LineWeight = afop.LineWeight;
                LineWeightMethod = afop.LineWeightMethod;
                LineTypeName = afop.LineTypeName;
                LineTypeMethod = afop.LineTypeMethod;
                LayerName = afop.LayerName;

                // Colour and material go through the parents first (outermost first), then the
                // entity itself, as a block reference passes them down.
                var attributes = new GfxAttributesRendered(layers);
                if (selectedItem.Parents.Count > 0)
                {
                    blockReferenceStack = new Stack<BlockReference>(selectedItem.Parents.Reverse());
                    foreach (var p in blockReferenceStack)
                    {
                        afoo = p.GetFullTransformation(blocks) * afoo;
                        attributes.ApplyEntityColor(p, layers[p.LayerName], materials);
                    }
                }
                attributes.ApplyEntityColor(afop, layers[LayerName], materials);

                Color = attributes.Color;
                MaterialName = attributes.MaterialName;
                ColorMethod = colorMethodType.byEntity;
            }

            #endregion

            #region Properties

            /// <summary>
            /// The entity this marker stands for.
            /// </summary>
            internal Entity Target
            {
                get { return afop; }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Runs a draw call of the target with the parents' transformation and parent chain,
            /// then restores both.
            /// </summary>
            private void afor<T>(DrawCallback<T> draw, T data) where T : DrawParams
            {
                data.RenderContext.PushModelView();
                data.RenderContext.MultMatrixModelView(afoo);

                var parents = data.Parents;
                data.Parents = blockReferenceStack;

                draw(data);

                data.RenderContext.EndDrawBufferedLines();
                data.Parents = parents;
                data.RenderContext.PopModelView();
            }

            protected internal override bool SelectedInternal()
            {
                return afop.SelectedInternal();
            }

            public override object Clone()
            {
                return MemberwiseClone();
            }

            #endregion
        }
    }
}
