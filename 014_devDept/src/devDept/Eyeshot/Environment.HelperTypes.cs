/*
 * Holds the helper types used by the Environment control's drawing, selection and navigation code,
 * plus a few of its key, timer and view methods. Keyboard navigation starts a 10 ms thread-pool
 * timer; each tick moves the active camera on the dispatcher thread, redraws and raises
 * NavigationTimerTick, and the timer disposes itself once the camera speed reaches zero. The
 * DrawEntitiesParams subclasses differ mainly in which inner parameter object they hand to the
 * base constructor. ItemWrapper re-parents a selected entity nested in block references so it can
 * be drawn on its own with the accumulated transform and inherited attributes. BlockPath provides
 * lookups that key cached objects by block name plus parent chain.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Represent the Environment control.
    /// </summary>
    public abstract partial class Environment : EnvironmentBase
    {
        #region Methods

        #region Misc methods
        // Called by keyUp event.
        internal void HandleKeyEvent(System.Windows.Forms.KeyEventArgs keyEventArgs)
        {
            // Key handling is skipped entirely while there are no viewports, so no forwarding
            // happens before one exists.
            if (GetViewports().Count > 0)
            {
                // KeyData includes the modifier bits, so releasing a rotation key only ends the
                // rotation when the modifiers also match the configured shortcut exactly.
                if (keyEventArgs.KeyData == ShortcutKeys.RotateUp || keyEventArgs.KeyData == ShortcutKeys.RotateDown || keyEventArgs.KeyData == ShortcutKeys.RotateLeft ||
                    keyEventArgs.KeyData == ShortcutKeys.RotateRight)
                    rotationActive = false;

                // Every key-up is forwarded with the key code and modifiers kept separate, whether
                // or not it was a rotation key.
                focusDispatcher.gxo(keyEventArgs.KeyCode, keyEventArgs.Modifiers);
            }
        }
        
        /// <summary>
        /// Creates the timer only when none is running, so repeated calls while navigating do not
        /// stack timers; the field is cleared again by NavigationTimerCallback when motion stops.
        /// </summary>
        private void StartNavigationTimer()
        {
            if (navigationTimer == null)
            {
                // Due time 0 fires the first tick at once, then every 10 ms on a thread-pool
                // thread; the null state becomes the sender passed to NavigationTimerTick
                // handlers.
                this.navigationTimer = new System.Threading.Timer(NavigationTimerCallback, null, 0, 10);
            }
        }

        /// <summary>
        /// Occurs when navigation timer tick.
        /// </summary>
        public event NavigationTimerHandler NavigationTimerTick
        {
            // Delegates are immutable, so subscribing builds a new combined delegate and publishes
            // it with compare-and-swap instead of a lock.
            add
            {
                // Optimistic copy loop
                NavigationTimerHandler h = navigationTimerHandler;
                while (true)
                {
                    NavigationTimerHandler h2 = h;
                    NavigationTimerHandler h3 = (NavigationTimerHandler)Delegate.Combine(h2, value);

                    // CompareExchange stores h3 only if the field still holds h2 and returns the
                    // value it found; if another thread changed the field meanwhile, h differs
                    // from h2 and the loop retries from that newer value.
                    h = Interlocked.CompareExchange(ref navigationTimerHandler, h3, h2);
                    if (h == h2) return;
                }
            }

            // Same lock-free retry loop as add, but with Delegate.Remove; removing a handler that
            // is not subscribed leaves the list unchanged and still returns after one swap.
            remove
            {
                // Optimistic copy loop
                NavigationTimerHandler h = navigationTimerHandler;
                while (true)
                {
                    NavigationTimerHandler h2 = h;
                    NavigationTimerHandler h3 = (NavigationTimerHandler)Delegate.Remove(h2, value);

                    h = Interlocked.CompareExchange(ref navigationTimerHandler, h3, h2);
                    if (h == h2) return;
                }
            }
        }

        /// <summary>
        /// Runs on a timer thread, so all camera and drawing work is pushed onto the control's
        /// dispatcher; a zero camera speed is the only condition that stops the timer.
        /// </summary>
        private void NavigationTimerCallback(object state)
        {
            object ethis = state;

            // Indexes the viewport list with the active index, so at least one viewport must exist
            // while the timer runs.
            Camera currentCamera = GetViewports()[GetActiveViewportIndex()].Camera;

            if (currentCamera.CurrentSpeed.LengthSquared > 0)
            {
                if (!this.Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
                {
                    // Invoke is synchronous, so the timer thread waits until the camera step,
                    // redraw and event have finished on the UI thread.
                    this.Dispatcher.Invoke(delegate ()
                    {
                        currentCamera.jbu(this, focusDispatcher, focusHandler, 1);
                        RedrawCurrentView();
                        if (navigationTimerHandler != null)
                            navigationTimerHandler(ethis, new EventArgs());
                    });
                }
                else
                {
                    // Same three steps in the same order as the marshalled branch, for when the
                    // callback already runs on the dispatcher thread.
                    currentCamera.jbu(this, focusDispatcher, focusHandler, 1);
                    RedrawCurrentView();
                    if (navigationTimerHandler != null)
                        navigationTimerHandler(ethis, new EventArgs());
                }
            }
            else
            {
                // Exchange atomically takes the timer and clears the field, so if two ticks reach
                // this branch only one sees a non-null timer and disposes it, and a later
                // StartNavigationTimer can create a fresh one.
                var timer = Interlocked.Exchange(ref this.navigationTimer, null);
                if (timer != null)
                    timer.Dispose();

                // Cleared together with the timer, so keyboard navigation counts as ended whenever
                // the camera has stopped moving.
                this.keyboardNavigationEnabled = false;
            }
        }

        private void ApplyCurrentView()
        {
            lhc(GetActiveViewportIndex());
        }

        private void InvalidateView()
        {
            Invalidate();
        }

        #endregion
        #endregion

        /// <summary>
        /// Draw-entities context that supplies a plain DrawParams, built on the owner's current
        /// entity parent stack, as the inner graphics parameters; EntityDrawState and
        /// SelectionWireDrawParams extend it.
        /// </summary>
        internal class WireDrawContext : DrawEntitiesParams
        {
            public WireDrawContext(Environment owner, Viewport viewport, float viewportDensity, float screenToWorld, IList<Entity> entList, GfxAttributesWire gfxAttributes, bool selected, bool allEntitiesSelected, ShaderParameters shaderParameters, bool simplify, Transformation transformation, selectionStatusType selectionStatus, bool previewInEntityCollection)
                : base(owner, viewport, viewportDensity, screenToWorld, entList, new DrawParams(owner.Entities.Parents), gfxAttributes, selected, allEntitiesSelected, shaderParameters, simplify, transformation, selectionStatus, previewInEntityCollection)
            {
            }
        }

        /// <summary>
        /// Entity proxy for a selected item that lives inside block references: it copies the
        /// item's attributes, resolves what its parents pass down, and forwards each draw call to
        /// the inner entity under the combined parent transform.
        /// </summary>
        internal sealed class ItemWrapper : Entity
        {
            /// <summary>
            /// Starts as identity and accumulates the full transform of each parent block reference
            /// in the constructor; the draw and traversal overrides apply it on top of the current
            /// transform.
            /// </summary>
            private Transformation extraTransform = new Identity();
            internal Entity innerEntity;
            /// <summary>
            /// Parent chain handed to the inner entity in place of the caller's parents during
            /// drawing and visibility checks; empty when the selected item has no parents.
            /// </summary>
            internal Stack<BlockReference> blockParents = new Stack<BlockReference>();

            public ItemWrapper(SelectedItem selObj, LayerKeyedCollection layers, BlockKeyedCollection blocks, MaterialKeyedCollection materials)
            {
                // The selected item must be an Entity; any other item type throws an
                // InvalidCastException here.
                innerEntity = (Entity)selObj.Item;

                // basic attributes inheritance from base object
                base.entityNature = innerEntity.entityNature;
                base.Color = innerEntity.Color;
                base.ColorMethod = innerEntity.ColorMethod;
                base.MaterialName = innerEntity.MaterialName;
                base.LineWeight = innerEntity.LineWeight;
                base.LineWeightMethod = innerEntity.LineWeightMethod;
                base.LineTypeName = innerEntity.LineTypeName;
                base.LineTypeMethod = innerEntity.LineTypeMethod;
                base.LineTypeScale = innerEntity.LineTypeScale;
                base.LayerName = innerEntity.LayerName;

                GfxAttributesRendered currentGfxAttributes = new GfxAttributesRendered(layers);

                // Stack(IEnumerable) pushes items in enumeration order, so pushing the reversed
                // sequence gives a stack that enumerates in the same order as selObj.Parents.
                if (selObj.Parents.Count > 0)
                {
                    // Transformation needed to move the item in the correct position.
                    blockParents = new Stack<BlockReference>(selObj.Parents.Reverse<BlockReference>());
                    foreach (BlockReference p in blockParents)
                    {
                        // Each parent's transform multiplies on the left; with parents enumerated
                        // p0 then p1 the result is T(p1) * T(p0) * Identity.
                        extraTransform = p.GetFullTransformation(blocks) * extraTransform;

                        // Update attributes considering attributes of parent objects
                        currentGfxAttributes.ApplyEntityAttributes(p, layers[p.LayerName], materials);
                    }
                }

                // Add current item's inherited attributes
                currentGfxAttributes.ApplyEntityAttributes(this, layers[LayerName], materials);
                
                // Init attributes with accumulated attributes of all parents
                Color = currentGfxAttributes.Color;
                MaterialName = currentGfxAttributes.MaterialName;
                LineWeight = currentGfxAttributes.LineWeight;
                LineTypeName = currentGfxAttributes.LineTypeName;

                // The inherited values were resolved into concrete color, material, weight and
                // line type above, so all three methods are set to byEntity to make drawing use
                // them directly.
                ColorMethod = colorMethodType.byEntity;
                LineTypeMethod = colorMethodType.byEntity;
                LineWeightMethod = colorMethodType.byEntity;
            }

            #region Overriding
            internal override SelectionInfoItem GetSelectionInfo()
            {
                return innerEntity.GetSelectionInfo();
            }
            internal override List<SelectionInfoItem> GetSelectionInfoList()
            {
                return innerEntity.GetSelectionInfoList();
            }
            /// <summary>
            /// The parents argument is ignored; visibility is evaluated against the wrapper's own
            /// stored chain so the result reflects where the item really sits.
            /// </summary>
            internal override bool isVisible(Stack<BlockReference> parents, selectionStatusType s)
            {
                return innerEntity.isVisible(blockParents, s);
            }

            /// <summary>
            /// Wraps each forwarded draw call: pushes the model-view matrix, multiplies in
            /// extraTransform, swaps in the wrapper's parent chain, draws, then restores both in
            /// reverse order.
            /// </summary>
            private void DrawWithTransform<T>(DrawCallback<T> callback, T paramsObj) where T : DrawParams
            {
                paramsObj.RenderContext.PushModelView();
                paramsObj.RenderContext.MultMatrixModelView(extraTransform);
                Stack<BlockReference> previousParents = paramsObj.Parents;
                paramsObj.Parents = blockParents;
                callback(paramsObj);
                // Buffered lines are flushed while the extra transform is still on the model-view
                // stack; popping first would let them be drawn later under the outer matrix.
                paramsObj.RenderContext.EndDrawBufferedLines();
                paramsObj.Parents = previousParents;
                paramsObj.RenderContext.PopModelView();
            }

            protected internal override bool SelectedInternal()
            {
                return innerEntity.SelectedInternal();
            }
            protected internal override void Draw(DrawParams paramsObj)
            {
                this.DrawWithTransform(new DrawCallback<DrawParams>(innerEntity.Draw), paramsObj);
            }
            protected internal override void DrawEdges(DrawParams paramsObj)
            {
                this.DrawWithTransform(new DrawCallback<DrawParams>(innerEntity.DrawEdges), paramsObj);
            }
            protected internal override void DrawSilhouettes(DrawSilhouettesParams paramsObj)
            {
                Transformation tempMatrix = paramsObj.Transformation;
                // Silhouette parameters carry their own Transformation besides the model-view
                // stack, so it is post-multiplied by extraTransform for the call and reset
                // afterwards.
                paramsObj.Transformation *= extraTransform;
                this.DrawWithTransform(new DrawCallback<DrawSilhouettesParams>(innerEntity.DrawSilhouettes), paramsObj);
                paramsObj.Transformation = tempMatrix;
            }
            protected internal override void Render(RenderParams paramsObj)
            {
                this.DrawWithTransform(new DrawCallback<RenderParams>(innerEntity.Render), paramsObj);
            }

            protected internal override void DrawIsocurves(DrawParams paramsObj)
            {
                this.DrawWithTransform(new DrawCallback<DrawParams>(innerEntity.DrawIsocurves), paramsObj);
            }
            protected internal override void DrawFlatSelected(DrawParams paramsObj)
            {
                this.DrawWithTransform(new DrawCallback<DrawParams>(innerEntity.DrawFlatSelected), paramsObj);
            }
            protected internal override void DrawForSelectionFaces(GfxDrawForSelectionParams paramsObj)
            {
                this.DrawWithTransform(new DrawCallback<GfxDrawForSelectionParams>(innerEntity.DrawForSelectionFaces), paramsObj);
            }
            protected internal override void DrawForSelectionEdges(GfxDrawForSelectionParams paramsObj)
            {
                this.DrawWithTransform(new DrawCallback<GfxDrawForSelectionParams>(innerEntity.DrawForSelectionEdges), paramsObj);
            }
            protected internal override void DrawForSelectionVertices(GfxDrawForSelectionParams paramsObj)
            {
                this.DrawWithTransform(new DrawCallback<GfxDrawForSelectionParams>(innerEntity.DrawForSelectionVertices), paramsObj);
            }
            protected internal override void DrawSelectedVertices(DrawParams paramsObj)
            {
                this.DrawWithTransform(new DrawCallback<DrawParams>(innerEntity.DrawSelectedVertices), paramsObj);
            }
            /// <summary>
            /// Line-weight setup is forwarded without the extra transform or parent swap, because
            /// it only reads and sets parameter values.
            /// </summary>
            protected internal override void SetLineWeightForSilhouettes(DrawSilhouettesParams paramsObj)
            {
                innerEntity.SetLineWeightForSilhouettes(paramsObj);
            }
            protected internal override void SetLineWeightForEdges(DrawEdgesParams paramsObj)
            {
                innerEntity.SetLineWeightForEdges(paramsObj);
            }

            /// <summary>
            /// The wrapper cannot be cloned, serialized or asked for an estimated bounding box;
            /// each of these three calls throws NotSupportedException.
            /// </summary>
            public override Point3D[] EstimateBoundingBox(BlockKeyedCollection blocks, LayerKeyedCollection layers) 
            {
                throw new NotSupportedException();
            }

            public override object Clone()
            {
                throw new NotSupportedException();
            }

            public override devDept.Serialization.EntitySurrogate ConvertToSurrogate()
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Like isVisible, the frustum check uses the wrapper's stored chain instead of the
            /// passed parents.
            /// </summary>
            protected internal override bool IsVisibleAndInFrustum(Stack<BlockReference> parents, LayerKeyedCollection layers, attributeReferenceVisibilityType visibilityAttRef)
            {
                return innerEntity.IsVisibleAndInFrustum(blockParents, layers, visibilityAttRef);
            }

            protected internal override bool IsVisible(LayerKeyedCollection layers, attributeReferenceVisibilityType visibilityAttRef)
            {
                return innerEntity.IsVisible(layers, visibilityAttRef);
            }

            /// <summary>
            /// The bounding box is computed inside a pushed extraTransform so min and max come out
            /// in the outer coordinate space; the pop runs before the result is returned.
            /// </summary>
            protected internal override bool ComputeBoundingBox(TraversalParams paramsObj, out Point3D min, out Point3D max)
            {
                paramsObj.PushTransformation(extraTransform);
                bool retVal = innerEntity.ComputeBoundingBox(paramsObj, out min, out max);
                paramsObj.PopTransformation();
                return retVal;
            }

            protected internal override void ComputeOffsetOnCameraAxes(OffsetOnCameraAxesParams paramsObj)
            {
                paramsObj.PushTransformation(extraTransform);
                innerEntity.ComputeOffsetOnCameraAxes(paramsObj);
                paramsObj.PopTransformation();
            }
            #endregion

            internal delegate void DrawCallback<T>(T paramsObj) where T : DrawParams;
        }

        /// <summary>
        /// Wire attribute set that carries a separate wireColor next to the base color, with two
        /// ways to initialise: copying another instance or giving explicit colors and layers.
        /// </summary>
        internal class ColoredWireAttributes : GfxAttributesWire
        {
            public Color wireColor;

            public ColoredWireAttributes()
            {
            }

            protected ColoredWireAttributes(ColoredWireAttributes attribs) : base((GfxAttributesWire)attribs)
            {
                InitializeAttributes(attribs);
            }

            public ColoredWireAttributes(Color color, Color wireColor, LayerKeyedCollection layers)
            {
                InitializeAttributes(color, wireColor, layers);
            }

            /// <summary>
            /// Shared by every instance and created once per process; ResolveGrayMaterial returns
            /// it whenever the current block is not the selected one.
            /// </summary>
            public static Material defaultMaterial = new Material(ResourceStrings.cyu(1541963818), Color.White, Color.White, Color.Black, 0f, 0f);

            protected internal void InitializeAttributes(ColoredWireAttributes attribs)
            {
                Init((GfxAttributesWire)attribs);
                wireColor = attribs.wireColor;
            }

            internal void InitializeAttributes(Color color, Color wireColor, LayerKeyedCollection layers)
            {
                base.Init(color, layers);
                this.wireColor = wireColor;
            }

            public override object Clone()
            {
                return new ColoredWireAttributes(this);
            }

            /// <summary>
            /// Base fields are assigned first; the source must be a ColoredWireAttributes or the
            /// cast throws after the base part has already been copied.
            /// </summary>
            public override void Assign(GfxAttributes attribute)
            {
                base.Assign(attribute);

                ColoredWireAttributes a = (ColoredWireAttributes)attribute;

                wireColor = a.wireColor;
            }
            /// <summary>
            /// Chooses between two fixed materials only: the Environment default when the current
            /// block is selected, otherwise this class's shared one.
            /// </summary>
            internal override Material ResolveGrayMaterial(MaterialKeyedCollection materials, Material defaultMaterial, bool _currentBlockIsSelected, Environment env, Entity ent)
            {
                return _currentBlockIsSelected ? Environment.defaultMaterial : ColoredWireAttributes.defaultMaterial;
            }

            /// <summary>
            /// Virtual so NamedWireAttributes can take alpha from a material instead; here it comes
            /// from the color GetColor resolves with its last argument false.
            /// </summary>
            internal virtual int ResolveAlpha(MaterialKeyedCollection materials, Material defaultMaterial, bool _currentBlockIsSelected, Environment env, Entity ent)
            {
                return GetColor(_currentBlockIsSelected, env, ent, false).A;
            }

            /// <summary>
            /// Outside the selected block the stored wire color is used unchanged; inside it the
            /// Environment derives the color from the entity and wireColor.
            /// </summary>
            internal Color ResolveColor(bool _currentBlockIsSelected, Environment env, Entity ent)
            {
                if (!_currentBlockIsSelected)
                    return wireColor;
                else
                    return env.ComputeNonCurrentEntityColor(ent, wireColor, false);
            }
        }

        /// <summary>
        /// Draw-entities context whose inner parameters are a DrawDirectionParams built on the
        /// owner's current parent stack.
        /// </summary>
        internal sealed class DirectionDrawParams : DrawEntitiesParams
        {
            public DirectionDrawParams(Environment owner, Viewport viewport, float viewportDensity, float screenToWorld, IList<Entity> entList, GfxAttributes gfxAttribs, bool selected, bool allEntitiesSelected, ShaderParameters shaderParameters, bool simplify, Transformation transformation, selectionStatusType selectionStatus, bool previewInEntityCollection)
                : base(owner, viewport, viewportDensity, screenToWorld, entList, new DrawDirectionParams(owner.Entities.Parents), gfxAttribs, selected, allEntitiesSelected, shaderParameters, simplify, transformation, selectionStatus, previewInEntityCollection)
            {
            }
        }

        /// <summary>
        /// Silhouette context: the base always gets viewport density 0 and simplify false, and the
        /// constructor then fills the silhouette-specific fields.
        /// </summary>
        internal sealed class SilhouetteDrawContext : DrawEntitiesParams
        {
            public SilhouetteDrawContext(Environment owner, Viewport viewport, float screenToWorld, IList<Entity> entList, GfxAttributes gfxAttribs, bool selected, bool allEntitiesSelected, ShaderParameters shaderParameters, Transformation transformation, double[] modelViewProj, int[] viewFrame, selectionStatusType selectionStatus, bool previewInEntityCollection, float silhoThickness, float edgeThickness)
                : base(owner, viewport, 0f, screenToWorld, entList, new DrawSilhouettesParams(owner.Entities.Parents), gfxAttribs, selected, allEntitiesSelected, shaderParameters, false, transformation, selectionStatus, previewInEntityCollection) 
            {
                // The cast holds because GfxParams is the DrawSilhouettesParams instance created
                // in the base call above.
                DrawSilhouettesParams gfxParams = (DrawSilhouettesParams)GfxParams;
                gfxParams.ModelViewProj = modelViewProj;
                gfxParams.ViewFrame = viewFrame;
                gfxParams.Blocks = owner.GetAllBlocks();
                gfxParams.ProjectionMode = viewport.Camera.ProjectionMode;
                gfxParams.SilhoThickness = silhoThickness;
                gfxParams.EdgeThickness = edgeThickness;
            }
        }

        /// <summary>
        /// Color-only attribute set whose color follows the entity or its layer, then is replaced
        /// by the wire color of a matching material.
        /// </summary>
        internal sealed class ColorAttributes : GfxAttributesColor
        {
            public ColorAttributes()
            {
            }

            protected ColorAttributes(GfxAttributesColor attribs)
                    : base(attribs)
            {
            }

            public ColorAttributes(Color color, LayerKeyedCollection layers)
                    : base(color, layers)
            {
            }

            [Obsolete("Use the constructor with the default color instead.")]
            public ColorAttributes(LayerKeyedCollection layers) : this(Color.Black, layers)
            {
            }

            /// <summary>
            /// Unlike the wire attribute types, this override does not call the base version; color
            /// and material name come only from the entity or its layer.
            /// </summary>
            internal override void ApplyEntityAttributes(Entity item, Layer layer, MaterialKeyedCollection materials)
            {
                string materialName = null;
                switch (item.ColorMethod)
                {
                    case colorMethodType.byEntity:
                        Color = item.Color;
                        materialName = item.MaterialName;
                        break;
                    case colorMethodType.byLayer:
                        Color = layer.Color;
                        materialName = layer.MaterialName;
                        break;
                    // For any color method other than byEntity and byLayer the method returns
                    // early, leaving the current Color and skipping the material lookup.
                    default:
                        return;
                }

                Material material;
                // A null or empty name or one missing from materials keeps the entity or layer
                // color; for example byLayer with layer material "Steel" present sets Color to
                // Steel's WireColor.
                if (!String.IsNullOrEmpty(materialName) && materials.TryGetValue(materialName, out material))
                    Color = material.WireColor;

            }

            public override object Clone()
            {
                return new ColorAttributes(this);
            }
        }

        /// <summary>
        /// Value type holding selectionStatusType bits; being a struct, calls through a copy change
        /// only that copy's flags.
        /// </summary>
        internal struct SelectionState
        {
            internal selectionStatusType flags;

            /// <summary>Set the desired <see cref="selectionStatusType" />.</summary>
            public void SetFlag(selectionStatusType selectionStatus) { FlagsHelper.Set(ref flags, selectionStatus); }

            /// <summary>Inverts the bitfield of the desired <see cref="selectionStatusType" />.</summary>
            public void ToggleFlag(selectionStatusType selectionStatus) { FlagsHelper.Invert(ref flags, selectionStatus); }

            /// <summary>Returns the bitfield of the desired <see cref="selectionStatusType" />.</summary>
            public bool HasFlag(selectionStatusType selectionStatus) { return FlagsHelper.IsSet(flags, selectionStatus); }

            /// <summary>Unset the desired <see cref="selectionStatusType" />.</summary>
            public void ClearFlag(selectionStatusType selectionStatus) { FlagsHelper.Unset(ref flags, selectionStatus); }

            public bool IsAnySet() { return HasAnyFlags(); }

            public void SetPersistent(bool val) { ApplyPersistence(val); }

            /// <summary>Returns <b>true</b> if any flags of <see cref="selectionStatusType" /> are setted. Returns <b>false</b> otherwise.</summary>
            public bool HasAnyFlags()
            {
                return flags != selectionStatusType.None;
            }

            /// <summary>
            /// True adds the Permanent bit and keeps the other bits; false clears every flag, not
            /// only Permanent.
            /// </summary>
            internal void ApplyPersistence(bool val)
            {
                if (val)
                    FlagsHelper.Set(ref flags, selectionStatusType.Permanent);
                else
                    flags = selectionStatusType.None;
            }

            /// <summary>Convert a <see cref="bool" /> in a corresponding <see cref="selectionStatusType" />.</summary>
            internal static selectionStatusType PersistenceToStatus(bool v)
            {
                // Maps false to Permanent and true to Temporary.
                if (!v)
                    return selectionStatusType.Permanent;
                else
                    return selectionStatusType.Temporary;
            }
        }

        /// <summary>
        /// Identifies a position in a block hierarchy by the block name taken from one end of a
        /// parent stack plus the remaining parents; the static helpers use it to find, add or
        /// remove entries in a List cache.
        /// </summary>
        internal abstract class BlockPath
        {
            #region Fields
            internal Stack<BlockReference> parents;
            internal string blockName;
            #endregion

            #region Ctors
            /// <summary>
            /// Create a blank <see cref="BlockPath"/>, to be used with the <see cref="SetBlockPath"/> method.
            /// </summary>
            public BlockPath()
            {
            }

            /// <summary>
            /// Create a <see cref="BlockPath"/> basing on the <paramref name="parents"/>.
            /// </summary>
            /// <param name="parents"></param>
            public BlockPath(Stack<BlockReference> parents)
            {
                SetBlockPath(parents);
            }
            #endregion

            #region methods
            /// <summary>
            /// Stores the block name of the top of <paramref name="parents"/> and a copy of the remaining parents.
            /// </summary>
            /// <param name="parents"></param>
            public void SetBlockPath(Stack<BlockReference> parents)
            {
                // Copying a Stack through its constructor reverses it, so for parents enumerated
                // A,B,C the pop takes C's block name and the second copy restores the order A,B;
                // parents must be non-empty or Pop throws.
                Stack<BlockReference> tmpParents = new Stack<BlockReference>(parents);
                blockName = tmpParents.Pop().BlockName;
                this.parents = new Stack<BlockReference>(tmpParents); 
            }

            /// <summary>
            /// Null and empty count the same, so a blank instance that never had SetBlockPath
            /// called reports no parents.
            /// </summary>
            public bool HasParents2()
            {
                if (parents != null && parents.Count > 0) 
                    return true;
                else 
                    return false;
            }

            public bool MatchesPath(BlockPath obj)
            {
                if (!blockName.Equals(obj.blockName))
                    return false;

                // Fails fast when exactly one side has parents, before comparing the stacks
                // element by element.
                if (HasParents2() && !obj.HasParents2() || !HasParents2() && obj.HasParents2())
                    return false;

                return MatchesBlockStack(obj);
            }

            public bool MatchesBlockStack(BlockPath obj)
            {
                return MatchesBlockStack(parents, obj.parents);
            }

            /// <summary>
            /// Return <b>true</b> whether the two parent stacks hold the same items in the same order. <b>false</b> otherwise.
            /// </summary>
            /// <param name="parents"></param>
            /// <param name="otherParents"></param>
            /// <returns></returns>
            internal static bool MatchesBlockStack(Stack<BlockReference> parents, Stack<BlockReference> otherParents)
            {
                // SequenceEqual compares in enumeration order with default equality, so the same
                // references in a different order do not match.
                return parents.SequenceEqual(otherParents);
            }
            #endregion

            #region Static Methods
            /// <summary>
            /// Search for <paramref name="parents"/> in an existing cache.
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="parents"></param>
            /// <param name="cache"></param>
            /// <param name="item"></param>
            /// <returns></returns>
            internal static bool TryFindMatch<T>(Stack<BlockReference> parents, List<T> cache, out T item) where T : BlockPath, new()
            {
                // Builds a temporary key from parents and returns the first cached entry that
                // matches it; a null cache, null parents or an empty stack returns false with item
                // null.
                item = null;

                if (cache == null || parents == null || parents.Count == 0)
                    return false;

                BlockPath currentHelper = new T();
                currentHelper.SetBlockPath(parents);

                for (int i=0; i<cache.Count; i++)
                {
                    T oldObj = cache[i];
                    if (currentHelper.MatchesPath(oldObj))
                    {
                        item = oldObj;
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Returns the item of <paramref name="cache"/> matching <paramref name="parents"/>.
            /// If it doesn't exist a new one is added to the cache and returned.
            /// </summary>
            /// <param name="parents"></param>
            /// <param name="cache"></param>
            /// <returns></returns>
            internal static T FindOrAdd<T>(Stack<BlockReference> parents, List<T> cache) where T : BlockPath, new()
            {
                // Returns the first existing match or appends the newly built key; this overload
                // has no empty check, so parents must hold at least one element.
                T retVal = new T();
                retVal.SetBlockPath(parents);
                foreach (T oldObj in cache)
                {
                    if (retVal.MatchesPath(oldObj))
                        return oldObj;
                }
                cache.Add(retVal);
                return retVal;
            }

            /// <summary>
            /// Removes the item of <paramref name="cache"/> matching <paramref name="parents"/>. If there is none, nothing is made.
            /// </summary>
            /// <param name="parents"></param>
            /// <param name="cache"></param>
            internal static void RemoveMatch<T>(Stack<BlockReference> parents, List<T> cache) where T : BlockPath, new()
            {
                // Removes only the first matching entry and stops, so duplicate entries for the
                // same path would remain.
                if (cache == null || parents == null || parents.Count == 0)
                    return;

                T searchParents = new T();
                searchParents.SetBlockPath(parents);

                for (int i = 0; i < cache.Count; i++)
                    if (searchParents.MatchesPath(cache[i]))
                    {
                        cache.RemoveAt(i);
                        break;
                    }
            }

            /// <summary>
            /// Search the closest already registered item of <paramref name="parents"/> in cache. Not found returns <b>null</b>.
            /// </summary>
            /// <param name="parents"></param>
            /// <param name="cache"></param>
            /// <returns></returns>
            internal static T FindClosestMatch<T>(Stack<BlockReference> parents, List<T> cache) where T : BlockPath, new()
            {
                // Finds the cached entry matching the longest leading part of parents; for parents
                // A,B,C an entry with one parent is tested against block B with parents A.
                if (cache == null || parents == null || parents.Count == 0)
                    return default(T);

                // searchDepth tracks the deepest match so far, so only entries with more parents
                // than the current best are tested and ties keep the earlier entry.
                int idx, searchDepth = -1;
                T search, retVal = null;
                foreach (T c in cache)
                {
                    idx = c.parents.Count;
                    if (idx > searchDepth)
                    {
                        // Takes the first idx+1 elements and reverses them into a new stack, which
                        // enumerates in the original order; when idx+1 exceeds the stack size,
                        // Take returns every element.
                        Stack<BlockReference> tmp = new Stack<BlockReference>(parents.Take(idx + 1).Reverse());
                        search = new T();
                        search.SetBlockPath(tmp);
                        if (c.MatchesPath(search))
                        {
                            retVal = c;
                            searchDepth = idx;
                        }
                    }
                }
                return retVal;
            }
            #endregion
        }

        /// <summary>
        /// Extends the colored wire attributes with a material name, set from the textureName
        /// argument and updated by ref as entity attributes are applied.
        /// </summary>
        internal class NamedWireAttributes : ColoredWireAttributes
        {
            private string name;
            public NamedWireAttributes()
            {
            }

            protected NamedWireAttributes(NamedWireAttributes attribs) : base((ColoredWireAttributes)attribs)
            {
                name = attribs.name;
            }

            public NamedWireAttributes(Color color, Color wireColor, string textureName, LayerKeyedCollection layers)
                    : base(color, wireColor, layers)
            {
                this.name = textureName;
            }

            internal override void ApplyEntityAttributes(Entity item, Layer layer, MaterialKeyedCollection materials)
            {
                base.ApplyEntityAttributes(item, layer, materials);

                // Runs after the base update, so the base resolves the colors first and then the
                // name is adjusted for the entity or its layer.
                GfxAttributesRendered.ResolveMaterialName(item, layer, ref name);
            }

            public override object Clone()
            {
                return new NamedWireAttributes(this);
            }

            public override void Assign(GfxAttributes attribute)
            {
                base.Assign(attribute);

                NamedWireAttributes a = (NamedWireAttributes)attribute;

                name = a.name;
            }

            /// <summary>
            /// When the current block is selected the material is looked up with a null name;
            /// otherwise the stored name is used, with Color and defaultMaterial passed to
            /// GetMaterial in both cases.
            /// </summary>
            internal override Material ResolveGrayMaterial(MaterialKeyedCollection materials, Material defaultMaterial, bool _currentBlockIsSelected, Environment env, Entity ent)
            {
                if (_currentBlockIsSelected)
                    return GetMaterial(materials, null, Color, defaultMaterial, _currentBlockIsSelected, env, ent);

                return GetMaterial(materials, name, Color, defaultMaterial, _currentBlockIsSelected, env, ent);
            }

            /// <summary>
            /// Alpha is the diffuse alpha of whichever material ResolveGrayMaterial returns, so it
            /// tracks the material rather than the wire color.
            /// </summary>
            internal override int ResolveAlpha(MaterialKeyedCollection materials, Material defaultMaterial, bool _currentBlockIsSelected, Environment env, Entity ent)
            {
                return ResolveGrayMaterial(materials, defaultMaterial, _currentBlockIsSelected, env, ent).Diffuse.A;
            }
        }

        /// <summary>
        /// Hidden-lines context built on a RenderParams; the pass delegates, transparency flag and
        /// shader parameters are public fields left at their defaults by the constructor.
        /// </summary>
        internal sealed class HiddenLinesDrawState : DrawEntitiesParams
        {
            public bool isTransparentPass;
            public DrawMaterialDelegate shadowPass;
            public DrawMaterialDelegate outlinePass;
            public DrawMaterialDelegate fillPass;
            public HiddenLinesDrawCallback transparentFilter;
            public ShaderParameters shaderParams;
            public DrawTransparentEntityRenderedDelegate onTransparentRendered;

            public HiddenLinesDrawState(Environment owner, Viewport viewport, float viewportDensity, float screenToWorld, IList<Entity> entList, ColoredWireAttributes gfxAttribs, bool selected, bool allEntitiesSelected, ShaderParameters shaderParameters, bool simplify, Transformation transformation, selectionStatusType selectionStatus, bool previewInEntityCollection)
                : base(owner, viewport, viewportDensity, screenToWorld, entList, new RenderParams(owner.Entities.Parents), gfxAttribs, selected, allEntitiesSelected, shaderParameters, simplify, transformation, selectionStatus, previewInEntityCollection)
            {
            }

            internal delegate bool HiddenLinesDrawCallback(HiddenLinesDrawState paramsObj, out bool _currentBlockIsSelected, ref Entity item, bool previewCollection);
        }

        /// <summary>
        /// Tracks the previous movement and value states between calls so cursor and change updates
        /// react only to transitions.
        /// </summary>
        internal sealed class CursorState
        {
            internal bool previousState;
            internal bool wasMoving;

            internal void UpdateCursor(Environment env, bool moving)
            {
                // Switches to the default cursor when movement starts while the environment is not
                // already moving, and back to the action's cursor when movement stops with an
                // action mode active.
                if (!env.Moving && moving && !wasMoving)
                    env.ApplyCursorType(cursorType.Default);
                else if (!moving && env.ActionMode != actionType.None && wasMoving)
                    env.ApplyCursorType(env.GetCursorTypeForAction());

                wasMoving = moving;
            }

            internal void ComputeChange(Environment env, bool _val, out bool changed)
            {
                // XOR is true only when the value differs from the last call: previous false and
                // value true gives changed true, a repeated true gives false.
                changed = _val ^ previousState;
                previousState = _val;
            }
        }

        /// <summary>
        /// Wire attributes whose color becomes the wire color of the entity's resolved material
        /// when one is found, after the base attributes have been applied.
        /// </summary>
        internal sealed class MaterialWireAttributes : GfxAttributesWire
        {
            protected internal MaterialWireAttributes(GfxAttributesWire attribs)
                    : base(attribs)
            {
            }

            public MaterialWireAttributes(LayerKeyedCollection layers) : base(layers)
            {
            }

            internal override void ApplyEntityAttributes(Entity item, Layer layer, MaterialKeyedCollection materials)
            {
                base.ApplyEntityAttributes(item, layer, materials);

                string materialName = null;
                GfxAttributesRendered.ResolveMaterialName(item, layer, ref materialName);

                Material material;
                if (!String.IsNullOrEmpty(materialName) && materials.TryGetValue(materialName, out material))
                    Color = material.WireColor;

            }

            public override object Clone()
            {
                return new MaterialWireAttributes(this);
            }
        }

        /// <summary>
        /// Named wire attributes where, after the base update, the wire color is forced to equal
        /// the resolved color.
        /// </summary>
        internal sealed class NamedOverrideAttributes : NamedWireAttributes
        {
            public NamedOverrideAttributes()
            {
            }

            protected NamedOverrideAttributes(NamedOverrideAttributes attribs)
                    : base((NamedWireAttributes)attribs)
            {
            }

            public NamedOverrideAttributes(Color color, Color wireColor, string textureName, LayerKeyedCollection layers)
                    : base(color, wireColor, textureName, layers)
            {
            }

            internal override void ApplyEntityAttributes(Entity item, Layer layer, MaterialKeyedCollection materials)
            {
                base.ApplyEntityAttributes(item, layer, materials);

                // Copying Color into wireColor makes ResolveColor return the entity's resolved
                // color instead of a fixed wire color.
                wireColor = Color;
            }

            public override object Clone()
            {
                return new NamedOverrideAttributes(this);
            }
        }

        /// <summary>Caches in constructor the values of the drawing parameters and restores them.</summary>
        internal sealed class DrawParamsSnapshot<T> where T : Entity
        {
            public Transformation transform;
            public IList<T> entities2;
            public GfxAttributes attributes;
            public bool parentSelected;
            public bool simplify2;
            public float screenToWorld;
            public bool forSelection;

            /// <summary>
            /// The selection overload adds the isSelectionApplied flag; a snapshot built through
            /// the base overload keeps forSelection false.
            /// </summary>
            public DrawParamsSnapshot(DrawForSelectionParams<T> o)
                : this((DrawBaseParams<T>)o)
            {
                forSelection = o.isSelectionApplied;
            }

            public DrawParamsSnapshot(DrawBaseParams<T> o)
            {
                transform = o.GfxParams.Transformation;
                entities2 = o.entList;
                // Only the attributes are cloned, so later changes to the live attribute object do
                // not alter what Restore puts back; the other fields store the values as they are.
                attributes = (GfxAttributes)o.GfxParams.Attributes.Clone();
                parentSelected = o.GfxParams.ParentSelected;
                simplify2 = o.simplify;
                screenToWorld = o.GfxParams.ScreenToWorld;
            }

            /// <summary>
            /// Sets the selection flag first, then restores the shared fields through the base
            /// overload.
            /// </summary>
            public void Restore(DrawForSelectionParams<T> o)
            {
                o.isSelectionApplied = forSelection;

                Restore((DrawBaseParams<T>)o);
            }

            public void Restore(DrawBaseParams<T> o)
            {
                o.GfxParams.Transformation = transform;
                o.GfxParams.ParentSelected = parentSelected;
                o.entList = entities2;
                o.GfxParams.Attributes = attributes;
                o.simplify = simplify2;
                o.GfxParams.ScreenToWorld = screenToWorld;
            }
        }

        /// <summary>
        /// Colored wire attributes that, like NamedOverrideAttributes, overwrite wireColor with the
        /// resolved Color after each attribute update.
        /// </summary>
        internal sealed class OverrideColorAttributes : ColoredWireAttributes
        {
            public OverrideColorAttributes()
            {
            }

            protected OverrideColorAttributes(OverrideColorAttributes attribs)
                    : base((ColoredWireAttributes)attribs)
            {
            }

            public OverrideColorAttributes(Color color, Color wireColor, LayerKeyedCollection layers)
                    : base(color, wireColor, layers)
            {
            }

            internal override void ApplyEntityAttributes(Entity item, Layer layer, MaterialKeyedCollection materials)
            {
                base.ApplyEntityAttributes(item, layer, materials);

                wireColor = Color;
            }

            public override object Clone()
            {
                return new OverrideColorAttributes(this);
            }
        }

        internal sealed class EdgeDrawContext : DrawEntitiesParams
        {
            public EdgeDrawContext(Environment owner, Viewport viewport, float edgeAngleValue, float viewportDensity, float screenToWorld, IList<Entity> entList, GfxAttributes gfxAttribs, bool selected, bool allEntitiesSelected, ShaderParameters shaderParameters, bool simplify, Transformation transformation, selectionStatusType selectionStatus, bool previewInEntityCollection)
                : base(owner, viewport, viewportDensity, screenToWorld, entList, new DrawEdgesParams(edgeAngleValue, owner.Entities.Parents), gfxAttribs, selected, allEntitiesSelected, shaderParameters, simplify, transformation, selectionStatus, previewInEntityCollection)
            {
            }
        }

        /// <summary>
        /// Converts the printer's physical offsets to the same units as MarginBounds and shifts the
        /// margin rectangle so it is measured from the printable area's origin.
        /// </summary>
        private sealed class PrintMarginHelper
        {
            public readonly System.Drawing.Rectangle marginBounds;
            public readonly int printableOffsetX;
            public readonly int printableOffsetY;
            [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
            private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
            public PrintMarginHelper(System.Drawing.Printing.PrintPageEventArgs ev)
            {
                // The device context must be released before the Graphics object is used again, so
                // both queries are made between GetHdc and ReleaseHdc.
                IntPtr hdc = ev.Graphics.GetHdc();
                // Get the unprintable margin
                printableOffsetX = GetDeviceCaps(hdc, 112); // PHYSICALOFFSETX
                printableOffsetY = GetDeviceCaps(hdc, 113); // PHYSICALOFFSETY
                ev.Graphics.ReleaseHdc(hdc);

                // GetDeviceCaps returns device pixels, while print page bounds are in hundredths
                // of an inch; for example 150 pixels at 600 dpi becomes 25.
                printableOffsetX = (int)(printableOffsetX * 100.0 / ev.Graphics.DpiX);
                printableOffsetY = (int)(printableOffsetY * 100.0 / ev.Graphics.DpiY);

                marginBounds = ev.MarginBounds;
                // Moving by the negative offsets makes the margins relative to the printable
                // origin rather than the physical page edge.
                marginBounds.Offset(-printableOffsetX, -printableOffsetY);
            }
        }

        /// <summary>
        /// Same as PlainDrawParams, except that the attribute argument is typed as T0.
        /// </summary>
        internal sealed class GenericDrawParams<T0> : DrawEntitiesParams where T0 : GfxAttributes
        {
            public GenericDrawParams(Environment owner, Viewport viewport, float viewportDensity, float screenToWorld, IList<Entity> entList, T0 gfxAttributes, bool selected, bool allEntitiesSelected, ShaderParameters shaderParameters, bool simplify, Transformation transformation, selectionStatusType selectionStatus, bool previewInEntityCollection)
                : base(owner, viewport, viewportDensity, screenToWorld, entList, new DrawParams(owner.Entities.Parents), gfxAttributes, selected, allEntitiesSelected, shaderParameters, simplify, transformation, selectionStatus, previewInEntityCollection)
            {
            }
        }

        /// <summary>
        /// Wire draw context that keeps the pass delegates used while drawing; only primaryPass is
        /// set by the constructor and the other delegate fields start null.
        /// </summary>
        internal sealed class EntityDrawState : WireDrawContext
        {
            public delegate void PrimitiveShaderCallback(shaderPrimitiveType primitiveType, DrawParams paramsObj, Color color, string textureName, Color wireColor, bool useBackFace, bool gouraud);

            public PrimitiveShaderCallback primitiveDrawer;
            public DrawMaterialDelegate primaryPass;
            public DrawMaterialDelegate secondaryPass;
            public BackfaceColorCallback lineRenderer;

            public EntityDrawState(Environment owner, Viewport viewport, float viewportDensity, float screenToWorld, IList<Entity> entList, GfxAttributesWire gfxAttributes, bool selected, bool allEntitiesSelected, ShaderParameters shaderParameters, DrawMaterialDelegate primaryPass, bool simplify, Transformation transformation, selectionStatusType selectionStatus, bool previewInEntityCollection)
                : base(owner, viewport, viewportDensity, screenToWorld, entList, gfxAttributes, selected, allEntitiesSelected, shaderParameters, simplify, transformation, selectionStatus, previewInEntityCollection)
            {
                this.primaryPass = primaryPass;
            }
        }

        /// <summary>
        /// Wire draw context that adds one public drawStyle callback field, which starts null.
        /// </summary>
        internal sealed class SelectionWireDrawParams : WireDrawContext
        {
            public BackfaceColorCallback drawStyle;

            public SelectionWireDrawParams(Environment owner, Viewport viewport, float viewportDensity, float screenToWorld, IList<Entity> entList, GfxAttributesWire gfxAttributes, bool selected, bool allEntitiesSelected, ShaderParameters shaderParameters, bool simplify, Transformation transformation, selectionStatusType selectionStatus, bool previewInEntityCollection)
                : base(owner, viewport, viewportDensity, screenToWorld, entList, gfxAttributes, selected, allEntitiesSelected, shaderParameters, simplify, transformation, selectionStatus, previewInEntityCollection)
            {
            }
        }

        /// <summary>
        /// Draw-entities context with a plain DrawParams built on the owner's current parent stack
        /// and any attribute type.
        /// </summary>
        internal sealed class PlainDrawParams : DrawEntitiesParams
        {
            public PlainDrawParams(Environment owner, Viewport viewport, float viewportDensity, float screenToWorld, IList<Entity> entList, GfxAttributes gfxAttribs, bool selected, bool allEntitiesSelected, ShaderParameters shaderParameters, bool simplify, Transformation transformation, selectionStatusType selectionStatus, bool previewInEntityCollection)
                : base(owner, viewport, viewportDensity, screenToWorld, entList, new DrawParams(owner.Entities.Parents), gfxAttribs, selected, allEntitiesSelected, shaderParameters, simplify, transformation, selectionStatus, previewInEntityCollection)
            {
            }
        }
    }
}
