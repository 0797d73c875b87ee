using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Threading;
using System.ComponentModel;
using devDept.Graphics;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using System.Diagnostics;
using Application = System.Windows.Forms.Application;
using Control = System.Windows.Forms.Control;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;

namespace devDept.Eyeshot {
	public abstract partial class Environment : EnvironmentBase {

		/// <summary>
		/// XOR drawing makes the marks visible on any background and lets a second draw erase them.
		/// Each vertical line is inset 1/10 of the width and spans to 1/12 of the height from the
		/// edges. Horizontal lines do the opposite. For example, a 1200x600 viewport gives vertical
		/// lines at x = 120 and x = 1080.
		/// </summary>
		private void DrawFrameMarks(int width, int height) {
			renderContext.EnableXOR(true);
			renderContext.SetLineSize(1f, true, false);
			renderContext.DrawLines(new float[] {
				width/10, height/12, 0,
				width/10, height-height/12, 0,

				width-width/10, height/12, 0,
				width-width/10, height-height/12, 0,

				width/12, height/10, 0,
				width-width/12, height/10, 0,

				width/12, height-height/10, 0,
				width-width/12, height-height/10, 0,
			});
			renderContext.EnableXOR(false);
		}

		/// <summary>
		/// Method called by UpdateScene() to visualize non simplified entities.
		/// </summary>
		/// <param name="myParams"></param>
		/// <remarks>This method is virtual to be overridden, but typically you call the base implementation only and do not override it.</remarks>
		protected virtual void Draw3D(DrawSceneParams myParams) {
			// Shader update flags are reset each frame, so each shader's per-frame data is
			// uploaded once within this frame.
			if (myParams.RenderContext.Shaders != null) {
				foreach (var item in myParams.RenderContext.Shaders)
					item.Value.UpdatedInFrame = false;
			}

			// Initialize projection and modelview matrices.
			SetupCamera(myParams.Viewport, myParams.PlanarReflections, myParams.ZoomRect, myParams.CameraEyePos, false);

			#region Set Various ShaderParams Properties
			// Preparing  
			if (renderContext.ShadersSupported) {
				// Reflection passes use their own shader parameters and always prepare for render
				// and upload the per-frame constant buffer. The normal path prepares only in
				// Rendered mode.
				if (myParams.PlanarReflections) {
					myParams.ShaderParams = CreateReflectionShaderParameters(myParams);
					myParams.ShaderParams.PrepareForRender(renderContext, RenderedSettings2.EnvironmentMapping ? graphicsEnvironment : null);
					renderContext.GetShaderAndEnable(myParams.ShaderParams);
					renderContext.UpdateConstantBufferPerFrame(myParams.ShaderParams);
				}
				else {
					myParams.ShaderParams = CreateShaderParams(myParams);
					if (myParams.Viewport.DisplayMode == displayType.Rendered) {
						myParams.ShaderParams.PrepareForRender(myParams.RenderContext,
							RenderedSettings2.EnvironmentMapping ? graphicsEnvironment : null);
					}

					myParams.RenderContext.GetShaderAndEnable(myParams.ShaderParams);
				}

				renderContext.UpdateShaders(myParams.ShaderParams);
			}

			#endregion

			myParams.Viewport.SetRenderTarget();

			var camera = myParams.Viewport.Camera;

			// Sets FSAA
			if (ControlData.isFsaaAvailable)
				renderContext.EnableMultisample(ControlData.AntiAliasing);

			// Zoom-fit state on the camera is cleared before lights are set up for this frame.
			camera.ClearZoomFit(Camera.CameraMode.None);

			// Setup active lights for 3D visuazlization.
			myParams.Viewport.SetupLightsInSceneCreation(myParams.RenderContext, myParams.PlanarReflections,
				SceneBounds.Min, SceneBounds.Max,
				Entities.Count, GetHeight(), myParams.CameraEyePos);

			// Clipping planes are processed before the model view setup that the shadow depth map
			// uses.
			renderContext.ProcessClippingPlanes(clippingPlanes,false);
			myParams.Viewport.Camera.SetupModelView(true, myParams.PlanarReflections, myParams.CameraEyePos, false);

			// Draws Depth Map For Shadows
			if (!myParams.PlanarReflections && !myParams.ZBufferOnly && GetDisplayModeSettings(myParams.Viewport.DisplayMode).Mode == shadowType.Planar &&
				myParams.Entities.Count > 0 && HasDisplayModeViewports() && ExceedsFastZprThreshold() && !SimplifyOnFastZPR(myParams)) {
				// Clipping planes are disabled while the depth map is built, so clipped geometry
				// still casts shadows. Their previous state is restored right after.
				var clipStatus = UtilityEx.DisableClippingPlanesExcept(clippingPlanes, myParams.RenderContext, -1);

				lightingController.CreateDepthMap(myParams.RenderContext, orientation, GetDepthScale(),
					GetReflectionPlane(), null, SceneBounds.Min, SceneBounds.Max);

				UtilityEx.SetClippingPlanesActive(clippingPlanes, myParams.RenderContext, clipStatus);
			}

			// Pairs with the SetupModelView call above, returning to the camera matrices set by
			// SetupCamera.
			myParams.Viewport.Camera.RestoreModelView();


			// Drawing 3D entities
			if (EntityCache != null && myParams.Simplify) {
				SetFrustumVisibility(GetComputeEntitiesVisibilityParams(IndexOfViewport(myParams.Viewport), myParams.Entities),
					new FrustumParams(myParams.Viewport.GetClippingFrustum(myParams.PlanarReflections), this));
			}
			else {
				if (!SimplifyOnFastZPR(myParams)) {
					UpdateFrustumVisibility(GetComputeEntitiesVisibilityParams(IndexOfViewport(myParams.Viewport), myParams.Entities),
						new FrustumParams(myParams.Viewport.GetClippingFrustum(myParams.PlanarReflections), this), Turbo.Enabled);
				}
			}

			// This push is matched by the PopModelView after the overlay. SetTransformation below
			// changes the matrix only inside that scope.
			myParams.RenderContext.PushModelView();

			if (!myParams.PlanarReflections) {
				myParams.Viewport.SetTransformation(myParams.ViewFrame);
			}

			myParams.RenderContext.ClearDepthStencil(myParams.ClearDepthBuffer, false);

			DrawDisplayMode(myParams);

			// The shadowed path draws through DrawScene2. Otherwise light attributes are processed
			// and entities are drawn in a single normal pass.
			if (myParams.DoShadows && !SimplifyOnFastZPR(myParams))
				DrawScene2(myParams);
			else {
				renderContext.ProcessLightAttributes(false, myParams.PlanarReflections);
				DrawEntities(myParams, myParams.ZBufferOnly, DrawPassKind.Normal, false);
			}

			renderContext.CloseTexture(true);

			#region DrawSceneTransparent
			// Transparent entities are drawn after the opaques, with their own rasterizer state
			// and shader, and only in filled display modes and not while drawing for depth.
			if (AccurateTransparency) {
				if (myParams.Viewport.DisplayMode == displayType.Rendered ||
					myParams.Viewport.DisplayMode == displayType.Shaded ||
					myParams.Viewport.DisplayMode == displayType.Flat) {
					if (!renderContext.IsDrawingForDepth) {
						DisplayModeSettings displayModeSettings =
							GetDisplayModeSettings(myParams.Viewport.DisplayMode);

						renderContext.PushRasterizerState();

						SetRasterizerState(displayModeSettings, false);

						// Flat mode draws transparents unlit, to match how it draws opaques.
						if (myParams.Viewport.DisplayMode == displayType.Flat) {
							renderContext.SetLighting(false);
						}

						renderContext.PushShader();
						DrawSceneTransparent(myParams, SelectionColor);
						renderContext.PopShader();

						renderContext.PopRasterizerState();
					}
				}
			}
			#endregion

			// DrawScene4 is skipped both for reflection passes and under fast ZPR simplification.
			if (!SimplifyOnFastZPR(myParams)) {
				if (!myParams.PlanarReflections) {
					DrawScene4(myParams);
				}
			}

			myParams.Viewport.DoAfterDrawModel(Grid.GridDrawMode.Default, myParams.PlanarReflections, GetHeight());

			// Clip planes stay enabled during a reflection pass, so the following normal pass
			// still has them.
			if (!myParams.PlanarReflections) {
				renderContext.DisableClipPlanes();
			}

			#region 2DOverlay
			if (!myParams.PlanarReflections && GetBoundingBox().Visible) {
				renderContext.PushModelView();

				Point3D min = SceneBounds.Min;
				Point3D max = SceneBounds.Max;

				// The bounding box is drawn from the scene minimum, with the box extent as its
				// size, using the camera matrices directly.
				renderContext.SetMatrices(myParams.Viewport.Camera.ProjectionMatrix, myParams.Viewport.Camera.ModelViewMatrix);
				renderContext.TranslateMatrixModelView(min.X, min.Y, min.Z);
				GetBoundingBox().Draw(myParams.Viewport, myParams.RenderContext, myParams.DrawScale, Point3D.Origin, new Point3D(max.X - min.X, max.Y - min.Y, max.Z - min.Z));

				renderContext.PopModelView();
			}
			#endregion

			renderContext.PopModelView();

			// Multisampling is turned off again at the end, so later overlay drawing is not
			// antialiased.
			if (ControlData.IsAntiAliasingEnabled())
				renderContext.EnableMultisample(false);

			// Lighting is left off for whatever draws after the 3D scene.
			renderContext.SetLighting(false);
		}

