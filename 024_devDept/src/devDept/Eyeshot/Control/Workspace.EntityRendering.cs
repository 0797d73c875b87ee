/*
 * Draws workspace entity lists in several passes: shaded or rendered opaque entities,
 * polygonal-only entities, fast transparent entities, hidden lines and silhouettes, plus a
 * BSP-sorted transparent scene. Each list loop clones the starting attributes and walks
 * drawParams.entList. For each entity it runs a preparation chain (IsEntityDrawable,
 * ResolveEntityTransparency, then an attribute setter) that either skips the entity or leaves
 * colour, line weight and shader state ready for one draw or render call. Flags on
 * DrawEntitiesParams (transparencyFound, selectionFound, frozenFound) are raised along the way for
 * the caller to read. Loops that call EndBufferedLines do so once, after the whole list.
 */
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using Color = System.Drawing.Color;
using static devDept.Eyeshot.Environment;


namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        #region Methods

        /// <summary>
        /// Has the same (DrawParams, Entity, GfxAttributesWire) shape as the per-entity callback
        /// invoked through drawFastTransparencyEntityCallBack, and draws through the entity's flat
        /// fast path.
        /// </summary>
        private void DrawFlatFastEntity(DrawParams selectionFilter, Entity ent, GfxAttributesWire attributes)
        {
            ent.DrawFlatFast(selectionFilter);
        }

        /// <summary>
        /// Same callback shape as DrawFlatFastEntity, but uses the entity's full Draw path instead
        /// of the flat fast one.
        /// </summary>
        private void DrawFullEntity(DrawParams selectionFilter, Entity ent, GfxAttributesWire attributes)
        {
            ent.Draw(selectionFilter);
        }

		/// <summary>
		/// Draws the opaque shaded or rendered pass. Transparent entities are left out by
		/// PrepareShadedEntity and only flagged. Frozen, sketch and halo filters are applied after
		/// preparation, so attributes and shader are already set even for entities that end up
		/// skipped.
		/// </summary>
		private void DrawRenderedEntities(DrawEntitiesParams drawParams)
	    {
		    // The clone is taken before any entity changes Attributes. It is handed to every
		    // preparation call as the pass's starting attributes, so one entity's settings are not
		    // the base for the next.
		    GfxAttributesRendered originalAttributes = (GfxAttributesRendered)drawParams.DrawParams.Attributes.Clone();
		    int count = drawParams.entList.Count;
		    bool selected = false;
		    bool exitFlag = false;

		    for (int i = 0; i < count; i++)
		    {
			    Entity ent = drawParams.entList[i];
			    // A true result means "do not draw this entity". ent is passed by ref because the
			    // attribute step receives it by ref and may hand back a different entity to draw.
			    if (PrepareShadedEntity(drawParams, originalAttributes, DrawRenderedEntities, ref ent, ref selected, ref exitFlag))
			    {
				    if (exitFlag)
				    {
					    break;
				    }
				    continue;
			    }

			    // ApplyFrozenFilter runs first and records frozenFound as a side effect, so that
			    // flag is set even when a later test would also have skipped the entity.
			    // Unselected entities under active halo compositing are skipped here.
			    if (ApplyFrozenFilter(ent, drawParams) || IsSketchMismatch(ent, drawParams) ||
					ShouldDrawStaticHalo(selected, drawParams))
				    continue;

			    // Selected entities and entities forced to gray take the selection drawing path.
			    // Everything else is rendered, which requires DrawParams to really be a
			    // RenderParams instance at runtime.
			    if (selected || drawParams.DrawParams.ForceGray)
				    ent.DrawSelected(drawParams.DrawParams);
			    else
				    ent.Render((RenderParams)drawParams.DrawParams);
		    }

		    EndBufferedLines();
	    }

		/// <summary>
		/// Same preparation chain as DrawRenderedEntities, but draws polygonal entities only and
		/// has no halo filter.
		/// </summary>
		private void DrawPolygonalEntities(DrawEntitiesParams drawParams)
	    {
		    Entity ent;
		    GfxAttributesRendered originalAttributes = (GfxAttributesRendered)drawParams.DrawParams.Attributes.Clone();
		    int count = drawParams.entList.Count;
		    bool exitFlag = false;
		    bool selected = false;

		    for (int i = 0; i < count; i++)
		    {
			    ent = drawParams.entList[i];
			    if (PrepareShadedEntity(drawParams, originalAttributes, DrawPolygonalEntities, ref ent, ref selected, ref exitFlag))
			    {
				    if (exitFlag)	
					    break;
				    continue;
			    }

			    // Non-polygonal entities are still prepared above (attributes, shader), but
			    // nothing is drawn for them in this pass.
			    if (ent.IsPolygonal())
			    {
				    if (ApplyFrozenFilter(ent, drawParams) || IsSketchMismatch(ent, drawParams))
					    continue;

				    if ((selected || drawParams.DrawParams.ForceGray))
				    {
					    ent.DrawSelected(drawParams.DrawParams);
				    }
				    else
				    {
					    ent.Render((RenderParams)drawParams.DrawParams);
				    }
			    }
		    }

		    EndBufferedLines();
		}

		/// <summary>
		/// With separate buffers on, skips entities whose gray state does not match the pass.
		/// Because ^ binds tighter than &amp;&amp;, this reads as shouldUseSeparateBuffers
		/// &amp;&amp; (drawFrozen ^ IsGrayMinFr). Example: drawFrozen true and entity not gray
		/// gives true ^ false = true, so it is skipped. frozenFound is OR-ed, so once set it stays
		/// set for the pass.
		/// </summary>
		private bool ApplyFrozenFilter(Entity ent, DrawEntitiesParams drawParams)
		{
			bool exitFlag = drawParams.shouldUseSeparateBuffers && drawParams.drawFrozen ^ NestedEntity.IsGrayMinFr(ent);
			drawParams.frozenFound = drawParams.frozenFound | exitFlag;
			return exitFlag;
		}

		/// <summary>
		/// Only acts in z-buffer-only mode. Gray entities are skipped when no silhouette pass is
		/// requested, and other entities are skipped when no depth pass is requested. Example:
		/// ForceGray false and no depth pass gives true, so the entity is skipped.
		/// </summary>
		private bool IsSkippedForZBuffer(Entity ent, DrawEntitiesParams drawParams)
		{
			return drawParams.drawZBufferOnly &&
				   ((!IsSilhouettePassRequested() && drawParams.DrawParams.ForceGray) || (!IsDepthPassRequested() && !drawParams.DrawParams.ForceGray));
		}

		/// <summary>
		/// True for an unselected entity when static or dynamic halo drawing is on and the viewport
		/// uses the matching selection compositing. The caller treats true as a reason to skip
		/// drawing.
		/// </summary>
		private bool ShouldDrawStaticHalo(bool selected, DrawEntitiesParams drawParams)
		{
			IViewportInternal viewportImpl = drawParams.DrawParams.viewportInternal;
			return !selected && ((drawParams.isDrawingStaticWithHalo && UsesStaticSelectionCompositing(viewportImpl)) ||
								 (drawParams.isDrawingDynamicWithHalo && UsesDynamicSelectionCompositing(viewportImpl)));
		}

		/// <summary>
		/// Same test as ShouldDrawStaticHalo, except that selected entities also pass when the
		/// current selection filter is Face.
		/// </summary>
		private bool ShouldDrawSelectionHalo(bool selected, DrawEntitiesParams drawParams)
		{
			IViewportInternal viewportImpl = drawParams.DrawParams.viewportInternal;
			return (!selected || GetSelectionFilter() == selectionFilterType.Face) && ((drawParams.isDrawingStaticWithHalo && UsesStaticSelectionCompositing(viewportImpl)) ||
																							 (drawParams.isDrawingDynamicWithHalo && UsesDynamicSelectionCompositing(viewportImpl)));
		}

		/// <summary>
		/// True when the entity's sketch flag differs from the pass's: sketch entities are drawn
		/// only in sketch passes, and other entities only outside them.
		/// </summary>
		private bool IsSketchMismatch(Entity ent, DrawEntitiesParams drawParams)
		{
			return ent.isSketchEntity ^ drawParams.isDrawingSketchEntities;
		}

		/// <summary>
		/// Returns true to mean skip. exitFlag is only ever written false here. Transparent
		/// entities are deferred with transparencyFound, except non-polygonal ones when
		/// AccurateTransparency is on, which are drawn in this opaque pass. Without shader support,
		/// the texture environment mode is reset instead of setting a shader.
		/// </summary>
		private bool PrepareShadedEntity(DrawEntitiesParams drawEntitiesParams, GfxAttributesRendered originalAttributes, WorkspaceDrawCallback drawEntitiesCallback, ref Entity ent, ref bool selected, ref bool exitFlag)
		{
			if (!IsEntityDrawable(drawEntitiesParams.simplify, ent, GetFullParents(drawEntitiesParams.DrawParams)))
			{
				exitFlag = false;
				return true;
			}

			bool isPolyl, isTransparent;
			// Entities filtered out by the shadow pass or by wire preparation are skipped, and
			// exitFlag keeps its current value.
			if (!ResolveEntityTransparency(drawEntitiesParams, originalAttributes, ent, drawEntitiesCallback, out isPolyl, out isTransparent))
				return true;

			if (isTransparent)
			{
				if (!AccurateTransparency || ent.IsPolygonal())
				{
					drawEntitiesParams.transparencyFound = true;
					return true;
				}
			}

			if (!ApplyEntityAttributes(drawEntitiesParams, isPolyl, out selected, ref ent))
			{
				return true;
			}

			if (drawEntitiesParams.DrawParams.RenderContext.ShadersSupported)
				ent.SetShader(drawEntitiesParams.DrawParams);
			else
				drawEntitiesParams.DrawParams.RenderContext.ResetTextureEnvMode();

			return false;
		}

		/// <summary>
		/// Overrides the computed transparency with the image's own flag for a Picture, either bare
		/// or wrapped in a NestedEntity. The override can turn transparency off as well as on.
		/// Other entities leave the flag untouched.
		/// </summary>
		private static void UpdateTransparentImageFlag(Entity ent, ref bool isEntityTransparent)
		{
			NestedEntity nested = ent as NestedEntity;
			Picture pic = (nested != null ? nested.entity : ent) as Picture;
			if (pic != null)
			{
				isEntityTransparent = pic.HasTransparentImage;
			}
		}

		/// <summary>
		/// Returns false to mean "skip this entity". Otherwise it reports whether
		/// UtilityEx.IsPolyline accepted the entity and whether it counts as transparent. For
		/// polyline entities transparency is read from the material, and for the rest from the
		/// colour.
		/// </summary>
		private bool ResolveEntityTransparency(DrawEntitiesParams drawEntitiesParams, GfxAttributesRendered originalAttributes, Entity ent, WorkspaceDrawCallback regenCallback, out bool isPolyl, out bool isEntityTransparent)
		{
			// The out values must be assigned before the early returns below, so callers get false
			// for both when false is returned.
			isPolyl = default;
			isEntityTransparent = default;

			// During a shadow pass, only polygonal entities and block references go on. Anything else
			// is reported as not drawable.
			if (inShadowPass && !ent.IsPolygonal() && !(ent is BlockReference))
				return false;

			if (!PrepareWireEntityForDraw(drawEntitiesParams, ent, originalAttributes, regenCallback))
				return false;

			isPolyl = UtilityEx.IsPolyline(ent);
			// Must run before the transparency tests, because both IsMaterialTransparent and
			// IsColorTransparent take the updated ForceGray value.
			UpdateForceGray(drawEntitiesParams.DrawParams, ent);
			GfxAttributesRendered attributes = (GfxAttributesRendered) drawEntitiesParams.DrawParams.Attributes;
			if (isPolyl)
			{
				isEntityTransparent = attributes.IsMaterialTransparent(Materials, GetDefaultMaterial(), drawEntitiesParams.DrawParams.ForceGray, this, ent, drawEntitiesParams.shouldUseSeparateBuffers);
			}
			else
			{
				isEntityTransparent = attributes.IsColorTransparent(drawEntitiesParams.DrawParams.ForceGray, this, ent, drawEntitiesParams.shouldUseSeparateBuffers);
			}

			UpdateTransparentImageFlag(ent, ref isEntityTransparent);

			// With separate buffers, entities that NestedEntity.IsGrayMinFr reports are never
			// treated as transparent, so they stay in the opaque path.
			if (drawEntitiesParams.shouldUseSeparateBuffers)
				isEntityTransparent = isEntityTransparent && !NestedEntity.IsGrayMinFr(ent);

			return true;
		}

		/// <summary>
		/// Recomputed for every entity, so gray does not carry over from the previous entity. Gray
		/// is forced when the parent is gray, when NestedEntity.IsGrayMinFr holds, or when a
		/// non-nested entity is not isolated. Nested entities skip the isolation test.
		/// </summary>
		private void UpdateForceGray(DrawParams drawParams, Entity ent)
		{
			drawParams.ForceGray = drawParams.ParentForceGray || NestedEntity.IsGrayMinFr(ent) ||
								   (!(ent is NestedEntity) &&
									!IsEntityIsolated((IIsolateParams)drawParams, ent));
		}

		/// <summary>
		/// Resolves selection (inherited from the parent or the entity's own), then sets line
		/// weight, primitive type and colour or material. Example line weight: with LineWeight 2, a
		/// scale factor of 3 and LineWeightFactor 1, a selected entity gets 6 and an unselected one
		/// gets 2.
		/// </summary>
		private bool ApplyEntityAttributes(DrawEntitiesParams drawEntitiesParams, bool isPolyl, out bool selected, ref Entity ent)
		{
			DrawParams drawParams = drawEntitiesParams.DrawParams;
			bool inheritSelectionFromParentSelected = IsSelectedForDraw(drawParams.ParentSelected, drawParams, ent);
			// selectionFound is OR-ed, so it records whether any entity in the list counted as
			// selected.
			drawEntitiesParams.selectionFound |= inheritSelectionFromParentSelected;
			drawParams.Selected = selected = ResolveSelectionState(inheritSelectionFromParentSelected, drawParams);
			GfxAttributesRendered attributes = (GfxAttributesRendered) drawParams.Attributes;
			ent.SetLineWeight(RenderContext, (selected ? Selection.LineWeightScaleFactor * attributes.LineWeight : attributes.LineWeight) * drawParams.LineWeightFactor);
			// The polyline branch works with materials: the resolved material goes into hqrData,
			// which requires a RenderParams. AccurateTransparency chooses between the two material
			// selection helpers.
			if (isPolyl)
			{
				if (drawParams.ShaderParams != null)
				{
					drawParams.ShaderParams.PrimitiveType = shaderPrimitiveType.Polygon;
				}
				RenderParams renderParams = (RenderParams) drawParams;
				renderParams.hqrData.Material = attributes.GetMaterial(Materials, GetDefaultMaterial(), drawParams.ForceGray, this, ent, drawEntitiesParams.shouldUseSeparateBuffers);

				if (AccurateTransparency)
				{
					ApplyMaterialSelection(renderParams, ent.entityNature, ent.Color, selected, ent.SelectedInternal());
				}
				else
				{
					ApplyRenderedMaterialSelection(renderParams, ent.entityNature, ent.Color, selected, ent.SelectedInternal());
				}
			}
			else
			{
				// The wire branch prepares shader parameters for wireframe when shaders exist. It
				// then applies the entity colour, or the selection colour when selected, through
				// ApplyShadedColorSelection.
				if (RenderContext.ShadersSupported)
				{
					drawParams.ShaderParams.PrepareForWireframe();
					drawParams.ShaderParams.PrimitiveType = ent.GetPrimitiveTypeForWireframe(drawEntitiesParams.DrawParams);
				}
				ApplyShadedColorSelection(null, drawParams, ent.entityNature, attributes.GetColor(drawParams.ForceGray, this, ent, false, drawEntitiesParams.shouldUseSeparateBuffers), null, selected, drawEntitiesParams.DrawParams.SelectionColor, ent.SelectedInternal());
			}

			return true;
		}

	    /// <summary>
	    /// Draws the transparent Workspace entities through the fast transparency callback.
	    /// </summary>
	    private void DrawFastTransparentEntities(DrawEntitiesParams drawParams)
		{
			// Clone of the pass's starting attributes, passed to each entity's preparation.
			GfxAttributesRendered originalAttributes = (GfxAttributesRendered) drawParams.DrawParams.Attributes.Clone();
			int count = drawParams.entList.Count;
			bool exitFlag = false;

			for (int i = 0; i < count; i++)
			{
				Entity ent = drawParams.entList[i];
				// True means handled or skipped. In z-buffer-only mode PrepareTransparentEntity
				// has already drawn the entity itself, so the callback below must not run again.
				if (PrepareTransparentEntity(drawParams, originalAttributes, DrawFastTransparentEntities, ref ent, ref exitFlag))
				{
					if (exitFlag)
						break;

					continue;
				}

				if (IsSkippedForZBuffer(ent, drawParams))
					continue;

				// The per-entity drawing style is supplied by the caller through
				// drawFastTransparencyEntityCallBack.
				drawParams.drawFastTransparencyEntityCallBack(drawParams.DrawParams, ent, (GfxAttributesWire)drawParams.DrawParams.Attributes);
			}

			EndBufferedLines();
		}

		/// <summary>
		/// Callback-shaped filter that passes only polygonal entities on to DrawFastOrRenderFast.
		/// </summary>
		private void DrawFastIfPolygonal(DrawParams selectionFilter, Entity ent, GfxAttributesWire attributes)
		{
			if (ent.IsPolygonal())
			{
				DrawFastOrRenderFast(selectionFilter, ent, attributes);
			}
		}

		/// <summary>
		/// Gray entities use the plain fast draw. Others use RenderFast, which needs DrawParams to
		/// be a RenderParams.
		/// </summary>
		private void DrawFastOrRenderFast(DrawParams selectionFilter, Entity ent, GfxAttributesWire attributes)
		{
			if (selectionFilter.ForceGray)
			{
				ent.DrawFast(selectionFilter);
			}
			else
			{
				ent.RenderFast((RenderParams)selectionFilter);
			}
		}

		/// <summary>
		/// Non-fast counterpart of DrawFastIfPolygonal.
		/// </summary>
		private void DrawIfPolygonal(DrawParams selectionFilter, Entity ent, GfxAttributesWire attributes)
		{
			if (ent.IsPolygonal())
			{
				DrawOrRender(selectionFilter, ent, attributes);
			}
		}

		/// <summary>
		/// Gray entities are drawn plainly and the rest are rendered with materials. RenderParams
		/// is required for the render path.
		/// </summary>
		private void DrawOrRender(DrawParams selectionFilter, Entity ent, GfxAttributesWire attributes)
		{
			if (selectionFilter.ForceGray)
			{
				ent.Draw(selectionFilter);
			}
			else
			{
				ent.Render((RenderParams)selectionFilter);
			}
		}

		/// <summary>
		/// Counterpart of PrepareShadedEntity for the transparent pass. Opaque entities are skipped
		/// here. In z-buffer-only mode the entity is drawn through DrawSelected (unless
		/// IsSkippedForZBuffer says otherwise) and true is returned, so the caller does not draw it
		/// again. Unlike the shaded path, nothing is reset when shaders are missing.
		/// </summary>
		private bool PrepareTransparentEntity(DrawEntitiesParams drawEntitiesParams, GfxAttributesRendered originalAttributes, WorkspaceDrawCallback drawEntitiesCallback, ref Entity ent, ref bool exitFlag)
		{
			if (!IsEntityDrawable(drawEntitiesParams.simplify, ent, GetFullParents(drawEntitiesParams.DrawParams)))
			{
				exitFlag = false;
				return true;
			}

			bool isPolyl, isTransparent;
			if (!ResolveEntityTransparency(drawEntitiesParams, originalAttributes, ent, drawEntitiesCallback, out isPolyl, out isTransparent))
				return true;

			if (!isTransparent)
				return true;

			if (drawEntitiesParams.drawZBufferOnly)
			{
				if (!IsSkippedForZBuffer(ent, drawEntitiesParams))
					ent.DrawSelected(drawEntitiesParams.DrawParams);
				return true;
			}

			bool selected;
			if (!ApplyEntityAttributes(drawEntitiesParams, isPolyl, out selected, ref ent))
				return true;

			if (drawEntitiesParams.DrawParams.RenderContext.ShadersSupported)
				ent.SetShader(drawEntitiesParams.DrawParams);

			return false;
		}

		private void DrawFastVisibleTransparent(DrawEntitiesParams drawParams)
		{
			// The cast requires the pass's attributes to be GfxAttributesHDLWiresSingleColor. The
			// clone is the starting point for each entity.
			GfxAttributesHDLWiresSingleColor originalAttributes = (GfxAttributesHDLWiresSingleColor) drawParams.DrawParams.Attributes.Clone();
			int count = drawParams.entList.Count;
			// The parent block chain is fetched once for the whole list rather than per entity.
			Stack<BlockReference> blockReferenceList = GetFullParents(drawParams.DrawParams);

			for (int i = 0; i < count; i++)
			{
				Entity ent = drawParams.entList[i];
				// Uses a visibility and frustum test against the layers instead of
				// IsEntityDrawable, and then wire preparation.
				if (ent.IsVisibleAndInFrustum(blockReferenceList, this.Layers, this.AttributeReferenceVisibilityMode) &&
					PrepareWireEntityForDraw(drawParams, ent, originalAttributes, DrawFastVisibleTransparent))
				{
					// Passing false as the last argument makes the setter keep only transparent
					// entities (see IsEntityVisibleForPass).
					if (InvokeSetAttributes(drawParams, out bool selected, ref ent, false))
					{
						// In z-buffer-only mode the entity gets a DrawSelected call and then also
						// the callback below.
						if (drawParams.drawZBufferOnly)
						{
							ent.DrawSelected(drawParams.DrawParams);
						}
						drawParams.drawFastTransparencyEntityCallBack(drawParams.DrawParams, ent, (GfxAttributesWire) drawParams.DrawParams.Attributes);
					}
				}
			}

			EndBufferedLines();
		}

		/// <summary>
		/// Material colouring is used only when the hidden-lines colour method is EntityMaterial
		/// and the entity is not forced to gray. Otherwise the plain hidden-lines draw is used.
		/// </summary>
		private void DrawHiddenLinesEntity(DrawParams selectionFilter, Entity ent, GfxAttributesWire attributes)
		{
			if (HiddenLinesOptions.ColorMethod == hiddenLinesColorMethodType.EntityMaterial && !selectionFilter.ForceGray)
			{
				ent.DrawHiddenLinesMaterial((RenderParams)selectionFilter);
			}
			else
			{
				ent.DrawHiddenLines(selectionFilter);
			}
		}

		/// <summary>
		/// ForceGray is refreshed first because the setters read it. Without shaders, any open
		/// texture is closed before setting attributes. The actual setter is SetAttributesFunc,
		/// whose signature SetHiddenLinesAttributes and SetHiddenLinesSelection match.
		/// </summary>
		private bool InvokeSetAttributes(DrawEntitiesParams drawEntitiesParams, out bool selected, ref Entity ent, bool useDistanceAttribute)
		{
			UpdateForceGray(drawEntitiesParams.DrawParams, ent);
			if (!RenderContext.ShadersSupported)
				RenderContext.CloseTexture(false);
			return drawEntitiesParams.SetAttributesFunc(drawEntitiesParams, out selected, ref ent, useDistanceAttribute);
		}

		/// <summary>
		/// Selected polygon-type entities get their shader and colour set right here and return
		/// true, without the transparency visibility test. Unselected polygons turn lighting on and
		/// other primitives turn it off, and both then go through SetHiddenLinesForPrimitive.
		/// </summary>
		private bool SetHiddenLinesAttributes(DrawEntitiesParams drawEntitiesParams, out bool selected, ref Entity ent, bool useDistanceAttribute)
		{
			bool inheritSelectionFromParentSelected = IsSelectedForDraw(drawEntitiesParams.DrawParams.ParentSelected, drawEntitiesParams.DrawParams, ent);
			drawEntitiesParams.selectionFound |= inheritSelectionFromParentSelected;
			drawEntitiesParams.DrawParams.Selected = selected = ResolveSelectionState(inheritSelectionFromParentSelected, drawEntitiesParams.DrawParams);

			if (ent.GetPrimitiveTypeForHiddenLines(drawEntitiesParams.DrawParams) == shaderPrimitiveType.Polygon)
			{
				if (selected)
				{
					GfxAttributesHDLWiresSingleColor attributes = (GfxAttributesHDLWiresSingleColor) drawEntitiesParams.DrawParams.Attributes;
					// selected is always true at this point, so polygonal entities get
					// SelectionColor and all other entities get WireSelectionColor.
					Color selectionColor = selected && ent.IsPolygonal() ? drawEntitiesParams.DrawParams.SelectionColor : drawEntitiesParams.DrawParams.WireSelectionColor;
					Color color = Color.Empty;
					Material material = null;
					if (drawEntitiesParams.UseMaterial)
						material = attributes.GetMaterial(Materials, GetDefaultMaterial(), drawEntitiesParams.DrawParams.ForceGray, this, ent);
					else
						color = attributes.GetColor(drawEntitiesParams.DrawParams.ForceGray, this, ent, false, false);

					bool entitySelected = ent.SelectedInternal();
					// An entity selected in its own right is drawn lit with the adjacency face
					// shader. An entity that is selected only through its parent gets the unlit
					// wire colouring.
					if (entitySelected)
					{
						RenderContext.SetLighting(true);
						RenderContext.SetShader(shaderType.SelectedFacesWithAdjacency, null, false);
						drawEntitiesParams.SetMatrixAndColorForPolygons(drawEntitiesParams.ShaderParams, drawEntitiesParams.DrawParams, ent.entityNature, color, material, selected, selectionColor, entitySelected);
					}
					else
					{
						RenderContext.SetLighting(false);
						RenderContext.SetShader(shaderType.NoLights, null, false);
						drawEntitiesParams.SetMatrixAndColorForWire(drawEntitiesParams.ShaderParams, drawEntitiesParams.DrawParams, ent.entityNature, color, material, selected, selectionColor, entitySelected);
					}

					return true;
				}

				RenderContext.SetLighting(true);
			}
			else
			{
				RenderContext.SetLighting(false);
			}

			return SetHiddenLinesForPrimitive(drawEntitiesParams, selected, ent, useDistanceAttribute);
		}

		/// <summary>
		/// Same selection resolution as SetHiddenLinesAttributes, but with no special case for
		/// selected polygons: every entity goes through the per-primitive setup.
		/// </summary>
		private bool SetHiddenLinesSelection(DrawEntitiesParams drawEntitiesParams, out bool selected, ref Entity ent, bool useDistanceAttribute)
		{
			bool inheritSelectionFromParentSelected = IsSelectedForDraw(drawEntitiesParams.DrawParams.ParentSelected, drawEntitiesParams.DrawParams, ent);
			drawEntitiesParams.selectionFound |= inheritSelectionFromParentSelected;
			drawEntitiesParams.DrawParams.Selected = selected = ResolveSelectionState(inheritSelectionFromParentSelected, drawEntitiesParams.DrawParams);

			return SetHiddenLinesForPrimitive(drawEntitiesParams, selected, ent, useDistanceAttribute);
		}

		/// <summary>
		/// Sets shader and colour by primitive type and returns false when IsEntityVisibleForPass
		/// rejects the entity for this pass. Text uses the wire colour with ActiveShader, other
		/// polygons use the fill colour with FallbackShader, lines enable thick lines, and points
		/// turn lighting off and enable thick points. Any other primitive type falls through and
		/// returns true without changes.
		/// </summary>
		private bool SetHiddenLinesForPrimitive(DrawEntitiesParams drawEntitiesParams, bool selected, Entity ent, bool useDistanceAttribute)
		{
			GfxAttributesHDLWiresSingleColor attributes = (GfxAttributesHDLWiresSingleColor) drawEntitiesParams.DrawParams.Attributes;
			shaderPrimitiveType primitiveType = ent.GetPrimitiveTypeForHiddenLines(drawEntitiesParams.DrawParams);
			Material material = null;
			if (drawEntitiesParams.UseMaterial && primitiveType == shaderPrimitiveType.Polygon)
				material = attributes.GetMaterial(Materials, GetDefaultMaterial(), drawEntitiesParams.DrawParams.ForceGray, this, ent);

			// White remains the colour for non-Text polygons when UseMaterial is on, and for
			// primitive types not handled below.
			Color color = Color.White;
			switch (primitiveType)
			{
				case shaderPrimitiveType.Polygon:
				{
					if (ent is Text)
					{
						if (drawEntitiesParams.UseMaterial)
							material = attributes.GetMaterial(Materials, GetDefaultMaterial(), drawEntitiesParams.DrawParams.ForceGray, this, ent);
						
						color = attributes.GetWireColor(drawEntitiesParams.DrawParams.ForceGray, (IWorkspaceInternal)this, ent);
						// The visibility test runs only after colour and material are known, since
						// transparency is judged from them.
						if (!IsEntityVisibleForPass(drawEntitiesParams, ent, useDistanceAttribute, color, material))
							return false;

						RenderContext.SetShader(ActiveShader, null, false);
						drawEntitiesParams.SetMatrixAndColorForText(drawEntitiesParams.ShaderParams, drawEntitiesParams.DrawParams, ent.entityNature, color, material, selected, drawEntitiesParams.DrawParams.WireSelectionColor, ent.SelectedInternal());
					}
					else
					{
						if (!drawEntitiesParams.UseMaterial)
							color = attributes.GetColor(drawEntitiesParams.DrawParams.ForceGray, this, ent, false, drawEntitiesParams.shouldUseSeparateBuffers);
						if (!IsEntityVisibleForPass(drawEntitiesParams, ent, useDistanceAttribute, color, material))
							return false;
						RenderContext.SetShader(FallbackShader, null, false);
						drawEntitiesParams.SetMatrixAndColorForPolygons(drawEntitiesParams.ShaderParams, drawEntitiesParams.DrawParams, ent.entityNature, color, material, selected, drawEntitiesParams.DrawParams.SelectionColor, ent.SelectedInternal());
					}

					break;
				}
				case shaderPrimitiveType.Line:
					color = attributes.GetWireColor(drawEntitiesParams.DrawParams.ForceGray, (IWorkspaceInternal)this, ent);
					if (!IsEntityVisibleForPass(drawEntitiesParams, ent, useDistanceAttribute, color, material))
						return false;
					RenderContext.EnableThickLines();
					drawEntitiesParams.SetMatrixAndColorForWire(drawEntitiesParams.ShaderParams, drawEntitiesParams.DrawParams, ent.entityNature, color, null, selected, drawEntitiesParams.DrawParams.WireSelectionColor, ent.SelectedInternal());
					break;
				case shaderPrimitiveType.Point:
					color = attributes.GetWireColor(drawEntitiesParams.DrawParams.ForceGray, (IWorkspaceInternal)this, ent);
					if (!IsEntityVisibleForPass(drawEntitiesParams, ent, useDistanceAttribute, color, material))
						return false;
					RenderContext.SetLighting(false);
					RenderContext.EnableThickPoints();
					drawEntitiesParams.SetMatrixAndColorForWire(drawEntitiesParams.ShaderParams, drawEntitiesParams.DrawParams, ent.entityNature, color, null, selected, drawEntitiesParams.DrawParams.WireSelectionColor, ent.SelectedInternal());
					break;
			}

			return true;
		}

		/// <summary>
		/// An entity counts as transparent when its colour alpha is not 255 or its material is
		/// transparent, with Picture images overriding this. When useDistanceAttribute is true,
		/// transparent entities are rejected and flagged, except non-polygonal ones under
		/// AccurateTransparency. When it is false, only transparent entities pass. Example: alpha
		/// 128 on a polygonal entity with true returns false and sets transparencyFound.
		/// </summary>
		private bool IsEntityVisibleForPass(DrawEntitiesParams drawEntitiesParams, Entity entity, bool useDistanceAttribute, Color color, Material material)
		{
			bool transparent = color.A != 0xff || (material != null && material.IsTransparent());
			UpdateTransparentImageFlag(entity, ref transparent);

			if (useDistanceAttribute)
			{
				if (transparent && (!AccurateTransparency || entity.IsPolygonal()))
				{
					drawEntitiesParams.transparencyFound = true;
					return false;
				}
			}
			else
			{
				if (!transparent)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Passes true to the attribute setter, so transparent entities are deferred rather than
		/// drawn here.
		/// </summary>
		private void DrawHiddenLinesEntities(DrawEntitiesParams drawParams)
		{
			GfxAttributesHDLWiresSingleColor originalAttributes = (GfxAttributesHDLWiresSingleColor) drawParams.DrawParams.Attributes.Clone();
			int count = drawParams.entList.Count;
			Stack<BlockReference> blockReferenceList = GetFullParents(drawParams.DrawParams);

			for (int i = 0; i < count; i++)
			{
				Entity ent = drawParams.entList[i];
				if (IsEntityDrawable(drawParams.simplify, ent, blockReferenceList))
				{
					if (PrepareWireEntityForDraw(drawParams, ent, originalAttributes, DrawHiddenLinesEntities) &&
						InvokeSetAttributes(drawParams, out bool selected, ref ent, true))
					{
						// Unlike DrawHiddenLinesEntity, this tests selection instead of ForceGray.
						// Selected entities always use the plain hidden-lines draw, even under the
						// EntityMaterial colour method.
						if (!selected && HiddenLinesOptions.ColorMethod == hiddenLinesColorMethodType.EntityMaterial)
						{
							ent.DrawHiddenLinesMaterial((RenderParams)drawParams.DrawParams);
						}
						else
						{
							ent.DrawHiddenLines(drawParams.DrawParams);
						}
                    }
				}
			}

			EndBufferedLines();
		}

		/// <summary>
		/// Attributes are reset from the clone for every entity and then coloured from the entity's
		/// layer, so the layer named by LayerName must exist in Layers. Block references are drawn
		/// through this same method as the callback, so their children go through the same loop.
		/// </summary>
		private void DrawSilhouetteEntities(DrawEntitiesParams drawEntitiesParams)
		{
			Entity ent;
			bool selected;
			GfxAttributes originalAttributes = (GfxAttributes)drawEntitiesParams.DrawParams.Attributes.Clone();
			int count = drawEntitiesParams.entList.Count;
			Stack<BlockReference> blockReferenceList = GetFullParents(drawEntitiesParams.DrawParams);
			for (int i = 0; i < count; i++)
			{
				ent = drawEntitiesParams.entList[i];
				if (IsEntityDrawable(drawEntitiesParams.simplify, ent, blockReferenceList))
				{
					drawEntitiesParams.DrawParams.Attributes.Assign(originalAttributes);
					drawEntitiesParams.DrawParams.Attributes.ApplyEntityColor(ent, this.Layers[ent.LayerName], Materials);
					
					if (ent is BlockReference blockRef2)
					{
						blockRef2.Draw(drawEntitiesParams, DrawSilhouetteEntities);
					}
					else
					{
						UpdateForceGray(drawEntitiesParams.DrawParams, ent);
						bool inheritSelectionFromParentSelected = IsSelectedForDraw(drawEntitiesParams.DrawParams.ParentSelected, drawEntitiesParams.DrawParams, ent);
						selected = ResolveSelectionState(inheritSelectionFromParentSelected, drawEntitiesParams.DrawParams);

						// When the viewport uses static selection compositing, the selection
						// highlight is dropped here.
						selected = selected && !UsesStaticSelectionCompositing(drawEntitiesParams.DrawParams.viewportInternal);
						drawEntitiesParams.DrawParams.Selected = selected;
						// Selected is stored on DrawParams before the filters run. The frozen
						// filter may still set frozenFound even though the entity is then skipped.
						if (!(ApplyFrozenFilter(ent, drawEntitiesParams) || IsSketchMismatch(ent, drawEntitiesParams)))
						{
							ent.SetLineWeightForSilhouettes((DrawSilhouettesParams)drawEntitiesParams.DrawParams);
							SetCameraProjection(drawEntitiesParams.DrawParams.Viewport.Camera, selected);
							ApplyWireframeSelection(drawEntitiesParams.DrawParams,
								drawEntitiesParams.DrawParams.Attributes.GetColor(drawEntitiesParams.DrawParams.ForceGray, this, ent, true, drawEntitiesParams.shouldUseSeparateBuffers),
								drawEntitiesParams.DrawParams.WireSelectionColor,
								selected);

							ent.DrawSilhouettes((DrawSilhouettesParams)drawEntitiesParams.DrawParams);
						}
					}
				}
			}
		}

		/// <summary>
		/// Draws the sorted transparent geometry through PrimaryRenderer. The sequence is: set
		/// camera and ambient, set colour-material mode, enable blending, build or reuse shader
		/// parameters, configure lighting per display mode, pick a BSP pass and front-facing test,
		/// render, and then undo shadow, environment, texture, shader-parameter and blend state in
		/// turn.
		/// </summary>
		private void DrawTransparentScene(DrawSceneParams drawParams, Color ambientColor)
		{
			RenderContextBase renderContext;
			Viewport vp = (Viewport)drawParams.Viewport;

			renderContext = RenderContext;

            SetCameraProjection(vp.Camera, false);

            renderContext.SetMaterialFrontAmbient(GetDefaultMaterial().Ambient, false);
            renderContext.SetMaterialBackAmbient(GetDefaultMaterial().Ambient, false);

            // Only for fixed-function drawing outside Flat mode, and in hidden lines only when
            // lighting is on. UseFrontColor and UseSameColor both use Diffuse, and UseBackColor
            // uses AmbientAndDiffuse.
            if (!RenderContext.ShadersSupported && drawParams.Viewport.DisplayMode != displayType.Flat)
            {
                if (drawParams.Viewport.DisplayMode != displayType.HiddenLines || HiddenLines.Lighting)
                {
                    switch (BackfaceOptions.ColorMethod)
                    {
                        case backfaceColorMethodType.UseFrontColor:
                            renderContext.ColorMaterialMode = colorMaterialType.Diffuse;
                            break;
                        case backfaceColorMethodType.UseBackColor:
                            renderContext.ColorMaterialMode = colorMaterialType.AmbientAndDiffuse;
                            break;
                        case backfaceColorMethodType.UseSameColor:
                            renderContext.ColorMaterialMode = colorMaterialType.Diffuse;
                            break;
                    }
                }
            }

            RenderContext.SetState(blendStateType.EnableTransparency, false);

			// The lines after this dereference PrimaryRenderer, so ProcessSemiTransparent runs
			// first when no renderer exists yet.
			if (PrimaryRenderer == null)
				ProcessSemiTransparent();

			// Default colour setters. BeginMulticolorDraw may replace them for the Flat and
			// HiddenLines cases below.
			PrimaryRenderer.frontColorSetter = new BspRenderer.ColorSetter(RenderContext.SetColorMaterial);
            PrimaryRenderer.backColorSetter = new BspRenderer.ColorSetter(RenderContext.SetMaterialBackDiffuse);

            bool[] keepLighting = null;
            bool doShadows = false;
            // The caller's shader parameters are saved because a newly built set may replace them
            // below. They are put back at the end.
            ShaderParameters oldShaderParams = drawParams.ShaderParams;

            if (RenderContext.ShadersSupported)
            {
                // New parameters are built only when the caller supplied none; the reflection
                // variant is used when planar reflections are on.
                if (drawParams.ShaderParams == null)
                {
                    if (drawParams.PlanarReflections)
                        drawParams.ShaderParams = BuildReflectionParams(drawParams);
                    else
                        drawParams.ShaderParams = CreateShaderParameters(drawParams);
                }
                drawParams.ShaderParams.PrepareForTransparency(drawParams.RenderContext, RenderedDisplaySettings.EnvironmentMapping ? CurrentEnvironment : null);

                // Shadow map slot 0 is enabled, and doShadows remembers to disable it after
                // rendering.
                if (drawParams.DoShadows)
                {
                    doShadows = true;
                    RenderContext.EnableShadowMap(0);
                }    
            }         

			displayType oldDt = vp.currentDisplayMode;

            // Lighting depends on the display mode. Flat with same-colour backfaces keeps backface
            // lighting in keepLighting and switches to multicolor drawing, and otherwise draws
            // unlit. HiddenLines follows HiddenLinesOptions.Lighting. Every other mode is lit.
            switch (oldDt)
            {
                case displayType.Flat:
                    if (BackfaceSettings.ColorMethod == backfaceColorMethodType.UseSameColor)
                    {
                        SetupBackfaceLighting(drawParams.ShaderParams, ref keepLighting);
                        BeginMulticolorDraw(drawParams);
                    }
                    else
                    {
                        RenderContext.SetLighting(false);
                        if (drawParams.ShaderParams != null)
                        {
                            drawParams.ShaderParams.Lighting = false;
                            drawParams.ShaderParams.Multicolor = false;
                            drawParams.ShaderParams.MulticolorNoLightsWithNormals = true;
                        }    
                    }
                    break;
                case displayType.HiddenLines:
                    if (!HiddenLinesOptions.Lighting && BackfaceSettings.ColorMethod == backfaceColorMethodType.UseSameColor)
                    {
                        BeginMulticolorDraw(drawParams);
                    }
                    else
                    {
                        RenderContext.SetLighting(HiddenLinesOptions.Lighting);
                        if (drawParams.ShaderParams != null)
                        {
                            drawParams.ShaderParams.Lighting = HiddenLinesOptions.Lighting;
                            if (!HiddenLinesOptions.Lighting)
                            {
                                drawParams.ShaderParams.Multicolor = false;
                                drawParams.ShaderParams.MulticolorNoLightsWithNormals = true;
                            }
                        }
                    }
                    break;
                default:
                    RenderContext.SetLighting(true);
                    break;
            }

			// Without shader parameters both faces keep the current shader. With them, the first
			// enabled shader becomes the back-face shader, and the one enabled after Texture2D is
			// switched on becomes the front-face shader. Each is followed by its own per-frame
			// constant update.
			shaderType shNewBackface = RenderContext.CurrentShader;
			shaderType shNewFrontface = RenderContext.CurrentShader;
            if (drawParams.ShaderParams != null)
            { 
                shNewBackface = RenderContext.GetShaderAndEnable(drawParams.ShaderParams);
                RenderContext.UpdateConstantBufferPerFrame(drawParams.ShaderParams);
                drawParams.ShaderParams.Texture2D = true;
                shNewFrontface = RenderContext.GetShaderAndEnable(drawParams.ShaderParams);
                RenderContext.UpdateConstantBufferPerFrame(drawParams.ShaderParams);
            }

            // The renderer's current colour and environment level are cleared, and its background
            // colour is taken from the backface options, before drawing.
            PrimaryRenderer.currentColor = Color.Empty;
			PrimaryRenderer.SetBackgroundColor(BackfaceOptions.Color);
            PrimaryRenderer.currentEnvironmentLevel = 0;

            IEnvironment environmentAsset = null;

            if (oldDt == displayType.Rendered && RenderedDisplaySettings.EnvironmentMapping)
            {
                environmentAsset = CurrentEnvironment;
            }

			BspRenderer.FrontFacingTest polHiddenDelegate;
            // Perspective cameras use the vector-based facing test and others the plain one. Each
            // delegate is cached in DrawDelegateCache, so the method group is not turned into a
            // new delegate on every call.
            if (vp.Camera.ProjectionMode == projectionType.Perspective)
				polHiddenDelegate = DrawDelegateCache.CachedHighlightA ?? (DrawDelegateCache.CachedHighlightA = BspRenderer.IsFrontFacingVector);
			else
				polHiddenDelegate = DrawDelegateCache.CachedHighlightB ?? (DrawDelegateCache.CachedHighlightB = BspRenderer.IsFrontFacing);
			
			BspRenderer.BspNode pass = null;
			// Shaded uses PrimaryPass and Rendered uses SecondaryPass. HiddenLines and Flat use
			// SecondaryPass only with the EntityMaterial colour method. Any other display mode
			// leaves pass null when it reaches Render.
			switch (oldDt)
            {
                case displayType.Shaded:
                    pass = PrimaryPass;
					break;
                case displayType.Rendered:
                    pass = SecondaryPass;
                    break;
                case displayType.HiddenLines:
                    if (HiddenLinesOptions.ColorMethod == hiddenLinesColorMethodType.EntityMaterial)
                        pass = SecondaryPass;
                    else
                        pass = PrimaryPass;
                    break;
				case displayType.Flat:
                    if (flatSettings.ColorMethod == flatColorMethodType.EntityMaterial)
                        pass = SecondaryPass;
                    else
                        pass = PrimaryPass;
					break;
			}			

            renderContext.UpdateConstantBufferPerObject();

            PrimaryRenderer.shader = shNewFrontface;
			PrimaryRenderer.backShader = shNewBackface;
            PrimaryRenderer.shaderParameters = drawParams.ShaderParams;
            // Triangle drawing is opened before the BSP render and the buffered triangles are
            // flushed right after it.
            renderContext.GLBeginDrawTriangles();
            PrimaryRenderer.Render(vp, pass, polHiddenDelegate, environmentAsset, ambientColor, BackfaceSettings);
            renderContext.DrawCurrentBuffer();

            RenderContext.EndDrawMulticolorWithAmbientAndDiffuse(drawParams.ShaderParams);

            // Backface lighting is restored only when the Flat same-colour branch saved it into
            // keepLighting.
            if (keepLighting != null)
                RestoreMulticolorLighting(drawParams.ShaderParams, keepLighting);

            RenderContext.CloseTexture(false);

            if (environmentAsset != null)
                RenderContext.CloseEnvironment();

            if (doShadows)
                RenderContext.DisableShadowMap();

            // Restoring the caller's shader parameters drops any set built in this method.
            // Colour-material mode and blending then go back to their standard state.
            drawParams.ShaderParams = oldShaderParams;

            renderContext.ColorMaterialMode = colorMaterialType.None;
			RenderContext.SetState(blendStateType.Standard, false);

        }
		
		/// <summary>
		/// Starts ambient-and-diffuse multicolor drawing. For the front colour setter, Direct3D or
		/// missing shaders use the render context's ambient-and-diffuse setter, and otherwise
		/// PrimaryRenderer.SetFrontMaterial is used. The back setter is always ambient-and-diffuse.
		/// </summary>
		private void BeginMulticolorDraw(DrawSceneParams drawParams)
		{
			RenderContext.BeginDrawMulticolorWithAmbientAndDiffuse(drawParams.ShaderParams);
            if ((RenderContext.IsDirect3D) || !RenderContext.ShadersSupported)
                PrimaryRenderer.frontColorSetter = new BspRenderer.ColorSetter(RenderContext.SetMaterialFrontAmbientAndDiffuse);
            else
                PrimaryRenderer.frontColorSetter = new BspRenderer.ColorSetter(PrimaryRenderer.SetFrontMaterial);
            PrimaryRenderer.backColorSetter = new BspRenderer.ColorSetter(RenderContext.SetMaterialBackAmbientAndDiffuse);

			// Multicolor is cleared on the shader parameters only outside Direct3D.
			if (drawParams.ShaderParams != null && (!RenderContext.IsDirect3D))
			{
				drawParams.ShaderParams.Multicolor = false;
			}
		}

        #endregion
	}
}
