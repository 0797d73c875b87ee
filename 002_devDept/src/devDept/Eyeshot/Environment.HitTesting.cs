/*
 * Finds, draws and picks entities for selection, and converts points between screen and world
 * space, using the active viewport. Region tests keep the indices of entities from the selection
 * source list that lie fully inside a screen rectangle or polygon. DrawForSelectionPass sets up
 * the viewport and render state, chooses a per-entity callback for the pass and display mode, and
 * hands one DrawForSelectionParams to one of three entity walkers. Each walker calls
 * PropagateAttributesAndProcessBlockReferenceForSelection, which gives an entity the false colour
 * for data.FalseColorIndex, records it in IdItemsMap, and recurses into block references with the
 * same walker. Vertex searches scan visible entities with a shared finder that keeps the running
 * minimum squared distance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Point = System.Drawing.Point;

namespace devDept.Eyeshot
{

    public abstract partial class Environment : EnvironmentBase
    {

        /// <summary>
        /// Returns indices into GetSelectionSourceEntities of entities wholly inside the frustum
        /// built from the screen rectangle. An entity that only crosses the rectangle fails
        /// AllVerticesInFrustum and is left out. With onlyFirst the array holds at most one index,
        /// the first hit in list order. An empty source list gives an empty array.
        /// </summary>
        private int[] FindEntitiesInFrustum(Rectangle rect, bool onlyFirst)
        {
            List<int> visibleIndices = new List<int>();

            #region < FrustumParams >

            Viewport activeViewport = GetActiveViewport();
            PlaneEquation[] frustum = activeViewport.CreateFrustumFromScreenRectangle(rect, out Segment3D[] frustumLines);
            IList<Entity> entList = GetSelectionSourceEntities();

            FrustumParams frustumParams = new FrustumParams(frustum, null, displayType.Wireframe, 0f, null, MaxPatternRepetitions, this, GetSelectionTransformation());

            // Culling is asked for with simplify false, so it depends only on the viewport's
            // SmallSizeStill and the turbo settings. While SmallParams stays null, the IsSmall
            // test is skipped for every entity.
            if (IsSmallObjectCullingEnabled(false))
            {
                frustumParams.SmallParams = new IsSmallParams(activeViewport);
            }

            #endregion

            #region < Evaluate Visible Indices >

            for ( int i = 0; i < entList.Count; i++ )
            {
                Entity entity = entList[i];

                // The conditions short-circuit. AllVerticesInFrustum runs only for entities that
                // are not culled as small, are on a visible layer and already pass IsInFrustum.
                if (( frustumParams.SmallParams == null || !entity.IsSmall(frustumParams.SmallParams) ) &&
                    entity.IsOnVisibleLayer(LayerCollection) &&
                    entity.IsInFrustum(frustumParams) &&
                    entity.AllVerticesInFrustum(frustumParams))
                {
                    visibleIndices.Add(i);

                    if ( onlyFirst )
                    {
                        return visibleIndices.ToArray();
                    }
                }
            }

            return visibleIndices.ToArray();

            #endregion
        }

        /// <summary>
        /// Works like FindEntitiesInFrustum, but tests against a projected convex hull instead of
        /// frustum planes. There is no coarse frustum test first; an entity is kept only when all
        /// its vertices fall inside the polygon.
        /// </summary>
        internal int[] FindEntitiesInScreenPolygon(IList<Point2D> convexHull, IList<Segment2D> convexHullLines, int[] viewport, double[] mvpMatrix, Point2D closePoint, Point2D farPoint, bool onlyFirst)
        {
            List<int> visibleIndices = new List<int>();

            #region < ScreenPolygonParams >

            Viewport activeViewport = GetActiveViewport();
            IList<Entity> entList = GetSelectionSourceEntities();

            // The first two entries keep the default 0, so the frame starts at the viewport origin
            // and spans the active viewport's width and height.
            int[] viewFrame = new int[4];
            viewFrame[2] = activeViewport.Size.Width;
            viewFrame[3] = activeViewport.Size.Height;

            ScreenPolygonParams screenPolygonParams = new ScreenPolygonParams(viewFrame, mvpMatrix, convexHull, convexHullLines, closePoint, farPoint, activeViewport.inverseWorldToScreenMatrix, activeViewport.projectionMatrix, this, GetSelectionTransformation());

            if (IsSmallObjectCullingEnabled(false))
            {
                screenPolygonParams.SmallParams = new IsSmallParams(activeViewport);
            }

            #endregion

            #region < Evaluate Visible Indices >

            for ( int i = 0; i < entList.Count; i++ )
            {
                Entity entity = entList[i];

                if (( screenPolygonParams.SmallParams == null || !entity.IsSmall(screenPolygonParams.SmallParams) ) && 
                    entity.IsOnVisibleLayer(LayerCollection) &&
                    entity.AllVerticesInScreenPolygon(screenPolygonParams))
                {

                    visibleIndices.Add(i);

                    if ( onlyFirst )
                    {
                        return visibleIndices.ToArray();
                    }
                }
            }

            return ( visibleIndices.ToArray() );

            #endregion

        }

        /// <summary>
        /// Renders the entity list off-screen in flat false colours for one selection pass. It
        /// returns through idItemsMap the map from colour index to selected item, which the pick
        /// code can use to turn a read-back colour into an item. Render state set here is reset
        /// before EndDrawForSelection.
        /// </summary>
        private void DrawForSelectionPass<T>(Viewport activeViewport, IList<T> entList, displayType currentDisplayMode, SelectionPass selectionAction, ref Dictionary<int, SelectedItem> idItemsMap, bool selectableOnly, bool contourSelectable, bool leafSelection) where T : Entity
        {
            renderContext.BeginDrawForSelection();

            #region < Draw Entities for Selection >

            DrawForSelectionEntityDelegate del;

            // setup viewport
            ShaderParameters sp = new ShaderParameters(renderContext)
            {
                ViewFrame = activeViewport.GetViewFrame(),
                Camera = activeViewport.Camera,
                ShadowMode = RenderedSettings.ShadowMode,
                ShadowQuality = RenderedSettings.RealisticShadowQuality
            };
            SetupViewportForSelection(selectionAction, activeViewport, sp);

            // set render states
            renderContext.SetLighting(false);
            renderContext.ClearColor(Color.White);
            // The three store passes are the window, box and visible-window selections. They draw
            // against existing depth instead of clearing it, and they switch the camera to the
            // vector projection around the draw.
            bool highlightAndStore = selectionAction == SelectionPass.SelectVisibleByWindow || selectionAction == SelectionPass.SelectVisibleByBox || selectionAction == SelectionPass.SelectByWindow;

            renderContext.SetState(depthStencilStateType.DepthTestPass_StencilOpKeep);
            // Depth is cleared only when this is not a store pass. The store passes keep the depth
            // already in the buffer and test against it.
            renderContext.ClearDepthStencil(!highlightAndStore, true, 0);

            #region < Compute visibility for stop at mesh selection >

            ComputeEntitiesVisibilityParams<T> cevParamsT;

            // vi stays 0 and is only passed as the first argument of DrawLabelsForSelection.
            int vi = 0;

            #endregion

            renderContext.SetShader(shaderType.PhongNoColor, null, false);

            // Picking and the store passes count as needed for selection. Only these passes get
            // the polygon stencil, the clipping planes and, in wireframe, cull-none solid fill.
            bool neededForSelection = selectionAction == SelectionPass.EntityPick || highlightAndStore;

            // The crossing-polyline stencil created here is destroyed after the draw, whenever the
            // current action is polygon selection.
            if (currentAction == actionType.SelectVisibleByPolygon && neededForSelection)
                polygonSelector.SetupCrossingPolylineStencil(renderContext, activeViewport.Size, highlightAndStore);


            if (neededForSelection)
                renderContext.ProcessClippingPlanes(ClippingPlanes, true);
            else
                renderContext.DisableClipPlanes();

            if (currentDisplayMode == displayType.Wireframe && neededForSelection)
                renderContext.SetState(rasterizerStateType.CullNoneSolidFill);
            else
                UpdateRasterizerState(GetDisplayModeSettings(activeViewport.DisplayMode), false);

            // Labels are drawn with the default depth-stencil state, and the result map comes
            // straight from the viewport. The keep state is then restored, and none of the entity
            // walkers run.
            if (selectionAction == SelectionPass.LabelSelection)
            {
                renderContext.SetState(default(depthStencilStateType));
                idItemsMap = activeViewport.DrawLabelsForSelection(vi, selectableOnly);
                renderContext.SetState(depthStencilStateType.DepthTestPass_StencilOpKeep);
            }
            else
            {
                // When the polygon stencil is active, its depth-stencil state is left as
                // SetupCrossingPolylineStencil set it. Otherwise store passes test less-or-equal
                // and replace stencil without writing depth, and other passes use the keep state.
                if (currentAction != actionType.SelectVisibleByPolygon || !neededForSelection)
                    renderContext.SetState(highlightAndStore ? depthStencilStateType.DepthTestLessEqualPass_StencilOpReplace_DepthWriteMaskZero : depthStencilStateType.DepthTestPass_StencilOpKeep);

                // Only the pick pass computes visibility for this viewport first.
                // contourSelectable chooses between the entity-based and the viewport-based
                // computation.
                if (selectionAction == SelectionPass.EntityPick)
                {
                    cevParamsT = GetComputeEntitiesVisibilityParams(GetViewportIndex(activeViewport), entList);

                    if (contourSelectable)
                        ComputeEntitiesVisibility(cevParamsT, false);
                    else
                        ComputeVisibilityByViewport(cevParamsT, false);
                }

                if (selectionAction == SelectionPass.SelectByWindow)
                    SetupPointRendering(activeViewport);

                // The wireframe colour starts as white, the same as the clear colour. Only
                // SetColorDrawForSelection later gives an item a colour that can be told apart
                // from the background.
                renderContext.SetColorWireframe(Color.White, false);

                var myParams = new DrawForSelectionParams<T>(
                    this,
                    activeViewport,
                    SelectionLineWeightScaleFactor,
                    entList,
                    new GfxAttributesWire(Layers),
                    sp,
                    new Identity(),
                    null,
                    selectableOnly,
                    leafSelection,
                    highlightAndStore);

                // IsSmallParams is set only when culling is on. A null value makes the
                // DrawForSelection walker skip the small-entity test.
                if (IsSmallObjectCullingEnabled(false))
                {
                    myParams.isSmallParams = new IsSmallParams(activeViewport);
                }

                // When SelectableOnly is set, the walkers reject entities on locked layers.
                // Unlocking layer 0 for passes not needed for selection lets its entities be
                // drawn; the saved lock state is put back after the draw.
                bool lockLayer0 = Layers[0].Locked;

                if (!neededForSelection)
                    Layers[0].Locked = false;

                // Forcing shaded mode means label, lasso and manipulator passes never take the
                // wireframe callbacks below.
                if (selectionAction == SelectionPass.LabelSelection || selectionAction == SelectionPass.SelectVisibleByLasso || selectionAction == SelectionPass.ManipulatorSelection)
                    currentDisplayMode = displayType.Shaded;

                // The store passes draw with the selection projection, switched on here and back
                // after the draw with the false argument.
                if (highlightAndStore)
                    SetCameraProjection(activeViewport.Camera, true);

                // Wireframe has no case for box selection, so SelectVisibleByBox falls to the
                // wireframe callback here. It uses the faces callback only in shaded modes.
                if (currentDisplayMode == displayType.Wireframe)
                {
                    switch (selectionAction)
                    {
                        case SelectionPass.SelectVisibleByWindow:
                            del = DrawForSelectionEdgesCallback;
                            break;
                        case SelectionPass.SelectByWindow:
                            // Shaders are locked so the vertex callback keeps the current shader.
                            // They are unlocked after the draw for every non-label pass.
                            renderContext.LockShaders(true);
                            del = DrawForSelectionVerticesCallback;
                            break;
                        default:
                            del = DrawForSelectionWireframeCallback;
                            break;
                    }

                    myParams.GfxParams.Isocurves = RenderedSettings.ShowInternalWires;
                    myParams.selectionCallback = del;
                    // In wireframe, every pass goes through the DrawShadedForSelection walker,
                    // whatever the callback.
                    DrawShadedForSelection(myParams);
                }
                else
                {
                    switch (selectionAction)
                    {
                        case SelectionPass.SelectVisibleByBox:
                            del = DrawForSelectionFacesCallback;
                            break;
                        case SelectionPass.SelectVisibleByWindow:
                            del = DrawForSelectionEdgesCallback;
                            break;
                        case SelectionPass.SelectByWindow:
                            {
                                del = DrawForSelectionVerticesCallback;
                                renderContext.LockShaders(true);
                                break;
                            }
                        default:
                            del = DrawForSelectionCallback;
                            break;
                    }

                    myParams.selectionCallback = del;

                    // The plain walker is used for internal selection, when there is no
                    // ParentStack or it is empty, and for passes not needed for selection.
                    // Otherwise ownerSelectionFlag makes colours be assigned at the depth of the
                    // current ParentStack, and the map-ids walker runs.
                    if (((GfxDrawForSelectionParams) (object) myParams.GfxParams).InternalSelection || ParentStack == null || ParentStack.Count == 0 || !neededForSelection)
                    {
                        DrawForSelection(myParams);
                    }
                    else
                    {
                        renderContext.SetColorWireframe(Color.White, false);
                        myParams.ownerSelectionFlag = true;
                        DrawForSelectionAndMapIds(myParams);
                    }
                }

                if (highlightAndStore)
                    SetCameraProjection(activeViewport.Camera, false);

                Layers[0].Locked = lockLayer0;
                // The map is read back from the graphics params after the draw. This is the
                // dictionary that SetColorDrawForSelectionAndUpdateIdItemsMap filled during the
                // walk.
                idItemsMap = ((GfxDrawForSelectionParams) (object) myParams.GfxParams).IdItemsMap;

                renderContext.LockShaders(false);
            }

            #endregion

            if (currentAction == actionType.SelectVisibleByPolygon)
                polygonSelector.DestroyCrossingPolylineStencil(renderContext);

            // reset stuff      
            renderContext.DisableClipPlanes();
            renderContext.UpdateConstantBufferPerFrame(null);

            // Every pass except a plain pick marks the camera's z-buffer data dirty.
            if (selectionAction != SelectionPass.EntityPick)
                activeViewport.Camera.ZBufferData.Dirty = true;

            renderContext.EndDrawForSelection();
        }

        /// <summary>
        /// Entities too small on screen are skipped only in still frames (not simplified), when
        /// the active viewport sets a small size and turbo mode is off.
        /// </summary>
        internal bool IsSmallObjectCullingEnabled(bool simplify)
        {
            // Example: with SmallSizeStill 0, or simplify true, or turbo enabled, the result is
            // false. With SmallSizeStill 5, simplify false and no turbo settings, it is true.
            return GetActiveViewport().SmallSizeStill > 0 && !simplify && (turboSettings == null || !turboSettings.Enabled);
        }

        /// <summary>
        /// Gathers everything the visibility computation reads into one object: viewport index, the
        /// scene bounding box, the list, the entity box limits, layers and whether an animation is
        /// running.
        /// </summary>
        protected Environment.ComputeEntitiesVisibilityParams<T> GetComputeEntitiesVisibilityParams<T>(int viewportIndex, IList<T> entList) where T : Entity
        {
            return new ComputeEntitiesVisibilityParams<T>()
            {
                viewportIndex = viewportIndex,
                boundingBox = BoundingBox,
                entities = entList,
                entityGlobalMin = Entities.BoxMin,
                entityGlobalMax = Entities.BoxMax,
                layers = LayerCollection,
                animating = IsAnimating
            };
        }

        /// <summary>
        /// Sets the viewport matrix and model-view-projection for the viewport first, then adds
        /// what each pass needs. Lasso passes draw the lasso through MouseHelper when there is one.
        /// Picking and window or box passes set the camera projection. Manipulator passes draw the
        /// manipulator for selection, and label passes set label matrices.
        /// </summary>
        private void SetupViewportForSelection(SelectionPass selectionAction, Viewport activeViewport, ShaderParameters sp)
        {
            activeViewport.SetViewportMatrix(ClientRectangle, renderContext, true);

            // gets viewframe (and stores it internally for other executions this loop) before computing modelview and actually changing state
            int[] viewFrame = activeViewport.GetViewFrame();

            // setup viewport
            activeViewport.SetupModelViewProjection(viewFrame);

            // setup matrices and draw
            switch (selectionAction)
            {
                case SelectionPass.SelectVisibleByLasso:
                    if (activeViewport.MouseHelper != null)
                    {
                        activeViewport.MouseHelper.DrawLasso(new DrawSceneParams()
                        {
                            Viewport = activeViewport,
                            RenderContext = renderContext
                        }, false, false);
                    }
                    break;

                case SelectionPass.SelectVisibleByBox:
                case SelectionPass.SelectVisibleByWindow:
                case SelectionPass.SelectByWindow:
                case SelectionPass.EntityPick:
                    activeViewport.Camera.SetupModelViewProjection(RectangleF.Empty, true, false, false, CameraEyePosType.Center, true);
                    break;

                case SelectionPass.ManipulatorSelection:
                    manipulationGuard.UpdateScreenToWorld(activeViewport, viewFrame);
                    var drawSceneParams = new devDept.Eyeshot.Control.Workspace.DrawSceneParams()
                    {
                        Viewport = activeViewport,
                        DrawScale = 1f,
                        CameraEyePos = CameraEyePosType.Center,
                        RenderContext = renderContext
                    };
                    manipulationGuard.SetupDrawSceneParams(drawSceneParams, false);
                    manipulationGuard.DrawForSelection(drawSceneParams, false, false);
                    break;

                case SelectionPass.LabelSelection:
                    activeViewport.SetupLabelSelectionMatrices(ClientRectangle);
                    break;
            }
        }

        #region DrawForSelection

        /// <summary>
        /// Colours the next draw with the current FalseColorIndex and maps that index to the item.
        /// partIndex -1 stores a plain SelectedItem. Any other value builds a T with the part and
        /// shell indices. Dictionary.Add throws on a key already present, so FalseColorIndex must
        /// move on before the next item is recorded. While colouring is suspended, neither the
        /// colour nor the map changes.
        /// </summary>
        public void SetColorDrawForSelectionAndUpdateIdItemsMap<T>(GfxDrawForSelectionParams data, ISelectableItem item, int partIndex = -1, int shellIndex = -1) where T : SelectedItem, new()
        {
            SetColorDrawForSelection(data.FalseColorIndex);

            if (!SuspendSetColorForSelection)
            {
                if (partIndex == -1)
                {
                    data.IdItemsMap.Add(data.FalseColorIndex, new SelectedItem(data.Parents, item));
                }
                else
                {
                    T t = new T();
                    t.Init(data.Parents, item, partIndex, shellIndex, -1, null);
                    data.IdItemsMap.Add(data.FalseColorIndex, t);
                }
            }
        }

        public void SetColorDrawForSelection(int currentEntityId)
        {
            if (!SuspendSetColorForSelection)
            {
                // The entity id is turned into the red, green and blue bytes the selection
                // read-back uses, and that colour is set as the wireframe colour.
                renderContext.GetRGBForSelection(currentEntityId, out byte red, out byte green, out byte blue);

                renderContext.SetColorWireframe(System.Drawing.Color.FromArgb(red, green, blue), false);
            }
        }

        /// <summary>
        /// While true, both colour-setting methods do nothing, so drawing goes on in whatever
        /// colour is current.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SuspendSetColorForSelection
        {
            get => suspendSelectionColor;
            set
            {
                suspendSelectionColor = value;
            }
        }

        /// <summary>
        /// Switches the camera to the projection the store passes draw with, and back to the
        /// normal one.
        /// </summary>
        private void SetCameraProjection(Camera camera, bool selected)
        {
            camera.SetProjectionMatrixType(selected ? Camera.projectionMatrixType.Vector : Camera.projectionMatrixType.Normal);
        }

        /// <summary>
        /// The index the selection pass starts at: inside a vector view of a drawing that is out of
        /// scope, its first hdlCount entities (the hidden-line handles) are skipped; otherwise 0.
        /// </summary>
        private static int GetStartIndex<T>(DrawForSelectionParams<T> myParams) where T : Entity
        {
            if (myParams.Environment is Drawings && myParams.GfxParams.Parents.Count > 0)
            {
                VectorView vector = myParams.GfxParams.Parents.Peek() as VectorView;
                if (vector != null && !vector.inScope)
                    return vector.hdlCount;
            }

            return 0;
        }

        /// <summary>
        /// Walks the list from GetStartIndex and draws each entity that passes the selectability,
        /// small-size and visibility checks through the pass callback. Block references recurse
        /// through this same method. Entities that leave the loop through continue (placeholders,
        /// small entities and entities for which the propagation step returned false) do not
        /// advance FalseColorIndex in this loop.
        /// </summary>
        protected virtual void DrawForSelection<T>(DrawForSelectionParams<T> myParams) where T : Entity
        {
            Entity ent;

            // A copy of the incoming attributes is kept so each entity starts from the same
            // attributes; the propagation step assigns them back before every entity.
            GfxAttributesWire originalAttributes = (GfxAttributesWire) myParams.GfxParams.Attributes.Clone();

            GfxDrawForSelectionParams data = (GfxDrawForSelectionParams) (object) myParams.GfxParams;

            Stack<BlockReference> fullParents = GetSelectionParents(data);
            Stack<BlockReference> parents = PrepareBlockList(data);
            for ( int i = GetStartIndex(myParams); i < myParams.entList.Count; i++ )
            {
                ent = myParams.entList[i];

                if (ent is BlockReference b && b.BlockName.StartsWith(EyeshotReservedBlockNames.currentBlockReferenceEntityPlaceholder))
                {
                    continue;
                }

                #region Check Entity Visibility

                // With SelectableOnly false every entity reaches the visibility test. Otherwise it
                // must be selectable under its parents and its layer must not be locked. A
                // rejected entity marks the z-buffer data dirty instead of being drawn.
                if ( !myParams.SelectableOnly ||
                    ( ent.GetSelectability(fullParents) && !LayerCollection.GetLayerOrDefault(ent.LayerName).Locked ) )
                {

                    if ( myParams.isSmallParams != null && ent.IsSmall(myParams.isSmallParams) )
                    {
                        continue;
                    }

                    if (ent.IsVisibleAndInFrustum(parents, Layers, AttributeReferenceVisibilityMode))
                    {
                        if (!PropagateAttributesAndProcessBlockReferenceForSelection(myParams, ent, originalAttributes, DrawForSelection))
                        {
                            continue;
                        }

                        myParams.selectionCallback(ent, data);
                    }
                }
                else
                {
                    myParams.GfxParams.Viewport.Camera.ZBufferData.Dirty = true;
                }

                // The colour index moves on only for non-internal selection, and only at top level
                // or in leaf selection. GroupMarker entities never use up an index, so the next
                // entity keeps the same colour id.
                if (!data.InternalSelection)
                {
                    if ( myParams.GfxParams.Parents.Count == 0 || data.LeafSelection)
                    {
                        if ( !( ent is GroupMarker ) )
                            data.FalseColorIndex++;
                    }
                }

                #endregion Check Entity Visibility
            }

            EndWireBuffer();
        }

        /// <summary>
        /// Same walk as DrawForSelection, used when colours are assigned at the ParentStack depth.
        /// Unlike DrawForSelection, it always starts at 0, does no small-entity culling, and looks
        /// the layer up with the indexer instead of GetLayerOrDefault. The index advances only once
        /// myParams.selectionItemsBuilt is set.
        /// </summary>
        private void DrawForSelectionAndMapIds<T>(DrawForSelectionParams<T> myParams) where T : Entity
        {
            Entity ent;

            GfxAttributesWire originalAttributes = (GfxAttributesWire) myParams.GfxParams.Attributes.Clone();

            GfxDrawForSelectionParams data = (GfxDrawForSelectionParams) (object) myParams.GfxParams;

            Stack<BlockReference> fullParents = GetSelectionParents(data);
            Stack<BlockReference> parents = PrepareBlockList(data);

            for ( int i = 0; i < myParams.entList.Count; i++ )
            {
                ent = myParams.entList[i];

                #region Check Entity Visibility

                if ( !myParams.SelectableOnly ||
                    ( ent.GetSelectability(fullParents) && !LayerCollection[ent.LayerName].Locked ) )
                {

                    if (ent.IsVisibleAndInFrustum(parents, Layers, AttributeReferenceVisibilityMode))
                    {
                        if (!PropagateAttributesAndProcessBlockReferenceForSelection(myParams, ent, originalAttributes, DrawForSelectionAndMapIds))
                        {
                            continue;
                        }

                        myParams.selectionCallback(ent, data);
                    }
                }
                else
                {
                    myParams.GfxParams.Viewport.Camera.ZBufferData.Dirty = true;
                }

                if (!data.InternalSelection)
                {
                    if (myParams.selectionItemsBuilt)
                    {
                        if (!(ent is GroupMarker))
                            data.FalseColorIndex++;
                    }
                }
                #endregion Check Entity Visibility
            }

            EndWireBuffer();
        }

        /// <summary>
        /// Same walk, typed on T, used for every wireframe pass. It starts at 0 and does no
        /// small-entity culling. It advances the index under the same rule as DrawForSelection.
        /// </summary>
        private void DrawShadedForSelection<T>(DrawForSelectionParams<T> myParams) where T : Entity
        {
            T ent;

            GfxAttributesWire originalAttributes = (GfxAttributesWire) myParams.GfxParams.Attributes.Clone();

            GfxDrawForSelectionParams data = (GfxDrawForSelectionParams) (object) myParams.GfxParams;

            Stack<BlockReference> fullParents = GetSelectionParents(data);
            Stack<BlockReference> parents = PrepareBlockList(data);

            for ( int i = 0; i < myParams.entList.Count; i++ )
            {
                ent = myParams.entList[i];

                #region Check Entity Visibility

                if ( !myParams.SelectableOnly ||
                    ( ent.GetSelectability(fullParents) && !LayerCollection[ent.LayerName].Locked ) )
                {

                    if (ent.IsVisibleAndInFrustum(parents, Layers, AttributeReferenceVisibilityMode))
                    {
                        if (!PropagateAttributesAndProcessBlockReferenceForSelection(myParams, ent, originalAttributes, DrawShadedForSelection))
                        {
                            continue;
                        }

                        myParams.selectionCallback(ent, data);
                    }
                }
                else
                {
                    data.Viewport.Camera.ZBufferData.Dirty = true;
                }

                if (!data.InternalSelection)
                {
                    if ( myParams.GfxParams.Parents.Count == 0 || data.LeafSelection)
                    {
                        if ( !( ent is GroupMarker ) )
                            data.FalseColorIndex++;
                    }
                }

                #endregion Check Entity Visibility
            }

            EndWireBuffer();
        }

        /// <summary>
        /// In leaf selection, selectability is checked against the full chain of parents. Otherwise
        /// the current ParentStack is used.
        /// </summary>
        private Stack<BlockReference> GetSelectionParents(GfxDrawForSelectionParams data)
        {
            if (data.LeafSelection)
            {
                return data.FullParents;
            }

            return ParentStack;
        }

        /// <summary>
        /// Returns true when the caller should draw the entity with its callback. It returns false
        /// for a block reference, which has already drawn its contents through callBack. Before
        /// that, it restores the original attributes, picks a colour-free shader by primitive type
        /// and, when the rules below hold, assigns and records the entity's false colour.
        /// </summary>
        protected virtual bool PropagateAttributesAndProcessBlockReferenceForSelection<T>(DrawForSelectionParams<T> myParams, Entity ent, GfxAttributesWire originalAttributes, drawForSelectionCallback<T> callBack) where T : Entity
        {
            //collecting attributes
            myParams.GfxParams.Attributes.Assign(originalAttributes);

            if ( ent.ShaderForStandardAttributesIsNotSet() )
            {
                renderContext.SetShader(shaderType.PhongNoColor, null, false);
            }
            else
            {
                switch ( ent.ShaderForStandardAttributes(myParams.GfxParams) )
                {
                    case shaderPrimitiveType.Point:
                        renderContext.SetShader(shaderType.PhongNoColor, null, false);
                        break;
                    case shaderPrimitiveType.Line:
                        renderContext.SetShader(shaderType.FlatNoColor, null, false);
                        break;
                    default:
                        renderContext.SetShader(shaderType.PhongMaterialsNoColor, null, false);
                        break;
                }
            }

            GfxDrawForSelectionParams data = (GfxDrawForSelectionParams) (object) myParams.GfxParams;

            if ( myParams.ownerSelectionFlag )
            {
                // In owner mode a colour is assigned only after selection items are built. In
                // non-leaf selection this happens when the walk is at the ParentStack depth; in
                // leaf selection it happens for any entity that is not a block reference.
                if ( myParams.selectionItemsBuilt && ( !data.LeafSelection && myParams.GfxParams.Parents.Count == ParentStack.Count || data.LeafSelection && !( ent is BlockReference ) ) )
                {
                    SetColorDrawForSelectionAndUpdateIdItemsMap<SelectedItem>(data, ent);
                }
            }
            else
            {
                if ( !data.InternalSelection )
                {
                    // Without owner mode, non-leaf selection colours only top-level entities.
                    // Their block contents then share the block reference's colour. Leaf selection
                    // colours each non-block entity at any depth.
                    if ( ( !data.LeafSelection && myParams.GfxParams.Parents.Count == 0 ) || ( data.LeafSelection && !( ent is BlockReference ) ) )
                    {
                        SetColorDrawForSelectionAndUpdateIdItemsMap<SelectedItem>(data, ent);
                    }
                }
            }

            if ( ent is BlockReference blockRef )
            {
                blockRef.DrawForSelection(myParams, callBack);

                return false;
            }

            // Colour and line weight are applied only to entities drawn directly, after the false
            // colour has been chosen.
            myParams.GfxParams.Attributes.ApplyEntityColor(ent, Layers.GetLayerOrDefault(ent.LayerName), Materials);
            ent.SetLineWeight(renderContext, ((GfxAttributesWire) myParams.GfxParams.Attributes).LineWeight);

            return true;
        }

        /// <summary>
        /// Runs the semi-transparent check on the lists as received, and flags the selection as
        /// dirty. Then, only when a handler is attached, it cancels items present in both lists
        /// before raising the event.
        /// </summary>
        internal void RaiseSelectionChanged(SelectionChangedEventArgs e)
        {
            ProcessSemiTransparentSelection(e);

            SelectionDirty = true;

            if ( selectionChangedHandler != null )
            {
                //if totalAction is not full of removes and we have removed items we need to check if they have been removed and then readded.
                for ( int i = 0; i < e.AddedItems.Count; i++ )
                {
                    bool removeAndReadded = false;

                    // Each added item cancels at most one equal removed item, and both are then
                    // dropped. Example: added [A, B] and removed [A, C] become added [B] and
                    // removed [C]. The handler receives the same lists, changed in place.
                    for ( int ii = 0; ii < e.RemovedItems.Count; ii++ )
                    {
                        if ( e.AddedItems[i].Equals(e.RemovedItems[ii]) )
                        {
                            e.RemovedItems.RemoveAt(ii);
                            ii--;
                            removeAndReadded = true;
                            break;
                        }
                    }

                    if ( removeAndReadded )
                    {
                        e.AddedItems.RemoveAt(i);
                        i--;
                    }
                }

                selectionChangedHandler(this, e);
            }
        }

        /// <summary>
        /// Semi-transparent entities are sorted only with accurate transparency and in a viewport
        /// that shows their colours: not wireframe, nor hidden lines drawn in a single colour.
        /// </summary>
        private bool SemiTransparencyIsActive()
        {
            // True when accurate transparency is on and at least one viewport shows colours. That
            // rules out wireframe viewports, and hidden-lines viewports that use a single colour.
            if (AccurateTransparency)
            {
                foreach (Viewport vp in viewports)
                {
                    if (vp.DisplayMode != displayType.Wireframe &&
                        (vp.DisplayMode != displayType.HiddenLines || HiddenLines.ColorMethod != hiddenLinesColorMethodType.SingleColor))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The colour the entity shows under its parents: its own, its layer's or its parent's.
        /// </summary>
        private static Color GetObjectColor(Entity entity, Stack<BlockReference> parents, LayerKeyedCollection layers, Environment environment)
        {
            return entity.GetTextColorInternal(parents, layers, null);
        }

        /// <summary>
        /// Calls ProcessSemiTransparent at most once, as soon as any added or removed entity has a
        /// colour with alpha below 255 under its parents. Non-entity items are ignored.
        /// </summary>
        private void ProcessSemiTransparentSelection(SelectionChangedEventArgs e)
        {

            if (SemiTransparencyIsActive())
            {
                foreach (SelectedItem selectedItem in e.AddedItems)
                {
                    if (selectedItem.Item is Entity entity)
                    {
                        Color color = GetObjectColor(entity, selectedItem.Parents, Layers, this);

                        if (color.A < 255)
                        {
                            ProcessSemiTransparent();
                            return;
                        }
                    }
                }

                foreach (SelectedItem selectedItem in e.RemovedItems)
                {
                    if (selectedItem.Item is Entity entity)
                    {
                        Color color = GetObjectColor(entity, selectedItem.Parents, Layers, this);

                        if (color.A < 255)
                        {
                            ProcessSemiTransparent();
                            return;
                        }
                    }
                }
            }
        }
        #endregion


        #region < Points Conversion >

        /// <summary>
        /// All conversions below go through the viewport that is active at call time. Plane
        /// overloads pass the plane's equation.
        /// </summary>
        public bool ScreenToPlane(Point mousePos, Plane plane, out Point3D intPoint)
            => ScreenToPlane(mousePos, plane.Equation, out intPoint);

        public bool ScreenToPlane(Point mousePos, PlaneEquation pe, out Point3D intPoint)
            => GetActiveViewport().ScreenToPlane(mousePos, pe, out intPoint);

        public Point3D[] ScreenToPlane(IList<Point> mousePointList, Plane plane)
            => GetActiveViewport().ScreenToPlane(mousePointList, plane.Equation);

        public Point3D[] ScreenToPlane(IList<Point> mousePointList, PlaneEquation pe)
            => GetActiveViewport().ScreenToPlane(mousePointList, pe);

        public Point3D[] ScreenToWorld(IList<Point> mousePointList)
            => GetActiveViewport().ScreenToWorld(mousePointList);

        public Point3D ScreenToWorld(Point mousePos)
            => GetActiveViewport().ScreenToWorld(mousePos);

        public Point3D WorldToScreen(Point3D point)
            => WorldToScreen(point.X, point.Y, point.Z);

        public Point3D WorldToScreen(double x, double y, double z)
            => GetActiveViewport().WorldToScreen(x, y, z);

        public Point3D[] WorldToScreen(IList<Point3D> pointList)
            => GetActiveViewport().WorldToScreen(pointList);

        #endregion

        /// <summary>
        /// typeof(Object) is the same type as the typeof(object) sentinel tested in the search
        /// loops, so no type filter applies.
        /// </summary>
        public int FindClosestVertex(Point mousePos, double maxDistance, out Point3D closest)
            => FindClosestVertex(mousePos, maxDistance, typeof(Object), out closest);

        /// <summary>
        /// The return value is the entity index from FindClosestVertexIndex. The point is read from
        /// the HitVertex that the search produced.
        /// </summary>
        public int FindClosestVertex(Point mousePos, double maxDistance, Type entType, out Point3D closest)
        {
            int retVal = this.FindClosestVertexIndex(null, mousePos, maxDistance, entType, out HitVertex vertex);
            closest = vertex.Vertex;
            return retVal;
        }

        public int FindClosestVertex(Point mousePos, double maxDistance, out int closestIndex)
            => FindClosestVertex(mousePos, maxDistance, typeof(Object), out closestIndex);

        public HitVertex FindClosestVertex(Entity entity, Point mousePos, double maxDistance)
        {
            FindClosestVertexIndex(entity, mousePos, maxDistance, typeof(Object), out HitVertex retVal);
            return retVal;
        }

        public int FindClosestVertex(Point mousePos, double maxDistance, out HitVertex closestVertex)
            => this.FindClosestVertexIndex(null, mousePos, maxDistance, typeof(Object), out closestVertex);

        public int FindClosestVertex(Point mousePos, double maxDistance, Type entType, out HitVertex closestVertex)
            => this.FindClosestVertexIndex(null, mousePos, maxDistance, entType, out closestVertex);

        public List<HitVertex> FindClosestVertices(Point mousePos, double maxDistance)
            => CollectClosestVertices(null, mousePos, maxDistance, typeof(object));

        public List<HitVertex> FindClosestVertices(Point mousePos, double maxDistance, Type entType)
            => CollectClosestVertices(null, mousePos, maxDistance, entType);

        public List<HitVertex> FindClosestVertices(Entity entity, Point mousePos, double maxDistance)
            => CollectClosestVertices(entity, mousePos, maxDistance, typeof(object));

        /// <summary>
        /// Collects vertices within maxDistance of the mouse into the finder's list. The distance
        /// is squared once here, so entities compare squared distances. A given entity is searched
        /// only when EnsureEntityInEntities accepts it. Otherwise every visible entity is searched,
        /// and its list index is passed along.
        /// </summary>
        private List<HitVertex> CollectClosestVertices(Entity entToCheck, Point mousePos, double maxDistance, Type entType)
        {
            Entity ent;
            int i;
            int count;

            Viewport activeViewport = GetActiveViewport();

            FindClosestVerticesParams closest = new FindClosestVerticesParams(null, this, entType, mousePos, maxDistance * maxDistance,
                ClientSize.Width, ClientSize.Height, activeViewport.Camera, activeViewport.GetViewFrame());            

            if ( entToCheck != null )
            {
                if ( EnsureEntityInEntities(entToCheck) )
                {
                    entToCheck.FindClosestVertices(closest, 0);
                }
            }
            else
            {
                count = this.Entities.Count;
                Stack<BlockReference> bs = new Stack<BlockReference>();

                if (entType == typeof(object))
                {
                    for (i = 0; i < count; i++)
                    {
                        ent = this.Entities[i];

                        if (ent.IsVisibleAndInFrustum(bs, Layers, AttributeReferenceVisibilityMode))
                        {
                            ent.FindClosestVertices(closest, i);
                        }
                    }
                }
                else
                {
                    for (i = 0; i < count; i++)
                    {
                        ent = this.Entities[i];

                        // The type match is exact, so subclasses of entType are skipped. Block
                        // references are always searched, because matching entities may sit inside
                        // them.
                        if (entType == ent.GetType() || (ent is BlockReference))
                        {
                            if (ent.IsVisibleAndInFrustum(bs, Layers, AttributeReferenceVisibilityMode))
                            {
                                ent.FindClosestVertices(closest, i);
                            }
                        }
                    }
                }
            }

            return closest.ClosestVertices;
        }

        /// <summary>
        /// Same search as the other overloads, but it returns the vertex's index within its entity
        /// instead of the point.
        /// </summary>
        public int FindClosestVertex(Point mousePos, double maxDistance, Type entType, out int closestIndex)
        {
            int retVal = this.FindClosestVertexIndex(null, mousePos, maxDistance, entType, out HitVertex vertex);
            closestIndex = vertex.VertexIndex;
            return retVal;
        }

        /// <summary>
        /// Returns the index of the last entity whose FindClosestVertex reported a closer
        /// vertex, or -1 when none is found. When a single entity is given, the index is 0 on a hit
        /// and closestVertex stays null on a miss.
        /// </summary>
        private int FindClosestVertexIndex(Entity entToCheck, Point mousePos, double maxDistance, Type entType, out HitVertex closestVertex)
        {
            // The finder keeps the running minimum, and an entity returns true only when it
            // improves it. entIndex therefore ends on the entity holding the closest vertex.
            // Example: hits at squared distances 9 for entity 2, 4 for entity 5 and 16 for entity
            // 7 leave entIndex 5, since entity 7 does not improve 4.
            Entity ent;
            int entIndex = -1;
            int i;
            int count;

            Viewport activeViewport = GetActiveViewport();

            FindClosestVertexParams finder = new FindClosestVertexParams(CurrentTransformation, this, entType, mousePos, maxDistance * maxDistance,
                ClientSize.Width, ClientSize.Height, activeViewport.Camera, activeViewport.GetViewFrame());

            // A single entity is reported as index 0 on a hit, not by its position in Entities.
            if ( entToCheck != null )
            {
                closestVertex = null;

                if ( EnsureEntityInEntities(entToCheck) && entToCheck.FindClosestVertex(finder, 0) )
                {
                    closestVertex = finder.ClosestVertex;
                    entIndex = 0;
                }
            }
            else
            {

                count = this.Entities.Count;
                Stack<BlockReference> bs = new Stack<BlockReference>();

                if (entType == typeof(object))
                {
                    for (i = 0; i < count; i++)
                    {
                        ent = this.Entities[i];

                        if (ent.IsVisibleAndInFrustum(bs, Layers, AttributeReferenceVisibilityMode) &&
                            ent.FindClosestVertex(finder, i))
                        {
                            entIndex = i;
                        }
                    }
                }
                else
                {
                    for (i = 0; i < count; i++)
                    {
                        ent = this.Entities[i];

                        if ((entType == ent.GetType() || (ent is BlockReference)) &&
                            ent.IsVisibleAndInFrustum(bs, Layers, AttributeReferenceVisibilityMode) &&
                            ent.FindClosestVertex(finder, i))
                        {
                            entIndex = i;
                        }
                    }
                }

                closestVertex = finder.ClosestVertex;

                
                if (entIndex >= 0)
                {
                    // For a vertex found inside blocks, ent is taken from the block named by the
                    // last parent, at the hit's EntityIndex. Otherwise it is the top-level entity
                    // at entIndex.
                    if (closestVertex.Parents != null && closestVertex.Parents.Count > 0)
                    {
                        ent = Blocks[closestVertex.Parents[closestVertex.Parents.Count - 1].BlockName].Entities[closestVertex.EntityIndex];
                    }
                    else
                    {
                        ent = this.Entities[entIndex];
                    }

                    // A vertex hit is not tied to a face, shell or parametric surface, so these
                    // indices are set to -1.
                    closestVertex.FaceIndex = -1;
                    closestVertex.ShellOrElementIndex = -1;
                    closestVertex.ParamSurfaceIndex = -1;                    
                }
            }

            return entIndex;
        }

        /// <summary>
        /// Strictly less, so on a tie the vertex found first stays. Example: 4 against a current 4
        /// returns false. Subclasses may override this to change what counts as closer.
        /// </summary>
        protected internal virtual bool IsCloserVertex(Point3D projectedPt, double squareDistance, double currentMinimumSquareDistance)
        {
            return squareDistance < currentMinimumSquareDistance;
        }

        /// <summary>
        /// Clears the stored selection image of every viewport's camera.
        /// </summary>
        public void UpdateVisibleSelection()
        {
            foreach ( Viewport viewport in viewports )
            {
                viewport.Camera.ZBufferData.SelectionImage.Clear();
            }
        }

        /// <summary>
        /// Gets the entity under mouse cursor.
        /// </summary>
        /// <param name="mousePos">The mouse position in viewport coordinates. Use GetMousePosition() to retrieve this parameter.</param>
        /// <param name="selectableOnly">if set to <c>true</c> select only entities whose Selectable and Layer Selectable properties are true.</param>
        /// <returns>The entity id under the mouse cursor</returns>
        public int GetEntityUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            // Runs a pick pass on the root entities of the active viewport, with leaf selection
            // off; the id map is thrown away.
            return this.PickEntityIndex<Entity>(GetActiveViewport(), mousePos, GetRootEntities(), SelectionPass.EntityPick, selectableOnly, false, false, out Dictionary<int, SelectedItem> idItemsMap);
        }

        /// <summary>
        /// Gets the item (entity or part) under mouse cursor.
        /// </summary>
        /// <param name="mousePos">The mouse position in viewport coordinates. Use GetMousePosition() to retrieve this parameter.</param>
        /// <param name="selectableOnly">if set to <c>true</c> select only entities whose Selectable and Layer Selectable properties are true.</param>
        /// <returns>The item under the mouse cursor</returns>
        public SelectedItem GetItemUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            // The sub-item kind comes from the current selection filter. Leaf selection is used
            // when the assembly selection type is Leaf.
            return this.PickItemAt<Entity>(GetActiveViewport(), mousePos, GetRootEntities(), GetActiveViewport().DisplayMode, ToSubItemKind(GetSelectionFilterType()), selectableOnly, false, GetAssemblySelectionType() == assemblySelectionType.Leaf);
        }

        /// <summary>
        /// Gets the label under mouse cursor.
        /// </summary>
        /// <param name="mousePos">The mouse position in viewport coordinates. Use GetMousePosition() to retrieve this parameter.</param>
        /// <param name="selectableOnly">if set to <c>true</c> only labels whose Selectable property is true are considered.</param>
        /// <returns>The label under the mouse cursor</returns>
        public int GetLabelUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            // Labels are picked from Entities rather than the root entities, and the label pass
            // fills the id map through DrawLabelsForSelection.
            return this.PickEntityIndex<Entity>(GetActiveViewport(), mousePos, this.Entities, SelectionPass.LabelSelection, selectableOnly, false, GetAssemblySelectionType() == assemblySelectionType.Leaf, out Dictionary<int, SelectedItem> idItemsMap);
        }
    }
}
