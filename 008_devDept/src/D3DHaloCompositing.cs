/*
 * Supplies the Direct3D side of halo compositing through an offscreen color and depth texture
 * pair, a halo shader and a set of shader constants. InitTargets recreates both textures at the
 * requested size, and InitShaders builds the shader once per render context and caches it there.
 * Update packs the halo colors and widths into a RenderState on the context, ClearForInit resets
 * both textures, and SetTarget binds them for drawing. Update and SetTarget use the textures
 * without null checks, so InitTargets must have run first.
 */
using devDept.Graphics;
using System;
using System.Drawing;

#nullable disable
internal sealed class D3DHaloCompositing : HaloSelectionCompositingBase
{
  private const textureFilteringFunctionType DefaultFiltering = default(textureFilteringFunctionType);
  /// <summary>
  /// Key for the shader in the parent context's Shaders dictionary, so a later InitShaders on the
  /// same context reuses the cached instance.
  /// </summary>
  private const shaderType HaloShaderType = (shaderType) 20;

  protected override bool InitTargets(Size size)
  {
    D3DRenderContext renderContext = (D3DRenderContext) this.ParentRenderContext;
    // Disposing before reallocating releases the old textures when InitTargets runs again, for
    // example after a resize.
    this._texColor?.Dispose();
    this._texDepth?.Dispose();
    this._texColor = new D3DTexture2D();
    this._texDepth = new D3DTextureDepth();
    this._texColor.AllocateMemory(renderContext, true, size.Width, size.Height, DefaultFiltering, DefaultFiltering, false, false, IntPtr.Zero, false);
    this._texDepth.AllocateMemory(renderContext, true, size.Width, size.Height, DefaultFiltering, DefaultFiltering, false, false, IntPtr.Zero, false);
    base.InitTargets(size);
    return true;
  }

  protected override bool InitShaders()
  {
    if (!(this.ParentRenderContext is D3DRenderContext parentRenderContext))
      return false;
    // A renderer with a major version below 10 gets false and no Shader.
    if (this.ParentRenderContext.RendererVersion.Major < 10)
      return false;
    if (this.ParentRenderContext.Shaders.ContainsKey(HaloShaderType))
    {
      this.Shader = this.ParentRenderContext.Shaders[HaloShaderType];
      return true;
    }
    wf shaderHolder = new wf();
    // The vertex layout has three elements in slot 0: two three-float vectors, then one two-float
    // vector, with each later element placed directly after the previous one by AppendAligned.
    shaderHolder.Shader = new ParameterBinding<cih, RenderState>(parentRenderContext.apss, parentRenderContext.apti, ResourceStrings.GetString(984977284), new SharpDX.Direct3D11.InputElement[3]
    {
      new SharpDX.Direct3D11.InputElement(ResourceStrings.GetString(984977077), 0, SharpDX.DXGI.Format.R32G32B32_Float, 0, 0),
      new SharpDX.Direct3D11.InputElement(ResourceStrings.GetString(984977066), 0, SharpDX.DXGI.Format.R32G32B32_Float, SharpDX.Direct3D11.InputElement.AppendAligned, 0),
      new SharpDX.Direct3D11.InputElement(ResourceStrings.GetString(984977241), 0, SharpDX.DXGI.Format.R32G32_Float, SharpDX.Direct3D11.InputElement.AppendAligned, 0)
    }, new IntPoint(0, -1), new IntPoint(-1, 1), false);
    this.Shader = shaderHolder;
    parentRenderContext.Shaders.Add(HaloShaderType, this.Shader);
    return true;
  }

  protected internal override void Update(
    Color innerColor,
    Color outerColor,
    Color frontColor,
    Color backColor,
    int polygonWidth,
    int wireWidth)
  {
    base.Update(innerColor, outerColor, frontColor, backColor, polygonWidth, wireWidth);
    // Byte channels are scaled to 0–1, so 255 becomes 1 and 51 becomes 0.2. FirstVector carries
    // the texture size and SecondVector its per-axis reciprocal, so an 800 x 600 texture gives
    // 0.00125 and about 0.001667.
    RenderState renderState = new RenderState()
    {
      Width = HaloWidthPolygons,
      Height = HaloWidthWires,
      FirstVector = new SharpDX.Vector2(this._texColor.Size.Width, (float) this._texColor.Size.Height),
      SecondVector = new SharpDX.Vector2(1f / this._texColor.Size.Width, 1f / this._texColor.Size.Height),
      FirstSlot = new SharpDX.Vector4(HaloInnerColor.R / 255f, HaloInnerColor.G / 255f, HaloInnerColor.B / 255f, HaloInnerColor.A / 255f),
      SecondSlot = new SharpDX.Vector4(HaloOuterColor.R / 255f, HaloOuterColor.G / 255f, HaloOuterColor.B / 255f, HaloOuterColor.A / 255f),
      ThirdSlot = new SharpDX.Vector4(FillColorFront.R / 255f, FillColorFront.G / 255f, FillColorFront.B / 255f, FillColorFront.A / 255f),
      FourthSlot = new SharpDX.Vector4(FillColorBack.R / 255f, FillColorBack.G / 255f, FillColorBack.B / 255f, FillColorBack.A / 255f)
    };
    this.ParentRenderContext.aqcw.yzv = renderState;
  }

  protected override void ClearForInit()
  {
    // Nothing is cleared until InitTargets has created both textures.
    if (this._texColor == null || this._texDepth == null)
      return;
    D3DRenderContext parentRenderContext = (D3DRenderContext) this.ParentRenderContext;
    if (this._texColor is D3DTexture2D texColor)
      parentRenderContext.aptc.adzs(texColor.apwt, (FloatVector4) parentRenderContext.apvl(HaloSelectionCompositingBase.ClearColor));
    if (this._texDepth is D3DTextureDepth texDepth)
      parentRenderContext.aptc.adzu(texDepth.apxc, xi.Depth, 1f, 0);
  }

  protected internal override void SetTarget()
  {
    D3DRenderContext parentRenderContext = (D3DRenderContext) this.ParentRenderContext;
    parentRenderContext.apvw();
    // The hard casts throw InvalidCastException if the textures are not the Direct3D types that
    // InitTargets creates.
    parentRenderContext.__n81e5ccbe413c76485e7f693f(new D3DRenderContext.dej(((D3DTexture2D) this._texColor).apwt, ((D3DTextureDepth) this._texDepth).apxc));
  }
}
