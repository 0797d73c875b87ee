/*
 * Builds the Direct3D render targets and shader passes for silhouette compositing, then binds one
 * target at a time. InitTargets recreates the clean-depth texture, two color textures and a
 * solid-white texture at the given size. InitShaders creates four passes that share one input
 * layout and registers them on the render context. UpdateSilhoData copies the base class's
 * silhouette parameters into the per-render constant block. SetTarget switches output to one of
 * the three render-target textures.
 */
using devDept.Graphics;
using System.Drawing;

internal sealed class D3DSilhouetteCompositor : SilhoCompositingBase
{
	public D3DSilhouetteCompositor()
	{
	}

	protected override bool InitTargets(Size size)
	{
		// The discarded cast throws InvalidCastException before any texture is touched if the
		// parent context is not a D3DRenderContext.
		_ = (D3DRenderContext)ParentRenderContext;
		// Each call first disposes the previous textures, so a resize releases them before new
		// ones of the new size are made.
		_cleanDepthTexture?.Dispose();
		_silhoColorTexture0?.Dispose();
		_silhoColorTexture1?.Dispose();
		_solidWhiteTexture?.Dispose();
		_cleanDepthTexture = new D3DTexture2D();
		_silhoColorTexture0 = new D3DTexture2D();
		_silhoColorTexture1 = new D3DTexture2D();
		_solidWhiteTexture = new D3DTexture2D();
		((D3DTexture2D)_cleanDepthTexture).Initialize(ParentRenderContext, size, BufferMode.DynamicTexture, BufferUsage.RenderTargetTexture, ColorValue3.R32_Float, BufferAccess.ShaderResource | BufferAccess.RenderTarget, new IntPair(1, 0));
		((D3DTexture2D)_cleanDepthTexture).RenderTargetView = new NativeObjectRef(((D3DRenderContext)ParentRenderContext).Device, ((D3DTexture2D)_cleanDepthTexture).Resource);
		((D3DTexture2D)_cleanDepthTexture).ShaderResourceView = new ComObjectWrapper3(((D3DRenderContext)ParentRenderContext).Device, ((D3DTexture2D)_cleanDepthTexture).Resource);
		// The clean-depth texture is a single-channel 32-bit float target with render-target and
		// shader-resource views but no sampler; both color textures are set up through
		// InitColorTarget.
		InitColorTarget((D3DTexture2D)_silhoColorTexture0, size);
		InitColorTarget((D3DTexture2D)_silhoColorTexture1, size);
		((D3DTexture2D)_solidWhiteTexture).Initialize(ParentRenderContext, new Size(2, 2), BufferMode.DynamicTexture, BufferUsage.RenderTargetTexture, ColorValue3.B8G8R8A8_UNorm, BufferAccess.ShaderResource, new IntPair(1, 0));
		((D3DTexture2D)_solidWhiteTexture).ShaderResourceView = new ComObjectWrapper3(((D3DRenderContext)ParentRenderContext).Device, ((D3DTexture2D)_solidWhiteTexture).Resource);
		((D3DTexture2D)_solidWhiteTexture).TextureSampler = ((D3DRenderContext)ParentRenderContext).CreateSamplerState(Orientation.Linear, false, false, ((D3DRenderContext)ParentRenderContext).Device, 0f);
		using System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(2, 2, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
		// All four pixels are set white so the 2x2 texture samples as solid white. The bitmap is
		// disposed when the method returns, after Load has used it.
		bitmap.SetPixel(0, 1, Color.White);
		bitmap.SetPixel(1, 1, Color.White);
		bitmap.SetPixel(0, 0, Color.White);
		bitmap.SetPixel(1, 0, Color.White);
		_solidWhiteTexture.Load(ParentRenderContext, bitmap, textureFilteringFunctionType.Linear, textureFilteringFunctionType.Linear, false, false, false, false, false);
		return true;
	}

	/// <summary>
	/// Creates a 16-bit-per-channel float target at the given size, with render-target and
	/// shader-resource views and a linear sampler.
	/// </summary>
	private void InitColorTarget(D3DTexture2D texture, Size size)
	{
		texture.Initialize(ParentRenderContext, size, BufferMode.DynamicTexture, BufferUsage.RenderTargetTexture, ColorValue3.R16G16B16A16_Float, BufferAccess.ShaderResource | BufferAccess.RenderTarget, new IntPair(1, 0));
		texture.RenderTargetView = new NativeObjectRef(((D3DRenderContext)ParentRenderContext).Device, texture.Resource);
		texture.ShaderResourceView = new ComObjectWrapper3(((D3DRenderContext)ParentRenderContext).Device, texture.Resource);
		texture.TextureSampler = ((D3DRenderContext)ParentRenderContext).CreateSamplerState(Orientation.Linear, false, false, ((D3DRenderContext)ParentRenderContext).Device, 0f);
	}

	/// <summary>
	/// Returns false without creating anything unless the parent is a D3DRenderContext whose
	/// renderer major version is at least 11.
	/// </summary>
	protected override bool InitShaders()
	{
		if (!(ParentRenderContext is D3DRenderContext))
		{
			return false;
		}
		if (ParentRenderContext.RendererVersion.Major < 11)
		{
			return false;
		}
		D3DRenderContext parentRenderContext = (D3DRenderContext)ParentRenderContext;
		ShaderPass pass = new ShaderPass();
		// Every pass uses the same layout of two three-float elements and one two-float element,
		// laid out one after another by AppendAlignedElement.
		pass.Shader = new ResourceShaderProgram<StateBlob, ControlStateBlock>(parentRenderContext.Device, parentRenderContext.ShaderVersion, StringTable.Get(873639955), new InputElement[3]
		{
			new InputElement(StringTable.Get(873627983), 0, ColorValue3.R32G32B32_Float, 0, 0),
			new InputElement(StringTable.Get(873628094), 0, ColorValue3.R32G32B32_Float, InputElement.AppendAlignedElement(), 0),
			new InputElement(StringTable.Get(873628075), 0, ColorValue3.R32G32_Float, InputElement.AppendAlignedElement(), 0)
		}, new SharpDX.Point(0, -1), new SharpDX.Point(0, 1), false);
		base.CleanDepth = pass;
		pass = new ShaderPass();
		pass.Shader = new ResourceShaderProgram<StateBlob, ControlStateBlock>(parentRenderContext.Device, parentRenderContext.ShaderVersion, StringTable.Get(873639936), new InputElement[3]
		{
			new InputElement(StringTable.Get(873627983), 0, ColorValue3.R32G32B32_Float, 0, 0),
			new InputElement(StringTable.Get(873628094), 0, ColorValue3.R32G32B32_Float, InputElement.AppendAlignedElement(), 0),
			new InputElement(StringTable.Get(873628075), 0, ColorValue3.R32G32_Float, InputElement.AppendAlignedElement(), 0)
		}, new SharpDX.Point(0, -1), new SharpDX.Point(0, 1), false);
		base.ComputeSilho = pass;
		pass = new ShaderPass();
		pass.Shader = new ResourceShaderProgram<StateBlob, ControlStateBlock>(parentRenderContext.Device, parentRenderContext.ShaderVersion, StringTable.Get(873640055), new InputElement[3]
		{
			new InputElement(StringTable.Get(873627983), 0, ColorValue3.R32G32B32_Float, 0, 0),
			new InputElement(StringTable.Get(873628094), 0, ColorValue3.R32G32B32_Float, InputElement.AppendAlignedElement(), 0),
			new InputElement(StringTable.Get(873628075), 0, ColorValue3.R32G32_Float, InputElement.AppendAlignedElement(), 0)
		}, new SharpDX.Point(0, -1), new SharpDX.Point(0, 1), false);
		base.InflateSilho = pass;
		pass = new ShaderPass();
		// Only this last pass uses SilhouetteConstants as its constant type; the other three use
		// ControlStateBlock.
		pass.Shader = new ResourceShaderProgram<StateBlob, SilhouetteConstants>(parentRenderContext.Device, parentRenderContext.ShaderVersion, StringTable.Get(873640042), new InputElement[3]
		{
			new InputElement(StringTable.Get(873627983), 0, ColorValue3.R32G32B32_Float, 0, 0),
			new InputElement(StringTable.Get(873628094), 0, ColorValue3.R32G32B32_Float, InputElement.AppendAlignedElement(), 0),
			new InputElement(StringTable.Get(873628075), 0, ColorValue3.R32G32_Float, InputElement.AppendAlignedElement(), 0)
		}, new SharpDX.Point(0, -1), new SharpDX.Point(0, 1), false);
		base.FXAA = pass;
		// Registration reads the base properties just assigned, so the passes must be built first.
		// Keys 1 to 4 map to CleanDepth, ComputeSilho, InflateSilho and FXAA in that order.
		parentRenderContext.Shaders.Add((shaderType)1, CleanDepth);
		parentRenderContext.Shaders.Add((shaderType)2, ComputeSilho);
		parentRenderContext.Shaders.Add((shaderType)3, InflateSilho);
		parentRenderContext.Shaders.Add((shaderType)4, FXAA);
		return true;
	}

	/// <summary>
	/// Runs the base update first, then narrows the projection, depth range and near/far values
	/// held in _silhoShaderParams into the context's SilhoParams.
	/// </summary>
	protected internal override void UpdateSilhoData(int tagLevel, Color lineColor, double[] silhoData, float inflationRatio, float rangeMultiplier1, float rangeMultiplier2, float lineThickness)
	{
		base.UpdateSilhoData(tagLevel, lineColor, silhoData, inflationRatio, rangeMultiplier1, rangeMultiplier2, lineThickness);
		((D3DRenderContext)ParentRenderContext).PerRenderParams.SilhoParams = new ControlStateBlock
		{
			Header = new Float2Block(_silhoShaderParams.Projection),
			DepthRange = new Float4Block((float)_silhoShaderParams.DepthRange.X, (float)_silhoShaderParams.DepthRange.Y),
			NearFar = new Float4Block((float)_silhoShaderParams.NearFar.X, (float)_silhoShaderParams.NearFar.Y)
		};
	}

	/// <summary>
	/// Maps CleanDepth, Sil0 and Sil1 to their texture's render-target view; any other value throws
	/// GraphicsException.
	/// </summary>
	protected internal override void SetTarget(SilhoCompositingBase.silhoTargetType item)
	{
		D3DRenderContext parentRenderContext = (D3DRenderContext)ParentRenderContext;
		NativeObjectRef[] array = null;
		switch (item)
		{
		case SilhoCompositingBase.silhoTargetType.CleanDepth:
			array = new NativeObjectRef[1] { ((D3DTexture2D)_cleanDepthTexture).RenderTargetView };
			break;
		case SilhoCompositingBase.silhoTargetType.Sil0:
			array = new NativeObjectRef[1] { ((D3DTexture2D)_silhoColorTexture0).RenderTargetView };
			break;
		case SilhoCompositingBase.silhoTargetType.Sil1:
			array = new NativeObjectRef[1] { ((D3DTexture2D)_silhoColorTexture1).RenderTargetView };
			break;
		default:
			throw new devDept.GraphicsException(StringTable.Get(873629225));
		}
		// The clear comes before binding, and the chosen view is bound alone with no depth view.
		parentRenderContext.ClearRenderTargetView();
		parentRenderContext.SetRenderTargets(new D3DRenderContext.RenderTargetSet(array[0], null));
	}
}
