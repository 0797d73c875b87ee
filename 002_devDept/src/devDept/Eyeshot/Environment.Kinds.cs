using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        /// <summary>
        /// What a selection or picking pass draws and reads back.
        /// </summary>
        internal enum SelectionPass
        {
            Entity,
            Entities,
            Edge,
            Edges,
            Face,
            Faces,
            Vertex,
            Vertices,
            Label,
            Labels,
            LabelSelection,
            EntityPick,
            SelectByWindow,
            SelectVisibleByBox,
            SelectVisibleByWindow,
            SelectVisibleByLasso,
            ManipulatorSelection,
            GeometryIndex,
            BoundingBoxesOnly
        }

        /// <summary>
        /// Direction of a keyboard pan or rotation step.
        /// </summary>
        internal enum PanRotateDirection
        {
            None,
            Left,
            Right,
            Up,
            Down
        }

        /// <summary>
        /// Direction of a keyboard zoom step.
        /// </summary>
        internal enum ZoomDirection
        {
            None,
            In,
            Out
        }

        /// <summary>
        /// How the points of a closed loop of curves are built.
        /// </summary>
        internal enum LoopOptions
        {
            LengthBased
        }

        /// <summary>
        /// Display list of the scene with its two draw buffers.
        /// </summary>
        internal sealed class SceneDisplayList
        {
            internal sealed class DisplayBuffer
            {
            }
        }

        /// <summary>
        /// The reference that stands in the scene for the block being edited in place
        /// (CurrentBlockRefData.ParentSceneBlockReference).
        /// </summary>
        internal sealed class SceneBlockReference : BlockReference
        {
            public SceneBlockReference(double x, double y, double z, string blockName, double rotationInRadians)
                : base(x, y, z, blockName, rotationInRadians)
            {
            }
        }

        /// <summary>
        /// Wire attributes that also carry the color the wires are drawn with (EntityColor).
        /// </summary>
        internal class GfxAttributesColorBase : GfxAttributesWire
        {
            #region Data

            internal Color EntityColor;

            #endregion

            #region Constructors

            public GfxAttributesColorBase()
            {
            }

            protected GfxAttributesColorBase(GfxAttributesColorBase other)
                : base(other)
            {
                EntityColor = other.EntityColor;
            }

            public GfxAttributesColorBase(Color color, Color defaultColor, LayerKeyedCollection layers)
                : base(defaultColor, layers)
            {
                EntityColor = color;
            }

            #endregion

            #region Methods

            public override object Clone()
            {
                return new GfxAttributesColorBase(this);
            }

            #endregion
        }

        internal sealed class DrawEntitiesDirectionParams : DrawEntitiesParams
        {
            #region Constructors

            public DrawEntitiesDirectionParams(Environment environment, Viewport viewport, float lineWeightFactor, float selectionLineWeightScaleFactor, IList<Entity> entList, GfxAttributes attributes, bool parentSelected, bool simplify, ShaderParameters shaderParams, bool drawZBufferOnly, Transformation blockRefTransform, selectionStatusType selectionStatus, bool planarReflections)
                : base(environment, viewport, lineWeightFactor, selectionLineWeightScaleFactor, entList, new DrawDirectionParams(environment.ParentStack), attributes, parentSelected, simplify, shaderParams, drawZBufferOnly, blockRefTransform, selectionStatus, planarReflections)
            {
            }

            #endregion
        }

        internal class DrawEntitiesWireframeParams : DrawEntitiesWireParams
        {
            #region Data

            /// <summary>
            /// Draws a transparent entity that is not drawn in the z-buffer-only pass.
            /// </summary>
            public DrawSceneState transparentForZBuffer;

            #endregion

            #region Constructors

            public DrawEntitiesWireframeParams(Environment environment, Viewport viewport, float lineWeightFactor, float selectionLineWeightScaleFactor, IList<Entity> entList, GfxAttributesWire attributes, bool parentSelected, bool simplify, ShaderParameters shaderParams, bool drawZBufferOnly, Transformation blockRefTransform, selectionStatusType selectionStatus, bool planarReflections)
                : base(environment, viewport, lineWeightFactor, selectionLineWeightScaleFactor, entList, attributes, parentSelected, simplify, shaderParams, drawZBufferOnly, blockRefTransform, selectionStatus, planarReflections)
            {
            }

            #endregion
        }
    }
}