		private bool HasShadowCastingLight() {
			for (int i = 0; i < lightSettings.Length; i++) {
				if (lightSettings[i].Active && lightSettings[i].YieldShadow)
					return true;
			}
			return false;
		}

		/// <summary>
		/// The list is copied before sorting, so the caller's list keeps its order. Shaded mode
		/// sorts by depth, and other modes sort by color.
		/// </summary>
		protected IList<Entity> SortEntitiesForTransparency(Viewport viewport, IList<Entity> ents) {
			IComparer<Entity> comp;
			if (viewport.DisplayMode == displayType.Shaded) {
				comp = new ShadedDepthComparer(viewport.Camera.Location, Layers, Materials2);
			}
			else {
				comp = new EntityColorComparer(viewport.Camera.Location, Layers, Materials2);
			}

			List<Entity> sortedEntities = new List<Entity>(ents);
			sortedEntities.Sort(comp);

			return sortedEntities;
		}

		private void SetupCamera(Viewport viewport, bool planarReflections, 
			RectangleF zoomRect, CameraEyePosType cameraEyePos, 
			bool overrideBlockRef = false) {
			// Both matrices are reset first, so no transform left over from a previous viewport or
			// pass leaks into the light setup.
			renderContext.SetMatrices(null, null);

			// it must come first to set the proper cLightDirWorld ( light->GetDirWorld())
			if (!planarReflections)
				SetupLights(true, false);

			// Camera projection
			viewport.Camera.SetupModelViewProjection(zoomRect, true, false, planarReflections, cameraEyePos: cameraEyePos);

			// Lights' processing takes place in model view space
			SetupLights(false, planarReflections);

			viewport.Camera.SetupModelView(true, planarReflections, cameraEyePos: cameraEyePos, overrideBlockRef: overrideBlockRef);
			// Sets the banding color (whole viewport).
			renderContext.SetSceneAmbient(Utility.ColorToFloatArray(SceneAmbientColor));
			
			// Globally set components that will be as a result of combination with texture colors.
			// Can be overridden later in the process with SetMaterialComponentsGlobal
			renderContext.ProcessMaterial();

			// Inside a block reference, normals are renormalized, since the block transform may
			// scale them. Otherwise normalization is turned off.
			if (CurrentBlockReference != null) {
				renderContext.NormalizeNormals(true);
			}
			else {
				renderContext.NormalizeNormals(false);
			}
		}

        internal bool HasDisplayModeViewports() {
            for (int i = 0; i < Viewports2.Count; i++) {
                if (Viewports2[i].DisplayMode != displayType.Wireframe)
                    return true;
            }
            return false;
        }

        internal bool ExceedsFastZprThreshold() {
            double index = 0;

            switch (orientation) {
                case orientationType.Top:
                    index = (SceneBounds.Max.Y - SceneBounds.Min.Y);
                    break;
                case orientationType.Axonometric:
                    index = (SceneBounds.Max.Z - SceneBounds.Min.Z);
                    break;
            }
            return ((index / Entities.BoxSize.Max) > viewCenterX);
        }

