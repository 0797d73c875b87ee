/*
 * Builds Direct3D 11 2D textures from GDI+ bitmaps, encoded image bytes or explicit descriptions,
 * and also builds off-screen textures for rendering and screen copies. The bitmap constructors and
 * Load overloads lead into Initialize. Initialize frees any earlier resource and uploads the
 * bitmap as B8G8R8A8; when the mapped filter samples mips linearly it creates a full mip chain,
 * and it then creates a sampler state. AllocateMemory instead starts from the context's
 * back-buffer description and makes either a render target or a dynamic CPU-writable texture.
 * FillTextureFromScreen copies part of the context's current surface into the texture, and
 * ReadDepths reads values back from it.
 */
using System;
using devDept.Diagnostic;
using Geometry = devDept.Geometry;
using System.Drawing;
using System.Drawing.Imaging;

namespace devDept.Graphics
{
	[System.Serializable]
	public partial class D3DTexture2D : D3DTexture
	{
		public D3DTexture2D()
			: base()
		{
		}

		public D3DTexture2D(RenderContextBase renderContext, Bitmap bmp)
			: this(renderContext, bmp, textureFilteringFunctionType.Nearest, true)
		{
		}

		public D3DTexture2D(RenderContextBase renderContext, Bitmap bmp, textureFilteringFunctionType minFunc, bool anisotropicFiltering)
		{
			// The magnification filter is fixed to Linear, so Nearest minification maps to
			// MinPointMagLinearMipPoint and no mipmaps are built.
			Initialize(renderContext, bmp, bmp.Size, MapFilterMode(minFunc, textureFilteringFunctionType.Linear), anisotropicFiltering);
		}

		public D3DTexture2D(RenderContextBase renderContext, Bitmap bmp, textureFilteringFunctionType minFunc, textureFilteringFunctionType magFunc, bool anisotropicFiltering, bool repeatX = true, bool repeatY = true)
		{
			Initialize(renderContext, bmp, bmp.Size, MapFilterMode(minFunc, magFunc), anisotropicFiltering, repeatX, repeatY);
		}

		public D3DTexture2D(D3DRenderContext renderContext, Color[] colorTable)
		{
			// Only assigns Bitmap from the colour table; Initialize is not called here.
			this.Bitmap = BitmapFromColors(colorTable);
		}

		protected D3DTexture2D(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}

		public override void Load(RenderContextBase renderContext, byte[] bitmap, textureFilteringFunctionType minFunc, textureFilteringFunctionType magFunc = textureFilteringFunctionType.Linear, bool anisotropicFiltering = true, bool repeatX = true, bool repeatY = true, bool checkPowerOfTwo = true, bool enlargeIfSizeNotSupported = false)
		{
			// A null array leaves the texture as it was.
			if (bitmap == null) return;

			using (Bitmap bmp = Geometry.UtilityEx.ConvertBytesToImage(bitmap))
			{
				// The top-left pixel is stored fully opaque, whatever its alpha.
				FirstPixelColor = Color.FromArgb(255, bmp.GetPixel(0, 0));
				Initialize(renderContext, bmp, bmp.Size, MapFilterMode(minFunc, magFunc), anisotropicFiltering, repeatX, repeatY, checkPowerOfTwo, enlargeIfSizeNotSupported);
			}
		}

		public override void Load(RenderContextBase renderContext, Bitmap bitmap, textureFilteringFunctionType minFunc, textureFilteringFunctionType magFunc = textureFilteringFunctionType.Linear, bool anisotropicFiltering = true, bool repeatX = true, bool repeatY = true, bool checkPowerOfTwo = true, bool enlargeIfSizeNotSupported = false)
		{
			if (bitmap == null) return;
			Initialize(renderContext, bitmap, bitmap.Size, MapFilterMode(minFunc, magFunc), anisotropicFiltering, repeatX, repeatY, checkPowerOfTwo, enlargeIfSizeNotSupported);
		}

		internal void InitFromDescription(RenderContextBase renderContext, Size size, SharpDX.Direct3D11.CpuAccessFlags cpuAccess, SharpDX.Direct3D11.ResourceUsage usage, SharpDX.DXGI.Format format, SharpDX.Direct3D11.BindFlags bindFlags, SharpDX.DXGI.SampleDescription sampleDesc)
		{
			// Creates a single-level, single-slice texture from the caller's format, usage, CPU
			// access, binding and sampling; no shader resource view or sampler state is created
			// here.
			D3DRenderContext context = (D3DRenderContext)renderContext;
			SharpDX.Direct3D11.Device dev = context.dev;

			CheckTextureSize(context, new Size(size.Width, size.Height));

			SharpDX.Direct3D11.Texture2DDescription texDesc = new SharpDX.Direct3D11.Texture2DDescription
			{
				Width = size.Width,
				Height = size.Height,
				ArraySize = 1,
				MipLevels = 1,
				Format = format,
				Usage = usage,
				OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.None,
				CpuAccessFlags = cpuAccess,
				SampleDescription = sampleDesc,
				BindFlags = bindFlags
			};

			texture = new SharpDX.Direct3D11.Texture2D(dev, texDesc);

			this.Size = size;
		}

