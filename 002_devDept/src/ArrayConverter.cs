/*
 * Turns an image's decoded samples into encoded bitmap bytes, but only for gray, RGB or CMYK color
 * spaces; any other space gives false. The samples come from TryGetBytes and pass through
 * ImageFilterHelper.zzb, then their count is checked against the image size. Each pixel is then
 * written row by row into a PngEncoder bitmap, whose ToBytes result becomes rawBytes. On any
 * failure rawBytes stays null.
 */
using System.Collections.Generic;

internal static class ArrayConverter
{
	public static bool TryGetRawPixels(IInfoReader jpeg, out byte[] rawBytes)
	{
		rawBytes = null;

		var colorSpace = jpeg.__n8a15bacb0260568192b8aec3();

		// The reader's color-space object decides the kind unless it is null or an
		// UnresolvedColorSpace, in which case GetExpiry supplies it instead.
		ColorSpaceKind? decodedColorSpace = colorSpace != null && !(colorSpace is UnresolvedColorSpace) ? colorSpace.vub() : jpeg.GetExpiry();

		if (decodedColorSpace == ColorSpaceKind.DeviceGray ||
			decodedColorSpace == ColorSpaceKind.DeviceRGB ||
			decodedColorSpace == ColorSpaceKind.DeviceCMYK)
		{
			IReadOnlyList<byte> tmpBytes;

			if (!jpeg.TryGetBytes(out tmpBytes))
			{
				return false;
			}

			tmpBytes = ImageFilterHelper.zzb(colorSpace, tmpBytes);

			try
			{
				int numberOfBytesPerPixel;

				if (decodedColorSpace == ColorSpaceKind.DeviceCMYK)
				{
					numberOfBytesPerPixel = 4;
				}
				else if (decodedColorSpace == ColorSpaceKind.DeviceRGB)
				{
					numberOfBytesPerPixel = 3;
				}
				else
				{
					numberOfBytesPerPixel = 1;
				}

				bool hasRGBBytes = numberOfBytesPerPixel == 3;

				var bitmap = PngEncoder.Create(jpeg.GetWidth(), jpeg.GetHeight(), false);

				// For example, a 2x2 RGB image with GetOffset() of 8 needs 2*2*1*3 = 12 bytes; any
				// other count returns false rather than reading past the data or leaving pixels
				// unset.
				if (tmpBytes.Count == jpeg.GetWidth() * jpeg.GetHeight() * (jpeg.GetOffset() / 8) * numberOfBytesPerPixel)
				{
					int byteCount = 0;

					for (int y = 0; y < jpeg.GetHeight(); y++)
					{
						for (int x = 0; x < jpeg.GetWidth(); x++)
						{
							if (decodedColorSpace == ColorSpaceKind.DeviceCMYK)
							{
								double c = (double)tmpBytes[byteCount++] / 255;
								double m = (double)tmpBytes[byteCount++] / 255;
								double y_ = (double)tmpBytes[byteCount++] / 255;
								double k = (double)tmpBytes[byteCount++] / 255;

								// Each channel is scaled by the inverse of its ink and of black,
								// then truncated by the cast; c=0 and k=51/255 give r of about
								// 204.
								byte r = (byte)(255 * (1 - c) * (1 - k));
								byte g = (byte)(255 * (1 - m) * (1 - k));
								byte b = (byte)(255 * (1 - y_) * (1 - k));

								bitmap.SetPixel(r, g, b, x, y);
							}
							else if (hasRGBBytes)
							{
								// C# evaluates arguments left to right, so the three
								// post-increments read R, G and B in stream order.
								bitmap.SetPixel(tmpBytes[byteCount++], tmpBytes[byteCount++], tmpBytes[byteCount++], x, y);
							}
							else
							{
								byte pixel = tmpBytes[byteCount++];

								bitmap.SetPixel(pixel, pixel, pixel, x, y);
							}
						}
					}

					rawBytes = bitmap.ToBytes();

					return true;
				}

				return false;
			}
			catch
			{
				// Any exception during encoding is reported as a plain false.
				return false;
			}
		}

		return false;
	}
}