        private bool TryGetLightDirection(LightSettings light, bool stationary, bool planarReflections, out float[] lightDirBuffer, out float[] unitDirBuffer) {
            // A stationary light is resolved in the stationary pass for normal drawing, or in the
            // non-stationary pass when drawing planar reflections. A non-stationary light is
            // resolved only in the non-stationary pass. Each active light is therefore positioned
            // exactly once per SetupLights pair.
            if ((light.Stationary && ((stationary && !planarReflections) || (!stationary && planarReflections))) || (!light.Stationary && !stationary)) {
                // With reflections, the direction goes through the active camera's model view
                // matrix. Otherwise null is passed, and the current matrix state applies.
                light.GetLightDirection(planarReflections ? activeCamera.ModelViewMatrix : null, out lightDirBuffer, out unitDirBuffer);
                return true;
            }
            // Both out buffers are nulled on the skip path, so callers must check the return value
            // before using them.
            lightDirBuffer = unitDirBuffer = null;
            return false;
        }

        /// <summary>
        /// This method sets the values that depend on light directions for all active lights.
        /// </summary>
        /// <param name="stationary"></param>
        /// <param name="planarReflections"></param>
        internal void SetupLights(bool stationary, bool planarReflections) {
            LightSettings[] lights = renderContext.ActiveLights;
            for (int j = 0; j < lights.Length; j++) {
                LightSettings currentLight = lights[j];
                if (currentLight.Active && TryGetLightDirection(currentLight, stationary, planarReflections, out float[] lightDirBuffer, out float[] unitDirBuffer)) {
                    renderContext.SetLightPosition(j, currentLight.Type, lightDirBuffer, unitDirBuffer);
                }
            }
        }

        /// <summary>
        /// Method called by UpdateScene() to draw 3D entities that cast shadows.
        /// </summary>
        /// <param name="drawScale">Scale used to display Linear Dimensions in the wgl control.</param>
        /// <remarks>This method is virtual to be overridden, but typically you call the base implementation only and do not override it.</remarks>
        protected virtual void DrawShadow(float drawScale) { }

        /// <summary>
		/// Fills a buffer for double buffering.
		/// </summary>
		protected internal void PaintBackBuffer() {
			// A zero-sized control has nothing to paint, and drawing into it would fail.
			if (GetWidth() < 1 || GetHeight() < 1)
				return;

			if (IsErrorInPaint())
				return;

			if (renderContext != null)
				renderContext.MakeCurrent();

			// With the FPS display on, the whole scene is redrawn and the active viewport index is
			// restored afterwards, since redrawing may change it.
			if (isFpsVisible) {
				int prevActiveViewport = GetActiveViewportIndex();

				RedrawScene();
				SetActiveViewportIndex(prevActiveViewport);
			}
			else if (frameCount >= 0) {
				RedrawViewport(frameCount);
			}

			renderContext.BeginDraw();

			PaintBackBuffer2();

			// The overlay goes last, on top of the back buffer content, using the active viewport.
			DrawOverlayLayer(new DrawSceneParams(){
				DrawScale = 1,
				Viewport = GetActiveViewport(),
				DrawTransparent = true,
				DrawShadowPass = false,
				RenderContext = renderContext});
		}

		/// <summary>
		/// Swaps the scene in the back buffer with the one visible in the wgl.
		/// </summary>
		protected internal void SwapBuffers() {
			if (IsErrorInPaint())
				return;

			renderContext.SwapBuffers();
		}

		/// <summary>
		/// Draws visible 3D entities for the specific viewport.
		/// </summary>
		/// <remarks>This method is virtual to allow customization, but typically you call the base implementation and do not override it.</remarks>
		protected internal virtual void DrawViewport(DrawSceneParams myParams) {
			renderContext.SetLineSize(1, false, false);

			Viewport viewport = myParams.Viewport;
            GetCamera().BeginDraw();

            // by default no shaodow is used for block creating scene
            myParams.DoShadows = false;
			if (!myParams.ZBufferOnly)
				myParams.DoShadows = ShouldUseShadowMaps() && viewport.DisplayMode == displayType.Rendered && HasShadowCastingLight();

			viewport.SetClippingPlanes(0.001f, 1f);

			// The clipping planes are set before this early exit. Nothing is drawn for an empty
			// viewport.
			if (viewport.Size.Width < 1 || viewport.Size.Height < 1) {
				return;
			}

			myParams.ShaderParams = null;
			// An orthographic camera is repositioned for ortho before any matrices are built.
			if (viewport.Camera.ProjectionMode == projectionType.Orthographic) {
				viewport.Camera.SetPositionToOrtho();
			}

			#region Realistic Management

			if (!myParams.ZBufferOnly && myParams.DoShadows) {
				if (renderContext.ShadersSupported) {
					myParams.ShaderParams = CreateShaderParams(myParams);
				}

				// Realistic shadow maps are prepared before the background and scene are drawn,
				// because Draw3D samples them.
				if (GetDisplayMode() == displayType.Rendered && RenderedSettings2.ShadowMode == shadowType.Realistic && !SimplifyOnFastZPR(myParams)) {
					PrepareShadowMaps(viewport, myParams.Entities, myParams.Simplify, myParams.ShaderParams);
				}
			}

			#endregion

			if (!myParams.ZBufferOnly) {
				DrawViewportBackground(myParams);
			}

			// The depth buffer is cleared after the background, so background geometry does not
			// occlude the scene.
			renderContext.ClearDepthStencil(true, false);
            
            // here the actual 3D scene is drawn
			DrawStereoPasses(Draw3D, myParams);

			// The camera settings are marked clean after a full draw, so the next draw can tell
			// whether the camera changed.
			viewport.Camera.GetCameraSettings().Dirty = false;
			viewport.Camera.Pop();
		}

