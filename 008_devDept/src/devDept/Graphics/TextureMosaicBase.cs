using System;
using System.Drawing;

namespace devDept.Graphics
{
	/// <summary>
	/// Several images packed into one texture: the texture, each image's normalized rectangle in it and each
	/// image's size in pixels. Draws a sequence of the images one beside the other.
	/// </summary>
	public abstract class TextureMosaicBase : IDisposable
	{
		/// <summary>The texture holding all the images.</summary>
		protected TextureBase texture;

		/// <summary>The rectangle of each image in the texture, in texture coordinates.</summary>
		protected RectangleF[] textureCoordsRect;

		/// <summary>The size of each image in pixels.</summary>
		internal SizeF[] imagesSize;

		/// <summary>
		/// Draws the images with the given indices from left to right starting at <paramref name="location"/>,
		/// which is left after the last one.
		/// </summary>
		public void Draw(RenderContextBase context, int[] indices, ref PointF location, bool flipY)
		{
			foreach (int index in indices)
			{
				RectangleF r = textureCoordsRect[index];
				SizeF size = imagesSize[index];
				context.DrawQuadWithTextures(texture, new float[] { r.Left, r.Top, r.Right, r.Top, r.Right, r.Bottom, r.Left, r.Bottom }, 255, new RectangleF(location.X, location.Y, size.Width, size.Height), 0f, flipY);
				location.X += size.Width;
			}
		}

		/// <summary>Releases the texture.</summary>
		public virtual void Dispose()
		{
			texture?.Dispose();
			texture = null;
		}
	}
}
