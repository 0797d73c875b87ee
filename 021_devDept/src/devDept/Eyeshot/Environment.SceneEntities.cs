/*
 * Draws the scene in shaded, wireframe, backface-colored and hidden-line display modes, and sets
 * each entity's visible flag from its layer state and the viewport frustum. Each scene method
 * builds a draw-parameter object from DrawSceneParams, draws a first round, and draws a second,
 * alpha-blended round through DrawEntitiesWithDepthState when that first round recorded
 * transparency. When fast-ZPR simplification applies and SimplifiedEntities exists, every round
 * first draws the simplified list, then points entList at the edited block's entities or at an
 * empty list for the main call, and restores the original list afterwards. The visibility methods
 * call ClipFrustumToSceneBounds first, which drops the frustum test when the whole scene box lies
 * inside it. Light state saved by SaveAndEnableMulticolorLights must be handed back through
 * RestoreMulticolorLights before the method that saved it returns.
 */
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using devDept.Graphics;
using plane = devDept.Geometry.Plane;

namespace devDept.Eyeshot
{
	/// <summary>
	/// Common ancestor for Model and Layout.
	/// </summary>
	public abstract partial class Environment : EnvironmentBase
	{
		/// <summary>
		/// Draws the shaded mode in two rounds: DrawShadedWithTransparency draws everything and
		/// records transparencyFound, then, outside depth-only drawing and when
		/// HasTransparentEntities holds, DrawOpaqueShaded runs again under the blended depth state;
		/// the axis icon goes between the rounds unless animating.
		/// </summary>
		void DrawShadedScene(DrawSceneParams drawParams, DisplayModeSettings displayMode, bool ghosting, bool animating, GfxAttributesWire lineAttributes)
		{
			SetupDisplayMode(drawParams, displayMode, ghosting);
            
			var gfxParams = new DrawEntitiesSelectionParams(this, drawParams.Viewport, drawParams.LineWeightFactor, SelectionLineWeightScaleFactor, drawParams.Entities, lineAttributes, false, drawParams.Simplify, drawParams.ShaderParams, false, new Identity(), drawParams.SelectionStatus, drawParams.PlanarReflections);
			gfxParams.GfxParams.ColorMode = colorType.Shaded;
			gfxParams.GfxParams.Layers = Layers;
			gfxParams.smallParams = drawParams.SmallParams;

			var entList = gfxParams.entList;
			// Kept so the gray override forced on the simplified entities can be undone before the
			// edited block's own entities are drawn.
			var forceGrayTemp = gfxParams.GfxParams.ForceGray;

			// The simplified list is drawn first, bracketed by the jitter-removal calls;
			// afterwards the main call receives only the edited block's entities, or nothing, so
			// nothing drawn in simplified form is drawn a second time.
			if (SimplifyOnFastZPR(drawParams) && SimplifiedEntities != null)
			{
				// While a block reference is being edited (GetCurrentBlockRefsData is not empty),
				// the simplified entities are drawn with ForceGray on, and the block's own
				// entities drawn next get the saved ForceGray value back.
				if (HasActiveBlockReferences())
				{
					gfxParams.GfxParams.ForceGray = true;
				}

				gfxParams.entList = SimplifiedEntities;

				PreRemoveJitteringForFastZPR(drawParams, false);

				DrawShadedWithTransparency(gfxParams);

				// PostRemoveJitteringForFastZPR must follow every PreRemoveJitteringForFastZPR
				// call, with only the draw in between.
				PostRemoveJitteringForFastZPR(drawParams.RenderContext);

				gfxParams.entList = entList;

				if (HasActiveBlockReferences())
				{
					gfxParams.GfxParams.ForceGray = forceGrayTemp;
					// Relies on Parents holding an entry whose BlockName is a key of Blocks
					// whenever block references are active; the block's entities are copied into a
					// new list before being assigned.
					gfxParams.entList = new List<Entity>(Blocks[Parents.Peek().BlockName].Entities);
				}
				else
				{
					gfxParams.entList = new List<Entity>();
				}
			}

			// Without fast-ZPR this draws drawParams.Entities in full; with it, only the block
			// entities chosen above, or an empty list.
			DrawShadedWithTransparency(gfxParams);

			// restores gfxParams.entList
			gfxParams.entList = entList;

			if (!animating)
				drawParams.Viewport.ShowAxis(Grid.GridDrawMode.Axes, drawParams.PlanarReflections, GetHeight());

			if (!renderContext.IsDrawingForDepth && HasTransparentEntities(gfxParams))
			{
				// With hardware acceleration and backface coloring on, each entity goes through
				// its DrawFast path; in every other case DrawPlainEntity is used.
				if (ControlData.isHardwareAccelerated && Backface.ColorMethod != backfaceColorMethodType.Off)
					gfxParams.DrawState = (p, ent, attributes) => ent.DrawFast(p);
				else
					gfxParams.DrawState = DrawPlainEntity;

				// The simplified pass repeats here, passing true to the jitter-removal setup,
				// because the blended round draws the scene a second time.
				if (SimplifyOnFastZPR(drawParams) && SimplifiedEntities != null)
				{
					if (HasActiveBlockReferences())
					{
						gfxParams.GfxParams.ForceGray = true;
					}

					gfxParams.entList = SimplifiedEntities;

					PreRemoveJitteringForFastZPR(drawParams, true);

					DrawEntitiesWithDepthState(gfxParams, DrawOpaqueShaded);

					PostRemoveJitteringForFastZPR(gfxParams.GfxParams.RenderContext);

					gfxParams.entList = entList;

					if (HasActiveBlockReferences())
					{
						gfxParams.GfxParams.ForceGray = forceGrayTemp;
						gfxParams.entList = new List<Entity>(Blocks[Parents.Peek().BlockName].Entities);
					}
					else
					{
						gfxParams.entList = new List<Entity>();
					}
				}

				DrawEntitiesWithDepthState(gfxParams, DrawOpaqueShaded);

				// restores gfxParams.entList
				gfxParams.entList = entList;
			}
		}

