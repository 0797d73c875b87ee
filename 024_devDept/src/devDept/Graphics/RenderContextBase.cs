using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot;
using devDept.Geometry;

namespace devDept.Graphics
{
	/// <summary>
	/// A drawing context: the device a viewport draws on. The concrete contexts (Direct3D, OpenGL)
	/// carry out the frame, state, matrix, light, material, shader, texture and primitive
	/// operations; this base keeps what does not depend on the device (the active lights, the
	/// current colors and material, the shadow map splits, the capabilities found at creation).
	/// </summary>
	public abstract partial class RenderContextBase : IDisposable
	{
		/// <summary>
		/// Draws a scene from the state it is given, into whatever target the render context has bound.
		/// </summary>
		public delegate void drawSceneFuncDelegate(object state);

		/// <summary>
		/// Lights set by <see cref="UpdateActiveLights(LightSettings[])"/>; shaders and fixed-function
		/// lighting read them.
		/// </summary>
		private LightSettings[] activeLights = new LightSettings[0];

		/// <summary>
		/// Depths of the boundaries of the shadow map splits, from the near plane to the far one.
		/// </summary>
		private float[] shadowMapSplitDepths = new float[0];

		/// <summary>
		/// Positions of the shadow map splits in the shadow atlas.
		/// </summary>
		private float[] shadowMapSplitPositions = new float[0];

		/// <summary>
		/// When set, every active light that yields shadows gets a lighting pass of its own, each
		/// with only that light on; otherwise only the first such light casts shadows.
		/// </summary>
		public static bool MultipleLightsWithShadows;

		#region Capabilities

		/// <summary>
		/// Gets whether this is a Direct3D context (depth in [0, 1], row-major upload), as opposed to OpenGL.
		/// </summary>
		public abstract bool IsDirect3D { get; }

		/// <summary>
		/// Gets whether programmable shaders are available.
		/// </summary>
		public bool ShadersSupported { get; protected set; }

		public bool MultitexturingSupported { get; protected set; }

		public bool ReflectionsSupported { get; protected set; }

		public bool SupportShadows { get; protected set; }

		public bool TextureNonPowerOfTwo { get; protected set; }

		public string RendererName { get; protected set; }

		public System.Version RendererVersion { get; protected set; }

		public string VendorName { get; protected set; }

		/// <summary>
		/// Gets or sets whether the control that owns the context is minimized (nothing is drawn then).
		/// </summary>
		public bool IsControlMinimized { get; set; }

		/// <summary>
		/// Gets the settings and state of the control the context draws on (its size among them).
		/// </summary>
		public ControlData ControlData { get; protected set; }

		/// <summary>
		/// Gets or sets the graphics data whose compiling failed; null when none did.
		/// </summary>
		public EntityGraphicsData GraphicsDataWithError { get; set; }

		/// <summary>
		/// Gets whether the context draws depth only, for shadow maps and depth captures.
		/// </summary>
		public bool IsDrawingForDepth { get; protected set; }

		public abstract bool HasStencil();

		public abstract bool HasMultiTexture();

		/// <summary>
		/// Tells whether one framebuffer can be copied (blitted) into another.
		/// </summary>
		public abstract bool HasFBBlit();

		/// <summary>
		/// Tells whether depth and stencil can share one packed buffer.
		/// </summary>
		public abstract bool HasPackedDepthStencil();

		public abstract int MaxTextureSize();

		public abstract bool IsValid();

		public abstract bool HasShadow();

		public abstract bool HasDeviceContext();

		public abstract bool DepthForPostProcessingAvailable();

		/// <summary>
		/// Whether the depth for post-processing is available for a control of the given size: a
		/// control with no area has none.
		/// </summary>
		public bool DepthForPostProcessingAvailable(Size controlSize)
		{
			return controlSize.Width > 0 && controlSize.Height > 0 && DepthForPostProcessingAvailable();
		}

		public abstract bool NeedsToCaptureDepth();

		/// <summary>
		/// Gets the text of a device error code.
		/// </summary>
		public abstract string GetErrorString(int errorCode);

		#endregion

		#region Life cycle and frames

