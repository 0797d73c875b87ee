/*
 * Draws entity lists for line-oriented display passes (hidden lines, silhouettes, edges,
 * isocurves, vector view edges), draws the transparent part of the scene, and holds helpers that
 * choose colors and materials from selection state. Every entity pass clones the current
 * attributes once, then for each visible entity resets the attributes to that clone and propagates
 * the entity, layer and material settings onto them. Block references are not drawn inline: they
 * are drawn through their own Draw call with the same pass method as callback, so nested entities
 * go through the same steps. Selection decides the camera projection matrix type and the color
 * mode, inside color and inside selection color written into DrawParams.
 */
using System;
using devDept.Eyeshot.Entities;
using System.Drawing;
using devDept.Graphics;
using devDept.Serialization;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
		/// <summary>
		/// Sets shader, matrix and color for one hidden-lines entity by its primitive type, and
		/// returns false when ShouldDrawInPass places it in the other pass. A primitive type other
		/// than triangles, lines or points sets nothing and returns true.
		/// </summary>
		private bool DrawHiddenLinePrimitive(DrawEntitiesParams drawEntitiesParams, bool selected, Entity entity, bool opaquePass)
		{
			// The cast throws InvalidCastException unless the current attributes are
			// GfxAttributesHDLWiresSingleColor.
			GfxAttributesHDLWiresSingleColor attributes = (GfxAttributesHDLWiresSingleColor)drawEntitiesParams.DrawParams.Attributes;
			shaderPrimitiveType primitiveType = entity.GetPrimitiveTypeForHiddenLines(drawEntitiesParams.DrawParams);
			Material material = null;
			// Only triangles get a material here, so lines and points reach ShouldDrawInPass with
			// a null material and are judged on color alpha alone.
			if (drawEntitiesParams.UseMaterial && primitiveType == shaderPrimitiveType.Triangles)
			{
				material = attributes.GetMaterial(Materials, DefaultMaterial, drawEntitiesParams.DrawParams.ForceGray, this, entity);
			}
			// For non-text triangles with UseMaterial set, the color stays white and the material
			// carries the appearance.
			System.Drawing.Color color = System.Drawing.Color.White;
			switch (primitiveType)
			{
			case shaderPrimitiveType.Triangles:
				NestedEntity nestedEntity = entity as NestedEntity;
				// Text, whether direct or wrapped in a NestedEntity, takes the wire color and the
				// active shader rather than hiddenLinesWireShader.
				if (entity is Text || (nestedEntity != null && nestedEntity.entity is Text))
				{
					if (drawEntitiesParams.UseMaterial)
					{
						material = attributes.GetMaterial(Materials, DefaultMaterial, drawEntitiesParams.DrawParams.ForceGray, this, entity);
					}
					color = attributes.GetWireColor(drawEntitiesParams.DrawParams.ForceGray, this, entity);
					// The pass check comes before any shader change, so a skipped entity leaves
					// the render state untouched.
					if (!ShouldDrawInPass(drawEntitiesParams, entity, opaquePass, color, material))
					{
						return false;
					}
					ActiveRenderContext.SetShader(activeShader, null, useAsCurrentShaderParameters: false);
					// Text is highlighted with WireSelectionColor, while other triangles use
					// SelectionColor.
					drawEntitiesParams.SetMatrixAndColorForText(drawEntitiesParams.ShaderParams, drawEntitiesParams.DrawParams, entity.entityNature, color, material, selected, drawEntitiesParams.DrawParams.WireSelectionColor, entity.SelectedInternal());
				}
				else
				{
					if (!drawEntitiesParams.UseMaterial)
					{
						color = attributes.GetColor(drawEntitiesParams.DrawParams.ForceGray, this, entity, forTransparencyCheck: false, drawEntitiesParams.shouldUseSeparateBuffers);
					}
					if (!ShouldDrawInPass(drawEntitiesParams, entity, opaquePass, color, material))
					{
						return false;
					}
					ActiveRenderContext.SetShader(hiddenLinesWireShader, null, useAsCurrentShaderParameters: false);
					drawEntitiesParams.SetMatrixAndColorForPolygons(drawEntitiesParams.ShaderParams, drawEntitiesParams.DrawParams, entity.entityNature, color, material, selected, drawEntitiesParams.DrawParams.SelectionColor, entity.SelectedInternal());
				}
				break;
			case shaderPrimitiveType.Lines:
				color = attributes.GetWireColor(drawEntitiesParams.DrawParams.ForceGray, this, entity);
				if (!ShouldDrawInPass(drawEntitiesParams, entity, opaquePass, color, material))
				{
					return false;
				}
				// Lines are drawn thick, and no material is passed, so selection uses the wire
				// selection color only.
				ActiveRenderContext.EnableThickLines();
				drawEntitiesParams.SetMatrixAndColorForWire(drawEntitiesParams.ShaderParams, drawEntitiesParams.DrawParams, entity.entityNature, color, null, selected, drawEntitiesParams.DrawParams.WireSelectionColor, entity.SelectedInternal());
				break;
			case shaderPrimitiveType.Points:
				color = attributes.GetWireColor(drawEntitiesParams.DrawParams.ForceGray, this, entity);
				if (!ShouldDrawInPass(drawEntitiesParams, entity, opaquePass, color, material))
				{
					return false;
				}
				// Points are drawn unlit and thick.
				ActiveRenderContext.SetLighting(state: false);
				ActiveRenderContext.EnableThickPoints();
				drawEntitiesParams.SetMatrixAndColorForWire(drawEntitiesParams.ShaderParams, drawEntitiesParams.DrawParams, entity.entityNature, color, null, selected, drawEntitiesParams.DrawParams.WireSelectionColor, entity.SelectedInternal());
				break;
			}
			return true;
		}

		/// <summary>
		/// Decides whether an entity belongs to the current pass. It counts as transparent when its
		/// color alpha is below 255 or its material is transparent, and UpdatePictureTransparency
		/// may then change that. Example: alpha 128, AccurateTransparency off, opaque pass returns
		/// false and sets transparencyFound, and the transparent pass returns true. With
		/// AccurateTransparency on, a transparent non-polygonal entity returns true in either pass.
		/// </summary>
		private bool ShouldDrawInPass(DrawEntitiesParams drawEntitiesParams, Entity entity, bool opaquePass, System.Drawing.Color color, Material material)
		{
			bool transparent = color.A != 255 || (material != null && material.IsTransparent());
			UpdatePictureTransparency(entity, ref transparent);
			if (opaquePass)
			{
				if (transparent && (!AccurateTransparency || entity.IsPolygonal()))
				{
					drawEntitiesParams.transparencyFound = true;
					return false;
				}
			}
			else if (!transparent)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Hidden-lines pass. ApplyWireAttributes resets and propagates the attributes, and
		/// recurses into blocks. InvokeSetAttributes may replace the entity through ref and reports
		/// whether the wire color was chosen. The material path is used only when the wire color
		/// was not chosen and the color method is Material.
		/// </summary>
		private void DrawHiddenLinesPass(DrawEntitiesParams drawEntitiesParams)
		{
			int count = drawEntitiesParams.entList.Count;
			// The clone is the base state that every entity starts from, so one entity's
			// propagated attributes never leak into the next.
			GfxAttributesHDLWiresSingleColor attributes = (GfxAttributesHDLWiresSingleColor)drawEntitiesParams.DrawParams.Attributes.Clone();
			// The parent chain is read once and passed to every IsEntityVisible call in the loop.
			System.Collections.Generic.Stack<BlockReference> parents = GetFullParents(drawEntitiesParams.DrawParams);
			for (int i = 0; i < count; i++)
			{
				Entity entity = drawEntitiesParams.entList[i];
				bool useWireColor;
				if (IsEntityVisible(drawEntitiesParams.simplify, entity, parents) && ApplyWireAttributes(drawEntitiesParams, entity, attributes, DrawHiddenLinesPass) && InvokeSetAttributes(drawEntitiesParams, out useWireColor, ref entity, true))
				{
					ApplyTextureLength(drawEntitiesParams, entity);
					if (!useWireColor && HiddenLines.ColorMethod == hiddenLinesColorMethodType.Material)
					{
						entity.DrawHiddenLinesMaterial((RenderParams)drawEntitiesParams.DrawParams);
					}
					else
					{
						((IEntityInternal)entity).DrawHiddenLines(drawEntitiesParams.DrawParams);
					}
				}
			}
			// ApplyTextureLength sets a value per entity, so it is reset to zero here so that
			// later drawing is not affected by the last entity. Buffered lines are then flushed.
			RenderContext.SetTextureLength(0f);
			EndBufferedLines();
		}

		/// <summary>
		/// Silhouette pass. It inlines the same reset, propagate and block recursion steps that
		/// ApplyEntityAttributes performs. No buffered lines are flushed at its end.
		/// </summary>
		private void DrawSilhouettePass(DrawEntitiesParams drawEntitiesParams)
		{
			int count = drawEntitiesParams.entList.Count;
			GfxAttributes attributes = (GfxAttributes)drawEntitiesParams.DrawParams.Attributes.Clone();
			System.Collections.Generic.Stack<BlockReference> parents = GetFullParents(drawEntitiesParams.DrawParams);
			for (int i = 0; i < count; i++)
			{
				Entity entity = drawEntitiesParams.entList[i];
				if (!IsEntityVisible(drawEntitiesParams.simplify, entity, parents))
				{
					continue;
				}
				drawEntitiesParams.DrawParams.Attributes.Assign(attributes);
				drawEntitiesParams.DrawParams.Attributes.Propagate(entity, Layers[entity.LayerName], Materials);
				// A block reference is drawn through this same method as callback and is skipped
				// in this loop.
				if (entity is BlockReference)
				{
					((BlockReference)entity).Draw(drawEntitiesParams, DrawSilhouettePass);
					continue;
				}
				UpdateForceGray(drawEntitiesParams.DrawParams, entity);
				bool parentSelected = IsSelectedOrParentSelected<DrawParams>(drawEntitiesParams.DrawParams.ParentSelected, drawEntitiesParams.DrawParams, entity);
				bool selected = ShouldDrawEntity<DrawParams>(parentSelected, drawEntitiesParams.DrawParams);
				// Selection highlighting is dropped when static selection compositing can be used
				// for this viewport.
				selected &= !CanUseStaticSelectionCompositing(drawEntitiesParams.DrawParams.viewportInternal);
				drawEntitiesParams.DrawParams.Selected = selected;
				// Frozen entities and excluded sketch entities still get their selection flag
				// written, but are not drawn.
				if (!IsFrozenEntity(entity, drawEntitiesParams) && !IsSketchEntityExcluded(entity, drawEntitiesParams))
				{
					// The order is line weight, then projection type, then wire color, then draw,
					// so the draw call sees the settings meant for this entity.
					entity.SetLineWeightForSilhouettes((DrawSilhouettesParams)drawEntitiesParams.DrawParams);
					SetCameraProjection(drawEntitiesParams.DrawParams.Viewport.Camera, selected);
					SetWireframeColor(drawEntitiesParams.DrawParams, drawEntitiesParams.DrawParams.Attributes.GetColor(drawEntitiesParams.DrawParams.ForceGray, this, entity, forTransparencyCheck: true, drawEntitiesParams.shouldUseSeparateBuffers), drawEntitiesParams.DrawParams.WireSelectionColor, selected);
					((IEntityInternal)entity).DrawSilhouettes((DrawSilhouettesParams)drawEntitiesParams.DrawParams);
				}
			}
		}

		/// <summary>
		/// Draws the transparent part of the scene in a single batch. It sets blending and depth
		/// state, sets lighting and shaders by display mode, hands shaders and material setters to
		/// DataStore, runs DataStore.bne between begin and draw of the triangle buffer, and then
		/// puts back the state it changed.
		/// </summary>
		private void DrawTransparentScene(DrawSceneParams drawSceneParams, System.Drawing.Color color)
		{
			Viewport viewport = (Viewport)drawSceneParams.Viewport;
			RenderContextBase renderContext = viewport.geu.ActiveRenderContext;
			SetCameraProjection(viewport.Camera, false);
			renderContext.SetMaterialFrontAmbient(DefaultMaterial.Ambient, forceAmbientColor: false);
			renderContext.SetMaterialBackAmbient(DefaultMaterial.Ambient, forceAmbientColor: false);
			// This applies only without shader support, and not in Flat mode or in hidden lines
			// without lighting. FrontCulling maps the color material to back ambient and diffuse;
			// BackCulling and Default map it to front ambient and diffuse.
			if (!ActiveRenderContext.ShadersSupported && drawSceneParams.Viewport.DisplayMode != displayType.Flat && (drawSceneParams.Viewport.DisplayMode != displayType.HiddenLines || HiddenLines2.Lighting))
			{
				switch (Backface2.ColorMethod)
				{
				case backfaceColorMethodType.FrontCulling:
					renderContext.ColorMaterialMode = colorMaterialType.BackAmbientAndDiffuse;
					break;
				case backfaceColorMethodType.BackCulling:
					renderContext.ColorMaterialMode = colorMaterialType.AmbientAndDiffuse;
					break;
				case backfaceColorMethodType.Default:
					renderContext.ColorMaterialMode = colorMaterialType.AmbientAndDiffuse;
					break;
				}
			}
			// No culling, depth test less-or-equal without depth writes, and source-alpha
			// blending, so transparent faces blend over opaque ones without hiding each other. The
			// closing SetState switches to a depth-and-blend state.
			ActiveRenderContext.SetState(blendStateType.CullNeverDepthLEqualNoWriteBlendSrcAlphaInvSrcAlpha);
			if (DataStore == null)
			{
				ProcessSemiTransparent();
			}
			// These are the default material setters; BeginMulticolorDraw, reached through the
			// switch below, may replace them.
			DataStore.bma = ActiveRenderContext.SetColorMaterial;
			DataStore.bmb = ActiveRenderContext.SetMaterialBackDiffuse;
			ModelStore.PeelLayer peelLayer;
			IEnvironment environment;
			bool[] savedLighting = null;
			bool shadowsEnabled = false;
			ModelStore.ShaderSelector shaderSelector;
			// The caller's ShaderParams is saved here and put back at the end, because it may be
			// replaced by new parameters below and its flags are changed.
			ShaderParameters shaderParams = drawSceneParams.ShaderParams;
			if (ActiveRenderContext.ShadersSupported)
			{
				if (drawSceneParams.ShaderParams == null)
				{
					// The reflection variant is created only when planar reflections are
					// requested.
					drawSceneParams.ShaderParams = (drawSceneParams.PlanarReflections ? CreateReflectionShaderParameters(drawSceneParams) : CreateShaderParameters(drawSceneParams));
				}
				drawSceneParams.ShaderParams.PrepareForTransparency(drawSceneParams.RenderContext, RenderedSettings.EnvironmentMapping ? Environment : null);
				// Shadow map slot 0 is enabled only with shader support and only when shadows are
				// requested, and it is disabled again after drawing.
				if (drawSceneParams.DoShadows)
				{
					shadowsEnabled = true;
					ActiveRenderContext.EnableShadowMap(0);
				}
			}
			// Lighting setup by the viewport's display mode. In Flat mode with BackCulling,
			// lighting is saved and enabled and multicolor drawing starts; otherwise Flat is unlit
			// multicolor with normals. The break inside the if leaves the whole switch.
			switch (viewport.gff)
			{
			case displayType.Flat:
			{
				if (Backface.ColorMethod == backfaceColorMethodType.BackCulling)
				{
					SaveAndEnableLighting(drawSceneParams.ShaderParams, ref savedLighting);
					BeginMulticolorDraw(drawSceneParams);
					break;
				}
				ActiveRenderContext.SetLighting(state: false);
				if (drawSceneParams.ShaderParams != null)
				{
					drawSceneParams.ShaderParams.Lighting = false;
					drawSceneParams.ShaderParams.Multicolor = false;
					drawSceneParams.ShaderParams.MulticolorNoLightsWithNormals = true;
				}
				break;
			}
			case displayType.HiddenLines:
			{
				// Hidden lines without lighting and with BackCulling go straight to multicolor
				// drawing; in this branch no lighting is saved, so nothing is restored later.
				if (!HiddenLines.Lighting && Backface.ColorMethod == backfaceColorMethodType.BackCulling)
				{
					BeginMulticolorDraw(drawSceneParams);
					break;
				}
				ActiveRenderContext.SetLighting(HiddenLines.Lighting);
				if (drawSceneParams.ShaderParams != null)
				{
					drawSceneParams.ShaderParams.Lighting = HiddenLines.Lighting;
					if (!HiddenLines.Lighting)
					{
						drawSceneParams.ShaderParams.Multicolor = false;
						drawSceneParams.ShaderParams.MulticolorNoLightsWithNormals = true;
					}
				}
				break;
			}
			default:
			{
				ActiveRenderContext.SetLighting(state: true);
				break;
			}
			}
			// Both shaders default to the current one. With shader parameters, one shader is
			// fetched without texture and one with Texture2D set, and the per-frame constants are
			// uploaded for each.
			shaderType currentShader = ActiveRenderContext.CurrentShader;
			shaderType textureShader = ActiveRenderContext.CurrentShader;
			if (drawSceneParams.ShaderParams != null)
			{
				currentShader = ActiveRenderContext.GetShaderAndEnable(drawSceneParams.ShaderParams);
				ActiveRenderContext.UpdateConstantBufferPerFrame(drawSceneParams.ShaderParams);
				drawSceneParams.ShaderParams.Texture2D = true;
				textureShader = ActiveRenderContext.GetShaderAndEnable(drawSceneParams.ShaderParams);
				ActiveRenderContext.UpdateConstantBufferPerFrame(drawSceneParams.ShaderParams);
			}
			// DataStore's per-draw values are reset before the batch, and Backface2's color is
			// passed to bng.
			DataStore.bmh = System.Drawing.Color.Empty;
			DataStore.bng(Backface2.Color);
			DataStore.bmj = 0f;
			environment = null;
			// The environment is used only in Rendered mode with environment mapping, and it is
			// closed after drawing only when it was used.
			if (viewport.gff == displayType.Rendered && RenderedSettings.EnvironmentMapping)
			{
				environment = Environment;
			}
			// Orthographic cameras use bns, and every other projection uses bnr.
			if (viewport.Camera.ProjectionMode == projectionType.Orthographic)
			{
				shaderSelector = ModelStore.bns;
			}
			else
			{
				shaderSelector = ModelStore.bnr;
			}
			// Shaded uses FrontBatch and Rendered uses BackBatch. HiddenLines and Flat use
			// BackBatch with the Material color method and FrontBatch otherwise. Any other mode
			// leaves peelLayer null.
			peelLayer = null;
			switch (viewport.gff)
			{
			case displayType.Shaded:
				peelLayer = FrontBatch;
				break;
			case displayType.Rendered:
				peelLayer = BackBatch;
				break;
			case displayType.HiddenLines:
				if (HiddenLines.ColorMethod == hiddenLinesColorMethodType.Material)
				{
					peelLayer = BackBatch;
				}
				else
				{
					peelLayer = FrontBatch;
				}
				break;
			case displayType.Flat:
				if (FlatDisplay.ColorMethod == flatColorMethodType.Material)
				{
					peelLayer = BackBatch;
				}
				else
				{
					peelLayer = FrontBatch;
				}
				break;
			}
			// Both shaders and the parameters must be stored in DataStore before bne runs, because
			// bne receives only the viewport, layer, selector, environment, color and backface
			// settings.
			renderContext.UpdateConstantBufferPerObject();
			DataStore.blz = textureShader;
			DataStore.bmo = currentShader;
			DataStore.bmn = drawSceneParams.ShaderParams;
			renderContext.GLBeginDrawTriangles();
			DataStore.bne(viewport, peelLayer, shaderSelector, environment, color, Backface);
			renderContext.DrawCurrentBuffer();
			// Teardown: multicolor drawing ends, then lighting is restored if it was saved, the
			// texture is closed, and the environment and shadow map are closed if they were
			// opened.
			ActiveRenderContext.EndDrawMulticolorWithAmbientAndDiffuse(drawSceneParams.ShaderParams);
			if (savedLighting != null)
			{
				RestoreLighting(drawSceneParams.ShaderParams, savedLighting);
			}
			ActiveRenderContext.CloseTexture(forceOff: false);
			if (environment != null)
			{
				ActiveRenderContext.CloseEnvironment();
			}
			if (shadowsEnabled)
			{
				ActiveRenderContext.DisableShadowMap();
			}
			drawSceneParams.ShaderParams = shaderParams;
			renderContext.ColorMaterialMode = colorMaterialType.Disabled;
			ActiveRenderContext.SetState(blendStateType.EnableDepthAndBlendSrcAlphaInvSrcAlpha);
		}

		/// <summary>
		/// Starts multicolor drawing and sets DataStore's front and back material setters to
		/// ambient-and-diffuse variants. Direct3D, and contexts without shaders, use the render
		/// context's front setter, while other shader contexts use DataStore.bno.
		/// </summary>
		private void BeginMulticolorDraw(DrawSceneParams drawSceneParams)
		{
			ActiveRenderContext.BeginDrawMulticolorWithAmbientAndDiffuse(drawSceneParams.ShaderParams);
			if (ActiveRenderContext.IsDirect3D || !ActiveRenderContext.ShadersSupported)
			{
				DataStore.bma = ActiveRenderContext.SetMaterialFrontAmbientAndDiffuse;
			}
			else
			{
				DataStore.bma = DataStore.bno;
			}
			DataStore.bmb = ActiveRenderContext.SetMaterialBackAmbientAndDiffuse;
			// The Multicolor flag is cleared only on non-Direct3D contexts that have shader
			// parameters.
			if (drawSceneParams.ShaderParams != null && !ActiveRenderContext.IsDirect3D)
			{
				drawSceneParams.ShaderParams.Multicolor = false;
			}
		}

		/// <summary>
		/// Edge pass. Any selected entity or parent sets selectionFound. A selected entity is
		/// skipped when ShouldDrawSelectionHalo returns true. Unlike the silhouette and isocurve
		/// passes, it ignores static selection compositing and uses SelectionColor rather than
		/// WireSelectionColor.
		/// </summary>
		private void DrawEdgePass(DrawEntitiesParams drawEntitiesParams)
		{
			int count = drawEntitiesParams.entList.Count;
			GfxAttributes attributes = (GfxAttributes)drawEntitiesParams.DrawParams.Attributes.Clone();
			System.Collections.Generic.Stack<BlockReference> parents = GetFullParents(drawEntitiesParams.DrawParams);
			for (int i = 0; i < count; i++)
			{
				Entity entity = drawEntitiesParams.entList[i];
				if (!IsEntityVisible(drawEntitiesParams.simplify, entity, parents) || !ApplyEntityAttributes(drawEntitiesParams, entity, attributes, DrawEdgePass))
				{
					continue;
				}
				UpdateForceGray(drawEntitiesParams.DrawParams, entity);
				bool parentSelected = IsSelectedOrParentSelected<DrawParams>(drawEntitiesParams.DrawParams.ParentSelected, drawEntitiesParams.DrawParams, entity);
				bool selected = ShouldDrawEntity<DrawParams>(parentSelected, drawEntitiesParams.DrawParams);
				drawEntitiesParams.DrawParams.Selected = selected;
				drawEntitiesParams.selectionFound |= parentSelected;
				if (!IsFrozenEntity(entity, drawEntitiesParams) && !IsSketchEntityExcluded(entity, drawEntitiesParams) && !ShouldDrawSelectionHalo(selected, drawEntitiesParams))
				{
					entity.SetLineWeightForEdges(drawEntitiesParams.DrawParams);
					SetCameraProjection(drawEntitiesParams.DrawParams.Viewport.Camera, selected);
					SetWireframeColor(drawEntitiesParams.DrawParams, drawEntitiesParams.DrawParams.Attributes.GetColor(drawEntitiesParams.DrawParams.ForceGray, this, entity, forTransparencyCheck: true, drawEntitiesParams.shouldUseSeparateBuffers), drawEntitiesParams.DrawParams.SelectionColor, selected);
					((IEntityInternal)entity).DrawEdges(drawEntitiesParams.DrawParams);
				}
			}
			EndBufferedLines();
		}

		/// <summary>
		/// Vector view edge pass, for face-based entities only. Inside a VectorView of a Drawing,
		/// it starts past that view's hdlCount entries and never highlights selection. Example:
		/// hdlCount 5 with 12 entities draws the entities at indexes 5 to 11.
		/// </summary>
		private void DrawVectorViewEdges(DrawEntitiesParams drawEntitiesParams)
		{
			int i = GetVectorViewStartIndex(drawEntitiesParams);
			int count = drawEntitiesParams.entList.Count;
			GfxAttributes attributes = (GfxAttributes)drawEntitiesParams.DrawParams.Attributes.Clone();
			System.Collections.Generic.Stack<BlockReference> parents = GetFullParents(drawEntitiesParams.DrawParams);
			for (; i < count; i++)
			{
				Entity entity = drawEntitiesParams.entList[i];
				if (IsEntityVisible(drawEntitiesParams.simplify, entity, parents) && IsFaceBasedEntity(entity) && ApplyEntityAttributes(drawEntitiesParams, entity, attributes, DrawVectorViewEdges))
				{
					// The top of the Parents stack is the innermost enclosing block, and it is
					// checked here for a VectorView.
					bool insideVectorView = drawEntitiesParams.Workspace is Drawing && drawEntitiesParams.DrawParams.Parents.Count > 0 && drawEntitiesParams.DrawParams.Parents.Peek() is VectorView;
					UpdateForceGray(drawEntitiesParams.DrawParams, entity);
					bool parentSelected = IsSelectedOrParentSelected<DrawParams>(drawEntitiesParams.DrawParams.ParentSelected, drawEntitiesParams.DrawParams, entity);
					bool selected = !insideVectorView && ShouldDrawEntity<DrawParams>(parentSelected, drawEntitiesParams.DrawParams);
					drawEntitiesParams.DrawParams.Selected = selected;
					drawEntitiesParams.selectionFound |= parentSelected;
					if (!IsFrozenEntity(entity, drawEntitiesParams) && !IsSketchEntityExcluded(entity, drawEntitiesParams) && !ShouldDrawSelectionHalo(selected, drawEntitiesParams))
					{
						entity.SetLineWeightForEdges(drawEntitiesParams.DrawParams);
						SetCameraProjection(drawEntitiesParams.DrawParams.Viewport.Camera, selected);
						// The simple setter always takes the selection color from
						// WireSelectionColor in DrawParams.
						SetWireframeColorSimple(drawEntitiesParams.DrawParams, drawEntitiesParams.DrawParams.Attributes.GetColor(drawEntitiesParams.DrawParams.ForceGray, this, entity, forTransparencyCheck: true, drawEntitiesParams.shouldUseSeparateBuffers), selected);
						((IEntityInternal)entity).DrawEdges(drawEntitiesParams.DrawParams);
					}
				}
			}
			EndBufferedLines();
		}

		/// <summary>
		/// Isocurve pass for face-based entities. The projection type and wire color are set before
		/// the frozen and sketch checks, so they change even for entities that are not drawn.
		/// </summary>
		private void DrawIsocurvePass(DrawEntitiesParams drawEntitiesParams)
		{
			int count = drawEntitiesParams.entList.Count;
			GfxAttributes attributes = (GfxAttributes)drawEntitiesParams.DrawParams.Attributes.Clone();
			System.Collections.Generic.Stack<BlockReference> parents = GetFullParents(drawEntitiesParams.DrawParams);
			for (int i = 0; i < count; i++)
			{
				Entity entity = drawEntitiesParams.entList[i];
				if (IsEntityVisible(drawEntitiesParams.simplify, entity, parents) && IsFaceBasedEntity(entity) && ApplyEntityAttributes(drawEntitiesParams, entity, attributes, DrawIsocurvePass))
				{
					UpdateForceGray(drawEntitiesParams.DrawParams, entity);
					bool parentSelected = IsSelectedOrParentSelected<DrawParams>(drawEntitiesParams.DrawParams.ParentSelected, drawEntitiesParams.DrawParams, entity);
					bool selected = ShouldDrawEntity<DrawParams>(parentSelected, drawEntitiesParams.DrawParams);
					selected &= !CanUseStaticSelectionCompositing(drawEntitiesParams.DrawParams.viewportInternal);
					SetCameraProjection(drawEntitiesParams.DrawParams.Viewport.Camera, selected);
					SetWireframeColor(drawEntitiesParams.DrawParams, drawEntitiesParams.DrawParams.Attributes.GetColor(drawEntitiesParams.DrawParams.ForceGray, this, entity, forTransparencyCheck: true, drawEntitiesParams.shouldUseSeparateBuffers), drawEntitiesParams.DrawParams.WireSelectionColor, selected);
					if (!IsFrozenEntity(entity, drawEntitiesParams) && !IsSketchEntityExcluded(entity, drawEntitiesParams))
					{
						// Polygonal entities and text use the textured, clipped multicolor shader
						// with the default rasterizer state; other entities draw thick lines in
						// polygon line mode.
						if (entity.IsPolygonal() || entity is Text)
						{
							ActiveRenderContext.SetShader(shaderType.VsFsPsPMulticolorNormalsTextureClipping);
							ActiveRenderContext.SetState(rasterizerStateType.Default);
						}
						else
						{
							ActiveRenderContext.EnableThickLinesInPolygonLineMode();
						}
						((IEntityInternal)entity).DrawIsocurves(drawEntitiesParams.DrawParams);
					}
				}
			}
		}

		/// <summary>
		/// Same steps as DrawIsocurvePass, except that it starts at the vector view offset and
		/// calls DrawIsocurvesForFlat.
		/// </summary>
		private void DrawFlatIsocurvePass(DrawEntitiesParams drawEntitiesParams)
		{
			int i = GetVectorViewStartIndex(drawEntitiesParams);
			int count = drawEntitiesParams.entList.Count;
			GfxAttributes attributes = (GfxAttributes)drawEntitiesParams.DrawParams.Attributes.Clone();
			System.Collections.Generic.Stack<BlockReference> parents = GetFullParents(drawEntitiesParams.DrawParams);
			for (; i < count; i++)
			{
				Entity entity = drawEntitiesParams.entList[i];
				if (IsEntityVisible(drawEntitiesParams.simplify, entity, parents) && IsFaceBasedEntity(entity) && ApplyEntityAttributes(drawEntitiesParams, entity, attributes, DrawFlatIsocurvePass))
				{
					UpdateForceGray(drawEntitiesParams.DrawParams, entity);
					bool parentSelected = IsSelectedOrParentSelected<DrawParams>(drawEntitiesParams.DrawParams.ParentSelected, drawEntitiesParams.DrawParams, entity);
					bool selected = ShouldDrawEntity<DrawParams>(parentSelected, drawEntitiesParams.DrawParams);
					selected &= !CanUseStaticSelectionCompositing(drawEntitiesParams.DrawParams.viewportInternal);
					SetCameraProjection(drawEntitiesParams.DrawParams.Viewport.Camera, selected);
					SetWireframeColor(drawEntitiesParams.DrawParams, drawEntitiesParams.DrawParams.Attributes.GetColor(drawEntitiesParams.DrawParams.ForceGray, this, entity, forTransparencyCheck: true, drawEntitiesParams.shouldUseSeparateBuffers), drawEntitiesParams.DrawParams.WireSelectionColor, selected);
					if (!IsFrozenEntity(entity, drawEntitiesParams) && !IsSketchEntityExcluded(entity, drawEntitiesParams))
					{
						if (entity.IsPolygonal() || entity is Text)
						{
							ActiveRenderContext.SetShader(shaderType.VsFsPsPMulticolorNormalsTextureClipping);
							ActiveRenderContext.SetState(rasterizerStateType.Default);
						}
						else
						{
							ActiveRenderContext.EnableThickLinesInPolygonLineMode();
						}
						entity.DrawIsocurvesForFlat(drawEntitiesParams.DrawParams);
					}
				}
			}
		}

		/// <summary>
		/// Returns hdlCount of the innermost parent when drawing a Drawing inside a VectorView, and
		/// 0 otherwise, including when there are no parents.
		/// </summary>
		private static int GetVectorViewStartIndex(DrawEntitiesParams drawEntitiesParams)
		{
			if (drawEntitiesParams.Workspace is Drawing && drawEntitiesParams.DrawParams.Parents.Count > 0 && drawEntitiesParams.DrawParams.Parents.Peek() is VectorView vectorView)
			{
				return vectorView.hdlCount;
			}
			return 0;
		}

		/// <summary>
		/// Like GetVectorViewStartIndex, but it returns hdlCount only when that VectorView is not
		/// in scope.
		/// </summary>
		private static int GetVectorViewCountOutOfScope(DrawEntitiesParams drawEntitiesParams)
		{
			if (drawEntitiesParams.Workspace is Drawing && drawEntitiesParams.DrawParams.Parents.Count > 0 && drawEntitiesParams.DrawParams.Parents.Peek() is VectorView vectorView && !vectorView.inScope)
			{
				return vectorView.hdlCount;
			}
			return 0;
		}

		/// <summary>
		/// Resets the attributes to the pass's base clone and propagates the entity's settings,
		/// using the layer found by the entity's layer name. A block reference is drawn through the
		/// callback and false is returned, so the caller skips it.
		/// </summary>
		private bool ApplyEntityAttributes(DrawEntitiesParams drawEntitiesParams, Entity entity, GfxAttributes attributes, WorkspaceDrawCallback callback)
		{
			drawEntitiesParams.DrawParams.Attributes.Assign(attributes);
			drawEntitiesParams.DrawParams.Attributes.Propagate(entity, Layers[entity.LayerName], Materials);
			if (entity is BlockReference)
			{
				((BlockReference)entity).Draw(drawEntitiesParams, callback);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Performs the same steps as ApplyEntityAttributes.
		/// </summary>
		private bool ApplyAttributesWithCallback(DrawEntitiesParams drawEntitiesParams, Entity entity, GfxAttributes attributes, WorkspaceDrawCallback callback)
		{
			drawEntitiesParams.DrawParams.Attributes.Assign(attributes);
			drawEntitiesParams.DrawParams.Attributes.Propagate(entity, Layers[entity.LayerName], Materials);
			if (entity is BlockReference)
			{
				((BlockReference)entity).Draw(drawEntitiesParams, callback);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Wire variant: normal normalization is turned on while a block reference is drawn through
		/// the callback, and then set to off rather than back to its previous value.
		/// </summary>
		private bool ApplyWireAttributes(DrawEntitiesParams drawEntitiesParams, Entity entity, GfxAttributesWire attributes, WorkspaceDrawCallback callback)
		{
			drawEntitiesParams.DrawParams.Attributes.Assign(attributes);
			drawEntitiesParams.DrawParams.Attributes.Propagate(entity, Layers[entity.LayerName], Materials);
			if (entity is BlockReference)
			{
				ActiveRenderContext.NormalizeNormals(normalize: true);
				((BlockReference)entity).Draw(drawEntitiesParams, callback);
				ActiveRenderContext.NormalizeNormals(normalize: false);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Selected drawing uses the user-defined projection matrix, and unselected drawing uses
		/// the OpenGL projection matrix.
		/// </summary>
		private void SetCameraProjection(Camera camera, bool selected)
		{
			camera.SetProjectionMatrixType(selected ? Camera.projectionMatrixType.UserDefinedProjectionMatrix : Camera.projectionMatrixType.OpenGlProjectionMatrix);
		}

		/// <summary>
		/// When selected, it sets the front ambient color to the selection color and records both
		/// colors with the SolidSelected mode; when unselected, ColorMode is left as it was.
		/// </summary>
		private void SetMaterialAmbientColor(DrawParams drawParams, System.Drawing.Color color, System.Drawing.Color selectionColor, bool selected)
		{
			SetCameraProjection(drawParams.Viewport.Camera, selected);
			drawParams.RenderContext.SetMaterialFrontAmbient(selected ? selectionColor : color, forceAmbientColor: false);
			if (selected)
			{
				drawParams.InsideColor = color;
				drawParams.InsideSelectionColor = selectionColor;
				drawParams.ColorMode = colorType.SolidSelected;
			}
		}

		/// <summary>
		/// The selection color keeps the entity's alpha. Example: a color with alpha 100 and a red
		/// selection color gives ARGB(100, 255, 0, 0), so transparency survives highlighting.
		/// </summary>
		private void SetAmbientAndDiffuseColor(DrawParams drawParams, System.Drawing.Color color, System.Drawing.Color selectionColor, bool selected)
		{
			SetCameraProjection(drawParams.Viewport.Camera, selected);
			System.Drawing.Color actualColor = (selected ? System.Drawing.Color.FromArgb(color.A, selectionColor) : color);
			drawParams.RenderContext.SetMaterialFrontAmbientAndDiffuse(actualColor, forceAmbientColor: false);
			if (selected)
			{
				drawParams.InsideSelectionColor = actualColor;
				drawParams.InsideColor = color;
				drawParams.ColorMode = colorType.AmbientAndDiffuseSelected;
			}
		}

		/// <summary>
		/// Does not change the projection type, but does write Selected. The selection color is
		/// used as given, with its own alpha.
		/// </summary>
		private void SetWireframeColor(DrawParams drawParams, System.Drawing.Color color, System.Drawing.Color selectionColor, bool selected)
		{
			drawParams.RenderContext.SetColorWireframe(selected ? selectionColor : color);
			drawParams.Selected = selected;
			if (selected)
			{
				drawParams.InsideColor = color;
				drawParams.InsideSelectionColor = selectionColor;
				drawParams.ColorMode = colorType.WireframePaused;
			}
		}

		/// <summary>
		/// Unlike SetWireframeColor, this sets the projection type and keeps the entity's alpha in
		/// the selection color, and it does not write Selected.
		/// </summary>
		private void SetWireframeColorForView(DrawParams drawParams, System.Drawing.Color color, System.Drawing.Color selectionColor, bool selected)
		{
			SetCameraProjection(drawParams.Viewport.Camera, selected);
			System.Drawing.Color actualColor = (selected ? System.Drawing.Color.FromArgb(color.A, selectionColor) : color);
			drawParams.RenderContext.SetColorWireframe(actualColor);
			if (selected)
			{
				drawParams.InsideColor = color;
				drawParams.InsideSelectionColor = actualColor;
				drawParams.ColorMode = colorType.WireframePaused;
			}
		}

		/// <summary>
		/// The render context gets the raw selection color, while the recorded inside selection
		/// color takes the entity's alpha. Colors are recorded only when both selected and
		/// entitySelected are true.
		/// </summary>
		private void SetShadedColor(ShaderParameters shaderParams, DrawParams drawParams, entityNatureType entityNature, System.Drawing.Color color, Material material, bool selected, System.Drawing.Color selectionColor, bool entitySelected)
        {
            SetCameraProjection(drawParams.Viewport.Camera, selected);
			ActiveRenderContext.SetColorShadedInternal(entityNature, selected ? selectionColor : color, selected, Backface);
			if (selected && entitySelected)
			{
                drawParams.InsideSelectionColor = System.Drawing.Color.FromArgb(color.A, selectionColor);
                drawParams.InsideColor = color;
                drawParams.ColorMode = colorType.ShadedSelected;
            }
        }

        /// <summary>
        /// A single alpha-preserved color is both recorded and sent to the render context.
        /// </summary>
        private void SetShadedEntityColor(DrawParams drawParams, entityNatureType entityNature, System.Drawing.Color color, bool selected, System.Drawing.Color selectionColor)
		{
			SetCameraProjection(drawParams.Viewport.Camera, selected);
			System.Drawing.Color actualColor = (selected ? System.Drawing.Color.FromArgb(color.A, selectionColor) : color);
			if (selected)
			{
				drawParams.InsideSelectionColor = actualColor;
				drawParams.InsideColor = color;
				drawParams.ColorMode = colorType.ShadedSelected;
			}
            ActiveRenderContext.SetColorShadedInternal(entityNature, actualColor, selected, Backface);
        }

        /// <summary>
        /// While selected, the shared SelectionMaterial's diffuse alpha is set to the entity
        /// material's alpha for this draw, and then put back. The inside selection material is
        /// cloned before that restore, so it keeps the adjusted alpha.
        /// </summary>
        private void SetRenderedColor(RenderParams renderParams, entityNatureType entityNature, System.Drawing.Color color, bool selected, bool entitySelected)
		{
			SetCameraProjection(renderParams.Viewport.Camera, selected);
			if (selected)
			{
				System.Drawing.Color diffuse = renderParams.SelectionMaterial.Diffuse;
				renderParams.SelectionMaterial.Diffuse = System.Drawing.Color.FromArgb(renderParams.hqrData.Material.Diffuse.A, renderParams.SelectionMaterial.Diffuse);
				renderParams.RenderContext.SetColorRenderedInternal(entityNature, renderParams.SelectionMaterial, selected, renderParams);
				if (entitySelected)
				{
					renderParams.InsideSelectionMaterial = (Material)renderParams.SelectionMaterial.Clone();
					renderParams.InsideMaterial = renderParams.hqrData.Material;
					renderParams.ColorMode = colorType.RenderedSelected;
				}
				renderParams.SelectionMaterial.Diffuse = diffuse;
			}
			else
			{
				renderParams.RenderContext.SetColorRenderedInternal(entityNature, renderParams.hqrData.Material, selected, renderParams);
			}
		}

		/// <summary>
		/// Does not adjust alpha. The inside materials follow entitySelected alone, so with
		/// selected false the inside selection material is the entity's own material.
		/// </summary>
		private void SetRenderedColorSimple(RenderParams renderParams, entityNatureType entityNature, System.Drawing.Color color, bool selected, bool entitySelected)
		{
			SetCameraProjection(renderParams.Viewport.Camera, selected);
			Material material = (selected ? renderParams.SelectionMaterial : renderParams.hqrData.Material);
			if (entitySelected)
			{
				renderParams.InsideSelectionMaterial = material;
				renderParams.InsideMaterial = renderParams.hqrData.Material;
				renderParams.ColorMode = colorType.RenderedSelected;
			}
			renderParams.RenderContext.SetColorRenderedInternal(entityNature, material, selected, renderParams);
		}

		/// <summary>
		/// Uses ActiveRenderContext rather than the render context in DrawParams, and always
		/// highlights with WireSelectionColor.
		/// </summary>
		private void SetWireframeColorSimple(DrawParams drawParams, System.Drawing.Color color, bool selected)
		{
			ActiveRenderContext.SetColorWireframe(selected ? drawParams.WireSelectionColor : color);
			drawParams.Selected = selected;
			if (selected)
			{
				drawParams.InsideSelectionColor = drawParams.WireSelectionColor;
				drawParams.InsideColor = color;
				drawParams.ColorMode = colorType.WireframePaused;
			}
		}
	}
}
