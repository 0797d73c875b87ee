using System.Drawing.Imaging;

namespace devDept.Graphics
{
	public abstract partial class RenderContextBase
	{
		/// <summary>
		/// Draws a scene off screen, <paramref name="width"/> by <paramref name="height"/> pixels,
		/// by calling <paramref name="drawSceneFunc"/> with <paramref name="state"/>, and leaves the
		/// result in <paramref name="texture"/> or, when that is null, in the locked
		/// <paramref name="bitmapData"/> (rows of <paramref name="stride"/> pixels of
		/// <paramref name="bpp"/> bytes). Anti-aliasing with <paramref name="samples"/> samples is
		/// used when it is both available and asked for.
		/// </summary>
		public abstract void DrawOnTextureOrBitmap(TextureBase texture, TextureBase secondTexture, BitmapData bitmapData, int stride, bool antiAliasingAvailable, bool antiAliasing, int samples, int width, int height, drawSceneFuncDelegate drawSceneFunc, object state, bool swapBuffers, int bpp, bool lastFlag);
	}
}
