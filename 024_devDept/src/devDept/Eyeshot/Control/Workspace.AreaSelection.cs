/*
 * Implements rectangle and polygon area selection and the off-screen false-color render pass
 * behind picking. Rectangle selection gathers the enclosed items under the combined block-editing
 * transformation and hands them to ApplySelectionItems. Polygon selection goes through a lasso
 * selector, and CollectPolygonSelection packs the screen polygon for CollectCrossingItems.
 * RenderSelectionPass sets up render state between BeginDrawForSelection and EndDrawForSelection,
 * picks draw callbacks from the selection flags and display mode, and calls DrawForSelection.
 * DrawForSelection paints each entity with a false color taken from FalseColorIndex and records
 * index-to-item pairs in IdItemsMap, unless the shared SuspendSetColorForSelection flag is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml.Serialization;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using Attribute = devDept.Eyeshot.Entities.Attribute;
using static devDept.Eyeshot.Environment;
using ComputeEntitiesVisibilityParams = devDept.Eyeshot.Environment.ComputeEntitiesVisibilityParams<devDept.Eyeshot.Entities.Entity>;

namespace devDept.Eyeshot.Control
{
	///<summary>Rendering &amp; 3D user interface.</summary>
    abstract public partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        /// <summary>
        /// Combines the full transformations of every block reference on the editing stack,
        /// starting from identity and multiplying in the stack's enumeration order. For a stack
        /// holding references P and Q, enumerated P first, the result is Identity * T(P) * T(Q).
        /// </summary>
        internal Transformation ComputeFullTransformation()
        {
            // A null or empty stack means no block is being edited, so the plain current
            // transformation applies.
            if (BlockReferenceStack != null && BlockReferenceStack.Count > 0)
            {
                Transformation res = new Identity();

                foreach (var block in BlockReferenceStack)
                    res = res * block.GetFullTransformation(Blocks);

                return res;
            }
            else
            {
                return CurrentTransformation;
            }
        }

		/// <summary>
		/// Selects all the entities within the selection rectangle.
		/// </summary>
		/// <param name="selectionBox">The window of selected entities. The origin is at the top-left corner of the rectangle.</param>
		/// <param name="firstOnly">Enables the selection of the first entity encountered only.</param>
		/// <param name="invert">True to invert the selection of the contained entities, False otherwise.</param>
		/// <param name="eventArgs"><see cref="SelectionChangedEventArgs"/> that contains the event data.</param>
		public virtual void ProcessSelectionEnclosed(System.Drawing.Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs)
		{
			// The returned indices are not used here; only the selected items reach
			// ApplySelectionItems.
			int[] idx;
            
			// Unlike the public default of GetEnclosedEntities, this call passes selectableOnly as
			// true, so an interactive window selection never picks non-selectable entities.
			var selectionRes = GetEnclosedEntities(selectionBox, firstOnly, out idx, true);
			ApplySelectionItems(invert, selectionRes, eventArgs, false);
		}

		/// <summary>
		/// Gets all the entities contained in the selection rectangle.
		/// </summary>
		/// <param name="selectionBox">The window of selected entities. The origin is at the top-left corner of the rectangle.</param>
		/// <param name="firstOnly">Enables the selection of the first entity encountered only.</param>
		/// <param name="selectableOnly">True to select only <see cref="Entity.Selectable"/> entities; false, otherwise.</param>
		public SelectedItem[] GetEnclosedEntities(System.Drawing.Rectangle selectionBox, bool firstOnly, out int[] selectedIndices, bool selectableOnly = false)
        {
            SelectedItem[] selectedItems;
            // The exact culling delegate is created on first use and then kept in DelegateCache,
            // so later calls reuse it. Passing AllVerticesInFrustum as the in-screen test means an
            // entity counts only when all its vertices fall inside the window, not when it merely
            // crosses it.
            selectedIndices = GetCrossingIndices(selectionBox, GetSelectionSourceEntities(), firstOnly, selectableOnly, ComputeFullTransformation(), out selectedItems,
                DelegateCache.ScreenCullingCheckExact ?? (DelegateCache.ScreenCullingCheckExact = DelegateCache.Instance.AllVerticesInFrustum), BlockReferenceStack);
            return selectedItems;
        }

        /// <summary>
        /// Gets all the entities covered by a polygon.
        /// </summary>
        /// <param name="screenSelectionPolygon">Selection polygon in screen coordinates.</param>
        /// <param name="firstOnly">Enables the selection of the first entity encountered only.</param>
        /// <param name="selectableOnly">True to select only <see cref="Entity.Selectable"/> entities; false, otherwise.</param>
        public SelectedItem[] GetEnclosedEntitiesByPolygon(IList<Point2D> screenSelectionPolygon, bool firstOnly, out int[] selectedIndices, bool selectableOnly = false)
        {
            // A new lasso selector is created for each call and runs in SelectByPolygon mode with
            // the given polygon and flags.
            var lassoSelector = new global::LassoSelector();
            return lassoSelector.SelectEntities(this, screenSelectionPolygon, false, null, false, firstOnly, selectableOnly, out selectedIndices, actionType.SelectByPolygon);
        }

        /// <summary>
        /// Packs the polygon, its segments, the false colors and extremes found so far, the start
        /// and end points and the active viewport's origin into ScreenPolygonParams, then collects
        /// matching items through CollectCrossingItems.
        /// </summary>
        internal int[] CollectPolygonSelection(IList<Point2D> polygon, IList<Segment2D> segments, 
            int[] usedFalseColors, double[] extremes, Point2D start, Point2D end,
            IList<Entity> entList, bool firstOnly, bool selectableOnly,
            Transformation scaleAndTranslate, out SelectedItem[] selectedItems, IsInScreenDelegate isInScreen, Stack<BlockReference> parents)
        {
            // The out value is cleared first, so callers get null if CollectCrossingItems does not
            // set it.
            selectedItems = null;

            bool animating = true;
            object[] parametersArray =
            {
                (object)this, (object)animating
            };
            global::EventLogger.GetInstance().Invoke(global::EventLogger.GetTarget(), "pLe#J@Uids", parametersArray);
            Viewport vp = GetActiveViewport();

            // The viewport location is passed so screen-space polygon points can be related to
            // this viewport. Leaf selection is on only when assemblySelection is Leaf, and
            // FirstOnly stops collection after the first hit.
            ScreenPolygonParams myParams = new ScreenPolygonParams(usedFalseColors, extremes, polygon, segments, start, end, vp.Location.X, vp.Location.Y,
                this, scaleAndTranslate)
            {
                IsLeafSelection = assemblySelection == assemblySelectionType.Leaf,
                FirstOnly = firstOnly
            };

            // With a null parents stack the params keep whatever Parents their constructor set.
            if (parents != null)
                myParams.Parents = parents;

			var res = CollectCrossingItems(myParams, entList, selectableOnly, out selectedItems, isInScreen, false);

			return res;
        }

        /// <summary>
        /// Tells whether a selection pass picks the workspace's own elements (the manipulator, drawn
        /// from the extra blocks) instead of the model.
        /// </summary>
        private static bool IsUiElementSelection(SelectionFlags selectionMode)
        {
            // Only an exact match counts: a flag value that combines Manipulator with other bits
            // is not treated as UI selection.
            return selectionMode == SelectionFlags.Manipulator;
        }

        /// <summary>
        /// Renders one selection pass into the selection buffer of the given viewport. On return
        /// idItemsMap holds the map built for this pass: the captured front-layer colors, or the
        /// map left on the draw parameters after drawing.
        /// </summary>
        private void RenderSelectionPass(Viewport vp, IList<Entity> entities, displayType displayMode, SelectionFlags selectionMode, ref Dictionary<int, SelectedItem> idItemsMap,
            bool selectableOnly, bool useUshortColors, bool leafSelection)
        {
            // Paired with EndDrawForSelection at the end of the method, and every branch reaches
            // it.
            renderContext.BeginDrawForSelection();

            ShaderParameters sp = new ShaderParameters(renderContext)
            {
                ViewFrame = vp.GetViewFrame(),
                Camera = vp.Camera,
                ShadowMode = RenderedDisplaySettings.ShadowMode,
                ShadowQuality = RenderedDisplaySettings.RealisticShadowQuality
            };

            PrepareSelectionView(selectionMode, vp, sp);

            renderContext.SetLighting(false);
            // The target is cleared to white, so any pixel no entity writes keeps that color.
            renderContext.ClearColor(Color.White);

            //use stencil to know if wireframe shows through
            bool depthPeeling = (selectionMode & (SelectionFlags.Faces | SelectionFlags.Edges | SelectionFlags.Vertices)) > 0
                || selectionMode == SelectionFlags.SubCurves || selectionMode == SelectionFlags.SubContours
                || (selectionMode & (SelectionFlags.SketchPoints | SelectionFlags.SketchCurves)) > 0;

            renderContext.SetState(depthStencilStateType.ColorBufferOnly);
            renderContext.ClearDepthStencil(!depthPeeling);
            
            int viewportIndex = 0;

            renderContext.SetShader(shaderType.UnshadedVertexColor, null);

            // Surfaces are drawn for plain entity picking and for every depth-peeling mode. Texts,
            // Manipulator and VerticesFrontLayer draw no surfaces, so clipping planes are turned
            // off for them below.
            bool renderSurfaces = selectionMode == SelectionFlags.Entities || depthPeeling;

            // For flood-fill selection the mask overlay is drawn before any entity, so later
            // drawing is limited by the stencil it leaves.
            if (currentAction == actionType.SelectByFloodFill && renderSurfaces)
                lassoSelector.DrawMaskOverlay(renderContext, vp.Size, depthPeeling);
            
            if (renderSurfaces)
                renderContext.ProcessClippingPlanes(ClippingPlanes, true);
            else
                renderContext.DisableClipPlanes();

            // In wireframe display a surface pass still needs the surface rasterizer state so
            // faces fill pixels. Otherwise the rasterizer state follows the viewport's display
            // mode.
            if (displayMode == displayType.Wireframe && renderSurfaces)
                renderContext.SetState(rasterizerStateType.RenderSurface);
            else
                SetRasterizerState(GetDisplayModeSettings(vp.DisplayMode), false);

            switch (selectionMode)
            {
                // This mode draws nothing. The map is read from the false colors that
                // PrepareSelectionView captured, with depth-stencil turned off during the read and
                // the color-only state restored afterwards.
                case SelectionFlags.VerticesFrontLayer:
                    {
                        renderContext.SetState(depthStencilStateType.None);

                        // Selectin is done with false colors
                        idItemsMap = vp.GetVisibleFalseColors(viewportIndex, selectableOnly);

                        renderContext.SetState(depthStencilStateType.ColorBufferOnly);

                        break;
                    }
                default:
                    {
                        // Surface passes resolve block references against all blocks and
                        // manipulator passes against the extra blocks. Text passes get null.
                        BlockKeyedCollection blocks = null;
                        if (renderSurfaces)
                            blocks = GetAllBlocks();
                        else if (selectionMode == SelectionFlags.Manipulator)
                            blocks = ExtraBlocks;

                        // A flood fill that draws surfaces keeps the stencil state set by the mask
                        // overlay. Other passes use stencil increment-and-test when peeling and
                        // color-only otherwise.
                        if (currentAction != actionType.SelectByFloodFill || !renderSurfaces)
                            renderContext.SetState(depthPeeling ? depthStencilStateType.StencilIncrementAndTest : depthStencilStateType.ColorBufferOnly);
        
                        // Visibility is recomputed only for entity picking. With ushort colors the
                        // general visibility computation runs; otherwise a frustum built from the
                        // viewport decides visibility by display mode.
                        if (selectionMode == SelectionFlags.Entities)
                        {
                            ComputeEntitiesVisibilityParams cParams = CreateVisibilityParams(GetViewportIndex(vp), entities);

                            if (useUshortColors)
                                ComputeEntitiesVisibility(cParams, false, blocks, false, false);
                            else
                                ComputeEntitiesVisibilityByMode(cParams, new FrustumParams(vp.GetFrustum(false), this, blocks));
                        }
                        if ((selectionMode & SelectionFlags.Vertices) > 0)
                            SetupPointRendering(vp);
                        
                        renderContext.SetColorWireframe(Color.White);
                        
                        // Line weight is zeroed and reflections are off, so only the false colors
                        // reach the buffer. InternalSelection mirrors depthPeeling and later stops
                        // DrawForSelection from filtering candidates or advancing the color index.
                        GfxDrawForSelectionParams drawForSelectionParams = new GfxDrawForSelectionParams(vp, blocks, sp)
                        {
                            LineWeightFactor = 0f,
                            Attributes = new GfxAttributesWire(Layers),
                            ParentSelected = false,
                            SelectionStatus = selectionStatusType.Full,
                            PlanarReflections = false,
                            UiElementSelection = IsUiElementSelection(selectionMode),
                            LeafSelection = leafSelection,
                            InternalSelection = depthPeeling
                        };
                        // Leaf selection starts from an empty map so nested items can be
                        // registered with their own indices.
                        if (leafSelection)
                            drawForSelectionParams.IdItemsMap = new Dictionary<int, SelectedItem>();

                        DrawEntitiesParams myParams = new DrawEntitiesParams(this, entities, drawForSelectionParams, false)
                        {
                            SelectableOnly = selectableOnly
                        };

                        // Layer 0's lock is saved here and restored after drawing. It is cleared
                        // for non-surface passes so entities on a locked layer 0 are not skipped
                        // by the selectable-only check.
                        bool layerLocked = Layers[0].Locked;

                        if (!renderSurfaces)
                            Layers[0].Locked = false;

                        // Texts and Manipulator are forced to shaded, so they never take the
                        // wireframe branch and fall to the default DrawSelectionPass below.
                        if (selectionMode == SelectionFlags.Texts || selectionMode == SelectionFlags.Manipulator)
                            displayMode = displayType.Shaded;

                        // The camera projection is switched for peeling and switched back once
                        // drawing is done.
                        if (depthPeeling)
                            SetCameraProjection(vp.Camera, true);
                    
                        // Callbacks are matched on the exact flag value, and combined flags chain
                        // passes in the order faces, edges, vertices, with sketch curves before
                        // sketch points. In wireframe, Faces alone or any Faces combination falls
                        // to the wireframe default. Vertex passes here lock shaders, and the lock
                        // is released after drawing.
                        if (displayMode == displayType.Wireframe)
                        {
                            switch (selectionMode)
                            {
                                case SelectionFlags.Edges | SelectionFlags.Vertices:
                                    {
                                        renderContext.LockShaders(true);
                                        myParams.drawCallBack = DrawSelectionEdgesPass;
                                        myParams.drawCallBack += DrawSelectionVerticesPass;
                                        break;
                                    }
                                case SelectionFlags.Edges:
                                    {
                                        myParams.drawCallBack = DrawSelectionEdgesPass;
                                        break;
                                    }
                                case SelectionFlags.Vertices:
                                    {
                                        renderContext.LockShaders(true);
                                        myParams.drawCallBack = DrawSelectionVerticesPass;
                                        break;
                                    }
                                case SelectionFlags.SubCurves:
                                    {
                                        myParams.drawCallBack = DrawSelectionSubCurvesPass;
                                        break;
                                    }
                                case SelectionFlags.SubContours:
                                    {
                                        myParams.drawCallBack = DrawSelectionSubContoursPass;
                                        break;
                                    }
                                case SelectionFlags.SketchPoints | SelectionFlags.SketchCurves:
                                    {
                                        myParams.drawCallBack = DrawSelectionSketchCurvesPass;
                                        myParams.drawCallBack += DrawSelectionSketchPointsPass;
                                        break;
                                    }
                                case SelectionFlags.SketchPoints:
                                    {
                                        myParams.drawCallBack = DrawSelectionSketchPointsPass;
                                        break;
                                    }
                                case SelectionFlags.SketchCurves:
                                    {
                                        myParams.drawCallBack = DrawSelectionSketchCurvesPass;
                                        break;
                                    }
								default:
								{
									myParams.drawCallBack = DrawSelectionWireframePass;
									break;
								}
                            }

                            // Isocurves follow the wireframe setting for internal wires.
                            myParams.DrawParams.Isocurves = WireframeDisplaySettings.ShowInternalWires;
                        }
                        else
                        {
                            switch (selectionMode)
                            {
                                case SelectionFlags.Faces | SelectionFlags.Edges | SelectionFlags.Vertices:
                                    {
                                        myParams.drawCallBack = DrawSelectionFacesPass;
                                        myParams.drawCallBack += DrawSelectionEdgesPass;
                                        myParams.drawCallBack += DrawSelectionVerticesPass;
                                        break;
                                    }
                                case SelectionFlags.Faces | SelectionFlags.Edges:
                                    {
                                        myParams.drawCallBack = DrawSelectionFacesPass;
                                        myParams.drawCallBack += DrawSelectionEdgesPass;
                                        break;
                                    }
                                case SelectionFlags.Faces | SelectionFlags.Vertices:
                                    {
                                        myParams.drawCallBack = DrawSelectionFacesPass;
                                        myParams.drawCallBack += DrawSelectionVerticesPass;
                                        break;
                                    }
                                case SelectionFlags.Edges | SelectionFlags.Vertices:
                                    {
                                        myParams.drawCallBack = DrawSelectionEdgesPass;
                                        myParams.drawCallBack += DrawSelectionVerticesPass;
                                        break;
                                    }
                                case SelectionFlags.Faces:
                                    {
                                        myParams.drawCallBack = DrawSelectionFacesPass;
                                        break;
                                    }
                                case SelectionFlags.Edges:
                                    {
                                        myParams.drawCallBack = DrawSelectionEdgesPass;
                                        break;
                                    }
                                case SelectionFlags.Vertices:
                                    {
                                        myParams.drawCallBack = DrawSelectionVerticesPass;
                                        renderContext.LockShaders(true);
                                        break;
                                    }
                                case SelectionFlags.SubCurves:
                                    {
                                        myParams.drawCallBack = DrawSelectionSubCurvesPass;
                                        break;
                                    }
                                case SelectionFlags.SubContours:
                                    {
                                        myParams.drawCallBack = DrawSelectionSubContoursPass;
                                        break;
                                    }
                                case SelectionFlags.SketchPoints | SelectionFlags.SketchCurves:
                                    {
                                        myParams.drawCallBack = DrawSelectionSketchCurvesPass;
                                        myParams.drawCallBack += DrawSelectionSketchPointsPass;
                                        break;
                                    }
                                case SelectionFlags.SketchPoints:
                                    {
                                        myParams.drawCallBack = DrawSelectionSketchPointsPass;
                                        break;
                                    }
                                case SelectionFlags.SketchCurves:
                                    {
                                        myParams.drawCallBack = DrawSelectionSketchCurvesPass;
                                        break;
                                    }
								
								default:
								{
									myParams.drawCallBack = DrawSelectionPass;
									break;
								}
                            }

                            // InternalSelection equals depthPeeling, and surfaces without peeling
                            // occur only in Entities mode. So scoped selection turns on only when
                            // picking entities while a block is being edited.
                            if (((GfxDrawForSelectionParams)myParams.DrawParams).InternalSelection == false && BlockReferenceStack != null && BlockReferenceStack.Count != 0 && renderSurfaces)
                            {
                                renderContext.SetColorWireframe(Color.White);

                                myParams.SelectInScope = true;
                            }
                        }

                        // DrawForSelection walks the entity list with the chosen callbacks and
                        // fills the map through SetColorDrawForSelectionAndUpdateIdItemsMap.
                        DrawForSelection(myParams);

                        if (depthPeeling)
                            SetCameraProjection(vp.Camera, false);

                        Layers[0].Locked = layerLocked;
                        // Without leaf selection this is whatever map the draw parameters were
                        // built with.
                        idItemsMap = ((GfxDrawForSelectionParams)myParams.DrawParams).IdItemsMap;

                        renderContext.LockShaders(false);
                    
                        break;
                    }
            }
            
            // Turns off the stencil test left by the flood-fill mask so later drawing is not
            // clipped by it.
            if (currentAction == actionType.SelectByFloodFill)
                lassoSelector.DisableStencilTest(renderContext);

            renderContext.DisableClipPlanes();
            
            renderContext.UpdateConstantBufferPerFrame(null);
            
            // Every pass other than entity picking marks the camera's depth data dirty, so it is
            // not reused as if still current.
            if (selectionMode != SelectionFlags.Entities)
                vp.Camera.ZBufferData.Dirty = true;
            
            renderContext.EndDrawForSelection();
        }

        /// <summary>
        /// Fills the visibility parameters from the workspace bounding-box settings, including its
        /// global min and max, the layers and the current animation state.
        /// </summary>
        internal ComputeEntitiesVisibilityParams CreateVisibilityParams(int viewportIndex, IList<Entity> entities)
        {
            var cParams = new ComputeEntitiesVisibilityParams();

            cParams.viewportIndex = viewportIndex;
            cParams.boundingBox = boundingBoxSettings;
            cParams.entities = entities;
            cParams.entityGlobalMin = boundingBoxSettings.Min;
            cParams.entityGlobalMax = boundingBoxSettings.Max;
            cParams.layers = Layers;
            cParams.animating = IsAnimating();

            return cParams;
        }

        /// <summary>
        /// Recomputes the camera matrices for the control height and re-applies the current view
        /// frame before the mode-specific setup. Flag values not listed below get only these two
        /// steps.
        /// </summary>
        private void PrepareSelectionView(SelectionFlags actionVal, Viewport vp, ShaderParameters sp)
        {
            vp.SetCameraMatrices(GetHeight(), true);

            int[] srcViewport = vp.GetViewFrame();
            vp.SetViewFrame(srcViewport);

            switch (actionVal)
            {
                case SelectionFlags.Texts:
                    {
                        // Text selection draws the viewport's screen-to-world map for selection,
                        // and does nothing more when that map is null.
                        if (vp.ScreenToWorldMap == null)
                            break;
                        vp.ScreenToWorldMap.DrawForSelection(new DrawSceneParams { Viewport = vp, RenderContext = renderContext }, false, false);
                        break;
                    }
                case SelectionFlags.Faces:
                case SelectionFlags.Edges:
                case SelectionFlags.Faces | SelectionFlags.Edges:
                case SelectionFlags.Vertices:
                case SelectionFlags.Faces | SelectionFlags.Vertices:
                case SelectionFlags.Edges | SelectionFlags.Vertices:
                case SelectionFlags.Faces | SelectionFlags.Edges | SelectionFlags.Vertices:
                case SelectionFlags.Entities:
                case SelectionFlags.SubCurves:
                case SelectionFlags.SubContours:
                case SelectionFlags.SketchPoints:
                case SelectionFlags.SketchCurves:
                case SelectionFlags.SketchPoints | SelectionFlags.SketchCurves:
                    {
                        // Every geometry mode sets up the model-view-projection with the eye at
                        // the center.
                        vp.Camera.SetupModelViewProjection(RectangleF.Empty, true, false, false, CameraEyePosType.Center, true);
                    
                        break;
                    }
                case SelectionFlags.Manipulator:
                    {
                        // The manipulator is updated against the view frame read above and drawn
                        // for selection at scale 1 with the eye at the center.
                        Manipulator.UpdateScreenToWorld(vp, srcViewport);
                        DrawSceneParams drawSceneParams = new DrawSceneParams
                        {
                            Viewport = vp,
                            DrawScale = 1f,
                            CameraEyePos = CameraEyePosType.Center,
                            RenderContext = renderContext
                        };
                        Manipulator.SetupDrawSceneParams(drawSceneParams, false);
                        Manipulator.DrawForSelection(drawSceneParams, false, false);
                        break;
                    }
                case SelectionFlags.VerticesFrontLayer:
                    {
                        // Front-layer vertex selection only captures false colors here.
                        // RenderSelectionPass then reads them back without drawing.
                        vp.CaptureFalseColors(GetHeight());
                        break;
                    }
            }
        }

        /// <summary>
        /// Sets a false color and updates the pools of ids &amp; items.
        /// </summary>
        /// <param name="data">Contains information about the items that should be drawn.</param>
        /// <param name="item">The <see cref="ISelectableItem"/> to pick.</param>
        public void SetColorDrawForSelectionAndUpdateIdItemsMap<T>(GfxDrawForSelectionParams data, ISelectableItem item, int partIndex = -1, int shellIndex = -1)
           where T : SelectedItem, new()
        {
            // The color is set from the current index. SetColorDrawForSelection checks the suspend
            // flag itself, so nothing changes while it is set.
            SetColorDrawForSelection(data.FalseColorIndex);

            if (!SuspendSetColorForSelection)
            {
                // A part index of -1 records a plain SelectedItem. Any other value builds a T
                // carrying the part and shell indices, with -1 for the remaining index.
                // Dictionary.Add throws on a key already present, so each FalseColorIndex may be
                // registered only once per map.
                if (partIndex == -1)
                    data.IdItemsMap.Add(data.FalseColorIndex, new SelectedItem(data.Parents, item));
                else
                {
                    var newItem = new T();
                    newItem.Init(data.Parents, item, partIndex, shellIndex, -1);
                    data.IdItemsMap.Add(data.FalseColorIndex, newItem);
                }
            }
        }

        public void SetColorDrawForSelection(int currentEntityId)
        {
            if (!SuspendSetColorForSelection)
            {
                byte r, g, b;
                // The render context turns the integer id into the RGB triple that is read back
                // from the buffer. That color becomes the current wireframe color for the draw
                // calls that follow.
                renderContext.GetRGBForSelection(currentEntityId, out r, out g, out b);
                renderContext.SetColorWireframe(Color.FromArgb(r, g, b));
            }
        }

        /// <summary>
        /// Backing field shared by SetColorDrawForSelection and
        /// SetColorDrawForSelectionAndUpdateIdItemsMap. While it is true, neither the color nor the
        /// id map is touched.
        /// </summary>
        private bool suspendSetColorForSelection;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SuspendSetColorForSelection
        {
            get { return suspendSetColorForSelection; }
            set { suspendSetColorForSelection = value; }
        }

        /// <summary>
        /// Gets the handle count of the vector view on top of the parent stack when a drawing has
        /// it out of scope, so its leading handles are skipped; 0 otherwise.
        /// </summary>
        private static int GetVectorViewHandleCountIfOutOfScope(DrawEntitiesParams p)
        {
            // Returns a non-zero count only on a Drawing workspace whose innermost parent is a
            // VectorView that is not in scope.
            if (p.Workspace is Drawing && p.DrawParams.Parents.Count > 0)
            {
                VectorView vectorViewParent = p.DrawParams.Parents.Peek() as VectorView;
                if (vectorViewParent != null && !vectorViewParent.inScope)
                    return vectorViewParent.hdlCount;
            }

            return 0;
        }

        protected virtual void DrawForSelection(DrawEntitiesParams myParams)
        {
            // Each entity's attribute propagation starts from this cloned baseline, so one
            // entity's changes do not carry over to the next.
            GfxAttributesWire defaultAttributes = (GfxAttributesWire)myParams.DrawParams.Attributes.Clone();

            GfxDrawForSelectionParams drawParams = (GfxDrawForSelectionParams)myParams.DrawParams;
            
            // Selectability is judged against the full parent chain for leaf selection and against
            // the workspace's Parents otherwise. Visibility always uses the full parents.
            Stack<BlockReference> parentsStack = GetSelectionParents(drawParams);

            Stack<BlockReference> visibleParents = GetFullParents(drawParams);

            // Starts past the vector view's handles when that view is out of scope. Otherwise it
            // starts at 0.
            for (int ii = GetVectorViewHandleCountIfOutOfScope(myParams); ii < myParams.entList.Count; ii++)
            {
                var entity = myParams.entList[ii];
                var br = entity as BlockReference;
                // Block references whose name has this prefix are skipped before the index step
                // below, so they take no false color index.
                if(br != null && br.BlockName.StartsWith(global::StringTable.GetString(873633165)))
                    continue;

                // The candidate filter applies only to passes that pick real items. Internal
                // depth-peeling passes and UI passes draw everything.
                if(drawParams.InternalSelection == false && // it's selecting actual items and not on the selection GBuffer
                   drawParams.UiElementSelection == false && // it's not the UI selection GBuffer
                   IsEntityCandidate(drawParams, entity) == false)
                    continue; 

                // An entity that cannot be selected, or whose layer is locked, is not drawn, but
                // it still advances the index below. Ids therefore stay aligned with list
                // positions: if A is skipped at index 5, the next entity B still gets 6.
                if(myParams.SelectableOnly && (!entity.GetSelectability(parentsStack) || Layers.GetItemFast(entity.LayerName).Locked))
                {
                    drawParams.Viewport.Camera.ZBufferData.Dirty = true;
                }
                else if(entity.IsVisibleAndInFrustum(visibleParents, Layers, AttributeReferenceVisibilityMode))
                {
                    // Block references go through recursively with this method as the callback. A
                    // false result skips the entity entirely, including the index step.
                    bool proceed = PropagateAttributesAndProcessBlockReferenceForSelection(
                        myParams, entity, defaultAttributes, DrawForSelection);
                    if(proceed == false)
                        continue;

                    // Runs the pass or chain of passes chosen in RenderSelectionPass.
                    myParams.drawCallBack(entity, drawParams);
                }
                
                // don't add selection sub entities to pool
                if (drawParams.InternalSelection == false && (entity is NestedEntity) == false && 
                    ((myParams.SelectInScope && myParams.InScope) || 
                    ((myParams.SelectInScope == false && (drawParams.Parents.Count == 0 || drawParams.LeafSelection)))))
                    drawParams.FalseColorIndex++;
            }
            
            // Each call ends the buffered lines once, so a nested call made through block
            // references does so too before returning.
            EndBufferedLines();
        }

        private Stack<BlockReference> GetSelectionParents(GfxDrawForSelectionParams drawParams)
        {
            // Leaf selection uses the full parent chain recorded on the draw parameters, and any
            // other mode uses the workspace's Parents.
            if (drawParams.LeafSelection)
                return drawParams.FullParents;
            else
                return Parents;
        }
	}
}