        protected virtual void DrawViewportBackground(DrawSceneParams data) {
			data.Viewport.DoBackground(data.RenderContext, GetHeight(), data.ZoomRect, false, 0, ParentBackColor(), false);

			if (data.Viewport.DisplayMode == displayType.Rendered) {
				// Reflections
				if (RenderedSettings2.PlanarReflections && RenderedSettings2.PlanarReflectionsIntensity > 0 &&
				    !data.HasDarkBackground() && renderContext.ReflectionsSupported) {
					renderContext.PushMatrices();

					if (!SimplifyOnFastZPR(data)) {
						renderContext.ClearDepthStencil(true, false);

						DrawStereoPasses(DrawPlanarReflections, data);
					}

					renderContext.PopMatrices();
				}
			}
		}

        internal void DrawStereoPasses(DrawSceneDelegate drawSceneFunction, DrawSceneParams myParams) {
            // Anaglyph stereo applies only to perspective cameras. The left eye writes red, and
            // the right eye clears depth and writes green and blue.
            if (myParams.Viewport.Camera.Anaglyph3D && myParams.Viewport.Camera.ProjectionMode == projectionType.Perspective) {
                // left eye
                BeginLeftEyePass();
                myParams.CameraEyePos = CameraEyePosType.Left;
                drawSceneFunction(myParams);

                // right eye
                BeginRightEyePass();
                myParams.CameraEyePos = CameraEyePosType.Right;
                drawSceneFunction(myParams);

                EndAnaglyphPass(myParams.Viewport.Camera);
            } else {
                // mono
                myParams.CameraEyePos = CameraEyePosType.Center;
                drawSceneFunction(myParams);
            }
            // The camera is popped after every stereo or mono sequence, so each draw leaves the
            // camera stack balanced.
            myParams.Viewport.Camera.Pop();
        }

        protected ShaderParameters CreateShaderParams(DrawSceneParams myParams) {
            return new ShaderParameters(renderContext, myParams.ViewFrame, myParams.Viewport.Camera,
            RenderedSettings2.ShadowMode, RenderedSettings2.RealisticShadowQuality, myParams.Viewport.Background,
            Backface, myParams.Viewport.DisplayMode == displayType.Rendered ? RenderedSettings2.EnvironmentMapping : false,
            myParams.DrawScale, myParams.ZoomRect, CurrentTransformation ?? new Identity());
        }

        /// <summary>
        /// Turns on/off rendering buffers using the color mask for particular color components
        /// to enable red/cyan anaglyph stereoscopic rendering.
        /// </summary>
        private void BeginLeftEyePass() {
            // Turns on red for left projection
            renderContext.SetColorMask(colorMaskFlags.Red | colorMaskFlags.Alpha);
        }

        private void BeginRightEyePass() {
            // Turns off red for right projection
            renderContext.ClearDepthStencil(true, false);
            renderContext.SetColorMask(colorMaskFlags.Green | colorMaskFlags.Blue | colorMaskFlags.Alpha);
        }

        private void EndAnaglyphPass(Camera camera) {
            // Full masking
            renderContext.SetColorMask(colorMaskFlags.Red | colorMaskFlags.Green | colorMaskFlags.Blue | colorMaskFlags.Alpha);
            // The camera matrices are recomputed after the eye offsets so that later drawing uses
            // the center view.
            camera.UpdateMatrices();
        }

        /// <summary>
        /// Returns how many stencil planes the viewport needs. Every mode needs one plane. Only
        /// Rendered mode adds planes for reflections and realistic shadows.
        /// </summary>
        private int GetShadowPassCount(Viewport viewport, out int nReflectionsStencilPlanes, out int nSeparatedPassesStencilPlanes) {
            nReflectionsStencilPlanes = nSeparatedPassesStencilPlanes = 0;

            int nRealtimePrintNeededStencilPlanes = 1;
            if (viewport.DisplayMode != displayType.Rendered)
                return nRealtimePrintNeededStencilPlanes;

            if (RenderedSettings2.PlanarReflections && RenderedSettings2.PlanarReflectionsIntensity > 0) {
                nReflectionsStencilPlanes = 1;
            }

            if (RenderedSettings2.ShadowMode == shadowType.Realistic && renderContext.SupportShadows) {
                int lightsCount = 0;

                for (int i = 0; i < lightSettings.Length; i++) {
                    if (lightSettings[i].Active && lightSettings[i].YieldShadow) {
                        lightsCount++;
                        // don't need to count the others as they are using few resources as the first light
                        if (!RenderContextBase.MultipleLightsWithShadows) {
                            break;
                        }
                    }
                }

                // if there is more than one shadow map it should multiple by the number of shadow maps used
                lightsCount *= renderContext.GetNumberOfShadowMapSplits(RenderedSettings2.RealisticShadowQuality, lightSettings);

                nRealtimePrintNeededStencilPlanes += lightsCount;

                // Without shaders, each shadow light needs separate passes, 2n-1 planes per pass
                // kind. With n = 3 that is 5 extra planes for separated passes and 5 more when
                // reflections are on.
                if (!renderContext.ShadersSupported && lightsCount > 0) {
                    if (RenderedSettings2.PlanarReflections) {
                        nReflectionsStencilPlanes += (lightsCount * 2) - 1;
                    }

                    nSeparatedPassesStencilPlanes += (lightsCount * 2) - 1;
                }
            }
            // Total is the base planes (1 + lightsCount) plus reflection planes plus
            // separated-pass planes. For example, 1 + 3 + 1 + 0 = 5 with shaders, 3 shadow lights
            // and reflections.
            return nRealtimePrintNeededStencilPlanes + nReflectionsStencilPlanes + nSeparatedPassesStencilPlanes;
        }

        /// <summary>
        /// Returns the name itself when unused. Otherwise it appends the first free integer
        /// starting from 0, so "Steel" becomes "Steel0", then "Steel1".
        /// </summary>
        internal string MakeUniqueMaterialName(string name) {
            Material material;
            if (!Materials.TryGetValue(name, out material))
                return name;

            int index = 0;
            while (Materials.TryGetValue(name + index.ToString(), out material)) {
                index++;
            }
            return name + index.ToString();
        }

        #region Public Members