		void Initialize(RenderContextBase renderContext, Bitmap bitmap, Size size, FilterMode filterMode, bool anisotropicFiltering, bool repeatX = true, bool repeatY = true, bool checkPowerOfTwo = true, bool enlargeIfSizeNotSupported = false)
		{
			D3DRenderContext context = (D3DRenderContext)renderContext;
			SharpDX.Direct3D11.Device dev = context.dev; 

			// Loading again first releases the old resources; for a minimized WinForms context,
			// the device state is cleared as well.
			if (texture != null)
			{
				FreeResources();

				if (renderContext is D3DRenderContextWF && renderContext.IsControlMinimized)
				{
					dev.ImmediateContext.ClearState();
				}
			}

			// BitmapSize records the source size, and Size is set from the size argument near the
			// end.
			this.BitmapSize = bitmap.Size;

			// The bitmap stays locked until the method ends, because both upload paths below read
			// from data.Scan0.
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
				ImageLockMode.ReadOnly,
				PixelFormat.Format32bppArgb);

			int mipLevels = 1;
			SharpDX.Direct3D11.BindFlags bindFlags = SharpDX.Direct3D11.BindFlags.ShaderResource;
			SharpDX.Direct3D11.ResourceOptionFlags optionFlag = SharpDX.Direct3D11.ResourceOptionFlags.None;

			// create our texture from the Bitmap..
			SharpDX.DataBox[] initialData = null;
			SharpDX.Direct3D11.ResourceUsage txUsage = SharpDX.Direct3D11.ResourceUsage.Default;

			MipMapping = false;

			// Only the four filter modes with linear mip sampling get a mip chain. MipLevels 0
			// asks for every level, for example nine for 256×256 (256 down to 1), and GenerateMips
			// needs RenderTarget binding and the GenerateMipMaps option. Every other mode gets one
			// level filled straight from the locked pixels.
			switch (filterMode)
			{
				case FilterMode.MinMagPointMipLinear:
				case FilterMode.MinPointMagMipLinear:
				case FilterMode.MinLinearMagPointMipLinear:
				case FilterMode.MinMagMipLinear:
					mipLevels = 0;
					bindFlags |= SharpDX.Direct3D11.BindFlags.RenderTarget;
					optionFlag |= SharpDX.Direct3D11.ResourceOptionFlags.GenerateMipMaps;

					MipMapping = true;
					break;
				default:
					//non mipmaps
					initialData = new SharpDX.DataBox[]{
						new SharpDX.DataBox(data.Scan0, data.Stride, 0),
					};
					break;
			}

			CheckTextureSize(context, size);

			SharpDX.Direct3D11.Texture2DDescription texDesc = new SharpDX.Direct3D11.Texture2DDescription
			{
				Width = size.Width,
				Height = size.Height,
				ArraySize = 1,
				MipLevels = mipLevels,
				Format = SharpDX.DXGI.Format.B8G8R8A8_UNorm,
				Usage = txUsage,
				SampleDescription = new SharpDX.DXGI.SampleDescription(1, 0),
				BindFlags = bindFlags,
				OptionFlags = optionFlag
			};

			// In the mipmap case initialData is null, so the texture is created empty and filled
			// below.
			texture = new SharpDX.Direct3D11.Texture2D(dev, texDesc, initialData);
			shaderResourceView = new SharpDX.Direct3D11.ShaderResourceView(dev, texture);

			if (mipLevels == 0)
			{
				//mipmaps
				BufferView stream = new BufferView(size.Height * data.Stride, true, true);
				stream.WriteRange(data.Scan0, stream.Length);
				var mipDataBox = new SharpDX.DataBox(stream.GetDataPointer(), data.Stride, 1);
				context.Context.UpdateSubresource(mipDataBox, texture, 0);
				stream.Dispose();
				((D3DRenderContext)renderContext).Context.GenerateMips(shaderResourceView);
			}

			// When anisotropic filtering is requested, the sampler uses FilterMode.Anisotropic
			// instead of filterMode, although filterMode still decided the mip chain above.
			// textureIndex indexes the context's sampler list in EnableTexture.
			textureIndex = context.CreateSamplerState(anisotropicFiltering ? FilterMode.Anisotropic : filterMode, repeatX, repeatY, dev, 16f);

			this.Size = size;

			bitmap.UnlockBits(data);
		}

