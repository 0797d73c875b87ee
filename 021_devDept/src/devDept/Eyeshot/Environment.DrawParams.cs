/*
 * Holds the state that entity drawing passes around. A chain of attribute classes works out each
 * entity's effective color, line weight, line type and material from the entity's own settings or
 * its layer's: color, then wire, then rendered, then flat-material, plus a wire-color variant.
 * Attribute objects are set up by Init, updated per entity through ApplyLayerAttributes and
 * ApplyEntityAttributes, and read back through GetColor and GetMaterial. Each subclass runs its
 * base's copy step before adding its own fields, so Clone and Assign carry every level. The
 * parameter classes copy environment and viewport state into a shared DrawParams for drawing,
 * selection and scene passes. The remaining types carry selection results, event data, cursors and
 * open-block state, whose Dispose methods release cameras and temporary entities.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using Button = System.Windows.Forms.Button;
using DataObject = System.Windows.DataObject;
using DragEventArgs = System.Windows.DragEventArgs;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using MouseWheelEventArgs = System.Windows.Input.MouseWheelEventArgs;
using TextBox = System.Windows.Controls.TextBox;
using TextBoxBase = System.Windows.Controls.Primitives.TextBoxBase;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        /// <summary>
        /// Base attribute set, holding only a color that is used as-is. The subclasses add layer
        /// and entity resolution on top of it.
        /// </summary>
        public class GfxAttributes : ICloneable
        {
            public float LineWeight;
            private string materialName;
            public string MaterialName { get { return materialName; } protected set { materialName = value; } }
            protected internal Color Color;
            public string LineTypeName;

            /// <summary>
            /// Copy constructor used by Clone. It takes over color, line weight, line type name and
            /// material name from the other instance.
            /// </summary>
            protected GfxAttributes(GfxAttributes other)
            {
                Init(other);
            }

            /// <summary>
            /// The parameterless form starts from black.
            /// </summary>
            public GfxAttributes() : this(Color.Black)
            {
            }

            public GfxAttributes(Color color)
            {
                Color = color;
            }
 
            /// <summary>
            /// Copies all four base fields, so a subclass copy step only has to add what it
            /// declares itself.
            /// </summary>
            protected internal void Init(GfxAttributes other)
            {
                Color = other.Color;
                LineWeight = other.LineWeight;
                LineTypeName = other.LineTypeName;
                MaterialName = other.MaterialName;
            }

            /// <summary>
            /// Resets the color to the supplied default; the layers are ignored at this level and
            /// only used by subclasses.
            /// </summary>
            protected internal virtual void Init(Color defaultColor, LayerKeyedCollection layers)
            {
                Color = defaultColor;
            }

            /// <summary>
            /// These do nothing here, so a plain GfxAttributes keeps its color whatever entity or
            /// layer is applied.
            /// </summary>
            internal virtual void ApplyLayerAttributes(Entity entity, Layer layer) { }
            internal virtual void ApplyEntityAttributes(Entity entity, Layer layer, MaterialKeyedCollection materials) { }

            public virtual object Clone()
            {
                return new GfxAttributes(this);
            }

            /// <summary>
            /// Copies only the color at this level; each subclass override calls this first and
            /// then copies its own fields.
            /// </summary>
            public virtual void Assign(GfxAttributes other)
            {
                Color = other.Color;
            }

            /// <summary>
            /// Empty at this level; subclasses that want the color settable this way override it.
            /// </summary>
            public virtual void AssignColor(Color color)
            {
            }

            public virtual Color GetColor()
            {
                return Color;
            }

            /// <summary>
            /// Any alpha other than 255 counts as transparent. For example, alpha 128 returns true
            /// and alpha 255 returns false. The check uses the possibly grayed color.
            /// </summary>
            public bool IsColorTransparent(bool forceGray, Environment env, Entity ent)
            {
                return GetColor(forceGray, env, ent).A != 255;
            }

            /// <summary>
            /// With forceGray, the environment recomputes the color as a non-current entity color,
            /// passing the edge flag along. Otherwise the stored color is returned unchanged.
            /// </summary>
            public virtual Color GetColor(bool forceGray, Environment env, Entity ent, bool edge = false)
            {
                if (forceGray)
                    return env.ComputeNonCurrentEntityColor(ent, Color, edge);

                return Color;
            }
        }

        /// <summary>
        /// Resolves color from entity or layer settings. It remembers a separate color used for
        /// entities on the layer named by StringResolver.Lookup(966180423).
        /// </summary>
        public class GfxAttributesColor : GfxAttributes
        {
            /// <summary>
            /// Color given to byLayer entities on the layer StringResolver.Lookup(966180423) names.
            /// It is seeded from that layer in Init and then overwritten by ApplyLayerAttributes
            /// with each other layer applied.
            /// </summary>
            private Color defaultLayerColor;

            public GfxAttributesColor()
            {
            }

            /// <summary>
            /// Overload resolution picks Init(GfxAttributesColor), so defaultLayerColor is copied
            /// along with the base fields.
            /// </summary>
            protected GfxAttributesColor(GfxAttributesColor other)
            {
                Init(other);
            }

            [Obsolete("Use the constructor with the default color instead.")]
            public GfxAttributesColor(LayerKeyedCollection layers) : this(Color.Black, layers)
            {
            }

            public GfxAttributesColor(Color defaultColor, LayerKeyedCollection layers)
            {
                Init(defaultColor, layers);
            }

            /// <summary>
            /// Runs the base copy first, then adds the remembered layer color.
            /// </summary>
            protected internal void Init(GfxAttributesColor other)
            {
                base.Init(other);
                defaultLayerColor = other.defaultLayerColor;
            }

            /// <summary>
            /// When layers is null or lacks that layer, defaultLayerColor keeps its previous value;
            /// for a new instance that is the default Color.
            /// </summary>
            protected internal override void Init(Color defaultColor, LayerKeyedCollection layers)
            {
                base.Init(defaultColor, layers);

                if (layers != null && layers.TryGetValue(StringResolver.Lookup(966180423), out Layer zeroLayer))
                    defaultLayerColor = zeroLayer.Color;
            }

            internal override void ApplyLayerAttributes(Entity entity, Layer layer)
            {
                // Applying the special layer itself leaves defaultLayerColor untouched. Any other
                // layer replaces it with that layer's color, so a later byLayer lookup on the
                // special layer returns the last other layer's color.
                if(layer.Name != StringResolver.Lookup(966180423))
                    defaultLayerColor = layer.Color;
            }

            internal override void ApplyEntityAttributes(Entity entity, Layer layer, MaterialKeyedCollection materials)
            {
                // Only byEntity and byLayer change Color; any other color method keeps whatever
                // Color already holds.
                switch (entity.ColorMethod)
                {
                    case colorMethodType.byEntity:
                        Color = entity.Color;
                        break;
                    case colorMethodType.byLayer:
                        // For example, if the last other layer applied was red and this entity
                        // sits on the special layer, Color becomes red rather than the special
                        // layer's own color.
                        Color = layer.Name == StringResolver.Lookup(966180423) ? defaultLayerColor : layer.Color;
                        break;
                }
            }

            /// <summary>
            /// Unlike the base no-op, this sets the color directly.
            /// </summary>
            public override void AssignColor(Color color)
            {
                Color=color;
            }

            public override object Clone()
            {
                return new GfxAttributesColor(this);
            }

            /// <summary>
            /// A missing or empty material name falls back to defaultMaterial, with its Diffuse
            /// overwritten by the given color. With forceGray, defaultMaterial's Diffuse is set to
            /// the grayed diffuse of whichever material was picked, and defaultMaterial is
            /// returned. A named material found in the collection is therefore replaced by the
            /// shared default in gray mode. Both paths write into the defaultMaterial instance
            /// passed in.
            /// </summary>
            protected devDept.Eyeshot.Material GetMaterial(MaterialKeyedCollection materials, string materialName, Color color, devDept.Eyeshot.Material defaultMaterial, bool forceGray, Environment env, Entity entity)
            {
                if (string.IsNullOrEmpty(materialName) || !materials.TryGetValue(materialName, out devDept.Eyeshot.Material material))
                {
                    material = defaultMaterial;
                    material.Diffuse = color;
                }
                if (forceGray)
                {
                    defaultMaterial.Diffuse = env.ComputeNonCurrentEntityColor(entity, material.Diffuse, false);
                    return defaultMaterial;
                }

                return material;
            }

            /// <summary>
            /// This overload ignores the materials and entity. It returns the caller's default
            /// material, or Environment.DefaultMaterial when grayScale is set.
            /// </summary>
            internal virtual Material GetMaterial(MaterialKeyedCollection materials, Material defaultMaterial, bool grayScale, Environment env, Entity entity)
            {
                if (!grayScale) 
                    return defaultMaterial;

                return Environment.DefaultMaterial;
            }
        }

        /// <summary>
        /// Adds line weight and line type resolution to the color attributes.
        /// </summary>
        public class GfxAttributesWire : GfxAttributesColor
        {
            public GfxAttributesWire()
            {
            }

            public GfxAttributesWire(GfxAttributesWire other)
            {
                Init(other);
            }

            [Obsolete("Use the constructor with the default color instead.")]
            public GfxAttributesWire(LayerKeyedCollection layers) : this(Color.Black, layers)
            {
            }

            public GfxAttributesWire(Color defaultColor, LayerKeyedCollection layers)
            {
                Init(defaultColor, layers);
            }

            /// <summary>
            /// Copies line weight and line type name after the base copy, which already includes
            /// them, so the result matches the other instance.
            /// </summary>
            protected internal void Init(GfxAttributesWire other)
            {
                base.Init(other);
                LineWeight = other.LineWeight;
                LineTypeName = other.LineTypeName;
            }

            /// <summary>
            /// Resets the line settings to weight 1 and an empty line type name after the color
            /// reset.
            /// </summary>
            protected internal override void Init(Color defaultColor, LayerKeyedCollection layers)
            {
                base.Init(defaultColor, layers);

                LineWeight = 1.0f;
                LineTypeName = string.Empty;
            }

            /// <summary>
            /// Color is resolved first by the base. Line weight and line type each follow their own
            /// method field independently of the color method, and values other than byEntity or
            /// byLayer leave the current setting in place.
            /// </summary>
            internal override void ApplyEntityAttributes(Entity entity, Layer layer, MaterialKeyedCollection materials)
            {
                base.ApplyEntityAttributes(entity, layer, materials);

                switch (entity.LineWeightMethod)
                {
                    case colorMethodType.byEntity:
                        LineWeight = entity.LineWeight;
                        break;
                    case colorMethodType.byLayer:
                        LineWeight = layer.LineWeight;
                        break;
                }

                switch (entity.LineTypeMethod)
                {
                    case colorMethodType.byEntity:
                        LineTypeName = entity.LineTypeName;
                        break;
                    case colorMethodType.byLayer:
                        LineTypeName = layer.LineTypeName;
                        break;
                }
            }

            public override object Clone()
            {
                return new GfxAttributesWire(this);
            }

            /// <summary>
            /// The cast throws when other is not a GfxAttributesWire, so Assign expects an instance
            /// of the same branch.
            /// </summary>
            public override void Assign(GfxAttributes other)
            {
                base.Assign(other);
                var otherWire = (GfxAttributesWire) other;
                LineWeight = otherWire.LineWeight;
                LineTypeName = otherWire.LineTypeName;
            }
        }

        /// <summary>
        /// Adds a material name to the wire attributes, resolved from entity or layer and looked up
        /// in a material collection when drawing rendered.
        /// </summary>
        public class GfxAttributesRendered : GfxAttributesWire
        {
            public GfxAttributesRendered()
            {
            }

            protected GfxAttributesRendered(GfxAttributesRendered other)
            {
                Init(other);
            }

            [Obsolete("Use the constructor with the default color instead.")]
            public GfxAttributesRendered(LayerKeyedCollection layers) : this(Color.Black, layers)
            { }

            public GfxAttributesRendered(Color defaultColor, LayerKeyedCollection layers) : base(defaultColor, layers)
            {
            }
            
            /// <summary>
            /// MaterialName is copied again after the base chain; it already comes across from
            /// GfxAttributes.Init, so the value is the same.
            /// </summary>
            protected internal void Init(GfxAttributesRendered other)
            {
                base.Init(other);
                MaterialName = other.MaterialName;
            }


            internal override void ApplyEntityAttributes(Entity entity, Layer layer, MaterialKeyedCollection materials)
            {
                base.ApplyEntityAttributes(entity, layer, materials);

                // The property is copied into a local so it can be passed by ref; a color method
                // that resolves nothing leaves the previous name in place.
                var materialName = this.MaterialName;
                ResolveMaterialName(entity, layer, ref materialName);
                this.MaterialName = materialName;
            }

            /// <summary>
            /// The material name follows the entity's ColorMethod, not a separate material method.
            /// byEntity takes the entity's name, byLayer the layer's, and anything else leaves the
            /// ref argument unchanged.
            /// </summary>
            internal static void ResolveMaterialName(Entity entity, Layer layer, ref string materialName)
            {
                switch (entity.ColorMethod)
                {
                    case colorMethodType.byEntity:
                        materialName = entity.MaterialName;
                        break;
                    case colorMethodType.byLayer:
                        materialName = layer.MaterialName;
                        break;
                }
            }

            public override object Clone()
            {
                return new GfxAttributesRendered(this);
            }

            public override void Assign(GfxAttributes other)
            {
                base.Assign(other);
                // Throws an invalid cast when other is not a GfxAttributesRendered.
                MaterialName = ((GfxAttributesRendered) other).MaterialName;
            }

            /// <summary>
            /// Non-gray form: it never grays and passes null environment and entity, which the gray
            /// branch would need.
            /// </summary>
            internal Material GetRenderedMaterial(MaterialKeyedCollection materials, Material defaultMaterial)
            {
                return GetMaterial(materials, MaterialName, Color, defaultMaterial, false, null, null);
            }

            internal Material GetRenderedMaterial(MaterialKeyedCollection materials, Material defaultMaterial, bool forceGray, Environment env, Entity entity)
            {
                return GetMaterial(materials, MaterialName, Color, defaultMaterial, forceGray, env, entity);
            }
            
            /// <summary>
            /// Resolves the material exactly as the gray-aware GetRenderedMaterial does, then asks
            /// that material whether it is transparent.
            /// </summary>
            internal bool IsMaterialTransparent(MaterialKeyedCollection materials, Material defaultMaterial, bool forceGray, Environment env, Entity entity)
            {
                return GetMaterial(materials, MaterialName, Color, defaultMaterial, forceGray, env, entity).IsTransparent();
            }
        }

        /// <summary>
        /// Flat shading variant that replaces the resolved color with a color taken from the
        /// entity's material.
        /// </summary>
        public class GfxAttributesMaterialFlat : GfxAttributesRendered
        {
            public GfxAttributesMaterialFlat()
            {
            }

            /// <summary>
            /// Goes through the protected GfxAttributesRendered copy constructor, so all inherited
            /// fields are copied.
            /// </summary>
            public  GfxAttributesMaterialFlat(GfxAttributesRendered other) :base (other)
            { 
            }

            public GfxAttributesMaterialFlat(LayerKeyedCollection layers) : base(layers)
            { }

            /// <summary>
            /// Once the material name is resolved, a material found in the collection overrides
            /// Color. A textured material supplies its Diffuse color, and one without a texture
            /// supplies its WireColor. A missing or unknown name keeps the entity or layer color.
            /// </summary>
            internal override void ApplyEntityAttributes(Entity entity, Layer layer, MaterialKeyedCollection materials)
            {
                base.ApplyEntityAttributes(entity, layer, materials);
                if (!string.IsNullOrEmpty(MaterialName) && materials.TryGetValue(MaterialName, out var material))
                {
                    Color = material.TextureImage != null ? material.Diffuse : material.WireColor;
                }
            }

            public override object Clone()
            {
                return new GfxAttributesMaterialFlat(this);
            }
        }

        /// <summary>
        /// Wire attributes with an extra WireColor that GetEntityColor returns in place of the
        /// resolved Color.
        /// </summary>
        internal class ColoredWireAttributes : GfxAttributesWire
        {
            public Color WireColor;

            /// <summary>
            /// Static material shared by every instance, returned by GetMaterial when not drawing
            /// in grayscale.
            /// </summary>
            public static Material DefaultMaterial = new Material(StringResolver.Lookup(965884358), Color.White, Color.White, Color.Black, 0f, 0f);

            public ColoredWireAttributes()
            {
            }

            /// <summary>
            /// The base copy constructor already copies the wire fields; CopyFrom then repeats that
            /// copy and adds WireColor.
            /// </summary>
            protected ColoredWireAttributes(ColoredWireAttributes other) : base(other)
            {
                CopyFrom(other);
            }

            public ColoredWireAttributes(Color defaultColor, Color wireColor, LayerKeyedCollection layers)
            {
                InitWithColors(defaultColor, wireColor, layers);
            }

            protected internal void CopyFrom(ColoredWireAttributes other)
            {
                // The cast selects the GfxAttributesWire overload of Init explicitly.
                Init((GfxAttributesWire) other);
                WireColor = other.WireColor;
            }

            /// <summary>
            /// Runs the wire reset (default color, weight 1, empty line type) and then stores the
            /// wire color.
            /// </summary>
            internal void InitWithColors(Color defaultColor, Color wireColor, LayerKeyedCollection layers)
            {
                base.Init(defaultColor, layers);
                WireColor = wireColor;
            }

            public override object Clone()
            {
                return new ColoredWireAttributes(this);
            }

            public override void Assign(GfxAttributes other)
            {
                base.Assign(other);
                WireColor = ((ColoredWireAttributes) other).WireColor;
            }

            /// <summary>
            /// Ignores the collection and the caller's default. It returns
            /// Environment.DefaultMaterial in grayscale and the class's own static material
            /// otherwise.
            /// </summary>
            internal override Material GetMaterial(MaterialKeyedCollection materials, Material defaultMaterial, bool grayScale, Environment env, Entity entity)
            {
                if (grayScale)
                    return Environment.DefaultMaterial;

                return DefaultMaterial;
            }

            /// <summary>
            /// Alpha of the resolved Color (grayed if requested), not of WireColor.
            /// </summary>
            internal virtual int GetColorAlpha(MaterialKeyedCollection materials, Material defaultMaterial, bool forceGray, Environment env, Entity entity)
            {
                return GetColor(forceGray, env, entity, false).A;
            }

            /// <summary>
            /// Returns WireColor unchanged, or in gray mode the environment's non-current-entity
            /// color computed from WireColor.
            /// </summary>
            internal Color GetEntityColor(bool forceGray, Environment env, Entity entity)
            {
                if (!forceGray)
                    return WireColor;

                return env.ComputeNonCurrentEntityColor(entity, WireColor, false);
            }
        }

        /// <summary>
        /// Shared setup for a draw pass over a list of entities of type S. The constructor fills
        /// the supplied DrawParams from the environment and arguments, so later drawing reads all
        /// of that state from GfxParams.
        /// </summary>
        public abstract class DrawBaseParams<S> where S : Entity
        {
            public Environment Environment;

            public IList<S> entList;
            public bool simplify;
            public DrawParams GfxParams;

            public CompileParams CompileParamsForAttributes;
            public RegenParams RegenParamsForAttributes;
            
            /// <summary>
            /// blockRefTransform is accepted but not stored here.
            /// </summary>
            public DrawBaseParams(Environment environment,
                Viewport viewport,
                float lineWeightFactor,
                float selectionLineWeightScaleFactor,
                float screenToWorld,
                IList<S> entList,
                DrawParams drawParams,
                GfxAttributes attributes, 
                bool parentSelected,
                bool simplify, 
                ShaderParameters shaderParams,
                Geometry.Transformation blockRefTransform,
                selectionStatusType selectionStatus,
                bool planarReflections)
            {
                this.entList = entList;
                this.simplify = simplify;
                GfxParams = drawParams;
                // Every field assigned below mutates the DrawParams object passed in, so a caller
                // reusing one DrawParams sees these values overwritten.
                GfxParams.ParentSelected = parentSelected;
                GfxParams.ScreenToWorld = screenToWorld;
                // Falls back to an identity transformation when the environment has no current
                // one.
                GfxParams.Transformation = environment.CurrentTransformation ?? new Geometry.Identity();
                GfxParams.MaxPatternRepetitions = environment.MaxPatternRepetitions;
                GfxParams.ShaderParams = shaderParams;
                GfxParams.Blocks = environment.GetAllBlocks();
                GfxParams.TextStyles = environment.TextStyles;
                GfxParams.LineTypes = environment.LineTypes;
                GfxParams.RenderContext = environment.renderContext;

                GfxParams.FontDefs = environment.fontCache;
                // Gray drawing starts off for every pass set up here.
                GfxParams.ForceGray = false;
                GfxParams.Viewport = viewport;
                GfxParams.SelectionStatus = selectionStatus;
                GfxParams.ActionMode = environment.ActionMode;
                GfxParams.SetPlanarReflections(planarReflections);
                GfxParams.Attributes = attributes;
                GfxParams.LineWeightFactor = lineWeightFactor;
                GfxParams.SelectionLineWeightScaleFactor = selectionLineWeightScaleFactor;

                // Helper parameter objects created fresh for each pass, bound to this environment.
                RegenParamsForAttributes = new RegenParams(0, environment);
                CompileParamsForAttributes = new CompileParams(environment);
                this.Environment = environment;

                // Runs last, after every GfxParams field including Attributes has been assigned.
                GfxParams.InitAttributesRenderMode(environment);
            }
        }

        /// <summary>
        /// Draw pass parameters over plain entities. The screen-to-world value is taken from the
        /// viewport's PixelToWorldSize.
        /// </summary>
        public class DrawEntitiesParams : DrawBaseParams<Entity>
        {   
            public bool drawZBufferOnly;
            public IsSmallParams smallParams;
            /// <summary>
            /// Starts false.
            /// </summary>
            public bool transparencyFound;

            public DrawEntitiesParams(Environment environment, Viewport viewport, float lineWeightFactor,float selectionLineWeightScaleFactor, IList<Entity> entList, DrawParams drawParams, GfxAttributes gfxAttributes, bool parentSelected, bool simplify, ShaderParameters shaderParams, bool drawZBufferOnly, Geometry.Transformation blockRefTransform, selectionStatusType selectionStatusMode, bool planarReflections) 
                : base(environment, viewport, lineWeightFactor, selectionLineWeightScaleFactor, viewport.PixelToWorldSize, entList, drawParams, gfxAttributes, parentSelected, simplify, shaderParams, blockRefTransform, selectionStatusMode, planarReflections)
            {
                this.drawZBufferOnly = drawZBufferOnly;
            }
        }

        /// <summary>
        /// Rendered-mode pass: it builds its own RenderParams from the environment's Parents
        /// instead of taking a DrawParams argument.
        /// </summary>
        public class DrawEntitiesRenderedParams : DrawEntitiesParams
        {
            /// <summary>
            /// Delegate used for fast transparent entity drawing; it is left null by the
            /// constructor.
            /// </summary>
            public Environment.DrawTransparentEntityRenderedDelegate drawFastTransparencyEntityCallBack;

            public DrawEntitiesRenderedParams(Environment environment, Viewport viewport, float lineWeightFactor,
                float selectionLineWeightScaleFactor, IList<Entity> entList, GfxAttributesRendered gfxAttributes,
                bool parentSelected, bool simplify, ShaderParameters shaderParams, bool drawZBufferOnly,
                Geometry.Transformation blockRefTransform, selectionStatusType selectionStatusMode,
                bool planarReflections) : base(environment, viewport, lineWeightFactor,
                selectionLineWeightScaleFactor, entList, new RenderParams(environment.Parents), gfxAttributes,
                parentSelected, simplify, shaderParams, drawZBufferOnly, blockRefTransform, selectionStatusMode,
                planarReflections)
            {
            }
        }

        /// <summary>
        /// Selection-drawing variant of the wireframe parameters; it adds a per-entity wire
        /// callback.
        /// </summary>
        internal sealed class DrawEntitiesSelectionParams : DrawWireframeParams
        {
            public DrawEntityWireCallback DrawState;

            public DrawEntitiesSelectionParams(Environment environment, Viewport viewport, float lineWeightFactor,
                float selectionLineWeightScaleFactor, IList<Entity> entList, GfxAttributesWire gfxAttributes,
                bool parentSelected, bool simplify, ShaderParameters shaderParams, bool drawZBufferOnly,
                Geometry.Transformation blockRefTransform, selectionStatusType selectionStatusMode,
                bool planarReflections) : base(environment, viewport, lineWeightFactor,
                selectionLineWeightScaleFactor, entList, gfxAttributes, parentSelected, simplify, shaderParams,
                drawZBufferOnly, blockRefTransform, selectionStatusMode, planarReflections)
            {
            }
        }

        /// <summary>
        /// Pass parameters for drawing entities for selection. The base is given a line weight
        /// factor of 0, parentSelected and simplify false, Permanent selection status, no planar
        /// reflections, and a GfxDrawForSelectionParams built from the environment's Parents.
        /// </summary>
        public class DrawForSelectionParams<T> : DrawBaseParams<T> where T : Entity
        {
            public bool SelectableOnly;
            internal DrawForSelectionEntityDelegate DrawCallBack;
            internal bool SelectedItemBuilt;
            internal bool DeferredFlag;
            
            public DrawForSelectionParams(Environment environment, Viewport viewport, float selectionLineWeightScaleFactor, IList<T> entList,GfxAttributesWire attributes, ShaderParameters shaderParams, Geometry.Transformation blockRefTransform, DrawForSelectionEntityDelegate drawCallBack, bool selectableOnly = true, bool leafSelection = false, bool internalSelection = false) 
                : base(environment, viewport, 0, selectionLineWeightScaleFactor, viewport.PixelToWorldSize, entList, new GfxDrawForSelectionParams(environment.Parents), attributes, false, false, shaderParams, blockRefTransform, selectionStatusType.Permanent, false)
            {
                SelectableOnly = selectableOnly;
                DrawCallBack = drawCallBack;

                // This cast always succeeds because the base constructor was handed a
                // GfxDrawForSelectionParams.
                var gfx = (GfxDrawForSelectionParams) GfxParams;
                gfx.LeafSelection = leafSelection;
                gfx.InternalSelection = internalSelection;
                // The id-to-item map exists only for leaf selection; without it IdItemsMap is left
                // as the params object holds it.
                if (leafSelection)
                {
                    gfx.IdItemsMap = new Dictionary<int, SelectedItem>();   
                }
            }

            /// <summary>
            /// Once SelectedItemBuilt becomes true it stays true. While false, each call compares
            /// the drawing parent stack with the environment's current parent stack and stores the
            /// result.
            /// </summary>
            internal void BuildSelectedItem()
            {
                if (SelectedItemBuilt)
                    return;
                SelectedItemBuilt = SelectedItemBase.AreEqualParentStacks(GfxParams.Parents, this.Environment.ParentStack);
            }
        }

        /// <summary>
        /// Scene-level drawing settings. Assigning Viewport keeps the environment, view frame and
        /// Bpp in step with it.
        /// </summary>
        public class DrawSceneParams
        {
            /// <summary>
            /// Starts at 3 and is recomputed whenever Viewport is assigned.
            /// </summary>
            public int Bpp = 3;
            public bool ClearDepthBuffer = true;

            public IsSmallParams SmallParams;

            private IList<Entity> entities2;
            public IList<Entity> Entities
            {
                get { return entities2; }
                set { entities2 = value; }
            }

            private BlockKeyedCollection blocks;
            public BlockKeyedCollection Blocks
            {
                get { return blocks; }
            }
            /// <summary>
            /// The only way to set Blocks, since the public property is read-only.
            /// </summary>
            internal void TrySetBlocks(BlockKeyedCollection v)
            {
                blocks = v;
            }

            private Viewport viewport;
            internal Environment env;
            public Environment Env
            {
                get { return env; }
            }

            public IUserInterfaceElement UserInterfaceElement;
            public bool DrawAllUIElements;
            public float DrawScale;
            public float ViewportScaleRatio;
            public float LineWeightFactor;

            public RectangleF ZoomRect;
            public PointF startZoomPt;
            public bool DrawOverlay;

            internal bool DrawOpaque;
            internal bool DrawTransparent;
            internal bool DrawShadowPass;
            internal bool DrawReflections;

            private int[] viewFrame;
            public bool ZBufferOnly = false;
            public bool Simplify = false;
            private Size viewportSize = new Size();
            internal RectangleF ViewportRect;
            internal bool ForceRedraw;
            private CameraEyePosType cameraEyePos;

            private bool doShadows;
            private bool planarReflections;
            private Geometry.Plane planarReflectionsPlane;
            private ShaderParameters shaderParams;
            public selectionStatusType SelectionStatus;
            private bool objectManipulatorPreview;
            public devDept.Graphics.RenderContextBase RenderContext;

            public DrawSceneParams()
            {
                DrawScale = 1;
                LineWeightFactor = 1;
                CameraEyePos = CameraEyePosType.Center;
                ViewportScaleRatio = 1;
                SelectionStatus = selectionStatusType.Permanent;
            }

            public Size ViewportSize
            {
                // An unset, empty size means the viewport's own size is used. For example, a
                // default Size of 0×0 yields Viewport.Size.
                get { return !viewportSize.IsEmpty ? viewportSize : Viewport.Size; }
                set { viewportSize = (Size)value; }
            }

            public Viewport Viewport
            {
                get { return viewport; }
                set
                {
                    viewport = value;

                    // A non-null viewport supplies the environment and a fresh view frame; null
                    // clears both. Bpp is recomputed in either case.
                    if (value != null)
                    {
                        env = viewport.env;
                        UpdateViewFrame();
                    }
                    else
                    {
                        env = null;
                        viewFrame = null;
                    }

                    UpdateBpp();
                }
            }

            private void UpdateBpp()
            {
                // 4 when the viewport background style is Solid, otherwise 3, including when there
                // is no viewport.
                if (HasDarkBackground())
                {
                    Bpp = 4;
                }
                else
                {
                    Bpp = 3;
                }
            }

            public int[] ViewFrame
            {
                get { return viewFrame; }
            }

            public CameraEyePosType CameraEyePos
            {
                get { return cameraEyePos; }
                set { cameraEyePos = value; }
            }

            internal bool IsCurrentViewport()
            {
                return IsCurrentViewport(Env, Viewport);
            }

            /// <summary>
            /// Reference comparison with the environment's active viewport.
            /// </summary>
            internal static bool IsCurrentViewport(Environment env, Viewport viewport)
            {
                return viewport == env.GetActiveViewport();
            }

            public bool DoShadows
            {
                get { return doShadows; }
                set { doShadows = value; }
            }

			public bool PlanarReflections
            {
                get { return planarReflections; }
                set { planarReflections = value; }
            } 
 
            public Geometry.Plane PlanarReflectionsPlane
            {
                get { return planarReflectionsPlane; }
                set { planarReflectionsPlane = value; }
            }

            public ShaderParameters ShaderParams
            {
                get { return shaderParams; }
                set { shaderParams = value; }
            }

            public bool ObjectManipulatorDrawPreview
            {
                get { return objectManipulatorPreview; }
                set { objectManipulatorPreview = value; }
            }

            /// <summary>
            /// Requires Viewport to be non-null; the Viewport setter only calls it in that case.
            /// </summary>
            internal void UpdateViewFrame()
            {
                viewFrame = Viewport.GetViewFrame();
            }

            internal bool HasDarkBackground()
            {
                return (Viewport != null) && (Viewport.Background.StyleMode == backgroundStyleType.Solid);
            }
        }

        public partial class SelectedItem : SelectedItemBase
        {
            public SelectedItem(Stack<BlockReference> parents) : base(parents) { }
            public SelectedItem(ISelectableItem item) : base(item) { }
            public SelectedItem(Stack<BlockReference> parents, ISelectableItem item) : base(parents, item) { }

            public SelectedItem()
            {
            }
        }

        /// <summary>
        /// Selected face that also records a shell index, which takes part in equality.
        /// </summary>
        public class SelectedFace : SelectedSubItem
        {
            public SelectedFace() { }
            public SelectedFace(Stack<BlockReference> parents, ISelectableItem item, int index) : base(parents, item, index) { }

            private int shellIndex;
            public int ShellIndex
            {
                get { return shellIndex; }
                set { shellIndex = value; }
            }

            /// <summary>
            /// The shell index goes both to the base and to ShellIndex. The sub-item count and
            /// array are always passed as -1 and null, whatever the caller supplies.
            /// </summary>
            public override void Init(Stack<BlockReference> parents, ISelectableItem item, int subItemIndex = -1, int shellIndex = -1, int nSubItems = -1, object[][] subItemsArray = null)
            {
                base.Init(parents, item, subItemIndex, shellIndex, -1, null);
                ShellIndex = shellIndex;
            }

            /// <summary>
            /// base.Equals must pass before the cast, so the cast to SelectedFace only runs on
            /// objects the base already accepted. Two faces equal in the base but with different
            /// shell indices are unequal.
            /// </summary>
            public override bool Equals(object other)
            {
                if (!(base.Equals(other)))
                { return false; }

                if (ShellIndex != ((SelectedFace) other).ShellIndex)
                { return false; }

                return true;
            }
        }

        public class CameraMoveEventArgs : EventArgs
        {
            private readonly int viewportIndex;

            public CameraMoveEventArgs(int viewportIndex)
            {
                this.viewportIndex = viewportIndex;
            }

            public int ViewportIndex => viewportIndex;
        }

        /// <summary>
        /// Pairs a WPF cursor with a Windows Forms cursor, so either UI stack can take its own
        /// cursor from one value.
        /// </summary>
        public struct CursorContainer
        {
            public System.Windows.Input.Cursor Cursor;
            public System.Windows.Forms.Cursor CursorWF;

            public CursorContainer(System.Windows.Input.Cursor cursor, System.Windows.Forms.Cursor cursorWf)
            {
                Cursor = cursor;
                CursorWF = cursorWf;
            }
        }

        public class ErrorOccurredEventArgs : EventArgs
        {
            private string message;
            private string stackTrace;
            private object objectWithError;

            /// <summary>
            /// The object reported with the error is the graphics data's Parent, and stays null
            /// when no graphics data is given.
            /// </summary>
            public ErrorOccurredEventArgs(string message, string stackTrace, EntityGraphicsData graphicsDataWithError)
            {
                this.message = message;
                this.stackTrace = stackTrace;

                if (graphicsDataWithError != null)
                    this.objectWithError = graphicsDataWithError.Parent;
            }

            public string Message => message;
            public string StackTrace => stackTrace;
            public object ObjectNotCompiled => objectWithError;
        }

        /// <summary>
        /// Plain field bag handed to visibility computation for a set of entities; it has no logic
        /// of its own.
        /// </summary>
        protected internal class ComputeEntitiesVisibilityParams<T> where T : Entity
        {
            public int viewportIndex;
            public BoundingBox boundingBox;
            public IList<T> entities;
            public devDept.Geometry.Point3D entityGlobalMin;
            public devDept.Geometry.Point3D entityGlobalMax;
            public LayerKeyedCollection layers;
            public bool animating;
        }

        /// <summary>
        /// State for a block opened for editing: the block, the stack of references leading into
        /// it, and a camera.
        /// </summary>
        [Serializable]
        sealed internal class OpenBlockData : IDisposable
        {
            public Block Block;
            public Stack<CurrentBlockRefData> CurrentBlockReferencesData;
            public Camera Camera;

            public OpenBlockData(Block block)
            {
                Block = block;
                CurrentBlockReferencesData = new Stack<CurrentBlockRefData>();
            }

            /// <summary>
            /// Only the camera is released, and only if one was set; the block itself is not
            /// disposed.
            /// </summary>
            public void Dispose()
            {
                Camera?.Dispose();
            }
        }

        /// <summary>
        /// One level of the open-block stack. It keeps the reference used to enter the block and
        /// the temporary entities created for it.
        /// </summary>
        [Serializable]
        sealed internal class CurrentBlockRefData : IDisposable
        {
            public int EntityIndex;
            public AnchorBlockReference ParentSceneBlockReference;
            public BlockReference BlockReference;
            public IList<Entity> Fast;
            /// <summary>
            /// Starts as an empty array rather than null; DisposeInternalBlockReference resets it
            /// to empty again.
            /// </summary>
            public Entity[] EdgeFast = new Entity[0];
            public BlockReference TurboParentSceneBlockReference;

            public CurrentBlockRefData(int entityIndex, BlockReference blockRef, AnchorBlockReference parentSceneBlockReference,BlockReference turboParentSceneBlockReference)
            {
                EntityIndex = entityIndex;
                this.ParentSceneBlockReference = parentSceneBlockReference;
                BlockReference = blockRef;
                TurboParentSceneBlockReference = turboParentSceneBlockReference;
            }

            /// <summary>
            /// Disposes both parent scene references before the temporary entity lists.
            /// </summary>
            public void Dispose()
            {
                ParentSceneBlockReference.Dispose();
                TurboParentSceneBlockReference.Dispose();

                DisposeInternalBlockReference();
            }

            /// <summary>
            /// Can be called on its own to drop the temporary entities. Fast becomes null and
            /// EdgeFast an empty array, so a repeat call disposes nothing further.
            /// </summary>
            internal void DisposeInternalBlockReference()
            {
                if (Fast != null)
                {
                    foreach (Entity item in Fast)
                        item.Dispose();
                    Fast = null;
                }
                if (EdgeFast != null)
                {
                    foreach (Entity item2 in EdgeFast)
                    {
                        item2.Dispose();
                    }
                    EdgeFast = new Entity[0];
                }
            }
        }
    }
}