		/// <summary>
		/// True while at least one block reference is open for editing.
		/// </summary>
		bool HasActiveBlockReferences() => GetCurrentBlockRefsData().Count > 0;

		/// <summary>
		/// Returns SimplifiedEntities only when fast-ZPR simplification applies, no block reference
		/// is being edited and the simplified list exists; otherwise returns entList unchanged.
		/// </summary>
		IList<Entity> SelectEntitiesForDraw(DrawSceneParams drawParams, IList<Entity> entList)
		{
			if (SimplifyOnFastZPR(drawParams) && GetCurrentBlockRefsData().Count == 0 && SimplifiedEntities != null)
				return SimplifiedEntities;
			return entList;
		}

		/// <summary>
		/// Draws the wireframe mode with lighting off: a first round through
		/// DrawWireframeWithTransparency, then, only when AccurateTransparency is off and
		/// transparency was found, a second round through DrawWireframeOpaque under z-buffered
		/// alpha blending.
		/// </summary>
		void DrawWireframeScene(DrawSceneParams drawParams, bool animating, GfxAttributesWire lineAttributes)
		{
			var gfxParams = new DrawWireframeParams(this, drawParams.Viewport, drawParams.LineWeightFactor, SelectionLineWeightScaleFactor, drawParams.Entities, lineAttributes, false, drawParams.Simplify, drawParams.ShaderParams, false, new Identity(), drawParams.SelectionStatus, drawParams.PlanarReflections);
			gfxParams.GfxParams.Layers = Layers;
			gfxParams.GfxParams.ColorMode = colorType.Wireframe;
			gfxParams.simplify = drawParams.Simplify;

			renderContext.SetLighting(false);
            
			var entList = gfxParams.entList;
			var forceGrayTemp = gfxParams.GfxParams.ForceGray;

			if (SimplifyOnFastZPR(drawParams) && SimplifiedEntities != null)
			{
				if (HasActiveBlockReferences())
				{
					gfxParams.GfxParams.ForceGray = true;
				}

				gfxParams.entList = SimplifiedEntities;

				PreRemoveJitteringForFastZPR(drawParams, false);

				DrawWireframeWithTransparency(gfxParams);

				PostRemoveJitteringForFastZPR(drawParams.RenderContext);

				gfxParams.entList = entList;

				if (HasActiveBlockReferences())
				{
					gfxParams.GfxParams.ForceGray = forceGrayTemp;
					gfxParams.entList = new List<Entity>(Blocks[Parents.Peek().BlockName].Entities);
				}
				else
				{
					gfxParams.entList = new List<Entity>();
				}
			}

			gfxParams.smallParams = drawParams.SmallParams;
			DrawWireframeWithTransparency(gfxParams);
			// restores gfxParams.entList
			gfxParams.entList = entList;

			// Unlike the shaded mode, HasTransparentEntities is not used here; a current block
			// reference does not enable this round when AccurateTransparency is on.
			if (!AccurateTransparency && gfxParams.transparencyFound)
			{
				// These states are set directly instead of pushed, so the round ends by setting
				// the default blend and depth states rather than whatever was active before.
				renderContext.SetState(depthStencilStateType.ZBufferEnabled_StencilDisabled);
				renderContext.SetState(blendStateType.AlphaBlending_Factor_InvSourceAlpha_1_BlendStateUpdate_Factor_InvSourceAlpha_0);

				if (SimplifyOnFastZPR(drawParams) && SimplifiedEntities != null)
				{
					if (HasActiveBlockReferences())
					{
						gfxParams.GfxParams.ForceGray = true;
					}

					gfxParams.entList = SimplifiedEntities;

					PreRemoveJitteringForFastZPR(drawParams, false);

					DrawWireframeOpaque(gfxParams);

					PostRemoveJitteringForFastZPR(drawParams.RenderContext);

					gfxParams.entList = entList;

					if (HasActiveBlockReferences())
					{
						gfxParams.GfxParams.ForceGray = forceGrayTemp;
						gfxParams.entList = new List<Entity>(Blocks[Parents.Peek().BlockName].Entities);
					}
					else
					{
						gfxParams.entList = new List<Entity>();
					}
				}

				DrawWireframeOpaque(gfxParams);
                 
				// restores gfxParams.entList
				gfxParams.entList = entList;

				renderContext.SetState(blendStateType.NoBlending_Factor_1_0_BlendStateUpdate_Factor_InvSourceAlpha_0);
				renderContext.SetState(depthStencilStateType.Default);
			}

			// The axis icon is drawn last in this mode, after any transparent round.
			if (!animating)
				drawParams.Viewport.ShowAxis(Grid.GridDrawMode.Axes, drawParams.PlanarReflections, GetHeight());
		}

