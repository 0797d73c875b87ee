/*
 * Wraps an OpenGL 2D texture object and fills it in one of two ways. LoadFromImage uploads a
 * bitmap, or bytes decoded into one, with optional mipmapping and anisotropy.
 * LoadTextureDepthOrColor allocates level 0 as RGBA8 colour, depth or depth-stencil storage, with
 * or without pixels. Both paths generate the texture name, bind it, upload, set the filter and
 * wrap parameters while it is bound, and then release the binding. EnableTexture later binds the
 * texture on a chosen unit for drawing.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using devDept.Geometry;
using OpenGL;

namespace devDept.Graphics
{
	/// <summary>
	/// Represents a 2D texture for OpenGL applications.
	/// </summary>
	[Serializable]
	public class OGLTexture : OGLTextureBase
	{
		public OGLTexture()
		{
			target2D = true;
		}

		public OGLTexture(bool createTexObj)
		{
			target2D = true;
			// With createTexObj false, the name is left for a later load to generate.
			if (createTexObj)
				OglRenderContext.GenTextureName(ref this.Name);
		}

		protected OGLTexture(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			target2D = true;
		}

		[CLSCompliant(false)]
		public OGLTexture(RenderContextBase context, uint width, uint height, bool depthTexture, textureFilteringFunctionType minFilterFunc = textureFilteringFunctionType.Nearest, textureFilteringFunctionType magFilterFunc = textureFilteringFunctionType.Linear) : this()
		{
			// Passing IntPtr.Zero allocates storage without uploading pixels. Depth textures use
			// DEPTH_COMPONENT for both formats, and colour textures use RGBA8/RGBA with unsigned
			// bytes.
			LoadTextureDepthOrColor(context, (int)width, (int)height, minFilterFunc, magFilterFunc, false, false, (depthTexture ? gl.DEPTH_COMPONENT : gl.RGBA8), (depthTexture ? gl.DEPTH_COMPONENT : gl.RGBA), IntPtr.Zero);
		}

		/// <summary>
		/// The stencil flag matters only for depth textures. For example, depthTexture true and
		/// stencil true gives DEPTH_STENCIL with UNSIGNED_INT_24_8, while depthTexture false gives
		/// RGBA8/RGBA/UNSIGNED_BYTE whatever stencil is.
		/// </summary>
		[CLSCompliant(false)]
		internal OGLTexture(RenderContextBase context, uint width, uint height, bool depthTexture, bool stencil, textureFilteringFunctionType minFilterFunc = textureFilteringFunctionType.Nearest, textureFilteringFunctionType magFilterFunc = textureFilteringFunctionType.Linear) : this(context, width, height, minFilterFunc, magFilterFunc, false, false, (depthTexture ? (stencil ? gl.DEPTH_STENCIL : gl.DEPTH_COMPONENT) : gl.RGBA8), (depthTexture ? (stencil ? gl.DEPTH_STENCIL : gl.DEPTH_COMPONENT) : gl.RGBA), (depthTexture ? (stencil ? gl.UNSIGNED_INT_24_8 : gl.UNSIGNED_BYTE) : gl.UNSIGNED_BYTE), IntPtr.Zero)
		{
		}

		[CLSCompliant(false)]
		internal OGLTexture(RenderContextBase context, uint width, uint height, textureFilteringFunctionType minFilterFunc, textureFilteringFunctionType magFilterFunc, bool repeatS, bool repeatT, int internalFormat, int format, int type, IntPtr pixels) : this()
		{
			LoadTextureDepthOrColor(context, (int)width, (int)height, minFilterFunc, magFilterFunc, repeatS, repeatT, internalFormat, format, type, pixels);
		}

		#region Methods

		public override void Load(RenderContextBase renderContext, byte[] bitmap, textureFilteringFunctionType minFunc, textureFilteringFunctionType magFunc = textureFilteringFunctionType.Linear, bool anisotropicFiltering = true, bool repeatX = true, bool repeatY = true, bool checkPowerOfTwo = true, bool enlargeIfSizeNotSupported = false)
		{
			// A null array leaves the texture unchanged, with no name generated.
			if (bitmap == null)
				return;

			using (var image = UtilityEx.ConvertBytesToImage(bitmap))
			{
				// The top-left pixel is recorded with its alpha forced to 255. The decoded image
				// is disposed after the upload by the using block.
				FirstPixelColor = Color.FromArgb(255, image.GetPixel(0, 0));
				LoadFromImage(renderContext, image, minFunc, magFunc, anisotropicFiltering, repeatX, repeatY, checkPowerOfTwo, enlargeIfSizeNotSupported);
			}
		}

		public override void Load(RenderContextBase renderContext, Bitmap bitmap, textureFilteringFunctionType minFunc, textureFilteringFunctionType magFunc = textureFilteringFunctionType.Linear, bool anisotropicFiltering = true, bool repeatX = true, bool repeatY = true, bool checkPowerOfTwo = true, bool enlargeIfSizeNotSupported = false)
		{
			// The caller keeps ownership of bitmap, which is not disposed here.
			if (bitmap == null)
				return;

			LoadFromImage(renderContext, bitmap, minFunc, magFunc, anisotropicFiltering, repeatX, repeatY, checkPowerOfTwo, enlargeIfSizeNotSupported);
		}

		private void LoadFromImage(RenderContextBase renderContext, Bitmap bitmap, textureFilteringFunctionType minFunc, textureFilteringFunctionType magFunc, bool anisotropicFiltering, bool repeatX, 
			bool repeatY, bool checkPowerOfTwo, bool enlargeIfSizeNotSupported)
		{
			this.BitmapSize = bitmap.Size;

			// A name is generated and bound first, because the filter, wrap and mipmap parameters
			// set below apply to the currently bound 2D texture.
			OglRenderContext.GenTextureName(ref this.Name);
			gl.BindTexture(gl.TEXTURE_2D, this.Name);

			OglRenderContext context = (OglRenderContext)renderContext;

			// Initial openGL 1.1 implementations don't support Linear mip map filtering
			if (context.gl.Version.Major == 1 && context.gl.Version.Minor == 1)
			{
				// On GL 1.1 the filters are reduced to non-mipmap ones: the two linear-mipmap
				// values become Linear and all others become Nearest. This means that branch
				// always takes the plain, no-mipmap path below.
				if (minFunc == textureFilteringFunctionType.LinearMipmapLinear || minFunc == textureFilteringFunctionType.LinearMipmapNearest)
					minFunc = textureFilteringFunctionType.Linear;
				else
					minFunc = textureFilteringFunctionType.Nearest;

				if (magFunc == textureFilteringFunctionType.LinearMipmapLinear || magFunc == textureFilteringFunctionType.LinearMipmapNearest)
					magFunc = textureFilteringFunctionType.Linear;
				else
					magFunc = textureFilteringFunctionType.Nearest;
			}

			// When both filters need no mipmaps, only the base level is uploaded, and only this
			// path passes enlargeIfSizeNotSupported on.
			if ((minFunc == textureFilteringFunctionType.Nearest || minFunc == textureFilteringFunctionType.Linear) && (magFunc == textureFilteringFunctionType.Nearest || magFunc == textureFilteringFunctionType.Linear))
			{
				MipMapping = false;

				LoadBitmap(context, bitmap, checkPowerOfTwo, enlargeIfSizeNotSupported);
			}
			else
			{
				if (anisotropicFiltering && context.IsExtensionSupported(new string[] { "GL_EXT_texture_filter_anisotropic" }))
				{
					// The highest anisotropy the driver reports is applied to the bound texture.
					int maxAnisotropy = gl.GetIntegerv(gl.MAX_TEXTURE_MAX_ANISOTROPY_EXT);
					gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_MAX_ANISOTROPY_EXT, maxAnisotropy);
				}

				// Allow opengl to manage mipmaps
				if (context.gl.Version10)
				{
					MipMapping = true;

					// Automatic mipmap generation is on only for this upload and is switched off
					// right after, so the mip chain is built from this bitmap only.
					gl.TexParameteri(gl.TEXTURE_2D, gl.GENERATE_MIPMAP_SGIS, 1);
					LoadBitmap(context, bitmap, checkPowerOfTwo, false);
					gl.TexParameteri(gl.TEXTURE_2D, gl.GENERATE_MIPMAP_SGIS, 0);
				}
				else
				{
					// Without Version10 no mipmaps are generated, even though the requested filter
					// may use them.
					LoadBitmap(context, bitmap, checkPowerOfTwo, false); // Avoid mipmaps generation
				}
			}

			// The filters are set after the upload but while the texture is still bound.
			SetFilteringMode(minFunc, magFunc);

			gl.TexParameterf(gl.TEXTURE_2D, gl.TEXTURE_WRAP_S, repeatX ? gl.REPEAT : gl.CLAMP_TO_EDGE);
			gl.TexParameterf(gl.TEXTURE_2D, gl.TEXTURE_WRAP_T, repeatY ? gl.REPEAT : gl.CLAMP_TO_EDGE);

			// Unbinding leaves no 2D texture bound on the active unit once loading ends.
			gl.BindTexture(gl.TEXTURE_2D, 0);
		}

		/// <summary>
		/// Sets the texture filtering mode.
		/// </summary>
		/// <param name="minFilter">Minification filter.</param>
		/// <param name="magFilter">Magnification filter.</param>
		private void SetFilteringMode(textureFilteringFunctionType minFilter, textureFilteringFunctionType magFilter)
		{
			// Changes the texture currently bound, so callers must bind this texture first. Each
			// enum value is translated through ToGLValue.
			gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_MIN_FILTER, ToGLValue(minFilter));
			gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_MAG_FILTER, ToGLValue(magFilter));
		}

		public override void Unbind()
		{
			gl.BindTexture(gl.TEXTURE_2D, 0);
		}

		public override void AllocateMemory(RenderContextBase context, bool renderTarget, int width, int height, textureFilteringFunctionType minFilter, textureFilteringFunctionType magFilter, bool repeatS, bool repeatT, IntPtr pixels, bool multisample)
		{
			// The base allocation runs first. The renderTarget and multisample flags reach only
			// the base, because this class always allocates plain RGBA8 storage.
			base.AllocateMemory(context, renderTarget, width, height, minFilter, magFilter, repeatS, repeatT, pixels, multisample);

			LoadTextureDepthOrColor(context, width, height, minFilter, magFilter, repeatS, repeatT, gl.RGBA8, gl.RGBA, pixels);
		}

		private void LoadTextureDepthOrColor(RenderContextBase context, int width, int height, textureFilteringFunctionType minFilter, textureFilteringFunctionType magFilter, bool repeatS, bool repeatT, int internalFormat, int format, IntPtr pixels)
		{
			LoadTextureDepthOrColor(context, width, height, minFilter, magFilter, repeatS, repeatT, internalFormat, format, gl.UNSIGNED_BYTE, pixels);
		}

		private void LoadTextureDepthOrColor(RenderContextBase context, int width, int height, textureFilteringFunctionType minFilter, textureFilteringFunctionType magFilter, bool repeatS, bool repeatT, int internalFormat, int format, int type, IntPtr pixels)
		{
			Size = new Size(width, height);
			// A fresh name is generated on every call before the texture is bound.
			OglRenderContext.GenTextureName(ref this.Name);

			// Binding goes through unit 0, so whatever texture was bound there is replaced until
			// CloseTexture runs.
			context.SetTexture(this, textureUnitType.unit0);
			// Only mip level 0 is defined. With IntPtr.Zero as pixels the storage is allocated
			// without any image data.
			gl.TexImage2D(gl.TEXTURE_2D, 0, internalFormat, width, height, 0, format, type, pixels);
			gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_MIN_FILTER, ToGLValue(minFilter));
			gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_MAG_FILTER, ToGLValue(magFilter));
			gl.TexParameterf(gl.TEXTURE_2D, gl.TEXTURE_WRAP_S, repeatS ? gl.REPEAT : gl.CLAMP_TO_EDGE);
			gl.TexParameterf(gl.TEXTURE_2D, gl.TEXTURE_WRAP_T, repeatT ? gl.REPEAT : gl.CLAMP_TO_EDGE);
			context.CloseTexture(false);
		}

		protected override void EnableTexture(RenderContextBase renderContext, textureUnitType textureUnit)
		{
			base.EnableTexture(renderContext, textureUnit);

			// The requested unit is made active before TEXTURE_2D is enabled and bound, because
			// both are state of the active unit.
			renderContext.SetActiveTexture(textureUnit);
			gl.Enable(gl.TEXTURE_2D);

			// Begin using this texture
			gl.BindTexture(gl.TEXTURE_2D, Name);

			// Unit 0 is made active again so that later texture calls start from the default unit.
			renderContext.SetActiveTexture(textureUnitType.unit0);
		}

		#endregion
	}
}
