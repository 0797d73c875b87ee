/*
 * Renders realistic shadows, turns 3D mouse device input into camera moves, and exposes the
 * control's event wiring, licensing, product text and cursor helpers. For shadows,
 * PrepareShadowMaps sizes the maps and sets up the camera and lights, then CreateShadowMaps builds
 * one map per shadowing light through CreateShadowMapForLight; the render context calls back into
 * DrawForShadowMapCallback and DrawShadowEntities to draw opaque geometry into each map.
 * RenderShadowSplits then redraws the scene once per split through RenderSplitPass and
 * RenderShadowedLights, and RenderShadowPasses covers the multi-pass shader route. Throughout, the
 * shared renderContext, the inShadowPass flag and the display mode's EnvironmentMapping setting
 * are changed and then restored. For the 3D mouse, window messages reach the message handler
 * through WndProcMouse3D or PreFilterMessage, which raises Mouse3DMove, and OnMouse3DMove turns
 * the device vectors into zoom, pan, rotate or walk/fly steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using devDept.Diagnostic;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Mouse3D;
using devDept.Geometry;
using devDept.Graphics;
using Cursor = System.Windows.Input.Cursor;

namespace devDept.Eyeshot
{
	public abstract partial class Environment : EnvironmentBase
	{
		/// <summary>
		/// Draws the scene once per shadow pass reported by the render context, preparing the
		/// shaders for each pass. FirstPass is true only for pass 0. Environment mapping is turned
		/// off after every pass, so only the first pass draws with it, and the saved value is put
		/// back after the loop. With zero passes nothing is drawn, but the shadow state is still
		/// reset.
		/// </summary>
		private void RenderShadowPasses(DrawSceneParams parameters)
		{
			renderContext.ProcessLightAttributes(false, parameters.PlanarReflections);
			parameters.RenderContext.SetupPolygonOffset(true);
			renderContext.EnableShadowMap(0);
			int i, numberOfPasses;
			bool environmentMapping;
			Dictionary<shaderType, IShaderTechnique> standardShaders;
			int[] array;
			// Fills the pass count and the per-pass array that PrepareShadersForShadowPass later
			// reads by pass index.
			parameters.RenderContext.ComputeShaderShadowPasses(out numberOfPasses, out array);
			parameters.ShaderParams.FirstPass = true;
			parameters.ShaderParams.NumberOfPasses = numberOfPasses;
			environmentMapping = GetRenderedDisplayModeSettings().EnvironmentMapping;
			// With planar reflections the viewport supplies its own shader set in place of
			// StandardShaders.
			standardShaders = ((!parameters.PlanarReflections) ? StandardShaders : parameters.Viewport.pza());
			for (i = 0; i < numberOfPasses; i++)
			{
				// BlockRefTransform is only overwritten when a current transformation exists;
				// otherwise it keeps whatever value it already held.
				if (Entities.CurrentTransformation != null)
				{
					parameters.ShaderParams.BlockRefTransform = Entities.CurrentTransformation;
				}
				renderContext.PrepareShadersForShadowPass(i, array, standardShaders, parameters.ShaderParams);
				DrawEntitiesByDisplayMode(parameters, false, DrawPass.StandardPass, false);
				parameters.ShaderParams.FirstPass = false;
				GetRenderedDisplayModeSettings().EnvironmentMapping = false;
			}
			GetRenderedDisplayModeSettings().EnvironmentMapping = environmentMapping;
			ShadowMapData.DisableBlending(parameters.RenderContext);
			// Ends shadow mapping and re-applies each light's own Active flag after the passes.
			ResetShadowState(parameters.RenderContext);
		}

		/// <summary>
		/// Turns shadow mapping off and sets every light in ActiveLights back to its own Active
		/// flag. This undoes the per-light on/off switching done while drawing shadowed lights. It
		/// also resets the polygon offset and closes the current texture.
		/// </summary>
		private void ResetShadowState(RenderContextBase context)
		{
			context.DisableShadowMap();
			for (int i = 0; i < context.ActiveLights.Length; i++)
			{
				context.SetLightStatus(i, context.ActiveLights[i].Active);
			}
			context.SetupPolygonOffset(true);
			context.CloseTexture(true);
		}

		/// <summary>
		/// Redraws the scene once per shadow split. For directional lights, each iteration narrows
		/// the camera's near/far to the split's range and the depth range to the split's depth
		/// slice, then recomputes the projection before drawing. A spot light uses a single pass
		/// with depth range 0.001 to 1 and returns after the first iteration. On that path the
		/// flag, near/far and depth range restores after the loop do not run.
		/// </summary>
		private void RenderShadowSplits(DrawSceneParams parameters, DisplayModeSettings displayMode)
		{
			bool flag = GetRenderedDisplayModeSettings().ShowEdges || GetRenderedDisplayModeSettings().ShowInternalWires;
			ldd(false, flag);
			bool clear = true;
			Viewport viewport = parameters.Viewport;
			// Keeps the camera's full near and far so they can be restored once all splits are
			// drawn.
			double near = viewport.Camera.Near;
			double far = viewport.Camera.Far;
			for (int i = 0; i < renderContext.NumberOfSplits; i++)
			{
				viewport.Camera.useNearOfFirstShadowSplitForSelected = true;
				if (!renderContext.frustumData.SpotLight)
				{
					// Example with 3 splits: split 0 spans near to position(0), split 1 spans
					// position(0) to position(1), and split 2 spans position(1) to position(2).
					// The depth range uses depth(i) to depth(i+1), and the final reset reads
					// depth(NumberOfSplits), so the split depths hold NumberOfSplits + 1 values.
					viewport.Camera.ixy(i == 0 ? near : renderContext.GetShadowMapSplitPosition(i - 1));
					viewport.Camera.ixz(renderContext.GetShadowMapSplitPosition(i));
				}
				if (!renderContext.frustumData.SpotLight)
				{
					viewport.puy(renderContext.GetShadowMapSplitDepth(i), renderContext.GetShadowMapSplitDepth(i + 1));
				}
				else
				{
					viewport.puy(0.001f, 1f);
				}
				viewport.Camera.iye(parameters.ZoomRect, true, false, parameters.PlanarReflections, parameters.CameraEyePos, true);
				// Visibility is recomputed against each narrowed split frustum only when there are
				// several splits; with a single split this step is skipped.
				if (renderContext.NumberOfSplits > 1)
				{
					this.ComputeEntitiesVisibility<Entity>(GetComputeEntitiesVisibilityParams<Entity>(IndexOfViewport(parameters.Viewport), EntityList), parameters.PlanarReflections);
				}
				renderContext.ProcessLightAttributes(true, parameters.PlanarReflections);
				renderContext.UpdateConstantBufferPerFrame(null);
				// With AccurateTransparency the split is drawn as a StandardPass, otherwise as
				// BasicTransparency. Only the first split is drawn with clear set to true.
				RenderSplitPass(parameters, displayMode, clear, i, AccurateTransparency ? DrawPass.StandardPass : DrawPass.BasicTransparency);
				// RenderSplitPass sets inShadowPass to true before drawing the shadowed lights; it
				// is cleared here once the split is finished.
				inShadowPass = false;
				if (renderContext.frustumData.SpotLight)
				{
					return;
				}
			}
			// Restores the camera's full near/far and projection after the per-split narrowing.
			viewport.Camera.useNearOfFirstShadowSplitForSelected = false;
			viewport.Camera.ixy(near);
			viewport.Camera.ixz(far);
			viewport.Camera.iye(parameters.ZoomRect, true, false, parameters.PlanarReflections, parameters.CameraEyePos, true);
			// Leaves the depth range from 0.001 to the last split's far depth.
			viewport.puy(0.001f, renderContext.GetShadowMapSplitDepth(renderContext.NumberOfSplits));
		}

		/// <summary>
		/// Draws the split first with the Basic shader. The shader is pushed and popped, so the
		/// caller's shader comes back afterwards. It then sets inShadowPass and draws again for
		/// each shadowing light. When several lights cast shadows, environment mapping is turned
		/// off for that second draw and restored afterwards.
		/// </summary>
		private void RenderSplitPass(DrawSceneParams parameters, DisplayModeSettings displayMode, bool clear, int shadowSplit, DrawPass passType)
		{
			renderContext.PushShader();
			renderContext.SetShader(shaderType.Basic, null, false);
			DrawEntitiesByDisplayMode(parameters, clear, passType, true);
			renderContext.PopShader();
			inShadowPass = true;
			bool flag = false;
			if (RenderContextBase.MultipleLightsWithShadows)
			{
				flag = GetRenderedDisplayModeSettings().EnvironmentMapping;
				GetRenderedDisplayModeSettings().EnvironmentMapping = false;
			}
			RenderShadowedLights(parameters, shadowSplit, clear, passType);
			if (RenderContextBase.MultipleLightsWithShadows)
			{
				GetRenderedDisplayModeSettings().EnvironmentMapping = flag;
			}
		}

		/// <summary>
		/// Draws the rendered scene again for each light that is both Active and YieldShadow, under
		/// the FirstForShadows depth-stencil state, which is pushed and popped around the loop.
		/// With several shadowing lights, each one is switched on, drawn with its split's shadow
		/// map, and switched off. Otherwise only the first qualifying light is drawn and the loop
		/// breaks. Example: for lights [A shadowing, B inactive, C shadowing], multi-light mode
		/// draws A then C, and single mode draws A only.
		/// </summary>
		private void RenderShadowedLights(DrawSceneParams parameters, int shadowSplit, bool clear, DrawPass passType)
		{
			renderContext.PushDepthStencilState();
			renderContext.SetState(depthStencilStateType.FirstForShadows);
			renderContext.PrepareLightsForShadow(parameters.PlanarReflections);
			LightSettings[] activeLights = renderContext.ActiveLights;
			for (int i = 0; i < activeLights.Length; i++)
			{
				if (activeLights[i].Active && activeLights[i].YieldShadow)
				{
					if (RenderContextBase.MultipleLightsWithShadows)
					{
						renderContext.SetLightStatus(i, true);
					}
					renderContext.EnableShadowMapForSplitNoShaders(shadowSplit);
					DrawRenderedScene(parameters, clear, RenderedSettings, EntityList.baseList, passType, true);
					// The light is turned off after drawing in both modes; ResetShadowState later
					// re-applies each light's Active flag.
					renderContext.SetLightStatus(i, false);
					if (!RenderContextBase.MultipleLightsWithShadows)
					{
						break;
					}
				}
			}
			parameters.RenderContext.DisableShadowMap();
			renderContext.PopDepthStencilState();
		}

		private bool IsShadowMapEnabled()
		{
			// Realistic shadow maps need both render-context support and the Realistic shadow
			// mode; either one missing turns them off.
			return renderContext.SupportShadows && GetRenderedDisplayModeSettings().ShadowMode == shadowType.Realistic;
		}

		/// <summary>
		/// Resizes the shadow maps to the control size and the display mode's shadow quality. It
		/// then sets up the camera and lights with an empty zoom rectangle and a centered eye, and
		/// picks back-face culling, with white fill when back faces use a single color. Next it
		/// builds the shadow parameters from the entity list's transformed bounding box and creates
		/// the maps for this viewport. It ends by clearing depth-stencil.
		/// </summary>
		private void PrepareShadowMaps(Viewport viewport, bool perspective, ShaderParameters shaderParams)
		{
			bool flag = false;
			renderContext.ResizeShadowMaps(Size, GetRenderedDisplayModeSettings().RealisticShadowQuality, ref flag);
			SetupCameraAndLights(viewport, false, RectangleF.Empty, CameraEyePosType.Center, true);
			if (BackfaceSettings.ColorMethod == backfaceColorMethodType.SingleColor)
			{
				renderContext.SetState(rasterizerStateType.BackCullingWhiteFill);
			}
			else
			{
				renderContext.SetState(rasterizerStateType.BackCulling);
			}
			Geometry.Utility.GetBoundingBoxTransformed(null, EntityList.kmq, EntityList.kmr, out var min, out var max);
			DrawEntitiesShadowParams parameters = new DrawEntitiesShadowParams(this, viewport, Entities.knw(), min, max, perspective, shaderParams, renderContext.ActiveLights, renderContext.ShadersSupported, HasAnimationTimer(), selectionStatusType.Permanent);
			CreateShadowMaps(parameters, IndexOfViewport(viewport));
			renderContext.ClearDepthStencil(true, false, 0);
		}

		/// <summary>
		/// The render context draws the map for one light and calls DrawForShadowMapCallback. This
		/// viewport's visibility parameters and the shadow parameters travel together as the
		/// callback's untyped data object, and the callback casts them back. Returns the render
		/// context's success result.
		/// </summary>
		internal bool CreateShadowMapForLight(int viewportIndex, int lightIndex, bool first, DrawEntitiesShadowParams parameters)
		{
			return renderContext.CreateShadowMap(lightIndex, first, parameters.gfxShadowParams, clippingPlanes, renderContext.ActiveLights, DrawForShadowMapCallback, new EntityVisibilityShadowParams<Entity>
			{
				ComputeParams = GetComputeEntitiesVisibilityParams<Entity>(viewportIndex, EntityList),
				ShadowParams = parameters
			});
		}

		/// <summary>
		/// Initializes shadow data from the viewport's camera and view frame, then builds the maps.
		/// In single-light mode only the first shadow light gets a map; if none exists (a negative
		/// index), nothing is created and the method returns true. Otherwise every light with
		/// YieldShadow gets a map in array order, checked without its Active flag, and first is
		/// true only for the first one built. The first failure returns false, and later lights get
		/// no map.
		/// </summary>
		internal bool CreateShadowMaps(DrawEntitiesShadowParams parameters, int viewportIndex)
		{
			bool first = true;
			Viewport viewport = GetViewports()[viewportIndex];
			renderContext.InitShadowMapData(viewport.Camera, null, viewport.GetViewFrame());
			if (!RenderContextBase.MultipleLightsWithShadows)
			{
				int firstShadowLight = parameters.GetFirstShadowLight();
				if (firstShadowLight >= 0)
				{
					return CreateShadowMapForLight(viewportIndex, firstShadowLight, true, parameters);
				}
			}
			else
			{
				for (int i = 0; i < parameters.gfxShadowParams.activeLights.Length; i++)
				{
					if (parameters.gfxShadowParams.activeLights[i].YieldShadow)
					{
						if (!CreateShadowMapForLight(viewportIndex, i, first, parameters))
						{
							return false;
						}
						first = false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Called by the render context with the light's clipping planes. It recomputes entity
		/// visibility against that frustum, so only entities the light sees are drawn. It then
		/// starts from fresh layer-based attributes and an empty parent stack, as at the top level,
		/// and applies the shadow transformation to the model-view matrix before drawing.
		/// </summary>
		private bool DrawForShadowMapCallback(PlaneEquation[] clippingPlanes, object data)
		{
			EntityVisibilityShadowParams<Entity> visibilityParams = (EntityVisibilityShadowParams<Entity>)data;
			this.ComputeEntitiesVisibility<Entity>(visibilityParams.ComputeParams, new FrustumParams(clippingPlanes, this), false);
			DrawEntitiesShadowParams d = visibilityParams.ShadowParams;
			d.GfxParams.Attributes = new GfxAttributesRendered(Layers);
			d.GfxParams.Parents = new Stack<BlockReference>();
			renderContext.MultMatrixModelView(d.GfxParams.Transformation);
			return DrawShadowEntities(d);
		}

		/// <summary>
		/// Draws every visible entity whose RegenMode is RegenOk into the current shadow map. Block
		/// references recurse through DrawTrianglesForShadowMap, and their results are ANDed into
		/// the return value. Other entities are drawn only when their resolved material has diffuse
		/// alpha 255, so partly transparent entities cast no shadow here. An empty list returns
		/// true.
		/// </summary>
		internal bool DrawShadowEntities(DrawEntitiesShadowParams p)
		{
			// This attribute snapshot is assigned back before each entity, so one entity's
			// attributes never carry over to the next.
			GfxAttributesRendered gfxAttributesRendered = (GfxAttributesRendered)p.GfxParams.Attributes.Clone();
			Stopwatch stopwatch = null;
			bool result = true;
			if (p.simplify)
			{
				stopwatch = new Stopwatch();
				stopwatch.Start();
			}
			Stack<BlockReference> stack = GetParentBlockStack(p.GfxParams);
			for (int i = 0; i < p.entList.Count; i++)
			{
				Entity entity = p.entList[i];
				if (entity.IsVisibleAndInFrustum(stack, p.layers, AttributeReferenceVisibilityMode) && entity.RegenMode == regenType.RegenOk)
				{
					// Starts from the snapshot and then layers on this entity's own attributes,
					// its layer's and its materials.
					p.GfxParams.Attributes.Assign(gfxAttributesRendered);
					p.GfxParams.Attributes.ApplyEntityAttributes(entity, p.layers[entity.LayerName], p.GfxParams.materials);
					if (entity is BlockReference br)
					{
						result &= br.DrawTrianglesForShadowMap(p);
					}
					else if (((GfxAttributesRendered)p.GfxParams.Attributes).GetMaterialFor(Materials, p.defaultMaterial).Diffuse.A == 255)
					{
						entity.DrawForShadow(p.GfxParams);
					}
				}
			}
			if (p.simplify)
			{
				stopwatch.Stop();
			}
			return result;
		}

		[Category("Environment - Input Devices")]
		[Description("3D mouse settings.")]
		public Mouse3DSettings Mouse3D
		{
			get
			{
				return mouse3DConfig;
			}
			set
			{
				mouse3DConfig = value;
				mouse3DConfig.Parent = this;
			}
		}

		private bool HasDefaultMouse3DSettings()
		{
			// Compares the current settings with a fresh default set (speeds 1.0, 1.0, 1.0 and
			// true) through nhr.
			return Mouse3D.nhr(CreateDefaultMouse3DSettings());
		}

		private void ResetMouse3DSettings()
		{
			Mouse3D = CreateDefaultMouse3DSettings();
		}

		private static Mouse3DSettings CreateDefaultMouse3DSettings()
		{
			return new Mouse3DSettings(1.0, 1.0, 1.0, true);
		}

		/// <summary>
		/// Turns one 3D mouse event into a camera step on the active viewport; it does nothing when
		/// there are no viewports. The device's Y and Z axes are swapped, with the sign of the new
		/// Y flipped, for both translation and rotation. Turntable mode maps translation to zoom
		/// and pan and rotation to an orbit. Other modes feed translation and rotation into the
		/// camera's walk/fly steps with the navigation speed cut to a third.
		/// </summary>
		protected internal virtual void OnMouse3DMove(object sender, MoveEventArgs e)
		{
			if (GetViewports().Count != 0)
			{
				Vector3D vector3D = new Vector3D();
				Vector3D vector3D2 = new Vector3D();
				Viewport viewport = GetViewports()[GetActiveViewportIndex()];
				if (e.TranslationVector != null)
				{
					vector3D.X = e.TranslationVector.X;
					vector3D.Y = 0f - e.TranslationVector.Z;
					vector3D.Z = e.TranslationVector.Y;
				}
				if (e.RotationVector != null)
				{
					vector3D2.X = e.RotationVector.X;
					vector3D2.Y = 0f - e.RotationVector.Z;
					vector3D2.Z = e.RotationVector.Y;
				}
				bool flag = false;
				// A value of 3 is the dead zone shared by zoom, pan and rotation: magnitudes at or
				// below it are ignored.
				int num2 = 3;
				double num3 = 0.0;
				double num4 = 0.0;
				double num5 = 0.0;
				double num6 = 0.005;
				double dy = 0.033333333333333333;
				// Translation is scaled by 1/30, and Y is negated again. Example: a raw Z of 120
				// becomes 4, which passes the dead zone, while a raw Z of 90 becomes 3 and is
				// zeroed.
				vector3D.X *= dy;
				vector3D.Y *= 0.0 - dy;
				vector3D.Z *= 0.033333333333333333;
				if (Math.Abs(vector3D.Z) <= (double)num2)
				{
					vector3D.Z = 0.0;
				}
				// Rotation strength is the vector's length divided by 70. Example: a raw length of
				// 350 gives 5, which is above the dead zone.
				double length = vector3D2.Length * 0.014285714285714285;
				double num8;
				if (viewport.Navigation.Mode == Camera.navigationType.Turntable)
				{
					if (vector3D.Z != 0.0)
					{
						// Zoom steps use the truncated Z value, at a third of the configured zoom
						// speed.
						ZoomCamera((int)vector3D.Z, (double)Mouse3D.ZoomSpeed / 3.0, false);
						flag = true;
					}
					Point translation = new Point((int)vector3D.X, (int)vector3D.Y);
					if (Math.Abs(translation.X) <= num2)
					{
						translation.X = 0;
					}
					else
					{
						// Pan example: X of 5 with PanSpeed 1 gives (int)(5 / 1.25) = 4 pixels,
						// while X of 3 is zeroed by the dead zone.
						translation.X = (int)((double)translation.X * (double)Mouse3D.PanSpeed / 1.25);
					}
					if (Math.Abs(translation.Y) <= num2)
					{
						translation.Y = 0;
					}
					else
					{
						translation.Y = (int)((double)translation.Y * (double)Mouse3D.PanSpeed / 1.25);
					}
					if (translation.X != 0 || translation.Y != 0)
					{
						PanCamera(Point.Empty, translation, false);
						flag = true;
					}
					// The normalized rotation axis is mapped through the camera frame into a world
					// axis. The orbit angle is -length * RotateSpeed / 2; for a length of 5 and
					// speed 1 that gives -2.5.
					if (length > (double)num2)
					{
						vector3D2.Normalize();
						viewport.Camera.GetFrame(out var _, out var vector, out var vector2, out var vector3);
						Vector3D vector3D3 = vector * (0.0 - vector3D2.X) - vector2 * vector3D2.Y - vector3 * vector3D2.Z;
						vector3D3.Normalize();
						__n0e4568c34234c3129ca58ac9(vector3D3, (0.0 - length) * (double)Mouse3D.RotateSpeed / 2.0, false, false);
						flag = true;
					}
				}
				else
				{
					double num9 = num3;
					// Forward speed comes from the negated scaled Y translation, and sideways
					// speed from X.
					num8 = 0.0 - vector3D.Y;
					if (length > (double)num2)
					{
						if (viewport.Navigation.Mode == Camera.navigationType.Fly)
						{
							// In Fly mode, rotation about the device Y axis becomes sideways speed
							// (scaled by 100) and forward speed is zeroed. In other modes it
							// becomes a turn of Y * 0.005 * 0.5.
							vector3D.X = (0.0 - vector3D2.Y) * 100.0;
							num8 = 0.0;
							if (Math.Abs(num9) > Math.Abs(vector3D.X))
							{
								vector3D.X = 0.0;
							}
							else
							{
								num9 = 0.0;
							}
						}
						else
						{
							num4 = vector3D2.Y * num6 * 0.5;
						}
						// Rotations about X and Z become turns scaled by 0.005. They stay zero
						// unless the rotation passes the dead zone.
						num5 = vector3D2.X * num6;
						num9 = vector3D2.Z * num6;
					}
					Vector3D desiredSpeed = new Vector3D(vector3D.X, 0.0 - vector3D.Z, num8);
					double speed = viewport.Navigation.Speed;
					// The navigation speed is cut to a third only for these two camera calls and
					// restored right after them.
					viewport.Navigation.Speed /= 3.0;
					viewport.Camera.jbp(desiredSpeed, 1.0, viewport.Navigation);
					if (viewport.Navigation.Mode == Camera.navigationType.Fly)
					{
						// In Fly mode the turn comes from the camera's current sideways speed
						// divided by the reduced navigation speed.
						num4 = (0.0 - viewport.Camera.CurrentSpeed.X) / viewport.Navigation.Speed;
					}
					// Tiny turns are dropped: below 0.05 for the Z-derived turn and below 0.01 for
					// the other two.
					if (Math.Abs(num9) < 0.05)
					{
						num9 = 0.0;
					}
					if (Math.Abs(num4) < 0.01)
					{
						num4 = 0.0;
					}
					if (Math.Abs(num5) < 0.01)
					{
						num5 = 0.0;
					}
					viewport.Camera.jbv(this, viewport.Navigation, true, 1.0, desiredSpeed, num4, num5, num9);
					viewport.Navigation.Speed = speed;
					flag = true;
				}
				// The non-turntable path always reaches here with flag set. Turntable mode only
				// does so when a zoom, pan or rotation actually happened.
				if (flag)
				{
					RedrawCurrentView();
					IsRendering = true;
					Mouse3DReady = true;
					// When the idle timer is not running, the move is treated as the start of an
					// interaction: qaq gets the viewport center and lhd gets the active viewport.
					if (!mouseIdleTimer.Enabled)
					{
						viewport.qaq(this, viewport.Size.Width / 2, viewport.Size.Height / 2);
						lhd(GetActiveViewportIndex());
					}
					// Restarting the timer makes it measure the time since the last device move.
					mouseIdleTimer.Stop();
					mouseIdleTimer.Start();
				}
			}
		}

		protected internal virtual void OnMouse3DButtonUp(object sender, ButtonEventArgs e)
		{
		}

		protected internal virtual void OnMouse3DButtonDown(object sender, ButtonEventArgs e)
		{
		}

		[Category("Environment")]
		[Description("Occurs when a Mouse3D button is pressed.")]
		public event ButtonEventHandler Mouse3DButtonDown
		{
			// Lock-free add: combines the delegate and publishes it only if the field still holds
			// the value read, retrying when another thread changed it in between.
			add
			{
				ButtonEventHandler buttonEventHandler = buttonDownHandlers;
				ButtonEventHandler buttonEventHandler2;
				do
				{
					buttonEventHandler2 = buttonEventHandler;
					ButtonEventHandler value2 = (ButtonEventHandler)Delegate.Combine(buttonEventHandler2, value);
					buttonEventHandler = System.Threading.Interlocked.CompareExchange(ref buttonDownHandlers, value2, buttonEventHandler2);
				}
				while ((object)buttonEventHandler != buttonEventHandler2);
			}
			remove
			{
				ButtonEventHandler buttonEventHandler = buttonDownHandlers;
				ButtonEventHandler buttonEventHandler2;
				do
				{
					buttonEventHandler2 = buttonEventHandler;
					ButtonEventHandler value2 = (ButtonEventHandler)Delegate.Remove(buttonEventHandler2, value);
					buttonEventHandler = System.Threading.Interlocked.CompareExchange(ref buttonDownHandlers, value2, buttonEventHandler2);
				}
				while ((object)buttonEventHandler != buttonEventHandler2);
			}
		}

		[Description("Occurs when a Mouse3D button is released.")]
		[Category("Environment")]
		public event ButtonEventHandler Mouse3DButtonUp
		{
			// Same compare-and-swap loop, on buttonUpHandlers.
			add
			{
				ButtonEventHandler buttonEventHandler = buttonUpHandlers;
				ButtonEventHandler buttonEventHandler2;
				do
				{
					buttonEventHandler2 = buttonEventHandler;
					ButtonEventHandler value2 = (ButtonEventHandler)Delegate.Combine(buttonEventHandler2, value);
					buttonEventHandler = System.Threading.Interlocked.CompareExchange(ref buttonUpHandlers, value2, buttonEventHandler2);
				}
				while ((object)buttonEventHandler != buttonEventHandler2);
			}
			remove
			{
				ButtonEventHandler buttonEventHandler = buttonUpHandlers;
				ButtonEventHandler buttonEventHandler2;
				do
				{
					buttonEventHandler2 = buttonEventHandler;
					ButtonEventHandler value2 = (ButtonEventHandler)Delegate.Remove(buttonEventHandler2, value);
					buttonEventHandler = System.Threading.Interlocked.CompareExchange(ref buttonUpHandlers, value2, buttonEventHandler2);
				}
				while ((object)buttonEventHandler != buttonEventHandler2);
			}
		}

		[Description("Occurs when a Mouse3D movement operation is performed.")]
		[Category("Environment")]
		public event MoveEventHandler Mouse3DMove
		{
			// Same compare-and-swap loop, on mouse3DMoveHandler.
			add
			{
				MoveEventHandler moveEventHandler = mouse3DMoveHandler;
				MoveEventHandler moveEventHandler2;
				do
				{
					moveEventHandler2 = moveEventHandler;
					MoveEventHandler value2 = (MoveEventHandler)Delegate.Combine(moveEventHandler2, value);
					moveEventHandler = System.Threading.Interlocked.CompareExchange(ref mouse3DMoveHandler, value2, moveEventHandler2);
				}
				while ((object)moveEventHandler != moveEventHandler2);
			}
			remove
			{
				MoveEventHandler moveEventHandler = mouse3DMoveHandler;
				MoveEventHandler moveEventHandler2;
				do
				{
					moveEventHandler2 = moveEventHandler;
					MoveEventHandler value2 = (MoveEventHandler)Delegate.Remove(moveEventHandler2, value);
					moveEventHandler = System.Threading.Interlocked.CompareExchange(ref mouse3DMoveHandler, value2, moveEventHandler2);
				}
				while ((object)moveEventHandler != moveEventHandler2);
			}
		}

		/// <summary>
		/// The handler is built from the stored control handle, so SetParentHandle or
		/// SetControlHandle must have run first. The message filter is registered before hev is
		/// called, and the settings are bound to this environment through nhq only when they exist.
		/// </summary>
		private void InitializeMouse3D()
		{
			IntPtr handle = GetControlHandle();
			mouse3DSource = new Mouse3DMessageHandler(handle);
			AddMessageFilter();
			mouse3DSource.hev();
			if (Mouse3D != null)
			{
				Mouse3D.nhq(this);
			}
		}

		/// <summary>
		/// Removes the message filter and, only if a source was created, unsubscribes this class's
		/// own handlers. mouse3DSource itself stays assigned.
		/// </summary>
		private void ReleaseMouse3D()
		{
			RemoveMessageFilter();
			if (mouse3DSource != null)
			{
				Mouse3DMove -= OnMouse3DMove;
				Mouse3DButtonDown -= OnMouse3DButtonDown;
				Mouse3DButtonUp -= OnMouse3DButtonUp;
			}
		}

		/// <summary>
		/// Passes every message to the 3D mouse source when one exists. It always returns zero and
		/// never sets handled.
		/// </summary>
		public override IntPtr WndProcMouse3D(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (mouse3DSource != null)
			{
				mouse3DSource.hey(msg, lParam, this);
			}
			return IntPtr.Zero;
		}

		/// <summary>
		/// Invokes the subscribers with the message handler as sender; does nothing when there are
		/// none.
		/// </summary>
		internal void RaiseMouse3DMove(Mouse3DMessageHandler source, MoveEventArgs moveEventArgs)
		{
			if (mouse3DMoveHandler != null)
			{
				mouse3DMoveHandler(source, moveEventArgs);
			}
		}

		internal void RaiseMouse3DButtonDown(Mouse3DMessageHandler source, ButtonEventArgs buttonEventArgs)
		{
			if (buttonDownHandlers != null)
			{
				buttonDownHandlers(source, buttonEventArgs);
			}
		}

		internal void RaiseMouse3DButtonUp(Mouse3DMessageHandler source, ButtonEventArgs buttonEventArgs)
		{
			if (buttonUpHandlers != null)
			{
				buttonUpHandlers(source, buttonEventArgs);
			}
		}

		internal bool IsOpenGLRenderer()
		{
			return Renderer == rendererType.OpenGL;
		}

		private void NoOp()
		{
		}

		/// <summary>
		/// Disposing under AnimationLock keeps a concurrent stop and tick from disposing twice.
		/// Nulling the field makes repeated calls do nothing.
		/// </summary>
		private void DisposeDebuggerTimer()
		{
			lock (AnimationLock)
			{
				if (debuggerCheckTimer != null)
				{
					debuggerCheckTimer.Dispose();
					debuggerCheckTimer = null;
				}
			}
		}

		/// <summary>
		/// Timer callback. While mouse3DPollingStarted is set, a tick only clears it, so the check
		/// runs on the following tick. The check throws when the native remote-debugger query
		/// reports a debugger that the managed Debugger.IsAttached does not see. Otherwise it
		/// disposes the timer, so the check runs once.
		/// </summary>
		private void CheckDebuggerAttached(object state)
		{
			if (mouse3DPollingStarted)
			{
				mouse3DPollingStarted = false;
			}
			else
			{
				bool isDebuggerPresent = false;
				CheckRemoteDebuggerPresent(Process.GetCurrentProcess().Handle, ref isDebuggerPresent);
				if (!Debugger.IsAttached && isDebuggerPresent)
				{
					throw new InvalidProgramException(StringTable.cyu(1541965371));
				}
				DisposeDebuggerTimer();
			}
		}

		/// <summary>
		/// Creates the timer only if none exists. It fires immediately (due time 0) and then every
		/// 300000 to 600000 ms, a period chosen at random per timer. refreshPending makes that
		/// immediate first tick do nothing.
		/// </summary>
		private void StartLicenseTimer()
		{
			if (licenseCheckTimer == null)
			{
				refreshPending = true;
				licenseCheckTimer = new Timer(OnLicenseTimerTick, null, 0, new Random().Next(300000, 600000));
			}
		}

		private void StopLicenseTimer()
		{
			lock (AnimationLock)
			{
				if (licenseCheckTimer != null)
				{
					licenseCheckTimer.Dispose();
					licenseCheckTimer = null;
				}
			}
		}

		/// <summary>
		/// A tick with refreshPending set only clears the flag. Otherwise the timer is recreated
		/// with a new random period and the license check runs. Trace: start, immediate tick clears
		/// the flag, the next tick checks and restarts, the restart's immediate tick clears the
		/// flag, and so on. The check therefore runs once per random period.
		/// </summary>
		private void OnLicenseTimerTick(object state)
		{
			if (refreshPending)
			{
				refreshPending = false;
			}
			else
			{
				StopLicenseTimer();
				StartLicenseTimer();
				LicenseChecker.goo().bni(LicenseChecker.goq(), "", null);
			}
		}

		public override bool IsErrorInPaint()
		{
			return controlData.errorInPaint || isInitialized;
		}

		/// <summary>
		/// Stores the window handle used by InitializeMouse3D and logs it.
		/// </summary>
		public override void SetParentHandle(IntPtr hwnd)
		{
			SetControlHandle(hwnd);
			Logger.Instance.Info(InstanceId, string.Format(StringTable.cyu(1541965510), hwnd), new object[0]);
		}

		internal IntPtr GetControlHandle()
		{
			return controlData.controlHandle;
		}

		internal void SetControlHandle(IntPtr handle)
		{
			controlData.controlHandle = handle;
		}

		internal int GetControlHeight()
		{
			return Size.Height;
		}

		internal int GetControlWidth()
		{
			return Size.Width;
		}

		/// <summary>
		/// Restores the cursor only in the RegenOnly and RegenAndBoundingBox wait modes, the same
		/// modes in which SetWaitCursor changes it. The two calls are meant to be used as a pair.
		/// </summary>
		protected internal void RestoreCursor(CursorContainer prev)
		{
			waitCursorType waitCursor = WaitCursorMode2;
			if (waitCursor == waitCursorType.RegenOnly || waitCursor == waitCursorType.RegenAndBoundingBox)
			{
				RestoreCursor2(prev);
			}
		}

		protected internal CursorContainer SetWaitCursor()
		{
			CursorContainer result = SaveCursorState();
			waitCursorType waitCursor = WaitCursorMode2;
			if (waitCursor == waitCursorType.RegenOnly || waitCursor == waitCursorType.RegenAndBoundingBox)
			{
				// In the wait modes the container returned is the one from ApplyCursorType rather
				// than the saved state, and that is what RestoreCursor should receive.
				result = ApplyCursorType(cursorType.Wait);
			}
			return result;
		}

		public override bool PreFilterMessage(int msg, IntPtr lParam)
		{
			// Message 1025 is consumed: it triggers mhp and returns true. Every other message goes
			// to the 3D mouse source, if there is one, and is never consumed.
			if (msg == 1025)
			{
				EnvironmentBase.mhp(this);
				return true;
			}
			if (mouse3DSource == null)
			{
				return false;
			}
			mouse3DSource.hey(msg, lParam, this);
			return false;
		}

		private void NotifyLicenseChanged()
		{
			object[] args = new object[1];
			args[0] = this;
			// Passes this environment as the only argument, unlike the timer tick, which passes
			// null.
			LicenseChecker.goo().bni(LicenseChecker.goq(), "", args);
		}

		public bool HasLicense
		{
			get { return RenderEngine.GetValue(); }
		}

		public bool IsActivated
		{
			get { return activationCheck.GetValue(); }
		}

		public bool IsTrialExpired
		{
			get { return TertiaryRenderEngine.GetValue(); }
		}

		public string SerialNumber
		{
			get { return licenseInfo.GetString(); }
		}

		public string Username
		{
			get { return licenseKey; }
		}

		public string Organization
		{
			get { return licenseMessage; }
		}

		public int DaysRemaining
		{
			get { return frameCounter; }
		}

		public int DaysTotal
		{
			get { return redrawCounter; }
		}

		public void Activate(object sender, EventArgs e)
		{
			LicenseManager.dur();
			InvokeInternalMethod(null, null, null, false, false);
		}

		/// <summary>
		/// Shows the wait cursor, runs the first call with the final flag true, and then blocks the
		/// calling thread for 3 seconds. It then restores the previous cursor and runs a second
		/// call with the final flag false.
		/// </summary>
		public void Activate(object sender, EventArgs e, string name, string serialNumber, string organization = null)
		{
			Cursor overrideCursor = Mouse.OverrideCursor;
			Mouse.OverrideCursor = Cursors.Wait;
			LicenseManager.dur();
			InvokeInternalMethod(name, serialNumber, organization, true, true);
			LicenseManager.dur();
			Thread.Sleep(3000);
			Mouse.OverrideCursor = overrideCursor;
			InvokeInternalMethod(name, serialNumber, organization, true, false);
		}

		public void Deactivate(object sender, EventArgs e)
		{
			string product;
			string title;
			string company;
			System.Version version;
			string editionString;
			// The message box appears only when DisplayCache exists and dtz returns true; its
			// caption is the assembly title.
			if (DisplayCache != null && LicenseManager.dtz(DisplayCache, null, typeof(Environment), (LicenseRequest)null))
			{
				GetAssembly(out product, out title, out company, out version, out editionString);
				System.Windows.Forms.MessageBox.Show(StringTable.cyu(1541965649), title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
			}
		}

		/// <summary>
		/// Reads the version and the product, title and company attributes of the assembly that
		/// declares Environment. A missing attribute makes the cast yield null, and reading its
		/// property then throws. The edition comes from GetLicenseKey.
		/// </summary>
		public static Assembly GetAssembly(out string product, out string title, out string company, out System.Version version, out string edition)
		{
			Assembly result = Assembly.GetAssembly(typeof(Environment));
			AssemblyName name = result.GetName();

			version = name.Version;
			product = ((System.Reflection.AssemblyProductAttribute)System.Attribute.GetCustomAttribute(result, typeof(System.Reflection.AssemblyProductAttribute))).Product;
			title = ((System.Reflection.AssemblyTitleAttribute)System.Attribute.GetCustomAttribute(result, typeof(System.Reflection.AssemblyTitleAttribute))).Title;
			title = title.Replace(StringTable.cyu(1541965568), string.Empty);
			company = ((System.Reflection.AssemblyCompanyAttribute)System.Attribute.GetCustomAttribute(result, typeof(System.Reflection.AssemblyCompanyAttribute))).Company;

			edition = GetLicenseKey();
			return result;
		}

		internal static string GetProductSummary(out string company)
		{
			string product;
			string title;
			System.Version ver;
			string edition;
			GetAssembly(out product, out title, out company, out ver, out edition);
			int iVal = ver.Major;
			string major = iVal.ToString();
			// Joins product, edition and major version with the same separator; for version 12.3.4
			// the last part is "12".
			return product + StringTable.cyu(1542142306) + edition + StringTable.cyu(1542142306) + major;
		}

		internal static string GetAboutText(bool withCompany, bool withSuffix)
		{
			string title;
			string company;
			string edition;
			System.Version version;
			string product;
			GetAssembly(out product, out title, out company, out version, out edition);

			// Formats the trimmed title with the full version, adds the company only when asked
			// and non-empty, and adds the suffix only when asked.
			title = title.Replace(StringTable.cyu(1541965619), string.Empty);
			string text = string.Format(StringTable.cyu(1542152343), title, version);
			if (withCompany && !string.IsNullOrEmpty(company))
			{
				text = string.Format(StringTable.cyu(1541965602), text, company);
			}
			if (withSuffix)
			{
				text += StringTable.cyu(1541965777);
			}
			return text;
		}

		/// <summary>
		/// This method could block the UI thread.
		/// </summary>
		public string LicenseFileLocation(object sender, EventArgs e)
		{
			// Always shows the message box.
			return LicenseFileLocation(sender, e, true);
		}

		public string LicenseFileLocation(object sender, EventArgs e, bool showMessage)
		{
			string text = string.Empty;
			string product;
			string title;
			string company;
			System.Version version;
			string editionString;
			GetAssembly(out product, out title, out company, out version, out editionString);
			// Without DisplayCache the result is an empty string and no message is shown.
			if (DisplayCache != null)
			{
				text = DisplayCache.rxe().sgf();
				if (showMessage)
				{
					System.Windows.MessageBox.Show(text, title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
				}
			}
			return text;
		}

		public void DeleteLicenseFile(object sender, EventArgs e)
		{
			// Does nothing when DisplayCache is null.
			if (DisplayCache != null)
			{
				DisplayCache.rxe().shm(false, true);
			}
		}

		[Category("Environment")]
		[Description("Occurs when the scene bounding box has changed.")]
		public event BoundingBoxChangedHandler BoundingBoxChanged
		{
			add
			{
				BoundingBoxChangedHandler handler = boundingBoxChangedHandler;
				BoundingBoxChangedHandler handler2;
				do
				{
					handler2 = handler;
					BoundingBoxChangedHandler value2 = (BoundingBoxChangedHandler)Delegate.Combine(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref boundingBoxChangedHandler, value2, handler2);
				}
				while ((object)handler != handler2);
			}
			remove
			{
				BoundingBoxChangedHandler handler = boundingBoxChangedHandler;
				BoundingBoxChangedHandler handler2;
				do
				{
					handler2 = handler;
					BoundingBoxChangedHandler value2 = (BoundingBoxChangedHandler)Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref boundingBoxChangedHandler, value2, handler2);
				}
				while ((object)handler != handler2);
			}
		}

		internal void RaiseBoundingBoxChanged()
		{
			if (boundingBoxChangedHandler != null)
			{
				// Raised with this environment as the argument; does nothing when there are no
				// subscribers.
				boundingBoxChangedHandler(this);
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsHardwareAccelerated
		{
			get { return controlData.isHardwareAccelerated; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsAntiAliasingAvailable
		{
			get { return controlData.isFsaaAvailable; }
		}
	}
}