		/// <summary>
		/// Draws the backface-colored mode: first the entities through DrawFlatEntities, then a
		/// blended round through DrawFlatWithCallback when transparency was found; the primitive
		/// drawer chosen from Backface.ColorMethod decides how faces are colored in each round.
		/// </summary>
		void DrawBackfacesScene<T>(DrawSceneParams drawParams, DisplayModeSettings displayMode, bool ghosting, bool animating, T lineAttributes) where T:GfxAttributesWire
		{
			renderContext.InitializePreviousColors();

			SetRasterizerState(displayMode, ghosting);

			// The list is chosen once here; when SelectEntitiesForDraw returns SimplifiedEntities,
			// the fast-ZPR branch below draws it and the main call then gets an empty list.
			var color = new DrawFlatParams(this, drawParams.Viewport, drawParams.LineWeightFactor, SelectionLineWeightScaleFactor, SelectEntitiesForDraw(drawParams, drawParams.Entities), lineAttributes, false, drawParams.Simplify, drawParams.ShaderParams, null, false, new Identity(), drawParams.SelectionStatus, drawParams.PlanarReflections);

			color.GfxParams.Layers = Layers;

			color.GfxParams.BackFaceColorMethod = Backface.ColorMethod;
			color.smallParams = drawParams.SmallParams;

			bool[] activeLightsTemp = null;

			// With the Color method, faces are lit only through multicolor ambient lighting with
			// every scene light switched off; with any other method lighting is turned off and the
			// wireframe primitive is used.
			if (Backface.ColorMethod ==  backfaceColorMethodType.Color)
			{
				SaveAndEnableMulticolorLights(drawParams.ShaderParams, ref activeLightsTemp);

				color.PrimitiveDrawer = ApplyShadedPrimitive;

			}
			else
			{
				renderContext.SetLighting(false);
				color.PrimitiveDrawer = ApplyWireframePrimitive;

				if (renderContext.ShadersSupported)
					color.GfxParams.ShaderParams.Lighting = false;
			}

			var entList = color.entList;
			var forceGrayTemp = color.GfxParams.ForceGray;

			if (SimplifyOnFastZPR(drawParams) && SimplifiedEntities != null)
			{
				if (HasActiveBlockReferences())
				{
					color.GfxParams.ForceGray = true;
				}

				color.entList = SimplifiedEntities;

				PreRemoveJitteringForFastZPR(drawParams, false);

				DrawFlatEntities(color);

				PostRemoveJitteringForFastZPR(drawParams.RenderContext);

				color.entList = entList;

				if (HasActiveBlockReferences())
				{
					color.GfxParams.ForceGray = forceGrayTemp;
					color.entList = new List<Entity>(Blocks[Parents.Peek().BlockName].Entities);
				}
				else
				{
					color.entList = new List<Entity>();
				}
			}

			DrawFlatEntities(color);
			// restores color.entList
			color.entList = entList;

			// The blended round switches to two-sided primitives for the Color method; for the
			// other methods it culls back faces and draws flat primitives.
			if (!renderContext.IsDrawingForDepth && HasTransparentEntities(color))
			{
				if (ControlData.isHardwareAccelerated && Backface.ColorMethod != backfaceColorMethodType.Off)
					color.LabelPass = DrawFlatFastEntity;
				else
					color.LabelPass = DrawFlatEntity;

				if (Backface.ColorMethod == backfaceColorMethodType.Color)
				{
					color.PrimitiveDrawer = ApplyTwoSidedPrimitive;
				}
				else
				{
					RasterizerState = rasterizerStateType.SolidCullOnBack;
					color.PrimitiveDrawer = ApplyFlatPrimitive;
				}

				if (SimplifyOnFastZPR(drawParams) && SimplifiedEntities != null)
				{
					if (HasActiveBlockReferences())
					{
						color.GfxParams.ForceGray = true;
					}

					color.entList = SimplifiedEntities;

					PreRemoveJitteringForFastZPR(drawParams, true);

					DrawEntitiesWithDepthState(color, DrawFlatWithCallback);

					PostRemoveJitteringForFastZPR(color.GfxParams.RenderContext);

					color.entList = entList;

					if (HasActiveBlockReferences())
					{
						color.GfxParams.ForceGray = forceGrayTemp;
						color.entList = new List<Entity>(Blocks[Parents.Peek().BlockName].Entities);
					}
					else
					{
						color.entList = new List<Entity>();
					}
				}

				DrawEntitiesWithDepthState(color, DrawFlatWithCallback);
				// restores color.entList
				color.entList = entList;
            }

			if (!animating)
				drawParams.Viewport.ShowAxis(Grid.GridDrawMode.Axes, drawParams.PlanarReflections, GetHeight());

			// activeLightsTemp is non-null only when SaveAndEnableMulticolorLights ran above, so
			// the lights are restored exactly once.
			if (activeLightsTemp != null)
				RestoreMulticolorLights(drawParams.ShaderParams, activeLightsTemp);
		}

		/// <summary>
		/// Undoes SaveAndEnableMulticolorLights: puts back the scene ambient color, ends multicolor
		/// drawing, and restores each light's Active flag and status from activeLightsTemp, which
		/// must have at least as many entries as ActiveLights.
		/// </summary>
		void RestoreMulticolorLights(ShaderParameters shaderParameters, bool[] activeLightsTemp)
		{
			renderContext.SetSceneAmbient(Geometry.Utility.ColorToFloatArray(SceneAmbientColor));

			renderContext.EndDrawMulticolorWithAmbientAndDiffuse(shaderParameters);

			for (int i = 0; i < renderContext.ActiveLights.Length; ++i)
			{
				renderContext.ActiveLights[i].Active = activeLightsTemp[i];
				renderContext.SetLightStatus(i, activeLightsTemp[i]);
			}
		}
        