		/// <summary>
		/// Creates the device resources; false when the device could not be created.
		/// </summary>
		public abstract bool Create();

		/// <summary>
		/// Makes this context the current one of the calling thread.
		/// </summary>
		public abstract void MakeCurrent();

		public abstract IntPtr DeviceContext();

		public abstract IntPtr RenderingContext();

		public abstract void BeginDraw();

		public abstract void EndDraw(bool swapBuffer);

		/// <summary>
		/// Ends the frame and shows it.
		/// </summary>
		public void EndDraw()
		{
			EndDraw(true);
		}

		public abstract void BeginDrawForSelection();

		public abstract void EndDrawForSelection();

		public virtual void BeginDrawForDepth()
		{
			IsDrawingForDepth = true;
		}

		public virtual void EndDrawForDepth()
		{
			IsDrawingForDepth = false;
		}

		public abstract void SwapBuffers();

		public abstract void Resize(Size size);

		public abstract void ReadSurface(Size controlSize, bool backBuffer, bool antialiasing);

		public abstract void PaintBackBuffer(Size size, Camera camera, bool antialiasing);

		public abstract void ResizeSurfacesForCapture(Size size, bool antialiasing);

		public abstract void UpdateAntialiasing();

		/// <summary>
		/// Colour of selected entities drawn without a halo (the default selection colour).
		/// </summary>
		public static readonly Color selectionWithoutHaloColor = Color.OrangeRed;

		/// <summary>
		/// Front and back colours of selected entities drawn with a halo, and with a thick halo.
		/// </summary>
		public static readonly Color selectionWithHaloColor = Color.White;

		public static readonly Color selectionWithHaloBackColor = Color.OrangeRed;

		public static readonly Color selectionWithThickHaloColor = Color.White;

		public static readonly Color selectionWithThickHaloBackColor = Color.DarkOrange;

		public abstract bool InitProgDrawCompositing();

		/// <summary>
		/// Off-screen targets of the progressive drawing, made by <see cref="InitProgDrawCompositing"/>.
		/// </summary>
		public ProgDrawCompositingBase ProgDrawCompositingBase { get; set; }

		protected abstract void ClearBuffers();

		protected internal abstract void ResetRenderTarget();

		protected abstract void InitResourceBuffers(Size size);

		public abstract void ClearColor(Color color);

		public abstract void ClearDepthStencil(bool depth, bool stencil = false, int stencilValue = 0);

		public abstract void SetViewport(int[] viewport, float minDepth, float maxDepth);

		public abstract void InitializeStates();

		public abstract Color GetPixel(int x, int y);

		public abstract void Dispose();

		#endregion

		#region States

		/// <summary>The blend state set last; the SetState implementations record it here.</summary>
		public blendStateType CurrentBlendState { get; protected set; }

		public abstract void SetState(blendStateType state);

		public abstract void SetState(blendStateType state, bool force);

		public abstract void SetState(depthStencilStateType state);

		public abstract void SetState(depthStencilStateType state, bool force);

		/// <summary>
		/// The depth and stencil state set last.
		/// </summary>
		public abstract depthStencilStateType CurrentDepthStencilState { get; }

		public abstract void SetState(rasterizerStateType state);

		public abstract void SetState(rasterizerStateType state, bool force);

		public abstract void SetRasterizerState(rasterizerPolygonDrawingType polygonDrawing, rasterizerCullFaceType cullFace);

		public abstract void PushBlendState();

		public abstract void PopBlendState();

		public abstract void PushDepthStencilState();

		public abstract void PopDepthStencilState();

		public abstract void PushRasterizerState();

		public abstract void PopRasterizerState();

		/// <summary>
		/// While locked, blend state changes are ignored.
		/// </summary>
		public abstract void LockBlendState(bool locked);

		public abstract void SetColorMask(colorMaskFlags mask);

		public abstract void EnableXOR(bool enable);

		public abstract void EnableXORForTexture(bool enable, ShaderParameters shaderParams);

		public abstract void EnableMultisample(bool enable);

		public abstract void EnableLineStipple(bool enable);

