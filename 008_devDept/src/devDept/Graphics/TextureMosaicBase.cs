using System;
using System.Drawing;

namespace devDept.Graphics
{
	/// <summary>
	/// Images packed into one texture. Each image keeps its rectangle inside the texture and its
	/// size in pixels, and is drawn by its index as a screen-aligned quad.
	/// </summary>
	public abstract class TextureMosaicBase : IDisposable
	{
		protected TextureBase texture;

		/// <summary>
		/// Rectangle of each image inside the texture, in texture coordinates (0 to 1).
		/// </summary>
		protected RectangleF[] textureCoordsRect;

		/// <summary>
		/// Size of each image in pixels.
		/// </summary>
		internal SizeF[] imagesSize;

		/// <summary>
		/// Draws the images with the given indices side by side, left to right, starting at
		/// <paramref name="pos"/>, which is moved past the last one. With
		/// <paramref name="alphaBlending"/> the images are blended over what is already drawn.
		/// </summary>
		public void Draw(RenderContextBase context, int[] indices, ref PointF pos, bool alphaBlending)
		{
			if (alphaBlending)
			{
				context.PushBlendState();
				context.SetState(blendStateType.Blend);
			}

			foreach (int index in indices)
			{
				RectangleF t = textureCoordsRect[index];
				SizeF size = imagesSize[index];

				context.DrawQuadWithTextures(texture, new float[] { t.Left, t.Top, t.Right, t.Top, t.Right, t.Bottom, t.Left, t.Bottom }, 255, new RectangleF(pos.X, pos.Y, size.Width, size.Height));

				pos.X += size.Width;
			}

			if (alphaBlending)
				context.PopBlendState();
		}

		public void Dispose()
		{
			texture?.Dispose();
			texture = null;
		}
	}
}