		/// <summary>
		/// Turns lighting on while switching off every light, recording each light's previous
		/// Active flag in activeLightsTemp; then sets a white scene ambient and the backface color
		/// as back ambient material, and starts multicolor drawing.
		/// </summary>
		void SaveAndEnableMulticolorLights(ShaderParameters shaderParameters, ref bool[] activeLightsTemp)
		{
			renderContext.SetLighting(true);

			activeLightsTemp = new bool[renderContext.ActiveLights.Length];

			for (int i = 0; i < renderContext.ActiveLights.Length; ++i)
			{
				activeLightsTemp[i] = renderContext.ActiveLights[i].Active;
				renderContext.ActiveLights[i].Active = false;
				renderContext.SetLightStatus(i, false);
			}

			// With every light off and a white ambient, the usual ambient term (material ambient
			// times scene ambient) gives the back ambient material unchanged, e.g. Backface.Color
			// (200, 50, 50) stays (200, 50, 50).
			renderContext.SetSceneAmbient(new[] { 1f, 1f, 1f, 1f });
			renderContext.SetMaterialBackAmbient(Backface.Color, false);

			renderContext.BeginDrawMulticolorWithAmbientAndDiffuse(shaderParameters);

			if (shaderParameters != null)
			{
				shaderParameters.Lighting = true;

				// Parameters are passed only to instanced Phong shaders that are already compiled.
				if (((IShader)StandardShaders[shaderType.PhongInstancedAmbient]).IsCompiled)
					((IShader)StandardShaders[shaderType.PhongInstancedAmbient]).SetParameters(shaderParameters);

				if (((IShader)StandardShaders[shaderType.PhongInstancedDiffuse]).IsCompiled)
					((IShader)StandardShaders[shaderType.PhongInstancedDiffuse]).SetParameters(shaderParameters);

				renderContext.GetShaderAndEnable(shaderParameters);
				renderContext.UpdateConstantBufferPerFrame(shaderParameters);
			}
		}
        
		/// <summary>
		/// Scales red, green and blue by 0.8 and keeps alpha; casting to int truncates, so (A 255,
		/// R 200, G 100, B 5) becomes (255, 160, 80, 4).
		/// </summary>
		internal Color DarkenColor(Color baseColor)
		{
			return Color.FromArgb(baseColor.A, (int)(baseColor.R * 0.8), (int)(baseColor.G * 0.8), (int)(baseColor.B * 0.8));
		}

		#region Drawing Utility

		#region DrawEntities

		/// <summary>
		/// Runs drawCallback under z-buffered alpha blending with the previous depth and blend
		/// states pushed and popped around it; when a depth pass is active it calls drawCallback a
		/// second time with color writes off and drawZBufferOnly set, so only depth values are
		/// written, and then restores the flag.
		/// </summary>
		internal void DrawEntitiesWithDepthState<T>(T drawEntitiesParams, drawCallback<T> drawCallback) where T : DrawEntitiesParams
		{
			renderContext.PushDepthStencilState();
			renderContext.SetState(depthStencilStateType.ZBufferEnabled_StencilDisabled);

			renderContext.PushBlendState();
			renderContext.SetState(blendStateType.AlphaBlending_Factor_InvSourceAlpha_1_BlendStateUpdate_Factor_InvSourceAlpha_0);

			renderContext.ProcessClippingPlanesVisibility(clippingPlanes, true);

			// Back faces are culled with hardware acceleration or when backface coloring is off;
			// otherwise both sides are rasterized.
			if (ControlData.isHardwareAccelerated || BackfaceOptions.ColorMethod == backfaceColorMethodType.Off)
				renderContext.SetState(rasterizerStateType.SolidCullOnBack);
			else
				renderContext.SetState(rasterizerStateType.SolidNoCulling);

			IList<Entity> entListTemp = null;
			
			// With AccurateTransparency the list is replaced by a one-element array holding the
			// parent scene block reference on top of GetCurrentBlockRefsData, which must then not
			// be empty; the original list is put back right after the call.
			if (AccurateTransparency)
			{
				entListTemp = drawEntitiesParams.entList;
				drawEntitiesParams.entList = new Entity[] { GetCurrentBlockRefsData().Peek().ParentSceneBlockReference };
			}

			renderContext.UpdateConstantBufferPerFrame(null);

			drawCallback(drawEntitiesParams);

			if (AccurateTransparency)
			{
				drawEntitiesParams.entList = entListTemp;
			}

			// The rasterizer state is set to no culling rather than restored, since only depth and
			// blend states were pushed.
			renderContext.SetState(rasterizerStateType.SolidNoCulling);

			renderContext.PopBlendState();
			renderContext.PopDepthStencilState();

			if (IsDepthPass())
			{
				renderContext.SetColorMask(colorMaskFlags.None);
				bool zBufferOnly = drawEntitiesParams.drawZBufferOnly;
				drawEntitiesParams.drawZBufferOnly = true;

				drawCallback(drawEntitiesParams);
				drawEntitiesParams.drawZBufferOnly = zBufferOnly;

				renderContext.SetColorMask(colorMaskFlags.All);
			}
		}