		public override void AllocateMemory(RenderContextBase context,
											 Boolean renderTarget,
											 int width,
											 int height,
											 textureFilteringFunctionType minFilter,
											 textureFilteringFunctionType magFilter,
											 bool repeatS,
											 bool repeatT,
											 IntPtr pixels,
											 bool multisample)
		{
			base.AllocateMemory(context, renderTarget, width, height, minFilter, magFilter, repeatS, repeatT, pixels, multisample);

			D3DRenderContext ctx = (D3DRenderContext)context;

			//NOTE: Do not clear state here, or you lose the whole rendering

			SharpDX.Direct3D11.Texture2DDescription texDesc = ctx.backBufferDesc;
			texDesc.Width = width;
			texDesc.Height = height;

			texDesc.OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.None;

			MipMapping = false;

			// Only LinearMipmapLinear as minFilter asks for a full mip chain here.
			if (minFilter == textureFilteringFunctionType.LinearMipmapLinear)
			{
				texDesc.MipLevels = 0;
				texDesc.OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.GenerateMipMaps;
				MipMapping = true;
			}

			if (renderTarget)
			{
				texDesc.BindFlags = SharpDX.Direct3D11.BindFlags.ShaderResource | SharpDX.Direct3D11.BindFlags.RenderTarget;

				// BGRA is used when the context supports it, and RGBA otherwise.
				if (ctx.IsBgraSupported())
				{
					texDesc.Format = SharpDX.DXGI.Format.B8G8R8A8_UNorm;
				}
				else
				{
					texDesc.Format = SharpDX.DXGI.Format.R8G8B8A8_UNorm;
				}

				if (minFilter != textureFilteringFunctionType.LinearMipmapLinear)
				{
					texDesc.MipLevels = 1;
				}

				texDesc.Usage = SharpDX.Direct3D11.ResourceUsage.Default;

				texDesc.CpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags.None;

				texDesc.ArraySize = 1;
			}
			else
			{
				// Textures that are not render targets are dynamic and CPU-writable, and are bound
				// only for shader reading.
				texDesc.CpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags.Write;
				texDesc.Usage = SharpDX.Direct3D11.ResourceUsage.Dynamic;
				texDesc.BindFlags = SharpDX.Direct3D11.BindFlags.ShaderResource;
			}

			// The context's multisampling is used only when requested and above feature level 9_3;
			// otherwise there is one sample.
			if (ctx.featureLevel > SharpDX.Direct3D.FeatureLevel.Level_9_3 && multisample)
			{
				texDesc.SampleDescription = ctx.sampleDescription;
			}
			else
			{
				texDesc.SampleDescription = new SharpDX.DXGI.SampleDescription(1, 0);
			}

			// A multisampled texture is limited to a single mip level.
			if (texDesc.SampleDescription.Count > 1)
			{
				texDesc.MipLevels = 1;
			}

			CheckTextureSize(ctx, new System.Drawing.Size(texDesc.Width, texDesc.Height));

			texture = new SharpDX.Direct3D11.Texture2D(ctx.dev, texDesc);
			shaderResourceView = new SharpDX.Direct3D11.ShaderResourceView(ctx.dev, texture);

			// This sampler always uses the mapped filter mode; there is no anisotropic option on
			// this path.
			textureIndex = ((D3DRenderContext)context).CreateSamplerState(MapFilterMode(minFilter, magFilter), repeatS, repeatT, ctx.dev, 16f);

			this.Size = new Size(width, height);

			if (renderTarget)
			{
				// Render targets also get a RenderTargetView, which D3DTexture.FreeResources
				// releases.
				textureView = new SharpDX.Direct3D11.RenderTargetView(ctx.dev, texture);
			}
		}

		public void FillTextureFromScreen(System.Drawing.Size controlSize, int x, int y, int width, int height, D3DRenderContext renderContext)
		{
			var x1 = x;
			var y1 = y;
			// The copy box is clipped at the control's right and bottom edges: x 700 with width
			// 200 on an 800-wide control copies columns 700 to 800.
			var x2 = Math.Min(x + width, controlSize.Width);
			var y2 = Math.Min(y + height, controlSize.Height);

			// A zero-width box still gets through. The copy is skipped only when clipping puts the
			// right or bottom edge before the left or top one, as when x lies beyond the control
			// width. The box is copied from GetCurrentSurface to the texture's origin.
			if (x2 >= x1 && y2 >= y1)
			{
				renderContext.Context.CopySubresourceRegion(
					renderContext.GetCurrentSurface(),
					0,
					new SharpDX.Direct3D11.ResourceRegion(x1, y1, 0, x2, y2, 1),
					texture,
					0,
					0,
					0,
					0
				);
			}
		}

		/// <summary>
		/// Reads the depth buffer content (old Tmp)
		/// </summary>
		/// <param name="rect">input rect</param>
		/// <returns>the depth buffer values</returns>
		public short[] ReadDepths(System.Drawing.Rectangle rect)
		{
			// The stored resource is treated as a Texture2D for the read.
			return ReadDepths(rect, (SharpDX.Direct3D11.Texture2D)texture);
		}

		public void Load(RenderContextBase renderContext, Bitmap bmp)
		{
			// Always uses MinMagMipLinear with anisotropic sampling, so a mip chain is built.
			Initialize(renderContext, bmp, bmp.Size, FilterMode.MinMagMipLinear, true);
		}
	}
}