		public abstract void SetLineStipple(int factor, int pattern, Camera camera);

		public abstract void EnableThickLines();

		public abstract void EnableThickPoints();

		public abstract void EnableThickLinesInPolygonLineMode();

		public abstract void EnableThickPointsInPolygonLineMode();

		public abstract void EnableStencilCompare();

		public abstract void PrepareStencilForDrawing();

		public abstract void SetupPolygonOffsetForShadow(bool shadowing, bool secondPass);

		public abstract void SetLineSize(float size, bool force = false, bool polygonLineMode = false);

		public abstract void SetPointSize(float size, bool force = false, bool polygonLineMode = false);

		/// <summary>
		/// Gets the line width set last by <see cref="SetLineSize"/>.
		/// </summary>
		public abstract float CurrentLineWidth { get; }

		/// <summary>
		/// Gets the point size set last by <see cref="SetPointSize"/>.
		/// </summary>
		public abstract float CurrentPointSize { get; }

		public abstract void SetupPolygonOffset(bool enable);

		public abstract void NormalizeNormals(bool enable);

		public abstract bool FrontFaceCW { set; }

		#endregion

		#region Matrices

		public abstract void SetMatrices(double[] projection, double[] modelView);

		public abstract void SetProjectionMatrix(double[] projection);

		public abstract void SetModelViewMatrix(double[] modelView);

		public abstract void PushModelView();

		public abstract void PopModelView();

		public abstract void PushProjection();

		public abstract void PopProjection();

		/// <summary>
		/// Saves both the projection and the model view matrices.
		/// </summary>
		public void PushMatrices()
		{
			PushProjection();
			PushModelView();
		}

		/// <summary>
		/// Restores both matrices saved by <see cref="PushMatrices"/>.
		/// </summary>
		public void PopMatrices()
		{
			PopModelView();
			PopProjection();
		}

		public abstract void MultMatrixModelView(Transformation transformation);

		/// <summary>
		/// Multiplies the model view matrix by a translation.
		/// </summary>
		public void TranslateMatrixModelView(double x, double y, double z)
		{
			MultMatrixModelView(new Translation(x, y, z));
		}

		public abstract double[] ComputePickMatrix(RectangleF zoomRect, Size size, int[] viewport);

		public abstract void SetRasterPos(float x, float y);

		#endregion

		#region Lights and materials

		/// <summary>
		/// Gets the lights set by <see cref="UpdateActiveLights(LightSettings[])"/>.
		/// </summary>
		public LightSettings[] ActiveLights
		{
			get { return activeLights; }
		}

		/// <summary>
		/// Sets the lights of the scene.
		/// </summary>
		public void UpdateActiveLights(LightSettings[] lights)
		{
			activeLights = lights ?? new LightSettings[0];
		}

		public abstract void SetLighting(bool enable);

		/// <summary>
		/// Whether lighting is on.
		/// </summary>
		public abstract bool LightingEnabled();

		public abstract void SetLightStatus(int index, bool active);

		public abstract void SetLightPosition(int index, lightType type, float[] position, float[] direction);

		public abstract void SetSceneAmbient(float[] ambient);

		public abstract void ProcessLightAttributes(bool stationary, bool planarReflections);

		/// <summary>
		/// Gets or sets the material used where an entity names none.
		/// </summary>
		public Material DefaultMaterial { get; set; }

		/// <summary>
		/// Gets the material last set by <see cref="SetMaterial"/>.
		/// </summary>
		public Material CurrentMaterial { get; private set; }

		/// <summary>
		/// Gets the color last set by <see cref="SetColorWireframe(Color, bool)"/>.
		/// </summary>
		public Color CurrentWireColor { get; private set; }

		public abstract colorMaterialType ColorMaterialMode { set; }

		/// <summary>
		/// Sets the material of the next primitives, with <paramref name="color"/> as its diffuse
		/// color when <paramref name="useColor"/> is true.
		/// </summary>
		public void SetMaterial(Material material, Color color, bool useColor)
		{
			CurrentMaterial = material;
			Color diffuse = useColor ? color : material.Diffuse;
			SetMaterialFrontAmbientAndDiffuse(diffuse, false);
		}

