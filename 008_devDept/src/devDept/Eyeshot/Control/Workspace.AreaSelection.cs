using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Linq;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
		#region Selection methods

		/// <summary>
		/// Retrieves a collection of entities which cross a specific area by processing a supplied list.
		/// </summary>
		/// <param name="entList"></param>
		/// <param name="selectionBox"></param>
		/// <param name="firstOnly"></param>
		/// <param name="selectableOnly"></param>
		/// <param name="accParentTransform"></param>
		/// <returns></returns>
		public virtual SelectedItem[] GetCrossingEntitiesLeaf(Rectangle selectionBox, IList<Entity> entList, bool firstOnly, bool selectableOnly = true, Transformation accParentTransform = null)
		{
			List<SelectedItem> infos;

			// The returned indices point into the supplied entList, while infos holds whatever
			// leaf items the frustum tests gathered.
			var topLevelItems = GetCrossingIndices(selectionBox, entList, firstOnly, selectableOnly, accParentTransform, out infos);

			// In leaf mode infos can still be null, for example when no frustum could be built, so
			// the null check turns that case into an empty array.
			if(assemblySelection == assemblySelectionType.Leaf)
				return infos?.ToArray() ?? new SelectedItem[0];

			// Outside leaf mode the indices are turned into items together with the entered
			// block-reference stack and the current selection entity list.
			return SelectedItem.ConvertIndicesToItems(topLevelItems, smallBlockReferenceParents, GetSelectionEntities()).ToArray();
		}

		/// <summary>
		/// Crossing test against a caller-supplied list; the returned indices refer to that list,
		/// and infos is left null only when no frustum can be built.
		/// </summary>
		int[] GetCrossingIndices(Rectangle selectionBox, IList<Entity> entList, bool firstOnly, bool selectableOnly, Transformation accParentTransform, out List<SelectedItem> infos)
		{
			List<int> result = new List<int>();
			infos = null;

			var viewport = GetActiveViewport();

			// A null result means no frustum was built from the box, so the method returns an
			// empty array and leaves infos null.
			var frustumPlanes = viewport.GetFrustumPlanes(selectionBox, out var segments);

			if(frustumPlanes == null)
				return result.ToArray();

			// The viewport's display mode and line-weight scale are handed to the crossing tests,
			// together with the caller's accumulated parent transformation.
			var paramsValue = new FrustumParams(frustumPlanes, segments, viewport.ActiveDisplayMode, viewport.LineWeightScale, null, MaxPatternRepetitions, this, accParentTransform)
			{
				IsLeafSelection = assemblySelection == assemblySelectionType.Leaf,
				FirstOnly = firstOnly
			};

			// Size culling is turned on only when CanUseSmallSizeStill(false) allows it; otherwise
			// SmallParams stays null and no entity is skipped for being small.
			if(CanUseSmallSizeStill(false))
				paramsValue.SmallParams = new IsSmallParams(viewport);

			for (var i = 0; i < entList.Count; ++i)
			{
				var entity = entList[i];

				if(paramsValue.SmallParams != null && entity.IsSmall(paramsValue.SmallParams))
					continue;

				// Visibility and locking are checked inline here instead of through IsSelectable,
				// so that selectableOnly can relax only the lock and selectability part.
				var layer = Layers[entity.LayerName];

				// A hidden layer or hidden entity is skipped in every case; a locked layer or a
				// non-selectable entity is skipped only when selectableOnly is true.
				if(!layer.Visible || !entity.Visible || (selectableOnly && (!entity.Selectable || layer.Locked)))
					continue;

				// IsInFrustum is the cheaper rejection and runs first; IsCrossing runs only for
				// entities that pass it, thanks to short-circuit evaluation.
				if(!entity.IsInFrustum(paramsValue) || !entity.IsCrossing(paramsValue))
					continue;

				result.Add(i);

				if(!firstOnly)
					continue;

				// With firstOnly the scan ends at the first hit, and the leaf info gathered up to
				// that point is returned with a one-element array.
				infos = paramsValue.LeafSelectionInfo;
				return result.ToArray();
			}

			infos = paramsValue.LeafSelectionInfo;
			return result.ToArray();
		}

		/// <summary>
		/// Inside an entered block reference, selection works on the entities of the block named by
		/// the reference returned by Peek; at top level it works on the workspace's own Entities.
		/// </summary>
		internal IList<Entity> GetSelectionEntities()
		{
			if(smallBlockReferenceParents == null || smallBlockReferenceParents.Count == 0)
				return Entities;

			return Blocks[smallBlockReferenceParents.Peek().BlockName].Entities;
		}

		/// <summary>
		/// Builds the transformation that maps the selection entity list into world space.
		/// </summary>
		Transformation GetSelectionTransformation()
		{
			Transformation initialParentTransformation;

			if(smallBlockReferenceParents != null && smallBlockReferenceParents.Count > 0)
			{
				// The product starts from identity and multiplies in each entered reference's full
				// transformation in the order the collection enumerates; matrix products do not
				// commute, so changing that order changes the result.
				initialParentTransformation = new Identity();

				foreach(var blockRef in smallBlockReferenceParents)
					initialParentTransformation *= blockRef.GetFullTransformation(Blocks);
			}
			else
				initialParentTransformation = CurrentTransformation;

			return initialParentTransformation;
		}

		/// <summary>
		/// Polygon counterpart of the crossing test; shts and signs are passed through unchanged to
		/// ScreenPolygonParams, and the indices refer to GetSelectionEntities().
		/// </summary>
		internal int[] GetCrossingScreenPolygonIndices(IList<Point2D> ptList, IList<Segment2D> ssList, int[] shts, double[] signs, Point2D origin, Point2D penultimate, bool firstOnly, out List<SelectedItem> infos)
		{
			List<int> result = new List<int>();
			infos = null;

			var viewport = GetActiveViewport();

			var screenConditionParams = new ScreenPolygonParams(shts, signs, ptList, ssList, origin, penultimate, viewport.ActiveDisplayMode, viewport.LineWeightScale, this, GetSelectionTransformation())
			{
				IsLeafSelection = assemblySelection == assemblySelectionType.Leaf,
				FirstOnly = firstOnly
			};

			if(CanUseSmallSizeStill(false))
				screenConditionParams.SmallParams = new IsSmallParams(viewport);

			var ents = GetSelectionEntities();

			for (var i = 0; i < ents.Count; ++i)
			{
				var entity = ents[i];

				if(screenConditionParams.SmallParams != null && entity.IsSmall(screenConditionParams.SmallParams))
					continue;

				// IsSelectable(Layers) bundles the visibility and lock checks that
				// GetCrossingIndices spells out inline, so hidden or locked entities are skipped
				// here in every case.
				if(!entity.IsSelectable(Layers))
					continue;

				if(!entity.IsCrossingScreenPolygon(screenConditionParams))
					continue;

				result.Add(i);

				if(!firstOnly)
					continue;

				infos = screenConditionParams.LeafSelectionInfo;
				return result.ToArray();
			}

			infos = screenConditionParams.LeafSelectionInfo;
			return result.ToArray();
		}

		/// <summary>
		/// Retrieves a collection of enclosed entities according to current Workspace.Camera.Position and Workspace.Camera.Target.
		/// </summary>
		/// <param name="selectionBox">Rectangular selection box in client coordinates.</param>
		/// <param name="firstOnly">If true the search is interrupted upon the first result.</param>
		/// <param name="invert">If true the selection will be inverted.</param>
		/// <param name="added">If invert is true this will indicate (in non-negative integer numbers) which enties have been added to the selection. To get their SelectedItems just call GetSelectedEntities.</param>
		/// <param name="removed">If invert is true this will indicate (in negative integer numbers) which enties have been removed from the selection. We use a list here to make use of the method List.Contains when processing the result.</param>
		[Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
		public virtual void ProcessSelectionEnclosed(Rectangle selectionBox, bool firstOnly, bool invert, out int[] added, List<int> removed)
		{
			// The removed indices are wrapped as items for the event arguments, the newer overload
			// does the work, and GetSelectionIndices turns the result back into the added and
			// removed index form.
			var eventArgs = new SelectionChangedEventArgs(null, SelectedItem.ConvertIndicesToItems(removed, GetSelectionEntities()));
			ProcessSelectionEnclosed(selectionBox, firstOnly, invert, eventArgs);
			GetSelectionIndices(eventArgs, out added, removed);
		}

		/// <summary>
		/// Retrieves a collection of enclosed entities according to current Workspace.Camera.Position and Workspace.Camera.Target.
		/// </summary>
		/// <param name="selectionBox">Rectangular selection box in client coordinates.</param>
		/// <param name="firstOnly">If true the search is interrupted upon the first result.</param>
		/// <param name="invert">If true the selection will be inverted.</param>
		/// <param name="eventArgs">Should contain at least the indices that are being removed from the selection. After the method completes the 'Added' property is populated with the indices that are being added. The relevant SelectedItems can be obtained with GetSelectedItems.</param>
		public virtual void ProcessSelectionEnclosed(Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs)
		{
			List<SelectedItem> infos;

			// On the early-return path GetEnclosedIndices sets infos to an empty list rather than
			// null, so the leaf branch below has a list to convert.
			var topLevelItems = GetEnclosedIndices(selectionBox, firstOnly, out infos);

			// Leaf mode uses the items collected during the enclosure tests; otherwise top-level
			// indices are mapped against the current selection entity list.
			SelectedItem[] selectableItems = assemblySelection == assemblySelectionType.Leaf ? infos.ToArray() : SelectedItem.ConvertIndicesToItems(topLevelItems, GetSelectionEntities()).ToArray();
			ApplySelectionItems(invert, selectableItems, eventArgs, false);
		}

		/// <summary>
		/// Gets all the enclosed entities in Workspace.Camera.Position and Workspace.Camera.Target.
		/// </summary>
		/// <param name="selectionBox">Rectangular selection box in client coordinates.</param>
		public int[] GetAllEnclosedEntities(Rectangle selectionBox)
		{
			// Collects every enclosed index with firstOnly false and discards the leaf
			// information.
			return GetEnclosedIndices(selectionBox, false, out _);
		}

		public SelectedItem[] GetAllEnclosedEntitiesLeaf(Rectangle selectionBox)
		{
			var topLevelItems = GetEnclosedIndices(selectionBox, false, out var leafInfo);

			if (assemblySelection == assemblySelectionType.Leaf)
				return leafInfo.ToArray();

			return SelectedItem.ConvertIndicesToItems(topLevelItems, GetSelectionEntities()).ToArray();
		}

		/// <summary>
		/// Enclosure test: an entity counts only if all of its vertices lie inside the frustum
		/// built from the box.
		/// </summary>
		int[] GetEnclosedIndices(Rectangle selectionBox, bool firstOnly, out List<SelectedItem> infos)
		{
			List<int> result = new List<int>();
			infos = null;

			var viewport = GetActiveViewport();

			// The segments output is discarded because the enclosure test needs only the planes.
			var cleanVersion = viewport.GetFrustumPlanes(selectionBox, out _);

			if(cleanVersion == null)
			{
				infos = new List<SelectedItem>();
				return result.ToArray();
			}

			var ents = GetSelectionEntities();

			// Wireframe mode and a line-weight scale of 0 are passed whatever the viewport shows,
			// so enclosure is judged on geometry alone, in the coordinates given by
			// GetSelectionTransformation.
			var paramsValue = new FrustumParams(cleanVersion, null, displayType.Wireframe, 0, null, MaxPatternRepetitions, this, GetSelectionTransformation())
			{
				IsLeafSelection = assemblySelection == assemblySelectionType.Leaf,
				FirstOnly = firstOnly
			};

			if(CanUseSmallSizeStill(false))
				paramsValue.SmallParams = new IsSmallParams(viewport);

			for (var i = 0; i < ents.Count; ++i)
			{
				var entity = ents[i];

				if(paramsValue.SmallParams != null && entity.IsSmall(paramsValue.SmallParams))
					continue;

				if(!entity.IsSelectable(Layers))
					continue;

				// IsInFrustum rejects cheaply first; AllVerticesInFrustum then requires every
				// vertex to be inside, which is what separates enclosing from crossing.
				if(!entity.IsInFrustum(paramsValue))
					continue;

				if(!entity.AllVerticesInFrustum(paramsValue))
					continue;

				result.Add(i);

				if(!firstOnly)
					continue;

				infos = paramsValue.LeafSelectionInfo;
				return result.ToArray();
			}

			infos = paramsValue.LeafSelectionInfo;
			return result.ToArray();
		}

		/// <summary>
		/// Polygon counterpart of the enclosure test; every vertex of an entity must fall inside
		/// the polygon.
		/// </summary>
		internal int[] GetEnclosedScreenPolygonIndices(IList<Point2D> ptList, IList<Segment2D> ssList, int[] shts, double[] signs, Point2D origin, Point2D penultimate, bool firstOnly, out List<SelectedItem> infos)
		{
			List<int> result = new List<int>();
			infos = null;

			var viewport = GetActiveViewport();
			var viewportSize = viewport.Size;
			// The caller's shts argument is not used here; the full viewport rectangle {0, 0,
			// width, height} is passed in its place.
			var viewportShts = new[] { 0, 0, viewportSize.Width, viewportSize.Height};

			var screenConditionParams = new ScreenPolygonParams(viewportShts, signs, ptList, ssList, origin, penultimate, viewport.ActiveDisplayMode, viewport.LineWeightScale, this, GetSelectionTransformation())
			{
				IsLeafSelection = assemblySelection == assemblySelectionType.Leaf,
				FirstOnly = firstOnly
			};

			if(CanUseSmallSizeStill(false))
				screenConditionParams.SmallParams = new IsSmallParams(viewport);

			var ents = GetSelectionEntities();

			for (var i = 0; i < ents.Count; ++i)
			{
				var entity = ents[i];

				if(screenConditionParams.SmallParams != null && entity.IsSmall(screenConditionParams.SmallParams))
					continue;

				if(!entity.IsSelectable(Layers))
					continue;

				if(!entity.AllVerticesInScreenPolygon(screenConditionParams))
					continue;

				result.Add(i);

				if(!firstOnly)
					continue;

				infos = screenConditionParams.LeafSelectionInfo;
				return result.ToArray();
			}

			infos = screenConditionParams.LeafSelectionInfo;
			return result.ToArray();
		}

		/// <summary>
		/// Method used to select entities in False Color rendering Mode. You shouldn't call it
		/// directly from your code unless you are customizing the rendering pipeline.
		/// </summary>
		protected virtual void DrawForSelection(DrawEntitiesParams myParams)
		{
			// The draw parameters are known to be DrawForSelectionParams during a selection pass;
			// the attributes are cloned so that changes made while walking block contents don't
			// alter the caller's copy.
			var dataParams = (DrawForSelectionParams)myParams.DrawParams;
			var parentsAttr = (GfxAttributesWire)myParams.DrawParams.Attributes.Clone();
			// Both stacks come from dataParams.Parents, so nested entities are tested for
			// selectability and visibility together with the block references that contain them.
			var parentsBoolean = GetSelectionParents(dataParams);
			var parentsFrustumVisibility = GetFullParentStack(dataParams);

			// The loop starts at the index returned by GetOutOfScopeHdlCount; entries before it
			// are neither drawn nor counted in FalseColorIndex.
			for (int i = GetOutOfScopeHdlCount(myParams); i < myParams.entList.Count; ++i)
			{
				var entity = myParams.entList[i];

				// Block references whose block name starts with the prefix from the resource
				// string are skipped entirely, including the FalseColorIndex increment at the end
				// of the loop.
				if (entity is BlockReference blockRef && blockRef.BlockName.StartsWith(ResourceStrings.GetString(984986743)))
					continue;

				// && binds tighter than ||, so this reads !SelectableOnly || (selectable && layer
				// not locked); an entity that fails it is not drawn and only marks the camera's
				// z-buffer data dirty.
				if(!myParams.SelectableOnly || entity.GetSelectability(parentsBoolean) && !Layers.GetItemFast(entity.LayerName).Locked)
				{
					if((myParams.smallParams == null || !entity.IsSmall(myParams.smallParams)) && entity.IsVisibleAndInFrustum(parentsFrustumVisibility, Layers, AttributeReferenceVisibilityMode))
					{
						// DrawForSelection is passed as the recursion callback for block contents;
						// when the call returns false, continue skips both the draw callback and
						// the FalseColorIndex increment.
						if(!PropagateAttributesAndProcessBlockReferenceForSelection(myParams, entity, parentsAttr, DrawForSelection))
							continue;

						myParams.drawCallBack.Invoke(entity, dataParams);
					}
				}
				else
					dataParams.Viewport.Camera.ZBufferData.Dirty = true;

				// Sub-entity passes (faces, edges, vertices, sub-curves, sketch items) do not
				// advance the per-entity index here.
				if (dataParams.InternalSelection)
					continue;

				// Inside a block without leaf selection, nested entities share their parent's
				// index, so only the top level advances it.
				if (dataParams.Parents.Count != 0 && !dataParams.LeafSelection)
					continue;

				// Hidden or culled entities still advance the index. Example: for a list [A, B
				// hidden, C] starting at 5, A draws with 5, B draws nothing but moves the index to
				// 7, and C draws with 7.
				if (!(entity is NestedEntity))
					dataParams.FalseColorIndex++;
			}

			// Runs at the end of every call, including each recursive call made for block
			// contents.
			resetBlockRefProcessingState();
		}

		/// <summary>
		/// Variant used for whole-entity passes inside an entered block reference: it starts at
		/// index 0, skips no reference by name, applies no size culling, and advances the index
		/// only while myParams.InScope is set.
		/// </summary>
		void DrawEntitiesForSelection2(DrawEntitiesParams myParams)
		{
			var dataParams = (DrawForSelectionParams)myParams.DrawParams;
			var parentsAttr = (GfxAttributesWire)myParams.DrawParams.Attributes.Clone();

			var parentsBoolean = GetSelectionParents(dataParams);
			var parentsFrustum = GetFullParentStack(dataParams);

			for (int i = 0; i < myParams.entList.Count; ++i)
			{
				var entity = myParams.entList[i];

				if (!myParams.SelectableOnly || entity.GetSelectability(parentsBoolean) && !Layers[entity.LayerName].Locked)
				{
					if(entity.IsVisibleAndInFrustum(parentsFrustum, Layers, AttributeReferenceVisibilityMode))
					{
						if(!PropagateAttributesAndProcessBlockReferenceForSelection(myParams, entity, parentsAttr, DrawEntitiesForSelection2))
							continue;

						myParams.drawCallBack(entity, dataParams);
					}
				}
				else
					dataParams.Viewport.Camera.ZBufferData.Dirty = true;

				if (dataParams.InternalSelection)
					continue;

				// Only entities drawn while InScope is set take up an index; NestedEntity
				// instances never do.
				if (myParams.InScope && !(entity is NestedEntity))
					dataParams.FalseColorIndex++;
			}

			resetBlockRefProcessingState();
		}

		#endregion Selection methods

		/// <summary>
		/// Runs one selection render pass of the kind given by drawSelected and returns the
		/// id-to-item map through idItemsMap; the work sits between BeginDrawForSelection and
		/// EndDrawForSelection.
		/// </summary>
		private void DrawSelectionPass(Viewport viewport, IList<Entity> entities, displayType displayMode, DrawPass2 drawSelected, ref Dictionary<int, SelectedItem> idItemsMap, bool selectableOnly, bool highPerformanceDrawForSelection, bool leafSelection)
		{
			renderContext.BeginDrawForSelection();

			WorkspaceDrawForSelectionEntityDelegate drawCallBack;
			DrawEntitiesParams drawEntitiesParams;

			var shaderParameters = new ShaderParameters(renderContext)
			{
				ViewFrame = viewport.GetViewFrame(),
				Camera = viewport.Camera,
				ShadowMode = RenderedDisplaySettings.ShadowMode,
				ShadowQuality = RenderedDisplaySettings.RealisticShadowQuality
			};

			PrepareSelectionViewport(drawSelected, viewport, shaderParameters);

			renderContext.SetLighting(false);
			// Lighting is turned off and the target is cleared to white before anything is drawn.
			renderContext.ClearColor(Color.White);

			// internalSelection is true for passes that pick parts of entities (faces, edges,
			// vertices, sub-curves, sub-contours, sketch points or curves) rather than whole
			// entities.
			bool internalSelection = (drawSelected & (DrawPass2.Faces | DrawPass2.Edges | DrawPass2.Vertices)) != 0 || drawSelected == DrawPass2.SubCurves || drawSelected == DrawPass2.SubContours || (drawSelected & (DrawPass2.SketchPoints | DrawPass2.SketchCurves)) != 0;

			renderContext.SetState(depthStencilStateType.DepthTestLess);
			// The first flag is false for internal passes, so that part of the clear differs
			// between sub-entity and whole-entity passes.
			renderContext.ClearDepthStencil(!internalSelection, true, 0);

			var pi = 0;

			renderContext.SetShader(shaderType.ColorFlat);

			// renderActiveObject is true for the whole-entity pass and for internal passes, and
			// false for Overlay, Manipulator and VisibleEntities.
			bool renderActiveObject = drawSelected == DrawPass2.Entities | internalSelection;

			// The stencil mask is applied only when selecting visible entities by polygon and
			// model geometry is drawn; it is reset after drawing.
			if (currentAction == actionType.SelectVisibleByPolygon & renderActiveObject)
				ViewportController.ApplyStencilMask(renderContext, viewport.Size, internalSelection);

			if (renderActiveObject)
				renderContext.ProcessClippingPlanes(ClippingPlanes, true);
			else
				renderContext.DisableClipPlanes();

			// Wireframe model passes use a fixed fill-and-back-face-cull state; every other pass
			// takes the rasterizer state of the viewport's display mode.
			if (displayMode == displayType.Wireframe & renderActiveObject)
				renderContext.SetState(rasterizerStateType.CCW_PolygonFill_CullFaceBack_NoPolygonOffset, false);
			else
				SetRasterizerStateForDisplay(GetDisplayModeSettings(viewport.DisplayMode), false);

			if (drawSelected == DrawPass2.VisibleEntities)
			{
				// evaluate only visibility of fully contained entities
				renderContext.SetState(depthStencilStateType.DepthTestOff);
				// The VisibleEntities pass gets its map straight from the viewport with depth
				// testing off, starting from index 0, and skips the draw loops below.
				idItemsMap = viewport.GetVisibleEntities(pi, selectableOnly);
				renderContext.SetState(depthStencilStateType.DepthTestLess);
			}
			else
			{
				BlockKeyedCollection blocks = null;

				// Model passes draw against the merged blocks, the manipulator pass against
				// ExtraBlocks, and the overlay pass with no blocks.
				if(renderActiveObject)
					blocks = GetMergedBlocks();
				else if (drawSelected == DrawPass2.Manipulator)
					blocks = ExtraBlocks;

				if (currentAction != actionType.SelectVisibleByPolygon || !renderActiveObject)
					renderContext.SetState(internalSelection ? depthStencilStateType.DepthTestLessStencilEqual : depthStencilStateType.DepthTestLess);

				// Entity visibility is recomputed only for the whole-entity pass, by the bulk
				// routine in high-performance mode and per entity against the full frustum
				// otherwise.
				if (drawSelected == DrawPass2.Entities)
				{
					var data = CreateVisibilityParams(IndexOfViewport(viewport), entities);

					if (highPerformanceDrawForSelection)
						ComputeEntitiesVisibility(data, false, blocks, false, false);
					else
						ComputeEntityVisibility(data, new FrustumParams(viewport.GetFrustumPlanes(false), this, blocks));
				}

				if ((drawSelected & DrawPass2.Vertices) != 0)
					SetPointPreviewState(viewport);

				renderContext.SetColorWireframe(Color.White);

				var drawForSelectionParams = new DrawForSelectionParams(viewport, blocks, shaderParameters)
				{
					LineWeightFactor = 0,
					Attributes = new GfxAttributesWire(Layers),
					ParentSelected = false,
					SelectionStatus = selectionStatusType.Included,
					PlanarReflections = false,
					LeafSelection = leafSelection,
					InternalSelection = internalSelection
				};

				// A fresh map is allocated only for leaf selection; otherwise whatever map the
				// parameter object already holds is the one returned at the end.
				if (leafSelection)
					drawForSelectionParams.IdItemsMap = new Dictionary<int, SelectedItem>();

				IsSmallParams ptSmallParams = null;

				if (drawSelected != DrawPass2.Manipulator && drawSelected != DrawPass2.Overlay && CanUseSmallSizeStill(false))
					ptSmallParams = new IsSmallParams(viewport);

				drawEntitiesParams = new DrawEntitiesParams(this, entities, drawForSelectionParams, ptSmallParams, false)
				{
					SelectableOnly = selectableOnly
				};

				// Layer 0's lock is saved and cleared for overlay and manipulator passes so that
				// the lock test in the draw loops doesn't exclude their layer-0 entities; it is
				// restored after drawing.
				var temp = Layers[0].Locked;

				if (!renderActiveObject)
					Layers[0].Locked = false;

				// Overlay and manipulator passes always take the shaded branch, whatever the
				// display mode is.
				if (drawSelected == DrawPass2.Overlay || drawSelected == DrawPass2.Manipulator)
					displayMode = displayType.Shaded;

				// Internal passes switch the camera projection for the duration of the draw and
				// switch it back afterwards.
				if (internalSelection)
					SetCameraProjection(viewport.Camera, true);

				if (displayMode == displayType.Wireframe)
				{
					// Case labels are exact flag combinations; no Faces case exists here, so any
					// face combination falls to the default wireframe callback. Delegates joined
					// with += run in order for each entity.
					switch (drawSelected)
					{
						case DrawPass2.Edges | DrawPass2.Vertices:
							// Vertex passes lock shaders and the lock is released after drawing;
							// in the shaded branch only the vertices-alone case locks them.
							renderContext.LockShaders(true);
							drawCallBack = ApplyDrawForSelectionEdges;
							drawCallBack += ApplyDrawForSelectionVertices;
							break;
						case DrawPass2.Edges:
							drawCallBack = ApplyDrawForSelectionEdges;
							break;
						case DrawPass2.Vertices:
							renderContext.LockShaders(true);
							drawCallBack = ApplyDrawForSelectionVertices;
							break;
						case DrawPass2.SubCurves:
							drawCallBack = ApplyDrawForSelectionSubCurves;
							break;
						case DrawPass2.SubContours:
							drawCallBack = ApplyDrawForSelectionSubContours;
							break;
						case DrawPass2.SketchPoints | DrawPass2.SketchCurves:
							drawCallBack = ApplyDrawForSelectionSketchCurves;
							drawCallBack += ApplyDrawForSelectionSketchPoints;
							break;
						case DrawPass2.SketchPoints:
							drawCallBack = ApplyDrawForSelectionSketchPoints;
							break;
						case DrawPass2.SketchCurves:
							drawCallBack = ApplyDrawForSelectionSketchCurves;
							break;
						default:
							drawCallBack = ApplyDrawForSelectionWireframe;
							break;
					}

					// Isocurves follow the wireframe display settings only in this branch.
					drawEntitiesParams.DrawParams.Isocurves = WireframeDisplaySettings.ShowInternalWires;
					drawEntitiesParams.drawCallBack = drawCallBack;
					DrawEntitiesForSelection(drawEntitiesParams);
				}
				else
				{
					switch (drawSelected)
					{
						case DrawPass2.Faces | DrawPass2.Edges | DrawPass2.Vertices:
							drawCallBack = ApplyDrawForSelectionFaces;
							drawCallBack += ApplyDrawForSelectionEdges;
							drawCallBack += ApplyDrawForSelectionVertices;
							break;
						case DrawPass2.Faces | DrawPass2.Edges:
							drawCallBack = ApplyDrawForSelectionFaces;
							drawCallBack += ApplyDrawForSelectionEdges;
							break;
						case DrawPass2.Faces | DrawPass2.Vertices:
							drawCallBack = ApplyDrawForSelectionFaces;
							drawCallBack += ApplyDrawForSelectionVertices;
							break;
						case DrawPass2.Edges | DrawPass2.Vertices:
							drawCallBack = ApplyDrawForSelectionEdges;
							drawCallBack += ApplyDrawForSelectionVertices;
							break;
						case DrawPass2.Faces:
							drawCallBack = ApplyDrawForSelectionFaces;
							break;
						case DrawPass2.Edges:
							drawCallBack = ApplyDrawForSelectionEdges;
							break;
						case DrawPass2.Vertices:
							drawCallBack = ApplyDrawForSelectionVertices;
							renderContext.LockShaders(true);
							break;
						case DrawPass2.SubCurves:
							drawCallBack = ApplyDrawForSelectionSubCurves;
							break;
						case DrawPass2.SubContours:
							drawCallBack = ApplyDrawForSelectionSubContours;
							break;
						case DrawPass2.SketchPoints | DrawPass2.SketchCurves:
							drawCallBack = ApplyDrawForSelectionSketchCurves;
							drawCallBack += ApplyDrawForSelectionSketchPoints;
							break;
						case DrawPass2.SketchPoints:
							drawCallBack = ApplyDrawForSelectionSketchPoints;
							break;
						case DrawPass2.SketchCurves:
							drawCallBack = ApplyDrawForSelectionSketchCurves;
							break;
						default:
							drawCallBack = ApplyDrawForSelection;
							break;
					}

					drawEntitiesParams.drawCallBack = drawCallBack;

					// DrawForSelection handles internal passes, non-model passes and top-level
					// selection; only a whole-entity pass inside an entered block reference uses
					// the scoped loop.
					if (((DrawForSelectionParams)drawEntitiesParams.DrawParams).InternalSelection || smallBlockReferenceParents == null || smallBlockReferenceParents.Count == 0 || !renderActiveObject)
						DrawForSelection(drawEntitiesParams);
					else
					{
						renderContext.SetColorWireframe(Color.White);
						drawEntitiesParams.SelectInScope = true;
						DrawEntitiesForSelection2(drawEntitiesParams);
					}
				}

				if (internalSelection)
					SetCameraProjection(viewport.Camera, false);

				Layers[0].Locked = temp;
				// The map is read back from the draw parameters, so it holds what the callbacks
				// added during drawing.
				idItemsMap = ((DrawForSelectionParams)drawEntitiesParams.DrawParams).IdItemsMap;
				renderContext.LockShaders(false);
			}

			if (currentAction == actionType.SelectVisibleByPolygon)
				ViewportController.ResetStencil(renderContext);

			renderContext.DisableClipPlanes();
			renderContext.UpdateConstantBufferPerFrame(null);

			// Every pass other than the whole-entity one leaves the camera's z-buffer data marked
			// dirty.
			if (drawSelected != DrawPass2.Entities)
				viewport.Camera.ZBufferData.Dirty = true;

			renderContext.EndDrawForSelection();
		}

		/// <summary>
		/// The visibility parameters use the workspace's overall bounding box as the global extent,
		/// together with the current layers and animation state.
		/// </summary>
		internal ComputeEntitiesVisibilityParams CreateVisibilityParams(int viewportIndex, IList<Entity> entities)
		{
			var orderedVisibility = new ComputeEntitiesVisibilityParams
			{
				viewportIndex = viewportIndex,
				boundingBox = boundingBox,
				entities = entities,
				entityGlobalMin = boundingBox.Min,
				entityGlobalMax = boundingBox.Max,
				layers = Layers,
				animating = IsAnimationActive()
			};

			return orderedVisibility;
		}

		void PrepareSelectionViewport(DrawPass2 drawSelected, Viewport viewport, ShaderParameters shaderParameters)
		{
			// The render is updated and the view frame is read and applied again before the
			// per-pass camera or overlay setup.
			viewport.RenderUpdateAll(ControlHeight(), true);
			int[] viewFrame = viewport.GetViewFrame();
			viewport.SetViewFrame(viewFrame);

			switch (drawSelected)
			{
				case DrawPass2.Overlay:
					viewport.HeadsUpDisplay?.DrawGeometry(new DrawSceneParams { Viewport = viewport, RenderContext = renderContext }, false, false);
					break;
				case DrawPass2.Faces:
				case DrawPass2.Edges:
				case DrawPass2.Faces | DrawPass2.Edges:
				case DrawPass2.Vertices:
				case DrawPass2.Faces | DrawPass2.Vertices:
				case DrawPass2.Edges | DrawPass2.Vertices:
				case DrawPass2.Faces | DrawPass2.Edges | DrawPass2.Vertices:
				case DrawPass2.Entities:
				case DrawPass2.SubCurves:
				case DrawPass2.SubContours:
				case DrawPass2.SketchPoints:
				case DrawPass2.SketchCurves:
				case DrawPass2.SketchPoints | DrawPass2.SketchCurves:
					// All model-geometry passes set up the camera's model-view-projection with a
					// centered eye position; DrawPass2 values not listed get no extra setup.
					viewport.Camera.SetupModelViewProjection(System.Drawing.RectangleF.Empty, true, false, false, CameraEyePosType.Center, true);
					break;
				case DrawPass2.Manipulator:
				{
					// The manipulator's screen-to-world mapping is updated for this frame before
					// its render state and geometry parameters are set with unit draw scale.
					objectManipulator.UpdateScreenToWorld(viewport, viewFrame);
					DrawSceneParams renderParams = new DrawSceneParams { Viewport = viewport, DrawScale = 1, CameraEyePos = CameraEyePosType.Center, RenderContext = renderContext };
					objectManipulator.SetRenderState(renderParams, false);
					objectManipulator.SetGeometryParams(renderParams, false, false);
				}
					break;
				case DrawPass2.VisibleEntities:
					viewport.SetupForVisibleEntities(ControlHeight());
					break;
			}
		}

		/// <summary>
		/// Gets or sets whether the selection color or the model color is shown for new items.
		/// Can be changed at any time to change the behaviour at runtime, however will only
		/// be effective when the selection is reset and new items are added.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool SuspendSetColorForSelection
		{
			// The property reads and writes IsSelectionDirty; while true, both the selection color
			// and the map update below are skipped.
			get { return IsSelectionDirty; }
			set { IsSelectionDirty = value; }
		}

		/// <summary>
		/// Method used to select entities in False Color rendering Mode. You shouldn't call it
		/// directly from your code unless you are customizing the selection pipeline.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="item"></param>
		/// <param name="partIndex"></param>
		/// <param name="shellIndex"></param>
		public void SetColorDrawForSelectionAndUpdateIdItemsMap<T>(DrawForSelectionParams data, ISelectableItem item, int partIndex = -1, int shellIndex = -1) where T : SelectedItem, new()
		{
			// The color is set from the current FalseColorIndex, and the same index becomes the
			// map key; a second Add with an unchanged index makes Dictionary.Add throw, so the
			// index must move on between items.
			SetColorDrawForSelection(data.FalseColorIndex);

			if (!SuspendSetColorForSelection)
			{
				// partIndex -1 stores a plain SelectedItem; any other value builds a T through its
				// parameterless constructor and initializes it with the part and shell indices.
				if (partIndex == -1)
					data.IdItemsMap.Add(data.FalseColorIndex, new SelectedItem(data.Parents, item));
				else
				{
					var p = new T();
					p.Init(data.Parents, item, partIndex, shellIndex, -1, null);
					data.IdItemsMap.Add(data.FalseColorIndex, p);
				}
			}
		}

		/// <summary>
		/// Method used to select entities in False Color rendering Mode. You shouldn't call it
		/// directly from your code unless you are customizing the rendering pipeline.
		/// </summary>
		/// <param name="currentEntityId"></param>
		public void SetColorDrawForSelection(int currentEntityId)
		{
			if (!SuspendSetColorForSelection)
			{
				// The render context converts the id into an RGB triple, which becomes the flat
				// wireframe color for whatever is drawn next.
				renderContext.GetRGBForSelection(currentEntityId, out byte r, out byte g, out byte b);
				renderContext.SetColorWireframe(Color.FromArgb(r,g,b));
			}
		}
	}
}
