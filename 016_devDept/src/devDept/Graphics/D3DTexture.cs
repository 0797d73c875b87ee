/*
 * Supports Direct3D 11 textures: copying a bitmap into a sub-rectangle of an existing texture,
 * checking a size against the device feature level, releasing a render target view, and turning a
 * pair of minification and magnification filter settings into one SharpDX sampler filter.
 * UpdateRegion decodes the byte array to an image, checks that it fits, locks its pixels as 32-bit
 * ARGB and uploads them with UpdateSubresource, then regenerates mipmaps when MipMapping is on.
 * ToSharpDxFilter is a static table lookup with a fixed fallback. Unbind and Check are empty
 * overrides.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Security.Permissions;
using devDept.Geometry;
using Rectangle = System.Drawing.Rectangle;
using System.Runtime.Serialization;
using System.Drawing.Imaging;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;

namespace devDept.Graphics
{
	public abstract class D3DTexture : D3DTextureBase, IDisposable
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[CLSCompliant(false)]
		internal RenderTargetView TargetView;

		protected D3DTexture()
		{
		}

		protected D3DTexture(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Update a portion of the texture with the specified bitmap at a certain position
		/// </summary>
		/// <param name="renderContext">The render context.</param>
		/// <param name="bitmap">The bitmap.</param>
		/// <param name="xOffset">The x offset in regard to the top left origin of the texture.</param>
		/// <param name="yOffset">The y offset in regard to the top left origin of the texture.</param>
		public override void UpdateRegion(RenderContextBase renderContext, byte[] bitmap, int xOffset, int yOffset)
		{
			// With no texture created yet, the update is silently skipped.
			if (this.texture == null)
				return;

			using (var img = UtilityEx.ConvertBytesToImage(bitmap))
			{
				// Only the far edges are compared; for example xOffset 10 with a 20-pixel-wide
				// image needs a texture at least 30 wide, so a 25-wide texture throws.
				if (xOffset + img.Width > this.Size.Width)
					throw new GraphicsException("The image is larger than the texture.");

				if (yOffset + img.Height > this.Size.Height)
					throw new GraphicsException("The image is larger than the texture.");

				// Lock the bitmap's bits.
				int left = xOffset;
				int top = yOffset;
				// Right and bottom are exclusive edges of the region; with xOffset 10 and width
				// 20, columns 10 to 29 are written.
				int right = left + img.Width;
				int bottom = top + img.Height;

				// Locking as Format32bppArgb gives four bytes per pixel whatever the source
				// format, matching what UpdateSubresource copies with the reported stride.
				BitmapData bitmapData = img.LockBits(
						new System.Drawing.Rectangle(0, 0, img.Width, img.Height),
						System.Drawing.Imaging.ImageLockMode.ReadOnly,
						System.Drawing.Imaging.PixelFormat.Format32bppArgb);

				var d3DContext = (D3DRenderContext)renderContext;
				// Writes mip level 0 only, with depth 0 to 1 for a 2D texture.
				d3DContext.deviceContext.UpdateSubresource(
					this.texture, 0, new ResourceRegion(xOffset, yOffset, 0, right, bottom, 1),
					bitmapData.Scan0, bitmapData.Stride, 0);

				// Unlock the bits.
				img.UnlockBits(bitmapData);

				// Lower mip levels are rebuilt from the updated level 0 so they stay consistent
				// with it.
				if (this.MipMapping)
					d3DContext.deviceContext.GenerateMips(this.textureView);
			}
		}

		protected void CheckTextureSize(D3DRenderContext context, Size size)
		{
			// Limit is 8192 below feature level 11_0 and 16384 from 11_0 up; for example a 10000
			// by 500 bitmap throws on level 10_1 but passes on 11_0.
			var maximumTextureDimension = context.FeatureLevel < FeatureLevel.Level_11_0 ? 8192 : 16384;
			if (size.Width > maximumTextureDimension || size.Height > maximumTextureDimension)
				throw new GraphicsException($"The bitmap size ({size.Width}x{size.Height}) exceeds the {context.FeatureLevel} support level ({maximumTextureDimension}).");
		}

		public override void FreeResources()
		{
			base.FreeResources();

			// The view is nulled after disposal so a second call does not dispose it again.
			if (this.TargetView != null)
			{
				this.TargetView.Dispose();
				this.TargetView = null;
			}
		}

		/// <summary>
		/// Outer switch picks by minFunc, inner by magFunc; any pair outside the six listed values
		/// keeps the MinMagLinearMipPoint default.
		/// </summary>
		internal static Filter ToSharpDxFilter(textureFilteringFunctionType minFunc, textureFilteringFunctionType magFunc)
		{
			var filter = Filter.MinMagLinearMipPoint;
			switch (minFunc)
			{
				case textureFilteringFunctionType.Nearest:
					switch (magFunc)
					{
						case textureFilteringFunctionType.Nearest:
							filter = Filter.MinMagMipPoint; break;
						case textureFilteringFunctionType.Linear:
							// For example Nearest with Linear gives MinPointMagLinearMipPoint:
							// point minification, linear magnification, point between mips.
							filter = Filter.MinPointMagLinearMipPoint; break;
						case textureFilteringFunctionType.NearestMipMapNearest:
							filter = Filter.MinMagMipPoint; break;
						case textureFilteringFunctionType.LinearMipMapNearest:
							filter = Filter.MinPointMagLinearMipPoint; break;
						case textureFilteringFunctionType.NearestMipMapLinear:
							filter = Filter.MinMagPointMipLinear; break;
						case textureFilteringFunctionType.LinearMipMapLinear:
							// Nearest with LinearMipMapLinear gives MinPointMagMipLinear, so the
							// mipmap part of the second setting decides the mip filter here.
							filter = Filter.MinPointMagMipLinear; break;
					}
					break;
				case textureFilteringFunctionType.Linear:
					switch (magFunc)
					{
						case textureFilteringFunctionType.Nearest:
							filter = Filter.MinLinearMagMipPoint; break;
						case textureFilteringFunctionType.Linear:
							filter = Filter.MinMagLinearMipPoint; break;
						case textureFilteringFunctionType.NearestMipMapNearest:
							filter = Filter.MinLinearMagMipPoint; break;
						case textureFilteringFunctionType.LinearMipMapNearest:
							filter = Filter.MinMagLinearMipPoint; break;
						case textureFilteringFunctionType.NearestMipMapLinear:
							filter = Filter.MinMagLinearMipPoint; break;
						case textureFilteringFunctionType.LinearMipMapLinear:
							// Linear with LinearMipMapLinear is the only Linear pair giving full
							// trilinear MinMagMipLinear.
							filter = Filter.MinMagMipLinear; break;
					}
					break;
				case textureFilteringFunctionType.NearestMipMapNearest:
					switch (magFunc)
					{
						case textureFilteringFunctionType.Nearest:
							filter = Filter.MinMagMipPoint; break;
						case textureFilteringFunctionType.Linear:
							filter = Filter.MinPointMagLinearMipPoint; break;
						case textureFilteringFunctionType.NearestMipMapNearest:
							filter = Filter.MinMagMipPoint; break;
						case textureFilteringFunctionType.LinearMipMapNearest:
							filter = Filter.MinPointMagLinearMipPoint; break;
						case textureFilteringFunctionType.NearestMipMapLinear:
							filter = Filter.MinMagMipPoint; break;
						case textureFilteringFunctionType.LinearMipMapLinear:
							filter = Filter.MinMagLinearMipPoint; break;
					}
					break;
				case textureFilteringFunctionType.LinearMipMapNearest:
					switch (magFunc)
					{
						case textureFilteringFunctionType.Nearest:
							filter = Filter.MinLinearMagMipPoint; break;
						case textureFilteringFunctionType.Linear:
							filter = Filter.MinMagLinearMipPoint; break;
						case textureFilteringFunctionType.NearestMipMapNearest:
							filter = Filter.MinLinearMagMipPoint; break;
						case textureFilteringFunctionType.LinearMipMapNearest:
							filter = Filter.MinMagLinearMipPoint; break;
						case textureFilteringFunctionType.NearestMipMapLinear:
							filter = Filter.MinLinearMagMipPoint; break;
						case textureFilteringFunctionType.LinearMipMapLinear:
							filter = Filter.MinMagLinearMipPoint; break;
					}
					break;
				case textureFilteringFunctionType.NearestMipMapLinear:
					switch (magFunc)
					{
						case textureFilteringFunctionType.Nearest:
							filter = Filter.MinMagPointMipLinear; break;
						case textureFilteringFunctionType.Linear:
							filter = Filter.MinPointMagMipLinear; break;
						case textureFilteringFunctionType.NearestMipMapNearest:
							filter = Filter.MinMagPointMipLinear; break;
						case textureFilteringFunctionType.LinearMipMapNearest:
							filter = Filter.MinPointMagMipLinear; break;
						case textureFilteringFunctionType.NearestMipMapLinear:
							filter = Filter.MinMagPointMipLinear; break;
						case textureFilteringFunctionType.LinearMipMapLinear:
							filter = Filter.MinPointMagMipLinear; break;
					}
					break;
				case textureFilteringFunctionType.LinearMipMapLinear:
					switch (magFunc)
					{
						case textureFilteringFunctionType.Nearest:
							// Linear mip filtering is kept for every LinearMipMapLinear pair; only
							// Nearest-style magnification switches to point.
							filter = Filter.MinLinearMagPointMipLinear; break;
						case textureFilteringFunctionType.Linear:
							filter = Filter.MinMagMipLinear; break;
						case textureFilteringFunctionType.NearestMipMapNearest:
							filter = Filter.MinLinearMagPointMipLinear; break;
						case textureFilteringFunctionType.LinearMipMapNearest:
							filter = Filter.MinMagMipLinear; break;
						case textureFilteringFunctionType.NearestMipMapLinear:
							filter = Filter.MinLinearMagPointMipLinear; break;
						case textureFilteringFunctionType.LinearMipMapLinear:
							filter = Filter.MinMagMipLinear; break;
					}
					break;
			}
			return filter;
		}

		public override void Unbind()
		{
		}

		public override void Check()
		{
		}
	}
}
