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

		/// <summary>
		/// Defaults to nearest minification, anisotropic sampling and repeat on both axes. The
		/// constructor taking minFunc always magnifies linearly.
		/// </summary>
		public D3DTexture2D(RenderContextBase renderContext, Bitmap bmp)
			: this(renderContext, bmp, textureFilteringFunctionType.nearest, true)
		{
		}

		public D3DTexture2D(RenderContextBase renderContext, Bitmap bmp, textureFilteringFunctionType minFunc, bool anisotropicFiltering)
		{
			Initialize(renderContext, bmp, bmp.Size, MapFilterMode(minFunc, textureFilteringFunctionType.linear), anisotropicFiltering);
		}

		public D3DTexture2D(RenderContextBase renderContext, Bitmap bmp, textureFilteringFunctionType minFunc, textureFilteringFunctionType magFunc, bool anisotropicFiltering, bool repeatX = true, bool repeatY = true)
		{
			Initialize(renderContext, bmp, bmp.Size, MapFilterMode(minFunc, magFunc), anisotropicFiltering, repeatX, repeatY);
		}

		/// <summary>
		/// Only keeps the bitmap; no GPU texture is created here.
		/// </summary>
		public D3DTexture2D(D3DRenderContext renderContext, Color[] colorTable)
		{
			this.Bitmap = BitmapFromColors(colorTable);
		}

		protected D3DTexture2D(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}

		public override void Load(RenderContextBase renderContext, byte[] bitmap, textureFilteringFunctionType minFunc, textureFilteringFunctionType magFunc = textureFilteringFunctionType.linear, bool anisotropicFiltering = true, bool repeatX = true, bool repeatY = true, bool checkPowerOfTwo = true, bool enlargeIfSizeNotSupported = false)
		{
			// A null bitmap leaves any current texture in place.
			if (bitmap == null) return;

			using (Bitmap bmp = Geometry.UtilityEx.ConvertBytesToImage(bitmap))
			{
				// Alpha is forced to 255 in the stored first-pixel color.
				FirstPixelColor = Color.FromArgb(255, bmp.GetPixel(0, 0));
				Initialize(renderContext, bmp, bmp.Size, MapFilterMode(minFunc, magFunc), anisotropicFiltering, repeatX, repeatY, checkPowerOfTwo, enlargeIfSizeNotSupported);
			}
		}

		public override void Load(RenderContextBase renderContext, Bitmap bitmap, textureFilteringFunctionType minFunc, textureFilteringFunctionType magFunc = textureFilteringFunctionType.linear, bool anisotropicFiltering = true, bool repeatX = true, bool repeatY = true, bool checkPowerOfTwo = true, bool enlargeIfSizeNotSupported = false)
		{
			if (bitmap == null) return;
			Initialize(renderContext, bitmap, bitmap.Size, MapFilterMode(minFunc, magFunc), anisotropicFiltering, repeatX, repeatY, checkPowerOfTwo, enlargeIfSizeNotSupported);
		}

		/// <summary>
		/// Creates a single-level, single-slice texture from the caller's description. No shader
		/// resource view is created here.
		/// </summary>
		internal void InitFromDescription(RenderContextBase renderContext, Size size, BindingSet cpuAccess, SamplingMode usage, BlockHeader format, AccessMode bindFlags, SampleDescription sampleDesc)
		{
			D3DRenderContext context = (D3DRenderContext)renderContext;
			Session dev = context.dev;

			CheckTextureSize(context, new Size(size.Width, size.Height));

			PipelineConfig texDesc = new PipelineConfig
			{
				VertexCount = size.Width,
				IndexCount = size.Height,
				BaseOffset = 1,
				InstanceCount = 1,
				Format = format,
				Usage = usage,
				MiscFlags = ResourceMiscFlags.None,
				CpuAccess = cpuAccess,
				SampleDesc = sampleDesc,
				BindFlags = bindFlags
			};

			texture = new ComDocument(dev, texDesc);

			this.Size = size;
		}

		void Initialize(RenderContextBase renderContext, Bitmap bitmap, Size size, FilterMode filterMode, bool anisotropicFiltering, bool repeatX = true, bool repeatY = true, bool checkPowerOfTwo = true, bool enlargeIfSizeNotSupported = false)
		{
			D3DRenderContext context = (D3DRenderContext)renderContext;
			Session dev = context.dev; 

			// A texture that is being reloaded releases its old resources first.
			if (texture != null)
			{
				FreeResources();

				if (renderContext is D3DRenderContextWF && renderContext.IsControlMinimized)
				{
					dev.GetImmediateContext().ClearState();
				}
			}

			this.BitmapSize = bitmap.Size;

			// Stays locked until the end of the method, and the upload reads from it.
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
				ImageLockMode.ReadOnly,
				PixelFormat.Format32bppArgb);

			int mipLevels = 1;
			AccessMode bindFlags = AccessMode.ShaderResource;
			ResourceMiscFlags optionFlag = ResourceMiscFlags.None;

			// create our texture from the Bitmap..
			MappedRegion[] initialData = null;
			SamplingMode txUsage = SamplingMode.Default;

			MipMapping = false;

			switch (filterMode)
			{
				case FilterMode.MinMagPointMipLinear:
				case FilterMode.MinPointMagMipLinear:
				case FilterMode.MinLinearMagPointMipLinear:
				case FilterMode.MinMagMipLinear:
					// Zero levels asks for the full chain, so 256x64 gives 9 levels down to 1x1.
					// GenerateMips needs RenderTarget binding and the GenerateMipMaps flag. No
					// initial data is passed in this case, so level 0 is uploaded after creation.
					mipLevels = 0;
					bindFlags |= AccessMode.RenderTarget;
					optionFlag |= ResourceMiscFlags.GenerateMipMaps;

					MipMapping = true;
					break;
				default:
					//non mipmaps
					initialData = new MappedRegion[]{
						new MappedRegion(data.Scan0, data.Stride, 0),
					};
					break;
			}

			CheckTextureSize(context, size);

			PipelineConfig texDesc = new PipelineConfig
			{
				VertexCount = size.Width,
				IndexCount = size.Height,
				BaseOffset = 1,
				InstanceCount = mipLevels,
				Format = BlockHeader.B8G8R8A8_UNorm,
				Usage = txUsage,
				SampleDesc = new SampleDescription(1, 0),
				BindFlags = bindFlags,
				MiscFlags = optionFlag
			};

			texture = new ComDocument(dev, texDesc, initialData);
			shaderResourceView = new ComObjectBase2(dev, texture);

			// Level 0 goes through a separate buffer of height times stride bytes, e.g. 64 rows of
			// 256 pixels take 64 x 1024 = 65536 bytes.
			if (mipLevels == 0)
			{
				//mipmaps
				BufferView stream = new BufferView(size.Height * data.Stride, true, true);
				stream.WriteRange(data.Scan0, stream.Length);
				var mipDataBox = new MappedRegion(stream.GetDataPointer(), data.Stride, 1);
				context.Context.UpdateSubresource(mipDataBox, texture, 0);
				stream.Dispose();
				((D3DRenderContext)renderContext).Context.GenerateMips(shaderResourceView);
			}

			// With anisotropic filtering the sampler uses Anisotropic, and filterMode only decides
			// whether mipmaps are built.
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

			PipelineConfig texDesc = ctx.backBufferDesc;
			// Starts from the back buffer description, so any field not set below is inherited
			// from it.
			texDesc.VertexCount = width;
			texDesc.IndexCount = height;

			texDesc.MiscFlags = ResourceMiscFlags.None;

			MipMapping = false;

			// Only a linearMipmapLinear minification filter gets a mip chain.
			if (minFilter == textureFilteringFunctionType.linearMipmapLinear)
			{
				texDesc.InstanceCount = 0;
				texDesc.MiscFlags = ResourceMiscFlags.GenerateMipMaps;
				MipMapping = true;
			}

			if (renderTarget)
			{
				texDesc.BindFlags = AccessMode.ShaderResource | AccessMode.RenderTarget;

				// Render targets follow the context's BGRA support. Other textures are dynamic and
				// written by the CPU.
				if (ctx.IsBgraSupported())
				{
					texDesc.Format = BlockHeader.B8G8R8A8_UNorm;
				}
				else
				{
					texDesc.Format = BlockHeader.R8G8B8A8_UNorm;
				}

				if (minFilter != textureFilteringFunctionType.linearMipmapLinear)
				{
					texDesc.InstanceCount = 1;
				}

				texDesc.Usage = SamplingMode.Default;

				texDesc.CpuAccess = BindingSet.None;

				texDesc.BaseOffset = 1;
			}
			else
			{
				texDesc.CpuAccess = BindingSet.Write;
				texDesc.Usage = SamplingMode.Dynamic;
				texDesc.BindFlags = AccessMode.ShaderResource;
			}

			// Multisampling is used only when requested and above feature level 9_3.
			if (ctx.featureLevel > FeatureLevel.Level_9_3 && multisample)
			{
				texDesc.SampleDesc = ctx.sampleDescription;
			}
			else
			{
				texDesc.SampleDesc = new SampleDescription(1, 0);
			}

			// A multisampled texture is limited to one level, overriding a mip request.
			if (texDesc.SampleDesc.Count > 1)
			{
				texDesc.InstanceCount = 1;
			}

			CheckTextureSize(ctx, new System.Drawing.Size(texDesc.VertexCount, texDesc.IndexCount));

			texture = new ComDocument(ctx.dev, texDesc);
			shaderResourceView = new ComObjectBase2(ctx.dev, texture);

			textureIndex = ((D3DRenderContext)context).CreateSamplerState(MapFilterMode(minFilter, magFilter), repeatS, repeatT, ctx.dev, 16f);

			this.Size = new Size(width, height);

			if (renderTarget)
			{
				// Only render targets get a render target view.
				textureView = new ComObjectHandle(ctx.dev, texture);
			}
		}

		/// <summary>
		/// Copies from GetCurrentSurface, which for the WPF context is the last finished frame,
		/// into the texture's top-left corner. The rectangle is clipped at the control's right and
		/// bottom edges, so x=900 with width=200 on a 1000-wide control copies 100 columns.
		/// </summary>
		public void FillTextureFromScreen(System.Drawing.Size controlSize, int x, int y, int width, int height, D3DRenderContext renderContext)
		{
			var x1 = x;
			var y1 = y;
			var x2 = Math.Min(x + width, controlSize.Width);
			var y2 = Math.Min(y + height, controlSize.Height);

			if (x2 >= x1 && y2 >= y1)
			{
				renderContext.Context.CopySubresourceRegion(
					renderContext.GetCurrentSurface(),
					0,
					new Box3D(x1, y1, 0, x2, y2, 1),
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
			return ReadDepths(rect, (ComDocument)texture);
		}

		public void Load(RenderContextBase renderContext, Bitmap bmp)
		{
			// Always builds mipmaps and samples anisotropically.
			Initialize(renderContext, bmp, bmp.Size, FilterMode.MinMagMipLinear, true);
		}
	}
}