		internal bool IsDepthPass()
		{
			return DepthPassActive;
		}

		internal void SetDepthPass(bool value)
		{
			DepthPassActive = value;
		}

		/// <summary>
		/// True when the last draw found transparency and either AccurateTransparency is off or a
		/// block reference is current; e.g. AccurateTransparency on with no current block reference
		/// gives false even if transparency was found.
		/// </summary>
		bool HasTransparentEntities(DrawEntitiesParams p) => (AccurateTransparency == false || CurrentBlockReference != null) && p.transparencyFound;

		#endregion

		#region DrawHiddenLinesScene

		/// <summary>
		/// Draws the hidden-line mode: chooses the opaque, line and silhouette shader callbacks and
		/// the transparent handler from HiddenLines.Lighting, Backface.ColorMethod and
		/// HiddenLines2.ColorMethod, draws the entities, then adds a blended round, an
		/// accurate-transparency pass and dashed hidden edges as the settings require.
		/// </summary>
		void DrawHiddenLinesScene(DrawSceneParams drawParams, DisplayModeSettings displayMode, IList<Entity> entities, bool animating)
		{
			DrawEntityShaderCallback opaqueCallback = null;
			DrawEntityShaderCallback lineCallback = null;
			DrawEntityShaderCallback silhouetteCallback = null;

			ColoredWireAttributes lineAttributes = GetHiddenLinesWireAttributes();

			CurrentShaderType = shaderType.NoLights;
			HiddenLinesDrawParams.HiddenLinesCallback transparentHandler = DrawEntityWithSelection;

			if (HiddenLines.Lighting)
			{
				// Color methods not listed in the switch leave opaqueCallback and
				// silhouetteCallback null, and so also lineCallback.
				switch (HiddenLines2.ColorMethod)
				{
					case hiddenLinesColorMethodType.SingleColor:
					case hiddenLinesColorMethodType.EntityMaterial:
						opaqueCallback = SetRenderedMaterial;
						silhouetteCallback = SetShadedColor;
						break;
					case hiddenLinesColorMethodType.EntityColor:
						opaqueCallback = SetShadedColor;
						silhouetteCallback = SetShadedColor;
						break;
				}

				lineCallback = silhouetteCallback;
			}
			else if (Backface.ColorMethod == backfaceColorMethodType.Color)
			{
				if (HiddenLines2.ColorMethod == hiddenLinesColorMethodType.EntityMaterial)
				{
					opaqueCallback = SetTexturedShaded;
				}
				else
				{
					// Sets the front ambient material to the entity color, or to the selection
					// color carrying the entity's alpha when selected; a selected entity drawn
					// from inside also records its inside colors and a matching color mode.
					opaqueCallback = (shaderParams, p, nature, color, material, selected, selectionColor, drawInside) =>
					{
						SetCameraSelection(p.Viewport.Camera, selected);

						// For example, a color with alpha 128 and a yellow selection color yields
						// yellow at alpha 128, so selection does not change transparency.
						var frontColor = selected ? Color.FromArgb(color.A, selectionColor) : color;

						renderContext.SetMaterialFrontAmbient(frontColor, false);

						if (selected && drawInside)
						{
							p.InsideColor = color;
							p.InsideSelectionColor = frontColor;
							p.ColorMode = colorType.ColorWireFrameSelected_ColorFrontMaterialAmbientNotSelected;
						}
					};
				}

				lineCallback = opaqueCallback;
				CurrentShaderType = shaderType.Phong;
				silhouetteCallback = ApplySelectionColors;
				transparentHandler = DrawShadedWithSelection;
			}
			else
			{
				if (HiddenLines2.ColorMethod == hiddenLinesColorMethodType.EntityMaterial)
					opaqueCallback = SetTexturedWireframe;
				else
					opaqueCallback = ApplySelectionColors;

				silhouetteCallback = SetShadedColor;
				lineCallback = silhouetteCallback;
			}

			renderContext.InitializePreviousColorsHiddenLines(HiddenLines.ColorMethod == hiddenLinesColorMethodType.SingleColor);
			renderContext.SetState(depthStencilStateType.Default);
			renderContext.SetLighting(HiddenLines.Lighting);

			if (HiddenLines.Lighting || Backface.ColorMethod == backfaceColorMethodType.Color)
			{
				LightingShaderType = shaderType.Phong;

				if (drawParams.ShaderParams != null)
					drawParams.ShaderParams.Lighting = true;
			}
			else
			{
				LightingShaderType = shaderType.NoLights;

				if (drawParams.ShaderParams != null)
					drawParams.ShaderParams.Lighting = false;
			}

			SetRasterizerState(displayMode, true);

			// A WireThickness of 2 with a LineWeightFactor of 1.5 gives 3 for both point and line
			// size; gfxParams is then created with a factor of 1f, and the dashed pass sets it
			// back to drawParams.LineWeightFactor.
			float lineSize = HiddenLines.WireThickness * drawParams.LineWeightFactor;
			drawParams.RenderContext.SetPointSize(lineSize, false, false);
			drawParams.RenderContext.SetLineSize(lineSize, false, false);

			var gfxParams = new HiddenLinesDrawParams(this, drawParams.Viewport, 1f, SelectionLineWeightScaleFactor, entities, lineAttributes, false, drawParams.Simplify, drawParams.ShaderParams, false, new Identity(), drawParams.SelectionStatus, drawParams.PlanarReflections);
			gfxParams.OpaqueShaderPass = opaqueCallback;
			gfxParams.LineShaderPass = lineCallback;
			gfxParams.SilhouetteShaderPass = silhouetteCallback;
			gfxParams.ShaderSettings = drawParams.ShaderParams;
			gfxParams.TransparentHandler = transparentHandler;
			// Transparency handling is only enabled when colors come from entity materials.
			gfxParams.HasTransparentEntities = HiddenLines2.ColorMethod == hiddenLinesColorMethodType.EntityMaterial;

			gfxParams.GfxParams.Layers = Layers;
			((RenderParams)gfxParams.GfxParams).materials = Materials2;

			bool[] activeLightsTemp = null;

			// Multicolor lighting is needed only for backface coloring without hidden-line
			// lighting; the saved lights are restored at the end of this method.
			if (Backface.ColorMethod == backfaceColorMethodType.Color && !HiddenLines.Lighting)
				SaveAndEnableMulticolorLights(drawParams.ShaderParams, ref activeLightsTemp);

			var entList = gfxParams.entList;
			var forceGrayTemp = gfxParams.GfxParams.ForceGray;

			if (SimplifyOnFastZPR(drawParams) && SimplifiedEntities != null)
			{
				if (HasActiveBlockReferences())
				{
					gfxParams.GfxParams.ForceGray = true;
				}

				gfxParams.entList = SimplifiedEntities;

				PreRemoveJitteringForFastZPR(drawParams, false);

				DrawHiddenLinesWithSelection(gfxParams);

				PostRemoveJitteringForFastZPR(drawParams.RenderContext);

				gfxParams.entList = entList;

				if (HasActiveBlockReferences())
				{
					gfxParams.GfxParams.ForceGray = forceGrayTemp;
					gfxParams.entList = new List<Entity>(Blocks[Parents.Peek().BlockName].Entities);
				}
				else
				{
					gfxParams.entList = new List<Entity>();
				}
			}

			gfxParams.smallParams = drawParams.SmallParams;
			DrawHiddenLinesWithSelection(gfxParams);
			// restores gfxParams.entList
			gfxParams.entList = entList;

			if (!animating)
				drawParams.Viewport.ShowAxis(Grid.GridDrawMode.Axes, drawParams.PlanarReflections, GetHeight());

			if (!renderContext.IsDrawingForDepth)
			{
				if (HasTransparentEntities(gfxParams))
				{
					if (ControlData.isHardwareAccelerated && Backface.ColorMethod != backfaceColorMethodType.Off)
						gfxParams.TransparentRenderCallback = DrawHiddenLinesFastEntity;
					else
						gfxParams.TransparentRenderCallback = DrawHiddenLinesEntity;

					// In the blended round with unlit backface coloring, lighting is switched on
					// and the callbacks are replaced by multicolor variants.
					if (Backface.ColorMethod == backfaceColorMethodType.Color && !HiddenLines.Lighting)
					{
						renderContext.SetLighting(true);

						if (HiddenLines2.ColorMethod == hiddenLinesColorMethodType.EntityMaterial)
						{
							opaqueCallback = (shaderParams, p, nature, color, material, selected, selectionColor, drawInside) =>
							{
								SetCameraSelection(p.Viewport.Camera, selected);

								// Unselected textured materials switch to the instanced ambient
								// shader, using the alpha-map variant when the material has an
								// alpha map image.
								if (!selected && material.TextureImage != null)
								{
									renderContext.SetShader(material.AlphaMapImage != null ? shaderType.PhongInstancedAmbientAlphaMap : shaderType.PhongInstancedAmbient, shaderParams, false);
									material.SetTexture(renderContext);
								}

								var diffuse = selected ? Color.FromArgb(material.Diffuse.A, selectionColor) : material.Diffuse;

								if (selected)
								{
									p.RenderContext.SetColorWireframe(diffuse, false);

									if (drawInside)
									{
										p.InsideSelectionColor = diffuse;
										p.InsideColor = material.Diffuse;
										p.ColorMode = colorType.ColorWireFrameSelected_ColorFrontMaterialAmbientDiffuse_ColorBackMaterialDiffuseNotSelected;
									}
								}
								else
								{
									p.RenderContext.SetMaterialFrontAmbientAndDiffuse(diffuse, false);
									p.RenderContext.SetMaterialBackDiffuse(diffuse, false);
								}
							};
						}
						else
						{
							opaqueCallback = SetMulticolorShaded;
						}

						CurrentShaderType = shaderType.Phong;
						silhouetteCallback = SetMulticolorShaded;
					}

					gfxParams.OpaqueShaderPass = opaqueCallback;
					gfxParams.SilhouetteShaderPass = silhouetteCallback;

					if (SimplifyOnFastZPR(drawParams) && SimplifiedEntities != null)
					{
						if (HasActiveBlockReferences())
						{
							gfxParams.GfxParams.ForceGray = true;
						}

						gfxParams.entList = SimplifiedEntities;

						PreRemoveJitteringForFastZPR(drawParams, true);

						DrawEntitiesWithDepthState(gfxParams, DrawWireEntities);

						PostRemoveJitteringForFastZPR(drawParams.RenderContext);

						gfxParams.entList = entList;

						if (HasActiveBlockReferences())
						{
							gfxParams.GfxParams.ForceGray = forceGrayTemp;
							gfxParams.entList = new List<Entity>(Blocks[Parents.Peek().BlockName].Entities);
						}
						else
						{
							gfxParams.entList = new List<Entity>();
						}
					}

					DrawEntitiesWithDepthState(gfxParams, DrawWireEntities);

					// restores gfxParams.entList
					gfxParams.entList = entList;
				}

				// With AccurateTransparency, transparent entities get their own pass unless a
				// single color is used for every entity.
				if (AccurateTransparency && HiddenLines.ColorMethod != hiddenLinesColorMethodType.SingleColor)
				{
					if (HiddenLines.Lighting || Backface.ColorMethod == backfaceColorMethodType.Color)
						renderContext.SetLighting(true);

					DrawTransparentHiddenLines(drawParams, gfxParams.GfxParams.SelectionColor);
				}

				if (HiddenLines.DashedHiddenLines)
				{
					// Without AccurateTransparency the depth buffer is first filled with color
					// writes disabled, so the edges below are tested against the faces.
					if (!AccurateTransparency)
					{
						renderContext.SetState(blendStateType.NoBlending_NoColorWrite);

						gfxParams.TransparentRenderCallback = DrawHiddenLinesEntity;
						gfxParams.GfxParams.LineWeightFactor = drawParams.LineWeightFactor;
						gfxParams.GfxParams.SelectionLineWeightScaleFactor = SelectionLineWeightScaleFactor;
						gfxParams.drawZBufferOnly = true;
						gfxParams.OpaqueShaderPass = opaqueCallback;
						gfxParams.SilhouetteShaderPass = silhouetteCallback;

						DrawWireEntities(gfxParams);

						renderContext.SetState(blendStateType.NoBlending_Factor_1_0_BlendStateUpdate_Factor_InvSourceAlpha_0);
					}

					renderContext.SetLighting(false);
					// DepthGreater lets through only edge fragments lying behind the stored depth,
					// so the stippled pattern marks the hidden edges.
					renderContext.SetState(depthStencilStateType.ZBufferEnabled_DepthGreater_StencilDisabled);

					bool silhouettes = HasSilhouettes(displayMode, drawParams.Simplify);

					renderContext.SetLineStipple(3, HiddenLines.DashedHiddenLinesPattern, drawParams.Viewport.Camera);
					renderContext.EnableLineStipple(true);

					DrawHiddenLinesEdges(drawParams, displayMode, true);

					// Silhouettes are skipped while fast-ZPR simplification is active.
					if (silhouettes && !SimplifyOnFastZPR(drawParams))
						DrawHiddenLinesSilhouettes(drawParams, displayMode, true);

					renderContext.EnableLineStipple(false);
					// The second edge pass uses less-or-equal depth with no stipple, so visible
					// edges are drawn solid on top.
					renderContext.SetState(depthStencilStateType.ZBufferEnabled_DepthLessEqual_StencilDisabled);

					DrawHiddenLinesEdges(drawParams, displayMode, false);

					if (silhouettes && !SimplifyOnFastZPR(drawParams))
					{
						renderContext.SetState(rasterizerStateType.SolidNoCullingNoOffset);
						DrawHiddenLinesSilhouettes(drawParams, displayMode, false);
					}

					renderContext.EnableLineStipple(false);
					renderContext.SetState(depthStencilStateType.Default);
				}
			}

			if (activeLightsTemp != null)
				RestoreMulticolorLights(drawParams.ShaderParams, activeLightsTemp);

			// The rasterizer ends in the no-culling, no-offset state whichever branches ran.
			renderContext.SetState(rasterizerStateType.SolidNoCullingNoOffset);
		}

