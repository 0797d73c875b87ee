/*
 * Draws the entities of a list in one rendering pass each: direction arrows, vertices, normals,
 * wireframe, flat, transparent and fast transparent. It also sets up scene shaders and states and
 * supplies per-entity selection adapters. Each pass clones the incoming attributes once and takes
 * the parent stack of block references. It then loops over the list: it filters visibility, copies
 * the clone back, applies the entity's layer and material, resolves selection, sets projection and
 * color, and calls one entity draw method. A block reference is expanded by calling the same pass
 * back for its content, so nested blocks recurse. Transparent entities are deferred by setting
 * transparencyFound, and each loop ends by flushing buffered lines. The RasterizerState field set
 * by SetRasterizerState is set again for polygons by ApplyPrimitiveStates.
 */
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
		#region Internal functions

		private void SetupPointRendering(Viewport viewport)
		{
			renderContext.SetShader(shaderType.Points);
			// The point size is the viewport's reverse zoom multiplier times the height of the
			// scaling level, so a multiplier of 2 with a height of 1.5 gives a size of 3.
			renderContext.SetPointSize(viewport.ReverseZoomMultiplier * GetScalingLevel().Height, false, false);
			renderContext.SetState(rasterizerStateType.CCW_PolygonPoint);
		}

		private void DrawBlockEntities(DrawEntitiesParams myParams)
		{
			DrawParams drawParams = myParams.DrawParams;

			// The clone is taken once before the loop and copied back into the shared attributes
			// for each entity. This way the colors applied for one entity do not carry into the
			// next.
			var prevAttributes = (GfxAttributes)drawParams.Attributes.Clone();

			// Lighting is turned off for every entity drawn in this pass.
			renderContext.SetLighting(false);

			// Stack containing backtrack of current block reference (stack permits for nested block references)
			var stack = GetFullParents(drawParams);

			for (int i = 0; i < myParams.entList.Count; i++)
			{
				Entity ent = myParams.entList[i];

				if (!IsEntityDrawable(myParams.simplify, ent, stack))
					continue;

				// A block reference draws its content by calling this same method back, so nested
				// blocks recurse. The reference itself then returns false and is skipped here.
				if (!PrepareEntityForDraw(myParams, ent, prevAttributes, DrawBlockEntities))
					continue;

				var selected = IsSelectedForDraw(drawParams.ParentSelected, drawParams, ent);

				// selected is true when the entity or a parent is selected. selectionFound is true
				// only when the entity should also get the selection look in this pass, so it is
				// false when drawing gray or when a halo takes over.
				var selectionFound = ResolveSelectionState(selected, drawParams);

				// When ShouldDrawStaticHalo returns true, the entity is not drawn in this pass at
				// all.
				if (!ShouldDrawStaticHalo(selectionFound, myParams))
				{
					SetCameraProjection(drawParams.Viewport.Camera, selectionFound);

					ApplyWireSelectionColor(drawParams, drawParams.Attributes.GetColor(), selectionFound);

					// The weight is looked up with no parent, so a by-parent weight falls back to
					// the layer's weight.
					renderContext.SetLineSize(GetEntityLineWeight(ent, null, Layers), true, false);

					drawParams.RenderContext = renderContext;

					ent.DrawDirection(drawParams);
				}
			}
		}

		private bool IsEntityDrawable(bool simplify, Entity ent, Stack<BlockReference> stack)
		{
			// Visibility is computed from the parent stack, layers and attribute visibility mode
			// in four cases: simplify is off, no hidden entities are set, the entity is an
			// attribute reference, or a block reference is current. In every other case the cached
			// visibleAndInFrustum flag is returned without recomputing.
			if (!simplify || HiddenEntities == null || ent is AttributeReference || CurrentBlockReference != null)
				return ent.IsVisibleAndInFrustum(stack, Layers, AttributeReferenceVisibilityMode);

			return ent.visibleAndInFrustum;
		}

		internal bool IsSelectedForDraw<T>(bool parentSelected, T drawParams, Entity ent) where T : DrawParams
		{
			// A selected parent makes the entity count as selected, whatever the entity's own
			// state.
			return parentSelected || ent.IsSelected(drawParams.Parents, drawParams.SelectionStatus);
		}

		internal bool ResolveSelectionState<T>(bool selected, T drawParams) where T : DrawParams
		{
			// Example: a selected entity while ForceGray is set gives false, so it takes the gray
			// path rather than the selection color.
			return selected && !drawParams.ForceGray && !IsHaloDrawingRequired(drawParams);
		}

		private bool IsHaloDrawingRequired<T>(T drawParams) where T : DrawParams
		{
			IViewportInternal viewportInternal = drawParams.viewportInternal;

			// Because && binds tighter than ||, this is true in two cases. The first is permanent
			// selection with static compositing, outside the static halo drawing. The second is
			// temporary selection with dynamic compositing, outside the dynamic halo drawing. In
			// either case ResolveSelectionState drops the selection look for the normal pass.
			return !drawParams.IsDrawingForHaloStatic && UsesStaticSelectionCompositing(viewportInternal) && drawParams.SelectionStatus == selectionStatusType.Permanent ||
				   !drawParams.IsDrawingForHaloDynamic && UsesDynamicSelectionCompositing(viewportInternal) && drawParams.SelectionStatus == selectionStatusType.Temporary;
		}

		#endregion
		
		#region Viewport and scene setup

		private void PrepareSceneShaders(DrawSceneParams myParams, DisplayModeSettings settings, bool polygonOffset)
		{
			renderContext.InitializePreviousColors();

			// The rasterizer state is set before the shader check, so it applies with or without
			// shader support.
			SetRasterizerState(settings, polygonOffset);

			// Without shader support, only the texture environment is reset. The shader and the
			// per-frame constant buffer are set up only when shaders are available.
			if (!renderContext.ShadersSupported)
			{
				renderContext.ResetTextureEnvMode();
				return;
			}

			renderContext.GetShaderAndEnable(myParams.ShaderParams);
			renderContext.UpdateConstantBufferPerFrame(myParams.ShaderParams);
		}

		private bool ShowsWires(DisplayModeSettings settings)
		{
			// Edges or internal wires being shown turns on polygon offset in SetRasterizerState.
			return settings.ShowEdges || settings != null && settings.ShowInternalWires;
		}

		private void SetRasterizerState(DisplayModeSettings settings, bool polygonOffset)
		{
			// Two flags give four states: back-face culling on or off, and polygon offset on or
			// off. Example: the cull method with edges shown gives
			// CCW_PolygonFill_CullFaceBack_PolygonOffset. Offset pushes the filled polygons back
			// in depth, so wires drawn over them are not hidden.
			bool cullBackFaces = BackfaceOptions.ColorMethod == backfaceColorMethodType.Cull;

			bool useOffset = polygonOffset || ShowsWires(settings);

			if (cullBackFaces)
			{
				if (useOffset)
					RasterizerState = rasterizerStateType.CCW_PolygonFill_CullFaceBack_PolygonOffset;
				else
					RasterizerState = rasterizerStateType.CCW_PolygonFill_CullFaceBack;
			}
			else if (useOffset)
			{
				RasterizerState = rasterizerStateType.CCW_PolygonFill_NoCullFace_PolygonOffset;
			}
			else
			{
				RasterizerState = rasterizerStateType.CCW_PolygonFill_NoCullFace;
			}

			// The chosen state is kept in RasterizerState, so ApplyPrimitiveStates and its overlay
			// variant can set it again for polygons after other passes changed it.
			renderContext.SetState(RasterizerState);
		}

		#endregion

		#region Protected functions

		protected void PostRemoveJitteringForFastZPR(RenderContextBase renderContext)
		{
			// This must pair with PreRemoveJitteringForFastZPR on the same render context, because
			// it pops the model-view matrix that call pushed.
			renderContext.PopModelView();
		}

		protected void PreRemoveJitteringForFastZPR(DrawSceneParams myParams, bool removeSceneTransformation = false)
		{
			// The push comes before any camera change, so the pop in PostRemoveJitteringForFastZPR
			// restores the model-view matrix saved at this point.
			myParams.RenderContext.PushModelView();

			if (removeSceneTransformation)
				myParams.Viewport.Camera.RemoveSceneTransformation();
		}

		#endregion

		#region Viewport and scene setup

	    internal DisplayModeSettings GetDisplayModeSettings(displayType displayMode)
	    {
		    // Wireframe maps to DisplayModeOptions and flat to the flatSettings field. Any mode
		    // not listed falls back to the shaded settings.
		    switch (displayMode)
		    {
				case displayType.Wireframe:               return DisplayModeOptions;
				case displayType.Flat:                    return flatSettings;
				case displayType.Shaded:                  return ShadedDisplayOptions;
				case displayType.Rendered:                return RenderedDisplayOptions;
				case displayType.HiddenLines:             return HiddenLinesOptions;
				default:								  return ShadedDisplayOptions;
		    }
	    }

	    protected virtual void DrawVertices(DrawEntitiesParams myParams)
		{
			// Any selection status other than None switches to the selected vertex pass, which
			// draws through DrawSelectedVertices instead.
			if (myParams.DrawParams.SelectionStatus != selectionStatusType.None)
			{
				DrawSelectedVertexPass(myParams);
				return;
			}
			
			// The clone is restored into the shared attributes for each entity by
			// PrepareEntityForDraw.
			var prevAttributes = (GfxAttributes)myParams.DrawParams.Attributes.Clone();

			var stack = GetFullParents(myParams.DrawParams);

		    for (int i = 0; i < myParams.entList.Count; i++)
			{
			    Entity ent = myParams.entList[i];

				if (!ent.IsVisibleAndInFrustum(stack, Layers, AttributeReferenceVisibilityMode))
					continue;
				
				if (!PrepareEntityForDraw(myParams, ent, prevAttributes, DrawVertices))
					continue;

				// ForceGray is updated per entity before selection is resolved, since
				// ResolveSelectionState and the color both depend on it.
				UpdateForceGray(myParams.DrawParams, ent);
				
				var selected = IsSelectedForDraw(myParams.DrawParams.ParentSelected, myParams.DrawParams, ent);
			    
			    var selectionFound = ResolveSelectionState(selected, myParams.DrawParams);

				// The raw selected flag is recorded even when gray or halo drawing drops the
				// selection look. This way the caller learns that the list holds a selection.
				myParams.selectionFound |= selected;

				if (!ShouldDrawStaticHalo(selectionFound, myParams))
				{
					SetCameraProjection(myParams.DrawParams.Viewport.Camera, selectionFound);

					ApplyWireframeSelection(myParams.DrawParams, myParams.DrawParams.Attributes.GetColor(myParams.DrawParams.ForceGray, this, ent, false, myParams.shouldUseSeparateBuffers), myParams.DrawParams.SelectionColor, selectionFound);
					
					ent.DrawVertices(myParams.DrawParams);
				}
			}
		}

	    /// <summary>
	    /// This follows the same steps as DrawVertices. Its block callback is itself, so nested
	    /// blocks keep drawing selected vertices.
	    /// </summary>
	    private void DrawSelectedVertexPass(DrawEntitiesParams myParams)
	    {
		    var prevAttributes = (GfxAttributes)myParams.DrawParams.Attributes.Clone();
		    
		    var stack = GetFullParents(myParams.DrawParams);

		    for (int i = 0; i < myParams.entList.Count; i++)
			{
				Entity ent = myParams.entList[i];

				if (!ent.IsVisibleAndInFrustum(stack, Layers, AttributeReferenceVisibilityMode))
					continue;
				
				if (!PrepareEntityForDraw(myParams, ent, prevAttributes, DrawSelectedVertexPass))
					continue;

				UpdateForceGray(myParams.DrawParams, ent);
				
				var selected = IsSelectedForDraw(myParams.DrawParams.ParentSelected, myParams.DrawParams, ent);
			    
			    var selectionFound = ResolveSelectionState(selected, myParams.DrawParams);

				myParams.selectionFound |= selected;

				if (!ShouldDrawStaticHalo(selectionFound, myParams))
				{
					SetCameraProjection(myParams.DrawParams.Viewport.Camera, selectionFound);

					ApplyWireframeSelection(myParams.DrawParams, myParams.DrawParams.Attributes.GetColor(myParams.DrawParams.ForceGray, this, ent, false, myParams.shouldUseSeparateBuffers), myParams.DrawParams.SelectionColor, selectionFound);
					
					ent.DrawSelectedVertices(myParams.DrawParams);
				}
			}
	    }

		private void DrawNormalsPass(DrawEntitiesParams myParams)
		{
			var stack = GetFullParents(myParams.DrawParams);

			for (int i = 0; i < myParams.entList.Count; i++)
			{
				Entity ent = myParams.entList[i];

				if (ent.IsVisibleAndInFrustum(stack, Layers, AttributeReferenceVisibilityMode))
				{
					// A block reference draws its content's normals through this same pass, and
					// DrawNormals is then still called on the reference itself.
					if (ent is BlockReference) ((BlockReference)ent).Draw(myParams, DrawNormalsPass);

					ent.DrawNormals(myParams.DrawParams);
				}
			}
		}

	    private bool HasSelectableNature(Entity ent)
	    {
		    // True only for the mesh, surface and reference mesh natures.
		    return ent.entityNature == entityNatureType.Mesh || ent.entityNature == entityNatureType.Surface || ent.entityNature == entityNatureType.ReferenceMesh;
	    }

	    internal static void DrawSelectionPass(Entity entity, GfxDrawForSelectionParams drawForSelectionParams)
	    {
		    // Each of these static adapters forwards to one DrawForSelection method of the entity.
		    // This gives every selection pass the same (Entity, GfxDrawForSelectionParams)
		    // signature.
		    entity.DrawForSelection(drawForSelectionParams);
	    }

	    internal static void DrawSelectionFacesPass(Entity entity, GfxDrawForSelectionParams drawForSelectionParams)
	    {
		    entity.DrawForSelectionFaces(drawForSelectionParams);
	    }

	    internal static void DrawSelectionEdgesPass(Entity entity, GfxDrawForSelectionParams drawForSelectionParams)
	    {
		    entity.DrawForSelectionEdges(drawForSelectionParams);
	    }

	    internal static void DrawSelectionVerticesPass(Entity entity, GfxDrawForSelectionParams drawForSelectionParams)
	    {
		    entity.DrawForSelectionVertices(drawForSelectionParams);
	    }

	    internal static void DrawSelectionSubCurvesPass(Entity entity, GfxDrawForSelectionParams drawForSelectionParams)
	    {
		    entity.DrawForSelectionSubCurves(drawForSelectionParams);
	    }

	    internal static void DrawSelectionSubContoursPass(Entity entity, GfxDrawForSelectionParams drawForSelectionParams)
	    {
		    entity.DrawForSelectionSubContours(drawForSelectionParams);
	    }

	    internal static void DrawSelectionSketchPointsPass(Entity entity, GfxDrawForSelectionParams drawForSelectionParams)
	    {
		    entity.DrawForSelectionSketchPoints(drawForSelectionParams);
	    }

	    internal static void DrawSelectionSketchCurvesPass(Entity entity, GfxDrawForSelectionParams drawForSelectionParams)
	    {
		    entity.DrawForSelectionSketchCurves(drawForSelectionParams);
	    }

	    internal static void DrawSelectionWireframePass(Entity entity, GfxDrawForSelectionParams drawForSelectionParams)
	    {
		    entity.DrawForSelectionWireframe(drawForSelectionParams);
	    }

		private void DrawWireframeTransparencyPass(DrawEntitiesParams myParams)
		{
			// The cast requires wire attributes in DrawParams. The clone restores each entity's
			// starting attributes inside TryPrepareEntity.
			var prevAttributes = (GfxAttributesWire)myParams.DrawParams.Attributes.Clone();
			
			int count = myParams.entList.Count;
			
			// Holds the current entity's resolved selection, which TryPrepareEntity writes through
			// its ref parameter.
			bool selectionFound = false;

			// Stack containing backtrack of current block reference (stack permits for nested block references)
			var stack = GetFullParents(myParams.DrawParams);

			for (int i = 0; i < count; i++)
			{
				Entity ent = myParams.entList[i];

				// check if entity can be drawn in current layout and in current viewport frustrum
				if (!IsEntityDrawable(myParams.simplify, ent, stack))
					continue;

				// ent can be changed by call
				if (!TryPrepareEntity(myParams, prevAttributes, ref ent, ref selectionFound, DrawWireframeTransparencyPass))
					continue;
				
				// The color is read after TryPrepareEntity applied the layer and material and
				// updated ForceGray.
				Color currentColor = myParams.DrawParams.Attributes.GetColor(myParams.DrawParams.ForceGray, this, ent, false, myParams.shouldUseSeparateBuffers);

				// Block references never reach this point. Their content meets these filters
				// inside the recursive call.
				if (ApplyFrozenFilter(ent, myParams) || IsSketchMismatch(ent, myParams))
					continue;

				// With accurate transparency off, an alpha below 255 defers the entity and sets
				// transparencyFound. The exception is when separate buffers are used and
				// IsGrayMinFr holds for the entity; then it is drawn now. Example: alpha 128, no
				// separate buffers, gives skip and flag.
				if (currentColor.A != 255 && !AccurateTransparency)
				{
					if (!myParams.shouldUseSeparateBuffers || !NestedEntity.IsGrayMinFr(ent))
					{
						myParams.transparencyFound = true;
						continue;
					}
				}

				DrawWireframeEntity(myParams, selectionFound, ent, currentColor);
			}

			// Flushes the lines buffered by the entity draws. Each pass in this file ends this
			// way.
			EndBufferedLines();
		}

		private void DrawFlatPass(DrawEntitiesParams myParams)
		{
			var prevAttributes = (GfxAttributesWire)myParams.DrawParams.Attributes.Clone();
			
			int count = myParams.entList.Count;

			bool selectionFound = false;

			// Stack containing backtrack of current block reference (stack permits for nested block references)
			var stack = GetFullParents(myParams.DrawParams);

			// In a drawing inside a vector view, the loop starts at the view's handle count, so
			// the entities before it are skipped.
			for (int i = GetVectorViewHandleCount(myParams); i < count; i++)
			{
				Entity ent = myParams.entList[i];

				// check if entity can be drawn in current layout and in current viewport frustrum
				if (!IsEntityDrawable(myParams.simplify, ent, stack))
					continue;

				// ent can be changed by call
				if (!TryPrepareEntity(myParams, prevAttributes, ref ent, ref selectionFound, DrawFlatPass))
					continue;

				// Opaque mode: transparent entities are flagged for a later pass and skipped. The
				// others get their states through SetStatesFunc.
				if (!PrepareTransparentEntity(myParams, selectionFound, ent, true))
					continue;

				if (ApplyFrozenFilter(ent, myParams) || IsSketchMismatch(ent, myParams) || ShouldDrawStaticHalo(selectionFound, myParams))
					continue;

				// ForceGray entities also take the selected drawing path.
				if (selectionFound || myParams.DrawParams.ForceGray)
				{
					if (myParams.isDrawingWithHalo)
					{
						// With halo drawing, only the back color chosen by halo mode is used here,
						// as the back ambient material.
						GetHaloColors(ent, out var col, out var colBack);
				
						renderContext.SetMaterialBackAmbient(colBack, false);
					}

					ent.DrawFlatSelected(myParams.DrawParams);
				}
				else
				{
					ent.DrawFlat(myParams.DrawParams);
				}
			}

			EndBufferedLines();
		}

		private void DrawFastTransparentPass(DrawEntitiesParams myParams)
		{
			var prevAttributes = (GfxAttributesWire)myParams.DrawParams.Attributes.Clone();
			
			int count = myParams.entList.Count;

			bool selectionFound = false;

			// Stack containing backtrack of current block reference (stack permits for nested block references)
			var stack = GetFullParents(myParams.DrawParams);

			// Same start index as DrawFlatPass, so both passes skip the same leading vector view
			// entities.
			for (int i = GetVectorViewHandleCount(myParams); i < count; i++)
			{
				Entity ent = myParams.entList[i];

				// check if entity can be drawn in current layout and in current viewport frustrum
				if (!ent.IsVisibleAndInFrustum(stack, Layers, AttributeReferenceVisibilityMode))
					continue;

				// ent can be changed by call
				if (!TryPrepareEntity(myParams, prevAttributes, ref ent, ref selectionFound, DrawFastTransparentPass))
					continue;

				// Transparent mode: only transparent entities pass this check, so the entities the
				// opaque pass drew are not drawn again.
				if (!PrepareTransparentEntity(myParams, selectionFound, ent, false))
					continue;

				// IsSkippedForZBuffer is tested only in this transparent pass, in addition to the
				// filters DrawFlatPass applies.
				if (ApplyFrozenFilter(ent, myParams) || IsSketchMismatch(ent, myParams) || ShouldDrawStaticHalo(selectionFound, myParams) || IsSkippedForZBuffer(ent, myParams))
					continue;

				// Drawing is left to the callback stored on myParams, which receives the current
				// wire attributes.
				myParams.drawFastTransparencyEntityCallBack.Invoke(myParams.DrawParams, ent, (GfxAttributesWire)myParams.DrawParams.Attributes);
			}

			EndBufferedLines();
		}

		/// <summary>
		/// An empty hook. A derived class can change the flag that PrepareTransparentEntity then
		/// uses for its transparency and color choices.
		/// </summary>
		internal virtual void AdjustSelectionFlag(DrawEntitiesParams myParams, Entity ent, ref bool selectionFound)
		{
		}

		private static void GetHaloColors(Entity ent, out Color color, out Color backColor)
		{
			// Halo mode picks the front and back selection colors. None and any unlisted mode use
			// the no-halo color for both.
			switch (ent.HaloMode)
			{
				case haloType.None:
					color = RenderContextBase.selectionWithoutHaloColor;
					backColor = RenderContextBase.selectionWithoutHaloColor;
					return;

				case haloType.Normal:
					color = RenderContextBase.selectionWithHaloColor;
					backColor = RenderContextBase.selectionWithHaloBackColor;
					return;

				case haloType.Thick:
					color = RenderContextBase.selectionWithThickHaloColor;
					backColor = RenderContextBase.selectionWithThickHaloBackColor;
					return;

				default:
					color = RenderContextBase.selectionWithoutHaloColor;
					backColor = RenderContextBase.selectionWithoutHaloColor;
					return;
			}
		}

		private bool PrepareTransparentEntity(DrawEntitiesParams myParams, bool selectionFound, Entity ent, bool opaquePass)
		{
			Color currentColor = myParams.DrawParams.Attributes.GetColor(myParams.DrawParams.ForceGray, this, ent, false, myParams.shouldUseSeparateBuffers);

			string materialName = myParams.DrawParams.Attributes.MaterialName;

			// An entity is transparent when its color alpha is below 255, or when its named
			// material is transparent. An empty or null material name skips the material lookup.
			bool transparent = currentColor.A != 255 || !string.IsNullOrEmpty(materialName) && Materials[myParams.DrawParams.Attributes.MaterialName].IsTransparent();

			UpdateTransparentImageFlag(ent, ref transparent);

			AdjustSelectionFlag(myParams, ent, ref selectionFound);

			// Entities that pass IsGrayMinFr with separate buffers, and selected ones under halo
			// drawing, are treated as opaque.
			if (myParams.shouldUseSeparateBuffers)
				transparent &= !NestedEntity.IsGrayMinFr(ent);

			if (myParams.isDrawingWithHalo)
				transparent &= !selectionFound;

			// Example: alpha 100 with AccurateTransparency off makes the opaque pass flag
			// transparencyFound and return false, and the transparent pass then accepts the
			// entity. With AccurateTransparency on, the opaque pass defers only polygonal
			// transparent entities.
			if (opaquePass)
			{
				if (transparent && (!AccurateTransparency || ent.IsPolygonal()))
				{
					myParams.transparencyFound = true;
					return false;
				}
			}
			else if (!transparent)
			{
				return false;
			}

			// A selected polygonal entity takes SelectionColor, and any other entity takes
			// WireSelectionColor. With halo drawing, the halo front color replaces both for
			// selected entities.
			Color selectionColor = selectionFound && ent.IsPolygonal() ? myParams.DrawParams.SelectionColor : myParams.DrawParams.WireSelectionColor;

			if (selectionFound && myParams.isDrawingWithHalo)
				GetHaloColors(ent, out selectionColor, out _);

			shaderPrimitiveType primitiveType = ent.GetPrimitiveTypeForFlat(myParams.DrawParams);

			// The primitive type is stored for the shader only when shaders exist. Otherwise any
			// open texture is closed instead.
			if (renderContext.ShadersSupported)
				myParams.DrawParams.ShaderParams.PrimitiveType = primitiveType;

			if (!renderContext.ShadersSupported)
				renderContext.CloseTexture(false);

			// SetStatesFunc receives every resolved value. ApplyPrimitiveStates,
			// ApplyPrimitiveStatesOverlay and ApplyPrimitiveStatesLit share its parameter list.
			myParams.SetStatesFunc.Invoke(primitiveType, myParams.DrawParams, currentColor, materialName, selectionColor, selectionFound, ent.SelectedInternal());

			return true;
		}

		private void ApplyPrimitiveStates(shaderPrimitiveType primitiveType, DrawParams drawParams,
							   Color currentColor, string materialName, Color selectionColor, bool selectionFound, bool selectedInternal)
		{
			switch (primitiveType)
			{
				case shaderPrimitiveType.Polygon:
					// Polygons set the stored fill state again, since DrawWireframeEntity switches
					// polygons to line mode. A texture or wireframe shader is then picked.
					renderContext.SetState(RasterizerState);
					SetMaterialShader(materialName, false, selectionFound);
					break;

				case shaderPrimitiveType.Line:
					renderContext.EnableThickLines();
					break;

				case shaderPrimitiveType.Point:
					renderContext.EnableThickPoints();
					break;
			}

			// Unlike the overlay variant, the projection is set here directly, and the selection
			// color is used with its own alpha.
			SetCameraProjection(drawParams.Viewport.Camera, selectionFound);

			ApplyWireframeSelection(drawParams, currentColor, selectionColor, selectionFound);
		}

		private void ApplyPrimitiveStatesOverlay(shaderPrimitiveType primitiveType, DrawParams drawParams,
											 Color currentColor, string materialName, Color selectionColor, bool selectionFound, bool selectedInternal)
		{
			switch (primitiveType)
			{
				case shaderPrimitiveType.Polygon:
					renderContext.SetState(RasterizerState);
					SetMaterialShader(materialName, false, selectionFound);
					break;

				case shaderPrimitiveType.Line:
					renderContext.EnableThickLines();
					break;

				case shaderPrimitiveType.Point:
					renderContext.EnableThickPoints();
					break;
			}

			// In the overlay variant, ApplyWireframeColorSelection sets the projection, and a
			// selected color keeps the entity's alpha.
			ApplyWireframeColorSelection(drawParams, currentColor, selectionColor, selectionFound);
		}

		private void SetMaterialShader(string materialName, bool hardwareLight, bool selected)
		{
			// Configure texture state
			if (!string.IsNullOrEmpty(materialName) && !selected)
			{
				// A material with a texture image binds it and picks a textured shader, with
				// transparency when an alpha map is also present. Selected entities skip textures
				// entirely.
				Material mat = Materials[materialName];

				if (mat.TextureImage != null)
				{
					mat.SetTexture(renderContext);

					if (mat.AlphaMapImage != null)
						renderContext.SetShader(hardwareLight ? shaderType.HardwareLightWithBasicTextureWithTransparency : shaderType.BasicTextureWithTransparency);
					else
						renderContext.SetShader(hardwareLight ? shaderType.HardwareLightWithBasicTexture : shaderType.BasicTexture);

					return;
				}
			}

			// The plain shader, lit or unlit, is used in three cases: no material, a selected
			// entity, or a material without a texture image.
			renderContext.SetShader(hardwareLight ? shaderType.HardwareLight : shaderType.BasicWireframe);
		}

		private void ApplyPrimitiveStatesLit(shaderPrimitiveType primitiveType, DrawParams drawParams,
												  Color currentColor, string materialName, Color selectionColor, bool selectionFound,
												  bool selectedInternal)
		{
			switch (primitiveType)
			{
				case shaderPrimitiveType.Polygon:
					// A selected polygon whose selection is not internal is drawn unlit with the
					// wireframe shader in the selection color. An internal selection keeps
					// lighting and gets the selection color as ambient and diffuse.
					if (selectionFound && !selectedInternal)
					{
						renderContext.SetLighting(false);
						renderContext.SetShader(shaderType.BasicWireframe);
						ApplyWireframeColorSelection(drawParams, currentColor, selectionColor, selectionFound);
						return;
					}
					renderContext.SetLighting(true);
					ApplyAmbientDiffuseSelection(drawParams, currentColor, selectionColor, selectionFound);
					SetMaterialShader(materialName, true, selectionFound);
					// The back diffuse takes the entity color even when the front got the
					// selection color.
					renderContext.SetMaterialBackDiffuse(currentColor, false);
					break;

				case shaderPrimitiveType.Line:
					renderContext.SetLighting(false);
					renderContext.SetShader(shaderType.BasicWireframe);
					renderContext.EnableThickLines();
					ApplyWireframeColorSelection(drawParams, currentColor, selectionColor, selectionFound);
					break;

				case shaderPrimitiveType.Point:
					renderContext.SetLighting(false);
					renderContext.SetShader(shaderType.BasicWireframe);
					renderContext.EnableThickPoints();
					ApplyWireframeColorSelection(drawParams, currentColor, selectionColor, selectionFound);
					break;
			}
		}

		private void DrawEntityByState(DrawParams drawParams, Entity ent, bool selected, GfxAttributesWire attributes)
		{
			// Selected entities use DrawSelected, and all others use Draw.
			if (selected)
			{
				ent.DrawSelected(drawParams);
				return;
			}

			ent.Draw(drawParams);
		}

		#endregion // Viewport and scene setup

		private void DrawTranslucentWireframes(DrawEntitiesParams myParams)
		{
			var prevAttributes = (GfxAttributesWire)myParams.DrawParams.Attributes.Clone();

			int count = myParams.entList.Count;

			bool selectionFound = false;

			var stack = GetFullParents(myParams.DrawParams);

			for (int i = 0; i < count; i++)
			{
				Entity ent = myParams.entList[i];

				if (!ent.IsVisibleAndInFrustum(stack, Layers, AttributeReferenceVisibilityMode))
					continue;

				// ent can be changed by call
				if (!TryPrepareEntity(myParams, prevAttributes, ref ent, ref selectionFound, DrawTranslucentWireframes))
					continue;

				var currentColor = myParams.DrawParams.Attributes.GetColor(myParams.DrawParams.ForceGray, this, ent, false, myParams.shouldUseSeparateBuffers);

				// Only entities with alpha below 255 are drawn, always as wireframes, and opaque
				// ones are skipped.
				if (currentColor.A != 255)
					DrawWireframeEntity(myParams, selectionFound, ent, currentColor);
			}

			EndBufferedLines();
		}

		private void EndBufferedLines()
		{
			renderContext.EndDrawBufferedLines();
		}

		private void DrawWireframeEntity(DrawEntitiesParams myParams, bool selectionFound, Entity ent, Color currentColor)
		{
			// WireSelectionColor is the default, and selected polygonal entities switch to
			// SelectionColor.
			Color selectedColor = myParams.DrawParams.WireSelectionColor;

			if (selectionFound && ent.IsPolygonal())
			{
				selectedColor = myParams.DrawParams.SelectionColor;
			}

			SetCameraProjection(myParams.DrawParams.Viewport.Camera, selectionFound);

			ApplyWireframeSelection(myParams.DrawParams, currentColor, selectedColor, selectionFound);

			// With shaders, a polygon is drawn in line mode with the wireframe shader. Lines and
			// points get thick drawing set up for that mode. Without shaders, these states are
			// left unchanged.
			if (renderContext.ShadersSupported)
			{
				myParams.DrawParams.ShaderParams.PrimitiveType = ent.GetPrimitiveTypeForWireframe(myParams.DrawParams);
				switch (myParams.DrawParams.ShaderParams.PrimitiveType)
				{
					case shaderPrimitiveType.Polygon:
						renderContext.SetShader(shaderType.BasicWireframe);
						renderContext.SetState(rasterizerStateType.CCW_PolygonLine);
						break;
					case shaderPrimitiveType.Line:
						renderContext.EnableThickLinesInPolygonLineMode();
						break;
					case shaderPrimitiveType.Point:
						renderContext.EnableThickPointsInPolygonLineMode();
						break;
				}
			}

			// ForceGray entities also use the selected wireframe path.
			if (selectionFound || myParams.DrawParams.ForceGray)
			{
				ent.DrawWireframeSelected(myParams.DrawParams);
			}
			else
			{
				ent.DrawWireframe(myParams.DrawParams);
			}
		}

		private bool TryPrepareEntity(DrawEntitiesParams myParams, GfxAttributesWire prevAttributes,
															ref Entity ent, ref bool selectionFound, WorkspaceDrawCallback callback)
		{
			// Returns false for block references, which the callback has already drawn, so the
			// caller skips them.
			if (!PrepareEntityForDraw(myParams, ent, prevAttributes, callback))
				return false;

			UpdateForceGray(myParams.DrawParams, ent);

			DrawParams drawParams = myParams.DrawParams;

			// Enhanced selection if a parent of this entity is selected
			var selected = IsSelectedForDraw(drawParams.ParentSelected, drawParams, ent);

			// The raw flag goes into myParams.selectionFound. drawParams.Selected and the ref
			// argument get the resolved flag.
			myParams.selectionFound |= selected;
			drawParams.Selected = selectionFound = ResolveSelectionState(selected, drawParams);

			GfxAttributesWire attributes = (GfxAttributesWire)drawParams.Attributes;
			// Example: weight 2, selected, a LineWeightScaleFactor of 3 and a LineWeightFactor of
			// 1 give 6. Unselected, the result is 2.
			ent.SetLineWeight(renderContext, (selectionFound ? Selection.LineWeightScaleFactor * attributes.LineWeight : attributes.LineWeight) * drawParams.LineWeightFactor);

			return true;
		}

		/// <summary>
		/// This function defines a color in the rendering of transparent entities in certain cases
		/// when it's not acceptable to render it in original color.
		/// </summary>
		protected internal virtual Color ComputeNonCurrentEntityColor(Entity entity, Color color, bool edge = false, bool forBlending = false)
		{
			if (forBlending)
			{
				// For blending, the viewport clear color is returned with alpha 50 for edges and
				// 40 otherwise, and the given color is ignored.
				return Color.FromArgb(edge ? 50 : 40, GetActiveViewport().ClearColor);
			}
			// Curves, point clouds and tables keep a quarter of the alpha in black, and other
			// entities keep a twentieth. Example: alpha 200 gives 50 or 10; integer division makes
			// alpha 19 give 0 for a non-curve.
			if (entity is ICurve || entity is PointCloud || entity is FastPointCloud || entity is devDept.Eyeshot.Entities.Table)
			{
				return Color.FromArgb(color.A/4, Color.Black);
			}
			return Color.FromArgb(color.A/20, Color.Black);
		}

		private bool IsTransparentEntity(Entity ent, DrawEntitiesParams myParams)
		{
			// ForceGray is updated first because the color depends on it.
			UpdateForceGray(myParams.DrawParams, ent);

			Color currentColor = myParams.DrawParams.Attributes.GetColor(myParams.DrawParams.ForceGray, this, ent, false, myParams.shouldUseSeparateBuffers);
			bool currentColorIsTransparent = currentColor.A != 255;

			// A transparent image on the entity can set the flag even when the color alpha is 255.
			UpdateTransparentImageFlag(ent, ref currentColorIsTransparent);

			// This mirrors the opaque test in PrepareTransparentEntity, without the material and
			// halo checks. Example: alpha 128 with AccurateTransparency off counts as transparent;
			// with it on, only polygonal entities do.
			if (currentColorIsTransparent)
			{
				if (!myParams.shouldUseSeparateBuffers || !NestedEntity.IsGrayMinFr(ent))
				{
					return !AccurateTransparency || ent.IsPolygonal();
				}
			}

			return false;
		}

		private void DrawTransparentPass(DrawEntitiesParams myParams)
		{
			var prevAttributes = (GfxAttributesWire)myParams.DrawParams.Attributes.Clone();
			
			int count = myParams.entList.Count;

			var stack = GetFullParents(myParams.DrawParams);

			for (int i = 0; i < count; i++)
			{
			    Entity ent = myParams.entList[i];

				// check if entity can be drawn in current layout and in current viewport frustrum
				if (!IsEntityDrawable(myParams.simplify, ent, stack))
					continue;

				if (!PrepareWireEntityForDraw(myParams, ent, prevAttributes, DrawTransparentPass))
					continue;

				// Transparent entities are flagged and left to a later pass.
				if (IsTransparentEntity(ent, myParams))
				{
					myParams.transparencyFound = true;
					continue;
				}

				// Selection is resolved after the transparency test, so deferred entities do not
				// add to myParams.selectionFound here.
				ResolveSelectionFlag(myParams, out bool selectionFound, ref ent);

				if (ApplyFrozenFilter(ent, myParams) || IsSketchMismatch(ent, myParams) || ShouldDrawStaticHalo(selectionFound, myParams))
					continue;

				if (!SetupTransparentEntityStates(myParams, ent, selectionFound))
					continue;

				// ForceGray entities also use DrawSelected.
				if (selectionFound || myParams.DrawParams.ForceGray)
				{
					ent.DrawSelected(myParams.DrawParams);
				}
				else
				{
					ent.Draw(myParams.DrawParams);
				}
			}

			EndBufferedLines();
		}

		private void ResolveSelectionFlag(DrawEntitiesParams myParams, out bool selectionFound, ref Entity ent)
		{
			DrawParams drawParams = myParams.DrawParams;

			var selected = IsSelectedForDraw(drawParams.ParentSelected, drawParams, ent);

			myParams.selectionFound |= selected;
			drawParams.Selected = selectionFound = ResolveSelectionState(selected, drawParams);
		}

		private bool SetupTransparentEntityStates(DrawEntitiesParams myParams, Entity ent, bool selectionFound)
		{
			DrawParams drawParams = myParams.DrawParams;

			GfxAttributesWire attributes = (GfxAttributesWire)drawParams.Attributes;
			// The same weight rule as TryPrepareEntity: the selected weight is scaled by
			// Selection.LineWeightScaleFactor, then every weight by LineWeightFactor.
			ent.SetLineWeight(renderContext, (selectionFound ? Selection.LineWeightScaleFactor * attributes.LineWeight : attributes.LineWeight) * drawParams.LineWeightFactor);

			var currentColor = attributes.GetColor(drawParams.ForceGray, this, ent, false, myParams.shouldUseSeparateBuffers);

			if (renderContext.ShadersSupported)
			{
				// Solid entities are drawn lit as polygons. All others are drawn unlit with their
				// wireframe primitive type.
				if (UtilityEx.IsSolid(ent))
				{
					drawParams.ShaderParams.Lighting = true;
					drawParams.ShaderParams.PrimitiveType = shaderPrimitiveType.Polygon;
				}
				else
				{
					drawParams.ShaderParams.Lighting = false;
					drawParams.ShaderParams.PrimitiveType = ent.GetPrimitiveTypeForWireframe(myParams.DrawParams);
				}
			}

			// Without accurate transparency, the color is set by entity nature. With it, the
			// shaded color path is used, including the internal-selection flag.
			if (!AccurateTransparency)
			{
				ApplyNatureColorSelection(drawParams, ent.entityNature, currentColor, selectionFound, myParams.DrawParams.SelectionColor);
			}
			else
			{
				ApplyShadedColorSelection(null, drawParams, ent.entityNature, currentColor, null, selectionFound, myParams.DrawParams.SelectionColor, ent.SelectedInternal());
			}

			if (renderContext.ShadersSupported)
			{
				// The entity picks its own shader. Without shaders, the texture environment is
				// reset instead.
				ent.SetShader(drawParams);
			}
			else
			{
				myParams.DrawParams.RenderContext.ResetTextureEnvMode();
			}

			return true;
		}

		private void DrawFastTransparentSelectedPass(DrawEntitiesParams myParams)
		{
			var prevAttributes = (GfxAttributesWire)myParams.DrawParams.Attributes.Clone();
			
			int count = myParams.entList.Count;

			var stack = GetFullParents(myParams.DrawParams);

			for (int i = 0; i < count; i++)
			{
				Entity ent = myParams.entList[i];

				if (!ent.IsVisibleAndInFrustum(stack, Layers, AttributeReferenceVisibilityMode))
					continue;

				if (!PrepareWireEntityForDraw(myParams, ent, prevAttributes, DrawFastTransparentSelectedPass))
					continue;
				
				// The reverse of DrawTransparentPass: only entities IsTransparentEntity accepts
				// are drawn, unless skipped for the z-buffer.
				if (!IsTransparentEntity(ent, myParams) || IsSkippedForZBuffer(ent, myParams))
					continue;

				// In a z-buffer-only pass, the entity is drawn with DrawSelected before selection
				// and color states are set.
				if (myParams.drawZBufferOnly)
				{
					ent.DrawSelected(myParams.DrawParams);
					continue;
				}

				ResolveSelectionFlag(myParams, out bool selectionFound, ref ent);

				if (SetupTransparentEntityStates(myParams, ent, selectionFound))
					myParams.drawFastTransparencyEntityCallBack.Invoke(myParams.DrawParams, ent, (GfxAttributesWire)myParams.DrawParams.Attributes);
			}
		    
		    EndBufferedLines();
		}

		private void DrawFastEntity(DrawParams drawParams, Entity ent, GfxAttributesWire attributes)
		{
			ent.DrawFast(drawParams);
		}

		#region Entity preparation and selection colors

		/// <summary>
		/// Resets the attributes to the caller's originals, then propagates the entity's layer and
		/// material. A block reference draws its own content through the callback here, and false
		/// tells the caller not to draw it again as a plain entity.
		/// </summary>
		private bool PrepareEntityForDraw(DrawEntitiesParams myParams, Entity ent, GfxAttributes originalAttributes, WorkspaceDrawCallback callBack)
		{
			// Copying back the originals keeps the previous entity's layer and material color from
			// carrying into this one.
			myParams.DrawParams.Attributes.Assign(originalAttributes);
			myParams.DrawParams.Attributes.ApplyEntityColor(ent, Layers.GetItemFast(ent.LayerName), Materials);

			if (ent is BlockReference br)
			{
				// The callback is the calling pass, so the block's entities run through that same
				// pass.
				br.Draw(myParams, callBack);
				return false;
			}

			return true;
		}

		/// <summary>
		/// As PrepareEntityForDraw, but the normals are normalized while a block reference draws
		/// its content, because the block transformation can scale them.
		/// </summary>
		private bool PrepareWireEntityForDraw(DrawEntitiesParams myParams, Entity ent, GfxAttributesWire originalAttributes, WorkspaceDrawCallback callBack)
		{
			myParams.DrawParams.Attributes.Assign(originalAttributes);
			myParams.DrawParams.Attributes.ApplyEntityColor(ent, Layers.GetItemFast(ent.LayerName), Materials);

			if (ent is BlockReference br)
			{
				// Normalization is turned off again right after the block draws, so only its
				// content is affected.
				renderContext.NormalizeNormals(true);
				br.Draw(myParams, callBack);
				renderContext.NormalizeNormals(false);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Selected entities are drawn with the vector projection, so they stay on top of the
		/// others; the rest use the normal one.
		/// </summary>
		private void SetCameraProjection(Camera camera, bool selected)
		{
			camera.SetProjectionMatrixType(selected ? Camera.projectionMatrixType.Vector : Camera.projectionMatrixType.Normal);
		}

		/// <summary>
		/// Sets the wire color, the wire selection color when selected. The projection is left to
		/// the caller.
		/// </summary>
		private void ApplyWireSelectionColor(DrawParams drawParams, Color color, bool selected)
		{
			// Unlike ApplyWireframeSelection, this uses the workspace render context and the fixed
			// WireSelectionColor.
			renderContext.SetColorWireframe(selected ? drawParams.WireSelectionColor : color);
			drawParams.Selected = selected;

			if (selected)
			{
				drawParams.InsideSelectionColor = drawParams.WireSelectionColor;
				drawParams.InsideColor = color;
				drawParams.ColorMode = colorType.Wireframe;
			}
		}

		/// <summary>
		/// Sets the wire color, the given selection color as it is when selected. The projection is
		/// left to the caller.
		/// </summary>
		private void ApplyWireframeSelection(DrawParams drawParams, Color color, Color selectionColor, bool selected)
		{
			// The selection color is used as given, alpha included. ApplyWireframeColorSelection
			// instead keeps the entity's alpha.
			drawParams.RenderContext.SetColorWireframe(selected ? selectionColor : color, false);
			drawParams.Selected = selected;

			if (selected)
			{
				drawParams.InsideColor = color;
				drawParams.InsideSelectionColor = selectionColor;
				drawParams.ColorMode = colorType.Wireframe;
			}
		}

		/// <summary>
		/// Sets the projection and the wire color. When selected, the selection color keeps the
		/// entity's alpha, so a transparent entity stays transparent.
		/// </summary>
		private void ApplyWireframeColorSelection(DrawParams drawParams, Color color, Color selectionColor, bool selected)
		{
			SetCameraProjection(drawParams.Viewport.Camera, selected);

			// Example: entity alpha 120 with an opaque selection color gives the selection RGB at
			// alpha 120.
			Color finalColor = selected ? Color.FromArgb(color.A, selectionColor) : color;
			drawParams.RenderContext.SetColorWireframe(finalColor, false);

			if (selected)
			{
				drawParams.InsideColor = color;
				drawParams.InsideSelectionColor = finalColor;
				drawParams.ColorMode = colorType.Wireframe;
			}
		}

		/// <summary>
		/// Sets the projection and the front ambient and diffuse color, keeping the entity's alpha
		/// on the selection color.
		/// </summary>
		private void ApplyAmbientDiffuseSelection(DrawParams drawParams, Color color, Color selectionColor, bool selected)
		{
			SetCameraProjection(drawParams.Viewport.Camera, selected);

			Color finalColor = selected ? Color.FromArgb(color.A, selectionColor) : color;
			drawParams.RenderContext.SetMaterialFrontAmbientAndDiffuse(finalColor, false);

			if (selected)
			{
				drawParams.InsideSelectionColor = finalColor;
				drawParams.InsideColor = color;
				drawParams.ColorMode = colorType.ColorWireFrameSelected_ColorFrontMaterialAmbientDiffuse_ColorBackMaterialDiffuseNotSelected;
			}
		}

		/// <summary>
		/// Sets the projection and the color by entity nature: polygons are lit with the color on
		/// front and back, wires and points are drawn unlit in the color. When selected, the
		/// selection color keeps the entity's alpha.
		/// </summary>
		private void ApplyNatureColorSelection(DrawParams drawParams, entityNatureType nature, Color color, bool selected, Color selectionColor)
		{
			SetCameraProjection(drawParams.Viewport.Camera, selected);

			Color finalColor = selected ? Color.FromArgb(color.A, selectionColor) : color;

			if (selected)
			{
				drawParams.InsideSelectionColor = finalColor;
				drawParams.InsideColor = color;
				drawParams.ColorMode = colorType.Shaded;
			}

			// Any open texture is closed before the nature-based color is set.
			renderContext.CloseTexture(false);

			if (nature == entityNatureType.Polygon || nature == entityNatureType.RichPolygon)
			{
				renderContext.SetLighting(true);
				renderContext.SetMaterialFrontAmbientAndDiffuse(finalColor, false);

				// A single back face color applies only to unselected entities, with the entity's
				// alpha.
				Color backColor = finalColor;
				if (!selected && BackfaceOptions.ColorMethod == backfaceColorMethodType.SingleColor)
					backColor = Color.FromArgb(finalColor.A, BackfaceOptions.Color);

				renderContext.SetMaterialBackDiffuse(backColor, false);
			}
			else if (nature < entityNatureType.Polygon)
			{
				// Natures ordered below Polygon are drawn unlit in the wire color. Natures above
				// Polygon other than RichPolygon get neither lighting nor color here.
				renderContext.SetLighting(false);
				renderContext.SetColorWireframe(finalColor, false);
			}
		}

		/// <summary>
		/// Sets the projection and the material of a polygonal entity: the selection material when
		/// selected, the entity's own otherwise.
		/// </summary>
		private void ApplyMaterialSelection(RenderParams renderParams, entityNatureType nature, Color color, bool selected, bool selectedInternal)
		{
			SetCameraProjection(renderParams.Viewport.Camera, selected);

			// The selection material replaces the entity's whenever the entity is selected. The
			// inside materials are recorded only for an internal selection.
			Material material = selected ? renderParams.SelectionMaterial : renderParams.hqrData.Material;

			if (selectedInternal)
			{
				renderParams.InsideSelectionMaterial = material;
				renderParams.InsideMaterial = renderParams.hqrData.Material;
				renderParams.ColorMode = colorType.Rendered;
			}

			// Non-polygonal natures get no material set.
			ApplyPolygonMaterial(renderParams.RenderContext, nature, material);
		}

		/// <summary>
		/// As ApplyMaterialSelection, but a selected entity keeps the alpha of its own material on
		/// the shared selection material, which is restored afterwards.
		/// </summary>
		private void ApplyRenderedMaterialSelection(RenderParams renderParams, entityNatureType nature, Color color, bool selected, bool selectedInternal)
		{
			SetCameraProjection(renderParams.Viewport.Camera, selected);

			if (selected)
			{
				Color diffuse = renderParams.SelectionMaterial.Diffuse;
				// Example: an entity material with diffuse alpha 90 makes the shared selection
				// diffuse alpha 90 for this draw. The original diffuse is put back below, so other
				// entities see it unchanged.
				renderParams.SelectionMaterial.Diffuse = Color.FromArgb(renderParams.hqrData.Material.Diffuse.A, diffuse);

				ApplyPolygonMaterial(renderParams.RenderContext, nature, renderParams.SelectionMaterial);

				if (selectedInternal)
				{
					// A clone is kept, because the shared material's diffuse is restored below.
					renderParams.InsideSelectionMaterial = (Material)renderParams.SelectionMaterial.Clone();
					renderParams.InsideMaterial = renderParams.hqrData.Material;
					renderParams.ColorMode = colorType.Rendered;
				}

				renderParams.SelectionMaterial.Diffuse = diffuse;
			}
			else
				ApplyPolygonMaterial(renderParams.RenderContext, nature, renderParams.hqrData.Material);
		}

		private static void ApplyPolygonMaterial(RenderContextBase context, entityNatureType nature, Material material)
		{
			if (nature == entityNatureType.Polygon || nature == entityNatureType.RichPolygon)
			{
				context.SetLighting(true);
				context.SetMaterial(material, material.Diffuse, false);
			}
		}

		/// <summary>
		/// The entity's line weight: its own when set by entity, its parent's when set by parent
		/// and a parent is given, the layer's otherwise.
		/// </summary>
		protected static float GetEntityLineWeight(Entity ent, Entity parent, LayerKeyedCollection layers)
		{
			// The layer's weight is the default. A by-parent weight recurses once with no further
			// parent, so a parent that is itself by-parent falls back to its own layer's weight.
			float lineWeight = layers[ent.LayerName].LineWeight;

			switch (ent.LineWeightMethod)
			{
				case colorMethodType.byEntity:
					lineWeight = ent.LineWeight;
					break;

				case colorMethodType.byParent:
					if (parent != null)
						lineWeight = GetEntityLineWeight(parent, null, layers);
					break;
			}

			return lineWeight;
		}

		/// <summary>
		/// In a drawing, the entities of a vector view before its handle count are not drawn by the
		/// entity passes. Elsewhere, and outside a vector view, no entity is skipped.
		/// </summary>
		private int GetVectorViewHandleCount(DrawEntitiesParams myParams)
		{
			// Applies only when the workspace is a Drawing and the top of the parent stack is a
			// VectorView. hdlCount is returned as stored.
			if (this is Drawing && myParams.DrawParams.Parents.Count > 0 && myParams.DrawParams.Parents.Peek() is VectorView vv)
				return vv.hdlCount;

			return 0;
		}

		#endregion
	}
}
