/*
 * Nested types of an abstract environment that hold drawing, selection and view state. A
 * DrawBaseParams constructor fills one DrawParams object (GfxParams) from the environment and
 * viewport. Each subclass picks which DrawParams subtype to create: plain, edges, rendered or
 * selection. The GfxAttributes classes carry a color, line weight, line type and material name,
 * and their ApplyLayer and ApplyEntityColor overrides work out the color an entity is drawn with
 * from its color method, its layer and a material. GroupMarker forwards drawing, bounds and
 * visibility queries to an inner entity, pushing parentTransformation only for bounding boxes and
 * camera-axis offsets. DrawSceneParams keeps its environment, view frame and bytes-per-pixel value
 * in step each time its viewport is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        #region Nested Classes

        internal sealed partial class GroupMarker : Entity
        {
            #region Methods

            /// <summary>
            /// Generic callback over any DrawParams subtype, so one delegate shape covers
            /// single-argument draw methods whether they take DrawParams or a subtype such as
            /// GfxDrawForSelectionParams.
            /// </summary>
            internal delegate void DrawCallback<T0>(T0 p0) where T0 : DrawParams;

            /// <summary>
            /// Each Draw override passes the inner entity's method of the same name, with the
            /// unchanged params, to DrawWithParents rather than calling the entity directly. This
            /// gives every draw pass the same forwarding shape.
            /// </summary>
            protected internal override void DrawIsocurves(DrawParams a)
            {
                this.DrawWithParents(entity.DrawIsocurves, a);
            }

            protected internal override void DrawHiddenLines(DrawParams a)
            {
                this.DrawWithParents(entity.DrawHiddenLines, a);
            }

            protected internal override void DrawFlatSelected(DrawParams a)
            {
                this.DrawWithParents(entity.DrawFlatSelected, a);
            }

            /// <summary>
            /// The three selection overrides take GfxDrawForSelectionParams. That is the subtype
            /// DrawForSelectionParams creates as its GfxParams, so the same object reaches the
            /// inner entity's selection methods.
            /// </summary>
            protected internal override void DrawForSelectionFaces(GfxDrawForSelectionParams a)
            {
                this.DrawWithParents(entity.DrawForSelectionFaces, a);
            }

            protected internal override void DrawForSelectionEdges(GfxDrawForSelectionParams a)
            {
                this.DrawWithParents(entity.DrawForSelectionEdges, a);
            }

            protected internal override void DrawForSelectionVertices(GfxDrawForSelectionParams a)
            {
                this.DrawWithParents(entity.DrawForSelectionVertices, a);
            }
            protected internal override void DrawSelectedVertices(DrawParams a)
            {
                this.DrawWithParents(entity.DrawSelectedVertices, a);
            }

            /// <summary>
            /// Line weight settings are forwarded to entity without this marker's own transformation.
            /// </summary>
            public override void SetLineWeight(RenderContextBase a, float b)
            {
                entity.SetLineWeight(a, b);
            }

            /// <summary>
            /// The silhouette and edge line weights are forwarded as they are, with no push of
            /// parentTransformation, unlike ComputeBoundingBox below.
            /// </summary>
            protected internal override void SetLineWeightForSilhouettes(DrawSilhouettesParams a)
            {
                entity.SetLineWeightForSilhouettes(a);
            }

            protected internal override void SetLineWeightForEdges(DrawEdgesParams a)
            {
                entity.SetLineWeightForEdges(a);
            }

            protected internal override bool IsVisibleAndInFrustum(Stack<BlockReference> a, LayerKeyedCollection b, attributeReferenceVisibilityType c)
            {
                return entity.IsVisibleAndInFrustum(blockReferenceStack, b, c);
            }

            /// <summary>
            /// All three arguments are forwarded unchanged, so visibility depends only on the inner
            /// entity's own test against the given block-reference stack, layers and attribute
            /// visibility mode.
            /// </summary>
            protected internal override bool IsVisible(Stack<BlockReference> a, LayerKeyedCollection b, attributeReferenceVisibilityType c)
            {
                return entity.IsVisible(a, b, c);
            }

            /// <summary>
            /// The vertex list comes straight from the inner entity with no push of
            /// parentTransformation. Code that compares it with ComputeBoundingBox's result must
            /// allow for that transformation.
            /// </summary>
            protected internal override bool GetAllVertices(TraversalParams a, out IList<Point3D> b)
            {
                return entity.GetAllVertices(a, out b);
            }

            /// <summary>
            /// The inner entity's extents are computed while parentTransformation sits on the
            /// traversal's stack, so b and c come out with that transformation applied. The pop
            /// restores the stack for the next entity, and d is the inner entity's own return
            /// value.
            /// </summary>
            protected internal override bool ComputeBoundingBox(TraversalParams a, out Point3D b, out Point3D c)
            {
                a.PushTransformation(parentTransformation);

                bool d = entity.ComputeBoundingBox(a, out b, out c);

                a.PopTransformation();

                return d;
            }

            /// <summary>
            /// The offset is measured with parentTransformation applied. The push and pop keep the traversal's
            /// transformation stack balanced.
            /// </summary>
            protected internal override void ComputeOffsetOnCameraAxes(OffsetOnCameraAxesParams a)
            {
                a.PushTransformation(parentTransformation);
                entity.ComputeOffsetOnCameraAxes(a);
                a.PopTransformation();
            }

            #endregion
        }

        /// <summary>
        /// Captures the active viewport's rotation mode and rotation center and the environment's
        /// action mode at construction. RestoreState writes them back later. Being a struct, each
        /// copy holds its own values.
        /// </summary>
        private struct ViewStateSnapshot
        {
            #region Data

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public rotationType rotationMode;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public actionType actionMode;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public rotationCenterType rotationCenter;

            #endregion

            #region Constructors

            /// <summary>
            /// GetActiveViewport is called once for each rotation setting. Both reads therefore
            /// come from whichever viewport is active at that moment.
            /// </summary>
            public ViewStateSnapshot(Environment environment)
            {
                rotationMode = environment.GetActiveViewport().Rotate.RotationMode;
                actionMode = environment.ActionMode;
                rotationCenter = environment.GetActiveViewport().Rotate.RotationCenter;
            }

            #endregion

            #region Methods

            /// <summary>
            /// The active viewport is looked up again here, not remembered. If it changed since the
            /// snapshot, the rotation settings go to the viewport active now. The rotation settings
            /// are written before ActionMode.
            /// </summary>
            internal void RestoreState(Environment environment)
            {
                environment.GetActiveViewport().Rotate.RotationMode = rotationMode;
                environment.GetActiveViewport().Rotate.RotationCenter = rotationCenter;
                environment.ActionMode = actionMode;
            }

            #endregion
        }

        /// <summary>
        /// Wire drawing params: the base receives a new DrawParams built over
        /// environment.ParentStack, so each instance gets its own GfxParams, and the attributes are
        /// typed GfxAttributesWire.
        /// </summary>
        internal class DrawEntitiesWireParams : DrawEntitiesParams
        {
            #region Constructors

            public DrawEntitiesWireParams(Environment environment, Viewport viewport, float lineWeightFactor, float selectionLineWeightScaleFactor, IList<Entity> entList, GfxAttributesWire attributes, bool parentSelected, bool simplify, ShaderParameters shaderParams, bool drawZBufferOnly, Transformation blockRefTransform, selectionStatusType selectionStatus, bool planarReflections)
                : base(environment, viewport, lineWeightFactor, selectionLineWeightScaleFactor, entList, new DrawParams(environment.ParentStack), attributes, parentSelected, simplify, shaderParams, drawZBufferOnly, blockRefTransform, selectionStatus, planarReflections)
            {
            }

            #endregion
        }

        /// <summary>
        /// Holds one mouse event so that IsOverToolBar can test a toolbar with a single argument.
        /// mouseEventArgs must be set before IsOverToolBar is called, because the method reads its
        /// X and Y.
        /// </summary>
        private sealed class MouseHitTester
        {
            #region Fields

            public MouseEventArgs mouseEventArgs;

            #endregion

            #region AnonymousMethods

            /// <summary>
            /// True when the toolbar's Contains accepts the mouse position, for example X=12, Y=40
            /// inside the toolbar's area.
            /// </summary>
            internal bool IsOverToolBar(ToolBar toolBar)
            {
                return toolBar.Contains(mouseEventArgs.X, mouseEventArgs.Y);
            }

            #endregion
        }

        /// <summary>
        /// Same construction as DrawEntitiesWireParams, with a fresh DrawParams over ParentStack,
        /// but it accepts any GfxAttributes rather than only wire attributes.
        /// </summary>
        internal sealed class DrawEntitiesGfxParams : DrawEntitiesParams
        {
            #region Constructors

            public DrawEntitiesGfxParams(Environment environment, Viewport viewport, float lineWeightFactor, float selectionLineWeightScaleFactor, IList<Entity> entList, GfxAttributes attributes, bool parentSelected, bool simplify, ShaderParameters shaderParams, bool drawZBufferOnly, Transformation blockRefTransform, selectionStatusType selectionStatus, bool planarReflections)
                : base(environment, viewport, lineWeightFactor, selectionLineWeightScaleFactor, entList, new DrawParams(environment.ParentStack), attributes, parentSelected, simplify, shaderParams, drawZBufferOnly, blockRefTransform, selectionStatus, planarReflections)
            {
            }

            #endregion
        }

        /// <summary>
        /// Color attributes that resolve a separate EntityColor in addition to the base resolution.
        /// Clone returns the same type through the protected copy constructor.
        /// </summary>
        internal sealed class GfxAttributesEntityColor : GfxAttributesColorBase
        {
            #region Constructors

            public GfxAttributesEntityColor()
            {
            }

            protected GfxAttributesEntityColor(GfxAttributesEntityColor other)
                : base(other)
            {
            }

            public GfxAttributesEntityColor(Color color, Color defaultColor, LayerKeyedCollection layers)
                : base(color, defaultColor, layers)
            {
            }

            #endregion

            #region Methods

            internal override void ApplyEntityColor(Entity entity, Layer layer, MaterialKeyedCollection materials)
            {
                // The base call runs first. Then EntityColor is set from the entity for byEntity, or from
                // the layer for byLayer. Any other color method leaves EntityColor as the base call left
                // it.
                base.ApplyEntityColor(entity, layer, materials);

                // Example: an entity with colorMethodType.byLayer on a layer whose Color is red
                // gets EntityColor red. With byEntity it gets the entity's own Color.
                colorMethodType colorMethodType = entity.ColorMethod;
                if (colorMethodType != colorMethodType.byEntity)
                {
                    if (colorMethodType == colorMethodType.byLayer)
                    {
                        EntityColor = layer.Color;
                    }
                }
                else
                {
                    EntityColor = entity.Color;
                }
            }

            public override object Clone()
            {
                return new GfxAttributesEntityColor(this);
            }

            /// <summary>
            /// The override has an empty body, so AssignColor leaves both Color and EntityColor
            /// unchanged on this type.
            /// </summary>
            public override void AssignColor(Color color)
            {
            }

            #endregion
        }

        /// <summary>
        /// Edge drawing params: the base receives a new DrawEdgesParams built from edgesLineWeight
        /// and environment.ParentStack. GfxParams therefore carries the edge line weight to the
        /// entities' edge drawing methods.
        /// </summary>
        internal sealed class DrawEdgesEntitiesParams : DrawEntitiesParams
        {
            #region Constructors

            public DrawEdgesEntitiesParams(Environment environment, Viewport viewport, float edgesLineWeight, float lineWeightFactor, float selectionLineWeightScaleFactor, IList<Entity> entList, GfxAttributes attributes, bool parentSelected, bool simplify, ShaderParameters shaderParams, bool drawZBufferOnly, Transformation blockRefTransform, selectionStatusType selectionStatus, bool planarReflections)
                : base(environment, viewport, lineWeightFactor, selectionLineWeightScaleFactor, entList, new DrawEdgesParams(edgesLineWeight, environment.ParentStack), attributes, parentSelected, simplify, shaderParams, drawZBufferOnly, blockRefTransform, selectionStatus, planarReflections)
            {
            }

            #endregion
        }

        /// <summary>
        /// Wire params that also carry a primitive-drawing callback and fast-draw contexts for
        /// drawing through callbacks rather than directly.
        /// </summary>
        internal sealed class DrawEntitiesCallbackParams : DrawEntitiesWireParams
        {
            #region Data

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public DrawPrimitiveDelegate drawPrimitive;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FastDrawContext fastDrawContext;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FastDrawContext secondaryFastDrawContext;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public DrawSceneState drawSceneState;

            #endregion

            #region Constructors

            /// <summary>
            /// The constructor sets only fastDrawContext. drawPrimitive, secondaryFastDrawContext
            /// and drawSceneState keep their default null or zero values until a caller assigns
            /// them.
            /// </summary>
            public DrawEntitiesCallbackParams(Environment environment, Viewport viewport, float lineWeightFactor, float selectionLineWeightScaleFactor, IList<Entity> entList, GfxAttributesWire attributes, bool parentSelected, bool simplify, ShaderParameters shaderParams, FastDrawContext fastDrawContext, bool drawZBufferOnly, Transformation blockRefTransform, selectionStatusType selectionStatus, bool planarReflections)
                : base(environment, viewport, lineWeightFactor, selectionLineWeightScaleFactor, entList, attributes, parentSelected, simplify, shaderParams, drawZBufferOnly, blockRefTransform, selectionStatus, planarReflections)
            {
                this.fastDrawContext = fastDrawContext;
            }

            #endregion

            #region Delegates

            /// <summary>
            /// Callback signature: a primitive type, the draw params, a primary and a secondary
            /// color, a string key and two flags, all passed through as given.
            /// </summary>
            public delegate void DrawPrimitiveDelegate(shaderPrimitiveType primitiveType, DrawParams drawParams, Color color, string key, Color secondaryColor, bool firstFlag, bool secondFlag);

            #endregion
        }

        #endregion

        #region Properties
        #endregion

        #region Methods

        /// <summary>
        /// Event data that reports which viewport's camera moved. The index is set once in the
        /// constructor and is read-only afterwards.
        /// </summary>
        public class CameraMoveEventArgs : EventArgs
        {
            #region Data

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private int viewportIndex;

            #endregion

            #region Constructors

            /// <summary>
            /// The index is stored without a range check. The value is whatever the raiser passes.
            /// </summary>
            public CameraMoveEventArgs(int viewportIndex)
            {
                this.viewportIndex = viewportIndex;
            }

            #endregion

            #region Properties

            public int ViewportIndex
            {
                get
                {
                    return viewportIndex;
                }
            }

            #endregion
        }

        /// <summary>
        /// Plain field bundle for a visibility pass over entities of type T: the viewport index,
        /// bounding-box settings, the entity list, global min and max corners, layers and whether
        /// an animation is running.
        /// </summary>
        protected internal class ComputeEntitiesVisibilityParams<T> where T : Entity
        {
            public int viewportIndex;
            public BoundingBoxSettings boundingBox;
            public IList<T> entities;
            public Point3D entityGlobalMin;
            public Point3D entityGlobalMax;
            public LayerKeyedCollection layers;
            public bool animating;
        }

        /// <summary>
        /// Per-block-reference state: the entity index, the block reference, its scene references
        /// and the lists of fast entities built for it. Dispose releases the scene references and
        /// the fast entities.
        /// </summary>
        [Serializable]
        internal sealed class CurrentBlockRefData : IDisposable
        {
            #region Fields

            public int EntityIndex;
            public SceneBlockReference ParentSceneBlockReference;
            public BlockReference BlockReference;
            public IList<Entity> Fast;
            /// <summary>
            /// Starts as an empty array rather than null, so the loop in ClearFastEntities can run
            /// before any edge entities are assigned.
            /// </summary>
            public Entity[] EdgeFast = new Entity[0];
            public BlockReference TurboParentSceneBlockReference;

            #endregion

            #region Constructors

            public CurrentBlockRefData(int entityIndex, BlockReference blockReference, SceneBlockReference parentSceneBlockReference, BlockReference turboParentSceneBlockReference)
            {
                EntityIndex = entityIndex;
                ParentSceneBlockReference = parentSceneBlockReference;
                BlockReference = blockReference;
                TurboParentSceneBlockReference = turboParentSceneBlockReference;
            }

            #endregion

            #region Methods

            /// <summary>
            /// Both scene references are disposed before the fast entities are cleared. Dispose
            /// dereferences them directly, so both must be non-null by then.
            /// </summary>
            public void Dispose()
            {
                ParentSceneBlockReference.Dispose();
                TurboParentSceneBlockReference.Dispose();
                ClearFastEntities();
            }

            /// <summary>
            /// Disposes every entity in Fast and EdgeFast, then leaves Fast null and EdgeFast an
            /// empty array. A second call therefore finds nothing to dispose and has no further
            /// effect.
            /// </summary>
            internal void ClearFastEntities()
            {
                if (Fast != null)
                {
                    foreach (Entity value in Fast)
                    {
                        value.Dispose();
                    }

                    Fast = null;
                }

                if (EdgeFast != null)
                {
                    foreach (Entity entity in EdgeFast)
                    {
                        entity.Dispose();
                    }

                    EdgeFast = new Entity[0];
                }
            }

            #endregion
        }

        /// <summary>
        /// Struct wrapper around a single Cursor, so a cursor can be passed or stored as a value
        /// holding one reference.
        /// </summary>
        public struct CursorContainer
        {
            #region Constructors

            public CursorContainer(Cursor cursor)
            {
                Cursor = cursor;
            }

            #endregion

            #region Fields

            public Cursor Cursor;

            #endregion
        }

        /// <summary>
        /// Common drawing context for a list of entities of type S. The constructor copies
        /// environment and viewport settings into GfxParams, and entity draw methods read them from
        /// there.
        /// </summary>
        public abstract class DrawBaseParams<S> where S : Entity
        {
            #region Data

            public Environment Environment;

            /// <summary>
            /// Scene entities.
            /// </summary>
            public IList<S> entList;

            public bool simplify;

            /// <summary>
            /// Parameters passed to Entity.DrawMethods().
            /// </summary>
            public DrawParams GfxParams;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal IsSmallParams isSmallParams;

            public CompileParams CompileParamsForAttributes;

            public RegenParams RegenParamsForAttributes;

            #endregion

            #region Constructors

            /// <summary>
            /// GfxParams is the same drawParams object the subclass created, filled in place. Its
            /// Transformation falls back to a new Identity when the environment has no current
            /// transformation. ForceGray is always reset to false here, so a gray pass must set it
            /// again after construction.
            /// </summary>
            public DrawBaseParams(Environment environment, Viewport viewport, float lineWeightFactor, float selectionLineWeightScaleFactor, float screenToWorld, IList<S> entList, DrawParams drawParams, GfxAttributes attributes, bool parentSelected, bool simplify, ShaderParameters shaderParams, Transformation blockRefTransform, selectionStatusType selectionStatus, bool planarReflections)
            {
                this.entList = entList;
                this.simplify = simplify;
                this.GfxParams = drawParams;
                GfxParams.Simplify = simplify;
                GfxParams.ParentSelected = parentSelected;
                GfxParams.ScreenToWorld = screenToWorld;
                GfxParams.Transformation = environment.CurrentTransformation ?? new Identity();
                GfxParams.MaxPatternRepetitions = environment.MaxPatternRepetitions;
                GfxParams.CompileWires = environment.CompileWires;
                GfxParams.ShaderParams = shaderParams;
                GfxParams.Blocks = environment.GetAllBlocks();
                GfxParams.TextStyles = environment.TextStyles;
                GfxParams.LineTypes = environment.LineTypes;
                GfxParams.RenderContext = environment.renderContext;
                GfxParams.FontDefs = environment.FontData;
                GfxParams.ForceGray = false;
                GfxParams.Viewport = viewport;
                GfxParams.SelectionStatus = selectionStatus;
                GfxParams.ActionMode = environment.ActionMode;
                GfxParams.PlanarReflections = planarReflections;
                GfxParams.Attributes = attributes;
                GfxParams.LineWeightFactor = lineWeightFactor;
                GfxParams.SelectionLineWeightScaleFactor = selectionLineWeightScaleFactor;

                // New regen and compile params bound to the same environment are made for every
                // instance, so two draw contexts never share them.
                RegenParamsForAttributes = new RegenParams(0, environment);
                CompileParamsForAttributes = new CompileParams(environment);

                // Environment is assigned just before SetEnvironment is called with the same instance.
                Environment = environment;
                GfxParams.SetEnvironment(environment);
            }

            #endregion
        }

        /// <summary>
        /// Params for drawing a scene's entity list. transparencyFound starts false and is left for
        /// the drawing code to set.
        /// </summary>
        public class DrawEntitiesParams : DrawBaseParams<Entity>
        {
            #region Data

            public bool drawZBufferOnly;

            public bool transparencyFound;

            #endregion

            #region Constructors

            /// <summary>
            /// The screen-to-world value comes from the viewport's WorldPerPixel, not from a parameter.
            /// </summary>
            public DrawEntitiesParams(Environment environment, Viewport viewport, float lineWeightFactor, float selectionLineWeightScaleFactor, IList<Entity> entList, DrawParams drawParams, GfxAttributes gfxAttributes, bool parentSelected, bool simplify, ShaderParameters shaderParams, bool drawZBufferOnly, Transformation blockRefTransform, selectionStatusType selectionStatusMode, bool planarReflections) : base(environment, viewport, lineWeightFactor, selectionLineWeightScaleFactor, viewport.WorldPerPixel, entList, drawParams, gfxAttributes, parentSelected, simplify, shaderParams, blockRefTransform, selectionStatusMode, planarReflections)
            {
                this.drawZBufferOnly = drawZBufferOnly;
            }

            #endregion
        }

        /// <summary>
        /// Rendered drawing params: the base receives a new RenderParams over
        /// environment.ParentStack, so GfxParams is a RenderParams, and the attributes are
        /// GfxAttributesRendered.
        /// </summary>
        public class DrawEntitiesRenderedParams : DrawEntitiesParams
        {
            #region Data

            /// <summary>
            /// Callback for drawing fast transparent entities. It stays null until assigned,
            /// because the constructor does not set it.
            /// </summary>
            public DrawTransparentEntityRenderedDelegate drawFastTransparencyEntityCallBack;

            #endregion

            #region Constructors

            public DrawEntitiesRenderedParams(Environment environment, Viewport viewport, float lineWeightFactor, float selectionLineWeightScaleFactor, IList<Entity> entList, GfxAttributesRendered gfxAttributes, bool parentSelected, bool simplify, ShaderParameters shaderParams, bool drawZBufferOnly, Transformation blockRefTransform, selectionStatusType selectionStatusMode, bool planarReflections) : base(environment, viewport, lineWeightFactor, selectionLineWeightScaleFactor, entList, new RenderParams(environment.ParentStack), gfxAttributes, parentSelected, simplify, shaderParams, drawZBufferOnly, blockRefTransform, selectionStatusMode, planarReflections)
            {
            }

            #endregion
        }

        /// <summary>
        /// Used to draw entities for selection purposes.
        /// </summary>
        public class DrawForSelectionParams<T> : DrawBaseParams<T> where T : Entity
        {
            #region Data

            public bool SelectableOnly;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal DrawForSelectionEntityDelegate selectionCallback;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool selectionItemsBuilt;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool ownerSelectionFlag;

            #endregion

            #region Constructors

            /// <summary>
            /// Selection drawing uses fixed settings: line weight factor 0, parent not selected, no
            /// simplification, status Permanent and no planar reflections. GfxParams is a new
            /// GfxDrawForSelectionParams over ParentStack, and screen-to-world comes from the
            /// viewport's WorldPerPixel.
            /// </summary>
            public DrawForSelectionParams(Environment environment, Viewport viewport, float selectionLineWeightScaleFactor,
                IList<T> entList, GfxAttributesWire attributes,
                ShaderParameters shaderParams, Transformation blockRefTransform,
                DrawForSelectionEntityDelegate drawCallBack, bool selectableOnly = true,
                bool leafSelection = false, bool internalSelection = false) : base(environment, viewport, 0,
                selectionLineWeightScaleFactor, viewport.WorldPerPixel, entList, new GfxDrawForSelectionParams(environment.ParentStack),
                attributes, false, false, shaderParams, blockRefTransform, selectionStatusType.Permanent, false)
            {
                SelectableOnly = selectableOnly;
                selectionCallback = drawCallBack;

                // The cast holds because the base stored the GfxDrawForSelectionParams passed in
                // the constructor call above as GfxParams.
                GfxDrawForSelectionParams gfxParams = (GfxDrawForSelectionParams)GfxParams;

                gfxParams.LeafSelection = leafSelection;
                gfxParams.InternalSelection = internalSelection;

                // The id-to-item map is created only for leaf selection. In every other case
                // IdItemsMap is left as GfxDrawForSelectionParams leaves it.
                if (leafSelection)
                    gfxParams.IdItemsMap = new Dictionary<int, SelectedItem>();
            }

            #endregion

            #region Methods

            /// <summary>
            /// Once selectionItemsBuilt is true it stays true and later calls return at once. Until
            /// then, each call compares GfxParams.Parents with the environment's ParentStack again
            /// and stores the result.
            /// </summary>
            internal void EnsureSelectionItems()
            {
                if (selectionItemsBuilt)
                    return;

                selectionItemsBuilt = SelectedItemBase.AreParentsEqual(GfxParams.Parents, Environment.ParentStack);
            }

            #endregion
        }

        /// <summary>
        /// Everything needed to draw one viewport: entities, blocks, scales, zoom rectangle, pass
        /// flags, shadows, reflections, shader params and the render context. The Viewport setter
        /// keeps environment, viewFrameCache and Bpp consistent with the chosen viewport.
        /// </summary>
        public class DrawSceneParams
        {
            #region Data

            public IsSmallParams SmallParams;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private IList<Entity> entityList;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private BlockKeyedCollection blockCollection;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Environment environment;

            /// <summary>
            /// Cached result of Viewport.GetViewFrame. It is refreshed only by the Viewport setter
            /// and UpdateViewFrame, so it can be stale if the viewport's frame changes afterwards.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private int[] viewFrameCache;

            public IUserInterfaceElement UserInterfaceElement;

            public bool DrawAllUIElements;

            /// <summary>
            /// Dimensional scale factor of the current viewport. (eg. mm to inch converted 39.37007872)
            /// </summary>
            public float DrawScale;

            /// <summary>
            /// Current viewport screen to world value.
            /// </summary>
            public float ViewportScaleRatio;

            /// <summary>
            /// Line weight scale factor.
            /// </summary>
            public float LineWeightFactor;

            /// <summary>
            /// Current zoom rectangle.
            /// </summary>
            public RectangleF ZoomRect;

            /// <summary>
            /// Start corner of the ZoomRect
            /// </summary>
            public PointF startZoomPt;

            public bool DrawOverlay;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool drawTransparentPass;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool drawOpaquePass;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool drawOverlayPass;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool drawSelectionPass;

            /// <summary>
            /// Indicates whether to draw the entities only in the z-buffer.
            /// </summary>
            public bool ZBufferOnly;

            public bool Simplify;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Viewport viewport;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Size viewportSize;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal RectangleF zoomRectCache;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool drawSceneFlag;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private CameraEyePosType cameraEyePosition;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private bool doShadows;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private bool planarReflections;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Plane planarReflectionsPlane;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private ShaderParameters shaderParams;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private bool objectManipulatorDrawPreview;

            public selectionStatusType SelectionStatus;

            /// <summary>
            /// Render context to be used while drawing.
            /// </summary>
            public RenderContextBase RenderContext;

            /// <summary>
            /// True if depth buffer has to be cleared before drawing
            /// </summary>
            public bool ClearDepthBuffer = true;

            /// <summary>
            /// The number of bytes per pixel of the frame buffer.
            /// </summary>
            public int Bpp = 3;

            #endregion

            #region Constructors

            /// <summary>
            /// Defaults: scale, line weight factor and viewport scale ratio are 1, the camera eye
            /// is centered and selection status is Permanent. Entities, viewport and environment
            /// stay null until set.
            /// </summary>
            public DrawSceneParams()
            {
                DrawScale = 1;
                LineWeightFactor = 1;
                CameraEyePos = CameraEyePosType.Center;
                ViewportScaleRatio = 1;
                SelectionStatus = selectionStatusType.Permanent;
            }

            #endregion

            #region Properties

            /// <summary>
            /// Entities to be drawn.
            /// </summary>
            public IList<Entity> Entities
            {
                get
                {
                    return entityList;
                }

                set
                {
                    entityList = value;
                }
            }

            /// <summary>
            /// Blocks to be drawn.
            /// </summary>
            public BlockKeyedCollection Blocks
            {
                get
                {
                    return blockCollection;
                }
            }

            /// <summary>
            /// Blocks has no public setter, so the block collection can be changed only through
            /// this internal method.
            /// </summary>
            internal void SetBlocks(BlockKeyedCollection blocks)
            {
                blockCollection = blocks;
            }

            public Environment Env
            {
                get
                {
                    return environment;
                }
            }

            /// <summary>
            /// Viewport being drawn.
            /// </summary>
            public Viewport Viewport
            {
                get
                {
                    return viewport;
                }

                // The environment comes from the viewport's ParentEnvironment and the view frame
                // is read again at once. A null viewport clears both. Bpp is updated in both
                // cases, and with a null viewport HasSolidBackground is false, so Bpp becomes 3.
                set
                {
                    viewport = value;

                    if (value != null)
                    {
                        environment = viewport.ParentEnvironment;
                        UpdateViewFrame();
                    }
                    else
                    {
                        environment = null;
                        viewFrameCache = null;
                    }

                    UpdateBpp();
                }
            }

            /// <summary>
            /// 4 bytes per pixel with a solid background, 3 otherwise. For example, a viewport
            /// whose background style is Solid gives Bpp 4.
            /// </summary>
            private void UpdateBpp()
            {
                if (HasSolidBackground())
                {
                    Bpp = 4;
                }
                else
                {
                    Bpp = 3;
                }
            }

            /// <summary>
            /// The visible portion of the viewport.
            /// </summary>
            public int[] ViewFrame
            {
                get
                {
                    return viewFrameCache;
                }
            }

            /// <summary>
            /// Size of the viewport.
            /// </summary>
            public Size ViewportSize
            {
                // An explicitly set non-empty size takes priority. A size of 0x0 counts as unset
                // and falls back to Viewport.Size, which requires Viewport to be set.
                get
                {
                    if (!viewportSize.IsEmpty)
                        return viewportSize;

                    return Viewport.Size;
                }

                set
                {
                    viewportSize = value;
                }
            }

            public CameraEyePosType CameraEyePos
            {
                get
                {
                    return cameraEyePosition;
                }

                set
                {
                    cameraEyePosition = value;
                }
            }

            /// <summary>
            /// Env is non-null only after a non-null Viewport has been assigned, so this overload
            /// needs the viewport set first.
            /// </summary>
            internal bool IsEnvironmentViewport()
            {
                return IsEnvironmentViewport(Env, Viewport);
            }

            /// <summary>
            /// True only when the viewport is the exact instance returned by GetActiveViewport, compared by
            /// reference.
            /// </summary>
            internal static bool IsEnvironmentViewport(Environment environment, Viewport viewport)
            {
                return viewport == environment.GetActiveViewport();
            }

            /// <summary>
            /// If true shadows are rendered
            /// </summary>
            public bool DoShadows
            {
                get
                {
                    return doShadows;
                }

                set
                {
                    doShadows = value;
                }
            }

            /// <summary>
            /// If true entities are drawn flipped about the plane set in PlanarReflectionsPlane
            /// </summary>
            public bool PlanarReflections
            {
                get
                {
                    return planarReflections;
                }

                set
                {
                    planarReflections = value;
                }
            }

            /// <summary>
            /// The plane about which the entities are reflected when PlanarReflections is true
            /// </summary>
            public Plane PlanarReflectionsPlane
            {
                get
                {
                    return planarReflectionsPlane;
                }

                set
                {
                    planarReflectionsPlane = value;
                }
            }

            public ShaderParameters ShaderParams
            {
                get
                {
                    return shaderParams;
                }

                set
                {
                    shaderParams = value;
                }
            }

            /// <summary>
            /// If true it informs the object manipulator to draw entities differently, eg to a texture
            /// </summary>
            public bool ObjectManipulatorDrawPreview
            {
                get
                {
                    return objectManipulatorDrawPreview;
                }

                set
                {
                    objectManipulatorDrawPreview = value;
                }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Requires a non-null Viewport. The returned array replaces the cache rather than
            /// being copied into it.
            /// </summary>
            internal void UpdateViewFrame()
            {
                viewFrameCache = Viewport.GetViewFrame();
            }

            /// <summary>
            /// Checks for null first, so the method can be called before any viewport is assigned
            /// and then returns false.
            /// </summary>
            internal bool HasSolidBackground()
            {
                return Viewport != null && Viewport.Background.StyleMode == backgroundStyleType.Solid;
            }

            #endregion
        }

        /// <summary>
        /// Event data for an error: the message, stack trace and, when known, the object whose
        /// graphics data failed.
        /// </summary>
        public class ErrorOccurredEventArgs : EventArgs
        {
            #region Data

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string errorMessage;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string errorStackTrace;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private object objectNotCompiled;

            #endregion

            #region Constructors

            public ErrorOccurredEventArgs(string message, string stackTrace, EntityGraphicsData graphicsDataWithError)
            {
                errorMessage = message;
                errorStackTrace = stackTrace;

                // ObjectNotCompiled stays null when no graphics data is given. Otherwise it holds
                // the graphics data's Parent, not the graphics data itself.
                if (graphicsDataWithError != null)
                    objectNotCompiled = graphicsDataWithError.Parent;
            }

            #endregion

            #region Properties

            public string Message
            {
                get
                {
                    return errorMessage;
                }
            }

            public string StackTrace
            {
                get
                {
                    return errorStackTrace;
                }
            }

            public object ObjectNotCompiled
            {
                get
                {
                    return objectNotCompiled;
                }
            }

            #endregion
        }

        /// <summary>
        /// Base drawing attributes: a color, line weight, line type name and material name.
        /// Subclasses override ApplyLayer and ApplyEntityColor to change Color for each entity, and
        /// Clone to copy their own type.
        /// </summary>
        public class GfxAttributes : ICloneable
        {
            #region Data

            public float LineWeight;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string materialName;

            protected internal Color Color;

            public string LineTypeName;

            #endregion

            #region Constructors

            /// <summary>
            /// Copy constructor: copies Color, LineWeight, LineTypeName and MaterialName from other
            /// through Init.
            /// </summary>
            protected GfxAttributes(GfxAttributes other)
            {
                Init(other);
            }

            /// <summary>
            /// The parameterless constructor chains to Color.Black, so default attributes draw in
            /// black.
            /// </summary>
            public GfxAttributes() : this(Color.Black)
            {
            }

            public GfxAttributes(Color color)
            {
                Color = color;
            }

            #endregion

            #region Properties

            public string MaterialName
            {
                get
                {
                    return materialName;
                }

                protected internal set
                {
                    materialName = value;
                }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Copies all four data members. MaterialName is set through its protected internal
            /// setter.
            /// </summary>
            protected internal void Init(GfxAttributes other)
            {
                Color = other.Color;
                LineWeight = other.LineWeight;
                LineTypeName = other.LineTypeName;
                MaterialName = other.MaterialName;
            }

            /// <summary>
            /// The base version ignores layers and only stores the default color.
            /// GfxAttributesColor overrides it to also read the default layer's color.
            /// </summary>
            protected internal virtual void Init(Color defaultColor, LayerKeyedCollection layers)
            {
                Color = defaultColor;
            }

            internal virtual void ApplyLayer(Entity entity, Layer layer)
            {
            }

            internal virtual void ApplyEntityColor(Entity entity, Layer layer, MaterialKeyedCollection materials)
            {
            }

            public virtual object Clone()
            {
                return new GfxAttributes(this);
            }

            /// <summary>
            /// Assign copies only Color. Line weight, line type and material name keep their
            /// current values.
            /// </summary>
            public virtual void Assign(GfxAttributes other)
            {
                Color = other.Color;
            }

            public virtual void AssignColor(Color color)
            {
            }

            public virtual Color GetColor()
            {
                return Color;
            }

            /// <summary>
            /// Any alpha below 255 counts as transparent. For example, a resolved color with A=128
            /// gives true, while an opaque color with A=255 gives false.
            /// </summary>
            public bool IsColorTransparent(bool forceGray, Environment env, Entity ent)
            {
                return !(GetColor(forceGray, env, ent).A == 255);
            }

            /// <summary>
            /// Without forceGray the stored Color is returned as is. With it, the environment
            /// computes the color used for an entity that is not current, passing edge through.
            /// </summary>
            public virtual Color GetColor(bool forceGray, Environment env, Entity ent, bool edge = false)
            {
                if (!forceGray)
                {
                    return Color;
                }

                return env.ComputeNonCurrentEntityColor(ent, Color, edge);
            }

            /// <summary>
            /// The color as a workspace draws it: with <paramref name="forceGray"/> the workspace
            /// computes the non-current color, for blending when <paramref name="forBlending"/>.
            /// </summary>
            internal Color GetColor(bool forceGray, IWorkspaceInternal workspace, Entity ent, bool edge, bool forBlending)
            {
                if (!forceGray)
                {
                    return Color;
                }

                return workspace.ComputeNonCurrentEntityColor(ent, Color, edge, forBlending);
            }

            /// <summary>
            /// Same transparency rule as the environment overload, with the color resolved by the
            /// workspace and edge fixed to false.
            /// </summary>
            internal bool IsColorTransparent(bool forceGray, IWorkspaceInternal workspace, Entity ent, bool forBlending)
            {
                return !(GetColor(forceGray, workspace, ent, false, forBlending).A == 255);
            }

            #endregion
        }

        /// <summary>
        /// Color attributes that follow an entity's color method. layerColor holds the default
        /// layer's color from Init, unless ApplyLayer has since stored a non-default layer's color.
        /// </summary>
        public class GfxAttributesColor : GfxAttributes
        {
            #region Data

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Color layerColor;

            #endregion

            #region Constructors

            public GfxAttributesColor()
            {
            }

            /// <summary>
            /// The base parameterless constructor runs first and sets Color to black, then Init
            /// replaces it with the copied values.
            /// </summary>
            protected GfxAttributesColor(GfxAttributesColor other)
            {
                Init(other);
            }

            public GfxAttributesColor(Color defaultColor, LayerKeyedCollection layers)
            {
                Init(defaultColor, layers);
            }

            [Obsolete("Use the constructor with the default color instead.")]
            public GfxAttributesColor(LayerKeyedCollection layers) : this(Color.Black, layers)
            {
            }

            #endregion

            #region Methods

            /// <summary>
            /// Hides the base Init for GfxAttributesColor arguments: it copies the base fields,
            /// then layerColor.
            /// </summary>
            protected internal new void Init(GfxAttributesColor other)
            {
                base.Init(other);
                layerColor = other.layerColor;
            }

            /// <summary>
            /// layerColor is set only when a layers collection is given and contains the default
            /// layer name. Otherwise it keeps its current value.
            /// </summary>
            protected internal override void Init(Color defaultColor, LayerKeyedCollection layers)
            {
                base.Init(defaultColor, layers);

                if (layers != null && layers.TryGetValue(Layer.DefaultLayerName, out Layer l))
                {
                    layerColor = l.Color;
                }
            }

            /// <summary>
            /// Only a non-default layer's color is recorded, so after Init the default layer's
            /// color stays in layerColor until a non-default layer is applied.
            /// </summary>
            internal override void ApplyLayer(Entity entity, Layer layer)
            {
                //Current layer is not the default one
                if (layer.Name != Layer.DefaultLayerName)
                {
                    layerColor = layer.Color;
                }
            }

            /// <summary>
            /// byEntity takes the entity's Color. byLayer takes the layer's Color for a non-default
            /// layer, or the stored layerColor for the default layer. For example, an entity on the
            /// default layer uses layerColor. Any other color method leaves Color unchanged.
            /// </summary>
            internal override void ApplyEntityColor(Entity entity, Layer layer, MaterialKeyedCollection materials)
            {
                colorMethodType ct = entity.ColorMethod;
                if (ct == colorMethodType.byEntity)
                {
                    Color = entity.Color;
                }
                else if (ct == colorMethodType.byLayer)
                {
                    Color = layer.Name != Layer.DefaultLayerName ? layer.Color : layerColor;
                }
            }

            public override void AssignColor(Color color)
            {
                Color = color;
            }

            public override object Clone()
            {
                return new GfxAttributesColor(this);
            }

            /// <summary>
            /// The material is looked up by name. When the name is empty or not in the collection,
            /// defaultMaterial is used with its Diffuse set to color. With forceGray,
            /// defaultMaterial gets the non-current color computed from the chosen material's
            /// Diffuse and is returned even if a named material was found.
            /// </summary>
            protected internal Material GetMaterial(MaterialKeyedCollection materials, string materialName, Color color,
                Material defaultMaterial, bool forceGray, Environment env, Entity entity)
            {
                if (string.IsNullOrEmpty(materialName) || !materials.TryGetValue(materialName, out Material m))
                {
                    m = defaultMaterial;
                    m.Diffuse = color;
                }

                if (forceGray)
                {
                    defaultMaterial.Diffuse = env.ComputeNonCurrentEntityColor(entity, m.Diffuse, false);

                    return defaultMaterial;
                }

                return m;
            }

            /// <summary>
            /// The material as a workspace draws it: as the overload for environments, with the
            /// gray color computed by the workspace, for blending when <paramref name="forBlending"/>.
            /// </summary>
            internal static Material GetMaterial(MaterialKeyedCollection materials, string materialName, Color color,
                Material defaultMaterial, bool forceGray, IWorkspaceInternal workspace, Entity entity, bool forBlending)
            {
                // Static workspace version of the lookup above. It behaves the same way, except
                // that the gray color comes from the workspace with forBlending passed through.
                if (string.IsNullOrEmpty(materialName) || !materials.TryGetValue(materialName, out Material m))
                {
                    m = defaultMaterial;
                    m.Diffuse = color;
                }

                if (forceGray)
                {
                    defaultMaterial.Diffuse = workspace.ComputeNonCurrentEntityColor(entity, m.Diffuse, false, forBlending);

                    return defaultMaterial;
                }

                return m;
            }

            /// <summary>
            /// When forceGray is set, the given material is ignored and the environment's shared
            /// material defaultMaterial is returned.
            /// </summary>
            internal virtual Material ResolveMaterial(MaterialKeyedCollection materials, Material material, bool forceGray, Environment env, Entity entity)
            {
                if (!forceGray)
                {
                    return material;
                }

                // The shared material is returned as it is. No Diffuse is computed here, unlike in
                // GetMaterial.
                return Environment.defaultMaterial;
            }

            #endregion
        }

        /// <summary>
        /// Flat material attributes: after the base resolves the color, a named material found in
        /// the collection decides the color.
        /// </summary>
        public class GfxAttributesMaterialFlat : GfxAttributesRendered
        {
            #region Constructors

            public GfxAttributesMaterialFlat()
            {
            }

            public GfxAttributesMaterialFlat(GfxAttributesRendered other) : base(other)
            {
            }

            public GfxAttributesMaterialFlat(LayerKeyedCollection layers) : base(layers)
            {
            }

            #endregion

            #region Methods

            internal override void ApplyEntityColor(Entity entity, Layer layer, MaterialKeyedCollection materials)
            {
                base.ApplyEntityColor(entity, layer, materials);

                // A material with no texture image gives its WireColor, and a textured material
                // gives its Diffuse. An empty name or a name not in the collection keeps the base
                // result.
                if (!string.IsNullOrEmpty(MaterialName) && materials.TryGetValue(MaterialName, out Material m))
                {
                    Color = m.TextureImage is null ? m.WireColor : m.Diffuse;
                }
            }

            public override object Clone()
            {
                return new GfxAttributesMaterialFlat(this);
            }

            #endregion
        }

        public partial class GfxAttributesRendered : GfxAttributesWire
        {
            #region Constructors

            public GfxAttributesRendered()
            {
            }

            /// <summary>
            /// Copy constructor: fields are copied through Init after the parameterless base
            /// constructors have run.
            /// </summary>
            protected GfxAttributesRendered(GfxAttributesRendered other)
            {
                Init(other);
            }

            public GfxAttributesRendered(Color defaultColor, LayerKeyedCollection layers) : base(defaultColor, layers)
            {
            }

            [Obsolete("Use the constructor with the default color instead.")]
            public GfxAttributesRendered(LayerKeyedCollection layers) : this(Color.Black, layers)
            {
            }

            #endregion

            #region Methods

            /// <summary>
            /// Hides the base Init for GfxAttributesRendered arguments. MaterialName is copied
            /// explicitly after the base Init.
            /// </summary>
            protected internal new void Init(GfxAttributesRendered other)
            {
                base.Init(other);
                MaterialName = other.MaterialName;
            }

            #endregion
        }

        #endregion
    }
}
