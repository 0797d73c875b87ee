/*
 * Sets up render state for entities and draws the per-viewport layers that sit on top of the
 * finished 3D scene. An entity's colour, material colour, line type and line weight come from its
 * own settings, its parent or its layer, and the result is pushed into the render context before
 * geometry is drawn. DrawScene4 then layers the following over the scene, switching shader, depth
 * and blend states between steps: origin symbol, object manipulator, view cube, rotation overlay,
 * selection box, counters, overlays and user interface elements. DrawTempEntities draws the
 * TempEntities collection directly, and the remaining helpers draw guides, borders and digit
 * textures through the shared render context.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	/// <summary>
	/// General Viewport class.
	/// </summary>
	public abstract partial class Environment : EnvironmentBase
	{
		#region Private Methods

		/// <summary>
		/// When selected, the selection colour keeps the entity colour's alpha: a colour with alpha
		/// 100 selected against yellow gives yellow at alpha 100, and that goes to the front
		/// ambient material. Inside colours and the colour mode on drawParams are written only for
		/// a selected entity with setInsideColors true, recording both the plain and the selection
		/// colour.
		/// </summary>
		private void ApplyAmbientMaterialColor(devDept.Graphics.ShaderParameters shaderParams, DrawParams drawParams, devDept.Eyeshot.Entities.entityNatureType nature, Color color, Material material, bool selected, Color selectionColor, bool setInsideColors)
		{
			SetCameraSelectionMode(drawParams.Viewport.Camera, selected);
			Color finalColor = selected ? Color.FromArgb(color.A, selectionColor) : color;
			renderContext.SetMaterialFrontAmbient(finalColor, false);
			if (selected && setInsideColors)
			{
				drawParams.InsideColor = color;
				drawParams.InsideSelectionColor = finalColor;
				drawParams.ColorMode = devDept.Graphics.colorType.ColorWireFrameSelected_ColorFrontMaterialAmbientNotSelected;
			}
		}

		/// <summary>
		/// A selected entity gets the selection colour, with its own alpha, as wireframe colour,
		/// plus the inside colours and colour mode when setInsideColors is true. An unselected
		/// entity instead gets its colour as front ambient and diffuse material and as back diffuse
		/// material.
		/// </summary>
		private void ApplyWireframeOrDiffuseColor(devDept.Graphics.ShaderParameters shaderParams, DrawParams drawParams, devDept.Eyeshot.Entities.entityNatureType nature, Color color, Material material, bool selected, Color selectionColor, bool setInsideColors)
		{
			SetCameraSelectionMode(drawParams.Viewport.Camera, selected);
			Color finalColor = selected ? Color.FromArgb(color.A, selectionColor) : color;
			if (selected)
			{
				renderContext.SetColorWireframe(finalColor, false);
				if (setInsideColors)
				{
					drawParams.InsideColor = color;
					drawParams.InsideSelectionColor = finalColor;
					drawParams.ColorMode = devDept.Graphics.colorType.ColorWireFrameSelected_ColorFrontMaterialAmbientDiffuse_ColorBackMaterialDiffuseNotSelected;
				}
			}
			else
			{
				renderContext.SetMaterialFrontAmbientAndDiffuse(finalColor, false);
				renderContext.SetMaterialBackDiffuse(finalColor, false);
			}
		}

		/// <summary>
		/// Always sets the wireframe colour, using the selection colour with the entity's alpha
		/// when selected; with setInsideColors on a selected entity, drawParams also switches to
		/// the Wireframe colour mode.
		/// </summary>
		private void ApplyWireframeSelectionColor(devDept.Graphics.ShaderParameters shaderParams, DrawParams drawParams, devDept.Eyeshot.Entities.entityNatureType nature, Color color, Material material, bool selected, Color selectionColor, bool setInsideColors)
		{
			SetCameraSelectionMode(drawParams.Viewport.Camera, selected);
			Color finalColor = selected ? Color.FromArgb(color.A, selectionColor) : color;
			renderContext.SetColorWireframe(finalColor, false);
			if (selected && setInsideColors)
			{
				drawParams.InsideColor = color;
				drawParams.InsideSelectionColor = finalColor;
				drawParams.ColorMode = devDept.Graphics.colorType.Wireframe;
			}
		}

		/// <summary>
		/// Environment map and texture are closed first so no earlier binding carries over to this
		/// entity. Natures that compare below both Polygon and RichPolygon in the enum order are
		/// drawn unlit with a wireframe colour and the method returns. Polygon and RichPolygon are
		/// lit and get a diffuse colour plus a backface colour from GetBackfaceColor. Any other
		/// nature gets only the closing calls.
		/// </summary>
		internal static void SetNatureRenderState(devDept.Graphics.RenderContextBase context, devDept.Eyeshot.Entities.entityNatureType nature, Color color, bool selected, BackfaceSettings backfaceSettings)
		{
			context.CloseEnvironment();
			context.CloseTexture(false);
			if (nature < devDept.Eyeshot.Entities.entityNatureType.Polygon && nature < devDept.Eyeshot.Entities.entityNatureType.RichPolygon)
			{
				context.SetLighting(false);
				context.SetColorWireframe(color, false);
				return;
			}
			if (nature == devDept.Eyeshot.Entities.entityNatureType.Polygon || nature == devDept.Eyeshot.Entities.entityNatureType.RichPolygon)
			{
				context.SetLighting(true);
				context.SetColorDiffuse(color, GetBackfaceColor(color, backfaceSettings, selected), false);
			}
		}

		/// <summary>
		/// The colour is replaced only for unselected entities whose backface method is
		/// UsingBackfaceColor. A translucent input keeps its alpha: alpha 128 with a red backface
		/// colour gives red at alpha 128. An opaque input takes the backface colour as it is, alpha
		/// included.
		/// </summary>
		internal static Color GetBackfaceColor(Color color, BackfaceSettings backfaceSettings, bool selected)
		{
			if (!selected && backfaceSettings.ColorMethod == backfaceColorMethodType.UsingBackfaceColor)
			{
				color = color.A < 255 ? Color.FromArgb(color.A, backfaceSettings.Color) : backfaceSettings.Color;
			}
			return color;
		}

		/// <summary>
		/// Starts from the layer colour, which is also the result for any method other than
		/// byEntity and byParent; the layer lookup by LayerName happens in every case. For byParent
		/// the parent is resolved with no parent and no environment, so a parent that is itself
		/// byParent ends at its own layer colour. With no parent the environment's default colour
		/// is used, and with neither the layer colour stays.
		/// </summary>
		internal static Color ResolveEntityColor(devDept.Eyeshot.Entities.Entity entity, devDept.Eyeshot.Entities.Entity parent, LayerKeyedCollection layers, Environment environment)
		{
			Color color = layers[entity.LayerName].Color;
			switch (entity.ColorMethod)
			{
				case devDept.Eyeshot.Entities.colorMethodType.byEntity:
					color = entity.Color;
					break;
				case devDept.Eyeshot.Entities.colorMethodType.byParent:
					if (parent != null)
						color = ResolveEntityColor(parent, null, layers, null);
					else if (environment != null)
						color = environment.GetDefaultColor();
					break;
			}
			return color;
		}

		/// <summary>
		/// byEntity uses the named material's diffuse colour, or the entity colour when
		/// MaterialName is null or empty. byParent recurses into the parent with no grandparent, so
		/// the chain stops one level up and ends at the parent's layer. Without a parent, and for
		/// every other method, the entity's layer decides through GetLayerDiffuseColor.
		/// </summary>
		internal static Color ResolveEntityMaterialColor(devDept.Eyeshot.Entities.Entity entity, devDept.Eyeshot.Entities.Entity parent, LayerKeyedCollection layers, MaterialKeyedCollection materials)
		{
			switch (entity.ColorMethod)
			{
				case devDept.Eyeshot.Entities.colorMethodType.byEntity:
					return string.IsNullOrEmpty(entity.MaterialName) ? entity.Color : materials[entity.MaterialName].Diffuse;
				case devDept.Eyeshot.Entities.colorMethodType.byParent:
					return parent != null ? ResolveEntityMaterialColor(parent, null, layers, materials) : GetLayerDiffuseColor(layers[entity.LayerName], materials);
				default:
					return GetLayerDiffuseColor(layers[entity.LayerName], materials);
			}
		}

		/// <summary>
		/// Builds a collection holding at most the one given material and lets the collection-based
		/// overload do all the resolving; with a null material an empty collection is passed on.
		/// </summary>
		internal static Color ResolveEntityMaterialColor(devDept.Eyeshot.Entities.Entity entity, devDept.Eyeshot.Entities.Entity parent, LayerKeyedCollection layers, devDept.Eyeshot.Material material)
		{
			// The collection holds only the given material, whenever one is given; every name
			// looked up by the other overload must then resolve to this material.
			MaterialKeyedCollection materials = new MaterialKeyedCollection();
			if (material != null)
				materials.Add(material);
			return ResolveEntityMaterialColor(entity, parent, layers, materials);
		}

		/// <summary>
		/// A layer with no material name contributes its plain colour; otherwise the diffuse colour
		/// of the material it names is looked up.
		/// </summary>
		private static Color GetLayerDiffuseColor(Layer layer, MaterialKeyedCollection materials)
		{
			return string.IsNullOrEmpty(layer.MaterialName) ? layer.Color : materials[layer.MaterialName].Diffuse;
		}
		#endregion

		#region Internal Methods

		/// <summary>
		/// Only ICurve entities have a pattern; everything else gets null. The layer's line type
		/// name is the default, and byEntity overrides it only when the entity names a non-empty
		/// line type. byParent takes parentTypeName as given, so a null or empty parent name yields
		/// null rather than the layer's pattern. A non-empty final name is looked up in lineTypes.
		/// </summary>
		public static LinePattern GetEntityPattern(devDept.Eyeshot.Entities.Entity ent, LineTypeKeyedCollection lineTypes, string parentTypeName, LayerKeyedCollection layers)
		{
			if (!(ent is devDept.Eyeshot.Entities.ICurve))
				return null;

			string entTypeName = layers[ent.LayerName].LineTypeName;
			switch (ent.LineTypeMethod)
			{
				case devDept.Eyeshot.Entities.colorMethodType.byEntity:
					if (!string.IsNullOrEmpty(ent.LineTypeName))
						entTypeName = ent.LineTypeName;
					break;
				case devDept.Eyeshot.Entities.colorMethodType.byParent:
					entTypeName = parentTypeName;
					break;
			}

			if (string.IsNullOrEmpty(entTypeName))
				return null;

			return lineTypes[entTypeName];
		}

		/// <summary>
		/// Follows the same byEntity and byParent rules as ResolveEntityColor, except that a
		/// byParent entity without a parent keeps its layer weight instead of an environment
		/// default. The recursive call passes no parent, so resolution stops one level up.
		/// </summary>
		protected static float GetEntityLineWeight(devDept.Eyeshot.Entities.Entity ent, devDept.Eyeshot.Entities.Entity parent, LayerKeyedCollection layers)
		{
			float lineWeight = layers[ent.LayerName].LineWeight;
			switch (ent.LineWeightMethod)
			{
				case devDept.Eyeshot.Entities.colorMethodType.byEntity:
					lineWeight = ent.LineWeight;
					break;
				case devDept.Eyeshot.Entities.colorMethodType.byParent:
					if (parent != null)
						lineWeight = GetEntityLineWeight(parent, null, layers);
					break;
			}
			return lineWeight;
		}

		/// <summary>
		/// Non-polygon natures leave the context untouched; Polygon and RichPolygon turn lighting
		/// on and then get their material and shader flags.
		/// </summary>
		internal static void SetPolygonLighting(devDept.Graphics.RenderContextBase context, devDept.Eyeshot.Entities.entityNatureType nature, Material material, bool selected, RenderParams renderParams)
		{
			if (nature == devDept.Eyeshot.Entities.entityNatureType.Polygon || nature == devDept.Eyeshot.Entities.entityNatureType.RichPolygon)
			{
				context.SetLighting(true);
				ApplyMaterialShaderParams(context, material, selected, renderParams);
			}
		}

		/// <summary>
		/// material must not be null, since ApplyMaterial reads its Diffuse and the shader flags
		/// read its alpha map and overexposure setting. The flag returned by ApplyMaterial becomes
		/// Texture2D. The shader flags are set only when shader parameters exist, while environment
		/// mapping is applied either way.
		/// </summary>
		internal static void ApplyMaterialShaderParams(devDept.Graphics.RenderContextBase context, Material material, bool selected, RenderParams renderParams)
		{
			bool textured = ApplyMaterial(context, material, selected, renderParams);
			if (renderParams.ShaderParams != null)
			{
				renderParams.ShaderParams.Lighting=true;
				renderParams.ShaderParams.Texture2D = textured;
				renderParams.ShaderParams.AlphaMap = material.AlphaMap != null;
				renderParams.ShaderParams.TextureOverExposure = material.TextureImageOverExposure;
			}

			ApplyEnvironmentMapping(material, renderParams);
		}

		/// <summary>
		/// Does nothing unless environment mapping is enabled in hqrData; then the map is bound for
		/// this material through the render context held by renderParams.
		/// </summary>
		internal static void ApplyEnvironmentMapping(Material material, RenderParams renderParams)
		{
			if (renderParams.hqrData.EnvironmentMapping)
				renderParams.RenderContext.SetEnvironment(renderParams.hqrData.EnvironmentMap, material, renderParams.ShaderParams);
		}

		/// <summary>
		/// The backface colour is derived from the material's diffuse colour and the viewport's
		/// backface settings, so only an unselected face can receive the separate backface colour.
		/// </summary>
		internal static bool ApplyMaterial(devDept.Graphics.RenderContextBase context, Material material, bool selected, DrawParams drawParams)
		{
			return context.SetMaterial(material, GetBackfaceColor(material.Diffuse, drawParams.Viewport.pst.GetBackfaceSettings(), selected), selected);
		}


		/// <summary>
		/// Draws, in a fixed order, everything layered over one viewport's finished 3D scene,
		/// returning at once when there is no viewport. Shader parameters are created only when
		/// none were given and the context supports shaders. The states left at the end are what
		/// later drawing sees: depth and stencil on for multiple viewports, and depth read/write
		/// after the mgs branch.
		/// </summary>
		internal void DrawScene4(DrawSceneParams sceneParams)
		{
			Viewport data = sceneParams.Viewport;
			if (data == null)
				return;
			if (sceneParams.ShaderParams == null && renderContext.ShadersSupported)
				sceneParams.ShaderParams = CreateShaderParams(sceneParams);

			bool isCurrentViewport = sceneParams.IsCurrentViewport();
			// Clears the z buffer for all subsequent drawing where the 3D scene will be overdrawn.
			data.pvd(true, isCurrentViewport, 0, 0.001f);

			// Restores the line width of openglManager graphics to 1 always because we need a linewidth of 1 in the selection step when drawing vertices,curves and surfaces.
			sceneParams.RenderContext.SetLineSize(1, false, false);

			sceneParams.RenderContext.SetState(rasterizerStateType.CCW_PolygonFill_CullFaceBack_NoPolygonOffset);

			// Both the manipulator and the view cube are drawn only when there is no zoom
			// rectangle, unless DrawAllUIElements forces them.
			bool zoomReionIsEmpty = sceneParams.ZoomRect.IsEmpty;

			// Camera and lights are set up once for this block, and only when at least one of
			// three triggers holds: a visible origin symbol, a visible manipulator, or newly added
			// selection items.
			if ((data.OriginSymbol != null && data.OriginSymbol.Visible) || GetObjectManipulator().Visible || lastSelectionArgs.AddedItems.Count > 0)
			{
				SetupCameraAndLights(data, false, sceneParams.ZoomRect, CameraEyePosType.Center, true);
				lgr(data);
				if (data.OriginSymbol != null && data.OriginSymbol.Visible)
				{
					sceneParams.CameraEyePos = CameraEyePosType.Center;
					data.OriginSymbol.DrawInternal(sceneParams);
				}

				// Draws temporary navigation legend
				if (GetObjectManipulator().Visible)
				{
					if (zoomReionIsEmpty || sceneParams.DrawAllUIElements)
					{
						if (GetObjectManipulator().__n8f8d4433c9f584c72793cebb(isCurrentViewport, hasFocus))
						{
							// Fresh shader parameters are created just before the manipulator is
							// drawn, and they replace sceneParams.ShaderParams for every step that
							// follows.
							sceneParams.ShaderParams = CreateShaderParams(sceneParams);
							DrawWithEyeChannels(new DrawSceneCallback(GetObjectManipulator().DrawWithPreview), sceneParams);
						}
					}
				}
			}

			// Draws the View Cube Icon after everything to guarantee transparency effect
			if (data.ViewCubeIcon != null && data.ViewCubeIcon.Visible && data.ViewCubeIcon.__n8f8d4433c9f584c72793cebb(isCurrentViewport, hasFocus))
			{
				if (zoomReionIsEmpty || sceneParams.DrawAllUIElements)
				{
					// The pvd call used at the start is repeated right before the view cube, and
					// again before ptt, so each is drawn straight after its own call.
					data.pvd(true, isCurrentViewport, 0, 0.001f);
					data.ViewCubeIcon.DrawInternal(sceneParams);
				}
			}

			if (data.ptt != null && data.ptt.Visible)
			{
				data.pvd(true, isCurrentViewport, 0, 0.001f);
				data.ptt.DrawInternal(sceneParams);
			}

			data.puz(GetControlHeight(), sceneParams.ZoomRect);
			
			// The rotation overlay appears only on the active viewport while a Rotate action is
			// moving; its texture is created on first use and kept in overlayTexture.
			if (data == GetViewports()[GetActiveViewportIndex()])
			{
				if (currentAction == actionType.Rotate && Moving)
				{
					if (overlayTexture == null)
						CreateRotateTexture();
					data.qaj(renderContext, sceneParams.ShaderParams, overlayTexture);
				}
			}

			// Disables shader programs on the render context.
			renderContext.SetLighting(false);
			// Lighting and shaders are reset for 2D drawing, and from here on depth testing is
			// off.
			renderContext.SetShader(devDept.Graphics.shaderType.Solid, null, false);
			renderContext.SetState(depthStencilStateType.DepthEnable_False);

			// The selection box is drawn only while painting and only in the current viewport,
			// with depth testing already disabled.
			if (IsPainting && isCurrentViewport)
				data.pxu(renderContext, data, SelectionBoxColors, data.Size.Height, currentAction, currentMouseLocation, lastMouseDownPoint);

			renderContext.SetState(depthStencilStateType.DepthEnable_False);
			renderContext.SetShader(devDept.Graphics.shaderType.Text, null, false);

			// When diagnostic info is displayed with tracing or back-buffer capture on, the active
			// viewport index is drawn instead of the FPS readout; otherwise the FPS readout
			// appears only when OrientationLocked is set.
			if (sceneParams.IsDrawing && isCurrentViewport)
			{
				if (Diagnostic.Logger.Instance.DisplayDiagnosticInfo && (Diagnostic.Logger.Instance.TraceLevel != Diagnostic.traceLevel.Off || Diagnostic.Logger.Instance.CaptureBackbufferImages))
					DrawViewIndexCounter(sceneParams);
				else if (OrientationLocked)
					DrawFpsCounter(sceneParams);
			}

			// Draws ToolBars
			renderContext.SetShader(devDept.Graphics.shaderType.Unlit, null, false);

			// Draws overlay (toolbars not included)
			data.DrawOverlay(sceneParams);

			// Draws user interface elements
			DrawUiElements(sceneParams, isCurrentViewport);

			MagnifyingGlass.ndp(this, sceneParams);
			// With several viewports, depth and stencil testing are turned back on here.
			if (HasMultipleViewports())
			{
				renderContext.SetState(depthStencilStateType.Default | depthStencilStateType.DepthEnable_True | depthStencilStateType.StencilEnable_True);
			}

			// When mgs holds and the background is not solid, a black quad covering the viewport
			// is drawn with the given blend flags inside a push/pop of the blend state. Depth
			// read/write is restored whenever mgs holds.
			if (mgs())
			{
				if (!sceneParams.HasSolidBackground())
				{
					renderContext.PushBlendState();
					renderContext.SetState(blendStateType.AlphaBlendEnable_True | blendStateType.BlendOp_Add | blendStateType.SeparateAlphaBlendEnable_False | blendStateType.BlendOp_Max);
					renderContext.SetShader(devDept.Graphics.shaderType.Solid, null, false);

					renderContext.SetState(depthStencilStateType.DepthEnable_False);
					renderContext.SetColorWireframe(Color.Black, false);
					renderContext.DrawQuad(new RectangleF(0, 0, data.Size.Width, data.Size.Height));
					renderContext.PopBlendState();
				}

				renderContext.SetState(depthStencilStateType.DepthReadWrite_All);
			}
		}

		/// <summary>
		/// The rotate overlay texture is made from a bundled bitmap with linear filtering;
		/// DrawScene4 builds it once and reuses it.
		/// </summary>
		private void CreateRotateTexture()
		{
			overlayTexture = renderContext.CreateTexture2D(BitmapResources.GetBitmap03(), textureFilteringFunctionType.Linear, textureFilteringFunctionType.Linear, true, false, true, true);
		}

		/// <summary>
		/// Draws the frame rate as mosaic tiles starting from (10, height - 10), aligned with the
		/// size of the first tile. Without primaryMosaic it only logs a warning and draws nothing
		/// here.
		/// </summary>
		private void DrawFpsCounter(DrawSceneParams sceneParams)
		{
			if (primaryMosaic == null)
			{
				Diagnostic.Logger.Instance.Warn(InstanceId, "Falling back to textual FPS readout. The TextureMosaic object kse is null.", null);
				return;
			}

			System.Drawing.Size viewportSize = sceneParams.Viewport.Size;

			int spaceFromBorder = 10;
			PointF OriginPointForFrames = new PointF(spaceFromBorder, (float)viewportSize.Height - spaceFromBorder);

			GetAlignedOrigin(renderContext, OriginPointForFrames.X, OriginPointForFrames.Y, (int)primaryMosaic.imagesSize[0].Width, (int)primaryMosaic.imagesSize[0].Height, ContentAlignment.TopLeft, out float x, out float y);

			OriginPointForFrames = new PointF(x, y);

			renderContext.EnableXORForTexture(true, sceneParams.ShaderParams);
			List<int> framesToDraw = new List<int>(12);
			framesToDraw.Add(0);//the backgroundPosition is always 0

			// The FPS are drawn with all offsets of 2
			int offsetForNumbers = 2;
			// Tile 0 is the background and tile 1 the suffix, so each value from Entity.jxv is
			// shifted by 2: a returned 0 becomes tile 2 and a 9 becomes tile 11.
			int[] numbersInFPS = devDept.Eyeshot.Entities.Entity.jxv((int)fps);
			for (int i = 0; i < numbersInFPS.Length; i++)
				numbersInFPS[i] += offsetForNumbers; // these two numbers are the background position and the space used as suffix
			framesToDraw.AddRange(numbersInFPS);

			framesToDraw.Add(offsetForNumbers - 1); // offsetForNumbers - 1 is equal to 1 that is the suffix position

			primaryMosaic.Draw(renderContext, framesToDraw.ToArray(), ref OriginPointForFrames, false);
			renderContext.EnableXORForTexture(false, sceneParams.ShaderParams);
		}

		/// <summary>
		/// Draws the active viewport index with the secondary mosaic, placed like the FPS readout;
		/// unlike DrawFpsCounter it also updates the per-frame constant buffer first. Tiles 0 to 2
		/// are fixed, so values from Entity.jxv are shifted by 3: if jxv returned {1, 2}, the
		/// frames would be 0, 1, 2, 4, 5. Without secondaryMosaic it only logs a warning.
		/// </summary>
		private void DrawViewIndexCounter(DrawSceneParams sceneParams)
		{
			if (secondaryMosaic == null)
			{
				Diagnostic.Logger.Instance.Warn(InstanceId, "Falling back to textual FPS readout. The TextureMosaic object ksf is null.", null);
				return;
			}

			System.Drawing.Size viewportSize = sceneParams.Viewport.Size;

			int spaceFromBorder = 10;
			PointF OriginPointForFrames = new PointF(spaceFromBorder, (float)viewportSize.Height - spaceFromBorder);

			GetAlignedOrigin(renderContext, OriginPointForFrames.X, OriginPointForFrames.Y, (int)secondaryMosaic.imagesSize[0].Width, (int)secondaryMosaic.imagesSize[0].Height, ContentAlignment.TopLeft, out float x, out float y);

			OriginPointForFrames = new PointF(x, y);

			renderContext.EnableXORForTexture(true, sceneParams.ShaderParams);
			renderContext.UpdateConstantBufferPerFrame(sceneParams.ShaderParams);
			List<int> framesToDraw = new List<int>(2);
			framesToDraw.Add(0);//the backgroundPosition is always 0
			framesToDraw.Add(1);//the prefix is always 1
			framesToDraw.Add(2);//the suffix is always 2

			// The digits are drawn with all offsets of 3
			int offsetForNumbers = 3;
			int[] numbersInFPS = devDept.Eyeshot.Entities.Entity.jxv((int)GetActiveViewportIndex());
			for (int i = 0; i < numbersInFPS.Length; i++)
				numbersInFPS[i] += offsetForNumbers; // these three numbers are the background, prefix and suffix positions
			framesToDraw.AddRange(numbersInFPS);

			secondaryMosaic.Draw(renderContext, framesToDraw.ToArray(), ref OriginPointForFrames, false);
			renderContext.EnableXORForTexture(false, sceneParams.ShaderParams);
		}

		/// <summary>
		/// True for a null element, for any Viewport, or when the element is the very object passed
		/// as target; this is reference equality, not Equals.
		/// </summary>
		internal bool ShouldDrawElement(IUserInterfaceElement element, object target)
		{
			return element == null || element is Viewport || ReferenceEquals(target, element);
		}

		/// <summary>
		/// Draws each entity in TempEntities in its own colour and line weight with alpha blending,
		/// after the same pvd call used by DrawScene4. Wire colour, line width and point size are
		/// saved first; width and point size are restored after each entity, and the colour and
		/// blend state once at the end. Per entity, meshes holds triangulated geometry (null for
		/// curves and dimensions), points holds the vertex arrays actually drawn, and
		/// isTriangulated marks faces, dimensions and text.
		/// </summary>
		internal virtual void DrawTempEntities(DrawSceneParams sceneParams)
		{
			Viewport vp = sceneParams.Viewport;

			vp.pvd(true, true, 0, 0.001f);

			// Draws the temp entities placed in the TempEntities collection.
			Color drawingColor = sceneParams.RenderContext.CurrentWireColor;
			float drawingLineWidth = sceneParams.RenderContext.CurrentLineWidth;
			float drawingPointSize = sceneParams.RenderContext.CurrentPointSize;

			sceneParams.RenderContext.PushBlendState();
			sceneParams.RenderContext.SetState(blendStateType.AlphaBlendEnable_True | blendStateType.BlendOp_Add | blendStateType.SrcBlend_SourceAlpha | blendStateType.DestBlend_InvSourceAlpha | blendStateType.SeparateAlphaBlendEnable_True | blendStateType.BlendOpAlpha_Add | blendStateType.SrcBlendAlpha_InverseDestinationAlpha | blendStateType.DestBlendAlpha_InverseDestinationAlpha);
			
			devDept.Eyeshot.Entities.Mesh[][] meshes = new devDept.Eyeshot.Entities.Mesh[TempEntities.Count][]; // In the case of polylines can be null.

			Point3D[][][] points = new Point3D[TempEntities.Count][][];

			bool[] isTriangulated = new bool[TempEntities.Count];

			for (int cnt = 0; cnt < TempEntities.Count; cnt++)
			{
				devDept.Eyeshot.Entities.Entity curEnt = TempEntities[cnt];

				sceneParams.RenderContext.SetColorWireframe(curEnt.Color, false);

				isTriangulated[cnt] = false;

				if (curEnt is devDept.Eyeshot.Entities.IFace)
				{
					isTriangulated[cnt] = true;

					meshes[cnt] = ((devDept.Eyeshot.Entities.IFace)curEnt).GetPolygonMeshes();

					// With IFace is important to initialize only the first dimension because we might not have just one element. Instead, IFace returns always at least one PolygonMesh, while curves can be rendered with single IndexList or LineAlike primitives.
					points[cnt] = new Point3D[meshes[cnt].Length][];
				}
				else if (curEnt is devDept.Eyeshot.Entities.Dimension)
				{
					isTriangulated[cnt] = true;

					devDept.Eyeshot.Entities.Dimension curEntD = (devDept.Eyeshot.Entities.Dimension)curEnt;

					// A Dimension gets one point array per text contour, copied element by
					// element, plus a final slot filled by the out parameter: with 3 contours,
					// points[cnt] has 4 slots and slot 3 holds that extra array.
					Point3D[][] textContours = curEntD.__naceca22887bc943d9405705b(0.01, this);

					points[cnt] = new Point3D[textContours.Length + 1][];
					for (int t = 0; t < textContours.Length; t++)
					{
						points[cnt][t] = new Point3D[textContours[t].Length];
						Array.Copy(textContours[t], points[cnt][t], textContours[t].Length);
					}

					curEntD.__n766d36df5581180c48b0cb99(0.01, this, true, out points[cnt][textContours.Length], out Point3D[][] dimLine);
				}
				else if (curEnt is devDept.Eyeshot.Entities.Text)
				{
					isTriangulated[cnt] = true;
					meshes[cnt] = ((devDept.Eyeshot.Entities.Text)curEnt).ConvertToMesh(sceneParams.Env, true);
					
					// With Text, we need first dimension to store exactly the number of elements.
					points[cnt] = new Point3D[meshes[cnt].Length][];
				}
				else if (curEnt is devDept.Eyeshot.Entities.ICurve) // Arc and LineAlike objects (i.e. Line and Polyline).
				{
					// A curve contributes its own Vertices array reference as a single strip.
					points[cnt] = new Point3D[1][];
					points[cnt][0] = curEnt.Vertices;
				}
				else
					continue;

				// Entities of any other kind were skipped above with only the wire colour set.
				// Here each mesh's vertex array is placed into points, one per mesh, so all later
				// drawing reads from points.
				if (meshes[cnt] != null)
				{
					for (int m = 0; m < meshes[cnt].Length; m++)
					{
						devDept.Eyeshot.Entities.Mesh mesh = meshes[cnt][m];

						if (points[cnt] == null)
							points[cnt][m] = new Point3D[mesh.Vertices.Length];

						points[cnt][m] = mesh.Vertices;
					}
				}

				if (meshes[cnt] != null)
				{
					for (int m = 0; m < meshes[cnt].Length; m++)
					{
						devDept.Eyeshot.Entities.Mesh mesh = meshes[cnt][m];

						// Normals are computed on demand, and only the first normal is passed, so
						// each mesh is drawn as planar with one normal.
						if (mesh.Normals == null)
							mesh.UpdateNormals();

						sceneParams.RenderContext.DrawTrianglesPlanar(points[cnt][m], mesh.Triangles, mesh.Normals[0]);
					}
				}
				else if (isTriangulated[cnt])
				{
					// Dimensions have no meshes, so every array in points, including the extra
					// last one, is drawn as triangles.
					for (int m = 0; m < points[cnt].GetLength(0); m++)
						sceneParams.RenderContext.DrawTriangles(points[cnt][m]);
				}

				// The entity's LineWeight sets the line size for its edges, outline or strips.
				sceneParams.RenderContext.SetLineSize(curEnt.LineWeight, true, false);

				if (isTriangulated[cnt])
				{
					if (meshes[cnt] != null)
					{
						for (int m = 0; m < meshes[cnt].Length; m++)
						{
							devDept.Eyeshot.Entities.Mesh mesh = meshes[cnt][m];

							// Mesh edges index into the same vertex array that was drawn, so each
							// IndexLine joins two of those vertices.
							if (mesh.Edges != null)
									foreach (IndexLine edge in mesh.Edges)
									sceneParams.RenderContext.DrawLine(points[cnt][m][edge.V1], points[cnt][m][edge.V2]);
						}
					}
					else
					{
						// For a dimension the last point array is drawn as an open polyline
						// through consecutive points; with 4 slots that is slot 3.
						int index = points[cnt].GetLength(0) - 1;
						for (int i = 0; i < points[cnt][index].Length - 1; i++)
							sceneParams.RenderContext.DrawLine(points[cnt][index][i], points[cnt][index][i + 1]);
					}
				}
				else
				{
					// A non-triangulated entity with exactly one array of one vertex is drawn as a
					// point, sized by its LineWeight.
					if (points[cnt].GetLength(0) == 1 && points[cnt][0].Length == 1)
					{
						// Points
						sceneParams.RenderContext.SetPointSize(curEnt.LineWeight, false, false);

						// Direct3D carries the colour in the point itself under a temporarily
						// pushed vertex-colour shader; other contexts use the current wire colour
						// through DrawBufferedPoint.
						if (sceneParams.RenderContext.IsDirect3D)
						{
							// This is not very efficient. The point color should be set once per batch and if there are multiple TempEntities a batch should be filled instead of one point at a time.
							sceneParams.RenderContext.PushShader();
							sceneParams.RenderContext.SetShader(devDept.Graphics.shaderType.UnlitVertexColor, null, false);
							sceneParams.RenderContext.DrawPointsRGB(new PointRGB[] { new PointRGB(points[cnt][0][0].X, points[cnt][0][0].Y, points[cnt][0][0].Z, curEnt.Color) });
							sceneParams.RenderContext.PopShader();
						}
						else
							sceneParams.RenderContext.DrawBufferedPoint(points[cnt][0][0]);
					}
					else
					{
						// OpenGL specific: GL_LINE_STRIP and GL_LINE_LIST are treated the same (i.e. a line strip will be drawn).
						for (int i = 0; i < points[cnt].GetLength(0); ++i)
						{
							// Each strip is drawn as segments between consecutive vertices, with
							// the segment count taken from the first array's length.
							for (int j = 0; j < points[cnt][0].Length - 1; j++)
								sceneParams.RenderContext.DrawLine(points[cnt][i][j], points[cnt][i][j + 1]);
						}
					}
				}

				// Restores states
				sceneParams.RenderContext.SetLineSize(drawingLineWidth, true, false);
				sceneParams.RenderContext.SetPointSize(drawingPointSize, false, false);
			}

			// Restores the colour saved before the loop, which every entity overwrote.
			sceneParams.RenderContext.SetColorWireframe(drawingColor, false);

			sceneParams.RenderContext.PopBlendState();
		}

		/// <summary>
		/// Empty hook for derived classes; it is not the DrawOverlay called on the viewport in
		/// DrawScene4.
		/// </summary>
		protected virtual void DrawOverlay(DrawSceneParams data)
		{
		}

		/// <summary>
		/// Drops the Z coordinate.
		/// </summary>
		private Point2D ToPoint2D(Point3D point)
		{
			return new Point2D(point.X, point.Y);
		}

		/// <summary>
		/// Returns a new array of the same length with Z dropped from each point; an empty input
		/// gives an empty array.
		/// </summary>
		private Point2D[] ToPoint2D(Point3D[] points)
		{
			Point2D[] result = new Point2D[points.Length];
			for(int i = 0;i<points.Length; i++)
				result[i] = new Point2D(points[i].X, points[i].Y);
			return result;
		}

		/// <summary>
		/// The quad is drawn after stencil preparation with depth testing off, so scene depth
		/// cannot block it. Depth and stencil are re-enabled and stencil comparison switched on
		/// only afterwards, for the drawing that follows.
		/// </summary>
		private void DrawStencilRectangle(Rectangle rect)
		{
			renderContext.PrepareStencilForDrawing();
			renderContext.SetState(depthStencilStateType.DepthEnable_False);
			renderContext.DrawQuad(rect);
			renderContext.SetState(depthStencilStateType.Default | depthStencilStateType.DepthEnable_True | depthStencilStateType.StencilEnable_True);
			renderContext.EnableStencilCompare();
		}

		/// <summary>
		/// Guides are drawn outside design mode unless a full redraw is needed, and in design mode
		/// only when not unlocked at design time. Blend and depth-stencil states are pushed and
		/// popped around the drawing so callers get their states back.
		/// </summary>
		private void DrawDesignTimeOverlay(DrawParams drawParams, int width, int height)
		{
			if ((!DesignModeActive && !NeedsFullRedraw) || (DesignModeActive && !IsUnlockedAtDesignTime))
			{
				renderContext.PushBlendState();
				renderContext.PushDepthStencilState();

				renderContext.SetState(blendStateType.AlphaBlendEnable_True | blendStateType.BlendOp_Add | blendStateType.SrcBlend_SourceAlpha | blendStateType.DestBlend_InvSourceAlpha | blendStateType.SeparateAlphaBlendEnable_True | blendStateType.BlendOpAlpha_Add | blendStateType.SrcBlendAlpha_InverseDestinationAlpha | blendStateType.DestBlendAlpha_InverseDestinationAlpha);
				renderContext.SetState(depthStencilStateType.DepthEnable_False);

				DrawCenterGuides(drawParams, width, height);
				DrawCornerGuides(width, height);

				renderContext.PopDepthStencilState();
				renderContext.PopBlendState();
			}
		}

		/// <summary>
		/// Calls puy before the bounding box update and pzv after it, then draws labels, legends
		/// and, when pti is set, vertex indices over the full Entities collection. Multisampling is
		/// switched off only while DrawLabels runs, and only when FSAA is available and
		/// AntiAliasing is on.
		/// </summary>
		private void DrawViewportOverlays(DrawSceneParams sceneParams, bool isCurrentViewport)
		{
			Viewport viewport = sceneParams.Viewport;

			viewport.puy(0, 0.001f);

			// The viewport settings must be set first and only then the indicators can be set as they need updated buffer information.
			GetBoundingBox().ivy(renderContext, viewport.Camera.GetModelViewProjectionMatrix(false), sceneParams.ViewFrame);

			viewport.pzv(sceneParams.ViewFrame);

			// Drawing the indicators
			if (GetBoundingBox().Visible)
				GetBoundingBox().DrawLabel(sceneParams);

			if (controlData.isFsaaAvailable && AntiAliasing)
				renderContext.EnableMultisample(false);

			// Draw all visible legends
			renderContext.SetLineSize(1, false, false);
			viewport.DrawLabels(renderContext);
			if (controlData.isFsaaAvailable && AntiAliasing)
				renderContext.EnableMultisample(true);

			// A legend is drawn only when it is visible and also passes the check against current
			// viewport and focus.
			foreach (Legend legend in viewport.Legends)
				if (legend.__n8f8d4433c9f584c72793cebb(isCurrentViewport, hasFocus) && legend.Visible)
					legend.Draw(this, viewport);

			if (viewport.pti)
			{
				sceneParams.Entities = Entities;
				DrawVertexIndices(sceneParams);
			}
		}

		// Separate method to allow overriding in derived class
		// Issues: text outline not supported by renderContext, offset not fully considered.
		protected virtual void DrawVertexIndices(DrawSceneParams mySceneParams)
		{
			// Digit tiles are built on first use and cached in overlayMosaic. With depth
			// comparison set to Always, the indices draw over the scene. The depth-stencil state
			// is pushed and popped around the drawing, and XOR texturing is enabled and disabled
			// in matching order. Only entities with jvn set are drawn.
			if (overlayMosaic == null)
				CreateVertexIndexMosaic();

			renderContext.SetShader(devDept.Graphics.shaderType.Text, null, false);

			renderContext.EnableXORForTexture(true, mySceneParams.ShaderParams);
			renderContext.PushDepthStencilState();

			// Clears the z-buffer for subsequent drawing operations to enable frame buffer capture only including drawing of 3d scene.
			renderContext.SetState(depthStencilStateType.DepthComparisonFunc_Always);

			int[] viewFrame = mySceneParams.ViewFrame;

			// Screen passes use DrawOnScreenWireframe without depth data. Other passes read the
			// depth buffer of the view frame and keep a margin of ceil(puc / 2) pixels from each
			// edge: with puc 5 and viewFrame[2] of 400, x runs from 3 to 397.
			if (mySceneParams.Viewport.pte == passType.Screen)
			{
				DrawOnScreenParams drawParams = new DrawOnScreenParams(renderContext, mySceneParams.Viewport.Camera, null, 0, viewFrame, overlayMosaic, 0, 0, 0, 0);
				for (int entityNumber = 0; entityNumber < mySceneParams.Entities.Count; entityNumber++)
				{
					devDept.Eyeshot.Entities.Entity item = mySceneParams.Entities[entityNumber];
					if (item.jvn)
						item.DrawOnScreenWireframe(drawParams);
				}
				renderContext.DrawCurrentBuffer();
			}
			else
			{
				int pixelToSample = (int)System.Math.Ceiling(Viewport.puc / 2.0);
				short[] depthValues = renderContext.ReadDepthValues(viewFrame, out int depthCount);

				int xminCoord = pixelToSample;
				int xmaxCoord = viewFrame[2] - pixelToSample;
				int yminCoord = pixelToSample;
				int ymaxCoord = viewFrame[3] - pixelToSample;

				DrawOnScreenParams screenParams = new DrawOnScreenParams(renderContext, mySceneParams.Viewport.Camera, depthValues, depthCount, viewFrame, overlayMosaic, xminCoord, xmaxCoord, yminCoord, ymaxCoord);

				for (int entityNumber = 0; entityNumber < mySceneParams.Entities.Count; entityNumber++)
				{
					devDept.Eyeshot.Entities.Entity item = mySceneParams.Entities[entityNumber];
					if (item.jvn)
						item.DrawOnScreen(screenParams);
				}
				renderContext.DrawCurrentBuffer();
			}

			renderContext.PopDepthStencilState();
			renderContext.EnableXORForTexture(false, mySceneParams.ShaderParams);
		}

		/// <summary>
		/// Renders the digits 0 to 9 as white 8.25 point Arial text, rotated 180 degrees and
		/// flipped on X, trims each on the left against transparent black, and packs them into a
		/// TextureMosaic with the arguments 2 and 5. The font is disposed after the loop and the
		/// bitmaps right after the mosaic is built, so nothing here uses them afterward.
		/// </summary>
		private void CreateVertexIndexMosaic()
		{
			Bitmap[] images = new Bitmap[10];
			using (Font drawingFont = new Font("Arial", 8.25f))
			for (int i = 0; i < 10; ++i)
			{
				images[i] = RenderTextBitmap(i.ToString(), drawingFont, Color.White, Color.Empty, IntPtr.Zero, RotateFlipType.Rotate180FlipX, true, false, default(Color));
				TrimBitmapLeft(ref images[i], Color.FromArgb(0, Color.Black));
			}

			overlayMosaic = new TextureMosaic(renderContext, 2, 5, images);

			for (int i = 0; i < 10; ++i)
				images[i].Dispose();
		}

		/// <summary>
		/// Alpha blending is set for the whole method and turned off at the end. Viewport overlays,
		/// origin symbol labels and the coordinate system icon are drawn only without a zoom
		/// rectangle. The progress bar and toolbars need drawing, an active overlay or
		/// DrawAllUIElements.
		/// </summary>
		private void DrawUiElements(DrawSceneParams sceneParams, bool isCurrentViewport)
		{
			renderContext.SetState(blendStateType.AlphaBlendEnable_True | blendStateType.BlendOp_Add | blendStateType.SrcBlend_SourceAlpha | blendStateType.DestBlend_InvSourceAlpha | blendStateType.SeparateAlphaBlendEnable_True | blendStateType.BlendOpAlpha_Add | blendStateType.SrcBlendAlpha_InverseDestinationAlpha | blendStateType.DestBlendAlpha_InverseDestinationAlpha);
			Viewport viewport = sceneParams.Viewport;
			if (sceneParams.ZoomRect.IsEmpty)
			{
				DrawViewportOverlays(sceneParams, isCurrentViewport);

				renderContext.SetShader(devDept.Graphics.shaderType.Text, null, false);

				if (viewport.OriginSymbol != null && viewport.OriginSymbol.Visible)
				{
					viewport.OriginSymbol.__n03dbb1c84bf13269e9f33d81(sceneParams);
					viewport.OriginSymbol.nuf(sceneParams.RenderContext);
				}

				if (viewport.CoordinateSystemIcon != null && viewport.CoordinateSystemIcon.Visible)
				{
					viewport.CoordinateSystemIcon.jhe(sceneParams);
					viewport.CoordinateSystemIcon.DrawLabels(sceneParams);
				}
			}

			// draws user interface elements eventually setting their projection and view matrices
			if (sceneParams.IsDrawing || sceneParams.IsOverlayActive || sceneParams.DrawAllUIElements)
			{
				if (progressBarControl.nwn())
					progressBarControl.Draw(sceneParams);

				// draw toolbars
				foreach (ToolBar toolBar in viewport.ToolBars)
					if (toolBar.Visible && toolBar.__n8f8d4433c9f584c72793cebb(isCurrentViewport, hasFocus))
						toolBar.Draw(sceneParams);
			}

			renderContext.SetState(blendStateType.AlphaBlendEnable_False);
		}

		/// <summary>
		/// Draws the control border with GDI+, to width - 1 and height - 1 because DrawRectangle
		/// outlines one pixel beyond its size. Corner images are drawn only for a positive radius
		/// r, each only when present: cornerMaskTopRight at (0, 0), cornerMaskBottomLeft at (width
		/// - r, 0), backBitmap at (width - r, height - r) and borderMask at (0, height - r).
		/// </summary>
		private void DrawBorder(System.Drawing.Graphics graphics)
		{
			int cornerRadius = borderSettings.CornerRadius;
			if (borderSettings.Visible)
			{
				using (Pen pen = new Pen(RenderContextUtility.ConvertColor(GetViewportBorder().Color)))
					graphics.DrawRectangle(pen, 0, 0, GetControlWidth() - 1, GetControlHeight() - 1);
			}

			if (cornerRadius > 0)
			{
				if (cornerMaskTopRight != null)
					graphics.DrawImage(cornerMaskTopRight, 0, 0);

				if (cornerMaskBottomLeft != null)
					graphics.DrawImage(cornerMaskBottomLeft, GetControlWidth() - cornerRadius, 0);

				if (backBitmap != null)
					graphics.DrawImage(backBitmap, GetControlWidth() - cornerRadius, GetControlHeight() - cornerRadius);

				if (borderMask != null)
					graphics.DrawImage(borderMask, 0, GetControlHeight() - cornerRadius);
			}
		}

		/// <summary>
		/// Draws two textures and XOR guide lines around the centre, with sizes scaled by the
		/// display scaling level. The first texture is centred on a 204-unit width: at 800 by 600
		/// and scale 1, xPos = 400 - 102 = 298 and yPos = 300 - 8 + 8 = 300. The second uses slot 2
		/// and a 265-unit width when DisplayCache.rza holds, otherwise slot 1 and 140 units, placed
		/// 20 scaled units lower in y, giving y = 272 at that size.
		/// </summary>
		private void DrawCenterGuides(DrawParams drawParams, int width, int height)
		{
			renderContext.PushRasterizerState();
			renderContext.SetState(rasterizerStateType.FillModeWireFrame);

			renderContext.EnableXORForTexture(true, drawParams.ShaderParams);
			SizeF scalingLevel = Geometry.Utility.GetScalingLevel();
			float xPos = width / 2 - 204 * scalingLevel.Width / 2.0f;
			float yPos = (height / 2 - 16 * scalingLevel.Height / 2.0f) + 8 * scalingLevel.Height;

			ShaderParameters params3d = drawParams.ShaderParams;
			if (params3d != null)
			{
				renderContext.SetShader(devDept.Graphics.shaderType.Text, null, false);
				renderContext.UpdateConstantBufferPerFrame(params3d);
			}

			Rectangle clipRect;
			//Draw rotation indicator
			DrawTextureQuad(renderContext, textureSlots[0], (int)xPos, (int)yPos, ContentAlignment.BottomLeft, false, false, out clipRect);

			if (DisplayCache.rza())
			{
				xPos = width / 2 - 265 * scalingLevel.Width / 2.0f;
				yPos = (height / 2 - 16 * scalingLevel.Height / 2.0f) - (20) * scalingLevel.Height;
				DrawTextureQuad(renderContext, textureSlots[2], (int)xPos, (int)yPos, ContentAlignment.BottomLeft, false, false, out clipRect);
			}
			else
			{
				xPos = width / 2 - 140 * scalingLevel.Width / 2.0f;
				yPos = (height / 2 - 16 * scalingLevel.Height / 2.0f) - (20) * scalingLevel.Height;
				DrawTextureQuad(renderContext, textureSlots[1], (int)xPos, (int)yPos, ContentAlignment.BottomLeft, false, false, out clipRect);

			}

			renderContext.EnableXORForTexture(false, drawParams.ShaderParams);
			renderContext.EnableXOR(true);

			renderContext.SetShader(devDept.Graphics.shaderType.Solid, null, false);

			renderContext.SetLineSize(1, true, false);

			// The horizontal lines at y = height / 2 run from width / 12 to 140 scaled units left
			// of centre, and from 140 right of centre to width - width / 12. The vertical lines at
			// x = width / 2 leave a gap of 30 units, scaled by the width factor, above and below
			// the centre.
			renderContext.DrawLines(new float[]{
				width/12, height/2, 0,
				width/2-280*scalingLevel.Width/2, height/2, 0,
				width/2+280*scalingLevel.Width/2, height/2, 0,
				width-width/12, height/2, 0,
				width/2, height/12, 0,
				width/2, height/2-30*scalingLevel.Width, 0,
				width/2, height/2+30*scalingLevel.Width, 0,
				width/2, height-height/12, 0
				});

			renderContext.EnableXOR(false);
		}

		/// <summary>
		/// Draws four XOR lines near the edges: verticals at width / 10 and width - width / 10, and
		/// horizontals at height / 10 and height - height / 10. At 800 by 600, integer division
		/// puts the verticals at x = 80 and 720 from y = 50 to 550, and the horizontals at y = 60
		/// and 540 from x = 66 to 734.
		/// </summary>
		private void DrawCornerGuides(int width, int height)
		{
			renderContext.EnableXOR(true);
			renderContext.SetLineSize(1, true, false);
			renderContext.DrawLines(new float[]{
				width/10, height/12, 0,
				width/10, height-height/12, 0,
				width-width/10, height/12, 0,
				width-width/10, height-height/12, 0,
				width/12, height/10, 0,
				width-width/12, height/10, 0,
				width/12, height-height/10, 0,
				width-width/12, height-height/10, 0
				});
			renderContext.EnableXOR(false);

		}
		#endregion

	}
}