		/// <summary>
		/// Sets the color of the next lines and points.
		/// </summary>
		public void SetColorWireframe(Color color, bool force)
		{
			if (!force && color == CurrentWireColor)
				return;

			CurrentWireColor = color;
			ApplyColorWireframe(color);
		}

		public void SetColorWireframe(Color color)
		{
			SetColorWireframe(color, false);
		}

		/// <summary>
		/// Forgets the current wire color, so the next <see cref="SetColorWireframe(Color, bool)"/> is always applied.
		/// </summary>
		public void InitializeCurrentWireColor()
		{
			CurrentWireColor = Color.Empty;
		}

		protected abstract void ApplyColorWireframe(Color color);

		public abstract void SetMaterialFrontAmbientAndDiffuse(Color color, bool force);

		public abstract void SetMaterialBackAmbient(Color color, bool force = false);

		public abstract void SetMaterialBackDiffuse(Color color, bool force = false);

		public abstract void SetMaterialFrontAmbient(Color color, bool force);

		public abstract void SetMaterialFrontDiffuse(Color color, bool force);

		/// <summary>
		/// Sets the current color, which the material takes on as chosen by
		/// <see cref="ColorMaterialMode"/>.
		/// </summary>
		public abstract void SetColorMaterial(Color color, bool force = false);

		/// <summary>
		/// Sets both the ambient and the diffuse color of the back material.
		/// </summary>
		public void SetMaterialBackAmbientAndDiffuse(Color color, bool force = false)
		{
			SetMaterialBackAmbient(color, force);
			SetMaterialBackDiffuse(color, force);
		}

		public abstract void InitializePreviousColors();

		/// <summary>
		/// Forgets the current colors before drawing hidden lines, with one color for all of them
		/// when <paramref name="singleColor"/> is true.
		/// </summary>
		public abstract void InitializePreviousColorsHiddenLines(bool singleColor);

		#endregion

		#region Shaders

		public abstract shaderType CurrentShader { get; }

		private IEnvironment currentEnvironment;

		/// <summary>
		/// Makes <paramref name="environment"/> (null for none) the reflected environment, at the given
		/// intensity; the previous one is switched off first.
		/// </summary>
		public void SetEnvironment(IEnvironment environment, float intensity)
		{
			if (currentEnvironment != null && currentEnvironment != environment)
				currentEnvironment.Disable(this);

			currentEnvironment = environment;
			environment?.Enable(this, intensity);
		}

		/// <summary>
		/// Switches the reflected environment off.
		/// </summary>
		public void CloseEnvironment()
		{
			SetEnvironment(null, 0);
		}

		public abstract void SetShader(shaderType type, ShaderParameters shaderParams, bool force);

		public void SetShader(shaderType type, ShaderParameters shaderParams)
		{
			SetShader(type, shaderParams, false);
		}

		public void SetShader(shaderType type)
		{
			SetShader(type, null, false);
		}

		public abstract void PushShader();

		public abstract void PopShader();

		/// <summary>
		/// While locked, shader changes are ignored.
		/// </summary>
		public abstract void LockShaders(bool locked);

		/// <summary>
		/// Picks the shader <paramref name="shaderParams"/> call for, enables it and returns it.
		/// </summary>
		public abstract shaderType GetShaderAndEnable(ShaderParameters shaderParams);

		/// <summary>
		/// Sets the transformation of the block reference being drawn (a column-major 4x4 matrix,
		/// as <see cref="ShaderParameters.BlockRefTansformMatrix"/>) on the current shader.
		/// </summary>
		public abstract void SetBlockRefTransform(float[] matrix);

		public abstract void UpdateConstantBufferPerFrame(ShaderParameters shaderParams);

		public abstract void UpdateConstantBufferPerObject();

		public abstract void BeginDrawMulticolorWithAmbientAndDiffuse(ShaderParameters shaderParams);

		public abstract void EndDrawMulticolorWithAmbientAndDiffuse(ShaderParameters shaderParams);

