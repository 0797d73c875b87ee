using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows.Forms;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        #region Rendered GfxAttributes

        public partial class GfxAttributesRendered : GfxAttributesWire
        {
            #region InitAttributes Overrides

            internal override void ApplyEntityColor(Entity ent, Layer layer, MaterialKeyedCollection materials)
            {
                base.ApplyEntityColor(ent, layer, materials);
                string materialName = MaterialName;
                // A property cannot be passed by ref, so the name goes through a local. It runs
                // after base.ApplyEntityColor, so the colour, line weight and line type are
                // already resolved when the material is chosen.
                ResolveMaterialName(ent, layer, ref materialName);
                MaterialName = materialName;
            }

            internal static void ResolveMaterialName(Entity ent, Layer layer, ref string materialName)
            {
                // The material follows ColorMethod, not a separate method of its own. Any method
                // other than byEntity or byLayer leaves materialName unchanged, so the caller's
                // current value is kept.
                switch (ent.ColorMethod)
                {
                    case colorMethodType.byEntity:
                        materialName = ent.MaterialName;
                        break;
                    case colorMethodType.byLayer:
                        materialName = layer.MaterialName;
                        break;
                }
            }

            #endregion

            #region Clone - Assign - GfxAttributesRendered

            public override object Clone()
            {
                return new GfxAttributesRendered(this);
            }

            public override void Assign(GfxAttributes other)
            {
                base.Assign(other);

                // other must be a GfxAttributesRendered; the cast throws for any other attributes
                // type.
                MaterialName = ((GfxAttributesRendered)other).MaterialName;
            }

            #endregion

            #region Material

            internal Material GetRenderMaterial(MaterialKeyedCollection materials, Material defaultMaterial)
            {
                // This has no block reference selection state, environment or entity, so no
                // selection-dependent material can be returned.
                return GetMaterial(materials, MaterialName, Color, defaultMaterial, false, null, null);
            }

            internal Material GetRenderMaterial(MaterialKeyedCollection materials, Material defaultMaterial, bool isBlockReferenceSelected, Environment env, Entity ent)
            {
                return GetMaterial(materials, MaterialName, Color, defaultMaterial, isBlockReferenceSelected, env, ent);
            }

            internal bool IsRenderTransparent(MaterialKeyedCollection materials, Material defaultMaterial, bool isBlockReferenceSelected, Environment env, Entity ent)
            {
                // This resolves the material a second time, so it matches what GetRenderMaterial
                // returns for the same arguments.
                return GetMaterial(materials, MaterialName, Color, defaultMaterial, isBlockReferenceSelected, env, ent).IsTransparent();
            }

            /// <summary>
            /// The material of the entity as a workspace draws it, gray when <paramref name="forceGray"/>.
            /// </summary>
            internal Material GetMaterial(MaterialKeyedCollection materials, Material defaultMaterial, bool forceGray, IWorkspaceInternal workspace, Entity ent, bool forBlending = false)
            {
                return GetMaterial(materials, MaterialName, Color, defaultMaterial, forceGray, workspace, ent, forBlending);
            }

            internal bool IsMaterialTransparent(MaterialKeyedCollection materials, Material defaultMaterial, bool forceGray, IWorkspaceInternal workspace, Entity ent, bool forBlending)
            {
                return GetMaterial(materials, defaultMaterial, forceGray, workspace, ent, forBlending).IsTransparent();
            }

            #endregion
        }

        #endregion

        #region Wire GfxAttributes

        public class GfxAttributesWire : GfxAttributesColor
        {
            #region Constructors

            public GfxAttributesWire()
            { }

            public GfxAttributesWire(GfxAttributesWire other)
            {
                Init(other);
            }

            public GfxAttributesWire(Color defaultColor, LayerKeyedCollection layers)
            {
                Init(defaultColor, layers);
            }

            [Obsolete("Use the constructor with the default color instead.")]
            public GfxAttributesWire(LayerKeyedCollection layers) : this(Color.Black, layers) { }

            #endregion

            #region Init

            protected internal void Init(GfxAttributesWire other)
            {
                base.Init(other);

                LineWeight = other.LineWeight;
                LineTypeName = other.LineTypeName;
            }

            protected internal override void Init(Color defaultColor, LayerKeyedCollection layers)
            {
                base.Init(defaultColor, layers);

                // The defaults are a weight of 1 and no line type name until ApplyEntityColor
                // resolves them.
                LineWeight = 1;
                LineTypeName = String.Empty;
            }

            #endregion

            #region InitAttributes Overrides

            internal override void ApplyEntityColor(Entity ent, Layer layer, MaterialKeyedCollection materials)
            {
                base.ApplyEntityColor(ent, layer, materials);

                // Line weight and line type each follow their own method. Any method other than
                // byEntity or byLayer keeps the value already held.
                switch (ent.LineWeightMethod)
                {
                    case colorMethodType.byEntity:
                        LineWeight = ent.LineWeight;
                        break;
                    case colorMethodType.byLayer:
                        LineWeight = layer.LineWeight;
                        break;
                }
                switch (ent.LineTypeMethod)
                {
                    case colorMethodType.byEntity:
                        LineTypeName = ent.LineTypeName;
                        break;
                    case colorMethodType.byLayer:
                        LineTypeName = layer.LineTypeName;
                        break;
                }
            }

            /// <summary>
            /// This resolves only colour and line weight, without the base step. Line type and
            /// material keep their previous values.
            /// </summary>
            internal void ApplyLayerAttributes(Entity ent, Layer layer)
            {
                switch (ent.ColorMethod)
                {
                    case colorMethodType.byEntity:
                        Color = ent.Color;
                        break;
                    case colorMethodType.byLayer:
                        Color = layer.Color;
                        break;
                }
                switch (ent.LineWeightMethod)
                {
                    case colorMethodType.byEntity:
                        LineWeight = ent.LineWeight;
                        break;
                    case colorMethodType.byLayer:
                        LineWeight = layer.LineWeight;
                        break;
                }
            }

            #endregion

            #region Clone - Assign

            public override object Clone()
            {
                return new GfxAttributesWire(this);
            }

            public override void Assign(GfxAttributes other)
            {
                base.Assign(other);

                // other must be a GfxAttributesWire; the cast throws otherwise.
                GfxAttributesWire other2 = (GfxAttributesWire)other;

                LineWeight = other2.LineWeight;
                LineTypeName = other2.LineTypeName;
            }

            public void AssignColorAndLineWeight(GfxAttributes other)
            {
                // LineTypeName is deliberately left untouched. Only the base attributes and
                // LineWeight are copied.
                base.Assign(other);

                GfxAttributesWire other2 = (GfxAttributesWire)other;

                LineWeight = other2.LineWeight;
            }

            #endregion
        }

        #endregion

        #region OpenBlockData

        [Serializable]
        internal sealed class OpenBlockData : IDisposable
        {
            public Block Block;
            public Stack<CurrentBlockRefData> CurrentBlockReferencesData;
            public Camera Camera;

            public OpenBlockData(Block block)
            {
                Block = block;
                CurrentBlockReferencesData = new Stack<CurrentBlockRefData>();
            }

            public void Dispose()
            {
                // The camera is the only thing owned here. Block and the reference stack are left
                // to their owners, and Camera may still be null.
                Camera?.Dispose();
            }
        }

        /// <summary>
        /// Discards every open level and opens the root block as the only one.
        /// </summary>
        internal void ResetToRootBlock()
        {
            if (OpenBlocks == null)
                OpenBlocks = new Stack<OpenBlockData>();
            while (OpenBlocks.Count > 0)
                OpenBlocks.Pop().Dispose();
            OpenBlocks.Push(new OpenBlockData(RootBlock));
            CurrentBlockReference = null;
            blockTransformation = null;
        }

        /// <summary>
        /// Leaves every current block reference of the open block, innermost first.
        /// </summary>
        internal void ClearCurrentBlockReferences(bool updateBoundingBox)
        {
            var currentBlockReferences = OpenBlocks.Peek().CurrentBlockReferencesData;
            while (currentBlockReferences.Count > 0)
                currentBlockReferences.Pop().Dispose();

            CurrentBlockReference = null;
            blockTransformation = null;

            if (updateBoundingBox)
                UpdateBoundingBox();
        }

        /// <summary>
        /// Closes every open block down to the root, leaving the current block references of each
        /// level and going back to the camera of the level below. With clearRoot the root level is
        /// discarded too; clearing the blocks opens a new one.
        /// </summary>
        private void FreeGraphicsResources(bool updateBoundingBox, bool clearRoot)
        {
            if (OpenBlocks != null)
            {
                while (OpenBlocks.Count > 1)
                {
                    ClearCurrentBlockReferences(false);
                    OpenBlocks.Pop().Dispose();
                    // The camera of a level is null until the level is left once.
                    if (OpenBlocks.Peek().Camera != null && viewports.Count > 0)
                        GetActiveViewport().RestoreView(OpenBlocks.Peek().Camera);
                }

                if (OpenBlocks.Count == 1)
                {
                    ClearCurrentBlockReferences(false);
                    if (clearRoot)
                        OpenBlocks.Pop().Dispose();
                }
            }

            if (updateBoundingBox)
                UpdateBoundingBox();
        }

        /// <summary>
        /// Disposes the simplified entities drawn while the camera moves and the entity snapshot.
        /// </summary>
        private void ResetInternalState()
        {
            if (HighlightedEntities != null)
            {
                foreach (Entity ent in HighlightedEntities)
                    ent.Dispose();

                HighlightedEntities = null;
            }

            if (EntityArray != null)
            {
                foreach (Entity ent in EntityArray)
                    ent.Dispose();

                EntityArray = new Entity[0];
            }
        }

        #endregion


        #region BeforeSelectionChangedEventArgs and SelectionChangedEventArgs

        private sealed class RenderContext
        {
            public Camera camera;
            public Environment environment;
            public object state;
        }

        public class SelectionChangedEventArgs : EventArgs
        {
            #region Properties

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Environment env;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private List<SelectedItem> addedItems;
            public List<SelectedItem> AddedItems
            {
                get { return addedItems; }
                set { addedItems = value; }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private List<SelectedItem> removedItems;
            public List<SelectedItem> RemovedItems
            {
                get { return removedItems; }
                set { removedItems = value; }
            }

            #endregion

            #region Constructors

            public SelectionChangedEventArgs(Environment env)
            {
                AddedItems = new List<SelectedItem>();
                RemovedItems = new List<SelectedItem>();

                this.env = env;
            }

            /// <summary>
            /// Initializes the instance of the SelectionChangedEventArgs class.
            /// </summary>
            /// <param name="added">A list of items that were added to selection (by index).</param>
            /// <param name="removed">A list of items that were removed from selection (by index).</param>
            public SelectionChangedEventArgs(int[] added, int[] removed, Environment env) : this(env)
            {
                // The indexes must be valid in env.Entities when the constructor runs. The items
                // built here have no parents.
                AddedItems = new List<SelectedItem>();
                RemovedItems = new List<SelectedItem>();

                if (added != null)
                {
                    for (int i = 0; i < added.Length; i++)
                        AddedItems.Add(new SelectedItem(env.Entities[added[i]]));
                }

                if (removed != null)
                {
                    for (int i = 0; i < removed.Length; i++)
                        RemovedItems.Add(new SelectedItem(env.Entities[removed[i]]));
                }
            }

            public SelectionChangedEventArgs(SelectedItem[] added, SelectedItem[] removed, Environment env) : this(env)
            {
                // Null arrays leave the list empty. The items are added as-is, not copied.
                if (added != null)
                    AddedItems.AddRange(added);

                if (removed != null)
                    RemovedItems.AddRange(removed);
            }

            #endregion

            /// <summary>
            /// A list of items that were added to selection (by caching the index).
            /// </summary>
            [Obsolete("Use AddedItems instead.")]
            public int[] Added
            {
                get
                {
                    // This is recomputed on every read against the current env.Entities by
                    // reference search. Nested items and entities removed since then are left out.
                    return SelectedItem.GetEntityIndices(AddedItems, env.Entities).ToArray();
                }
            }

            /// <summary>
            /// A list of items that were removed from selection (by caching the index).
            /// </summary>
            [Obsolete("Use RemovedItems instead.")]
            public int[] Removed
            {
                get
                {
                    return SelectedItem.GetEntityIndices(RemovedItems, env.Entities).ToArray();
                }
            }

            /// <summary>
            /// Clears this instance, removing all items in added and removed lists.
            /// </summary>
            public void Clear()
            {
                AddedItems.Clear();
                RemovedItems.Clear();
            }

            internal void SetItems(IList<SelectedItem> added, IList<SelectedItem> removed)
            {
                // The list instances are kept and refilled, so code holding AddedItems or
                // RemovedItems sees the new contents. Neither argument may be null, since AddRange
                // rejects null.
                Clear();

                AddedItems.AddRange(added);
                RemovedItems.AddRange(removed);
            }
        }

        #endregion

        #region AssemblySelectionType

        public enum assemblySelectionType
        {
            Branch = 0,
            Leaf = 1,
        }

        #endregion

        public delegate void drawCallback<T>(T myParams) where T : DrawEntitiesParams;
        public delegate void drawForSelectionCallback<T>(DrawForSelectionParams<T> myParams) where T : Entity;
        internal delegate void DrawSceneCompletedCallback(DrawSceneParams data);
        internal delegate void DrawSceneCallback(DrawSceneParams data);
        internal delegate void ReleaseAction();
        public delegate void DrawForSelectionEntityDelegate(Entity ent, GfxDrawForSelectionParams data);
        internal delegate void DrawSceneState(DrawParams data, Entity ent, GfxAttributesWire attributes);
        public delegate void DrawTransparentEntityRenderedDelegate(RenderParams gfxData, Entity ent, GfxAttributesWire attributes);
        internal delegate void DrawEntityCallback(DrawParams data, Entity ent, bool flag, GfxAttributesWire attributes);
        internal delegate void FastDrawContext(ShaderParameters shaderParameters, DrawParams data, entityNatureType entityNature, Color color, Material material, bool flag, Color secondColor, bool secondFlag);

        #region Events

        #region DrawCelled region

        #region CameraMoveEventArgs

        /// <param name="sender">The source of the event (an Environment object).</param>
        /// <param name="e">An CameraMoveEventArgs that contains the event data.</param>
        public delegate void CameraMoveEventHandler(object sender, CameraMoveEventArgs e);

        #endregion

        #region ViewChangedEventArgs

        /// <summary>
        /// Represents the method that will handle the View direction changed event.
        /// </summary>
        /// <param name="sender">The source of the event (an Environment object).</param>
        /// <param name="e">An ViewChangedEventArgs that contains the event data.</param>
        public delegate void ViewChangedEventHandler(object sender, ViewChangedEventArgs e);

        /// <summary>
        /// This derives from HandledEventArgs, so a handler can set Handled on the view change.
        /// </summary>
        public class ViewChangedEventArgs : HandledEventArgs
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private viewType currentViewType;

            public ViewChangedEventArgs(viewType viewType)
            {
                currentViewType = viewType;
            }

            public viewType ViewType
            {
                get { return currentViewType; }
            }
        }

        #endregion

        /// <summary>
        /// Represents the method that will handle the Navigation timer event.
        /// </summary>
        /// <param name="sender">The source of the event (an Environment object).</param>
        /// <param name="e">An EventArgs that contains the event data.</param>
        public delegate void NavigationTimerHandler(object sender, EventArgs e);

        #region SelectionChangedEventArgs

        /// <summary>
        /// Represents the method that will handle the entity selection changed event.
        /// </summary>
        /// <param name="sender">The source of the event (an Environment object).</param>
        /// <param name="e">An SelectedItems that contains the event data.</param>
        public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

        #endregion

        #region ErrorOccured

        /// <param name="sender">The source of the event (an Environment object).</param>
        /// <param name="args">An ErrorOccurredEventArgs that contains the event data.</param>
        public delegate void ErrorEventHandler(object sender, ErrorOccurredEventArgs args);

        #endregion

        #region DesignTimeFunc

        public delegate void DesignTimeFuncHandler();

        #endregion

        #endregion

        #region WorkCompleted, WorkFailed, WorkCancelled, ProgressChanged

        public delegate void WorkCompletedEventHandler(object sender, WorkCompletedEventArgs e);
        public delegate void WorkFailedEventHandler(object sender, WorkFailedEventArgs e);
        public delegate void WorkCancelledEventHandler(object sender, WorkUnitEventArgs e);

        /// <summary>
        /// Represents the method that will handle the progress change notification events.
        /// </summary>
        /// <param name="sender">The source of the event (an Environment object).</param>
        /// <param name="e">An ProgressChangedEventArgs that contains the event data.</param>
        public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);

        #endregion

        #endregion

        #region Other stuff

        /// <summary>
        /// The position of the scene displayed to the left or right eye, or both.
        /// </summary>
        public enum CameraEyePosType
        {
            /// <summary>
            /// Left eye position
            /// </summary>
            Left,

            /// <summary>
            /// Right eye position
            /// </summary>
            Right,

            /// <summary>
            /// Center eye position
            /// </summary>
            Center,

            /// <summary>
            /// Center eye position, with the view seen from the front top, as the screen-space
            /// overlays (origin symbols, selection overlay) are lit.
            /// </summary>
            FrontTop,

            /// <summary>
            /// The real camera position, or the temporary one while a rotation is going on.
            /// </summary>
            RealCameraOrAnotherLocationIfTemporalRotationIsActualized,

            /// <summary>
            /// The eye position the camera already has
            /// </summary>
            Keep
        }

        public delegate void BoundingBoxChangedHandler(object sender);

        #endregion
    }
}
