/*
 * Runs the per-entity loops behind the workspace's wireframe, rendered, transparent and
 * hidden-line draw passes. Each loop clones the current attributes as a base and walks p.entList.
 * It filters each entity through visibility, attribute, transparency, selection and
 * pass-membership checks, then calls an entity draw method or
 * p.drawFastTransparencyEntityCallBack, and finally calls EndBufferedLines. The opaque loops skip
 * transparent entities and only raise p.transparencyFound, while the transparent loops keep just
 * those entities, using the same rules inverted. State is shared through DrawEntitiesParams flags,
 * the mutable DrawParams (Selected, ShaderParams, Attributes) and the render context rc.
 */
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// <b>Workspace object represents the entire virtual world inside which entities are represented</b><br />
	/// A viewport is basically an user interface control, while the workspace is the whole virtual 
	/// world inside which entities are represented.<br />
	/// This means that entities are added to workspace, and not to viewports.<br />
	/// While the workspace acts as a container, it is not meant to be an entire application object.<br />
	/// More than one workspace can be instantiated in the same application.<br />
	/// As such, the workspace object only contains those elements that are specifically related to the entire "virtual world" you are representing, 
	/// and not used in any kind of way by the control. For example, workspace contains the following.
	/// <list type="bullet">
	/// <item><description>the entity collection;</description></item>
	/// <item><description>the layer collection;</description></item>
	/// </list>
	/// </summary>
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
		#region Methods

		/// <summary>
		/// Defines the drawing state (shader and eventually lighting) according to the drawing mode.<br />
		/// </summary>
		private void DrawPrimitiveWireframe(shaderPrimitiveType primitiveType, DrawParams drawParams, Color faceColor, string materialKey, Color edgeColor, bool isAlwaysVisible, bool isSelected)
		{
			// Only polygons, dynamic lines and dynamic points change render state; any other
			// primitive type leaves rc as it was.
			switch (primitiveType)
			{
				case shaderPrimitiveType.Polygons:
					// Always-visible entities that are not selected are drawn unlit with the flat
					// Gouraud shader and a plain wireframe color. Selected or normal polygons get
					// lighting, ambient/diffuse, a material shader and a back-face diffuse.
					if (isAlwaysVisible && !isSelected)
					{
						rc.SetLighting(false);
						rc.SetShader(shaderType.ShadeGouraudFlat, null, false);
						SetWireframeColorForInside(drawParams, faceColor, edgeColor, isAlwaysVisible);
					}
					else
					{
						rc.SetLighting(true);
						SetAmbientAndDiffuseForInside(drawParams, faceColor, edgeColor, isAlwaysVisible);

						SetMaterialShader(materialKey, true, isAlwaysVisible);
						// Runs after SetMaterialShader, so the back-face diffuse is set once the
						// material shader is active.
						rc.SetMaterialBackDiffuse(faceColor, false);
					}
					break;
				// Lines and points are always unlit and flat-shaded, with thick-line or
				// thick-point mode switched on before the color is set.
				case shaderPrimitiveType.DynamicLines:
					rc.SetLighting(false);
					rc.SetShader(shaderType.ShadeGouraudFlat, null, false);
					rc.EnableThickLines();
					SetWireframeColorForInside(drawParams, faceColor, edgeColor, isAlwaysVisible);
					break;
				case shaderPrimitiveType.DynamicPoints:
					rc.SetLighting(false);
					rc.SetShader(shaderType.ShadeGouraudFlat, null, false);
					rc.EnableThickPoints();
					SetWireframeColorForInside(drawParams, faceColor, edgeColor, isAlwaysVisible);
					break;
			}
		}

		/// <summary>
		/// Draws a wireframe entity.
		/// </summary>
		private void DrawWireEntity(DrawParams drawParams, Entity entity, bool selected, GfxAttributesWire baseAttrWires)
		{
			if (selected)
				entity.DrawSelected(drawParams);
			else
				entity.Draw(drawParams);
		}

		/// <summary>
		/// Draws the wireframe of the entities that are not opaque.
		/// </summary>
		private void DrawBufferedWireframeEntities(DrawEntitiesParams p)
		{
			// The attributes as they stand before the loop are cloned once and passed to each
			// per-entity attribute step as its base.
			GfxAttributesWire baseAttrWires = (GfxAttributesWire)p.DrawParams.Attributes.Clone();

			int count = p.entList.Count;
			bool selected = false;
			// The parent stack is built once, outside the loop, and reused for every entity's
			// visibility test.
			var parentStack = GetFullParentStack(p.DrawParams);
			for (int i = 0; i < count; i++)
			{
				var ent = p.entList[i];
				// The && short-circuits, so TrySelectWireEntity, which updates selection and line
				// weight, runs only for visible, in-frustum entities.
				if (ent.IsVisibleAndInFrustum(parentStack, Layers, AttributeReferenceVisibilityMode) && TrySelectWireEntity(p, baseAttrWires, ref ent, ref selected, DrawBufferedWireframeEntities))
				{
					Color color = p.DrawParams.Attributes.GetColor(p.DrawParams.ForceGray, this, ent, false, p.shouldUseSeparateBuffers);
					// Only non-opaque colors are drawn here. For example, alpha 128 is drawn and
					// alpha 255 is skipped.
					if (color.A != 255)
						DrawWireframeEntity(p, selected, ent, color);
				}
			}
			// Called once after the last entity, as the method's contract requires.
			EndBufferedLines();
		}

		/// <summary>
		/// Should be called after last line is defined.
		/// </summary>
		private void EndBufferedLines()
		{
			rc.EndDrawBufferedLines();
		}

		/// <summary>
		/// Draws the wireframe of an entity.
		/// </summary>
		private void DrawWireframeEntity(DrawEntitiesParams p, bool selected, Entity ent, Color color)
		{
			// The edge color defaults to the wire selection color, and only a selected polygonal
			// entity switches to the general selection color.
			Color edgeColor = p.DrawParams.WireSelectionColor;
			if (selected && ent.IsPolygonal())
				edgeColor = p.DrawParams.SelectionColor;

			// Camera projection and wireframe color are set before the shader state below, which
			// depends on the entity's primitive type.
			SetCameraProjection(p.DrawParams.Viewport.Camera, selected);
			SetWireframeColor(p.DrawParams, color, edgeColor, selected);

			// Without shader support the primitive type is not stored and no shader or thick-line
			// state is set, so the entity draws with whatever fixed state is current.
			if (rc.ShadersSupported)
			{
				p.DrawParams.ShaderParams.PrimitiveType = ent.GetPrimitiveTypeForWireframe(p.DrawParams);

				switch (p.DrawParams.ShaderParams.PrimitiveType)
				{
					case shaderPrimitiveType.Polygons:
						rc.SetShader(shaderType.ShadeGouraudFlat, null, false);
						rc.SetState(rasterizerStateType.CullDepthTestOn, false);
						break;
					case shaderPrimitiveType.DynamicLines:
						rc.EnableThickLinesInPolygonLineMode();
						break;
					case shaderPrimitiveType.DynamicPoints:
						rc.EnableThickPointsInPolygonLineMode();
						break;
				}
			}

			// Selected, forced-gray, and IsGrayMinFr entities all use the selected wireframe
			// variant; every other entity uses the plain one.
			if (selected || p.DrawParams.ForceGray || NestedEntity.IsGrayMinFr(ent))
				ent.DrawWireframeSelected(p.DrawParams);
			else
				ent.DrawWireframe(p.DrawParams);
		}

		/// <summary>
		/// Callback method invoked on each major entity, for example an InstanceReference.
		/// </summary>
		/// <returns>True if draw method should draw nested entities as well.</returns>
		private bool TrySelectWireEntity(DrawEntitiesParams p, GfxAttributesWire baseAttrWires, ref Entity ent, ref bool selected, WorkspaceDrawCallback drawCallBackMethod)
		{
			// On failure it returns false before touching selection, so the caller's selected flag
			// keeps its previous value.
			if (!ApplyEntityAttributesWithLayer(p, ent, baseAttrWires, drawCallBackMethod))
				return false;

			DrawParams d = p.DrawParams;

			// The |= makes selectionFound sticky: once any entity in the pass reports selected, it
			// stays true.
			bool parentSelected = IsEntitySelected(d.ParentSelected, d, ent);
			p.selectionFound |= parentSelected;

			// The highlight decision is written both to d.Selected, for the entity's own draw, and
			// to the caller's ref flag.
			d.Selected = selected = ShouldDrawHighlight(parentSelected, d);

			GfxAttributesWire attrWires = (GfxAttributesWire)d.Attributes;

			// For example, with LineWeight 2, LineWeightScaleFactor 3 and LineWeightFactor 0.5, a
			// selected entity gets 3 and an unselected one gets 1.
			ent.SetLineWeight(rc, (selected ? Selection.LineWeightScaleFactor * attrWires.LineWeight : attrWires.LineWeight) * d.LineWeightFactor);

			return true;
		}

        /// <summary>
        /// Fades entities outside the current context. In blending mode the result has a fixed
        /// alpha (50 for edges, 40 otherwise) over the active viewport's anhx color. Otherwise it
        /// is black with a fraction of the input alpha: A/4 for curves, point clouds, fast point
        /// clouds and tables, A/20 for the rest. For A = 255 that gives 63 or 12 after integer
        /// division.
        /// </summary>
        protected internal virtual Color ComputeNonCurrentEntityColor(Entity entity, Color color, bool edge = false, bool forBlending = false)
        {
            if (forBlending)
                return Color.FromArgb(edge ? 50 : 40, GetActiveViewport().anhx);
            else
                if (entity is ICurve || entity is PointCloud || entity is devDept.Eyeshot.Entities.FastPointCloud || entity is Table)
                    return Color.FromArgb(color.A / 4, Color.Black);
                else
                    return Color.FromArgb(color.A / 20, Color.Black);
        }

        /// <summary>
        /// Checks if entity should be drawn using SeparateBuffer method for transparency.<br />
        /// If entity is transparent and not frozen entity is to be drawn using SeparateBuffers method.
        /// </summary>
        /// <returns>True if entity should be skipped from normal drawing process.</returns>
        bool IsTransparentEntity(Entity ent, DrawEntitiesParams p)
        {
            // The same color lookup as the wireframe pass, so both passes agree on which entities
            // count as transparent.
            Color color = p.DrawParams.Attributes.GetColor(p.DrawParams.ForceGray, this, ent, false, p.shouldUseSeparateBuffers);

            bool isTransparent = color.A != 255;
            // For a picture, directly or wrapped in a NestedEntity, the image's own transparency
            // replaces the color-based result in either direction.
            UpdatePictureTransparency(ent, ref isTransparent);

            // A transparent entity is deferred unless separate buffers are on and it is
            // IsGrayMinFr. Such an entity stays in the normal pass. A deferred entity is skipped
            // when AccurateTransparency is off, or when it is polygonal.
            if (isTransparent)
                if (!p.shouldUseSeparateBuffers || 
                    !NestedEntity.IsGrayMinFr(ent))
                    return !AccurateTransparency ||
                           ent.IsPolygonal();
            return false;
        }

		/// <summary>
		/// Draws all entities.
		/// </summary>
		private void DrawWireframeEntities2(DrawEntitiesParams p)
		{
			GfxAttributesWire baseAttrWires = (GfxAttributesWire)p.DrawParams.Attributes.Clone();

			int count = p.entList.Count;
			Entity ent;
            var parentStack = GetFullParentStack(p.DrawParams);
			for (int i = 0; i < count; i++)
			{
				ent = p.entList[i];

                // Drawability uses the simplify flag and small-entity parameters, so entities
                // dropped by simplification never reach attribute setup.
                if (!IsEntityDrawable(p.simplify, ent, parentStack, p.smallParams))
                    continue;

                if (!ApplyWireEntityAttributes(p, ent, baseAttrWires, DrawWireframeEntities2))
                    continue;

                // Transparent entities are left for the transparent loops; raising
                // transparencyFound records that such a loop has work.
                if (IsTransparentEntity(ent, p)) // if true skip it and draw it late.
                {
                    p.transparencyFound = true;
                    continue;
                }

                bool selected;
                ResolveSelection(p, out selected, ref ent);

                // The checks short-circuit in order, so IsWireframeOnlyEntity updates
                // p.wireframeEntityFound only for entities that passed the buffer, sketch and halo
                // checks. ApplyEntityAttributes runs last, only for entities that will be drawn.
                if (!IsSkippedForBuffers(ent, p) &&
                    !IsSketchMismatch(ent, p) &&
                    !IsDrawnWithHalo(selected, p) &&
                    !IsWireframeOnlyEntity(ent, p) &&
                    ApplyEntityAttributes(p, ent, selected))
				{
					// This is the same gray/selected rule as the other loops: such entities use
					// DrawSelected, all others use Draw.
					if (selected || p.DrawParams.ForceGray || NestedEntity.IsGrayMinFr(ent))
						ent.DrawSelected(p.DrawParams);
					else
						ent.Draw(p.DrawParams);
				}
			}
			EndBufferedLines();
		}

		/// <summary>
		/// Holds the selection step shared by several loops; unlike TrySelectWireEntity it does not
		/// set line weight.
		/// </summary>
		private void ResolveSelection(DrawEntitiesParams p, out bool selected, ref Entity ent)
		{
			DrawParams d = p.DrawParams;

			bool parentSelected = IsEntitySelected(d.ParentSelected, d, ent);
			p.selectionFound |= parentSelected;

			d.Selected = selected = ShouldDrawHighlight(parentSelected, d);
		}

		/// <summary>
		/// Sets line weight, color and shader state for one entity. It always returns true, so in
		/// the caller's condition chain it never filters an entity out.
		/// </summary>
		private bool ApplyEntityAttributes(DrawEntitiesParams p, Entity ent, bool selected)
		{
			DrawParams d = p.DrawParams;

			GfxAttributesWire attrWires = (GfxAttributesWire)d.Attributes;

			ent.SetLineWeight(rc, (selected ? Selection.LineWeightScaleFactor * attrWires.LineWeight : attrWires.LineWeight) * d.LineWeightFactor);

			Color color = attrWires.GetColor(d.ForceGray, this, ent, false, p.shouldUseSeparateBuffers);

			if (rc.ShadersSupported)
			{
				// When UtilityEx.apsm(ent) holds, the entity is lit and treated as polygons;
				// otherwise it is unlit and uses its wireframe primitive type.
				if (UtilityEx.apsm(ent))
				{
					d.ShaderParams.Lighting = true;
					d.ShaderParams.PrimitiveType = shaderPrimitiveType.Polygons;
				}
				else
				{
					d.ShaderParams.Lighting = false;
					d.ShaderParams.PrimitiveType = ent.GetPrimitiveTypeForWireframe(p.DrawParams);
				}
			}

			// AccurateTransparency picks the color path. Only SetShadedColor also receives the
			// entity's own SelectedInternal state.
			if (!AccurateTransparency)
				SetShadedInternalColor(d, ent.entityNature, color, selected, p.DrawParams.SelectionColor);
			else
				SetShadedColor(null, d, ent.entityNature, color, null, selected, p.DrawParams.SelectionColor, ent.SelectedInternal());

			// The entity's shader is chosen after ShaderParams and color are set, so it sees the
			// values from this call.
			if (rc.ShadersSupported)
			{
				ent.SetShader(d);
			}

			return true;
		}

        /// <summary>
        /// Should the entity be skipped during z-buffer pre-pass when this pass is active.
        /// If returned true entity should not be drawn.
        /// </summary>
        bool IsSkippedForZBuffer(Entity ent, DrawEntitiesParams p)
        {
            // Only applies during a z-buffer-only pass. Forced-gray draws are skipped when the
            // secondary pass is off, and other draws are skipped when the z-buffer pass is off.
            return p.drawZBufferOnly &&
                ((!IsSecondaryPassEnabled() && p.DrawParams.ForceGray) ||
                (!IsZBufferPassEnabled() && !p.DrawParams.ForceGray));
        }

        /// <summary>
        /// WireframeEntities are those which are not polygonal.
        /// </summary>
        bool IsWireframeOnlyEntity(Entity ent, DrawEntitiesParams p)
        {
            // Every call records whether a non-polygonal entity was seen. It only filters during
            // SSAO drawing, keeping entities whose kind matches the current sub-pass: for example,
            // with isDrawingWireframeEntities false, polygonal entities are drawn and lines are
            // skipped.
            bool isWireFrameEntity = !ent.IsPolygonal();
            p.wireframeEntityFound |= isWireFrameEntity;
            return p.isDrawingForSsao && (isWireFrameEntity != p.isDrawingWireframeEntities);
        }

        bool IsDrawnWithHalo(bool selected, DrawEntitiesParams p)
        {
            IViewportInternal viewP = p.DrawParams.viewportInternal;
            // && binds tighter than ||. Unselected entities are skipped while a static or dynamic
            // halo pass runs with its compositing enabled.
            return !selected && (p.isDrawingStaticWithHalo && UseStaticSelectionCompositing(viewP) || p.isDrawingDynamicWithHalo && UseDynamicSelectionCompositing(viewP));
        }

        bool IsDrawnWithHaloSelection(bool selected, DrawEntitiesParams p)
        {
            IViewportInternal viewP = p.DrawParams.viewportInternal;
            // Like IsDrawnWithHalo, except that selected entities are also included when the
            // selection filter is AddThenRemoveMany.
            return (!selected || GetSelectionFilter() == selectionFilterType.AddThenRemoveMany) &&
                (p.isDrawingStaticWithHalo && UseStaticSelectionCompositing(viewP) ||
                 p.isDrawingDynamicWithHalo && UseDynamicSelectionCompositing(viewP));
        }

        bool IsSketchMismatch(Entity ent, DrawEntitiesParams p)
        {
            // XOR skips sketch entities in a normal pass and normal entities in a sketch pass.
            return ent.isSketchEntity ^ p.isDrawingSketchEntities;
        }

        private bool TryRenderEntity(DrawEntitiesParams p, GfxAttributesRendered baseAttrWires, WorkspaceDrawCallback drawCallBackMethod, 
            ref Entity ent, ref bool selected, ref bool breakPointFound)
		{
            // Returning true tells the caller not to draw the entity, and the caller also ends the
            // loop if breakPointFound is true. Returning false means attributes and shader are
            // ready for drawing.
            if (!IsEntityDrawable(p.simplify, ent, GetFullParentStack(p.DrawParams), p.smallParams))
            {
                breakPointFound = false;
                return true;
            }

			bool isPolygonal;
			bool isTransparent;
			if (!TryGetTransparencyFlags(p, baseAttrWires, ent, drawCallBackMethod, out isPolygonal, out isTransparent))
				return true;

			// This is the same deferral rule as IsTransparentEntity, applied to the material- or
			// color-based flag computed above.
			if (isTransparent && (!AccurateTransparency || ent.IsPolygonal()))
            {
                p.transparencyFound = true;
                return true;
            }

			if (!ApplyRenderAttributes(p, isPolygonal, out selected, ref ent))
				return true;

			// Without shaders the texture environment mode is reset instead, so fixed-function
			// texturing starts from a known state for this entity.
			if (p.DrawParams.RenderContext.ShadersSupported)
			{
				ent.SetShader(p.DrawParams);
			}
			else
			{
				p.DrawParams.RenderContext.ResetTextureEnvMode();
			}

            return false;
		}

		static void UpdatePictureTransparency(Entity entity, ref bool isTransparent)
		{
			// A NestedEntity is unwrapped one level to its inner entity before the Picture test.
			var nestedEnt = entity as NestedEntity;
			var picture = ((nestedEnt != null) ? nestedEnt.entity : entity) as Picture;

			if (picture != null)
				isTransparent = picture.HasTransparentImage;
		}

        private bool TryGetTransparencyFlags(DrawEntitiesParams p, GfxAttributesRendered baseAttrWires, Entity ent, 
            WorkspaceDrawCallback drawCallBackMethod, out bool isPolygonal, out bool isTransparent)
        {
            isPolygonal = false;
            isTransparent = false;

            // When anwn is set, non-polygonal entities other than BlockReference are rejected
            // before any attributes are applied.
            if (anwn && !ent.IsPolygonal() && !(ent is BlockReference))
                return false;

            if (!ApplyWireEntityAttributes(p, ent, baseAttrWires, drawCallBackMethod))
                return false;

            // Polygonal entities take their transparency from the material; others take it from
            // the color.
            isPolygonal = UtilityEx.apsm(ent);

            DrawParams d = p.DrawParams;
            GfxAttributesRendered attr = (GfxAttributesRendered)d.Attributes;

            if (isPolygonal)
                isTransparent = attr.IsMaterialTransparent(WorkspaceMaterials, GetDefaultMaterial(), d.ForceGray, this, ent, p.shouldUseSeparateBuffers);
            else
                isTransparent = attr.IsColorTransparent(d.ForceGray, this, ent, p.shouldUseSeparateBuffers);

            UpdatePictureTransparency(ent, ref isTransparent);

            // With separate buffers, IsGrayMinFr entities are never reported transparent, so they
            // stay in the opaque pass.
            if (p.shouldUseSeparateBuffers)
                isTransparent = isTransparent && !NestedEntity.IsGrayMinFr(ent);

            return true;
        }

        /// <summary>
        /// Resolves selection and sets line weight like the other attribute steps, then prepares
        /// either material-based rendered color or shaded wire color. It always returns true.
        /// </summary>
        bool ApplyRenderAttributes(DrawEntitiesParams p, bool isPolygonal, out bool selected, ref Entity ent)
        {
            DrawParams d = p.DrawParams;

            bool parentSelected = IsEntitySelected(d.ParentSelected, d, ent);
            p.selectionFound |= parentSelected;
            d.Selected = selected = ShouldDrawHighlight(parentSelected, d);

            GfxAttributesRendered baseAttrWires = (GfxAttributesRendered)d.Attributes;

            ent.SetLineWeight(rc, (selected ? Selection.LineWeightScaleFactor * baseAttrWires.LineWeight : baseAttrWires.LineWeight) * d.LineWeightFactor);

            if (isPolygonal)
            {
                // ShaderParams is null-checked here, while the wireframe branch relies on
                // rc.ShadersSupported instead.
                if (d.ShaderParams != null)
                    d.ShaderParams.PrimitiveType = shaderPrimitiveType.Polygons;
                // This cast throws InvalidCastException unless the polygonal path is driven with
                // RenderParams.
                RenderParams rdp = (RenderParams)d;

                rdp.hqrData.Material = baseAttrWires.GetMaterial(WorkspaceMaterials, GetDefaultMaterial(), d.ForceGray, this, ent, p.shouldUseSeparateBuffers);

                // AccurateTransparency picks the rendered-color path. Both paths receive the
                // entity's own color, not the attribute color.
                if (this.AccurateTransparency)
                    ApplyRenderedColor(rdp, ent.entityNature, ent.Color, selected, ent.SelectedInternal());
                else
                    SetRenderedColor(rdp, ent.entityNature, ent.Color, selected, ent.SelectedInternal());
            }
            else
            {
                if (rc.ShadersSupported)
                {
                    // Shader parameters are reset for wireframe before the wireframe primitive
                    // type is stored.
                    d.ShaderParams.PrepareForWireframe();
                    d.ShaderParams.PrimitiveType = ent.GetPrimitiveTypeForWireframe(p.DrawParams);
                }
                SetShadedColor(null, d, ent.entityNature, baseAttrWires.GetColor(d.ForceGray, this, ent, false, p.shouldUseSeparateBuffers), null, selected, p.DrawParams.SelectionColor, ent.SelectedInternal());
            }
			return true;
        }

		/// <summary>
		/// Draws the transparent entities.
		/// </summary>
		private void DrawTransparentFastEntities(DrawEntitiesParams p)
		{
			// Draws only the entities the opaque loops deferred, by passing the
			// IsTransparentEntity test instead of failing it.
			GfxAttributesWire baseAttrWires = (GfxAttributesWire)p.DrawParams.Attributes.Clone();

			int count = p.entList.Count;
			Entity ent;
			var parentStack = GetFullParentStack(p.DrawParams);
			for (int i = 0; i < count; i++)
			{
				ent = p.entList[i];

				if (!ent.IsVisibleAndInFrustum(parentStack, Layers, AttributeReferenceVisibilityMode))
					continue;

				if (!ApplyWireEntityAttributes(p, ent, baseAttrWires, DrawTransparentFastEntities))
					continue;

                if (!IsTransparentEntity(ent, p))
                    continue;

                if (IsSkippedForZBuffer(ent, p))
                    continue;

                // A z-buffer-only pass writes depth through DrawSelected without resolving
                // selection or color. Otherwise full attributes are applied and drawing goes
                // through the pass callback.
                if (p.drawZBufferOnly)
                {
                    ent.DrawSelected(p.DrawParams);
                }
                else
                {
                    bool selected;
                    ResolveSelection(p, out selected, ref ent);

                    if (ApplyEntityAttributes(p, ent, selected))
                    {
                        p.drawFastTransparencyEntityCallBack.Invoke(p.DrawParams, ent, (GfxAttributesWire)p.DrawParams.Attributes);
                    }
                }
			}
			EndBufferedLines();
		}

		/// <summary>
		/// Wrappers with the (DrawParams, Entity, GfxAttributesWire) shape used by
		/// p.drawFastTransparencyEntityCallBack.
		/// </summary>
		private void DrawFlatFastEntity(DrawParams d, Entity ent, GfxAttributesWire baseAttrWires)
		{
			ent.DrawFlatFast(d);
		}

		private void DrawFlatEntity(DrawParams d, Entity ent, GfxAttributesWire baseAttrWires)
		{
			ent.DrawFlat(d);
		}

		/// <summary>
		/// Draws all entities.
		/// </summary>
		private void RenderEntities(DrawEntitiesParams p)
		{
			// Rendered attributes are cloned; the cast fails unless the pass uses
			// GfxAttributesRendered.
			GfxAttributesRendered baseAttrWires = (GfxAttributesRendered)p.DrawParams.Attributes.Clone();

			int count = p.entList.Count;
			Entity ent;
			bool selected = false;
			bool breakPointFound = false;
			for (int i = 0; i < count; i++)
			{
				ent = p.entList[i];

                // A true result means skip the entity, or end the whole loop when breakPointFound
                // is set.
                if (TryRenderEntity(p, baseAttrWires, RenderEntities, ref ent, ref selected, ref breakPointFound))
                {
                    if (breakPointFound)
                        break;
                    continue;
                }

                if (!IsSkippedForBuffers(ent, p) &&
                    !IsSketchMismatch(ent, p) &&
                    !IsDrawnWithHalo(selected, p) &&
                    !IsWireframeOnlyEntity(ent, p))
                {
                    // Gray or selected entities bypass rendering and use DrawSelected; the others
                    // need RenderParams for Render.
                    if (selected || p.DrawParams.ForceGray || NestedEntity.IsGrayMinFr(ent))
                        ent.DrawSelected(p.DrawParams);
                    else
                        ent.Render((RenderParams)p.DrawParams);
                }
			}
			EndBufferedLines();
		}

		/// <summary>
		/// Draws all polygonal entities.
		/// </summary>
		private void RenderPolygonalEntities(DrawEntitiesParams p)
		{
			// Unlike RenderEntities, it has no halo or SSAO wireframe filters and draws only
			// polygonal entities.
			GfxAttributesRendered baseAttrWires = (GfxAttributesRendered)p.DrawParams.Attributes.Clone();

			int count = p.entList.Count;
			Entity ent;
			bool selected = false;
			bool breakPointFound = false;
			for (int i = 0; i < count; i++)
			{
				ent = p.entList[i];

                if (TryRenderEntity(p, baseAttrWires, RenderPolygonalEntities, ref ent, ref selected, ref breakPointFound))
                {
                    if (breakPointFound)
                        break;
                    continue;
                }

                // IsPolygonal is tested first, so non-polygonal entities skip the buffer and
                // sketch checks entirely.
                if (ent.IsPolygonal() && !IsSkippedForBuffers(ent, p) && !IsSketchMismatch(ent, p))
                {
                    if (selected || p.DrawParams.ForceGray || NestedEntity.IsGrayMinFr(ent))
                        ent.DrawSelected(p.DrawParams);
                    else
                        ent.Render((RenderParams)p.DrawParams);
                }
			}
			EndBufferedLines();
		}

        /// <summary>
        /// If returns true the entity does not belong to the current frozen or normal pass.
        /// </summary>
        private bool IsSkippedForBuffers(Entity ent, DrawEntitiesParams p)
        {
            // ^ binds tighter than &&. With separate buffers on and drawFrozen true, an entity
            // that is not IsGrayMinFr is skipped, and the reverse holds in the normal pass. With
            // separate buffers off nothing is skipped.
            return p.shouldUseSeparateBuffers && p.drawFrozen ^ NestedEntity.IsGrayMinFr(ent);
        }

		/// <summary>
		/// Draws all transparent entities.
		/// </summary>
		private void DrawFastTransparentRenderedEntities(DrawEntitiesParams p)
		{
			// Pairs with RenderEntities: it draws the transparent entities that loop deferred,
			// through the pass callback.
			GfxAttributesRendered baseAttrWires = (GfxAttributesRendered)p.DrawParams.Attributes.Clone();

			int count = p.entList.Count;
			Entity ent;
			bool breakPointFound = false;
			for (int i = 0; i < count; i++)
			{
				ent = p.entList[i];

                if (TryRenderSelectedEntity(p, baseAttrWires, DrawFastTransparentRenderedEntities, ref ent, ref breakPointFound))
                {
                    if (breakPointFound)
                        break;
                    continue;
                }

                if (!IsSkippedForZBuffer(ent, p))
                    p.drawFastTransparencyEntityCallBack.Invoke(p.DrawParams, ent, (GfxAttributesWire)p.DrawParams.Attributes);
			}
			EndBufferedLines();
		}

		/// <summary>
		/// Gray mode uses the plain Draw/DrawFast variants, so the RenderParams cast is needed only
		/// in the rendered case.
		/// </summary>
		private void RenderFastPolygonal(DrawParams d, Entity ent, GfxAttributesWire baseAttrWires)
		{
			if (ent.IsPolygonal())
				RenderFastEntity(d, ent, baseAttrWires);
		}

		private void RenderFastEntity(DrawParams d, Entity ent, GfxAttributesWire baseAttrWires)
		{
			if (d.ForceGray)
				ent.DrawFast(d);
			else
                ent.RenderFast((RenderParams)d);
		}

		private void RenderPolygonal(DrawParams d, Entity ent, GfxAttributesWire baseAttrWires)
		{
			if (ent.IsPolygonal())
				RenderEntity(d, ent, baseAttrWires);
		}

		private void RenderEntity(DrawParams d, Entity ent, GfxAttributesWire baseAttrWires)
		{
			if (d.ForceGray)
				ent.Draw(d);
			else
				ent.Render((RenderParams)d);
		}

		/// <summary>
		/// The inverse filter of TryRenderEntity: only transparent entities go on. In a
		/// z-buffer-only pass the entity is drawn here and reported as handled. Unlike
		/// TryRenderEntity, no texture environment reset is done when shaders are unsupported.
		/// </summary>
		private bool TryRenderSelectedEntity(DrawEntitiesParams p, GfxAttributesRendered baseAttrWires, WorkspaceDrawCallback drawCallBackMethod,
			ref Entity ent, ref bool breakPointFound)
		{
            if (!IsEntityDrawable(p.simplify, ent, GetFullParentStack(p.DrawParams), p.smallParams))
            {
                breakPointFound = false;
                return true;
            }

			bool isPolygonal;
			bool isTransparent;
			if (!TryGetTransparencyFlags(p, baseAttrWires, ent, drawCallBackMethod, out isPolygonal, out isTransparent))
				return true;

			// Opaque entities were drawn by the opaque loops, so true skips them here.
			if (!isTransparent)
				return true;

			if (p.drawZBufferOnly)
			{
				if (!IsSkippedForZBuffer(ent, p))
					ent.DrawSelected(p.DrawParams);
				return true;
			}

			bool selected;
			if (!ApplyRenderAttributes(p, isPolygonal, out selected, ref ent))
				return true;

			if (p.DrawParams.RenderContext.ShadersSupported)
			{
				ent.SetShader(p.DrawParams);
			}

			return false;
		}

        private void DrawFastHiddenLineWires(DrawEntitiesParams p)
        {
            // Hidden-line passes need single-color hidden-line attributes; the cast fails for any
            // other attribute type.
            GfxAttributesHDLWiresSingleColor baseAttrWires = (GfxAttributesHDLWiresSingleColor)p.DrawParams.Attributes.Clone();

            int count = p.entList.Count;
            Entity ent;
            var parentStack = GetFullParentStack(p.DrawParams);
            for (int i = 0; i < count; i++)
            {
                ent = p.entList[i];

                bool isSelected;

                if (!ent.IsVisibleAndInFrustum(parentStack, Layers, AttributeReferenceVisibilityMode))
                    continue;

                if (!ApplyWireEntityAttributes(p, ent, baseAttrWires, DrawFastHiddenLineWires))
                    continue;

                // Attributes are set without material (the false argument). Entities rejected by
                // the pass's attribute function are skipped.
                if (!InvokeSetAttributes(p, out isSelected, ref ent, false))
                    continue;

                // In a z-buffer-only pass the entity is drawn with DrawSelected, and the callback
                // below still runs afterwards.
                if (p.drawZBufferOnly)
                {
                    ent.DrawSelected(p.DrawParams);
                }

                p.drawFastTransparencyEntityCallBack.Invoke(p.DrawParams, ent, (GfxAttributesWire)p.DrawParams.Attributes);
            }
            EndBufferedLines();
        }

		private void DrawHiddenLinesFastEntity(DrawParams drawParams, Entity ent, GfxAttributesWire attrWires)
		{
			// The material-based variants are used only with the EntityMaterial color method
			// outside gray mode, and they require RenderParams.
			if (HiddenLinesConfig.ColorMethod == hiddenLinesColorMethodType.EntityMaterial && !drawParams.ForceGray)
				ent.DrawHiddenLinesMaterialFast((RenderParams)drawParams);
			else
				ent.DrawHiddenLinesFast(drawParams);
		}

		private void DrawHiddenLinesEntity(DrawParams drawParams, Entity ent, GfxAttributesWire attrWires)
		{
			if (HiddenLinesConfig.ColorMethod == hiddenLinesColorMethodType.EntityMaterial && !drawParams.ForceGray)
				ent.DrawHiddenLinesMaterial((RenderParams)drawParams);
			else
				ent.DrawHiddenLines(drawParams);
		}

		/// <summary>
		/// Without shader support the texture is closed first. SetHiddenLinesAttributes and
		/// SetAttributesWithSelection both match the signature used to invoke p.SetAttributesFunc.
		/// </summary>
		private bool InvokeSetAttributes(DrawEntitiesParams p, out bool selected, ref Entity ent, bool shouldUseMaterial)
		{
            if (!rc.ShadersSupported)
                rc.CloseTexture(false);
            return p.SetAttributesFunc.Invoke(p, out selected, ref ent, shouldUseMaterial);
		}

		private bool SetHiddenLinesAttributes(DrawEntitiesParams p, out bool selected, ref Entity ent, bool shouldUseMaterial)
		{
			DrawParams d = p.DrawParams;

			bool parentSelected = IsEntitySelected(d.ParentSelected, d, ent);
			p.selectionFound |= parentSelected;

			d.Selected = selected = ShouldDrawHighlight(parentSelected, d);

			// Only entities drawn as polygons in hidden-line mode get special handling; every
			// other entity is prepared unlit.
			if (ent.GetPrimitiveTypeForHiddenLines(d) == shaderPrimitiveType.Polygons)
			{
				if (selected)
				{
					GfxAttributesHDLWiresSingleColor ha = (GfxAttributesHDLWiresSingleColor)d.Attributes;

					// The edge becomes the selection color for polygonal entities and the wire
					// selection color otherwise.
					Color edgeColor = (selected && ent.IsPolygonal()) ? d.SelectionColor : d.WireSelectionColor;
					Color faceColor = Color.Empty;

					Material mat = null;
					// Either a material or a face color is looked up, never both. The one left
					// unset stays null or Color.Empty when passed on.
					if (p.UseMaterial)
						mat = ha.GetMaterial(WorkspaceMaterials, GetDefaultMaterial(), d.ForceGray, this, ent);
					else
						faceColor = ha.GetColor(d.ForceGray, this, ent, false, false);

					var isSelected = ent.SelectedInternal();
					// An entity selected in its own right is lit with the external-selection
					// shader and colored as a polygon. One highlighted only through selection
					// context is unlit, flat-shaded and colored as wire.
					if (isSelected)
					{
						rc.SetLighting(true);
						rc.SetShader(shaderType.ShadeSelectedExternal, null, false);
						p.SetMatrixAndColorForPolygons.Invoke(p.ShaderParams, d, ent.entityNature, faceColor, mat, selected, edgeColor, isSelected);
					}
					else
					{
						rc.SetLighting(false);
						rc.SetShader(shaderType.ShadeGouraudFlat, null, false);
						p.SetMatrixAndColorForWire.Invoke(p.ShaderParams, d, ent.entityNature, faceColor, mat, selected, edgeColor, isSelected);
					}

					// The selected polygon path returns here without calling TryPrepareEntity.
					return true;
				}

				// Unselected hidden-line polygons get lighting on, and every other primitive type
				// gets lighting off, before the shared preparation.
				rc.SetLighting(true);
			}
			else
			{
				rc.SetLighting(false);
			}

			return TryPrepareEntity(p, selected, ent, shouldUseMaterial);
		}

		/// <summary>
		/// The plain counterpart of SetHiddenLinesAttributes: it resolves selection, then goes
		/// straight to TryPrepareEntity.
		/// </summary>
		private bool SetAttributesWithSelection(DrawEntitiesParams p, out bool selected, ref Entity ent, bool shouldUseMaterial)
		{
			DrawParams d = p.DrawParams;

			bool parentSelected = IsEntitySelected(d.ParentSelected, d, ent);
			p.selectionFound |= parentSelected;

			d.Selected = selected = ShouldDrawHighlight(parentSelected, d);

			return TryPrepareEntity(p, selected, ent, shouldUseMaterial);
		}
		#endregion
	}
}