		#endregion DrawHiddenLinesScene

		#region HasSilhouettes
		/// <summary>
		/// Off always gives false; otherwise true when not simplifying, and while simplifying only
		/// when the mode is Always.
		/// </summary>
		bool HasSilhouettes(DisplayModeSettings displayMode, bool simplify)
		{
			return displayMode.SilhouettesDrawingMode != silhouettesDrawingType.Off && (!simplify || displayMode.SilhouettesDrawingMode == silhouettesDrawingType.Always);
		}
		#endregion HasSilhouettes

		#region ComputeEntityVisibility

		/// <summary>
		/// Builds the frustum from the outer frustum of the viewport at p.viewportIndex in
		/// Viewports2 and passes Turbo.Enabled as zoomingAnimation.
		/// </summary>
		internal void UpdateFrustumVisibility<T>(ComputeEntitiesVisibilityParams<T> p, bool zoomFit) where T:Entity
		{
			var frustumParams = new FrustumParams(Viewports2[p.viewportIndex].GetOuterFrustum(zoomFit), this);

			UpdateFrustumVisibility(p, frustumParams, Turbo.Enabled);
		}

		internal void UpdateFrustumVisibility<T>(ComputeEntitiesVisibilityParams<T> p, FrustumParams frustumParams, bool zoomingAnimation) where T : Entity
		{
			// A false result means no frustum was given, and every visible flag keeps its previous
			// value.
			if (!ClipFrustumToSceneBounds(p, frustumParams))
				return;

			var entCount = p.entities.Count;

			// While animating, or when the whole scene box lies inside the frustum, only viewport
			// and layer visibility decide the flag.
			if (p.animating || frustumParams.Frustum == null)
			{
				for (int i = 0; i < entCount; i++)
				{
					var ent = (Entity)p.entities[i];
					ent.visible = ent.IsVisible(p.viewportIndex, LayerTable);
				}

				return;
			}

			for (int i = 0; i < entCount; i++)
			{
				var ent = (Entity)p.entities[i];
				ent.visible = ent.IsVisible(p.viewportIndex, LayerTable) && ent.IsInFrustum(frustumParams);
			}
		}

