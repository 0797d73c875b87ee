/*
 * Picks entities, labels and icons by drawing each pickable item into the back buffer in a unique
 * false colour and keeping a map from each colour index to its SelectedItem. RenderSelectionPass
 * configures the render context for the requested SelectionPass, picks a per-entity draw callback
 * and runs one of three entity loops; those loops call DrawEntityForSelection, which sets the
 * colour, fills the id map and recurses into block references. PickItemAtPoint and
 * PickEntityAtPoint run these passes over a small rectangle around the mouse and turn the first
 * index found into an item, reusing the camera's cached selection image for offscreen passes while
 * the view is unchanged. The remaining methods forward screen, world and plane conversions to the
 * active viewport and search for the vertex nearest the mouse within a squared-distance threshold.
 */
using devDept.Graphics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Xml.Serialization;

namespace devDept.Eyeshot
{
	public abstract partial class Environment : EnvironmentBase
	{
        #region Methods
        #region DrawForSelection

        /// <summary>
        /// Renders one selection pass of entList into the current viewport. Everything between
        /// BeginDrawForSelection and EndDrawForSelection assumes selection rendering, so early
        /// returns must not be added between them. On return idItemsMap is replaced either by the
        /// label map or by the map that the entity loops filled through GfxDrawForSelectionParams,
        /// keyed by false colour index.
        /// </summary>
        internal void RenderSelectionPass<T>( Viewport viewport, IList<T> entList, displayType displayMode, SelectionPass callerBay, ref Dictionary<int, SelectedItem> idItemsMap, bool selectableOnly, bool leafSelection, bool includeParentForHitFilterCallback ) where T : Entities.Entity
		{
			renderContext.BeginDrawForSelection();

			DrawForSelectionParams<T> parameters;
			DrawForSelectionEntityDelegate del;

			var pars = new ShaderParameters( renderContext );
			pars.ViewFrame = viewport.GetViewFrame();
			pars.Camera = ( ( CameraBase )viewport.Camera );
		    pars.ShadowMode = RenderedSettings2.ShadowMode;
		    pars.ShadowQuality = RenderedSettings2.RealisticShadowQuality;
            // Sets the back buffer target, the scissor and the per-pass projection; for icon
            // passes it also draws the icons.
            PrepareSelectionViewport(callerBay, viewport, pars);

			// With lighting off, each item's flat selection colour is written unchanged.
			renderContext.SetLighting( false );
			renderContext.ClearColor( Color.White );
			// The three offscreen passes share the reversed depth function and the
			// selection-camera switch below.
			var drawOffscreen = callerBay == SelectionPass.DrawOffscreenBackbuffer || callerBay == SelectionPass.DrawOffscreenBackbufferWithParents || callerBay == SelectionPass.DrawOffscreenBackbufferDepths;
			renderContext.SetState( depthStencilStateType.DepthEnable | depthStencilStateType.DepthFunctionLess );

			renderContext.ClearDepthStencil( !drawOffscreen );

			ComputeEntitiesVisibilityParams<T> cmParams;

			var objectsToDraw = 0;
			renderContext.SetShader( shaderType.VertexAndFragment );

			// True for the on-screen pick and for all offscreen passes, and false for label and
			// icon passes, which skip clipping planes, the mask overlay and the visibility
			// refresh.
			var drawSceneForPick = callerBay == SelectionPass.DrawSceneForPick || drawOffscreen;
			// Polygon selection draws the selection processor's mask before any entity; its state
			// is undone by ResetStencilState near the end of the method.
			if (currentAction == actionType.SelectVisibleByPolygon && drawSceneForPick )
			{
				SelectionProcessor.DrawMaskOverlay( renderContext, viewport.Size, drawOffscreen );
			}

			if ( drawSceneForPick )
			{
				renderContext.ProcessClippingPlanes( clippingPlanes, true );
			}
			else
			{
				renderContext.DisableClipPlanes();
			}

			// Wireframe scene passes turn the rasterizer state off; every other case uses the
			// rasterizer settings of the viewport's display mode.
			if ( displayMode == displayType.Wireframe && drawSceneForPick )
			{
				renderContext.SetState( rasterizerStateType.Disable );
			}
			else
			{
				SetRasterizerState( GetDisplayModeSettings( viewport.DisplayMode ), false );
			}

			// Labels are drawn with depth testing off so overlapping labels are all pickable, then
			// depth testing is turned back on for anything drawn later.
			if ( callerBay == SelectionPass.DrawForLabels )
			{
				renderContext.SetState( depthStencilStateType.Disable );
				idItemsMap = viewport.DrawLabelsForSelection( objectsToDraw );
				renderContext.SetState( depthStencilStateType.DepthEnable | depthStencilStateType.DepthFunctionLess );
			}
			else
			{
				// During polygon selection of the scene, the depth state set up with the mask is
				// kept. Otherwise offscreen passes test with Greater and on-screen picks test with
				// Less.
				if ( currentAction != actionType.SelectVisibleByPolygon || !drawSceneForPick )
                {
                    renderContext.SetState( drawOffscreen ? depthStencilStateType.DepthFunctionGreater | depthStencilStateType.DepthEnable : depthStencilStateType.DepthFunctionLess | depthStencilStateType.DepthEnable );
				}

				// Only the on-screen pick refreshes visibility here: leaf selection updates
				// frustum visibility alone, and other modes run the full visibility update.
				if ( callerBay == SelectionPass.DrawSceneForPick )
				{
					cmParams = base.GetComputeEntitiesVisibilityParams( IndexOfViewport( viewport ), entList );

					if ( leafSelection )
					{
						UpdateFrustumVisibility( cmParams, false );
					}
					else
					{
						UpdateVisibility( cmParams, false );
					}
				}

				if ( callerBay == SelectionPass.DrawOffscreenBackbufferDepths )
				{
					// The vertex pass needs highlight-vertex drawing prepared before entities are
					// drawn.
					PrepareHighlightVertexDrawing( viewport );
				}

				renderContext.SetColorWireframe( Color.White );

				parameters = new DrawForSelectionParams<T>(this, viewport, SelectionLineWeightScaleFactor, entList,
					new GfxAttributesWire( Layers ), pars, new Geometry.Identity(), null, selectableOnly, includeParentForHitFilterCallback, drawOffscreen );

				// Layer zero's lock flag is saved and cleared for non-scene passes, so that with
				// selectableOnly its entities are not rejected as locked; it is restored after
				// drawing.
				var containsPolyLayer = Layers[0].Locked;
				if ( !drawSceneForPick )
				{
					Layers[0].Locked = false;
				}
				// Icon passes are forced onto the shaded branch, so they always use the default
				// DrawSelectionEntity callback.
				if ( callerBay == SelectionPass.DrawForLabels || callerBay == SelectionPass.DrawForOverlayIcons || callerBay == SelectionPass.DrawForObjectManipulatorIcons )
				{
					displayMode = displayType.Shaded;
				}

				// Offscreen passes switch the camera into selection mode for the drawing only and
				// switch it back once the entity loop finishes.
				if ( drawOffscreen )
				{
					SetCameraSelection( viewport.Camera, true );
				}

				// The wireframe branch has no faces callback, so DrawOffscreenBackbuffer falls
				// back to the wireframe callback there.
				if ( displayMode == displayType.Wireframe )
				{
					switch ( callerBay )
					{
						case SelectionPass.DrawOffscreenBackbufferWithParents:
							del = DrawSelectionEdgesEntity;
							break;

						case SelectionPass.DrawOffscreenBackbufferDepths:
							// The vertex pass locks shaders while drawing; the lock is released
							// after the loop for every pass.
							renderContext.LockShaders( true );
							del = DrawSelectionVerticesEntity;
							break;

						default:
							del = DrawSelectionWireframeEntity;
							break;
					}

					// Internal wires are drawn as isocurves only when the wireframe settings ask
					// for them.
					parameters.GfxParams.Isocurves = WireframeSettings2.ShowInternalWires;
					parameters.DrawCallBack = del;
					DrawTypedEntitiesForSelection( parameters );
				}
				else
				{
					switch ( callerBay )
					{
						case SelectionPass.DrawOffscreenBackbuffer:
							del = DrawSelectionFacesEntity;
							break;

						case SelectionPass.DrawOffscreenBackbufferWithParents:
							del = DrawSelectionEdgesEntity;
							break;

						case SelectionPass.DrawOffscreenBackbufferDepths:
							del = DrawSelectionVerticesEntity;
							renderContext.LockShaders( true );
							break;

						default:
							del = DrawSelectionEntity;
							break;
					}

					parameters.DrawCallBack = del;
					// The deferred loop is used only for scene passes with a non-empty ParentStack
					// that are not internal selections. It gives ids only at the depth of that
					// parent stack; every other case uses the loop that numbers top-level
					// entities.
					if ( ( ( GfxDrawForSelectionParams ) parameters.GfxParams ).InternalSelection || ParentStack == null || ParentStack.Count == 0 || !drawSceneForPick )
					{
                        DrawEntitiesForSelection( parameters );
					}
					else
					{
						renderContext.SetColorWireframe( Color.White );
						parameters.DeferredFlag = true;

                        DrawSelectableEntities( parameters );
					}
				}

				if ( drawOffscreen )
				{
					SetCameraSelection( viewport.Camera, false );
				}

				Layers[0].Locked = containsPolyLayer;
				// The map filled while drawing, keyed by false colour index, is handed back to the
				// caller through the ref parameter.
				idItemsMap = ( ( GfxDrawForSelectionParams )parameters.GfxParams ).IdItemsMap;

				renderContext.LockShaders( false );
			}

			if ( currentAction == actionType.SelectVisibleByPolygon )
			{
				SelectionProcessor.ResetStencilState( renderContext );
			}

			renderContext.DisableClipPlanes();
            renderContext.UpdateConstantBufferPerFrame( null );

            // Every pass except the on-screen pick draws over the buffer, so the camera's
            // rendering cache is marked dirty to force a normal redraw.
            if ( callerBay != SelectionPass.DrawSceneForPick ) { viewport.Camera.RenderingCache().Dirty = true; }

			renderContext.EndDrawForSelection();
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		protected ComputeEntitiesVisibilityParams<T> GetComputeEntitiesVisibilityParams<T>( int viewportIndex, IList<T> entList ) where T : Entities.Entity
		{
			// Visibility is computed against the whole scene bounds, not against bounds of entList
			// alone.
			return new ComputeEntitiesVisibilityParams<T>
			{
				viewportIndex = viewportIndex,
				boundingBox = SceneBounds,
				entities = entList,
				entityGlobalMin = SceneBounds.Min,
				entityGlobalMax = SceneBounds.Max,
				layers = LayerTable,
				animating = HasAnimationTimer()
			};
		}

		/// <summary>
		/// Prepares the back buffer, the scissor and the camera or icon state for one selection
		/// pass. Passes not listed in the switch get only the back buffer and the scissor.
		/// </summary>
		private void PrepareSelectionViewport( SelectionPass callerBay, Viewport viewport, ShaderParameters pars )
		{
			viewport.SetRenderContextForBackbuffer( GetHeight(), renderContext, true );
			int[] viewFrame = viewport.GetViewFrame();

			// The scissor keeps selection drawing inside this viewport's frame, which matters when
			// several viewports share one buffer.
			viewport.SetRenderContextScissor( viewFrame );

			switch ( callerBay )
			{
				case SelectionPass.DrawForOverlayIcons:
					if ( viewport.OverlayIcons != null )
					{
						viewport.OverlayIcons.DrawIcons( new DrawSceneParams { Viewport = viewport, RenderContext = renderContext }, false, false );
					}
					break;

				case SelectionPass.DrawSceneForPick:
				case SelectionPass.DrawOffscreenBackbuffer:
				case SelectionPass.DrawOffscreenBackbufferWithParents:
				case SelectionPass.DrawOffscreenBackbufferDepths:
					// All scene passes rebuild the model-view-projection matrix from the camera
					// centre before entities are drawn.
					viewport.Camera.SetupModelViewProjection( RectangleF.Empty, true, false, false, CameraEyePosType.Center, true );
					break;

				case SelectionPass.DrawForObjectManipulatorIcons:
					// Manipulator icons need screen-to-world mapping and an orthographic view at
					// draw scale 1 before being drawn for selection.
					objectManipulator.UpdateScreenToWorld( viewport, viewFrame );

                    var dsParams = new DrawSceneParams
                    {
                        Viewport = viewport,
                        DrawScale = 1,
                        CameraEyePos = CameraEyePosType.Center,
                        RenderContext = renderContext
                    };

                    objectManipulator.SetupOrthoView( dsParams, false );
                    objectManipulator.DrawIcons( dsParams, false, false );
                    
                    break;

				case SelectionPass.DrawForLabels:
					// Labels use their own render setup based on the control height.
					viewport.SetRenderContextForLabels( GetHeight() );
					break;
			}
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		public void SetColorDrawForSelectionAndUpdateIdItemsMap<T>( GfxDrawForSelectionParams data, ISelectableItem item, int partIndex = -1, int shellIndex = -1 ) where T : SelectedItem, new()
		{
			// Colours the next draws with the current FalseColorIndex and records which item that
			// index means. Example: with FalseColorIndex 5 and partIndex -1, the map gets 5 → new
			// SelectedItem(Parents, item). With a part index it gets a T carrying part and shell.
			// Dictionary.Add throws on a repeated key, so the loops must advance FalseColorIndex
			// between items that get an entry.
			SetColorDrawForSelection( data.FalseColorIndex );

		    // When suspended, neither the colour nor a map entry is set, so the index belongs to
		    // no item.
		    if (SuspendSetColorForSelection) return;

		    if ( partIndex == -1 )
		    {
		        data.IdItemsMap.Add(data.FalseColorIndex, new SelectedItem(data.Parents, item));
		    }
		    else
		    {
		        var si = new T();
		        si.Init(data.Parents, item, partIndex, shellIndex, -1, null);
		        data.IdItemsMap.Add(data.FalseColorIndex, si);
		    }
        }

        /// <summary>
        /// For internal use only.
        /// </summary>
        public void SetColorDrawForSelection( int currentEntityId )
		{
            if (SuspendSetColorForSelection) return;
			// The render context turns the integer id into an RGB triple; picking later reverses
			// this to find the id of a pixel.
			renderContext.GetRGBForSelection( currentEntityId, out byte r, out byte g, out byte b );
            renderContext.SetColorWireframe(Color.FromArgb(r, g, b));
		}

        /// <summary>
        /// Enabling/disabling the setting of the color for selection.
        /// </summary>
        [Browsable( false ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public bool SuspendSetColorForSelection { get { return isSelectionBoxActive; } set { isSelectionBoxActive = value; } }

		#region NewSelection
		/// <summary>
		/// Draws entList for selection starting at the vector-view start index. FalseColorIndex
		/// advances once per non-nested entry at top level or in leaf mode, including hidden and
		/// unselectable ones, so ids stay in step with list positions. Example at top level: A
		/// visible, B hidden, C visible gives A index k, B consumes k+1, and C gets k+2. Entities
		/// that are drawn as block references leave this loop before the increment.
		/// </summary>
		private void DrawEntitiesForSelection<T>( DrawForSelectionParams<T> parameters ) where T : Entities.Entity
		{
            var att = ( GfxAttributesWire )parameters.GfxParams.Attributes.Clone();
            var gfxParams = (GfxDrawForSelectionParams)parameters.GfxParams;

            var parStack = GetSelectionParents(gfxParams);
            var parForShowInnerWires = GetFullParents(gfxParams);

            for ( var i = GetVectorViewStartIndex( parameters ); i < parameters.entList.Count; ++i )
            {
                var ent = parameters.entList[i];
                var blockReference = ent as Entities.BlockReference;

                // Block references whose name starts with the looked-up prefix are skipped
                // entirely and consume no colour index.
                if (blockReference != null && blockReference.BlockName.StartsWith(StringResolver.Lookup(965884802)))
                    continue;

                if (parameters.SelectableOnly && (!ent.GetSelectability(parStack) || LayerTable[ent.LayerName].Locked))
                {
                    // Keeping camera dirty if entities unselectable are present
                    // Important because:
                    // 1 - if unselectable entities are over the selectable ones Camera is never marked dirty
                    // 2 - unselectable entities are never added to idItemsMap
                    parameters.GfxParams.Viewport.Camera.RenderingCache().Dirty = true;
                }
                else if (ent.IsVisibleAndInFrustum(parForShowInnerWires, Layers, AttributeReferenceVisibilityMode))
                {
                    // A false result means the block reference has already drawn its children
                    // through this same method, so both the callback and the index increment are
                    // skipped.
                    if (!this.DrawEntityForSelection(parameters, ent, att, DrawEntitiesForSelection))
                        continue;

                    parameters.DrawCallBack(ent, gfxParams);
                }

                // Internal selections never advance the colour index.
                if (gfxParams.InternalSelection)
                    continue;

                // Inside a block in non-leaf mode the index stays put, so children add no entries
                // and share their top-level ancestor's index.
                if (parameters.GfxParams.Parents.Count == 0 || gfxParams.LeafSelection)
                {
                    if ( ! ( ent is NestedEntity ) )
                        gfxParams.FalseColorIndex++;
                }
            }
            EndWireframeBuffer();
		}

        /// <summary>
		/// Considering only selectable and visible entities in consideration 
		/// </summary>
		private void DrawTypedEntitiesForSelection<T>( DrawForSelectionParams<T> parameters ) where T : Entities.Entity
		{
			var att = ( GfxAttributesWire )parameters.GfxParams.Attributes.Clone();
            var gfxParams = (GfxDrawForSelectionParams)parameters.GfxParams;
            var parStack = GetSelectionParents(gfxParams);
            var parForShowInnerWires = GetFullParents(gfxParams);

            for ( int i = 0; i < parameters.entList.Count; i++ )
            {
                var ent = parameters.entList[i];

				if ( parameters.SelectableOnly && ( !ent.GetSelectability( parStack ) || LayerTable[ ent.LayerName ].Locked ) )
				{
					// Keeping camera dirty if entities unselectable are present
					// Important because:
					// 1 - if unselectable entities are over the selectable ones Camera is never marked dirty
					// 2 - unselectable entities are never added to idItemsMap
					gfxParams.Viewport.Camera.RenderingCache().Dirty = true;
				}
				else if ( ent.IsVisibleAndInFrustum( parForShowInnerWires, Layers, AttributeReferenceVisibilityMode ) )
				{
					if ( ! this.DrawEntityForSelection( parameters, ent, att, DrawTypedEntitiesForSelection ) )
						continue;

                    parameters.DrawCallBack( ent, gfxParams );
                }

                if ( gfxParams.InternalSelection )
                    continue;

                if ( parameters.GfxParams.Parents.Count == 0 || gfxParams.LeafSelection )
				{
                    if ( ! ( ent is NestedEntity ) )
                        gfxParams.FalseColorIndex++;
                }
			}
			EndWireframeBuffer();
		}

        /// <summary>
        /// Deferred loop used when a ParentStack is active: the index advances only after an item
        /// was built and outside internal selection, so entities above or below the target depth do
        /// not consume ids.
        /// </summary>
        private void DrawSelectableEntities<T>( DrawForSelectionParams<T> parameters ) where T : Entities.Entity
        {
			var att = ( GfxAttributesWire )parameters.GfxParams.Attributes.Clone();
            var gfxParams = (GfxDrawForSelectionParams)parameters.GfxParams;
            var parStack = GetSelectionParents(gfxParams);
            var parForShowInnerWires = GetFullParents(gfxParams);

            for ( int i = 0; i < parameters.entList.Count; i++)
            {
                var ent = parameters.entList[i];

                if ( parameters.SelectableOnly && ( !ent.GetSelectability( parStack ) || LayerTable[ ent.LayerName ].Locked ) )
                {
                    // Keeping camera dirty if entities unselectable are present
                    // Important because:
                    // 1 - if unselectable entities are over the selectable ones Camera is never marked dirty
                    // 2 - unselectable entities are never added to idItemsMap
                    parameters.GfxParams.Viewport.Camera.RenderingCache().Dirty = true;
                }
                else if ( ent.IsVisibleAndInFrustum( parForShowInnerWires, Layers, AttributeReferenceVisibilityMode ) )
                {
                    if ( ! this.DrawEntityForSelection( parameters, ent, att, DrawSelectableEntities ) )
						continue;

                    parameters.DrawCallBack( ent, gfxParams );
				}

                if ( !gfxParams.InternalSelection && parameters.SelectedItemBuilt )
                {
                    if ( ! ( ent is NestedEntity ) )
                        gfxParams.FalseColorIndex++;
                }
            }
            EndWireframeBuffer();
        }
        #endregion

        /// <summary>
        /// Leaf selection checks selectability against the full parent chain; other modes use the
        /// environment's current parents.
        /// </summary>
        private Stack<Entities.BlockReference> GetSelectionParents(GfxDrawForSelectionParams gfxParams) {
            return gfxParams.LeafSelection ? gfxParams.FullParents : this.Parents;
        }

        /// <summary>
        /// Restores the cloned attributes, picks a shader from the primitive type, assigns a
        /// selection id when the nesting depth allows, then either hands a block reference to its
        /// own recursive drawing (returning false) or applies the entity's attributes and returns
        /// true.
        /// </summary>
        private bool DrawEntityForSelection<T>( DrawForSelectionParams<T> parameters, Entities.Entity ent, GfxAttributesWire att, drawForSelectionCallback<T> drawForSelectionCallback ) where T : Entities.Entity
        {
            parameters.GfxParams.Attributes.Assign( att );

            // Entities drawn for a unique id always use the plain vertex and fragment shader;
            // otherwise points use vertex and fragment, lines vertex and geometry, and everything
            // else all three stages.
            if ( ent.NeedsDrawForUniqueGlId() )
            {
                renderContext.SetShader( shaderType.VertexAndFragment );
            }
            else
            {
                switch ( ent.PrimitiveType() )
                {
                    case shaderPrimitiveType.Points:
                        renderContext.SetShader( shaderType.VertexAndFragment );
                        break;
                    case shaderPrimitiveType.Lines:
                        renderContext.SetShader( shaderType.VertexAndGeometry );
                        break;
                    default:
                        renderContext.SetShader( shaderType.VertexFragmentAndGeometry );
                        break;
                }
            }

            var gfxParams = (GfxDrawForSelectionParams)parameters.GfxParams;

            // In the deferred path an id is assigned only once an item has been built, and only at
            // the ParentStack depth in non-leaf mode or for any non-block entity in leaf mode.
            if ( parameters.DeferredFlag )
            {
                if ( parameters.SelectedItemBuilt && (
                    ( !gfxParams.LeafSelection && ( parameters.GfxParams.Parents.Count == ParentStack.Count ) )
                    || ( gfxParams.LeafSelection && !( ent is Entities.BlockReference ) ) ) )
                {
                    SetColorDrawForSelectionAndUpdateIdItemsMap< SelectedItem>( gfxParams, ent );
                }
            }
            else if ( !gfxParams.InternalSelection )
            {
                // In the normal path a non-leaf selection gives ids only to top-level entities, so
                // a block reference and all its contents share one id; leaf selection gives every
                // non-block entity its own id.
                if ( ( !gfxParams.LeafSelection && ( parameters.GfxParams.Parents.Count == 0 ) )
                    || ( gfxParams.LeafSelection && !( ent is Entities.BlockReference ) ) )
                {
                    SetColorDrawForSelectionAndUpdateIdItemsMap< SelectedItem>( gfxParams, ent );
                }
            }

            // The block reference draws its contents with the same loop passed in as the callback,
            // so nested entities go through this method again with a deeper parent stack.
            if ( ent is Entities.BlockReference )
            {
                ( ( Entities.BlockReference )ent ).DrawForSelection( parameters, drawForSelectionCallback );
                //Do not continue execution of parent method
                return false;
            }
            else {
                // Layer, material and line-weight attributes are applied only to non-block
                // entities, just before the caller runs the draw callback.
                parameters.GfxParams.Attributes.ApplyEntityAttributes( ent, Layers[ ent.LayerName ], Materials );
                ent.SetLineWeight( renderContext, ( ( GfxAttributesWire )parameters.GfxParams.Attributes ).LineWeight );
            }

            return true;
        }

        /// <summary>
        /// Before notifying, items that appear in both AddedItems and RemovedItems are removed from
        /// both lists in place, because adding and removing the same item in one change has no net
        /// effect. Example: added [X, Y] and removed [X] give added [Y] and removed []. The lists
        /// are pruned only when a handler is subscribed.
        /// </summary>
        internal void RaiseSelectionChanged( SelectionChangedEventArgs e )
		{
			// Transparency processing sees the unpruned lists, so an item both added and removed
			// still counts.
			ProcessSemiTransparentSelection( e );
			isFpsVisible = true;

			if ( selectionChangedHandler != null )
			{
				for ( int i = 0; i < e.AddedItems.Count; i++ )
				{
					var itemFoundToRemove = false;
					for ( int j = 0; j < e.RemovedItems.Count; j++ )
					{
						if ( e.AddedItems[ i ].Equals( e.RemovedItems[ j ] ) )
						{
							e.RemovedItems.RemoveAt( j );
							j--;
							itemFoundToRemove = true;
							break;
						}
					}
					if ( itemFoundToRemove )
					{
						e.AddedItems.RemoveAt( i );
						i--;
					}
				}
				selectionChangedHandler( this, e );
			}
		}

		/// <summary>
		/// When accurate transparency is needed, the first added or removed entity whose resolved
		/// colour has alpha below 255 triggers ProcessSemiTransparent exactly once; other changes
		/// do nothing.
		/// </summary>
		private void ProcessSemiTransparentSelection( SelectionChangedEventArgs e )
		{
			if ( NeedsAccurateTransparency() ) {
				foreach ( SelectedItem item in e.AddedItems )
				{
					if ( item.Item is Entities.Entity ent ) {
						var color = ResolveEntityColor( ent, item.Parents, Layers, this );
						if ( color.A < 255 ) { ProcessSemiTransparent(); return; }//Semi transparent item added can change the scanning lenght
					}
				}
				foreach ( SelectedItem item in e.RemovedItems )
				{
					if ( item.Item is Entities.Entity ent ) {
						var color = ResolveEntityColor( ent, item.Parents, Layers, this );
						if ( color.A < 255 ) { ProcessSemiTransparent(); return; }//Semi transparent item removed can change the scanning lenght
					}
				}
			}
		}

        /// <summary>
        /// The plane overloads reduce to the plane equation and let the active viewport intersect
        /// the mouse ray with it; the bool result comes from the viewport.
        /// </summary>
        public bool ScreenToPlane( Point mousePos, Geometry.Plane plane, out Geometry.Point3D intPoint )
        {
            return ScreenToPlane(mousePos, plane.Equation, out intPoint); 
        }

        public bool ScreenToPlane(Point mousePos, Geometry.PlaneEquation pe, out Geometry.Point3D intPoint)
        {
            return GetActiveViewport().ScreenToPlane(this, mousePos, pe, out intPoint);
        }
        public Geometry. Point3D[] ScreenToPlane( IList<Point> mousePointList, Geometry.Plane plane )
        {
            return ScreenToPlane(mousePointList, plane.Equation); 
        }

        public Geometry. Point3D[] ScreenToPlane(IList<Point> mousePointList, Geometry.PlaneEquation pe)
        {
            return GetActiveViewport().ScreenToPlane(this, mousePointList, pe);
        }

        /// <summary>
        /// Screen and world conversions always use the active viewport, never the one under the
        /// mouse.
        /// </summary>
        public Geometry.Point3D[] ScreenToWorld( IList<Point> mousePointList )
		{
			return GetActiveViewport().ScreenToWorld( mousePointList );
		}

		public Geometry.Point3D ScreenToWorld( Point mousePos )
		{
			return GetActiveViewport().ScreenToWorld( mousePos );
		}

        public Geometry.Point3D WorldToScreen( Geometry.Point3D point )
        {
            return WorldToScreen( point.X, point.Y, point.Z );
        }

        public Geometry.Point3D WorldToScreen( double x, double y, double z )
        {
            return GetActiveViewport().WorldToScreen( this, x, y, z );
        }

        public Geometry.Point3D[] WorldToScreen( IList<Geometry.Point3D> pointList )
        {
            return GetActiveViewport().WorldToScreen( this, pointList );
        }

		/// <param name="mousePos">Mouse position.</param>
		/// <param name="maxDistance">Maximum distance threshold.</param>
		/// <param name="closest">Closest point to 2D mouse position.</param>
		/// <returns> The index of the point in the vertices array. </returns>
		public int FindClosestVertex( Point mousePos, double maxDistance, out Geometry.Point3D closest )
		{
			// Passing typeof(object) turns off the entity type filter in the internal search.
			return FindClosestVertex( mousePos, maxDistance, typeof( object ), out closest );
		}

        /// <param name="mousePos">Mouse position.</param>
        /// <param name="maxDistance">Maximum distance threshold.</param>
        /// <param name="entType">Entity type</param>
        /// <param name="closest">Closest point to 2D mouse position.</param>
        /// <returns> The index of the point in the vertices array. </returns>
        public int FindClosestVertex( Point mousePos, double maxDistance, Type entType, out Geometry.Point3D closest )
		{
			Entities.HitVertex hit;
            // Returns the entity index from the internal search; the vertex itself is read from
            // the hit record.
            int vertexIndex = FindClosestVertexInternal(null, mousePos, maxDistance, entType, out hit);
            closest = hit.Vertex;
			return vertexIndex;
		}

        /// <param name="mousePos">Mouse position.</param>
        /// <param name="maxDistance">Maximum distance threshold.</param>
        /// <param name="closestIndex">The index of the point in the vertices array.</param>
        /// <returns> Entity index. </returns>
        public int FindClosestVertex( Point mousePos, double maxDistance, out int closestIndex )
		{
			// In this overload the return value is the entity index, and closestIndex is the
			// vertex index within that entity.
			return FindClosestVertex( mousePos, maxDistance, typeof( object ), out closestIndex );
		}

        /// <summary>
        /// Searches only the given entity, and only if it belongs to Entities, returning the hit
        /// record.
        /// </summary>
        public Entities.HitVertex FindClosestVertex( Entities.Entity entity, Point mousePos, double maxDistance)
        {
            Entities.HitVertex hit;
            FindClosestVertexInternal(entity, mousePos, maxDistance, typeof(object), out hit);

            return hit;
        }

        public int FindClosestVertex( Point mousePos, double maxDistance, out Entities.HitVertex closestVertex )
		{
			return FindClosestVertexInternal( null, mousePos, maxDistance, typeof( object ), out closestVertex );
		}

        public int FindClosestVertex(Point mousePos, double maxDistance, Type entType, out Entities.HitVertex closestVertex )
		{
			return FindClosestVertexInternal( null, mousePos, maxDistance, entType, out closestVertex );
		}

        /// <summary>
        /// Returns every vertex within the radius rather than only the nearest one.
        /// </summary>
        public List<Entities.HitVertex> FindClosestVertices(Point mousePos, double maxDistance)
        {
            return FindClosestVerticesInternal(null, mousePos, maxDistance, typeof(object));
        }

        public List<Entities.HitVertex> FindClosestVertices(Point mousePos, double maxDistance, Type entType)
        {
            return FindClosestVerticesInternal(null, mousePos, maxDistance, entType);
        }

        public List<Entities.HitVertex> FindClosestVertices(Entities.Entity entity, Point mousePos, double maxDistance)
        {

            return FindClosestVerticesInternal(entity, mousePos, maxDistance, typeof(object));
        }

        /// <summary>
        /// Gathers all vertex hits within maxDistance pixels of the mouse using a
        /// HitVertexCollector. The distance is squared once so it can be compared with squared
        /// screen distances; for example maxDistance 5 becomes 25. No transformation is passed,
        /// unlike the nearest-vertex search.
        /// </summary>
        private List<Entities.HitVertex> FindClosestVerticesInternal(Entities.Entity entity, Point mousePos, double maxDistance, Type entType)
        {
            Entities.Entity ent;

            int i, j;

            Viewport viewport = GetActiveViewport();
            int[] viewFrame = viewport.GetViewFrame();

            double dist = maxDistance * maxDistance;

            var maq = new HitVertexCollector(null, this, entType, mousePos, dist, GetWidth(), GetHeight(), viewport.Camera, viewFrame);

            if (entity != null)
            {
                // A single entity is searched only if it is in Entities, and its hits are reported
                // with entity index 0.
                if (EnsureEntityInEntities(entity))
                    entity.FindClosestVertex(maq, 0);
            }
            else
            {
                var count = this.Entities.Count;
                // An empty parent stack means visibility is tested for top-level entities.
                var stack = new Stack<Entities.BlockReference>();

                if (entType == typeof(object))
                {
                    for (i = 0; i < count; i++)
                    {
                        ent = this.Entities[i];

                        if (ent.IsVisibleAndInFrustum(stack, Layers, AttributeReferenceVisibilityMode))
                            ent.FindClosestVertex(maq, i);
                    }
                }
                else
                {
                    for (j = 0; j < count; j++)
                    {
                        ent = this.Entities[j];
                        // The type filter needs an exact runtime type match, but block references
                        // always pass so their contents can be searched.
                        if (entType == ent.GetType() || ent is Entities.BlockReference)
                        {
                            if (ent.IsVisibleAndInFrustum(stack, Layers, AttributeReferenceVisibilityMode))
                                ent.FindClosestVertex(maq, j);
                        }
                    }
                }

            }

            return maq.HitVertices;
        }


        public int FindClosestVertex( Point mousePos, double maxDistance, Type entType, out int closestIndex )
		{
			Entities.HitVertex v;
			var entityIndex = this.FindClosestVertexInternal( null, mousePos, maxDistance, entType, out v );
			closestIndex = v.VertexIndex;
			return entityIndex;
		}

        /// <summary>
        /// Searches for the single nearest vertex with a VertexHitTest under CurrentTransformation.
        /// res ends as the index of the last entity whose FindClosestVertexNearest returned true,
        /// paired with the tester's BestVertex, or -1 when none did. The single-entity overload
        /// reports index 0 and leaves closestVertex null when there is no hit.
        /// </summary>
        private int FindClosestVertexInternal( Entities.Entity entity, Point mousePos, double maxDistance, Type entType, out Entities.HitVertex closestVertex )
        {
            Entities.Entity ent;
            Entities.HitVertex closestVertexCandidate;

            var res = -1;

            int i, j;

            Viewport viewport = GetActiveViewport();
            int[] viewFrame = viewport.GetViewFrame();

            double dist = maxDistance * maxDistance;

            var maq = new VertexHitTest(CurrentTransformation, this, entType, mousePos, dist, GetWidth(), GetHeight(), viewport.Camera, viewFrame);

            if (entity != null)
            {
                closestVertex = null;
                if (EnsureEntityInEntities(entity) && entity.FindClosestVertexNearest(maq, 0))
                {
                    closestVertex = maq.BestVertex;
                    res = 0;
                }
            }
            else
            {
                var count = this.Entities.Count;
                var stack = new Stack<Entities.BlockReference>();

                if (entType == typeof(object))
                {
                    for (i = 0; i < count; i++)
                    {
                        ent = this.Entities[i];
                        if (ent.IsVisibleAndInFrustum(stack, Layers, AttributeReferenceVisibilityMode) &&
                            ent.FindClosestVertexNearest(maq, i))
                            res = i;
                    }
                }
                else
                {
                    for (j = 0; j < count; j++)
                    {
                        ent = this.Entities[j];
                        if (entType == ent.GetType() || ent is Entities.BlockReference)
                        {
                            if (ent.IsVisibleAndInFrustum(stack, Layers, AttributeReferenceVisibilityMode) &&
                                ent.FindClosestVertexNearest(maq, j))
                                res = j;
                        }
                    }
                }

                closestVertexCandidate = maq.BestVertex;

                // A vertex hit is kept apart from face, shell and surface picks by resetting those
                // indices to -1.
                if (res >= 0)
                {
                    if (closestVertexCandidate.Parents != null && closestVertexCandidate.Parents.Count > 0)
                    {
                        // For a vertex inside a block, the entity is looked up in the innermost
                        // parent block by the hit's EntityIndex.
                        ent = this.Blocks[closestVertexCandidate.Parents[closestVertexCandidate.Parents.Count - 1].BlockName].Entities[closestVertexCandidate.EntityIndex];
                    }
                    else
                    {
                        ent = this.Entities[res];
                    }

                    closestVertexCandidate.FaceIndex = -1;
                    closestVertexCandidate.ShellOrElementIndex = -1;
                    closestVertexCandidate.ParamSurfaceIndex = -1;
                }

                closestVertex = closestVertexCandidate;
            }

            return res;
		}

		/// <remarks>
		/// <para>By default the function returns the vertex which has the minimum distance to the mouse.</para>
		/// <para>Derive this class and override the function if you want a different behaviour.</para>
		/// </remarks>
		protected internal virtual bool IsCloserVertex( Geometry.Point3D projectedPt, double squareDistance, double currentMinimumSquareDistance )
		{
			// A strict comparison means that on equal distances, such as 4 against 4, the vertex
			// found first is kept.
			return squareDistance < currentMinimumSquareDistance;
		}

		public void UpdateVisibleSelection()
		{
			// Throws away the cached selection image of every viewport, so no pick uses an image
			// from before the change.
			foreach ( Viewport viewport in Viewports2 )
					viewport.Camera.RenderingCache().SelectionImage.Clear();
        }

        #endregion DrawForSelection

        #region Queries

        /// <summary>
        /// Gets the index of the item underneath a specified mouse position.
        /// </summary>
        /// <param name="mousePos">Position of the mouse cursor.</param>
        /// <returns>
        /// Returns the index of the closest visible item, or -1 if nothing is found.
        /// </returns>
        /// <param name="selectableOnly">
        /// <para>If <b>true</b> only selectable items are considered.</para>
        /// <para>If <b>false</b> selectability is ignored when computing the closest item.</para>
        /// </param>
        /// <remarks>
        /// <para>If there are more items (of the same type) projecting to the same camera position (such as overlapping circles) the one closest to the camera is selected.</para>
        /// </remarks>
        public int GetEntityUnderMouseCursor(Point mousePos, bool selectableOnly = true)
		{
            // Picks with the on-screen scene pass in non-leaf mode over the current entities,
            // returning the first index or -1 and discarding the id map.
            return PickEntityAtPoint<Entities.Entity>(GetActiveViewport(), mousePos, GetCurrentEntities(), SelectionPass.DrawSceneForPick, selectableOnly, false, false, out var idItemsMap);
		}

        public SelectedItem GetItemUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            // Takes the pass from the current selection filter and uses leaf mode only when the
            // assembly selection type is Leaf; offscreen passes may reuse the cached selection
            // image.
            return PickItemAtPoint<Entities.Entity>(GetActiveViewport(), mousePos, GetCurrentEntities(), GetDisplayMode(), ToBay(GetSelectionFilterType()), selectableOnly, false, GetAssemblySelectionType() == assemblySelectionType.Leaf);
        }

        public int GetLabelUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            // Labels are picked among Entities itself rather than the current entity list.
            return PickEntityAtPoint<Entities.Entity>(GetActiveViewport(), mousePos, this.Entities, SelectionPass.DrawForLabels, selectableOnly, false, GetAssemblySelectionType() == assemblySelectionType.Leaf, out var idItemsMap);
        }

        /// <summary>
        /// Non-offscreen passes render and pick directly. Offscreen passes reuse the camera's
        /// captured selection image and re-render only when the view matrix or the parent flag
        /// changed, or when selectableOnly differs from the setting the image was captured with.
        /// Returns null when nothing lies under the mouse.
        /// </summary>
        internal SelectedItem PickItemAtPoint<T>( Viewport viewport, Point mousePos, IList<T> entList, displayType displayMode, SelectionPass callerBay, bool selectableOnly, bool leafSelection, bool includeParentForHitFilterCallback ) where T : Entities.Entity
        {
            Dictionary<int, SelectedItem> idItemsMap = null;

            if ( callerBay != SelectionPass.DrawOffscreenBackbufferWithParents && callerBay != SelectionPass.DrawOffscreenBackbuffer && callerBay != SelectionPass.DrawOffscreenBackbufferDepths )
            {
                int index = PickEntityAtPoint( viewport, mousePos, entList, callerBay, selectableOnly, leafSelection, includeParentForHitFilterCallback, out idItemsMap );
                if ( index < 0 )
                    return null;

                // The single picked index is turned into its SelectedItem through the map built
                // during rendering.
                return MapIdsToItems( new int[] { index }, idItemsMap )[0];
            }

            if ( viewport.Camera.RenderingCache().ChangedView( viewport.Camera.GetModelViewProjectionMatrix( false ), includeParentForHitFilterCallback ) || selectableOnly != viewport.Camera.RenderingCache().SelectionImage.SelectableOnly )
            {
                RenderSelectionPass( viewport, entList, GetDisplayMode(), callerBay, ref idItemsMap, selectableOnly, leafSelection, includeParentForHitFilterCallback );

                double[] modelViewProjection = viewport.Camera.GetModelViewProjectionMatrix( false );
                // The fresh back buffer is captured together with its id map, selectability flag
                // and matrix, so later picks can compare against them.
                viewport.Camera.RenderingCache().CaptureBackbuffer( renderContext, viewport, GetActiveViewportIndex(), InstanceId, true, idItemsMap, selectableOnly, modelViewProjection, new Rectangle( viewport.Location, viewport.Size ), includeParentForHitFilterCallback, out int width, out int height, false );
                // Any inner selection image from an earlier capture no longer matches and is
                // dropped.
                viewport.Camera.RenderingCache().SelectionImage.InnerSelectionImage = null;
            }

            int entityIndex = PickEntityAtPoint( viewport, mousePos, entList, callerBay, selectableOnly, leafSelection, includeParentForHitFilterCallback, out idItemsMap );
            if ( entityIndex < 0 )
                return null;

            return MapIdsToItems( new int[] { entityIndex }, idItemsMap )[0];
        }

        /// <summary>
        /// Returns -1 with a null map when the mouse is outside the viewport. Otherwise it selects
        /// inside a square centred on the mouse and returns the first index found. Example:
        /// PickBoxSize 8 at (100, 50) gives the rectangle (96, 46, 8, 8); icon passes use size 2,
        /// giving (99, 49, 2, 2).
        /// </summary>
        private int PickEntityAtPoint<T>( Viewport viewport, Point mousePos, IList<T> entList, SelectionPass callerBay, bool selectableOnly, bool leafSelection, bool includeParentForHitFilterCallback, out Dictionary<int, SelectedItem> idItemsMap ) where T : Entities.Entity
        {
            CheckViewports();

            int index = -1;
            idItemsMap = null;

            if ( viewport.Contains( mousePos ) )
            {
                // The render context must be current before any selection drawing or buffer read.
                renderContext.MakeCurrent();

                int pickSize = PickBoxSize;
                if ( callerBay == SelectionPass.DrawForOverlayIcons || callerBay == SelectionPass.DrawForObjectManipulatorIcons )
                    pickSize = 2;

                var pickRect = new Rectangle( mousePos.X - pickSize / 2, mousePos.Y - pickSize / 2, pickSize, pickSize );
                int[] indices = SelectIndicesCore( viewport, pickRect, true, entList, callerBay, selectableOnly, leafSelection, includeParentForHitFilterCallback, out idItemsMap );

                if ( indices != null && indices.Length != 0 )
                    index = indices[0];
            }

            return index;
        }

        /// <summary>
        /// Returns how many triangles lie under the mouse and reports the first hit's point and
        /// triangle index; with no hits the point is the default Point3D and the index is -1.
        /// </summary>
        internal int IntersectTrianglesAtPoint( Entities.IFace face, Point mousePos, out Geometry.Point3D intersectionPoint, out int triangleIndex )
        {
            IList<Entities.HitTriangle> hits = GetTriangleHits( face, mousePos );

            if ( hits.Count > 0 )
            {
                intersectionPoint = hits[0].IntersectionPoint;
                triangleIndex = hits[0].TriangleIndex;
            }
            else
            {
                intersectionPoint = new Geometry.Point3D();
                triangleIndex = -1;
            }

            return hits.Count;
        }

        internal int IntersectTrianglesAtPoint( SelectedItem item, Point mousePos, out Geometry.Point3D intersectionPoint, out int triangleIndex )
        {
            IList<Entities.HitTriangle> hits = GetHitTriangles( item, mousePos );

            if ( hits.Count > 0 )
            {
                intersectionPoint = hits[0].IntersectionPoint;
                triangleIndex = hits[0].TriangleIndex;
            }
            else
            {
                intersectionPoint = new Geometry.Point3D();
                triangleIndex = -1;
            }

            return hits.Count;
        }

        internal IList<Entities.HitTriangle> GetTriangleHits( Entities.IFace face, Point mousePos )
        {
            // The cast requires face to be an Entity and throws InvalidCastException otherwise.
            return GetHitTriangles( new SelectedItem( ( Entities.Entity )face ), mousePos );
        }

		#endregion Queries
		#endregion Methods
	}
}
