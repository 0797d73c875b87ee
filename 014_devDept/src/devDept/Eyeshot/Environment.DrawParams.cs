/*
 * Defines the nested helper types an Environment uses while drawing. The largest group resolves
 * color, line weight, line type and material for each entity, from the entity itself or from its
 * layer. Parameter bundles carry those attributes, together with viewport and scene state, into
 * normal, rendered and selection passes. The main attribute chain runs GfxAttributes,
 * GfxAttributesColor, GfxAttributesWire, GfxAttributesRendered, GfxAttributesMaterialFlat, and
 * every override below GfxAttributesColor calls its base first, so one instance is updated entity
 * by entity. Clone and the Init copy overloads walk the same chain, each level copying its own
 * fields. Small records hold events, cursors, rotation state and selected items.
 */
using System;
using System.Collections.Generic;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;

using Color = System.Drawing.Color;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        /// <summary>
        /// Line-type attributes that also resolve a wire color per entity. The base resolves the
        /// line type name, then the wire color is taken from the entity or its layer; calls to
        /// AssignColor leave the resolved color unchanged because the override is empty.
        /// </summary>
        internal sealed class GfxAttributesEntityColor : GfxAttributesLineType
        {
            public GfxAttributesEntityColor()
            {
            }

            /// <summary>
            /// Copy constructor used by Clone; all copying is delegated to the base copy
            /// constructor.
            /// </summary>
            private GfxAttributesEntityColor(GfxAttributesEntityColor other)
                : base(other)
            {
            }

            /// <summary>
            /// Passes the default color, the layer-0 color and the layers straight to the base;
            /// nothing per entity is resolved until ApplyEntityAttributes runs.
            /// </summary>
            public GfxAttributesEntityColor(Color defaultColor, Color layer0Color, LayerKeyedCollection layers)
                : base(defaultColor, layer0Color, layers)
            {
            }

            /// <summary>
            /// The line type is resolved first through the base, then the wire color: byLayer takes
            /// layer.Color and byEntity takes e.Color. Any other color method leaves wireColor as
            /// the previous entity left it, so the value carries over from one entity to the next.
            /// </summary>
            internal override void ApplyEntityAttributes(Entities.Entity e, Layer layer, MaterialKeyedCollection materials)
            {
                base.ApplyEntityAttributes(e, layer, materials);

                var colorMethod = e.ColorMethod;
                if (colorMethod != colorMethodType.byLayer)
                {
                    if (colorMethod == colorMethodType.byEntity)
                        wireColor = e.Color;
                }
                else
                {
                    wireColor = layer.Color;
                }
            }

            /// <summary>
            /// Builds the clone through the private copy constructor, so the copy keeps this
            /// run-time type.
            /// </summary>
            public override object Clone()
            {
                return new GfxAttributesEntityColor(this);
            }

            /// <summary>
            /// Empty override: the color passed in is discarded.
            /// </summary>
            public override void AssignColor(System.Drawing.Color color)
            {
            }
        }

        /// <summary>
        /// Color attributes paired with a material. Besides the face color, it tracks a wire color,
        /// the material's environment factor and an environment-mapping source, all looked up by
        /// material name when an entity is applied.
        /// </summary>
        internal sealed class GfxAttributesMaterial : GfxAttributesColor
        {
            public GfxAttributesMaterial(Color defaultColor, LayerKeyedCollection layers, Environment env) : base(defaultColor, layers)
            {
                // WireColor starts equal to the default color stored by the base constructor. The
                // mapping environment starts as the environment's graphics environment, or null
                // without one; a material with its own mapping texture replaces it later.
                WireColor = this.Color;
                MappingEnvironment = (env != null) ? env.GraphicsEnvironment : null;
            }

            /// <summary>
            /// Delegates with black as the default color.
            /// </summary>
            [Obsolete("Use the constructor with the default color instead.")]
            public GfxAttributesMaterial(LayerKeyedCollection layers, Environment env) : this(System.Drawing.Color.Black, layers, env)
            {
            }

            /// <summary>
            /// Copy constructor for Clone; all copying happens in CopyFrom.
            /// </summary>
            private GfxAttributesMaterial(GfxAttributesMaterial other)
            {
                CopyFrom(other);
            }

            /// <summary>
            /// Init resolves to the color-level overload, copying the face color and layer-0 color,
            /// and the material-specific fields follow, including the Material reference.
            /// </summary>
            protected internal void CopyFrom(GfxAttributesMaterial other)
            {
                Init(other);
                WireColor = other.WireColor;
                MaterialEnvironment = other.MaterialEnvironment;
                MappingEnvironment = other.MappingEnvironment;
                Material = other.Material;
            }

            /// <summary>
            /// Environment
            /// </summary>
            public float MaterialEnvironment;

            /// <summary>
            /// Wire color
            /// </summary>
            public Color WireColor;

            /// <summary>
            /// Material
            /// </summary>
            public Material Material;

            /// <summary>
            /// If the material is set via the Material member the material is translucent
            /// </summary>
            public bool IsMaterialTransparent()
            {
                // Only a resolved Material counts; the alpha of Color is not considered here.
                return (Material != null) && Material.IsTransparent();
            }

            /// <summary>
            /// Env
            /// </summary>
            public IEnvironment MappingEnvironment;

            /// <summary>
            /// This override does not call a base implementation. byLayer reads color and material
            /// name from the layer, byEntity from the entity. Any other color method returns at
            /// once and leaves every field, Material included, as the previous entity left it.
            /// </summary>
            internal override void ApplyEntityAttributes(Entities.Entity e, Layer layer, MaterialKeyedCollection materials)
            {
                string materialName = null;

                var colorMethod = e.ColorMethod;
                if (colorMethod != colorMethodType.byLayer)
                {
                    if (colorMethod == colorMethodType.byEntity)
                    {
                        Color = e.Color;
                        materialName = e.MaterialName;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    Color = layer.Color;
                    materialName = layer.MaterialName;
                }

                Material mat;
                // A name that is null, empty or absent from the collection takes the else branch.
                // Example: a byEntity entity whose material name is not in materials gets
                // WireColor equal to its own Color and a null Material.
                if (!string.IsNullOrEmpty(materialName) && materials.TryGetValue(materialName, out mat))
                {
                    this.Material = mat;
                    WireColor = mat.WireColor;
                    MaterialEnvironment = mat.Environment;
                    // Only a material with its own mapping texture replaces MappingEnvironment;
                    // otherwise the value from the constructor or an earlier entity stays.
                    if (mat.EnvironmentMappingTexture != null)
                        MappingEnvironment = mat.EnvironmentMappingTexture;
                }
                else
                {
                    // Without a material, wires use the face color; MaterialEnvironment and
                    // MappingEnvironment are not reset in this branch.
                    WireColor = Color;
                    this.Material = null;
                }
            }

            public override object Clone()
            {
                return new GfxAttributesMaterial(this);
            }

            /// <summary>
            /// Copies the face color through the base Assign, plus the wire color and both
            /// environment fields. Material and the layer-0 color are not copied, so they keep this
            /// instance's values.
            /// </summary>
            public void AssignMaterial(GfxAttributesMaterial mem)
            {
                base.Assign(mem);
                WireColor = mem.WireColor;
                MaterialEnvironment = mem.MaterialEnvironment;
                MappingEnvironment = mem.MappingEnvironment;
            }
        }

        /// <summary>
        /// Snapshot of the rotation mode, rotation center and action mode read from an environment
        /// by the constructor; Restore writes the same three values back.
        /// </summary>
        private struct RotationState
        {
            public rotationType RotationMode;
            public actionType ActionMode2;
            public rotationCenterType RotationCenter;

            public RotationState(Environment env)
            {
                RotationMode = env.GetRotateSettings().RotationMode;
                ActionMode2 = env.ActionMode;
                RotationCenter = env.GetRotateSettings().RotationCenter;
            }

            /// <summary>
            /// Writes back all three captured values; passing an environment other than the one
            /// captured copies the state onto that one.
            /// </summary>
            internal void Restore(Environment env)
            {
                //restore state
                env.GetRotateSettings().RotationMode = RotationMode;
                env.GetRotateSettings().RotationCenter = RotationCenter;
                env.ActionMode = ActionMode2;
            }
        }

        /// <summary>
        /// A block-reference path with one extra flag that starts true; the stack constructor hands
        /// the parent stack to the base path.
        /// </summary>
        internal sealed class ParentsSelectionState : BlockPath
        {
            internal bool ParentsEnabled = true;

            public ParentsSelectionState()
            {
            }

            public ParentsSelectionState(Stack<BlockReference> pa)
                : base(pa)
            {
            }
        }

        /// <summary>
        /// Same shape as ParentsSelectionState: a block-reference path plus a flag that starts
        /// true.
        /// </summary>
        internal sealed class ParentsSelectionFlag : BlockPath
        {
            internal bool ParentsActive = true;

            public ParentsSelectionFlag()
            {
            }

            public ParentsSelectionFlag(Stack<BlockReference> pa)
                : base(pa)
            {
            }
        }

        /// <summary>
        /// Wire attributes whose per-entity step resolves only the line type name. Color, line
        /// weight and material are not touched by the override, and AssignColor discards its
        /// argument.
        /// </summary>
        internal class GfxAttributesLineType : ColoredWireAttributes
        {
            public GfxAttributesLineType()
            {
            }

            protected GfxAttributesLineType(GfxAttributesLineType other)
                : base(other)
            {
            }

            public GfxAttributesLineType(Color defaultColor, Color layer0Color, LayerKeyedCollection layers)
                : base(defaultColor, layer0Color, layers)
            {
            }

            /// <summary>
            /// byLayer copies the layer's line type name and byEntity the entity's; any other
            /// method keeps the name from the previous entity. The line type method uses the same
            /// colorMethodType values as color.
            /// </summary>
            internal override void ApplyEntityAttributes(Entities.Entity e, Layer layer, MaterialKeyedCollection materials)
            {
                var lineTypeMethod = e.LineTypeMethod;
                if (lineTypeMethod != colorMethodType.byLayer)
                {
                    if (lineTypeMethod == colorMethodType.byEntity)
                        LineTypeName = e.LineTypeName;
                }
                else
                {
                    LineTypeName = layer.LineTypeName;
                }
            }

            public override object Clone()
            {
                return new GfxAttributesLineType(this);
            }

            public override void AssignColor(System.Drawing.Color color)
            {
            }
        }

        /// <summary>
        /// Event arguments for the Viewport.CameraMoved event
        /// </summary>
        public class CameraMoveEventArgs : EventArgs
        {
            /// <summary>
            /// Index of viewport that triggered event.
            /// </summary>
            private int viewportIndex;

            /// <summary>
            /// Constructor for CameraMoveEventArgs
            /// </summary>
            public CameraMoveEventArgs(int viewportIndex)
            {
                this.viewportIndex = viewportIndex;
            }

            /// <summary>
            /// Index of viewport that triggered event.
            /// </summary>
            public int ViewportIndex
            {
                get { return viewportIndex; }
            }

        }

        /// <summary>
        /// Internal use only.
        /// </summary>
        protected internal class ComputeEntitiesVisibilityParams<T> where T : Entities.Entity
        {
            /// <summary>
            /// Inputs for one visibility pass: viewport index, bounding box, entity list and
            /// layers, global minimum and maximum corners, and an animation flag.
            /// </summary>
            public int viewportIndex;
            public BoundingBox boundingBox;
            public IList<T> entities;
            public Point3D entityGlobalMin;
            public Point3D entityGlobalMax;
            public LayerKeyedCollection layers;
            public bool animating;
        }

        /// <summary>
        /// Points to a standard cursor and a Winforms cursor for a same operation.
        /// Both WPF and Winforms version need to exist since special purpose icon files can't be loaded by both at a time.
        /// </summary>
        public struct CursorContainer
        {
            /// <summary>
            /// A default CursorContainer holds null in both fields.
            /// </summary>
            public System.Windows.Input.Cursor Cursor;
            public System.Windows.Forms.Cursor CursorWF;

            public CursorContainer(System.Windows.Input.Cursor cursor, System.Windows.Forms.Cursor cursorWf)
            {
                Cursor = cursor;
                CursorWF = cursorWf;
            }
        }

        /// <summary>
        /// Base of the draw-pass bundles. The constructor fills the caller's DrawParams from the
        /// environment and the arguments, and keeps the entity list, the simplify flag and
        /// attribute regen and compile parameters for the pass.
        /// </summary>
        public abstract class DrawBaseParams<S> where S : Entities.Entity
        {
            public Environment Environment;
            public IList<S> entList;
            public bool simplify;
            public DrawParams GfxParams;

            public CompileParams CompileParamsForAttributes;
            public RegenParams RegenParamsForAttributes;

            public DrawBaseParams(Environment environment, Viewport viewport, float lineWeightFactor, float selectionLineWeightScaleFactor,
                float screenToWorld,
                IList<S> entList, DrawParams drawParams, GfxAttributes attributes, bool parentSelected, bool simplify,
                ShaderParameters shaderParams, Transformation blockRefTransform, selectionStatusType selectionStatus, bool planarReflections)
            {
                this.entList = entList;

                this.simplify = simplify;

                // GfxParams is the caller's object, not a copy, since DrawParams is a class. Every
                // assignment below changes it, so a DrawParams reused across passes holds whatever
                // the last constructor set.
                GfxParams = drawParams;
                GfxParams.ParentSelected = parentSelected;
                GfxParams.ScreenToWorld = screenToWorld;

                // With no current transformation on the entity collection, an identity is used, so
                // later code can apply GfxParams.Transformation without a null check.
                GfxParams.Transformation = environment.Entities.CurrentTransformation ?? new Identity();
                GfxParams.MaxPatternRepetitions = environment.MaxPatternRepetitions;
                GfxParams.ShaderParams = shaderParams;
                GfxParams.Blocks = environment.GetAllBlocks();
                GfxParams.TextStyles = environment.TextStyles;
                GfxParams.LineTypes = environment.LineTypes;
                GfxParams.RenderContext = environment.renderContext;
                GfxParams.FontDefs = environment.FontDataCache;
                // ForceGray is reset to false on every construction, whatever the shared object
                // held before.
                GfxParams.ForceGray = false;
                GfxParams.Viewport = viewport;
                GfxParams.SelectionStatus = selectionStatus;
                GfxParams.ActionMode = environment.ActionMode;
                GfxParams.SetEffectType(planarReflections);

                // Each subclass passes the attribute type its pass needs: wire attributes for
                // selection and rendered attributes for rendered drawing.
                GfxParams.Attributes = attributes;
                GfxParams.LineWeightFactor = lineWeightFactor;
                GfxParams.SelectionLineWeightScaleFactor = selectionLineWeightScaleFactor;

                // Regen and compile parameters are created new on each construction, so no two
                // bundles share them.
                RegenParamsForAttributes = new RegenParams(0, environment);
                CompileParamsForAttributes = new CompileParams(environment);

                Environment = environment;
                GfxParams.SetDefaultMaterial(environment);
            }
        }

        /// <summary>
        /// Draw parameters for correctly rendering entities.
        /// </summary>
        public class DrawEntitiesParams : DrawBaseParams<Entities.Entity>
        {
            /// <summary>
            /// Uses the viewport's ScaleFactor as the screen-to-world value; the Z-buffer-only flag
            /// is stored after the base setup completes.
            /// </summary>
            public DrawEntitiesParams(Environment environment, Viewport viewport, float lineWeightFactor, float selectionLineWeightScaleFactor, IList<Entities.Entity> entList, DrawParams drawParams, GfxAttributes gfxAttributes, bool parentSelected, bool simplify, ShaderParameters shaderParams, bool drawZBufferOnly, Transformation blockRefTransform, selectionStatusType selectionStatusMode, bool planarReflections)
                : base(environment, viewport, lineWeightFactor, selectionLineWeightScaleFactor, viewport.ScaleFactor, entList, drawParams, gfxAttributes, parentSelected, simplify, shaderParams, blockRefTransform, selectionStatusMode, planarReflections)
            {
                this.drawZBufferOnly = drawZBufferOnly;
            }

            #region members

            /// <summary>
            /// Drawing methods will only write into Z-Buffer
            /// </summary>
            public bool drawZBufferOnly;

            /// <summary>
            /// Starts false; these constructors do not set it.
            /// </summary>
            public bool transparencyFound;
            #endregion
        }

        public class DrawEntitiesRenderedParams : DrawEntitiesParams
        {
            /// <summary>
            /// Supplies a new RenderParams built on the entity collection's parent stack in place
            /// of a caller DrawParams; the rendered attributes become GfxParams.Attributes.
            /// </summary>
            public DrawEntitiesRenderedParams(Environment environment, Viewport viewport, float lineWeightFactor, float selectionLineWeightScaleFactor, IList<Entities.Entity> entList, GfxAttributesRendered gfxAttributes, bool parentSelected, bool simplify, ShaderParameters shaderParams, bool drawZBufferOnly, Transformation blockRefTransform, selectionStatusType selectionStatusMode, bool planarReflections)
                : base(environment, viewport, lineWeightFactor,selectionLineWeightScaleFactor, entList, new RenderParams(environment.Entities.Parents), gfxAttributes, parentSelected, simplify, shaderParams, drawZBufferOnly, blockRefTransform, selectionStatusMode, planarReflections)
            {
            }
            #region members

            /// <summary>
            /// Starts null; these constructors do not set it.
            /// </summary>
            public DrawTransparentEntityRenderedDelegate drawFastTransparencyEntityCallBack;
            #endregion
        }

        /// <summary>
        /// Draw parameters for correctly rendering selected entities.
        /// </summary>
        public class DrawForSelectionParams<T> : DrawBaseParams<T> where T : Entities.Entity
        {
            /// <summary>
            /// Selection passes use line weight factor 0, no parent selection, no simplification,
            /// permanent selection status and no planar reflections, with a new
            /// GfxDrawForSelectionParams on the entity collection's parents. selectableOnly
            /// defaults to true; leaf and internal selection default to false.
            /// </summary>
            public DrawForSelectionParams(Environment environment, Viewport viewport, float selectionLineWeightScaleFactor, IList<T> entList,
                GfxAttributesWire attributes, ShaderParameters shaderParams, Transformation blockRefTransform, DrawForSelectionEntityDelegate drawCallBack, bool selectableOnly = true,
                bool leafSelection = false, bool internalSelection = false)
                : base(environment, viewport, 0, selectionLineWeightScaleFactor, viewport.ScaleFactor, entList,
                    new GfxDrawForSelectionParams(environment.Entities.Parents), attributes, false,
                    false, shaderParams, blockRefTransform, selectionStatusType.Permanent, false)
            {
                SelectableOnly = selectableOnly;
                SelectionCallback = drawCallBack;
                // The cast holds because the base constructor stored the GfxDrawForSelectionParams
                // created in the base call above.
                var gfxDrawForSelParams = (GfxDrawForSelectionParams) GfxParams;
                gfxDrawForSelParams.LeafSelection = leafSelection;
                gfxDrawForSelParams.InternalSelection = internalSelection;
                // The id-to-item map is created only for leaf selection; otherwise IdItemsMap
                // keeps whatever the new object started with.
                if (leafSelection)
                    gfxDrawForSelParams.IdItemsMap = new Dictionary<int, SelectedItem>();

            }

            /// <summary>
            /// Latches: once the parent path in GfxParams has matched the environment's current
            /// block reference stack, later calls return without comparing. While the two differ,
            /// each call compares again.
            /// </summary>
            internal void ApplySelection()
            {
                if (isSelectionApplied) return;
                isSelectionApplied = SelectedItemBase.ParentsEqual(GfxParams.Parents, this.Environment.BlockReferenceStack);
            }

            #region members
            /// <summary>
            /// Drawing methods will return only selectable items.
            /// </summary>
            public bool SelectableOnly;
            internal DrawForSelectionEntityDelegate SelectionCallback;
            internal bool isSelectionApplied;
            /// <summary>
            /// Starts false; the constructor stores the leaf flag on GfxParams instead.
            /// </summary>
            internal bool isLeafSelection;
            #endregion
        }

        /// <summary>
        /// Represents the scene drawing data.
        /// </summary>
        public class DrawSceneParams
        {
            #region Properties

            /// <summary>
            /// Only the UI element marked using this is drawn when scene restoration is complete, null to draw normal gfx.
            /// </summary>
            public IUserInterfaceElement UserInterfaceElement;

            /// <summary>
            /// Draw all UI elements belonging.
            /// </summary>
            public bool DrawAllUIElements;

            private IList<Entities.Entity> entityList;

            /// <summary>
            /// Entities to draw for current viewport.
            /// </summary>
            public IList<Entities.Entity> Entities
            {
                get { return entityList; }
                set { entityList = value; }
            }

            private BlockKeyedCollection blockCollection;

            /// <summary>
            /// Blocks of the model
            /// </summary>
            public BlockKeyedCollection Blocks
            {
                get { return blockCollection; }
            }

            /// <summary>
            /// Blocks has no public setter; internal code assigns the collection through this
            /// method.
            /// </summary>
            internal void SetBlocks(BlockKeyedCollection blocks)
            {
                this.blockCollection = blocks;
            }

            /// <summary>
            /// Kept in step with Viewport by its setter; it is null until a viewport is assigned.
            /// </summary>
            internal Environment environment;

            /// <summary>
            /// Environment which is drawing.
            /// </summary>
            public Environment Env
            {
                get { return environment; }
            }

            private Viewport viewport;

            /// <summary>
            /// Viewport associated with scale and rectangle of the image.
            /// </summary>
            public Viewport Viewport
            {
                get { return viewport; }
                // Assigning a viewport also sets the environment from that viewport and recomputes
                // the view frame; assigning null clears both. Bpp is recomputed either way, so
                // this overwrites any Bpp value set earlier.
                set
                {
                    viewport = value;
                    if (value != null)
                    {
                        environment = viewport.env;
                        UpdateViewFrame();
                    }
                    else
                    {
                        environment = null;
                        viewFrame = null;
                    }
                    UpdateBpp();
                }
            }

            /// <summary>
            /// Set only from Viewport.GetViewFrame, by the Viewport setter or UpdateViewFrame, and
            /// cleared when the viewport is set to null.
            /// </summary>
            private int[] viewFrame;

            /// <summary>
            /// Viewport rectangle that sets limits for the screenshot.
            /// </summary>
            public int[] ViewFrame
            {
                get { return viewFrame; }
            }


            /// <summary>
            /// Draw scale 1.0 = normal size (Not used if Viewport is specified).
            /// </summary>
            public float DrawScale;

            private System.Drawing.Size sizeOverride;
            /// <summary>
            /// The size of the viewport to use when Viewport is null.
            /// </summary>
            public System.Drawing.Size ViewportSize
            {
                // A non-empty override wins. Size.IsEmpty is true only when width and height are
                // both zero, so 800 by 0 still counts as an override. Without an override the size
                // comes from Viewport, which must then be non-null.
                get
                {
                    if (!sizeOverride.IsEmpty)
                        return sizeOverride;
                    return Viewport.Size;
                }
                set
                {
                    sizeOverride = value;
                }
            }

            /// <summary>
            /// Scale ratio between this viewport size and the context viewport (main viewport).
            /// This is greater than one for thumbnail viewports.
            /// </summary>
            public float ViewportScaleRatio;

            public System.Drawing.RectangleF ZoomRect;

            public System.Drawing.PointF startZoomPt;

            public bool DrawOverlay;

            internal bool IsSelectionPass;

            internal bool IsDrawing;

            internal bool IsOverlayActive;

            internal bool IsPlanarPass;

            public bool ZBufferOnly;

            public bool Simplify;

            internal System.Drawing.RectangleF zoomBounds;

            internal bool hasZoomRect;

            /// <summary>
            /// Line weight scaling factor.
            /// </summary>
            public float LineWeightFactor;

            /// <summary>
            /// Depth (in bytes) of Bytes array for images.
            /// </summary>
            public int Bpp = 3;

            /// <summary>
            /// Eye position.
            /// </summary>
            private CameraEyePosType eyePosition;

            /// <summary>
            /// Eye position.
            /// </summary>
            public CameraEyePosType CameraEyePos
            {
                get { return eyePosition; }
                set { eyePosition = value; }
            }

            /// <summary>
            /// Needs Viewport to be set, because Env is derived from it.
            /// </summary>
            internal bool IsCurrentViewport()
            {
                return IsCurrentViewport(Env, this.Viewport);
            }

            /// <summary>
            /// Compares w with the entry of e's viewport list at e's active viewport index.
            /// </summary>
            internal static bool IsCurrentViewport(Environment e, Viewport w)
            {
                return w == e.GetViewports()[e.GetActiveViewportIndex()];
            }

            private bool shadowsEnabled;
            /// <summary>
            /// Execute shadow generation before drawing.
            /// </summary>
            public bool DoShadows
            {
                get { return shadowsEnabled; }
                set { shadowsEnabled = value; }
            }

            private bool planarReflectionsEnabled;
            /// <summary>
            /// Do planar reflections
            /// </summary>
            public bool PlanarReflections
            {
                get { return planarReflectionsEnabled; }
                set { planarReflectionsEnabled = value; }
            }
            /// <summary>
            /// Planar reflections plane
            /// </summary>
            private Plane reflectionPlane;
            /// <summary>
            /// Planar reflections plane
            /// </summary>
            public Plane PlanarReflectionsPlane
            {
                get { return reflectionPlane; }
                set { reflectionPlane = value; }
            }

            private ShaderParameters shaderParameters;
            /// <summary>
            /// Shader parameters
            /// </summary>
            public ShaderParameters ShaderParams
            {
                get { return shaderParameters; }
                set { shaderParameters = value; }
            }
            /// <summary>
            /// Draw preview entities.
            /// </summary>
            private bool objectManipulatorPreview;
            /// <summary>
            /// Draw preview entities.
            /// </summary>
            public bool ObjectManipulatorDrawPreview
            {
                get { return objectManipulatorPreview; }
                set { objectManipulatorPreview = value; }
            }

            /// <summary>
            /// Whether to clear the depth buffer before drawing. Defaults to true.
            /// </summary>
            public bool ClearDepthBuffer = true;

            /// <summary>
            /// Indicates it should render highlighted and selected items with SelectionMaterial or with SelectionColor
            /// </summary>
            public selectionStatusType SelectionStatus;
            #endregion

            #region Methods

            /// <summary>
            /// Defaults: scale 1, line weight factor 1, centered eye, ratio 1 and permanent
            /// selection status. Viewport, Env and ViewFrame stay null and Bpp stays 3 until a
            /// viewport is assigned.
            /// </summary>
            public DrawSceneParams()
            {
                DrawScale = 1;
                LineWeightFactor = 1;
                CameraEyePos = CameraEyePosType.Center;
                ViewportScaleRatio = 1;
                SelectionStatus = selectionStatusType.Permanent;
            }

            /// <summary>
            /// Requires a non-null Viewport; the setter calls this only in that case.
            /// </summary>
            internal void UpdateViewFrame()
            {
                viewFrame = Viewport.GetViewFrame();
            }


            /// <summary>
            /// Four bytes per pixel when HasSolidBackground is true, three otherwise, including
            /// when there is no viewport. Example: a viewport with background style none gives Bpp
            /// 4, one more byte per pixel in image buffers.
            /// </summary>
            private void UpdateBpp()
            {
                if (HasSolidBackground())
                    Bpp = 4;
                else
                    Bpp = 3;
            }

            /// <summary>
            /// True only for a non-null viewport whose background style mode is none.
            /// </summary>
            internal bool HasSolidBackground()
            {
                return ((Viewport != null) && (Viewport.Background.StyleMode == Graphics.backgroundStyleType.none));
            }


            public RenderContextBase RenderContext;

            #endregion
        }

        /// <summary>
        /// Holds a failure's message and stack trace and, when graphics data is given, that data's
        /// Parent as ObjectNotCompiled; with null graphics data that property stays null.
        /// </summary>
        public class ErrorOccurredEventArgs : EventArgs
        {
            public ErrorOccurredEventArgs(string message, string stackTrace, EntityGraphicsData graphicsDataWithError)
            {
                _message = message;
                _stackTrace = stackTrace;

                if (graphicsDataWithError != null)
                    _objectNotCompiled = graphicsDataWithError.Parent;
            }

            private readonly string _message;
            private readonly string _stackTrace;
            private readonly object _objectNotCompiled;

            public string Message
            {
                get { return _message; }
            }

            public string StackTrace
            {
                get { return _stackTrace; }
            }

            public object ObjectNotCompiled
            {
                get { return _objectNotCompiled; }
            }
        }

        /// <summary>
        /// Class used to store attributes for drawing blocks and entities
        /// </summary>
        public class GfxAttributes : ICloneable
        {
            #region Attributes

            /// <summary>
            /// Color is the only state this base level copies, assigns or returns; LineWeight,
            /// LineTypeName and MaterialName are filled by subclasses.
            /// </summary>
            public float LineWeight;
            private string materialName;
            protected internal Color Color;
            public string LineTypeName;

            #endregion

            #region Methods

            /// <summary>
            /// Copies Color only; subclass copy constructors call their own more specific Init
            /// overloads.
            /// </summary>
            protected GfxAttributes(GfxAttributes other)
            {
                Init(other);
            }

            /// <summary>
            /// Default constructor
            /// </summary>
            public GfxAttributes() : this(System.Drawing.Color.Black)
            {
            }

            public GfxAttributes(Color color)
            {
                Color = color;
            }

            public string MaterialName
            {
                get { return materialName; }
                protected set { materialName = value; }
            }

            /// <summary>
            /// Bottom of the copy chain: each subclass Init taking its own type calls the next base
            /// Init and then copies its own fields.
            /// </summary>
            protected internal void Init(GfxAttributes other)
            {
                Color = other.Color;
            }

            /// <summary>
            /// Virtual, so a constructor that calls it runs the most derived override; at this
            /// level only the default color is stored.
            /// </summary>
            protected internal virtual void Init(Color defaultColor, LayerKeyedCollection layers)
            {
                Color = defaultColor;
            }

            internal virtual void ApplyLayerColor(Entities.Entity e, Layer layer)
            {
            }

            /// <summary>
            /// No-op at this level, so a plain GfxAttributes keeps one color for every entity.
            /// </summary>
            internal virtual void ApplyEntityAttributes(Entities.Entity e, Layer layer, MaterialKeyedCollection materials)
            {
            }

            /// <summary>
            /// Clones only Color; each subclass that adds fields overrides Clone with its own copy
            /// constructor.
            /// </summary>
            public virtual object Clone()
            {
                return new GfxAttributes(this);
            }

            /// <summary>
            /// Copies Color only; subclasses extend this, but none of the overrides carries the
            /// layer-0 color.
            /// </summary>
            public virtual void Assign(GfxAttributes other)
            {
                Color = other.Color;
            }

            public virtual void AssignColor(System.Drawing.Color color)
            {
            }

            public virtual Color GetColor()
            {
                return Color;
            }

            /// <summary>
            /// Any alpha other than 255 counts as transparent: A = 254 is transparent, A = 255 is
            /// opaque. With forceGray set, the alpha of the grayed color is tested.
            /// </summary>
            public bool IsColorTransparent(bool forceGray, Environment env, Entities.Entity ent)
            {
                return GetColor(forceGray, env, ent).A != 255;
            }

            /// <summary>
            /// Without forceGray the stored color is returned unchanged; with it the environment
            /// computes the color for a non-current entity. env and ent are read only when
            /// forceGray is true.
            /// </summary>
            public virtual Color GetColor(bool forceGray, Environment env, Entities.Entity ent, bool edge = false)
            {
                if (!forceGray)
                    return Color;

                return env.ComputeNonCurrentEntityColor(ent, Color, edge);
            }

            #endregion
        }

        /// <summary>
        /// Class used to store attributes for drawing blocks and entities
        /// </summary>
        public class GfxAttributesColor : GfxAttributes
        {
            /// <summary>
            /// Color used for byLayer entities on the default layer. It is read from that layer in
            /// Init and replaced by ApplyLayerColor whenever a non-default layer is applied.
            /// </summary>
            private Color colorLayer0;

            #region Methods

            /// <summary>
            /// Default constructor
            /// </summary>
            public GfxAttributesColor()
            {
            }

            /// <summary>
            /// Copies Color and the layer-0 color through Init(GfxAttributesColor).
            /// </summary>
            protected GfxAttributesColor(GfxAttributesColor other)
            {
                Init(other);
            }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="defaultColor"></param>
            /// <param name="layers"></param>
            public GfxAttributesColor(Color defaultColor, LayerKeyedCollection layers)
            {
                Init(defaultColor, layers);
            }

            [Obsolete("Use the constructor with the default color instead.")]
            public GfxAttributesColor(LayerKeyedCollection layers) : this(System.Drawing.Color.Black, layers)
            {
            }

            protected internal void Init(GfxAttributesColor other)
            {
                base.Init(other);
                colorLayer0 = other.colorLayer0;
            }

            /// <summary>
            /// When layers is null or has no default-layer entry, colorLayer0 keeps its previous
            /// value, which is Color.Empty on a new instance.
            /// </summary>
            protected internal override void Init(Color defaultColor, LayerKeyedCollection layers)
            {
                base.Init(defaultColor, layers);

                Layer lay;
                if (layers != null && layers.TryGetValue(Layer.DefaultLayerName, out lay))
                {
                    colorLayer0 = lay.Color;
                }
            }

            /// <summary>
            /// Applying a non-default layer replaces colorLayer0 with that layer's color; applying
            /// the default layer leaves it. Example: after a red non-default layer is applied here,
            /// a later byLayer entity on the default layer is drawn red.
            /// </summary>
            internal override void ApplyLayerColor(Entities.Entity e, Layer layer)
            {
                if (layer.Name != Layer.DefaultLayerName)
                    colorLayer0 = layer.Color;
            }

            /// <summary>
            /// byLayer on a non-default layer uses that layer's color. On the default layer it uses
            /// colorLayer0, which may come from an earlier ApplyLayerColor rather than from the
            /// default layer. byEntity uses the entity color, and any other method keeps Color from
            /// the previous entity.
            /// </summary>
            internal override void ApplyEntityAttributes(Entities.Entity e, Layer layer, MaterialKeyedCollection materials)
            {
                var colorMethod = e.ColorMethod;
                if (colorMethod != colorMethodType.byLayer)
                {
                    if (colorMethod == colorMethodType.byEntity)
                        Color = e.Color;
                }
                else
                {
                    Color = (layer.Name != Layer.DefaultLayerName) ? layer.Color : colorLayer0;
                }
            }

            /// <summary>
            /// Overwrites Color directly, unlike the empty overrides in the line-type classes.
            /// </summary>
            public override void AssignColor(System.Drawing.Color color)
            {
                Color = color;
            }

            public override object Clone()
            {
                return new GfxAttributesColor(this);
            }

            /// <summary>
            /// Falls back to defaultMaterial, with its Diffuse set to color, when the name is null,
            /// empty or not found; materials is read only for a non-empty name. With forceGray the
            /// result is always defaultMaterial carrying the grayed diffuse of the material chosen,
            /// so a named material's other properties do not reach the caller. Both branches write
            /// into defaultMaterial, so the caller's instance changes.
            /// </summary>
            protected Material GetMaterial(MaterialKeyedCollection materials, string materialName,
                Color color, Material defaultMaterial, bool forceGray, Environment env, Entities.Entity entity)
            {
                Material mat;
                if (string.IsNullOrEmpty(materialName) || !materials.TryGetValue(materialName, out mat))
                {
                    mat = defaultMaterial;
                    mat.Diffuse = color;
                }

                if (forceGray)
                {
                    defaultMaterial.Diffuse = env.ComputeNonCurrentEntityColor(entity, mat.Diffuse, false);
                    return defaultMaterial;
                }

                return mat;
            }

            /// <summary>
            /// Without forceGray the given default material is returned; with it, the Environment's
            /// static default material is returned instead.
            /// </summary>
            internal virtual Material ResolveGrayMaterial(MaterialKeyedCollection materials, Material defaultMaterial,
                bool forceGray, Environment env, Entities.Entity ent)
            {
                if (!forceGray)
                    return defaultMaterial;

                return Environment.defaultMaterial;
            }

            #endregion
        }

        /// <summary>
        /// For serialization.
        /// </summary>
        public class GfxAttributesMaterialFlat : GfxAttributesRendered
        {
            #region Constructors

            public GfxAttributesMaterialFlat()
            {
            }

            public GfxAttributesMaterialFlat(GfxAttributesRendered other)
                : base(other)
            {
            }

            /// <summary>
            /// Defaults to black through the GfxAttributesRendered(layers) constructor.
            /// </summary>
            public GfxAttributesMaterialFlat(LayerKeyedCollection layers)
                : base(layers)
            {
            }

            #endregion

            #region Methods

            /// <summary>
            /// After the base has resolved color, line weight, line type and material name, a found
            /// material replaces Color with its Diffuse when it has a texture image and with its
            /// WireColor otherwise. With no name or no match, Color stays as the base resolved it.
            /// </summary>
            internal override void ApplyEntityAttributes(Entities.Entity e, Layer layer, MaterialKeyedCollection materials)
            {
                base.ApplyEntityAttributes(e, layer, materials);

                Material mat;
                if (!string.IsNullOrEmpty(MaterialName) && materials.TryGetValue(MaterialName, out mat))
                {
                    Color = mat.TextureImage != null ? mat.Diffuse : mat.WireColor;
                }
            }

            public override object Clone()
            {
                return new GfxAttributesMaterialFlat(this);
            }

            #endregion
        }

        /// <summary>
        /// Class used to store attributes for drawing blocks and entities
        /// </summary>
        public class GfxAttributesRendered : GfxAttributesWire
        {
            #region Methods

            public GfxAttributesRendered()
            {
            }

            /// <summary>
            /// Copies color, layer-0 color, line weight, line type and material name through
            /// Init(GfxAttributesRendered).
            /// </summary>
            protected GfxAttributesRendered(GfxAttributesRendered other)
            {
                Init(other);
            }

            public GfxAttributesRendered(Color defaultColor, LayerKeyedCollection layers) : base(defaultColor, layers)
            {
            }

            [Obsolete("Use the constructor with the default color instead.")]
            public GfxAttributesRendered(LayerKeyedCollection layers) : this(System.Drawing.Color.Black, layers)
            {
            }

            /// <summary>
            /// base.Init resolves to Init(GfxAttributesWire), so the chain copies every field down
            /// to Color.
            /// </summary>
            protected internal void Init(GfxAttributesRendered other)
            {
                base.Init(other);
                MaterialName = other.MaterialName;
            }

            /// <summary>
            /// The material name follows the color method, not a separate material method. The wire
            /// step runs first, then ResolveMaterialName updates the name in place.
            /// </summary>
            internal override void ApplyEntityAttributes(Entities.Entity e, Layer layer, MaterialKeyedCollection materials)
            {
                base.ApplyEntityAttributes(e, layer, materials);
                var name = MaterialName;
                ResolveMaterialName(e, layer, ref name);
                MaterialName = name;
            }

            /// <summary>
            /// byLayer takes the layer's material name and byEntity the entity's; for any other
            /// color method the ref value is left as passed. Example: a byLayer entity on a layer
            /// whose material is named "Glass" gets "Glass" even if the entity names a material of
            /// its own.
            /// </summary>
            internal static void ResolveMaterialName(Entities.Entity e, Layer layer, ref string materialName)
            {
                var colorMethod = e.ColorMethod;
                if (colorMethod != colorMethodType.byLayer)
                {
                    if (colorMethod == colorMethodType.byEntity)
                        materialName = e.MaterialName;
                }
                else
                {
                    materialName = layer.MaterialName;
                }
            }

            public override object Clone()
            {
                return new GfxAttributesRendered(this);
            }

            /// <summary>
            /// other must be a GfxAttributesRendered or a subclass, or the cast throws. The wire
            /// step copies color, line weight and line type first.
            /// </summary>
            public override void Assign(GfxAttributes other)
            {
                base.Assign(other);
                var gfx = (GfxAttributesRendered) other;
                MaterialName = gfx.MaterialName;
            }

            /// <summary>
            /// Overload without graying. env and entity are passed as null, which GetMaterial
            /// accepts because it reads them only when forceGray is true.
            /// </summary>
            internal Material GetMaterialFor(MaterialKeyedCollection materials, Material defaultMaterial)
            {
                return GetMaterial(materials, MaterialName, Color, defaultMaterial, false, null, null);
            }

            internal Material GetMaterialFor(MaterialKeyedCollection materials, Material defaultMaterial,
                bool forceGray, Environment env, Entities.Entity ent)
            {
                return GetMaterial(materials, MaterialName, Color, defaultMaterial, forceGray, env, ent);
            }

            /// <summary>
            /// The resolved material decides transparency, so with forceGray the grayed default
            /// material does. As in GetMaterialFor, defaultMaterial's Diffuse is overwritten when
            /// the name is missing or forceGray is set.
            /// </summary>
            internal bool IsMaterialTransparentFor(MaterialKeyedCollection materials, Material defaultMaterial,
                bool forceGray, Environment env, Entities.Entity ent)
            {
                return GetMaterial(materials, MaterialName, Color, defaultMaterial, forceGray, env, ent).IsTransparent();
            }
            #endregion
        }

        /// <summary>
        /// Class used to store attributes for drawing blocks and entities
        /// </summary>
        public class GfxAttributesWire : GfxAttributesColor
        {
            #region Methods

            /// <summary>
            /// Default constructor
            /// </summary>
            public GfxAttributesWire()
            {
            }

            public GfxAttributesWire(GfxAttributesWire other)
            {
                Init(other);
            }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="defaultColor"></param>
            /// <param name="layers"></param>
            public GfxAttributesWire(Color defaultColor, LayerKeyedCollection layers)
            {
                Init(defaultColor, layers);
            }

            [Obsolete("Use the constructor with the default color instead.")]
            public GfxAttributesWire(LayerKeyedCollection layers) : this(System.Drawing.Color.Black, layers)
            {
            }

            /// <summary>
            /// Adds line weight and line type name on top of the color-level copy.
            /// </summary>
            protected internal void Init(GfxAttributesWire other)
            {
                base.Init(other);
                LineWeight = other.LineWeight;
                LineTypeName = other.LineTypeName;
            }

            /// <summary>
            /// Sets line weight to 1 and the line type name to empty after the color and layer-0
            /// color are set.
            /// </summary>
            protected internal override void Init(Color defaultColor, LayerKeyedCollection layers)
            {
                base.Init(defaultColor, layers);
                LineWeight = 1;
                LineTypeName = string.Empty;
            }

            /// <summary>
            /// Color is resolved first, then line weight and line type, each by its own method. An
            /// entity can take its color from the layer and its line weight from itself. Methods
            /// other than byLayer and byEntity keep the previous value.
            /// </summary>
            internal override void ApplyEntityAttributes(Entities.Entity e, Layer layer, MaterialKeyedCollection materials)
            {
                base.ApplyEntityAttributes(e, layer, materials);
                var lineWeightMethod = e.LineWeightMethod;
                if (lineWeightMethod != colorMethodType.byLayer)
                {
                    if (lineWeightMethod == colorMethodType.byEntity)
                        LineWeight = e.LineWeight;
                }
                else
                {
                    LineWeight = layer.LineWeight;
                }

                var lineTypeMethod = e.LineTypeMethod;
                if (lineTypeMethod != colorMethodType.byLayer)
                {
                    if (lineTypeMethod == colorMethodType.byEntity)
                        LineTypeName = e.LineTypeName;
                }
                else
                {
                    LineTypeName = layer.LineTypeName;
                }
            }

            public override object Clone()
            {
                return new GfxAttributesWire(this);
            }

            /// <summary>
            /// other must be a GfxAttributesWire or a subclass, or the cast throws; the layer-0
            /// color is not copied.
            /// </summary>
            public override void Assign(GfxAttributes other)
            {
                base.Assign(other);
                var gfx = (GfxAttributesWire) other;
                LineWeight = gfx.LineWeight;
                LineTypeName = gfx.LineTypeName;
            }

            #endregion
        }

        /// <summary>
        /// Represents a selected sub item of an entity. Eg for a face
        /// </summary>
        public class SelectedFace : SelectedSubItem
        {
            /// <summary>
            /// Shell of the face; Select acts only when this is 0.
            /// </summary>
            private int shellIndex;

            public SelectedFace()
            {
            }

            public SelectedFace(Stack<BlockReference> parents, ISelectableItem item, int index)
                : base(parents, item, index)
            {
            }

            public int ShellIndex
            {
                get { return shellIndex; }
                set { shellIndex = value; }
            }

            /// <summary>
            /// Passes shellIndex on to the base, fixes the count and array arguments at -1 and null
            /// whatever the caller gave, then stores shellIndex here as well.
            /// </summary>
            public override void Init(Stack<BlockReference> parents, ISelectableItem item, int subItemIndex = -1,
                int shellIndex = -1, int nSubItems = -1, object[][] subItemsArray = null)
            {
                base.Init(parents, item, subItemIndex, shellIndex, -1, null);
                ShellIndex = shellIndex;
            }

            /// <summary>
            /// Only faces on shell 0 change state. Selecting gets or adds the selection record for
            /// the item and its parent path; deselecting only looks up an existing record and does
            /// nothing when there is none. The sub-item at Index is then marked persistent or not,
            /// and Item must be an Entity.
            /// </summary>
            public override void Select(Environment environment, bool select)
            {
                if (ShellIndex == 0)
                {
                    SelectionInfoSubItems si;

                    if (select)
                        si = SelectionInfoItemBase.GetOrAddItem<SelectionInfoSubItems>(Parents, Item, null, ((Entities.Entity) Item).GetSubItemsList(), -1, null);
                    else
                    {
                        si = SelectionInfoItemBase.FindExistingItem<SelectionInfoSubItems>(Parents, Item, null, ((Entities.Entity) Item).GetSubItemsList());
                    }

                    if (si != null) si.subItems[Index].SetPersistent(select);
                }
            }

            /// <summary>
            /// Because of short-circuiting, the cast runs only after base.Equals returns true. Two
            /// faces that match at base level but sit on different shells are unequal.
            /// </summary>
            public override bool Equals(object other)
            {
                return base.Equals(other) && ShellIndex == ((SelectedFace) other).ShellIndex;
            }
        }

        /// <summary>
        /// Represents a selected item. E.g. curve, mesh, dimension, block reference.
        /// </summary>
        public partial class SelectedItem : SelectedItemBase
        {
            public SelectedItem(Stack<BlockReference> parents) : base(parents)
            {
            }

            public SelectedItem(ISelectableItem item) : base(item)
            {
            }

            public SelectedItem(Stack<BlockReference> parents, ISelectableItem item) : base(parents, item)
            {
            }

            public SelectedItem()
            {
            }

            /// <summary>
            /// Collects indices only for items with no parent path, meaning a null or empty stack;
            /// nested items and items for which FindEntityIndex returns a negative value are
            /// skipped. Example: three items, the second inside a block reference, give at most two
            /// indices, in input order.
            /// </summary>
            internal static List<int> GetEntityIndices(List<SelectedItem> selectedItemsList, IList<Entities.Entity> entities)
            {
                var ret = new List<int>();
                for (int i = 0; i < selectedItemsList.Count; i++)
                {
                    var item = selectedItemsList[i];
                    var entityIndex = -1;
                    if (item.Parents == null || item.Parents.Count == 0)
                    {
                        entityIndex = FindEntityIndex((Entities.Entity) item.Item, entities);
                    }
                    if (entityIndex >= 0)
                    {
                        ret.Add(entityIndex);
                    }
                }

                return ret;
            }

            /// <summary>
            /// Builds one SelectedItem per index, in order, each with blockParents as its parent
            /// path. Each index must be valid for entities and refer to an ISelectableItem, or the
            /// lookup or cast throws.
            /// </summary>
            internal static List<SelectedItem> CreateSelectedItems(IList<int> selectedItemsIndexesList, Stack<BlockReference> blockParents, IList<Entities.Entity> entities)
            {
                var items = new List<SelectedItem>();

                for (int i = 0; i < selectedItemsIndexesList.Count; i++)
                {
                    items.Add(new SelectedItem(blockParents, (ISelectableItem)entities[selectedItemsIndexesList[i]]));
                }

                return items;
            }

        }
    }
}
