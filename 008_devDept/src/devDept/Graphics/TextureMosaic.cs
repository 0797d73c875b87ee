/*
 * Packs a grid of bitmaps into one texture atlas. Images are placed row-major, nColumns per row;
 * each row is as tall as its tallest image, and the atlas is as wide as its widest row. For every
 * image it records the normalized rectangle inside the uploaded texture and the original pixel
 * size. It then loads the atlas with nearest filtering and disposes the input bitmaps and the
 * atlas.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Bitmap = System.Drawing.Bitmap;

namespace devDept.Graphics
{
	public class TextureMosaic : TextureMosaicBase
	{
		/// <exception cref="System.OutOfMemoryException">A bitmap can not be created because of memory.</exception>
		public TextureMosaic(RenderContextBase context, int nRows, int nColumns, Bitmap[] images) 
		{
			texture = context.CreateTexture2D();
			int i;
			Bitmap bmp;
			int curRow;
			var rowWidth = new int[nRows];
			var rowHeight = new int[nRows];

			var currentRow = 0;
			// images.Length must not exceed nRows * nColumns, or currentRow runs past the row
			// arrays.
			for (i = 0; i < images.Length; i++)
			{
				if (i > 0 && i % nColumns == 0)
					currentRow++;

				rowWidth[currentRow] += images[i].Width;
				if (images[i].Height > rowHeight[currentRow])
					rowHeight[currentRow] = images[i].Height;
			}

			// Example: rows of widths 64+32 and 50, heights 40 and 20, give a 96x60 atlas.
			var totalWidth = rowWidth[0];
			var totalHeight = rowHeight[0];

			for (curRow = 1; curRow < nRows; curRow++)
			{
				if (rowWidth[curRow] > totalWidth)
					totalWidth = rowWidth[curRow];
				totalHeight += rowHeight[curRow];
			}

			var totalImageSize = new Size(totalWidth, totalHeight);

			Size newSize;

			// if non powers of two are not supported the texture needs to be enlarged to the next power of two
			if (context.TextureNonPowerOfTwo)
				newSize = totalImageSize;
			else
			{
				var indexX = totalImageSize.Width;
				var indexY = totalImageSize.Height;
				// Padding happens to the right and bottom, e.g. 96x60 becomes 128x64, and texture
				// coordinates below are divided by this padded size.
				Texture.MakePowerOfTwoBigger(context, ref indexX);
				Texture.MakePowerOfTwoBigger(context, ref indexY);
				newSize = new Size(indexX, indexY);
			}

			// Pixel format comes from the first image, so an empty array throws here.
			var totalImage = new Bitmap(newSize.Width, newSize.Height, images[0].PixelFormat);
			int i1 = 0;
			int i2 = 0;

			var counter = 0;

			textureCoordsRect = new System.Drawing.RectangleF[images.Length];
			imagesSize = new System.Drawing.SizeF[images.Length];

			using var totalGraphics = System.Drawing.Graphics.FromImage(totalImage);
			for (curRow = 0; curRow < nRows; curRow++)
			{
				i1 = 0;
				for (int col = 0; col < nColumns && counter < images.Length; col++, counter++)
				{
					bmp = images[counter];
					totalGraphics.DrawImage(bmp, new PointF(i1, i2));
					// get texture coordinates inside of the overall image
					textureCoordsRect[counter] = new RectangleF((float)i1 / newSize.Width, (float)i2 / newSize.Height,
						bmp.Width / (float)newSize.Width, bmp.Height / (float)newSize.Height);

					imagesSize[counter] = new SizeF(bmp.Size.Width, bmp.Size.Height);

					i1 += bmp.Width;
					// Each input bitmap is disposed once drawn; callers cannot use them
					// afterwards.
					bmp.Dispose();
				}
				i2 += rowHeight[curRow];
			}

			((Texture)texture).Load(context, totalImage, textureFilteringFunctionType.Nearest, textureFilteringFunctionType.Nearest, false, true,
				 true, true, false);
			// Size records the unpadded content size, not the possibly larger uploaded size.
			texture.Size = totalImageSize;
			totalImage.Dispose();
		}
	}
}
