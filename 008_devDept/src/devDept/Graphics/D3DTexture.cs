/*
 * Shared Direct3D 11 texture logic. It patches part of a texture from encoded image bytes, checks
 * a texture size against the device feature level, releases the optional render-target view, and
 * turns a min/mag filter pair into one sampler filter mode. Derived textures such as D3DTexture2D
 * call CheckTextureSize before creating a resource and MapFilterMode when building sampler states.
 * FreeResources here adds textureView to the base release. Unbind and Check have no work for this
 * backend.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using Geometry = devDept.Geometry;

namespace devDept.Graphics
{
	public abstract class D3DTexture : D3DTextureBase, System.IDisposable
	{
		[System.CLSCompliant(false)]
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal SharpDX.Direct3D11.RenderTargetView textureView;

		protected D3DTexture()
		{
		}

		protected D3DTexture(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}

		public override void UpdateRegion(RenderContextBase renderContext, byte[] bitmap, int xOffset, int yOffset)
		{
			// If no texture has been created, the update is ignored.
			if (texture == null)
			{
				return;
			}

			// The bytes are decoded into a Bitmap, which is disposed once the copy is done.
			using (Bitmap bmp = Geometry.UtilityEx.ConvertBytesToImage(bitmap))
			{
				// The patch must fit inside Size: on a 256×256 texture, a 64-wide image at xOffset
				// 200 ends at 264 > 256 and throws.
				if (xOffset + bmp.Width > Size.Width) throw new GraphicsException(ResourceStrings.GetString(984981214));
				if (yOffset + bmp.Height > Size.Height) throw new GraphicsException(ResourceStrings.GetString(984981214));

				int x0 = xOffset;
				int y0 = yOffset;
				int x1 = x0 + bmp.Width;
				int y1 = y0 + bmp.Height;

				// The pixels are locked as 32-bit ARGB, whose byte order in memory is B, G, R, A.
				// They are copied into mip level 0 over the box from (xOffset, yOffset) to (x1,
				// y1), depth 0 to 1, using the bitmap's row stride.
				BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height),
						ImageLockMode.ReadOnly,
						PixelFormat.Format32bppArgb);

				((D3DRenderContext)renderContext).Context.UpdateSubresource(texture, 0, new SharpDX.Direct3D11.ResourceRegion(xOffset, yOffset, 0, x1, y1, 1), data.Scan0, data.Stride, 0);

				bmp.UnlockBits(data);

				// Mipmapped textures rebuild their lower levels so those levels show the patched
				// level 0.
				if (MipMapping) ((D3DRenderContext)renderContext).Context.GenerateMips(shaderResourceView);
			}
		}

		protected void CheckTextureSize(D3DRenderContext context, Size size)
		{
			// Width and height may each be up to 8192 below feature level 11_0 and up to 16384
			// from 11_0 on; a 10000×512 texture fails on a 10_1 device but passes on 11_0.
			int textureDimensionRange = context.featureLevel < SharpDX.Direct3D.FeatureLevel.Level_11_0 ? 8192 : 16384; 

			if (size.Width > textureDimensionRange || size.Height > textureDimensionRange)
			{
				// The message is built from the requested size, the feature level and the limit.
				throw new GraphicsException(ResourceStrings.GetString(984981238) + size.Width + ResourceStrings.GetString(984730912) + size.Height + ResourceStrings.GetString(984981138) + context.featureLevel + ResourceStrings.GetString(984981338) + textureDimensionRange + ResourceStrings.GetString(984722594));
			}
		}

		public override void FreeResources()
		{
			base.FreeResources();

			if (textureView != null)
			{
				textureView.Dispose();
				textureView = null;
			}
		}


		internal static FilterMode MapFilterMode(textureFilteringFunctionType minFilter, textureFilteringFunctionType magFilter)
		{
			// MinMagLinearMipPoint is returned when either argument is none of the six listed
			// kinds. In D3DTexture2D.Initialize, only results ending in MipLinear lead to a mip
			// chain being built.
			FilterMode filterMode = FilterMode.MinMagLinearMipPoint;
			switch (minFilter)
			{
				// With Nearest minification, only the two MipmapLinear mag kinds give linear mip
				// sampling; for example, Nearest with Linear gives MinPointMagLinearMipPoint.
				case textureFilteringFunctionType.Nearest:
					switch (magFilter)
					{
						case textureFilteringFunctionType.Nearest: filterMode = FilterMode.MinMagMipPoint; break;
						case textureFilteringFunctionType.Linear: filterMode = FilterMode.MinPointMagLinearMipPoint; break;
						case textureFilteringFunctionType.NearestMipmapNearest: filterMode = FilterMode.MinMagMipPoint; break;
						case textureFilteringFunctionType.LinearMipmapNearest: filterMode = FilterMode.MinPointMagLinearMipPoint; break;
						case textureFilteringFunctionType.NearestMipmapLinear: filterMode = FilterMode.MinMagPointMipLinear; break;
						case textureFilteringFunctionType.LinearMipmapLinear: filterMode = FilterMode.MinPointMagMipLinear; break;
					}
					break;
				// Here NearestMipmapLinear as magFilter still gives MinMagLinearMipPoint, and only
				// LinearMipmapLinear gives MinMagMipLinear.
				case textureFilteringFunctionType.Linear:
					switch (magFilter)
					{
						case textureFilteringFunctionType.Nearest: filterMode = FilterMode.MinLinearMagMipPoint; break;
						case textureFilteringFunctionType.Linear: filterMode = FilterMode.MinMagLinearMipPoint; break;
						case textureFilteringFunctionType.NearestMipmapNearest: filterMode = FilterMode.MinLinearMagMipPoint; break;
						case textureFilteringFunctionType.LinearMipmapNearest: filterMode = FilterMode.MinMagLinearMipPoint; break;
						case textureFilteringFunctionType.NearestMipmapLinear: filterMode = FilterMode.MinMagLinearMipPoint; break;
						case textureFilteringFunctionType.LinearMipmapLinear: filterMode = FilterMode.MinMagMipLinear; break;
					}
					break;
				// Every result for NearestMipmapNearest and LinearMipmapNearest samples mips by
				// point, whatever magFilter is.
				case textureFilteringFunctionType.NearestMipmapNearest:
					switch (magFilter)
					{
						case textureFilteringFunctionType.Nearest: filterMode = FilterMode.MinMagMipPoint; break;
						case textureFilteringFunctionType.Linear: filterMode = FilterMode.MinPointMagLinearMipPoint; break;
						case textureFilteringFunctionType.NearestMipmapNearest: filterMode = FilterMode.MinMagMipPoint; break;
						case textureFilteringFunctionType.LinearMipmapNearest: filterMode = FilterMode.MinPointMagLinearMipPoint; break;
						case textureFilteringFunctionType.NearestMipmapLinear: filterMode = FilterMode.MinMagMipPoint; break;
						case textureFilteringFunctionType.LinearMipmapLinear: filterMode = FilterMode.MinMagLinearMipPoint; break;
					}
					break;
				case textureFilteringFunctionType.LinearMipmapNearest:
					switch (magFilter)
					{
						case textureFilteringFunctionType.Nearest: filterMode = FilterMode.MinLinearMagMipPoint; break;
						case textureFilteringFunctionType.Linear: filterMode = FilterMode.MinMagLinearMipPoint; break;
						case textureFilteringFunctionType.NearestMipmapNearest: filterMode = FilterMode.MinLinearMagMipPoint; break;
						case textureFilteringFunctionType.LinearMipmapNearest: filterMode = FilterMode.MinMagLinearMipPoint; break;
						case textureFilteringFunctionType.NearestMipmapLinear: filterMode = FilterMode.MinLinearMagMipPoint; break;
						case textureFilteringFunctionType.LinearMipmapLinear: filterMode = FilterMode.MinMagLinearMipPoint; break;
					}
					break;
				// Every result for NearestMipmapLinear and LinearMipmapLinear samples mips
				// linearly, whatever magFilter is.
				case textureFilteringFunctionType.NearestMipmapLinear:
					switch (magFilter)
					{
						case textureFilteringFunctionType.Nearest: filterMode = FilterMode.MinMagPointMipLinear; break;
						case textureFilteringFunctionType.Linear: filterMode = FilterMode.MinPointMagMipLinear; break;
						case textureFilteringFunctionType.NearestMipmapNearest: filterMode = FilterMode.MinMagPointMipLinear; break;
						case textureFilteringFunctionType.LinearMipmapNearest: filterMode = FilterMode.MinPointMagMipLinear; break;
						case textureFilteringFunctionType.NearestMipmapLinear: filterMode = FilterMode.MinMagPointMipLinear; break;
						case textureFilteringFunctionType.LinearMipmapLinear: filterMode = FilterMode.MinPointMagMipLinear; break;
					}
					break;
				case textureFilteringFunctionType.LinearMipmapLinear:
					switch (magFilter)
					{
						case textureFilteringFunctionType.Nearest: filterMode = FilterMode.MinLinearMagPointMipLinear; break;
						case textureFilteringFunctionType.Linear: filterMode = FilterMode.MinMagMipLinear; break;
						case textureFilteringFunctionType.NearestMipmapNearest: filterMode = FilterMode.MinLinearMagPointMipLinear; break;
						case textureFilteringFunctionType.LinearMipmapNearest: filterMode = FilterMode.MinMagMipLinear; break;
						case textureFilteringFunctionType.NearestMipmapLinear: filterMode = FilterMode.MinLinearMagPointMipLinear; break;
						case textureFilteringFunctionType.LinearMipmapLinear: filterMode = FilterMode.MinMagMipLinear; break;
					}
					break;
			}

			return filterMode;
		}

		/// <summary>
		/// Empty for this backend; a later EnableTexture on the same unit replaces what is in the
		/// slot.
		/// </summary>
		public override void Unbind()
		{
		}

		public override void Check()
		{
		}
	}
}
