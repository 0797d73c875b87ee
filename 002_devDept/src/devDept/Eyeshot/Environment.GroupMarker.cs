using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        /// <summary>
        /// Stands for an entity selected inside block references: it draws the entity with the
        /// parents' accumulated transformation (parentTransformation) and the parent chain
        /// (blockReferenceStack), and with the attributes resolved through the parents.
        /// </summary>
        internal sealed partial class GroupMarker
        {
            #region Fields

            private Transformation parentTransformation;

            private Entity entity;

            private Stack<BlockReference> blockReferenceStack = new Stack<BlockReference>();

            #endregion

            #region Constructors

            public GroupMarker(SelectedItem selectedItem, LayerKeyedCollection layers, BlockKeyedCollection blocks, MaterialKeyedCollection materials)
            {
                parentTransformation = new Identity();
                entity = (Entity)selectedItem.Item;

                Color = entity.Color;
                ColorMethod = entity.ColorMethod;
                MaterialName = entity.MaterialName;
                LineWeight = entity.LineWeight;
                LineWeightMethod = entity.LineWeightMethod;
                LineTypeName = entity.LineTypeName;
                LineTypeMethod = entity.LineTypeMethod;
                LayerName = entity.LayerName;

                // Colour and material go through the parents first (outermost first), then the
                // entity itself, as a block reference passes them down.
                var attributes = new GfxAttributesRendered(layers);
                if (selectedItem.Parents.Count > 0)
                {
                    blockReferenceStack = new Stack<BlockReference>(selectedItem.Parents.Reverse());
                    foreach (var p in blockReferenceStack)
                    {
                        parentTransformation = p.GetFullTransformation(blocks) * parentTransformation;
                        attributes.ApplyEntityColor(p, layers[p.LayerName], materials);
                    }
                }
                attributes.ApplyEntityColor(entity, layers[LayerName], materials);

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
                get { return entity; }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Runs a draw call of the target with the parents' transformation and parent chain,
            /// then restores both.
            /// </summary>
            private void DrawWithParents<T>(DrawCallback<T> draw, T data) where T : DrawParams
            {
                data.RenderContext.PushModelView();
                data.RenderContext.MultMatrixModelView(parentTransformation);

                var parents = data.Parents;
                data.Parents = blockReferenceStack;

                draw(data);

                data.RenderContext.EndDrawBufferedLines();
                data.Parents = parents;
                data.RenderContext.PopModelView();
            }

            protected internal override bool SelectedInternal()
            {
                return entity.SelectedInternal();
            }

            public override object Clone()
            {
                return MemberwiseClone();
            }

            #endregion
        }
    }
}