		/// <summary>
		/// Gets the shader that also reads the alpha map, in place of <paramref name="type"/>.
		/// </summary>
		public abstract shaderType ResolveAlphaMapShader(shaderType type);

		#endregion

		#region Textures

		public abstract TextureBase CreateTexture2D();

		public abstract TextureBase CreateTexture2D(Image image, textureFilteringFunctionType minFilter, textureFilteringFunctionType magFilter, bool mipmaps, bool repeat, bool premultiply, bool flipY);


		/// <summary>
		/// Makes a one-dimensional texture of the colors (a row one pixel high, lowest value first).
		/// </summary>
		public TextureBase CreateTexture1D(Color[] colors, textureFilteringFunctionType minFilter, textureFilteringFunctionType magFilter, bool mipmaps, bool repeat)
		{
			using (var bmp = new Bitmap(colors.Length, 1))
			{
				for (int i = 0; i < colors.Length; i++)
					bmp.SetPixel(i, 0, colors[i]);
				return CreateTexture2D(bmp, minFilter, magFilter, mipmaps, repeat, false, false);
			}
		}

		/// <summary>
		/// Makes a texture with linear filtering and mipmaps.
		/// </summary>
		public TextureBase CreateTexture2D(Bitmap bitmap)
		{
			return CreateTexture2D(bitmap, textureFilteringFunctionType.LinearMipmapLinear, textureFilteringFunctionType.Linear, true, true, true, true);
		}

		public abstract void SetActiveTexture(TextureBase.textureUnitType unit);

		public abstract void CloseTexture(bool forceOff);

		public abstract void SetTextureLength(float length);

		public abstract void SetTexture1DWrapMode(bool repeat);

		public abstract void ResetTextureEnvMode();

		public abstract void DrawQuadWithTextures(TextureBase texture, float[] texCoords, byte alpha, RectangleF rectangle, float depth, bool flipY);

		public void DrawQuadWithTextures(TextureBase texture, float[] texCoords, byte alpha, RectangleF rectangle)
		{
			DrawQuadWithTextures(texture, texCoords, alpha, rectangle, 0f, false);
		}

		#endregion

		#region Shadows

		/// <summary>
		/// Gets the number of splits of the shadow map (cascades).
		/// </summary>
		public int NumberOfSplits
		{
			get { return shadowMapSplitPositions.Length; }
		}

		/// <summary>
		/// Sets the split boundaries: <paramref name="depths"/> has one more item than <paramref name="positions"/>.
		/// </summary>
		protected void SetShadowMapSplits(float[] depths, float[] positions)
		{
			shadowMapSplitDepths = depths;
			shadowMapSplitPositions = positions;
		}

		/// <summary>
		/// Gets the depth of boundary <paramref name="index"/>, from 0 (near) to <see cref="NumberOfSplits"/> (far).
		/// </summary>
		public float GetShadowMapSplitDepth(int index)
		{
			return shadowMapSplitDepths[index];
		}

		public float GetShadowMapSplitPosition(int index)
		{
			return shadowMapSplitPositions[index];
		}

		public abstract void EnableShadowMap(int split);

		public abstract void EnableShadowMapForSplitNoShaders(int split);

		public abstract void DisableShadowMap();

		public abstract void ClearShadowMaps();

		#endregion

		#region Clipping planes

		public abstract void ProcessClippingPlanes(ClippingPlaneBase[] planes, bool enable);

		public abstract void ProcessClippingPlanesVisibility(ClippingPlaneBase[] planes, bool enable);

		public abstract void DisableClipPlanes();

		#endregion

		#region Primitives

		public abstract void DrawLines(float[] vertices);

		public abstract void DrawLines(Point3D[] vertices);

		public abstract void DrawLineStrip(Point3D[] vertices);

		public abstract void DrawLineStrip(Point2D[] vertices);

		/// <summary>Draws count vertices from start on as a line strip.</summary>
		public void DrawLineStrip(Point3D[] vertices, int start, int count)
		{
			Point3D[] strip = new Point3D[count];
			Array.Copy(vertices, start, strip, 0, count);
			DrawLineStrip(strip);
		}

		public abstract void DrawLineLoop(Point3D[] vertices);

