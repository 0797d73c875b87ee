/*
 * Draws the scene's entities for flat/wireframe, rendered and hidden-lines display modes, and
 * decides which entities are visible in a viewport. Each draw method configures render-context
 * state, picks per-primitive callbacks on a draw-state object and then runs an opaque pass
 * followed by an optional transparent pass. During fast zoom/pan/rotate the selected entities are
 * drawn first in a separate pass, and the regular pass then draws the current block's entities or
 * nothing. When back faces use the BackSurface method, scene lights are switched off and saved by
 * PrepareMulticolorLighting, and RestoreLightStatus must be called afterwards with the saved
 * array. Visibility is computed per entity into visibleInScene, and the frustum test is skipped
 * when the whole scene's bounding box lies inside the frustum.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	public abstract partial class Environment : EnvironmentBase
	{
		/// <summary>
		/// Draws entities in flat/wire modes. The primitive callback is chosen by the backface
		/// method, then an opaque pass runs, then a transparent pass if the opaque pass reported
		/// transparency, then grid shadows. Light state changed for BackSurface is restored at the
		/// end.
		/// </summary>
		private void DrawSceneEntities<T>(DrawSceneParams sceneParams, DisplayModeSettings settings, bool hiddenLinesMode, bool skipShadows, T attributes) where T : GfxAttributesWire
		{
			// Resets the cached previous colors so the first primitive of this pass always sets
			// its color instead of being skipped as unchanged.
			renderContext.InitializePreviousColors();
			SetRasterizerState(settings, hiddenLinesMode);
			// The entity list is filtered by SelectEntitiesForDraw, and the transform is always
			// Identity here, unlike the rendered path, which uses the current transformation.
			EntityDrawState drawState = new EntityDrawState(this, sceneParams.Viewport, sceneParams.LineWeightFactor, (float)SelectionLineWeightScaleFactor, SelectEntitiesForDraw(sceneParams, sceneParams.Entities), attributes, false, sceneParams.Simplify, sceneParams.ShaderParams, null, false, new Identity(), sceneParams.SelectionStatus, sceneParams.PlanarReflections);
			bool[] savedLights = null;
			// With BackSurface, lighting must be on so that back faces get the backface ambient
			// color. The current light flags are saved into savedLights and restored at the end of
			// this method.
			if (GetBackfaceSettings().ColorMethod == backfaceColorMethodType.BackSurface)
			{
				PrepareMulticolorLighting(sceneParams.ShaderParams, ref savedLights);
				drawState.primitiveDrawer = (primitiveType, drawParams, color, materialName, selectionColor, selected, insideSelection) =>
				{
					switch (primitiveType)
					{
					case shaderPrimitiveType.Mesh:
						// A selected mesh that is not drawn as an inside selection uses the unlit
						// hit shader with the selection color, so it is not shaded by the
						// material.
						if (selected && !insideSelection)
						{
							renderContext.SetLighting(false);
							renderContext.SetShader(shaderType.StandardHitWithLineThickness, null, false);
							SetPrimitiveColor(drawParams, color, selectionColor, selected);
						}
						else
						{
							renderContext.SetLighting(true);
							SetPrimitiveMaterialColor(drawParams, color, selectionColor, selected);
							ApplyMaterialShader(materialName, true, selected);
						}
						break;
					case shaderPrimitiveType.Line:
						renderContext.SetLighting(false);
						renderContext.EnableThickLines();
						SetPrimitiveColor(drawParams, color, selectionColor, selected);
						break;
					case shaderPrimitiveType.Point:
						renderContext.SetLighting(false);
						renderContext.EnableThickPoints();
						SetPrimitiveColor(drawParams, color, selectionColor, selected);
						break;
					}
				};
			}
			else
			{
				// Without a back-surface color, every primitive is drawn unlit in its flat color,
				// including meshes.
				renderContext.SetLighting(false);
				drawState.primitiveDrawer = (primitiveType, drawParams, color, materialName, selectionColor, selected, insideSelection) =>
				{
					switch (primitiveType)
					{
					case shaderPrimitiveType.Mesh:
						// Meshes reapply the rasterizer state chosen by SetRasterizerState,
						// because a line or point drawn earlier may have changed it.
						renderContext.SetState(rasterizerState);
						ApplyMaterialShader(materialName, false, selected);
						break;
					case shaderPrimitiveType.Line:
						renderContext.EnableThickLines();
						break;
					case shaderPrimitiveType.Point:
						renderContext.EnableThickPoints();
						break;
					}
					SetPrimitiveColor(drawParams, color, selectionColor, selected);
				};
				if (renderContext.ShadersSupported)
				{
					drawState.GfxParams.ShaderParams.Lighting = false;
				}
			}
			// Keeps the original list and the ForceGray flag so that both can be put back after
			// they are swapped for the fast-navigation passes.
			IList<Entity> entList = drawState.entList;
			bool forceGray = drawState.GfxParams.ForceGray;
			// During fast navigation with a selection, the selected entities are drawn first on
			// their own. Jitter removal brackets that pass, and ForceGray is raised while inside
			// block reference data.
			if (SimplifyOnFastZPR(sceneParams) && SelectedEntities != null)
			{
				if (HasBlockReferenceData())
				{
					drawState.GfxParams.ForceGray = true;
				}
				drawState.entList = SelectedEntities;
				PreRemoveJitteringForFastZPR(sceneParams.RenderContext);
				DrawFlatPass(drawState);
				PostRemoveJitteringForFastZPR(sceneParams.RenderContext);
				drawState.entList = entList;
				if (HasBlockReferenceData())
				{
					drawState.GfxParams.ForceGray = forceGray;
					// Inside a block, the following regular pass draws a copy of the block's own
					// entity list (found by the name of the top parent). Outside a block it draws
					// an empty list, so only the selected entities appear.
					drawState.entList = new List<Entity>(Blocks[Entities.Parents.Peek().BlockName].Entities);
				}
				else
				{
					drawState.entList = new List<Entity>();
				}
			}
			// The regular opaque pass, run with whichever list is current: the original list, or
			// the one chosen above in fast navigation.
			DrawFlatPass(drawState);
			drawState.entList = entList;
			// Transparent entities are drawn after the opaque ones and never while drawing for
			// depth. The hardware-accelerated fast line callback is used only when a backface
			// method is set.
			if (!renderContext.IsDrawingForDepth && ShouldDrawTransparentEntities(drawState))
			{
				if (controlData.isHardwareAccelerated && GetBackfaceSettings().ColorMethod != backfaceColorMethodType.None)
				{
					drawState.lineRenderer = DrawFlatFastCallback;
				}
				else
				{
					drawState.lineRenderer = DrawFlatCallback;
				}
				// Same mapping as the opaque BackSurface callback, but with the transparent color
				// setters. The back diffuse is also set to the entity color so that back faces of
				// transparent meshes keep that color.
				if (GetBackfaceSettings().ColorMethod == backfaceColorMethodType.BackSurface)
				{
					drawState.primitiveDrawer = (primitiveType, drawParams, color, materialName, selectionColor, selected, insideSelection) =>
					{
						switch (primitiveType)
						{
						case shaderPrimitiveType.Mesh:
							if (selected && !insideSelection)
							{
								renderContext.SetLighting(false);
								renderContext.SetShader(shaderType.StandardHitWithLineThickness, null, false);
								SetTransparentPrimitiveColor(drawParams, color, selectionColor, selected);
							}
							else
							{
								renderContext.SetLighting(true);
								SetTransparentPrimitiveMaterialColor(drawParams, color, selectionColor, selected);
								ApplyMaterialShader(materialName, true, selected);
								renderContext.SetMaterialBackDiffuse(color, false);
							}
							break;
						case shaderPrimitiveType.Line:
							renderContext.SetLighting(false);
							renderContext.EnableThickLines();
							SetTransparentPrimitiveColor(drawParams, color, selectionColor, selected);
							break;
						case shaderPrimitiveType.Point:
							renderContext.SetLighting(false);
							renderContext.EnableThickPoints();
							SetTransparentPrimitiveColor(drawParams, color, selectionColor, selected);
							break;
						}
					};
				}
				else
				{
					// Without BackSurface, front faces are culled for the transparent pass and the
					// shared ApplyPrimitiveState callback is used. This assignment also changes
					// the rasterizerState field for later draws.
					rasterizerState = rasterizerStateType.CullFrontFace;
					drawState.primitiveDrawer = ApplyPrimitiveState;
				}
				// Repeats the fast-navigation split for the transparent pass: selected entities
				// first, then the block's entities or an empty list.
				if (SimplifyOnFastZPR(sceneParams) && SelectedEntities != null)
				{
					if (HasBlockReferenceData())
					{
						drawState.GfxParams.ForceGray = true;
					}
					drawState.entList = SelectedEntities;
					PreRemoveJitteringForFastZPR(drawState.GfxParams.RenderContext);
					DrawEntitiesWithTransparency(drawState, DrawFlatWirePass);
					PostRemoveJitteringForFastZPR(drawState.GfxParams.RenderContext);
					drawState.entList = entList;
					if (HasBlockReferenceData())
					{
						drawState.GfxParams.ForceGray = forceGray;
						drawState.entList = new List<Entity>(Blocks[Entities.Parents.Peek().BlockName].Entities);
					}
					else
					{
						drawState.entList = new List<Entity>();
					}
				}
				DrawEntitiesWithTransparency(drawState, DrawFlatWirePass);
				drawState.entList = entList;
			}
			if (!skipShadows)
			{
				sceneParams.Viewport.DrawGridElement(Grid.GridLayer.Shadows, sceneParams.PlanarReflections, GetControlHeight());
			}
			// savedLights is non-null only when PrepareMulticolorLighting ran, that is, for the
			// BackSurface method.
			if (savedLights != null)
			{
				RestoreLightStatus(sceneParams.ShaderParams, savedLights);
			}
		}

		/// <summary>
		/// Undoes PrepareMulticolorLighting. It puts back the scene ambient color, ends multicolor
		/// drawing and re-enables each light according to the saved flags. lightStatus must have at
		/// least as many entries as ActiveLights.
		/// </summary>
		private void RestoreLightStatus(ShaderParameters shaderParams, bool[] lightStatus)
		{
			renderContext.SetSceneAmbient(Utility.ColorToFloatArray(AmbientColor));
			renderContext.EndDrawMulticolorWithAmbientAndDiffuse(shaderParams);
			for (int i = 0; i < renderContext.ActiveLights.Length; i++)
			{
				renderContext.ActiveLights[i].Active = lightStatus[i];
				renderContext.SetLightStatus(i, lightStatus[i]);
			}
		}

		/// <summary>
		/// Switches lighting on but disables every active light after recording its Active flag in
		/// lightStatus. A white ambient (1,1,1,1) combined with the backface back-ambient color
		/// then colors back faces without directional shading.
		/// </summary>
		private void PrepareMulticolorLighting(ShaderParameters shaderParams, ref bool[] lightStatus)
		{
			renderContext.SetLighting(true);
			lightStatus = new bool[renderContext.ActiveLights.Length];
			for (int i = 0; i < renderContext.ActiveLights.Length; i++)
			{
				lightStatus[i] = renderContext.ActiveLights[i].Active;
				renderContext.ActiveLights[i].Active = false;
				renderContext.SetLightStatus(i, false);
			}
			renderContext.SetSceneAmbient(new float[] { 1f, 1f, 1f, 1f });
			renderContext.SetMaterialBackAmbient(GetBackfaceSettings().Color, false);
			renderContext.BeginDrawMulticolorWithAmbientAndDiffuse(shaderParams);
			// When shader parameters exist, they are pushed into the two color-and-proxy-mapping
			// surface shaders (only those already compiled), and the per-frame constant buffer is
			// refreshed so the shaders see Lighting = true.
			if (shaderParams != null)
			{
				shaderParams.Lighting = true;
				if (((IShader)StandardShaders[shaderType.StandardSurfaceWithColorAndProxyMapping]).IsCompiled)
				{
					((IShader)StandardShaders[shaderType.StandardSurfaceWithColorAndProxyMapping]).SetParameters(shaderParams);
				}
				if (((IShader)StandardShaders[shaderType.StandardSurfaceWithColorAndProxyMappingAndLighting]).IsCompiled)
				{
					((IShader)StandardShaders[shaderType.StandardSurfaceWithColorAndProxyMappingAndLighting]).SetParameters(shaderParams);
				}
				renderContext.GetShaderAndEnable(shaderParams);
				renderContext.UpdateConstantBufferPerFrame(shaderParams);
			}
		}

		/// <summary>
		/// Scales red, green and blue by 0.8, truncating, and keeps alpha. For example (A=255,
		/// R=200, G=100, B=51) becomes (255, 160, 80, 40), and 255 becomes 204.
		/// </summary>
		internal Color DarkenColor(Color color)
		{
			return Color.FromArgb(color.A, (int)((float)(int)color.R * 0.8f), (int)((float)(int)color.G * 0.8f), (int)((float)(int)color.B * 0.8f));
		}

		/// <summary>
		/// Draws entity edges and internal wires unlit, as wireframe. The dashed flag is passed on
		/// to edge drawing only. Nothing is drawn when planar reflections are being rendered.
		/// </summary>
		private void DrawEdgesAndInternalWires(DrawSceneParams sceneParams, DisplayModeSettings settings, bool dashed)
		{
			renderContext.SetLighting(false);
			renderContext.InitializeCurrentWireColor();
			if (!sceneParams.PlanarReflections)
			{
				renderContext.SetState(rasterizerStateType.WireframeCounterClockwise);
				if (settings.ShowEdges)
				{
					DrawEdges2(sceneParams, settings, dashed);
				}
				renderContext.SetLineSize(sceneParams.LineWeightFactor, false, false);
				renderContext.EnableThickLinesInPolygonLineMode();
				// Internal wires are skipped during fast-navigation simplification. With the
				// EntityColor edge method they are drawn only outside Flat display mode, each in
				// its entity's own color.
				if (settings.ShowInternalWires && !sceneParams.PlanarReflections && !SimplifyOnFastZPR(sceneParams))
				{
					if (settings.EdgeColorMethod == edgeColorMethodType.EntityColor)
					{
						if (sceneParams.Viewport.displayMode != displayType.Flat)
						{
							DrawInternalWires(new GenericDrawParams<GfxAttributesColor>(this, sceneParams.Viewport, 1f, 1f, sceneParams.Entities, CreateGfxAttributes<GfxAttributesColor>(), false, sceneParams.Simplify, sceneParams.ShaderParams, false, new Identity(), sceneParams.SelectionStatus, sceneParams.PlanarReflections));
						}
					}
					else
					{
						// Any other edge method draws every internal wire in the single EdgeColor.
						// Flat mode uses the plain-parameter flat variant.
						GfxAttributes gfxAttributes = new GfxAttributes(settings.EdgeColor);
						if (sceneParams.Viewport.displayMode == displayType.Flat)
						{
							DrawInternalWiresFlat(new PlainDrawParams(this, sceneParams.Viewport, 1f, 1f, sceneParams.Entities, gfxAttributes, false, sceneParams.Simplify, sceneParams.ShaderParams, false, new Identity(), sceneParams.SelectionStatus, sceneParams.PlanarReflections));
						}
						else
						{
							DrawInternalWires(new GenericDrawParams<GfxAttributes>(this, sceneParams.Viewport, 1f, 1f, sceneParams.Entities, gfxAttributes, false, sceneParams.Simplify, sceneParams.ShaderParams, false, new Identity(), sceneParams.SelectionStatus, sceneParams.PlanarReflections));
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs callback with depth test LessEqual and alpha blending. Depth and blend states are
		/// pushed first and popped afterwards, so the caller's states survive. If the z-buffer-only
		/// flag is set, the callback then runs a second time with color writes masked, so only
		/// depth is written.
		/// </summary>
		internal void DrawEntitiesWithTransparency<T>(T drawParams, drawCallback<T> callback) where T : DrawEntitiesParams
		{
			renderContext.PushDepthStencilState();
			renderContext.SetState(depthStencilStateType.LessEqual);
			renderContext.PushBlendState();
			renderContext.SetState(blendStateType.AlphaEnabled);
			renderContext.ProcessClippingPlanesVisibility(clippingPlanes, true);
			// Hardware acceleration, or no backface method, culls front faces. Otherwise both
			// faces are kept with counter-clockwise solid fill.
			if (controlData.isHardwareAccelerated || BackfaceSettings.ColorMethod == backfaceColorMethodType.None)
			{
				renderContext.SetState(rasterizerStateType.CullFrontFace);
			}
			else
			{
				renderContext.SetState(rasterizerStateType.SolidCounterClockwise);
			}
			IList<Entity> savedEntities = null;
			// With accurate transparency, the entity list is temporarily replaced by a single
			// entity: the parent scene block reference at the top of the current block-references
			// stack. The callback therefore draws that reference instead of the flat list.
			if (AccurateTransparency)
			{
				savedEntities = drawParams.entList;
				drawParams.entList = new Entity[1] { Entities.CurrentBlockReferencesData.Peek().ParentSceneBlockReference };
			}
			renderContext.UpdateConstantBufferPerFrame(null);
			callback(drawParams);
			if (AccurateTransparency)
			{
				drawParams.entList = savedEntities;
			}
			// Resets rasterization to solid counter-clockwise before popping, whichever cull mode
			// was chosen above.
			renderContext.SetState(rasterizerStateType.SolidCounterClockwise);
			renderContext.PopBlendState();
			renderContext.PopDepthStencilState();
			if (IsZBufferOnlyPass())
			{
				renderContext.SetColorMask(colorMaskFlags.None);
				drawParams.drawZBufferOnly = true;
				callback(drawParams);
				renderContext.SetColorMask(colorMaskFlags.All);
			}
		}

		internal bool IsZBufferOnlyPass()
		{
			return ZBufferOnlyPass;
		}

		internal void SetZBufferOnlyPass(bool value)
		{
			ZBufferOnlyPass = value;
		}

		/// <summary>
		/// Draws in rendered mode. The opaque entities are drawn, normal or mirrored for planar
		/// reflections, unless only the fast transparency pass is requested. The transparent
		/// entities are then drawn with one of four callbacks chosen by hardware acceleration,
		/// backface method and reflection.
		/// </summary>
		private void DrawRenderedScene(DrawSceneParams sceneParams, bool hiddenLinesMode, DisplayModeSettings settings, IList<Entity> entities, DrawPass pass, bool skipShadows)
		{
			PrepareDisplayMode(sceneParams, settings, hiddenLinesMode);
			HqrData hqrData = new HqrData(renderContext, GraphicsEnvironment, GetRenderedDisplayModeSettings().EnvironmentMapping);
			// Unlike the flat and hidden-lines paths, this uses the current block transformation
			// when there is one, and falls back to Identity.
			DrawEntitiesRenderedParams drawEntitiesRenderedParams = new DrawEntitiesRenderedParams(this, sceneParams.Viewport, sceneParams.LineWeightFactor, (float)SelectionLineWeightScaleFactor, entities, CreateGfxAttributes<GfxAttributesRendered>(), false, sceneParams.Simplify, sceneParams.ShaderParams, false, Entities.CurrentTransformation ?? new Identity(), sceneParams.SelectionStatus, sceneParams.PlanarReflections);
			drawEntitiesRenderedParams.GfxParams.ColorMode = colorType.Rendered;
			((RenderParams)(object)drawEntitiesRenderedParams.GfxParams).hqrData = hqrData;
			((RenderParams)(object)drawEntitiesRenderedParams.GfxParams).materials = GetMaterials();
			// FastTransparencyOnly skips the opaque pass and the shadows and goes straight to the
			// transparent entities.
			if (pass != DrawPass.FastTransparencyOnly)
			{
				if (sceneParams.PlanarReflections)
				{
					DrawRenderedEntitiesReflected(drawEntitiesRenderedParams);
				}
				else
				{
					DrawRenderedEntities(drawEntitiesRenderedParams);
				}
				sceneParams.RenderContext.CloseEnvironment();
				if (!skipShadows)
				{
					sceneParams.Viewport.DrawGridElement(Grid.GridLayer.Shadows, sceneParams.PlanarReflections, GetControlHeight());
				}
			}
			// The transparent pass runs for FastTransparencyOnly, or for Normal when the opaque
			// pass found transparency. It never runs while drawing for depth.
			if (!renderContext.IsDrawingForDepth && (pass == DrawPass.FastTransparencyOnly || (pass == DrawPass.Normal && ShouldDrawTransparentEntities(drawEntitiesRenderedParams))))
			{
				if (controlData.isHardwareAccelerated && GetBackfaceSettings().ColorMethod != backfaceColorMethodType.None)
				{
					if (sceneParams.PlanarReflections)
					{
						drawEntitiesRenderedParams.drawFastTransparencyEntityCallBack = DrawTransparentRenderedFastReflected;
					}
					else
					{
						drawEntitiesRenderedParams.drawFastTransparencyEntityCallBack = DrawTransparentRenderedFast;
					}
				}
				else if (sceneParams.PlanarReflections)
				{
					drawEntitiesRenderedParams.drawFastTransparencyEntityCallBack = DrawTransparentRenderedReflected;
				}
				else
				{
					drawEntitiesRenderedParams.drawFastTransparencyEntityCallBack = DrawTransparentRendered;
				}
				DrawEntitiesWithTransparency(drawEntitiesRenderedParams, DrawTransparentRenderedEntities);
			}
			sceneParams.RenderContext.CloseEnvironment();
		}

		/// <summary>
		/// With accurate transparency, transparent entities are drawn only while inside a block
		/// reference, because DrawEntitiesWithTransparency then draws that reference. Otherwise the
		/// result is the transparencyFound flag carried by drawParams, which is why this is checked
		/// after the opaque pass.
		/// </summary>
		private bool ShouldDrawTransparentEntities(DrawEntitiesParams drawParams)
		{
			if (AccurateTransparency && Entities.CurrentBlockReference == null)
			{
				return false;
			}
			return drawParams.transparencyFound;
		}

		/// <summary>
		/// Draws in hidden-lines mode. Wire attributes are chosen from the fill and wire color
		/// methods, and shadow, fill and outline callbacks are set by lighting and backface method.
		/// An opaque pass and a transparent pass follow, then optional dashed hidden edges.
		/// </summary>
		private void DrawHiddenLines(DrawSceneParams sceneParams, DisplayModeSettings settings, IList<Entity> entities, bool skipShadows)
		{
			DrawMaterialDelegate shadowCallback = null;
			ColoredWireAttributes attributes = null;
			DrawMaterialDelegate fillCallback = null;
			DrawMaterialDelegate outlineCallback = null;
			// Six combinations of polygon color method and wire color method each select an
			// attributes type. Only some of them are initialized with the default color, wire
			// color and layers here.
			switch (HiddenLines.ColorMethod)
			{
			case hiddenLinesColorMethodType.EntityColor:
				if (HiddenLines.WireColorMethod == edgeColorMethodType.EntityColor)
				{
					attributes = CreateGfxAttributes<OverrideColorAttributes>();
					attributes.Init(GetDefaultColor(), Layers);
				}
				else
				{
					attributes = CreateGfxAttributes<ColoredWireAttributes>();
					attributes.InitializeAttributes(GetDefaultColor(), GetHiddenLinesSettings().WireColor, Layers);
				}
				break;
			case hiddenLinesColorMethodType.EntityMaterial:
				if (HiddenLines.WireColorMethod == edgeColorMethodType.EntityColor)
				{
					attributes = CreateGfxAttributes<NamedOverrideAttributes>();
				}
				else
				{
					attributes = CreateGfxAttributes<NamedWireAttributes>();
					attributes.InitializeAttributes(GetDefaultColor(), GetHiddenLinesSettings().WireColor, Layers);
				}
				break;
			case hiddenLinesColorMethodType.SingleColor:
				if (HiddenLines.WireColorMethod == edgeColorMethodType.EntityColor)
				{
					attributes = CreateGfxAttributes<GfxAttributesEntityColor>();
					attributes.InitializeAttributes(HiddenLines.PolygonColor, GetDefaultColor(), Layers);
				}
				else
				{
					attributes = new GfxAttributesLineType(HiddenLines.PolygonColor, GetHiddenLinesSettings().WireColor, Layers);
				}
				break;
			}
			HiddenLinesShader = shaderType.StandardHitWithLineThickness;
			HiddenLinesDrawState.HiddenLinesDrawCallback lineIdCallBack = DrawHiddenLinesIds;
			// With lighting on, polygons get material shading through the shadow callback. For
			// EntityColor, shading and fill both use the entity color, and outlines always match
			// fill.
			if (HiddenLines.Lighting)
			{
				switch (GetHiddenLinesSettings().ColorMethod)
				{
				case hiddenLinesColorMethodType.SingleColor:
				case hiddenLinesColorMethodType.EntityMaterial:
					shadowCallback = (shaderParams, drawParams, nature, color, material, selected, selectionColor, insideSelection) =>
					{
						UpdateHiddenLinesCamera(drawParams.Viewport.Camera, selected);
						if (nature == entityNatureType.Polygon || nature == entityNatureType.RichPolygon)
						{
							renderContext.SetLighting(true);
							if (material != null)
							{
								if (selected)
								{
									// The selection material's diffuse is borrowed temporarily: it
									// is set to the selection color with the material's alpha,
									// applied, and restored at once, so the shared selection
									// material is not left changed.
									Color diffuse = drawParams.SelectionMaterial.Diffuse;
									drawParams.SelectionMaterial.Diffuse = Color.FromArgb(material.Diffuse.A, selectionColor);
									ApplyMaterial(renderContext, drawParams.SelectionMaterial, selected, drawParams);
									drawParams.SelectionMaterial.Diffuse = diffuse;
									if (insideSelection)
									{
										drawParams.InsideSelectionMaterial = drawParams.SelectionMaterial;
										drawParams.InsideMaterial = material;
										drawParams.ColorMode = colorType.Rendered;
									}
								}
								else
								{
									if (material.TextureImage != null)
									{
										renderContext.SetShader(shaderType.StandardSurfaceWithColorAndProxyMapping, shaderParams, false);
									}
									ApplyMaterial(renderContext, material, selected, drawParams);
								}
							}
						}
					};
					fillCallback = SetHiddenLinesEntityColor;
					break;
				case hiddenLinesColorMethodType.EntityColor:
					shadowCallback = SetHiddenLinesEntityColor;
					fillCallback = SetHiddenLinesEntityColor;
					break;
				}
				outlineCallback = fillCallback;
			}
			else if (GetBackfaceSettings().ColorMethod == backfaceColorMethodType.BackSurface)
			{
				if (GetHiddenLinesSettings().ColorMethod == hiddenLinesColorMethodType.EntityMaterial)
				{
					shadowCallback = SetBackSurfaceMaterial;
				}
				else
				{
					shadowCallback = SetBackSurfaceColor;
				}
				outlineCallback = shadowCallback;
				HiddenLinesShader = shaderType.StandardHit;
				fillCallback = SetHiddenLinesWireColor;
				lineIdCallBack = DrawHiddenLinesIdsBackSurface;
			}
			else
			{
				if (GetHiddenLinesSettings().ColorMethod == hiddenLinesColorMethodType.EntityMaterial)
				{
					shadowCallback = (shaderParams, drawParams, nature, color, material, selected, selectionColor, insideSelection) =>
					{
						UpdateHiddenLinesCamera(drawParams.Viewport.Camera, selected);
						// Textured, unselected materials switch to a texture-mapping shader, with
						// an alpha-map variant when the material has an alpha map. The wireframe
						// color is the diffuse, or the selection color with the diffuse alpha.
						if (!selected && material.TextureImage != null)
						{
							shaderType type = ((material.AlphaMapImage != null) ? shaderType.StandardSurfaceWithColorAndLightingMappingAndAlphaMapping : shaderType.StandardSurfaceWithColorAndLightingMapping);
							renderContext.SetShader(type, shaderParams, false);
							material.SetTexture(renderContext);
						}
						Color wireColor = ((!selected) ? material.Diffuse : Color.FromArgb(material.Diffuse.A, selectionColor));
						if (selected && insideSelection)
						{
							drawParams.InsideColor = material.Diffuse;
							drawParams.InsideSelectionColor = wireColor;
							drawParams.ColorMode = colorType.Wireframe;
						}
						drawParams.RenderContext.SetColorWireframe(wireColor, false);
					};
				}
				else
				{
					shadowCallback = SetHiddenLinesWireColor;
				}
				fillCallback = SetHiddenLinesEntityColor;
				outlineCallback = fillCallback;
			}
			// Resets the cached previous colors for hidden lines. The argument tells it whether
			// polygons use a single color.
			renderContext.InitializePreviousColorsHiddenLines(HiddenLines.ColorMethod == hiddenLinesColorMethodType.SingleColor);
			renderContext.SetState(depthStencilStateType.LessOrEqual);
			renderContext.SetLighting(HiddenLines.Lighting);
			// Either real lighting or back-surface coloring needs lit shaders, so both enable
			// Lighting on the shader parameters. Otherwise the unlit line-thickness shader is
			// used.
			if (HiddenLines.Lighting || GetBackfaceSettings().ColorMethod == backfaceColorMethodType.BackSurface)
			{
				HiddenLinesLightingShader = shaderType.StandardHit;
				if (sceneParams.ShaderParams != null)
				{
					sceneParams.ShaderParams.Lighting = true;
				}
			}
			else
			{
				HiddenLinesLightingShader = shaderType.StandardHitWithLineThickness;
				if (sceneParams.ShaderParams != null)
				{
					sceneParams.ShaderParams.Lighting = false;
				}
			}
			SetRasterizerState(settings, true);
			// Point and line size both follow the configured wire thickness scaled by the line
			// weight factor. For example, a thickness of 2 with a factor of 1.5 gives 3.
			float lineSize = (float)HiddenLines.WireThickness * sceneParams.LineWeightFactor;
			sceneParams.RenderContext.SetPointSize(lineSize, false, false);
			sceneParams.RenderContext.SetLineSize(lineSize, false, false);
			// The draw state uses a line weight factor of 1, because thickness was already applied
			// above. Only the EntityMaterial polygon method marks the pass as transparent.
			HiddenLinesDrawState drawState = new HiddenLinesDrawState(this, sceneParams.Viewport, 1f, (float)SelectionLineWeightScaleFactor, entities, attributes, false, sceneParams.Simplify, sceneParams.ShaderParams, false, new Identity(), sceneParams.SelectionStatus, sceneParams.PlanarReflections)
			{
				shadowPass = shadowCallback,
				outlinePass = outlineCallback,
				fillPass = fillCallback,
				shaderParams = sceneParams.ShaderParams,
				transparentFilter = lineIdCallBack,
				isTransparentPass = GetHiddenLinesSettings().ColorMethod == hiddenLinesColorMethodType.EntityMaterial
			};
			((RenderParams)(object)drawState.GfxParams).materials = GetMaterials();
			bool[] savedLights = null;
			// Back-surface coloring without lighting needs the same light-disabling setup as flat
			// mode. The saved flags are restored at the end.
			if (GetBackfaceSettings().ColorMethod == backfaceColorMethodType.BackSurface && !HiddenLines.Lighting)
			{
				PrepareMulticolorLighting(sceneParams.ShaderParams, ref savedLights);
			}
			IList<Entity> entList = drawState.entList;
			bool forceGray = drawState.GfxParams.ForceGray;
			// Same fast-navigation split as the flat path: selected entities first, then the
			// block's entities or an empty list.
			if (SimplifyOnFastZPR(sceneParams) && SelectedEntities != null)
			{
				if (HasBlockReferenceData())
				{
					drawState.GfxParams.ForceGray = true;
				}
				drawState.entList = SelectedEntities;
				PreRemoveJitteringForFastZPR(sceneParams.RenderContext);
				DrawHiddenLinesPass(drawState);
				PostRemoveJitteringForFastZPR(sceneParams.RenderContext);
				drawState.entList = entList;
				if (HasBlockReferenceData())
				{
					drawState.GfxParams.ForceGray = forceGray;
					drawState.entList = new List<Entity>(Blocks[Entities.Parents.Peek().BlockName].Entities);
				}
				else
				{
					drawState.entList = new List<Entity>();
				}
			}
			DrawHiddenLinesPass(drawState);
			drawState.entList = entList;
			if (!skipShadows)
			{
				sceneParams.Viewport.DrawGridElement(Grid.GridLayer.Shadows, sceneParams.PlanarReflections, GetControlHeight());
			}
			if (!renderContext.IsDrawingForDepth)
			{
				if (ShouldDrawTransparentEntities(drawState))
				{
					if (controlData.isHardwareAccelerated && GetBackfaceSettings().ColorMethod != backfaceColorMethodType.None)
					{
						// Hardware accelerated with a backface method: transparent entities use
						// the fast hidden-lines draw, and the material version applies only when
						// EntityMaterial is set and gray is not forced.
						drawState.onTransparentRendered = (renderParams, entity, wireAttributes) =>
						{
							if (HiddenLines.ColorMethod == hiddenLinesColorMethodType.EntityMaterial && !renderParams.ForceGray)
							{
								entity.DrawHiddenLinesMaterialFast(renderParams);
							}
							else
							{
								entity.DrawHiddenLinesFast(renderParams);
							}
						};
					}
					else
					{
						drawState.onTransparentRendered = DrawTransparentHiddenLines;
					}
					// For back-surface coloring without lighting, the transparent pass swaps in
					// the transparent back-surface setters, which are then assigned to the draw
					// state below.
					if (GetBackfaceSettings().ColorMethod == backfaceColorMethodType.BackSurface && !HiddenLines.Lighting)
					{
						renderContext.SetLighting(true);
						if (GetHiddenLinesSettings().ColorMethod == hiddenLinesColorMethodType.EntityMaterial)
						{
							shadowCallback = SetTransparentBackSurfaceMaterial;
						}
						else
						{
							shadowCallback = SetTransparentBackSurfaceColor;
						}
						HiddenLinesShader = shaderType.StandardHit;
						fillCallback = SetTransparentBackSurfaceColor;
					}
					drawState.shadowPass = shadowCallback;
					drawState.fillPass = fillCallback;
					if (SimplifyOnFastZPR(sceneParams) && SelectedEntities != null)
					{
						if (HasBlockReferenceData())
						{
							drawState.GfxParams.ForceGray = true;
						}
						drawState.entList = SelectedEntities;
						PreRemoveJitteringForFastZPR(sceneParams.RenderContext);
						DrawEntitiesWithTransparency(drawState, DrawTransparentHiddenLinesPass);
						PostRemoveJitteringForFastZPR(sceneParams.RenderContext);
						drawState.entList = entList;
						if (HasBlockReferenceData())
						{
							drawState.GfxParams.ForceGray = forceGray;
							drawState.entList = new List<Entity>(Blocks[Entities.Parents.Peek().BlockName].Entities);
						}
						else
						{
							drawState.entList = new List<Entity>();
						}
					}
					DrawEntitiesWithTransparency(drawState, DrawTransparentHiddenLinesPass);
					drawState.entList = entList;
				}
				// With accurate transparency and a non-single polygon color, the selection is
				// drawn separately in the draw state's selection color, with lighting enabled when
				// lit shaders are in use.
				if (AccurateTransparency && HiddenLines.ColorMethod != hiddenLinesColorMethodType.SingleColor)
				{
					if (HiddenLines.Lighting || GetBackfaceSettings().ColorMethod == backfaceColorMethodType.BackSurface)
					{
						renderContext.SetLighting(true);
					}
					DrawHiddenLinesSelection(sceneParams, drawState.GfxParams.SelectionColor);
				}
				// Dashed hidden lines. Without accurate transparency, a z-buffer-only pass with
				// blending off first writes depth for the transparent entities, so the edges
				// behind them count as hidden.
				if (HiddenLines.DashedHiddenLines)
				{
					if (!AccurateTransparency)
					{
						renderContext.SetState(blendStateType.AlphaDisabled);
						drawState.onTransparentRendered = DrawTransparentHiddenLines;
						drawState.GfxParams.LineWeightFactor = sceneParams.LineWeightFactor;
						drawState.GfxParams.SelectionLineWeightScaleFactor = (float)SelectionLineWeightScaleFactor;
						drawState.drawZBufferOnly = true;
						drawState.shadowPass = shadowCallback;
						drawState.fillPass = fillCallback;
						DrawTransparentHiddenLinesPass(drawState);
						renderContext.SetState(blendStateType.Opaque);
					}
					renderContext.SetLighting(false);
					// Edges that fail the normal depth test are drawn stippled with
					// GreaterEqualLessEqual. The edges are then redrawn solid with Less, so
					// visible edges appear continuous over their dashed copies.
					renderContext.SetState(depthStencilStateType.GreaterEqualLessEqual);
					bool drawSilhouettes = ShouldDrawSilhouettes(settings, sceneParams.Simplify);
					renderContext.SetLineStipple(3, HiddenLines.DashedHiddenLinesPattern, (CameraBase)sceneParams.Viewport.Camera);
					renderContext.EnableLineStipple(true);
					DrawEdgesAndInternalWires(sceneParams, settings, true);
					if (drawSilhouettes && !SimplifyOnFastZPR(sceneParams))
					{
						DrawSilhouettes2(sceneParams, settings, true);
					}
					renderContext.EnableLineStipple(false);
					renderContext.SetState(depthStencilStateType.Less);
					DrawEdgesAndInternalWires(sceneParams, settings, false);
					if (drawSilhouettes && !SimplifyOnFastZPR(sceneParams))
					{
						// Solid silhouettes are drawn with culling disabled.
						renderContext.SetState(rasterizerStateType.SolidCounterClockwiseNoCull);
						DrawSilhouettes2(sceneParams, settings, false);
					}
					renderContext.EnableLineStipple(false);
					renderContext.SetState(depthStencilStateType.LessOrEqual);
				}
			}
			// Restores lights only when PrepareMulticolorLighting saved them, then leaves the
			// rasterizer at solid, counter-clockwise, no cull.
			if (savedLights != null)
			{
				RestoreLightStatus(sceneParams.ShaderParams, savedLights);
			}
			renderContext.SetState(rasterizerStateType.SolidCounterClockwiseNoCull);
		}

		/// <summary>
		/// No always returns false. While simplifying, only Always draws silhouettes. Without
		/// simplification, any mode other than No draws them.
		/// </summary>
		private bool ShouldDrawSilhouettes(DisplayModeSettings settings, bool simplify)
		{
			return settings.SilhouettesDrawingMode != silhouettesDrawingType.No && (!simplify || settings.SilhouettesDrawingMode == silhouettesDrawingType.Always);
		}

		/// <summary>
		/// Builds frustum parameters from the viewport at viewportIndex (optionally including
		/// clipping planes) and computes visibility with the current Turbo setting.
		/// </summary>
		internal void ComputeEntitiesVisibility<T>(ComputeEntitiesVisibilityParams<T> visibilityParams, bool includeClipping) where T : Entity
		{
			FrustumParams frustumParams = new FrustumParams(GetViewports()[visibilityParams.viewportIndex].GetFrustumPlanes(includeClipping), this);
			ComputeEntitiesVisibility(visibilityParams, frustumParams, Turbo.Enabled);
		}

		/// <summary>
		/// Sets visibleInScene for each entity from its visibility in the viewport, plus a frustum
		/// test unless animating or the whole scene fits in the frustum. If UpdateFrustumVisibility
		/// returns false, no entity is touched.
		/// </summary>
		internal void ComputeEntitiesVisibility<T>(ComputeEntitiesVisibilityParams<T> visibilityParams, FrustumParams frustumParams, bool turbo) where T : Entity
		{
			if (!UpdateFrustumVisibility(visibilityParams, frustumParams))
			{
				return;
			}
			int count = visibilityParams.entities.Count;
			if (visibilityParams.animating || frustumParams.Frustum == null)
			{
				for (int i = 0; i < count; i++)
				{
					Entity entity = (Entity)visibilityParams.entities[i];
					entity.visibleInScene = entity.IsVisibleInViewport(visibilityParams.viewportIndex, LayerCollection, turbo);
				}
				return;
			}
			for (int j = 0; j < count; j++)
			{
				Entity entity2 = (Entity)visibilityParams.entities[j];
				entity2.visibleInScene = entity2.IsVisibleInViewport(visibilityParams.viewportIndex, LayerCollection, turbo) && entity2.IsInFrustum(frustumParams);
			}
		}

		/// <summary>
		/// Same as ComputeEntitiesVisibility, but visibility comes from layers and the
		/// attribute-reference mode instead of the per-viewport check.
		/// </summary>
		internal void ComputeEntitiesVisibilityByLayers<T>(ComputeEntitiesVisibilityParams<T> visibilityParams, bool includeClipping) where T : Entity
		{
			FrustumParams frustumParams = new FrustumParams(GetViewports()[visibilityParams.viewportIndex].GetFrustumPlanes(includeClipping), this);
			ComputeEntitiesVisibilityByLayers(visibilityParams, frustumParams);
		}

		internal void ComputeEntitiesVisibilityByLayers<T>(ComputeEntitiesVisibilityParams<T> visibilityParams, FrustumParams frustumParams) where T : Entity
		{
			if (!UpdateFrustumVisibility(visibilityParams, frustumParams))
			{
				return;
			}
			int count = visibilityParams.entities.Count;
			if (visibilityParams.animating || frustumParams.Frustum == null)
			{
				for (int i = 0; i < count; i++)
				{
					Entity entity = (Entity)visibilityParams.entities[i];
					entity.visibleInScene = entity.IsVisible(Layers, AttributeReferenceVisibilityMode);
				}
				return;
			}
			for (int j = 0; j < count; j++)
			{
				Entity entity2 = (Entity)visibilityParams.entities[j];
				entity2.visibleInScene = entity2.IsVisible(Layers, AttributeReferenceVisibilityMode) && entity2.IsInFrustum(frustumParams);
			}
		}

		/// <summary>
		/// Returns false only when not animating and there is no frustum. When all eight corners of
		/// the scene box (the overridden scene extents, or the entities' global min and max) are
		/// inside, Frustum is set to null so callers skip the per-entity frustum test.
		/// </summary>
		private bool UpdateFrustumVisibility<T>(ComputeEntitiesVisibilityParams<T> visibilityParams, FrustumParams frustumParams) where T : Entity
		{
			if (!visibilityParams.animating)
			{
				if (frustumParams.Frustum == null)
				{
					return false;
				}
				Point3D[] corners;
				if (SceneBounds.OverrideSceneExtents)
				{
					corners = Utility.GetBoundingBoxCorners(SceneBounds.Min, SceneBounds.Max);
				}
				else
				{
					Point3D entityGlobalMin = visibilityParams.entityGlobalMin;
					Point3D max = visibilityParams.entityGlobalMax;
					corners = Utility.GetBoundingBoxCorners(entityGlobalMin, max);
				}
				// Stops at the first corner outside the frustum. Frustum is cleared only when the
				// check reaches the eighth corner (index 7) without breaking.
				for (int i = 0; i < 8; i++)
				{
					if (!Utility.IsInFrustum(frustumParams.Frustum, corners[i], 0.0))
					{
						break;
					}
					if (i == 7)
					{
						frustumParams.Frustum = null;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Linear search comparing each viewport with ==. It returns the first matching index, or
		/// -1 when the viewport is not in the list.
		/// </summary>
		[DebuggerStepThrough]
		internal int IndexOfViewport(Viewport viewport)
		{
			for (int i = 0; i < viewports.Count; i++)
			{
				if (viewports[i] == viewport)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Vertices are picked only with the Vertex selection filter, only while a visible box
		/// action is active or while navigating after a visible selection action, and never during
		/// a z-buffer-only draw.
		/// </summary>
		private bool ShouldPickVertices(DrawSceneParams sceneParams)
		{
			selectionFilterType filter = GetSelectionFilter();
			if (filter != selectionFilterType.Vertex)
			{
				return false;
			}
			if (!IsVisibleBoxActionActive() && (!IsNavigating() || !IsVisibleSelectionAction(previousAction)))
			{
				return false;
			}
			bool zBufferOnly = sceneParams.ZBufferOnly;
			return !zBufferOnly;
		}
	}
}
