/*
 * Runs the per-entity loops behind the workspace's display modes: wireframe, rendered, transparent
 * and hidden-line passes each walk the entity list in a DrawEntitiesParams. Each loop skips
 * entities that are invisible, fail the regeneration checks or belong to another pass, then sets
 * line weight, color, material and shader state before calling the entity's own draw, render or
 * selected-draw method. Flags on DrawEntitiesParams (selectionFound, transparencyFound,
 * frozenFound) are only ever raised during a pass, so the caller can tell afterwards which further
 * passes are needed. Per entity, UpdateForceGray must run before any color or material lookup, and
 * selection state before line weight and attributes. Every loop ends by flushing buffered lines,
 * and the rendered ones first reset the texture length to zero.
 */
using System.Drawing;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control {
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager {

		#region Private Methods

		/// <summary>
		/// The parent transformation stack is built once and reused for every entity's frustum
		/// test. The color is read from the live attributes after SetWireframeAttributes has
		/// updated ForceGray for this entity. Only entities whose resolved alpha differs from 255
		/// reach DrawWireframeEntity in this loop.
		/// </summary>
		private void DrawWireframeEntities(DrawEntitiesParams a) {
			var drawAttributes = (GfxAttributesWire)a.DrawParams.Attributes.Clone();
			var n = a.entList.Count;
			bool selected = false;
			var parentTransformationsStack = getParentTransformationsStack(a.DrawParams);
			for (var i = 0; i < n; i++) {
				var entity = a.entList[i];
				if (!entity.IsVisibleAndInFrustum(parentTransformationsStack, Layers, AttributeReferenceVisibilityMode))
					continue;
				// The method passes itself as the callback argument of the checks, and selected is
				// overwritten for each entity through the ref parameter.
				if (!SetWireframeAttributes(a, drawAttributes, ref entity, ref selected, DrawWireframeEntities))
					continue;
				var entityColor = a.DrawParams.Attributes.GetColor(a.DrawParams.ForceGray, this, entity, false, a.shouldUseSeparateBuffers);
				if (entityColor.A != 255) {
					DrawWireframeEntity(a, selected, entity, entityColor);
				}
			}
			// Runs once after the loop, so lines batched by the entity draw calls are flushed
			// together.
			EndBufferedLines();
		}

		private void EndBufferedLines() {
			thumbnailSource.EndDrawBufferedLines();
		}

		/// <summary>
		/// Selected polygonal entities use SelectionColor and every other entity uses
		/// WireSelectionColor. View-dependent state and shader values are updated before the shader
		/// is chosen from the entity's wireframe primitive type.
		/// </summary>
		private void DrawWireframeEntity(DrawEntitiesParams a, bool selected, Entity entity, Color color) {
			var selColor = a.DrawParams.WireSelectionColor;
			if (selected && entity.IsPolygonal())
				selColor = a.DrawParams.SelectionColor;
			DrawUpdateViewDependent(a.DrawParams.Viewport.Camera, selected);
			DrawUpdateShaders(a.DrawParams, color, selColor, selected);
			if (thumbnailSource.ShadersSupported) {
				a.DrawParams.ShaderParams.PrimitiveType = entity.GetPrimitiveTypeForWireframe(a.DrawParams);
				// NONE switches to the flat indexed point-size shader with a point rasterizer
				// state, while LINES and POINTS enable thick primitives. Any other value leaves
				// the shader state as DrawUpdateShaders set it.
				switch (a.DrawParams.ShaderParams.PrimitiveType) {
					case shaderPrimitiveType.NONE:
						thumbnailSource.SetShader(shaderType.FlatIndexedPointsSize, null, false);
						thumbnailSource.SetState(rasterizerStateType.Point, false);
						break;
					case shaderPrimitiveType.LINES:
						thumbnailSource.EnableThickLinesInPolygonLineMode();
						break;
					case shaderPrimitiveType.POINTS:
						thumbnailSource.EnableThickPointsInPolygonLineMode();
						break;
				}
			}

			// Gray entities take the same selected-draw path as selected ones.
			if (selected || a.DrawParams.ForceGray)
				((IEntityInternal)entity).DrawWireframeSelected(a.DrawParams);
			else
				((IEntityInternal)entity).DrawWireframe(a.DrawParams);
		}

		/// <summary>
		/// ForceGray is updated first because the checks and the later color lookups read it.
		/// selectionFound is combined with |=, so a single selected entity keeps it true for the
		/// rest of the pass.
		/// </summary>
		private bool SetWireframeAttributes(DrawEntitiesParams a, GfxAttributesWire drawAttributes, ref Entity entity, ref bool selected, WorkspaceDrawCallback drawEntitiesCallback) {
			UpdateForceGray(a.DrawParams, entity);

			if (!PreliminaryChecksAndRegenIfNeeded(a, entity, drawAttributes, drawEntitiesCallback))
				return false;

			var drawParams = a.DrawParams;
			var tempSelected = IsSelectedOrParentSelected(drawParams.ParentSelected, drawParams, entity);
			a.selectionFound |= tempSelected;
			selected = drawParams.Selected = ShouldDrawEntity(tempSelected, drawParams);

			var wireAttributes = (GfxAttributesWire)drawParams.Attributes;
			// For example, a LineWeight of 2, a LineWeightScaleFactor of 1.5 and a
			// LineWeightFactor of 1 give 3 for a selected entity and 2 otherwise.
			entity.SetLineWeight(thumbnailSource, (selected ? Selection.LineWeightScaleFactor * wireAttributes.LineWeight : wireAttributes.LineWeight) * drawParams.LineWeightFactor);
			return true;
		}

		/// <summary>
		/// Returns the color for the not-current-sketch entities.
		/// </summary>
		/// <param name="entity">The not-current-sketch entity.</param>
		/// <param name="color">The original color of the entity.</param>
		/// <param name="edge">Specifies if the entity is an edge.</param>
		/// <param name="forBlending">Specifies if the function is called for a transparent buffer.</param>
		protected internal virtual Color ComputeNonCurrentEntityColor(Entity entity, Color color, bool edge = false, bool forBlending = false) {
			// When blending, the back color gets alpha 50 for edges and 40 otherwise. Outside
			// blending the result is black with a reduced alpha: curves, point clouds and tables
			// keep a quarter (A 255 gives 63 by integer division), and all other entities keep a
			// twentieth (255 gives 12).
			if (forBlending)
				return Color.FromArgb(edge ? 50 : 40, ActiveViewport().NonCurrentEntityBackColor);
			if (entity is ICurve || entity is PointCloud || entity is FastPointCloud || entity is Table)
				return Color.FromArgb(color.A / 4, Color.Black);
			return Color.FromArgb(color.A / 20, Color.Black);
		}

		/// <summary>
		/// returns true if we need to draw this entity into the transparency shader
		/// </summary>
		private bool IsTransparentEntity(Entity entity, DrawEntitiesParams a) {
			// Transparency starts from the resolved color alpha. For pictures it is replaced by
			// HasTransparentImage in either direction. With separate buffers, entities for which
			// NestedEntity.IsGrayMinFr is true are not reported as transparent. Under
			// AccurateTransparency only polygonal entities are reported.
			UpdateForceGray(a.DrawParams, entity);
			var color = a.DrawParams.Attributes.GetColor(a.DrawParams.ForceGray, this, entity, false, a.shouldUseSeparateBuffers);
			var forceTransparent = color.A != 255;
			UpdatePictureTransparency(entity, ref forceTransparent);
			if (forceTransparent) {
				if (!a.shouldUseSeparateBuffers || !NestedEntity.IsGrayMinFr(entity)) {
					return (!AccurateTransparency || entity.IsPolygonal());
				}
			}
			return false;
		}

		/// <summary>
		/// This is the opaque pass. Transparent entities only raise a flag here, and the remaining
		/// entities go through selection, pass-membership checks and attribute setup before being
		/// drawn.
		/// </summary>
		private void DrawTransparentEntities(DrawEntitiesParams a) {
			var drawAttributes = (GfxAttributesWire)a.DrawParams.Attributes.Clone();
			var n = a.entList.Count;
			var parentTransformationsStack = getParentTransformationsStack(a.DrawParams);
			for (var i = 0; i < n; i++) {
				var entity = a.entList[i];

				if (!IsEntityVisible(a.simplify, entity, parentTransformationsStack))
					continue;
				if (!ChecksAndRegenIfNeeded(a, entity, drawAttributes, DrawTransparentEntities))
					continue;

				// transparent entities are left to the transparency pass
				if (IsTransparentEntity(entity, a)) {
					// The flag is set before the selection state is computed, so entities that end
					// here do not add to selectionFound.
					a.transparencyFound = true;
					continue;
				}

				UpdateSelectionState(a, out var selected, ref entity);
				// Skips frozen entities that belong to the other buffer, sketch entities that do
				// not match this pass, and unselected entities while halo compositing is active.
				if (IsFrozenEntity(entity, a) || IsSketchEntityExcluded(entity, a) || ShouldDrawHalo(selected, a))
					continue;
				if (!SetTransparentAttributes(a, entity, selected))
					continue;
				if (selected || a.DrawParams.ForceGray) {
					((IEntityInternal)entity).DrawSelected(a.DrawParams);
					continue;
				}
				((IEntityInternal)entity).Draw(a.DrawParams);
			}
			EndBufferedLines();
		}

		/// <summary>
		/// The ShouldDrawEntity result is stored both in the out parameter and in
		/// DrawParams.Selected, so the entity's draw methods read the same value the caller
		/// branches on.
		/// </summary>
		private void UpdateSelectionState(DrawEntitiesParams a, out bool selected, ref Entity entity) {
			var drawParams = a.DrawParams;
			var tempSelected = IsSelectedOrParentSelected(drawParams.ParentSelected, drawParams, entity);
			a.selectionFound |= tempSelected;
			selected = drawParams.Selected = ShouldDrawEntity(tempSelected, drawParams);
		}

		/// <summary>
		/// Solids are lit and get no wire primitive type. Other entities are unlit and use their
		/// wireframe primitive type. AccurateTransparency selects the longer attribute overload,
		/// which also receives the entity's own selected state. Without shaders, the texture
		/// environment mode is reset instead of setting an entity shader.
		/// </summary>
		private bool SetTransparentAttributes(DrawEntitiesParams a, Entity entity, bool selected) {
			var drawParams = a.DrawParams;
			var wireAttributes = (GfxAttributesWire)drawParams.Attributes;
			entity.SetLineWeight(thumbnailSource, (selected ? Selection.LineWeightScaleFactor * wireAttributes.LineWeight : wireAttributes.LineWeight) * drawParams.LineWeightFactor);
			var entityColor = wireAttributes.GetColor(drawParams.ForceGray, this, entity, false, a.shouldUseSeparateBuffers);
			if (thumbnailSource.ShadersSupported) {
				if (UtilityEx.IsSolid(entity)) {
					drawParams.ShaderParams.Lighting = true;
					drawParams.ShaderParams.PrimitiveType = shaderPrimitiveType.NONE;
				}
				else {
					drawParams.ShaderParams.Lighting = false;
					drawParams.ShaderParams.PrimitiveType = entity.GetPrimitiveTypeForWireframe(a.DrawParams);
				}
			}
			if (!AccurateTransparency) {
				DrawUpdateAttributesWireframe(drawParams, entity.entityNature, entityColor, selected, a.DrawParams.SelectionColor);
			}
			else {
				DrawUpdateAttributesWireframe(null, drawParams, entity.entityNature, entityColor, null, selected, a.DrawParams.SelectionColor, entity.SelectedInternal());
			}
			if (thumbnailSource.ShadersSupported)
				((IEntityInternal)entity).SetShader(drawParams);
			else
				a.DrawParams.RenderContext.ResetTextureEnvMode();
			return true;
		}

		/// <summary>
		/// Fast camera version for transparent entities when transparency mode is on
		/// </summary>
		private void DrawFastTransparentEntities(DrawEntitiesParams a) {
			// The filter is the reverse of DrawTransparentEntities, so only transparent entities
			// pass. In Z-buffer-only mode the selected variant is drawn with no attribute setup.
			// Otherwise attributes are set and the entity goes to
			// drawFastTransparencyEntityCallBack, whose signature matches DrawEntityFast,
			// RenderEntityFast and the other adapters below.
			var drawAttributes = (GfxAttributesWire)a.DrawParams.Attributes.Clone();
			var n = a.entList.Count;
			var parentTransformationsStack = getParentTransformationsStack(a.DrawParams);
			for (var i = 0; i < n; i++) {
				var entity = a.entList[i];

				if (!entity.IsVisibleAndInFrustum(parentTransformationsStack, Layers, AttributeReferenceVisibilityMode))
					continue;
				if (!ChecksAndRegenIfNeeded(a, entity, drawAttributes, DrawFastTransparentEntities))
					continue;

				if (!IsTransparentEntity(entity, a))
					continue;
				// Example: with drawZBufferOnly true, ForceGray true and GrayPassDrawn false, the
				// entity is skipped. With drawZBufferOnly false, nothing is skipped here.
				if (IsSkippedInZBufferPass(entity, a))
					continue;
				if (a.drawZBufferOnly)
					((IEntityInternal)entity).DrawSelected(a.DrawParams);
				else {
					UpdateSelectionState(a, out var selected, ref entity);
					if (SetTransparentAttributes(a, entity, selected))
						a.drawFastTransparencyEntityCallBack(a.DrawParams, entity, (GfxAttributesWire)a.DrawParams.Attributes);
				}
			}
			EndBufferedLines();
		}

		/// <summary>
		/// This adapter and the next two match the fast-draw callback signature so they can be
		/// stored in drawFastTransparencyEntityCallBack.
		/// </summary>
		private void DrawEntityFast(DrawParams drawParams, Entity entity, GfxAttributesWire drawAttributes) {
			((IEntityInternal)entity).DrawFast(drawParams);
		}

		private void DrawEntityFlatFast(DrawParams drawParams, Entity entity, GfxAttributesWire drawAttributes) {
			entity.DrawFlatFast(drawParams);
		}

		private void DrawEntity(DrawParams drawParams, Entity entity, GfxAttributesWire drawAttributes) {
			((IEntityInternal)entity).Draw(drawParams);
		}

		/// <summary>
		/// A null or empty name resets the length to 0. Otherwise the material's TextureLength is
		/// converted from its own linear units into the root block's units. For example, a
		/// conversion factor of 10 and a TextureLength of 2 give 20.
		/// </summary>
		private void SetTextureLengthForMaterial(string materialName) {
			if (string.IsNullOrEmpty(materialName)) {
				// Clears the TextureLength values.
				RenderContext.SetTextureLength(0.0f);
			}
			else {
				var material = Materials[materialName];

				var length = (float)(Utility.GetLinearUnitsConversionFactor(material.LinearUnits, Blocks.RootBlock.Units) * material.TextureLength);

				RenderContext.SetTextureLength(length);
			}
		}

		/// <summary>
		/// When PrepareRenderedEntity returns true the entity is not drawn, and skip then chooses
		/// between moving to the next entity and leaving the loop. selected and skip carry over
		/// between iterations through their ref parameters.
		/// </summary>
		private void RenderEntities(DrawEntitiesParams a) {
			var drawAttributes = (GfxAttributesRendered)a.DrawParams.Attributes.Clone();
			var n = a.entList.Count;
			bool selected = false;
			bool skip = false;

			for (var i = 0; i < n; i++) {
				var entity = a.entList[i];

				if (PrepareRenderedEntity(a, drawAttributes, RenderEntities, ref entity, ref selected, ref skip)) {
					if (!skip)
						continue;
					else
						break;
				}

				// The texture length is applied only for entities that will actually be drawn.
				if (!IsFrozenEntity(entity, a) && !IsSketchEntityExcluded(entity, a) && !ShouldDrawHalo(selected, a)) {
					ApplyTextureLength(a, entity);

					if (selected || a.DrawParams.ForceGray)
						((IEntityInternal)entity).DrawSelected(a.DrawParams);
					else
						((IEntityInternal)entity).Render((RenderParams)a.DrawParams);
				}

			}

			// Clears the TextureLength values.
			RenderContext.SetTextureLength(0.0f);

			EndBufferedLines();
		}


		/// <summary>
		/// Works like RenderEntities, but only polygonal entities are drawn and the halo check is
		/// not applied.
		/// </summary>
		private void RenderPolygonalEntities(DrawEntitiesParams a) {
			var drawAttributes = (GfxAttributesRendered)a.DrawParams.Attributes.Clone();
			var n = a.entList.Count;
			var selected = false;
			bool skip = false;

			for (var i = 0; i < n; i++) {
				var entity = a.entList[i];

				if (PrepareRenderedEntity(a, drawAttributes, RenderPolygonalEntities, ref entity, ref selected, ref skip)) {
					if (!skip)
						continue;
					else
						break;
				}

				if (entity.IsPolygonal()) {
					if (!IsFrozenEntity(entity, a) && !IsSketchEntityExcluded(entity, a)) {
						ApplyTextureLength(a, entity);

						if (selected || a.DrawParams.ForceGray)
							((IEntityInternal)entity).DrawSelected(a.DrawParams);
						else
							((IEntityInternal)entity).Render((RenderParams)a.DrawParams);
					}
				}
			}

			// Clears the TextureLength values.
			RenderContext.SetTextureLength(0.0f);

			EndBufferedLines();
		}

		/// <summary>
		/// With separate buffers, an entity counts as frozen for this pass when its IsGrayMinFr
		/// result differs from drawFrozen. For example, drawFrozen false with the flag true returns
		/// true and raises frozenFound. Without separate buffers the result is false.
		/// </summary>
		private bool IsFrozenEntity(Entity entity, DrawEntitiesParams a) {
			var frozen = a.shouldUseSeparateBuffers && (a.drawFrozen ^ NestedEntity.IsGrayMinFr(entity));
			a.frozenFound |= frozen;
			return frozen;
		}

		private bool IsSkippedInZBufferPass(Entity entity, DrawEntitiesParams a) {
			return a.drawZBufferOnly && ((!GrayPassDrawn && a.DrawParams.ForceGray) || (!ColoredPassDrawn && !a.DrawParams.ForceGray));
		}

		/// <summary>
		/// True only for unselected entities while static or dynamic halo compositing is both
		/// requested and usable on this viewport.
		/// </summary>
		private bool ShouldDrawHalo(bool selected, DrawEntitiesParams a) {
			var viewportInternal = a.DrawParams.viewportInternal;
			return !selected && (a.isDrawingStaticWithHalo && CanUseStaticSelectionCompositing(viewportInternal) || a.isDrawingDynamicWithHalo && CanUseDynamicSelectionCompositing(viewportInternal));
		}

		/// <summary>
		/// Like ShouldDrawHalo, except that selected entities also qualify when selectionFilter is
		/// DrawAndSelectionFilter.
		/// </summary>
		private bool ShouldDrawSelectionHalo(bool selected, DrawEntitiesParams a) {
			var viewportInternal = a.DrawParams.viewportInternal;
			bool add = !selected || selectionFilter == selectionFilterType.DrawAndSelectionFilter;
			return add && ((a.isDrawingStaticWithHalo && CanUseStaticSelectionCompositing(viewportInternal)) || (a.isDrawingDynamicWithHalo && CanUseDynamicSelectionCompositing(viewportInternal)));
		}

		/// <summary>
		/// Excluded when the entity's sketch status differs from the kind of pass: sketch entities
		/// in a non-sketch pass, or the reverse.
		/// </summary>
		private bool IsSketchEntityExcluded(Entity entity, DrawEntitiesParams a) {
			return (entity.IsSketchEntity() ^ a.isDrawingSketchEntities);
		}

		/// <summary>
		/// A true result means the caller must not draw this entity. skip is cleared only on the
		/// invisible path, and the other true returns leave it unchanged. Under
		/// AccurateTransparency, transparent non-polygonal entities are not deferred, so they are
		/// drawn in this pass.
		/// </summary>
		private bool PrepareRenderedEntity(DrawEntitiesParams a, GfxAttributesRendered drawAttributes, WorkspaceDrawCallback drawEntitiesCallback, ref Entity entity, ref bool selected, ref bool skip) {
			bool texture = false;

			if (!IsEntityVisible(a.simplify, entity, getParentTransformationsStack(a.DrawParams))) {
				skip = false;
				return true;
			}

			if (!TryGetEntityTransparency(a, drawAttributes, entity, drawEntitiesCallback, out texture, out var transparencyFound))
				return true;

			if (transparencyFound) {
				if (!AccurateTransparency || entity.IsPolygonal()) {
					a.transparencyFound = true;
					return true;
				}
			}

			if (!SetRenderedAttributes(a, texture, out selected, ref entity))
				return true;

			// If shaders are supported, sets the shader for the rendering process.
			if (a.DrawParams.RenderContext.ShadersSupported)
				((IEntityInternal)entity).SetShader(a.DrawParams);
			else
				a.DrawParams.RenderContext.ResetTextureEnvMode();

			return false;
		}

		/// <summary>
		/// A NestedEntity is unwrapped so that the Picture test applies to the inner entity.
		/// </summary>
		private static void UpdatePictureTransparency(Entity entity, ref bool transparencyFound) {
			var en = entity as NestedEntity;

			if ((en != null ? en.entity : entity) is Picture pictureEntityInProgress)
				transparencyFound = pictureEntityInProgress.HasTransparentImage;
		}

		/// <summary>
		/// Returns false when skipNonPolygonal filters the entity out (block references are exempt)
		/// or when the regeneration checks fail. For solids, texture is true and transparency comes
		/// from the material; for all other entities it comes from the color.
		/// </summary>
		private bool TryGetEntityTransparency(DrawEntitiesParams a, GfxAttributesRendered drawAttributes, Entity entity, WorkspaceDrawCallback drawEntitiesCallback, out bool texture, out bool transparencyFound) {
			texture = false;
			transparencyFound = false;

			if (skipNonPolygonal && (!entity.IsPolygonal() && !(entity is BlockReference)))
				return false;

			if (!ChecksAndRegenIfNeeded(a, entity, drawAttributes, drawEntitiesCallback))
				return false;

			texture = UtilityEx.IsSolid(entity);

			UpdateForceGray(a.DrawParams, entity);
			var entAttributes = (GfxAttributesRendered)a.DrawParams.Attributes;
			transparencyFound = texture ?
				entAttributes.IsMaterialTransparent(Materials, DefaultMaterial, a.DrawParams.ForceGray, this, entity, a.shouldUseSeparateBuffers) :
				entAttributes.IsColorTransparent(a.DrawParams.ForceGray, this, entity, a.shouldUseSeparateBuffers);

			UpdatePictureTransparency(entity, ref transparencyFound);

			// With separate buffers, entities for which IsGrayMinFr is true are never reported as
			// transparent.
			if (a.shouldUseSeparateBuffers) {
				transparencyFound = transparencyFound & !NestedEntity.IsGrayMinFr(entity);
			}
			return true;
		}

		/// <summary>
		/// Sets 'ForceGray' value of 'DrawParams' depending on the 'Isolate' property of the entity.
		/// </summary>
		private void UpdateForceGray(DrawParams drawParams, Entity entity) {
			// ForceGray is true when the parent forced gray, when the entity's IsGrayMinFr result
			// is true, or when a non-nested entity is not isolated. A NestedEntity is never tested
			// for isolation here.
			drawParams.ForceGray = drawParams.ParentForceGray || NestedEntity.IsGrayMinFr(entity) || (!(entity is NestedEntity) && !IsIsolated((IIsolateParams)drawParams, entity));
		}

		/// <summary>
		/// Selection is computed the same way as in the wireframe helpers, and the line weight is
		/// scaled for selected entities.
		/// </summary>
		private bool SetRenderedAttributes(DrawEntitiesParams a, bool texture, out bool selected, ref Entity entity) {
			var drawParams = a.DrawParams;
			var tempSelected = IsSelectedOrParentSelected(drawParams.ParentSelected, drawParams, entity);
			a.selectionFound |= tempSelected;
			drawParams.Selected = selected = ShouldDrawEntity(tempSelected, drawParams);
			var entityRenderedAttributes = (GfxAttributesRendered)drawParams.Attributes;
			entity.SetLineWeight(thumbnailSource, (selected ? Selection.LineWeightScaleFactor * entityRenderedAttributes.LineWeight : entityRenderedAttributes.LineWeight) * drawParams.LineWeightFactor);

			// The textured branch casts DrawParams to RenderParams and stores the resolved
			// material in hqrData, so it needs rendered-pass parameters. The other branch prepares
			// wireframe shader state and uses the color overload.
			if (texture) {
				if (drawParams.ShaderParams != null)
					drawParams.ShaderParams.PrimitiveType = shaderPrimitiveType.NONE;
				var renderParams = (RenderParams)drawParams;
				renderParams.hqrData.Material = entityRenderedAttributes.GetMaterial(Materials, DefaultMaterial, drawParams.ForceGray, this, entity, a.shouldUseSeparateBuffers);
				if (AccurateTransparency)
					DrawUpdateAttributesShadedAccurate(renderParams, entity.entityNature, entity.Color, selected, entity.SelectedInternal());
				else
					DrawUpdateAttributesShaded(renderParams, entity.entityNature, entity.Color, selected, entity.SelectedInternal());
			}
			else {
				if (thumbnailSource.ShadersSupported) {
					drawParams.ShaderParams.PrepareForWireframe();
					drawParams.ShaderParams.PrimitiveType = entity.GetPrimitiveTypeForWireframe(a.DrawParams);
				}
				DrawUpdateAttributesWireframe(null, drawParams, entity.entityNature, entityRenderedAttributes.GetColor(drawParams.ForceGray, this, entity, false, a.shouldUseSeparateBuffers), null, selected, a.DrawParams.SelectionColor, entity.SelectedInternal());
			}

			return true;
		}

		/// <summary>
		/// Fast camera version for transparent entities when transparency mode is on
		/// </summary>
		private void RenderFastTransparentEntities(DrawEntitiesParams a) {
			// Rendered counterpart of DrawFastTransparentEntities. PrepareTransparentRendered
			// returns false only for visible, transparent entities whose attributes and shader are
			// already set, so only those entities reach the callback.
			var drawAttributes = (GfxAttributesRendered)a.DrawParams.Attributes.Clone();
			var n = a.entList.Count;
			bool skip = false;
			for (var i = 0; i < n; i++) {
				var entity = a.entList[i];
				if (PrepareTransparentRendered(a, drawAttributes, RenderFastTransparentEntities, ref entity, ref skip)) {
					if (!skip)
						continue;
					else
						break;
				}
				if (IsSkippedInZBufferPass(entity, a))
					continue;
				ApplyTextureLength(a, entity);
				a.drawFastTransparencyEntityCallBack(a.DrawParams, entity, (GfxAttributesWire)a.DrawParams.Attributes);
			}

			// Clears the TextureLength values.
			RenderContext.SetTextureLength(0.0f);

			EndBufferedLines();
		}

		/// <summary>
		/// Non-polygonal entities are skipped, and gray entities use DrawFast instead of
		/// RenderFast.
		/// </summary>
		private void DrawFastIfPolygonal(DrawParams drawParams, Entity entity, GfxAttributesWire drawAttributes) {
			if (entity.IsPolygonal())
				RenderEntityFast(drawParams, entity, drawAttributes);
		}

		private void RenderEntityFast(DrawParams drawParams, Entity entity, GfxAttributesWire drawAttributes) {
			if (drawParams.ForceGray)
				((IEntityInternal)entity).DrawFast(drawParams);
			else
				((IEntityInternal)entity).RenderFast((RenderParams)drawParams);
		}

		/// <summary>
		/// Gray entities are drawn with Draw instead of Render, so the material-based render path
		/// is taken only for colored entities.
		/// </summary>
		private void RenderIfPolygonal(DrawParams drawParams, Entity entity, GfxAttributesWire drawAttributes) {
			if (entity.IsPolygonal())
				RenderEntity(drawParams, entity, drawAttributes);
		}

		private void RenderEntity(DrawParams drawParams, Entity entity, GfxAttributesWire drawAttributes) {
			if (drawParams.ForceGray)
				((IEntityInternal)entity).Draw(drawParams);
			else
				((IEntityInternal)entity).Render((RenderParams)drawParams);
		}

		/// <summary>
		/// Returns true for entities that are invisible, rejected by the checks or opaque. In
		/// Z-buffer-only mode it returns true after drawing the selected variant, so the caller's
		/// callback is not reached for that entity.
		/// </summary>
		private bool PrepareTransparentRendered(DrawEntitiesParams a, GfxAttributesRendered drawAttributes, WorkspaceDrawCallback drawEntitiesCallback, ref Entity entity, ref bool skip) {
			if (!IsEntityVisible(a.simplify, entity, getParentTransformationsStack(a.DrawParams))) {
				skip = false;
				return true;
			}

			if (!TryGetEntityTransparency(a, drawAttributes, entity, drawEntitiesCallback, out var texture, out var transparencyFound))
				return true;

			if (!transparencyFound) {
				return true;
			}

			if (a.drawZBufferOnly) {
				((IEntityInternal)entity).DrawSelected(a.DrawParams);
				return true;
			}

			if (!SetRenderedAttributes(a, texture, out var selected, ref entity))
				return true;

			// If shaders are supported, sets the shader for the rendering process.
			if (a.DrawParams.RenderContext.ShadersSupported) {
				((IEntityInternal)entity).SetShader(a.DrawParams);
			}

			return false;
		}

		/// <summary>
		/// Draws the hidden lines callback.
		/// </summary>
		/// <param name="a">The draw entities parameters.</param>
		private void DrawSingleColorHiddenLinesFast(DrawEntitiesParams a) {
			// The checks short-circuit in order: visibility, then regeneration checks, then
			// attribute setup through InvokeSetAttributes. In Z-buffer-only mode the selected
			// variant is drawn first, and the callback still runs afterwards.
			var drawAttributes = (GfxAttributesHDLWiresSingleColor)a.DrawParams.Attributes.Clone();
			var n = a.entList.Count;
			var parentTransformationsStack = getParentTransformationsStack(a.DrawParams);
			for (var i = 0; i < n; i++) {
				var entity = a.entList[i];
				if (!entity.IsVisibleAndInFrustum(parentTransformationsStack, Layers, AttributeReferenceVisibilityMode) || !ChecksAndRegenIfNeeded(a, entity, drawAttributes, DrawSingleColorHiddenLinesFast) || !InvokeSetAttributes(a, out var selected, ref entity, false)) {
					continue;
				}

				ApplyTextureLength(a, entity);

				if (a.drawZBufferOnly)
					((IEntityInternal)entity).DrawSelected(a.DrawParams);

				a.drawFastTransparencyEntityCallBack(a.DrawParams, entity, (GfxAttributesWire)a.DrawParams.Attributes);
			}

			// Clears the TextureLength values.
			RenderContext.SetTextureLength(0.0f);

			EndBufferedLines();
		}

		/// <summary>
		/// With the ByEntity color method and no forced gray, the material variant is used through
		/// a RenderParams cast. All other cases use the plain hidden-line draw.
		/// </summary>
		private void DrawHiddenLinesEntityFast(DrawParams drawParams, Entity entity, GfxAttributesWire drawAttributes) {
			if (HiddenLines.ColorMethod == hiddenLinesColorMethodType.ByEntity && !drawParams.ForceGray)
				entity.DrawHiddenLinesMaterialFast((RenderParams)drawParams);
			else
				entity.DrawHiddenLinesFast(drawParams);
		}

		private void DrawHiddenLinesEntity(DrawParams drawParams, Entity entity, GfxAttributesWire drawAttributes) {
			if (HiddenLines.ColorMethod == hiddenLinesColorMethodType.ByEntity && !drawParams.ForceGray)
				entity.DrawHiddenLinesMaterial((RenderParams)drawParams);
			else
				((IEntityInternal)entity).DrawHiddenLines(drawParams);
		}

		/// <summary>
		/// ForceGray is refreshed before delegating, because the attribute functions read it. On
		/// the fixed-function path the current texture is closed first. SetHiddenLinesAttributes
		/// and SetSelectedAttributes match the SetAttributesFunc signature.
		/// </summary>
		private bool InvokeSetAttributes(DrawEntitiesParams a, out bool selected, ref Entity entity, bool solid) {
			UpdateForceGray(a.DrawParams, entity);

			if (!thumbnailSource.ShadersSupported)
				thumbnailSource.CloseTexture(false);

			return a.SetAttributesFunc(a, out selected, ref entity, solid);
		}

		/// <summary>
		/// Selected entities whose hidden-line primitive type is NONE are handled entirely here and
		/// return true. The entity's own selected state chooses between the lit-wire shader with
		/// polygon matrix and color, and the point-size shader with wire matrix and color. Every
		/// other entity gets lighting on for NONE or off for other types, then goes to
		/// processNonSelectedTransparencyParams.
		/// </summary>
		private bool SetHiddenLinesAttributes(DrawEntitiesParams a, out bool selected, ref Entity entity, bool solid) {
			Color entityColor;
			Material entityMaterial;
			bool entitySelected;
			var tempSelected = IsSelectedOrParentSelected(a.DrawParams.ParentSelected, a.DrawParams, entity);
			a.selectionFound |= tempSelected;
			a.DrawParams.Selected = selected = ShouldDrawEntity(tempSelected, a.DrawParams);
			if (entity.GetPrimitiveTypeForHiddenLines(a.DrawParams) == shaderPrimitiveType.NONE) {
				if (selected) {
					var drawAttributes = (GfxAttributesHDLWiresSingleColor)a.DrawParams.Attributes;
					// selected is already true here, so the choice depends only on whether the
					// entity is polygonal.
					var SelColor = selected && entity.IsPolygonal() ? a.DrawParams.SelectionColor : a.DrawParams.WireSelectionColor;
					entityColor = Color.Empty;
					entityMaterial = null;
					// Exactly one of material or color is resolved; the other stays null or
					// Color.Empty.
					if (a.UseMaterial)
						entityMaterial = drawAttributes.GetMaterial(Materials, DefaultMaterial, a.DrawParams.ForceGray, this, entity);
					else
						entityColor = drawAttributes.GetColor(a.DrawParams.ForceGray, this, entity, false, false);
					entitySelected = entity.SelectedInternal();
					if (entitySelected) {
						thumbnailSource.SetLighting(true);
						thumbnailSource.SetShader(shaderType.FlatIndexedLitWires, null, false);
						a.SetMatrixAndColorForPolygons(a.ShaderParams, a.DrawParams, entity.entityNature, entityColor, entityMaterial, selected, SelColor, entitySelected);
					}
					else {
						thumbnailSource.SetLighting(false);
						thumbnailSource.SetShader(shaderType.FlatIndexedPointsSize, null, false);
						a.SetMatrixAndColorForWire(a.ShaderParams, a.DrawParams, entity.entityNature, entityColor, entityMaterial, selected, SelColor, entitySelected);
					}
					return true;
				}
				thumbnailSource.SetLighting(true);
			}
			else {
				thumbnailSource.SetLighting(false);
			}

			return processNonSelectedTransparencyParams(a, selected, entity, solid);
		}

		/// <summary>
		/// Sets only the selection state and selectionFound before delegating, with no lighting or
		/// shader changes.
		/// </summary>
		private bool SetSelectedAttributes(DrawEntitiesParams a, out bool selected, ref Entity entity, bool solid) {
			var tempSelected = IsSelectedOrParentSelected(a.DrawParams.ParentSelected, a.DrawParams, entity);
			a.selectionFound |= tempSelected;
			a.DrawParams.Selected = selected = ShouldDrawEntity(tempSelected, a.DrawParams);
			return processNonSelectedTransparencyParams(a, selected, entity, solid);
		}

		#endregion
	}
}