		public abstract void DrawLines2D(float[] vertices);

		public abstract void DrawPoints(Point3D[] vertices);

		public abstract void DrawTriangles2D(float[] vertices);

		public abstract void DrawTrianglesFan2D(float[] vertices);

		public abstract void DrawQuads2D(float[] vertices);

		public abstract void DrawQuad(RectangleF rectangle);

		public abstract void DrawIndexLines(IndexLine[] lines, Point3D[] vertices);

		public abstract void DrawSmoothTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals);

		public abstract void DrawPlainTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals);

		public abstract void DrawPlainTrianglesNoColors(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals);

		public abstract void DrawColorPlainTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals);

		public abstract void DrawColorSmoothTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals);

		public abstract void DrawMulticolorPlainTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals, int alpha = 255);

		public abstract void DrawMulticolorSmoothTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals, int alpha = 255);

		public abstract void DrawRichPlainTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals, PointF[] textureCoords);

		public abstract void DrawRichSmoothTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals, PointF[] textureCoords);

		public abstract void DrawTrianglesFan(Point3D[] vertices, Vector3D normal);

		public abstract void DrawTrianglesPlanar(Point3D[] vertices, IndexTriangle[] triangles, Vector3D normal);

		/// <summary>Draws the vertices taken three by three as triangles, all with one normal.</summary>
		public void DrawTriangles(Point3D[] vertices, Vector3D normal)
		{
			DrawTrianglesPlanar(vertices, SequentialTriangles(vertices.Length), normal);
		}

		/// <summary>
		/// Draws smooth triangles, textured when texture coordinates are given. With no triangles the
		/// vertices are taken three by three.
		/// </summary>
		public void DrawTriangles(Point3D[] vertices, Vector3D[] normals, IndexTriangle[] triangles, PointF[] textureCoords)
		{
			if (triangles == null)
				triangles = SequentialTriangles(vertices.Length);

			if (textureCoords != null)
				DrawRichSmoothTriangles(triangles, vertices, normals, textureCoords);
			else
				DrawSmoothTriangles(triangles, vertices, normals);
		}

		/// <summary>Draws planar triangles given as a flat list of vertex indices, three per triangle.</summary>
		public void DrawTrianglesPlanar(Point3D[] vertices, int[] triangles, Vector3D normal)
		{
			IndexTriangle[] tris = new IndexTriangle[triangles.Length / 3];
			for (int i = 0; i < tris.Length; i++)
				tris[i] = new IndexTriangle(triangles[3 * i], triangles[3 * i + 1], triangles[3 * i + 2]);
			DrawTrianglesPlanar(vertices, tris, normal);
		}

		private static IndexTriangle[] SequentialTriangles(int vertexCount)
		{
			IndexTriangle[] triangles = new IndexTriangle[vertexCount / 3];
			for (int i = 0; i < triangles.Length; i++)
				triangles[i] = new IndexTriangle(3 * i, 3 * i + 1, 3 * i + 2);
			return triangles;
		}

		public abstract void DrawTrianglesPartialWithMaterialColor(Point3D[] vertices, Vector3D[] normals, bool end);

		public abstract void DrawTrianglesPartialWithTexture(Point3D[] vertices, Vector3D[] normals, PointF[] textureCoords, bool end);

		/// <summary>
		/// Draws lines moved towards the viewer by <paramref name="offset"/>, so they show over the faces they lie on.
		/// </summary>
		public abstract void DrawLinesWithDisplacement(Point3D[] vertices, double offset, bool strip);

		public abstract void DrawIndexLinesWithDisplacement(IndexLine[] lines, Point3D[] vertices, double offset, bool strip);

		/// <summary>
		/// As above, drawn with the given hatch pattern type.
		/// </summary>
		public abstract void DrawIndexLinesWithDisplacement(IndexLine[] lines, Point3D[] vertices, double offset, int hatchMode, bool strip);

		public abstract void DrawLine(Point2D start, Point2D end);

		public abstract void DrawTriangles2D(Point2D[] vertices);

		public abstract void DrawIndexedTriangles(VBOParamsBase vboParams);

		/// <summary>
		/// Draws a triangle list: every three vertices make one triangle.
		/// </summary>
		public abstract void DrawTriangles(Point3D[] vertices);

		/// <summary>
		/// Draws the points, each in its own color.
		/// </summary>
		public abstract void DrawPointsRGB(PointRGB[] vertices);

		/// <summary>
		/// Draws one point through the buffered point drawing.
		/// </summary>
		public abstract void DrawBufferedPoint(Point3D vertex);

		/// <summary>
		/// Draws one segment from start to end, as a two-vertex line list.
		/// </summary>
		public virtual void DrawBufferedLine(Point3D start, Point3D end)
		{
			DrawLines(new Point3D[] { start, end });
		}

		/// <summary>
		/// Reads the depth buffer inside the viewFrame (x, y, width, height), row by row, and gives
		/// the value that stands for the far plane.
		/// </summary>
		public abstract short[] ReadDepthValues(int[] viewFrame, out int maxUnsignedShortValue);

		/// <summary>
		/// Compiles the shaders of the set that are not compiled yet for the current lights and
		/// shadow quality, and makes sure their lights match the active ones.
		/// </summary>
		public abstract void CheckShadersAndLights(Dictionary<shaderType, IShaderTechnique> shaders, realisticShadowQualityType shadowQuality, BackgroundSettings background);

		/// <summary>
		/// Makes the given shader set the one the next <see cref="SetShader(shaderType, ShaderParameters, bool)"/>
		/// calls pick from; with force the current shader is set again from the new set.
		/// </summary>
		public abstract void SetShaders(Dictionary<shaderType, IShaderTechnique> shaders, bool force, ShaderParameters shaderParams);

		/// <summary>
		/// Draws the primitives buffered since the last call.
		/// </summary>
		public abstract void DrawCurrentBuffer();

		/// <summary>
		/// Starts buffering triangles, drawn by the next <see cref="DrawCurrentBuffer"/>.
		/// </summary>
		public abstract void GLBeginDrawTriangles();

		public abstract void EndDrawBufferedLines();

		/// <summary>
		/// Makes the graphics data an entity (or a part of one) is compiled into; the base data holds no buffer.
		/// </summary>
		public virtual EntityGraphicsData CreateEntityGraphicsData(object parent)
		{
			return new EntityGraphicsData(parent);
		}

		/// <summary>
		/// Fills <paramref name="data"/> with the primitives <paramref name="callback"/> draws with <paramref name="param"/>.
		/// </summary>
		public abstract void Compile(EntityGraphicsData data, DrawEntityCallBack callback, object param);

		/// <summary>
		/// Draws the compiled graphics data.
		/// </summary>
		public virtual void Draw(EntityGraphicsData data)
		{
			data?.DrawBuffer(this, false);
		}

		/// <summary>
		/// Gives the diffuse material color back to the viewport's after an entity drew with its own colors.
		/// </summary>
		public abstract void ResetColorDiffuse();

		/// <summary>
		/// Draws the normals of the triangles as segments of <paramref name="length"/>.
		/// </summary>
		public abstract void DrawNormals(Point3D[] vertices, IndexTriangle[] triangles, Vector3D[] normals, double length);

		/// <summary>
		/// Draws the normals as segments of <paramref name="length"/>, one from each triangle corner.
		/// </summary>
		public abstract void DrawNormalsPerVertex(Point3D[] vertices, IndexTriangle[] triangles, Vector3D[] normals, double length);

		#endregion

		#region Selection

		/// <summary>
		/// Gets the indices of the entities drawn in <paramref name="selectionBox"/> of a selection
		/// image, where each entity was drawn with its index as color.
		/// </summary>
		public abstract int[] GetEntityIndicesFromBmp(Rectangle selectionBox, bool firstOnly, byte[] rgbValues, int bpp, int stride);

		/// <summary>
		/// Gets the color an entity index is drawn with in a selection image, the one
		/// <see cref="GetEntityIndicesFromBmp"/> reads back.
		/// </summary>
		public abstract void GetRGBForSelection(int index, out byte red, out byte green, out byte blue);

		#endregion
	}
}
