// Plain stand-in for the graphics driver layer (OpenGL and Direct3D contexts), which is not in this repository: it opens no device and draws nothing, so the controls run without a screen.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;

namespace devDept.Graphics
{
	/// <summary>
	/// An OpenGL context with no device behind it: creation succeeds, draw calls do nothing and
	/// queries give empty values.
	/// </summary>
	public class HeadlessOglRenderContext : OglRenderContext
	{
		public HeadlessOglRenderContext(Size size, ControlData controlData)
		{
		}

		/// <summary>No driver to query: the shading language version and extensions stay empty.</summary>
		public override void OpenglSetup(ControlData controlData)
		{
		}

		/// <summary>Runs the scene's draw code; with no device nothing is drawn, so the target keeps its pixels.</summary>
		public override void DrawOnTextureOrBitmap(TextureBase texture, TextureBase secondTexture, BitmapData bitmapData, int stride, bool antiAliasingAvailable, bool antiAliasing, int samples, int width, int height, drawSceneFuncDelegate drawSceneFunc, object state, bool swapBuffers, int bpp, bool lastFlag)
		{
			drawSceneFunc?.Invoke(state);
		}

		public override void InitDynamicSelectionCompositing() { }
		public override void InitStaticSelectionCompositing() { }
		public override void InitAoCompositing(bool hbao) { }
		public override void InitSilhoCompositing() { }
		public override void InitSmoothUICompositing() { }
		public override void InitStandardShaders(realisticShadowQualityType shadowQuality, ref Dictionary<shaderType, IShaderTechnique> shaders, devDept.Eyeshot.LightSettings[] lights) { }
		public override void InitBlurShader() { }
		public override void ResizeShadowMaps(System.Drawing.Size size, realisticShadowQualityType shadowQuality, ref bool resized) { }
		public override IEnvironment CompileEnvironment(System.Drawing.Image image) { return default; }
		public override void ComputeShaderShadowPasses(out int numberOfPasses, out int[] shaderPasses) { numberOfPasses = default; shaderPasses = default; }
		public override void PrepareShadersForShadowPass(int pass, int[] shaderPasses, Dictionary<shaderType, IShaderTechnique> shaders, ShaderParameters shaderParams) { }
		public override void PrepareLightsForShadow(bool planarReflections) { }
		public override void InitShadowMapData(Camera camera, Transformation transformation, int[] viewFrame) { }
		public override bool CreateShadowMap(int light, bool callDraw, ShadowMapData.GfxShadowParams shadowParams, ClippingPlaneBase[] clippingPlanes, LightSettings[] lights, Func<PlaneEquation[], object, bool> draw, object drawData) { return default; }
		public override bool IsDirect3D => false;
		public override bool HasStencil() { return default; }
		public override bool HasMultiTexture() { return default; }
		public override bool HasFBBlit() { return default; }
		public override bool HasPackedDepthStencil() { return default; }
		public override int MaxTextureSize() { return default; }
		public override bool IsValid() { return default; }
		public override bool HasShadow() { return default; }
		public override bool HasDeviceContext() { return default; }
		public override bool DepthForPostProcessingAvailable() { return default; }
		public override bool NeedsToCaptureDepth() { return default; }
		public override string GetErrorString(int errorCode) { return default; }
		public override bool Create() { return true; }
		public override void MakeCurrent() { }
		public override IntPtr DeviceContext() { return default; }
		public override IntPtr RenderingContext() { return default; }
		public override void BeginDraw() { }
		public override void EndDraw(bool swapBuffer) { }
		public override void BeginDrawForSelection() { }
		public override void EndDrawForSelection() { }
		public override void SwapBuffers() { }
		public override void Resize(Size size) { }
		public override void ReadSurface(Size controlSize, bool backBuffer, bool antialiasing) { }
		public override void PaintBackBuffer(Size size, Camera camera, bool antialiasing) { }
		public override void ResizeSurfacesForCapture(Size size, bool antialiasing) { }
		public override void UpdateAntialiasing() { }
		public override bool InitProgDrawCompositing() { return default; }
		protected override void ClearBuffers() { }
		protected internal override void ResetRenderTarget() { }
		protected override void InitResourceBuffers(Size size) { }
		public override void ClearColor(Color color) { }
		public override void ClearDepthStencil(bool depth, bool stencil = false, int stencilValue = 0) { }
		public override void SetViewport(int[] viewport, float minDepth, float maxDepth) { }
		public override void InitializeStates() { }
		public override Color GetPixel(int x, int y) { return default; }
		public override void Dispose() { }
		public override void SetState(blendStateType state) { }
		public override void SetState(blendStateType state, bool force) { }
		public override void SetState(depthStencilStateType state) { }
		public override void SetState(depthStencilStateType state, bool force) { }
		public override depthStencilStateType CurrentDepthStencilState => default;
		public override void SetState(rasterizerStateType state) { }
		public override void SetState(rasterizerStateType state, bool force) { }
		public override void SetRasterizerState(rasterizerPolygonDrawingType polygonDrawing, rasterizerCullFaceType cullFace) { }
		public override void PushBlendState() { }
		public override void PopBlendState() { }
		public override void PushDepthStencilState() { }
		public override void PopDepthStencilState() { }
		public override void PushRasterizerState() { }
		public override void PopRasterizerState() { }
		public override void LockBlendState(bool locked) { }
		public override void SetColorMask(colorMaskFlags mask) { }
		public override void EnableXOR(bool enable) { }
		public override void EnableXORForTexture(bool enable, ShaderParameters shaderParams) { }
		public override void EnableMultisample(bool enable) { }
		public override void EnableLineStipple(bool enable) { }
		public override void SetLineStipple(int factor, int pattern, Camera camera) { }
		public override void EnableThickLines() { }
		public override void EnableThickPoints() { }
		public override void EnableThickLinesInPolygonLineMode() { }
		public override void EnableThickPointsInPolygonLineMode() { }
		public override void EnableStencilCompare() { }
		public override void PrepareStencilForDrawing() { }
		public override void SetupPolygonOffsetForShadow(bool shadowing, bool secondPass) { }
		public override void SetLineSize(float size, bool force = false, bool polygonLineMode = false) { }
		public override void SetPointSize(float size, bool force = false, bool polygonLineMode = false) { }
		public override float CurrentLineWidth => default;
		public override float CurrentPointSize => default;
		public override void SetupPolygonOffset(bool enable) { }
		public override void NormalizeNormals(bool enable) { }
		public override bool FrontFaceCW { set { } }
		public override void SetMatrices(double[] projection, double[] modelView) { }
		public override void SetProjectionMatrix(double[] projection) { }
		public override void SetModelViewMatrix(double[] modelView) { }
		public override void PushModelView() { }
		public override void PopModelView() { }
		public override void PushProjection() { }
		public override void PopProjection() { }
		public override void MultMatrixModelView(Transformation transformation) { }
		public override double[] ComputePickMatrix(RectangleF zoomRect, Size size, int[] viewport) { return default; }
		public override void SetRasterPos(float x, float y) { }
		public override void SetLighting(bool enable) { }
		public override bool LightingEnabled() { return default; }
		public override void SetLightStatus(int index, bool active) { }
		public override void SetLightPosition(int index, lightType type, float[] position, float[] direction) { }
		public override void SetSceneAmbient(float[] ambient) { }
		public override void ProcessLightAttributes(bool stationary, bool planarReflections) { }
		public override colorMaterialType ColorMaterialMode { set { } }
		protected override void ApplyColorWireframe(Color color) { }
		public override void SetMaterialFrontAmbientAndDiffuse(Color color, bool force) { }
		public override void SetMaterialBackAmbient(Color color, bool force = false) { }
		public override void SetMaterialBackDiffuse(Color color, bool force = false) { }
		public override void SetMaterialFrontAmbient(Color color, bool force) { }
		public override void SetMaterialFrontDiffuse(Color color, bool force) { }
		public override void SetColorMaterial(Color color, bool force = false) { }
		public override void InitializePreviousColors() { }
		public override void InitializePreviousColorsHiddenLines(bool singleColor) { }
		public override shaderType CurrentShader => default;
		public override void SetShader(shaderType type, ShaderParameters shaderParams, bool force) { }
		public override void PushShader() { }
		public override void PopShader() { }
		public override void LockShaders(bool locked) { }
		public override shaderType GetShaderAndEnable(ShaderParameters shaderParams) { return default; }
		public override void SetBlockRefTransform(float[] matrix) { }
		public override void UpdateConstantBufferPerFrame(ShaderParameters shaderParams) { }
		public override void UpdateConstantBufferPerObject() { }
		public override void BeginDrawMulticolorWithAmbientAndDiffuse(ShaderParameters shaderParams) { }
		public override void EndDrawMulticolorWithAmbientAndDiffuse(ShaderParameters shaderParams) { }
		public override shaderType ResolveAlphaMapShader(shaderType type) { return default; }
		public override TextureBase CreateTexture2D() { return default; }
		public override TextureBase CreateTexture2D(Image image, textureFilteringFunctionType minFilter, textureFilteringFunctionType magFilter, bool mipmaps, bool repeat, bool premultiply, bool flipY) { return default; }
		public override void SetActiveTexture(TextureBase.textureUnitType unit) { }
		public override void CloseTexture(bool forceOff) { }
		public override void SetTextureLength(float length) { }
		public override void SetTexture1DWrapMode(bool repeat) { }
		public override void ResetTextureEnvMode() { }
		public override void DrawQuadWithTextures(TextureBase texture, float[] texCoords, byte alpha, RectangleF rectangle, float depth, bool flipY) { }
		public override void EnableShadowMap(int split) { }
		public override void EnableShadowMapForSplitNoShaders(int split) { }
		public override void DisableShadowMap() { }
		public override void ClearShadowMaps() { }
		public override void ProcessClippingPlanes(ClippingPlaneBase[] planes, bool enable) { }
		public override void ProcessClippingPlanesVisibility(ClippingPlaneBase[] planes, bool enable) { }
		public override void DisableClipPlanes() { }
		public override void DrawLines(float[] vertices) { }
		public override void DrawLines(Point3D[] vertices) { }
		public override void DrawLineStrip(Point3D[] vertices) { }
		public override void DrawLineStrip(Point2D[] vertices) { }
		public override void DrawLineLoop(Point3D[] vertices) { }
		public override void DrawLines2D(float[] vertices) { }
		public override void DrawPoints(Point3D[] vertices) { }
		public override void DrawTriangles2D(float[] vertices) { }
		public override void DrawTrianglesFan2D(float[] vertices) { }
		public override void DrawQuads2D(float[] vertices) { }
		public override void DrawQuad(RectangleF rectangle) { }
		public override void DrawIndexLines(IndexLine[] lines, Point3D[] vertices) { }
		public override void DrawSmoothTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals) { }
		public override void DrawPlainTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals) { }
		public override void DrawPlainTrianglesNoColors(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals) { }
		public override void DrawColorPlainTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals) { }
		public override void DrawColorSmoothTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals) { }
		public override void DrawMulticolorPlainTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals, int alpha = 255) { }
		public override void DrawMulticolorSmoothTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals, int alpha = 255) { }
		public override void DrawRichPlainTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals, PointF[] textureCoords) { }
		public override void DrawRichSmoothTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals, PointF[] textureCoords) { }
		public override void DrawTrianglesFan(Point3D[] vertices, Vector3D normal) { }
		public override void DrawTrianglesPlanar(Point3D[] vertices, IndexTriangle[] triangles, Vector3D normal) { }
		public override void DrawTrianglesPartialWithMaterialColor(Point3D[] vertices, Vector3D[] normals, bool end) { }
		public override void DrawTrianglesPartialWithTexture(Point3D[] vertices, Vector3D[] normals, PointF[] textureCoords, bool end) { }
		public override void DrawLinesWithDisplacement(Point3D[] vertices, double offset, bool strip) { }
		public override void DrawIndexLinesWithDisplacement(IndexLine[] lines, Point3D[] vertices, double offset, bool strip) { }
		public override void DrawIndexLinesWithDisplacement(IndexLine[] lines, Point3D[] vertices, double offset, int hatchMode, bool strip) { }
		public override void DrawLine(Point2D start, Point2D end) { }
		public override void DrawTriangles2D(Point2D[] vertices) { }
		public override void DrawIndexedTriangles(VBOParamsBase vboParams) { }
		public override void DrawTriangles(Point3D[] vertices) { }
		public override void DrawPointsRGB(PointRGB[] vertices) { }
		public override void DrawBufferedPoint(Point3D vertex) { }
		public override short[] ReadDepthValues(int[] viewFrame, out int maxUnsignedShortValue) { maxUnsignedShortValue = default; return default; }
		public override void CheckShadersAndLights(Dictionary<shaderType, IShaderTechnique> shaders, realisticShadowQualityType shadowQuality, BackgroundSettings background) { }
		public override void SetShaders(Dictionary<shaderType, IShaderTechnique> shaders, bool force, ShaderParameters shaderParams) { }
		public override void DrawCurrentBuffer() { }
		public override void GLBeginDrawTriangles() { }
		public override void EndDrawBufferedLines() { }
		public override void Compile(EntityGraphicsData data, DrawEntityCallBack callback, object param) { }
		public override void ResetColorDiffuse() { }
		public override void DrawNormals(Point3D[] vertices, IndexTriangle[] triangles, Vector3D[] normals, double length) { }
		public override void DrawNormalsPerVertex(Point3D[] vertices, IndexTriangle[] triangles, Vector3D[] normals, double length) { }
		public override int[] GetEntityIndicesFromBmp(Rectangle selectionBox, bool firstOnly, byte[] rgbValues, int bpp, int stride) { return default; }
		public override void GetRGBForSelection(int index, out byte red, out byte green, out byte blue) { red = (byte)(index & 0xFF); green = (byte)((index >> 8) & 0xFF); blue = (byte)((index >> 16) & 0xFF); }
	}

	/// <summary>
	/// A Direct3D context for Windows Forms with no device behind it: creation succeeds, draw calls
	/// do nothing and queries give empty values.
	/// </summary>
	public class D3DRenderContextWF : RenderContextBase
	{
		public D3DRenderContextWF(Size size, ControlData controlData)
		{
		}

		/// <summary>Runs the scene's draw code; with no device nothing is drawn, so the target keeps its pixels.</summary>
		public override void DrawOnTextureOrBitmap(TextureBase texture, TextureBase secondTexture, BitmapData bitmapData, int stride, bool antiAliasingAvailable, bool antiAliasing, int samples, int width, int height, drawSceneFuncDelegate drawSceneFunc, object state, bool swapBuffers, int bpp, bool lastFlag)
		{
			drawSceneFunc?.Invoke(state);
		}

		public override void InitDynamicSelectionCompositing() { }
		public override void InitStaticSelectionCompositing() { }
		public override void InitAoCompositing(bool hbao) { }
		public override void InitSilhoCompositing() { }
		public override void InitSmoothUICompositing() { }
		public override void InitStandardShaders(realisticShadowQualityType shadowQuality, ref Dictionary<shaderType, IShaderTechnique> shaders, devDept.Eyeshot.LightSettings[] lights) { }
		public override void InitBlurShader() { }
		public override void ResizeShadowMaps(System.Drawing.Size size, realisticShadowQualityType shadowQuality, ref bool resized) { }
		public override IEnvironment CompileEnvironment(System.Drawing.Image image) { return default; }
		public override void ComputeShaderShadowPasses(out int numberOfPasses, out int[] shaderPasses) { numberOfPasses = default; shaderPasses = default; }
		public override void PrepareShadersForShadowPass(int pass, int[] shaderPasses, Dictionary<shaderType, IShaderTechnique> shaders, ShaderParameters shaderParams) { }
		public override void PrepareLightsForShadow(bool planarReflections) { }
		public override void InitShadowMapData(Camera camera, Transformation transformation, int[] viewFrame) { }
		public override bool CreateShadowMap(int light, bool callDraw, ShadowMapData.GfxShadowParams shadowParams, ClippingPlaneBase[] clippingPlanes, LightSettings[] lights, Func<PlaneEquation[], object, bool> draw, object drawData) { return default; }
		public override bool IsDirect3D => true;
		public override bool HasStencil() { return default; }
		public override bool HasMultiTexture() { return default; }
		public override bool HasFBBlit() { return default; }
		public override bool HasPackedDepthStencil() { return default; }
		public override int MaxTextureSize() { return default; }
		public override bool IsValid() { return default; }
		public override bool HasShadow() { return default; }
		public override bool HasDeviceContext() { return default; }
		public override bool DepthForPostProcessingAvailable() { return default; }
		public override bool NeedsToCaptureDepth() { return default; }
		public override string GetErrorString(int errorCode) { return default; }
		public override bool Create() { return true; }
		public override void MakeCurrent() { }
		public override IntPtr DeviceContext() { return default; }
		public override IntPtr RenderingContext() { return default; }
		public override void BeginDraw() { }
		public override void EndDraw(bool swapBuffer) { }
		public override void BeginDrawForSelection() { }
		public override void EndDrawForSelection() { }
		public override void SwapBuffers() { }
		public override void Resize(Size size) { }
		public override void ReadSurface(Size controlSize, bool backBuffer, bool antialiasing) { }
		public override void PaintBackBuffer(Size size, Camera camera, bool antialiasing) { }
		public override void ResizeSurfacesForCapture(Size size, bool antialiasing) { }
		public override void UpdateAntialiasing() { }
		public override bool InitProgDrawCompositing() { return default; }
		protected override void ClearBuffers() { }
		protected internal override void ResetRenderTarget() { }
		protected override void InitResourceBuffers(Size size) { }
		public override void ClearColor(Color color) { }
		public override void ClearDepthStencil(bool depth, bool stencil = false, int stencilValue = 0) { }
		public override void SetViewport(int[] viewport, float minDepth, float maxDepth) { }
		public override void InitializeStates() { }
		public override Color GetPixel(int x, int y) { return default; }
		public override void Dispose() { }
		public override void SetState(blendStateType state) { }
		public override void SetState(blendStateType state, bool force) { }
		public override void SetState(depthStencilStateType state) { }
		public override void SetState(depthStencilStateType state, bool force) { }
		public override depthStencilStateType CurrentDepthStencilState => default;
		public override void SetState(rasterizerStateType state) { }
		public override void SetState(rasterizerStateType state, bool force) { }
		public override void SetRasterizerState(rasterizerPolygonDrawingType polygonDrawing, rasterizerCullFaceType cullFace) { }
		public override void PushBlendState() { }
		public override void PopBlendState() { }
		public override void PushDepthStencilState() { }
		public override void PopDepthStencilState() { }
		public override void PushRasterizerState() { }
		public override void PopRasterizerState() { }
		public override void LockBlendState(bool locked) { }
		public override void SetColorMask(colorMaskFlags mask) { }
		public override void EnableXOR(bool enable) { }
		public override void EnableXORForTexture(bool enable, ShaderParameters shaderParams) { }
		public override void EnableMultisample(bool enable) { }
		public override void EnableLineStipple(bool enable) { }
		public override void SetLineStipple(int factor, int pattern, Camera camera) { }
		public override void EnableThickLines() { }
		public override void EnableThickPoints() { }
		public override void EnableThickLinesInPolygonLineMode() { }
		public override void EnableThickPointsInPolygonLineMode() { }
		public override void EnableStencilCompare() { }
		public override void PrepareStencilForDrawing() { }
		public override void SetupPolygonOffsetForShadow(bool shadowing, bool secondPass) { }
		public override void SetLineSize(float size, bool force = false, bool polygonLineMode = false) { }
		public override void SetPointSize(float size, bool force = false, bool polygonLineMode = false) { }
		public override float CurrentLineWidth => default;
		public override float CurrentPointSize => default;
		public override void SetupPolygonOffset(bool enable) { }
		public override void NormalizeNormals(bool enable) { }
		public override bool FrontFaceCW { set { } }
		public override void SetMatrices(double[] projection, double[] modelView) { }
		public override void SetProjectionMatrix(double[] projection) { }
		public override void SetModelViewMatrix(double[] modelView) { }
		public override void PushModelView() { }
		public override void PopModelView() { }
		public override void PushProjection() { }
		public override void PopProjection() { }
		public override void MultMatrixModelView(Transformation transformation) { }
		public override double[] ComputePickMatrix(RectangleF zoomRect, Size size, int[] viewport) { return default; }
		public override void SetRasterPos(float x, float y) { }
		public override void SetLighting(bool enable) { }
		public override bool LightingEnabled() { return default; }
		public override void SetLightStatus(int index, bool active) { }
		public override void SetLightPosition(int index, lightType type, float[] position, float[] direction) { }
		public override void SetSceneAmbient(float[] ambient) { }
		public override void ProcessLightAttributes(bool stationary, bool planarReflections) { }
		public override colorMaterialType ColorMaterialMode { set { } }
		protected override void ApplyColorWireframe(Color color) { }
		public override void SetMaterialFrontAmbientAndDiffuse(Color color, bool force) { }
		public override void SetMaterialBackAmbient(Color color, bool force = false) { }
		public override void SetMaterialBackDiffuse(Color color, bool force = false) { }
		public override void SetMaterialFrontAmbient(Color color, bool force) { }
		public override void SetMaterialFrontDiffuse(Color color, bool force) { }
		public override void SetColorMaterial(Color color, bool force = false) { }
		public override void InitializePreviousColors() { }
		public override void InitializePreviousColorsHiddenLines(bool singleColor) { }
		public override shaderType CurrentShader => default;
		public override void SetShader(shaderType type, ShaderParameters shaderParams, bool force) { }
		public override void PushShader() { }
		public override void PopShader() { }
		public override void LockShaders(bool locked) { }
		public override shaderType GetShaderAndEnable(ShaderParameters shaderParams) { return default; }
		public override void SetBlockRefTransform(float[] matrix) { }
		public override void UpdateConstantBufferPerFrame(ShaderParameters shaderParams) { }
		public override void UpdateConstantBufferPerObject() { }
		public override void BeginDrawMulticolorWithAmbientAndDiffuse(ShaderParameters shaderParams) { }
		public override void EndDrawMulticolorWithAmbientAndDiffuse(ShaderParameters shaderParams) { }
		public override shaderType ResolveAlphaMapShader(shaderType type) { return default; }
		public override TextureBase CreateTexture2D() { return default; }
		public override TextureBase CreateTexture2D(Image image, textureFilteringFunctionType minFilter, textureFilteringFunctionType magFilter, bool mipmaps, bool repeat, bool premultiply, bool flipY) { return default; }
		public override void SetActiveTexture(TextureBase.textureUnitType unit) { }
		public override void CloseTexture(bool forceOff) { }
		public override void SetTextureLength(float length) { }
		public override void SetTexture1DWrapMode(bool repeat) { }
		public override void ResetTextureEnvMode() { }
		public override void DrawQuadWithTextures(TextureBase texture, float[] texCoords, byte alpha, RectangleF rectangle, float depth, bool flipY) { }
		public override void EnableShadowMap(int split) { }
		public override void EnableShadowMapForSplitNoShaders(int split) { }
		public override void DisableShadowMap() { }
		public override void ClearShadowMaps() { }
		public override void ProcessClippingPlanes(ClippingPlaneBase[] planes, bool enable) { }
		public override void ProcessClippingPlanesVisibility(ClippingPlaneBase[] planes, bool enable) { }
		public override void DisableClipPlanes() { }
		public override void DrawLines(float[] vertices) { }
		public override void DrawLines(Point3D[] vertices) { }
		public override void DrawLineStrip(Point3D[] vertices) { }
		public override void DrawLineStrip(Point2D[] vertices) { }
		public override void DrawLineLoop(Point3D[] vertices) { }
		public override void DrawLines2D(float[] vertices) { }
		public override void DrawPoints(Point3D[] vertices) { }
		public override void DrawTriangles2D(float[] vertices) { }
		public override void DrawTrianglesFan2D(float[] vertices) { }
		public override void DrawQuads2D(float[] vertices) { }
		public override void DrawQuad(RectangleF rectangle) { }
		public override void DrawIndexLines(IndexLine[] lines, Point3D[] vertices) { }
		public override void DrawSmoothTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals) { }
		public override void DrawPlainTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals) { }
		public override void DrawPlainTrianglesNoColors(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals) { }
		public override void DrawColorPlainTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals) { }
		public override void DrawColorSmoothTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals) { }
		public override void DrawMulticolorPlainTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals, int alpha = 255) { }
		public override void DrawMulticolorSmoothTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals, int alpha = 255) { }
		public override void DrawRichPlainTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals, PointF[] textureCoords) { }
		public override void DrawRichSmoothTriangles(IndexTriangle[] triangles, Point3D[] vertices, Vector3D[] normals, PointF[] textureCoords) { }
		public override void DrawTrianglesFan(Point3D[] vertices, Vector3D normal) { }
		public override void DrawTrianglesPlanar(Point3D[] vertices, IndexTriangle[] triangles, Vector3D normal) { }
		public override void DrawTrianglesPartialWithMaterialColor(Point3D[] vertices, Vector3D[] normals, bool end) { }
		public override void DrawTrianglesPartialWithTexture(Point3D[] vertices, Vector3D[] normals, PointF[] textureCoords, bool end) { }
		public override void DrawLinesWithDisplacement(Point3D[] vertices, double offset, bool strip) { }
		public override void DrawIndexLinesWithDisplacement(IndexLine[] lines, Point3D[] vertices, double offset, bool strip) { }
		public override void DrawIndexLinesWithDisplacement(IndexLine[] lines, Point3D[] vertices, double offset, int hatchMode, bool strip) { }
		public override void DrawLine(Point2D start, Point2D end) { }
		public override void DrawTriangles2D(Point2D[] vertices) { }
		public override void DrawIndexedTriangles(VBOParamsBase vboParams) { }
		public override void DrawTriangles(Point3D[] vertices) { }
		public override void DrawPointsRGB(PointRGB[] vertices) { }
		public override void DrawBufferedPoint(Point3D vertex) { }
		public override short[] ReadDepthValues(int[] viewFrame, out int maxUnsignedShortValue) { maxUnsignedShortValue = default; return default; }
		public override void CheckShadersAndLights(Dictionary<shaderType, IShaderTechnique> shaders, realisticShadowQualityType shadowQuality, BackgroundSettings background) { }
		public override void SetShaders(Dictionary<shaderType, IShaderTechnique> shaders, bool force, ShaderParameters shaderParams) { }
		public override void DrawCurrentBuffer() { }
		public override void GLBeginDrawTriangles() { }
		public override void EndDrawBufferedLines() { }
		public override void Compile(EntityGraphicsData data, DrawEntityCallBack callback, object param) { }
		public override void ResetColorDiffuse() { }
		public override void DrawNormals(Point3D[] vertices, IndexTriangle[] triangles, Vector3D[] normals, double length) { }
		public override void DrawNormalsPerVertex(Point3D[] vertices, IndexTriangle[] triangles, Vector3D[] normals, double length) { }
		public override int[] GetEntityIndicesFromBmp(Rectangle selectionBox, bool firstOnly, byte[] rgbValues, int bpp, int stride) { return default; }
		public override void GetRGBForSelection(int index, out byte red, out byte green, out byte blue) { red = (byte)(index & 0xFF); green = (byte)((index >> 8) & 0xFF); blue = (byte)((index >> 16) & 0xFF); }
	}
}