        /// <summary>
        /// Gets or sets the manipulator used to graphically position the selected entities.
        /// </summary>
        [Category("Environment")]
        [Description("Gets or sets the manipulator used to graphically position the selected entities.")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ObjectManipulator Manipulator {
            get { return objectManipulator; }
            // The context is made current before the old manipulator is disposed, so its graphics
            // resources are released on the right context. The new value must not be null.
            set {
                if (renderContext != null)
                    renderContext.MakeCurrent();

                if (objectManipulator != null)
                    objectManipulator.Dispose();
                objectManipulator = value;
                objectManipulator.owner = this;
                objectManipulator.CheckAndFixDefaultLayerName(this);
                if (renderContext != null)
                    CompileUserInterfaceElements();

                UpdateEnvironment();
            }
        }

        /// <summary>
        /// Gets a thumbnail image of 3D visible entities.
        /// </summary>
        /// <param name="thumbnailSize">Size in pixels of the image.</param>
        /// <returns>A Bitmap object.</returns>
        public Bitmap GetThumbnail(int thumbnailSize) {
			SizeF scalingLevel = Utility.GetScalingLevel();

			// The control size is divided by the display scaling to get device-independent pixels,
			// then fitted into 512 on the long side before rendering.
			Size renderingSize = ScaleToFit( new Size((int)(Size.Width / scalingLevel.Width), (int)(Size.Height / scalingLevel.Height)), 512);

            double oldWidth = Width;
            double oldHeight = Height;
            // Size is read back after assignment because the control may adjust the requested
            // size. The bitmap must match the actual render size.
            Size = renderingSize;
            renderingSize = Size;

            isHardwareRendered = true;

            DrawSceneParams data = new DrawSceneParams() {
                DrawScale = 1,
                LineWeightFactor = 1,
                DrawOverlay = true,
                DrawShadowPass = true,
                DrawTransparent = false,
                DrawReflections = true,
                DrawAllUIElements = true,
                DrawOpaque = true,
                Entities = Entities,
                RenderContext = renderContext
            };

			Bitmap res = new Bitmap(renderingSize.Width, renderingSize.Height);
			// In order to have an image of a quality similar to the bitmap captured, it's necessary to use a 32bit surface. 
			BitmapData resData = res.LockBits(new Rectangle(0, 0, renderingSize.Width, renderingSize.Height), ImageLockMode.WriteOnly, data.Bpp == 4 ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb);

			DrawSceneIntoBitmap(data, 0, 0, renderingSize.Width, renderingSize.Height, resData, null, true, RenderScene);

			res.UnlockBits(resData);
			// The read-back rows arrive bottom-up, and a 180-degree rotation plus X flip is
			// equivalent to a vertical flip.
			res.RotateFlip(RotateFlipType.Rotate180FlipX);

			// The original size is restored and a resize is raised, so viewports and buffers
			// return to the on-screen dimensions.
			Width = oldWidth;
			Height = oldHeight;
			OnResize(new EventArgs());

			// The thumbnail is capped at 256 pixels on its long side, whatever the caller asks
			// for.
			if (thumbnailSize > 256)
				thumbnailSize = 256;

			Bitmap thumbnail = new Bitmap(res, ScaleToFit(this.Size, thumbnailSize));

			// The full-size render is disposed here. Only the scaled copy is returned, and the
			// caller owns it.
			res.Dispose();

			isHardwareRendered = false;

			return thumbnail;
		}

		/// <summary>
		/// Scales so the longer side becomes refSize and the aspect ratio is kept, truncating the
		/// other side. For example, 1000x600 with refSize 512 gives 512x307. A square goes to
		/// refSize x refSize through the else branch. A zero height divides by zero and yields an
		/// infinite or NaN aspect.
		/// </summary>
		internal static Size ScaleToFit(Size clientSize, int refSize) {
			int renderingWidth = clientSize.Width;
			int renderingHeight = clientSize.Height;
			double aspect = (double) renderingWidth / renderingHeight;

			if (renderingWidth > renderingHeight) {
				renderingWidth = refSize;
				renderingHeight = (int) (renderingWidth / aspect);
			}
			else {
				renderingHeight = refSize;
				renderingWidth = (int) (renderingHeight * aspect);
			}
			return new Size(renderingWidth, renderingHeight);
		}

		private Stack<BlockReference> GetFullParents(DrawParams drawParams) {
			return drawParams.FullParents;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public TurboSettings Turbo { get => turboOptions; set => turboOptions = value; }

		#region Printing Methods

		/// <summary>
		/// Gets or sets the name of the document to print. This name is used by the print document as well as the print status component (for example when spooled to a print queue).
		/// It also appears during print preview preparation.
		/// </summary>
		[Category("Environment - Printing")]
		[Description("Print document name. It also appears during print preview preparation.")]
		public string PrintDocumentName {
			get {
				return printDocument.DocumentName;
			}
			set {
				printDocument.DocumentName = value;
			}
		}
		private bool HasCustomDocumentName() {
		    return printDocument.DocumentName != StringResolver.Lookup(965888523);
		}
		private void ResetDocumentName() {
			printDocument.DocumentName = StringResolver.Lookup(965888523);
		}

		internal bool IsAnimating() {
			return regenerationTimer != null;
		}
            
		/// <summary>
		/// Gets a bitmap of a square form factor.
		/// </summary>
		/// <param name="bitmapSize"></param>
		/// <returns></returns>
		public Bitmap RenderToBitmap(Size bitmapSize) {
			return RenderToBitmap(bitmapSize, true);
		}

		/// <summary>
		/// Gets a bitmap of a square form factor.
		/// </summary>
		/// <param name="bitmapSize"></param>
		/// <param name="drawBackground"></param>
		/// <param name="hdwAcceleration"></param>
		/// <returns></returns>
		public Bitmap RenderToBitmap(Size bitmapSize, bool drawBackground, bool hdwAcceleration = true) {
			return RenderToBitmap(bitmapSize, 0, drawBackground, hdwAcceleration);
		}

		public Bitmap RenderToBitmap(Size bitmapSize, double lineWeightFactor, bool drawBackground, bool hdwAcceleration = true) {
			return GetActiveViewport().RenderToBitmap(bitmapSize, lineWeightFactor, drawBackground, hdwAcceleration);
		}

        internal void DrawTextureToViewport(TextureBase resultContent, Rectangle imageRect, bool drawBackground, bool hdwAcceleration, double lineWeightFactor) {
            GetActiveViewport().DrawToContext(resultContent, imageRect, lineWeightFactor, drawBackground, hdwAcceleration, false);
        }

        /// <summary>
        /// Gets a bitmap representing the visualization, restitutes only the wanted rectangle given in the view.<br />
        /// This method does not use GDI+.
        /// </summary>
        /// <param name="rectangle">The rectangle to be rendered in the screen.</param>
        /// <param name="bitmapSize">Bitmap resolution.</param>
        /// <param name="drawBackground"> </param>
        /// <param name="hdwAcceleration"> </param>
        /// <returns>A Bitmap object.</returns>
        public Bitmap RenderToBitmap(RectangleF rectangle, Size bitmapSize, bool drawBackground, bool hdwAcceleration) {
            return RenderToBitmap(rectangle, bitmapSize, 0, drawBackground, hdwAcceleration);
        }

        /// <summary>
        /// Gets a bitmap representing the visualization, restitutes only the wanted rectangle given in the view.<br />
        /// This method does not use GDI+.
        /// </summary>
        /// <param name="rectangle">The rectangle to be rendered in the screen.</param>
        /// <param name="bitmapSize">Bitmap resolution.</param>
        /// <param name="lineWeightFactor">Line weight factor.</param>
        /// <param name="drawBackground"> </param>
        /// <param name="hdwAcceleration"> </param>
        /// <returns>A Bitmap object.</returns>
        public Bitmap RenderToBitmap(RectangleF rectangle, Size bitmapSize, double lineWeightFactor, bool drawBackground, bool hdwAcceleration = true) {
            return GetActiveViewport().RenderToBitmap(rectangle, bitmapSize, lineWeightFactor, drawBackground, hdwAcceleration, false);
        }

		/// <summary>
		/// Gets a bitmap representing the visualization.<br />
		/// This method does not use GDI+.
		/// </summary>
		/// <param name="drawScaleFactor">Dimensions of linear elements scaling factor</param>
		/// <returns>A Bitmap object</returns>
		public Bitmap RenderToBitmap(double drawScaleFactor) {
			return RenderToBitmap(drawScaleFactor, true, true);
		}

		/// <summary>
		/// Gets a bitmap representing the visualization.<br />
		/// This method does not use GDI+.
		/// </summary>
		/// <param name="drawScaleFactor">Dimensions of linear elements scaling factor</param>
		/// <returns>A Bitmap object</returns>
		/// <param name="drawBackground"> </param>
		/// <param name="hdwAcceleration"> </param>
		public Bitmap RenderToBitmap(double drawScaleFactor, bool drawBackground, bool hdwAcceleration = true) {
			return RenderToBitmap(drawScaleFactor, 0, drawBackground, hdwAcceleration);
		}

		/// <summary>
		/// Gets a bitmap representing the visualization.<br />
		/// This method does not use GDI+.
		/// </summary>
		/// <param name="drawScaleFactor">Dimensions of linear elements scaling factor</param>
		/// <returns>A Bitmap object</returns>
		/// <param name="drawBackground"> </param>
		/// <param name="hdwAcceleration"> </param>
		public Bitmap RenderToBitmap(double drawScaleFactor, double lineWeightFactor, bool drawBackground, bool hdwAcceleration = true) {
			CheckViewports();
			return GetActiveViewport().RenderToBitmap(drawScaleFactor, lineWeightFactor, drawBackground, hdwAcceleration);
		}

		/// <summary>
		/// Gets a bitmap representing the visualization, restitutes the rectangle given in the view for any form factor image.<br />
		/// This method does not use GDI+.
		/// </summary>
		/// <param name="rectangle">The rectangle to be rendered in the screen</param>
		/// <param name="drawScaleFactor">Dimensions of linear elements scaling factor</param>
		/// <param name="drawBackground"> </param>
		/// <param name="hdwAcceleration"> </param>
		/// <returns>A Bitmap object</returns>
		public Bitmap RenderToBitmap(Rectangle rectangle, double drawScaleFactor, bool drawBackground, bool hdwAcceleration = true) {
			return RenderToBitmap(rectangle, drawScaleFactor, 0, drawBackground, hdwAcceleration);
		}

		/// <summary>
		/// Gets a bitmap representing the visualization, restitutes the rectangle given in the view for any form factor image.<br />
		/// This method does not use GDI+.
		/// </summary>
		/// <param name="rectangle">The rectangle to be rendered in the screen</param>
		/// <param name="drawScaleFactor">Dimensions of linear elements scaling factor</param>
		/// <returns>A Bitmap object</returns>
		/// <param name="drawBackground"> </param>
		/// <param name="hdwAcceleration"> </param>
		public Bitmap RenderToBitmap(Rectangle rectangle, double drawScaleFactor, double lineWeightFactor, bool drawBackground, bool hdwAcceleration = true) {
			return GetActiveViewport().RenderToBitmap((RectangleF) rectangle, drawScaleFactor, lineWeightFactor, drawBackground, hdwAcceleration);
		}

		/// <summary>
		/// Renders the scene and writes the OpenGL render buffer completely to a file of supported type (BMP, JPG, GIF, TIFF, or PNG).<br />
		/// This method does not use GDI+.
		/// </summary>
		/// <param name="drawScaleFactor">Dimensions of linear elements scaling factor</param>
		/// <param name="fileName">The location and the name of the file to write to</param>
		/// <param name="format">The file type</param>
		public void WriteToFileRaster(float drawScaleFactor, string fileName, ImageFormat format) {
			WriteToFileRaster(drawScaleFactor, fileName, format, true);
		}

		/// <summary>
		/// Renders the scene and writes the OpenGL render buffer completely to a file of supported type (BMP, JPG, GIF, TIFF, or PNG).<br />
		/// This method does not use GDI+.
		/// </summary>
		/// <param name="drawScaleFactor">Dimensions of linear elements scaling factor</param>
		/// <param name="fileName">The location and the name of the file to write to</param>
		/// <param name="format">The file type</param>
		/// <param name="drawBackground"> </param>
		/// <param name="hdwAcceleration"> </param>
		public void WriteToFileRaster(float drawScaleFactor, string fileName, ImageFormat format, bool drawBackground, bool hdwAcceleration = true) {
			WriteToFileRaster(drawScaleFactor, 0, fileName, format, drawBackground, hdwAcceleration);
		}

		/// <summary>
		/// Renders the scene and writes the OpenGL render buffer completely to a file of supported type (BMP, JPG, GIF, TIFF, or PNG).<br />
		/// This method does not use GDI+.
		/// </summary>
		/// <param name="drawScaleFactor">Dimensions of linear elements scaling factor</param>
		/// <param name="fileName">The location and the name of the file to write to</param>
		/// <param name="format">The file type</param>
		/// <param name="drawBackground"> </param>
		/// <param name="hdwAcceleration"> </param>
		public void WriteToFileRaster(float drawScaleFactor, double lineWeightFactor, string fileName, ImageFormat format, bool drawBackground, bool hdwAcceleration = true) {
			GetActiveViewport().WriteToFileRaster(this, drawScaleFactor, lineWeightFactor, fileName, format, drawBackground, hdwAcceleration, RenderScene);
		}

		/// <summary>
		/// Renders the scene and writes the PaperHiddenLinesView image completely to a file (DXF, HPGL, or PDF).
		/// </summary>
		/// <param name="fit"></param>
		/// <param name="fileName">The location and the name of the file to write to</param>
		public void WriteToFileVector(bool fit, string fileName) {
			CheckViewports();
			System.Drawing.Pen edgePen = new System.Drawing.Pen(System.Drawing.Color.Black, 3);
			System.Drawing.Pen profilePen = new System.Drawing.Pen(System.Drawing.Color.Black, 1);
			System.Drawing.Pen wirePen = new System.Drawing.Pen(System.Drawing.Color.Black, 1);
			HiddenLinesViewSettings hdlViewSettings = new HiddenLinesViewSettings(GetActiveViewport(), this, FrameTimeSeconds, fit, edgePen, profilePen, wirePen, false);
			HiddenLinesViewOnFile hdl = new HiddenLinesViewOnFile(hdlViewSettings, fileName);
			StartWork(hdl);
		}

        internal void StartAnimation() {
            if (regenerationTimer == null) {
                // The timer starts immediately and fires every animation interval. A second call
                // while running does nothing.
                regenerationTimer = new Timer(OnAnimationTimerTick, null, 0, GetAnimationInterval());
            }
        }

        internal bool HasAnimationTimer() {
            return regenerationTimer != null;
        }

        internal void StartAnimation(int animationInterval) {
            SetAnimationInterval(animationInterval);
            StartAnimation();
        }

        internal void StartAnimation(int animationInterval, int animationTicks) {
            // A positive tick count sets the last frame. Non-positive values keep the current
            // limit.
            if (animationTicks > 0) pageNumber = animationTicks;
            StartAnimation(animationInterval);
        }

        internal void StopAnimation(bool noLastRepaint) {
            // Stopping happens under the same lock as the tick, so a tick in progress finishes its
            // Animate calls before the timer is cleared.
            lock (userState) {
                if (regenerationTimer != null) { 
                    regenerationTimer.Dispose();
                    regenerationTimer = null;
                }

                // The frame limit is reset to -1 and the frame to 0, so a later start runs without
                // a limit from the beginning.
                pageNumber = -1;
                SetAnimationFrame(0);

                if (!noLastRepaint)
                    Invalidate();
            }
        }

        internal int GetAnimationStep() {
            return printOffsetX;
        }

        internal void SetAnimationStep(int value) {
            printOffsetX = value;
        }

        internal int GetAnimationInterval() {
            return printOffsetY;
        }

        internal void SetAnimationInterval(int value) {
            printOffsetY = value;
        }

        internal int GetAnimationFrame() {
            return printCopies;
        }

        internal void SetAnimationFrame(int value) {
            printCopies = value;
        }

        /// <summary>
        /// Overridable timer ticking method, for a finer management of elaboration in time
        /// </summary>
        /// <param name="stateInfo"></param>
        protected virtual void OnAnimationTimerTick(object stateInfo) {
            // The frame advances by the step first. When it passes a positive limit, the animation
            // stops and the final frame is not animated.
            SetAnimationFrame(GetAnimationFrame() + GetAnimationStep());
            if (pageNumber > 0 && GetAnimationFrame() > pageNumber) {
                StopAnimation(false);
                return;
            }
            
            //Normal behaviour
            lock (userState) {
                // The timer may have been stopped between the check above and taking the lock.
                if (regenerationTimer == null)
                    return;

                foreach (Block blk in Blocks) {
                    foreach (Entity entity in blk.Entities)
                        entity.Animate(GetAnimationFrame());
                }
                foreach (Block blk in GetBlockLibrary()) {
                    foreach (Entity entity in blk.Entities)
                        entity.Animate(GetAnimationFrame());
                }
            }
           
            // Timer callbacks run on a thread-pool thread, so the invalidate is marshalled to the
            // UI dispatcher.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(Invalidate));
            } else {
               Invalidate(); 
            }
        }

		/// <summary>
		/// Allows to define the new printer page settings for a PaperDocument or HiddenLinesView
		/// </summary>
		/// <param name="allowMargins">Specifies whether the user is allowed to change margins</param>
		/// <param name="showDialog">if the winform dialog box for page setup is shown or not</param>
		/// <param name="defaultMargins">the actual value of the margins, in percent of the paper size</param>
		/// <param name="paperSize">the paper size (ref: http://msdn.microsoft.com/en-us/library/system.drawing.printing.pagesettings.papersize.aspx )</param>
		/// <param name="landscape">Sets printing in landscape</param>
		/// <returns>true is settings have successfully changed.</returns>
		public bool PageSetup(bool allowMargins = false, bool showDialog = true, int? defaultMargins = null, PaperSize paperSize = null, bool? landscape = null) {

			if (paperSize != null) {
				printDocument.DefaultPageSettings.PaperSize = paperSize;
			}

			if (landscape != null) {
				printDocument.DefaultPageSettings.Landscape = (bool)landscape;
			}

			System.Windows.Forms.PageSetupDialog aDigPrinting = new System.Windows.Forms.PageSetupDialog();
			aDigPrinting.Document = printDocument;
			aDigPrinting.AllowMargins = allowMargins;
			// Preview mode is used exactly when margins are not editable.
			isPrintPreview = !allowMargins;

			System.Windows.Forms.DialogResult dialogRes;

			// The current margins are kept so a cancelled dialog can restore them.
			Margins _curr = aDigPrinting.Document.DefaultPageSettings.Margins;
			if (defaultMargins != null) {
				aDigPrinting.Document.DefaultPageSettings.Margins.Left =
					aDigPrinting.Document.DefaultPageSettings.Margins.Right =
						aDigPrinting.Document.DefaultPageSettings.Margins.Top =
							aDigPrinting.Document.DefaultPageSettings.Margins.Bottom =
								(int)defaultMargins;
			}

			if (showDialog) {
				dialogRes = aDigPrinting.ShowDialog();
			}
			else {
				aDigPrinting.Document.DefaultPageSettings.Margins = aDigPrinting.Document.DefaultPageSettings.Margins;
				dialogRes = System.Windows.Forms.DialogResult.OK;
			}

			if (dialogRes != System.Windows.Forms.DialogResult.OK) {
				aDigPrinting.Document.DefaultPageSettings.Margins = _curr;
			}
			else {
                // In metric regions, the dialog margins are converted from display units to tenths
                // of a millimeter.
                if (RegionInfo.CurrentRegion.IsMetric) {
					// we receive the margins made in display units and we need to convert them to 1/100 of millimeter
					aDigPrinting.Document.DefaultPageSettings.Margins = 
						System.Drawing.Printing.PrinterUnitConvert.Convert(
						aDigPrinting.Document.DefaultPageSettings.Margins, 
						System.Drawing.Printing.PrinterUnit.Display, 
						System.Drawing.Printing.PrinterUnit.TenthsOfAMillimeter);
				}
				printDocument = aDigPrinting.Document;
			}
			return (dialogRes == System.Windows.Forms.DialogResult.OK);
		}
		
		/// <summary>
		/// Allows to define the printer settings for a new work of a HiddenLinesView (i.e. paper size) before the Print() or PrintPreview() method is called next time.
		/// </summary>
		/// <param name="printerSettings">The printer settings</param>
		/// <param name="showDialog">if the winform dialog box for page setup is shown or not</param>
		public void SetPrinterSettings(System.Drawing.Printing.PrinterSettings printerSettings, bool showDialog = true) {
			printDocument.PrinterSettings = printerSettings;
			isPaperViewEnabled = showDialog;
		}

        internal virtual void DrawHiddenLinesOnPaper(Size size, bool showDialog, bool blackAndWhiteSettings) {
            CheckViewports();
            HiddenLinesView hdl;
		    if (showDialog) {
				hdl = new HiddenLinesViewOnPaperPreview(new HiddenLinesViewSettings(GetActiveViewport(), this, FrameTimeSeconds, blackAndWhiteSettings), size);
			}
		    else {
		        hdl = new HiddenLinesViewOnPaper(new HiddenLinesViewSettings(GetActiveViewport(), this, FrameTimeSeconds, blackAndWhiteSettings));
		    }
		    StartWork(hdl);
		}

        //Start the print job.
        private void PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs printPageArgs) {
			Rectangle printableAreaTotal = GetPrintBounds(printPageArgs, printDocument.PrintController.IsPreview);

            // Check if the document have some printable area
            // On a small GDI+ bug around printing zero sized area around:
            // http://stackoverflow.com/questions/17538935/exception-while-printing-when-printablearea-width-or-height-is-0
            // http://social.msdn.microsoft.com/Forums/en/winforms/thread/238300b5-9412-46d2-809c-5451bc365c05
            RectangleF printableArea;
            // A printable area with zero size breaks GDI+ printing. The code falls back to the
            // margin bounds and throws when both are empty.
            if (printDocument.DefaultPageSettings.PrintableArea.Width > 0 && printDocument.DefaultPageSettings.PrintableArea.Height > 0) {
                if (isPrintPreview) {
                    // Printable area is what the preview page displays!
                    RectangleF area = printDocument.DefaultPageSettings.PrintableArea;
                    // In preview with landscape, width and height are swapped, because the
                    // printable area is reported in portrait.
                    if (printDocument.DefaultPageSettings.Landscape)
                        printableArea = new RectangleF(area.X, area.Y, area.Height, area.Width);
                    else
                        printableArea = area;
                }
                else {
                    printableArea = printableAreaTotal;
                    if (RegionInfo.CurrentRegion.IsMetric)
                        AdjustForMetricPaper(printPageArgs, ref printableArea);
                }
            }
            else if (printPageArgs.MarginBounds.Width > 0 && printPageArgs.MarginBounds.Height > 0){
                printableArea = printableAreaTotal;
                if (RegionInfo.CurrentRegion.IsMetric)
                    AdjustForMetricPaper(printPageArgs, ref printableArea);
            } else {
               throw new EyeshotException(StringResolver.Lookup(965888538));
            }
            hiddenLinesPaperView.PrintRect = new RectangleF(printableArea.Left, printableArea.Top, printableArea.Width, printableArea.Height);

			// set line cap
			hiddenLinesPaperView.HdlViewSettings.PenEdge.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Round);
			hiddenLinesPaperView.HdlViewSettings.PenSilhouette.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Round);
			hiddenLinesPaperView.HdlViewSettings.PenWire.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Round);

			hiddenLinesPaperView.HdlViewSettings.PenHiddenEdge.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Round);
			hiddenLinesPaperView.HdlViewSettings.PenHiddenSilhouette.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Round);
			hiddenLinesPaperView.HdlViewSettings.PenHiddenWire.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Round);

            hiddenLinesPaperView.Print(printPageArgs);
        }

        /// <summary>
        /// Hook for adapting the printable area when the printer system works in the metric system.
        ///</summary>
        internal static void AdjustForMetricPaper(System.Drawing.Printing.PrintPageEventArgs printPageArgs, ref System.Drawing.RectangleF printableArea) {
        }

        /// <summary>
        /// Gets the bounds available for printing.
        /// </summary>
        /// <returns>The margin bounds in preview, otherwise the bounds computed from the page arguments.</returns>
        internal static System.Drawing.Rectangle GetPrintBounds(System.Drawing.Printing.PrintPageEventArgs printPageArgs, bool isPreview) {
            // Preview uses the margin bounds directly. Real printing computes them through
            // PrintBoundsHelper.
            if (isPreview)
            {
                return printPageArgs.MarginBounds;
            }

            return new PrintBoundsHelper(printPageArgs).MarginBounds;
        }
        #endregion
        #endregion
    }
}