		/// <summary>
		/// Sets visible from the frustum test alone, without layer checks; without a frustum every
		/// entity becomes visible.
		/// </summary>
		internal void SetFrustumVisibility<T>(ComputeEntitiesVisibilityParams<T> p, FrustumParams frustumParams) where T : Entity
		{
			if (!ClipFrustumToSceneBounds(p, frustumParams))
				return;

			if (frustumParams.Frustum != null)
			{
				foreach (T item in p.entities)
				{
					var ent = (Entity)item;
					ent.visible = ent.IsInFrustum(frustumParams);
				}
			}
			else
			{
				foreach (T item in p.entities)
					item.visible = true;
			}
		}

		/// <summary>
		/// Marks every entity that a visible block reference returns from GetEntities(Blocks) as
		/// visible; hidden references and other entities leave any flag unchanged.
		/// </summary>
		void UpdateBlockReferenceVisibility(Entity entity)
		{
			if (entity.visible)
			{
				if (entity is BlockReference br)
				{
					foreach (var ent in br.GetEntities(Blocks))
						ent.visible = true;
				}
			}
		}
        #endregion ComputeEntityVisibility

        #region ComputeEntityIsVisible

        /// <summary>
        /// Same frustum setup as UpdateFrustumVisibility, but the result comes from the layer and
        /// attribute-reference visibility check.
        /// </summary>
        internal void UpdateVisibility<T>(ComputeEntitiesVisibilityParams<T> p, bool zoomFit) where T : Entity
		{
			var frustumParams = new FrustumParams(Viewports2[p.viewportIndex].GetOuterFrustum(zoomFit), this);

			UpdateVisibility(p, frustumParams);
		}

		[SuppressMessage("ReSharper", "ForCanBeConvertedToForeach")]
		internal void UpdateVisibility<T>(ComputeEntitiesVisibilityParams<T> p, FrustumParams frustumParams) where T : Entity
		{
			if (!ClipFrustumToSceneBounds(p, frustumParams))
				return;
			
			var entCount = p.entities.Count;

			if (p.animating || frustumParams.Frustum == null)
			{
				for (int i = 0; i < entCount; i++)
				{
					var ent = (Entity)p.entities[i];
					ent.visible = ent.IsVisible(new Stack<BlockReference>(), Layers, AttributeReferenceVisibilityMode);
				}

				return;
			}

			for (int i = 0; i < entCount; i++)
			{
				var ent = (Entity)p.entities[i];
				ent.visible = ent.IsVisible(new Stack<BlockReference>(), Layers, AttributeReferenceVisibilityMode) && ent.IsInFrustum(frustumParams);
			}
		}

		/// <summary>
		/// Returns false only when not animating and no frustum is given. Otherwise it tests the
		/// eight corners of the scene box (user extents when OverrideSceneExtents is set, else the
		/// entity extents) and sets the frustum to null when all lie inside, so callers skip the
		/// per-entity test; while animating it returns true and leaves the frustum unchanged.
		/// </summary>
		bool ClipFrustumToSceneBounds<T>(ComputeEntitiesVisibilityParams<T> p, FrustumParams frustumParams) where T : Entity
		{
			if (!p.animating)
			{
				// check if there is no need to compute the frustum
				if (frustumParams.Frustum == null)
					return false;

				Point3D[] corners;

				// checks if OverrideSceneExtents is set to true
				if (SceneBounds.OverrideSceneExtents)
				{
					// in this case I use the min and max coordinates of those set by the user
					corners = Geometry.Utility.GetBoundingBoxCorners(SceneBounds.Min, SceneBounds.Max);
				}
				else
				{
					// in this case I use the min and max coordinates of the model
					corners = Geometry.Utility.GetBoundingBoxCorners(p.entityGlobalMin, p.entityGlobalMax);
				}

				// The loop stops at the first corner outside; i reaches 7 only when corners 0 to 7
				// are all inside, e.g. corner 3 outside keeps the frustum.
				for (int i = 0; i < 8; i++)
				{
					if (Geometry.Utility.IsInFrustum(frustumParams.Frustum, corners[i]) == false)
						break;

					if (i == 7)
						frustumParams.Frustum = null;
				}
			}

			return true;
		}
		#endregion ComputeEntityIsVisible

		#endregion

		/// <summary>
		/// Linear search comparing with ==; returns -1 when the viewport is not in Viewports.
		/// </summary>
		[DebuggerStepThrough]
        internal int IndexOfViewport(Viewport viewport)
		{
			for (int i = 0; i < Viewports.Count; i++)
			{
				if (Viewports[i] == viewport)
					return i;
			}

			return -1;
		}

		/// <summary>
		/// True only with the vertex selection filter, in visible-only mode (or frozen while
		/// ActionMode2 is visible-only), and when p is not a z-buffer-only draw.
		/// </summary>
		bool IsVertexSelectionDraw(DrawSceneParams p)
		{
			if (GetSelectionFilterType() == selectionFilterType.Vertex)
			{
				if (IsVisibleOnlyMode() || (IsFrozen() && IsVisibleOnlyMode(ActionMode2)))
				{
					return !p.ZBufferOnly;
				}
			}
			
			return false;
		}
    }
}
