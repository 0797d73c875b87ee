/*
 * Compares two bitmaps of the same size pixel by pixel and builds a third bitmap. In it, matching
 * pixels keep the original colour with a scaled alpha and differing pixels are painted from a key
 * colour. It also reports what percentage of pixels differ. The constructors store the images and
 * settings, and SetMode fills the shared thresholds dictionary and the neighbour and grey flags
 * that the per-pixel callback in Process reads. Process flattens both images into RGBA byte
 * arrays, runs that callback for every coordinate through ForEachPixel, writes each outcome into
 * resultBytes, counts differences and grows the bounding box, and only then turns resultBytes back
 * into a Bitmap. GetResultImage and GetPercentDifferent hold computed values only after Process
 * has run.
 */
using System;
using System.Drawing;

internal sealed class BitmapDiffer
{
	// The original image
	private Bitmap originalImage;

	// The image that is compared against the original image
	private Bitmap modifiedImage;

	// The image produced by the comparison
	private Bitmap resultImage;

	// The type of comparison we want to carry out
	private PasteMode mode;

	// Byte arrays to store the pixel data for each of our images
	private byte[] originalBytes;
	private byte[] modifiedBytes;
	private byte[] resultBytes;
	/// <summary>
	/// Read by WriteBlended to choose how a differing pixel is coloured from the key colour.
	/// </summary>
	private MergeMode dithering;

	// Step of the rows and columns skipped on large images
	private int skipStep;

	// The strength (0-1) applied to the alpha of unchanged pixels
	private double alphaScale;

	// For counting differing pixels
	private int differentCount;
	/// <summary>
	/// When true, pixels that are fully transparent in both images are copied as unchanged and
	/// removed from the percentage total. When false, they go through the normal comparison but are
	/// still counted in transparentCount.
	/// </summary>
	public bool skipTransparent;

	// For counting pixels that are transparent in both images
	private int transparentCount;

	// Images larger than this are sampled instead of fully compared
	private int maxSize = 1200;

	/// <summary>
	/// These defaults are replaced by the original image's size at the start of Process. Both
	/// values feed the flat index (row * width + column) * 4.
	/// </summary>
	private int height = 768;
	private int width = 1024;

	// Threshold sensitivity for comparing pixels in different images
	private readonly System.Collections.Generic.Dictionary<string, int> thresholds = new System.Collections.Generic.Dictionary<string, int>
	                                                                                 {
		                                                                                 { "rs"       , 16 },
		                                                                                 { "gs"       , 16 },
		                                                                                 { "bs"       , 16 },
		                                                                                 { "alpha"    , 16 },
		                                                                                 { "intensity", 16 },
		                                                                                 { "hue"      ,240 }
	                                                                                 };

	// Percentage of differing pixels
	private double percentDifferent;

	// Colour used to mark differing pixels
	private PixelColor keyColor;

	// Bounds of the differing pixels
	private ScanBounds bounds;

	/// <summary>
	/// Set only by Fuzzy mode. It enables the neighbour test and, on images larger than maxSize,
	/// row and column sampling.
	/// </summary>
	private bool checkNeighbours;
	/// <summary>
	/// Set only by Greyscale mode. It compares luminance and alpha instead of the separate red,
	/// green and blue channels.
	/// </summary>
	private bool compareGrey;

	/// <summary>
	/// A new comparer that marks the pixels of the modified image that differ from the original image
	/// </summary>
	/// <param name="original">The original image.</param>
	/// <param name="target">The image compared against the original. Must have the same size.</param>
	/// <param name="percentage">Sets the alpha scale of unchanged pixels: 1 (normal), 0.5 (half transparent), 0 (invisible)</param>	
	/// <param name="mode">Sets the mode the images are compared in</param>
	public BitmapDiffer(Bitmap original,
	                    Bitmap target,
	                    double  percentage = 1.0,
	                    PasteMode  mode    = PasteMode.Normal) :
		this(original, target, percentage, mode, Color.Fuchsia)
	{
	}

	/// <summary>
	/// SetMode runs after the other setters and overwrites every threshold it names. The shorter
	/// constructor passes Fuchsia as the key colour, and ab defaults to skipping pixels that are
	/// transparent in both images.
	/// </summary>
	public BitmapDiffer(Bitmap original,
	                    Bitmap target,
	                    double  percentage,
	                    PasteMode  mode,
	                    Color color,
	                    MergeMode mm = MergeMode.Replace, bool ab = true)
	{
		this.SetOriginalImage(original);
		this.SetModifiedImage(target);
		this.SetAlphaScale(percentage);
		this.SetMode(mode);
		this.SetKeyColor(new PixelColor(color));
		this.SetDithering(mm);
		this.skipTransparent = ab;
	}

	/// <summary>
	/// Holds the original image
	/// </summary>
	public Bitmap GetOriginalImage()
	{
		return this.originalImage;
	}

	private void SetOriginalImage(Bitmap bitmap)
	{
		this.originalImage = bitmap;
	}

	/// <summary>
	/// Holds the image that is compared against the original image
	/// </summary>
	public Bitmap GetModifiedImage()
	{
		return this.modifiedImage;
	}

	private void SetModifiedImage(Bitmap bitmap)
	{
		this.modifiedImage = bitmap;
	}

	/// <summary>
	/// Holds the image produced by the comparison
	/// </summary>
	public Bitmap GetResultImage()
	{
		return this.resultImage;
	}

	private void SetResultImage(Bitmap bitmap)
	{
		this.resultImage = bitmap;
	}

	/// <summary>
	/// Gets the PasteMode that determines how the images are compared
	/// </summary>
	public PasteMode GetMode()
	{
		return this.mode;
	}

	/// <summary>
	/// Each call rewrites entries of the thresholds dictionary, so the last mode set wins. A
	/// threshold is a strict upper bound on the absolute difference of two values (see
	/// WithinThreshold).
	/// </summary>
	public void SetMode(PasteMode pasteMode)
	{
		this.mode = pasteMode;
		switch (this.mode)
		{
			case PasteMode.Exact:
				// With zero thresholds only the equality check in WithinThreshold can pass, so
				// Exact treats a channel as matching only when it is identical.
				this.thresholds["alpha"] = 0;
				this.thresholds["bs"] = 0;
				this.thresholds["intensity"] = 0;
				this.thresholds["gs"] = 0;
				this.thresholds["rs"] = 0;
				this.thresholds["hue"] = 255;
				this.checkNeighbours = false;
				this.compareGrey = false;
				break;
			case PasteMode.Normal:
				this.thresholds["alpha"] = 16;
				this.thresholds["bs"] = 16;
				this.thresholds["intensity"] = 16;
				this.thresholds["gs"] = 16;
				this.thresholds["rs"] = 16;
				this.thresholds["hue"] = 240;
				this.checkNeighbours = false;
				this.compareGrey = false;
				break;
			case PasteMode.Fuzzy:
				this.thresholds["rs"] = 32;
				this.thresholds["gs"] = 32;
				this.thresholds["alpha"] = 32;
				this.thresholds["bs"] = 32;
				this.thresholds["intensity"] = 64;
				this.thresholds["hue"] = 96;
				this.checkNeighbours = true;
				this.compareGrey = false;
				break;
			// Greyscale keeps rs, gs and bs from the previous mode. These are never read here,
			// because the grey branch in Process returns before IsSimilarColor is reached.
			case PasteMode.Greyscale:
				this.thresholds["intensity"] = 16;
				this.thresholds["alpha"] = 16;
				this.thresholds["hue"] = 240;
				this.checkNeighbours = false;
				this.compareGrey = true;
				break;
			// Any PasteMode value not listed above is rejected.
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// The way differing pixels are coloured.
	/// </summary>
	public MergeMode GetDithering()
	{
		return this.dithering;
	}

	public void SetDithering(MergeMode mergeMode)
	{
		this.dithering = mergeMode;
	}

	/// <summary>
	/// The strength (0-1) of the transparency
	/// </summary>
	public double GetAlphaScale()
	{
		return this.alphaScale;
	}

	/// <summary>
	/// Clamps the value to 0–1: for example 1.5 becomes 1.0 and -0.2 becomes 0.0. WriteOriginal and
	/// WriteGrey multiply alpha by this value.
	/// </summary>
	public void SetAlphaScale(double percentage)
	{
		this.alphaScale = percentage;
		if (this.alphaScale > 1.0)
		{
			this.alphaScale = 1.0;
			return;
		}
		if (this.alphaScale < 0.0)
		{
			this.alphaScale = 0.0;
		}
	}

	/// <summary>
	/// The amount of the image that differs 0-100
	/// </summary>
	public double GetPercentDifferent()
	{
		return this.percentDifferent;
	}

	private void SetPercentDifferent(double percentage)
	{
		this.percentDifferent = percentage;
	}

	/// <summary>
	/// The colour used to mark differing pixels
	/// </summary>
	public PixelColor GetKeyColor()
	{
		return this.keyColor;
	}

	private void SetKeyColor(PixelColor source)
	{
		this.keyColor = source;
	}

	/// <summary>
	/// Grows the box to include (x, y). Process starts it inverted (minimums at the image size,
	/// maximums at 0), so the first differing pixel sets all four edges. For example, differences
	/// at (5,7) and then (2,9) give minX 2, maxX 5, minY 7 and maxY 9.
	/// </summary>
	private void ExtendBounds(int x, int y)
	{
		this.bounds.SetMinX(Math.Min(x, this.bounds.GetMinX()));
		this.bounds.SetMaxX(Math.Max(x, this.bounds.GetMaxX()));
		this.bounds.SetMinY(Math.Min(y, this.bounds.GetMinY()));
		this.bounds.SetMaxY(Math.Max(y, this.bounds.GetMaxY()));
	}

	public void Process()
	{
		// Both images must have identical width and height, because one flat index is shared by
		// the two byte arrays.
		if (this.GetOriginalImage().Size != this.GetModifiedImage().Size)
		{
			throw new Exception(ResourceStrings.GetString(-536192));
		}
		this.height = this.GetOriginalImage().Height;
		this.width = this.GetOriginalImage().Width;
		// Each image becomes width * height * 4 bytes in RGBA order. resultBytes starts all zero,
		// so any pixel the callback returns early on without writing stays 0,0,0,0.
		this.originalBytes = BitmapDiffer.ToByteArray(this.GetOriginalImage());
		this.modifiedBytes = BitmapDiffer.ToByteArray(this.GetModifiedImage());
		this.resultBytes = new byte[this.originalBytes.Length]; 
		// Counts and bounds are reset here, so each Process call measures only its own pass.
		this.differentCount = 0;
		this.transparentCount = 0;
		ScanBounds scanBounds = new ScanBounds();
		scanBounds.SetMinY(this.height);
		scanBounds.SetMinX(this.width);
		scanBounds.SetMaxY(0);
		scanBounds.SetMaxX(0);
		this.bounds = scanBounds;
		// Sampling is used only in Fuzzy mode when either side exceeds maxSize. For example, a
		// 1600x900 image sets skipStep to 6, while a 1200x1200 image is compared in full.
		if (this.maxSize > 0 && this.checkNeighbours && ((this.width > this.maxSize) || (this.height > this.maxSize)))
		{
			this.skipStep = 6;
		}

		this.ForEachPixel(this.height,
		                  this.width,
		                  delegate(int row,
		                           int column)
		                  {
			                  if (this.skipStep > 0)
			                  {
				                  // Skips any pixel whose row or column is a multiple of skipStep.
				                  // With step 6, rows and columns 0, 6, 12 and so on are left out,
				                  // so about 1 - (5/6)² ≈ 31% of pixels are never compared.
				                  if (row % this.skipStep == 0 || column % this.skipStep == 0)
				                  {
					                  return;
				                  }
			                  }
			                  // Four bytes per pixel, row-major. On a 1024-wide image, row 2 and
			                  // column 3 give (2048 + 3) * 4 = 8204.
			                  int index = (row * this.width + column) * 4;
			                  PixelColor original = this.ReadPixel(this.originalBytes, index, 1);
			                  PixelColor modified = this.ReadPixel(this.modifiedBytes, index, 2);
			                  // Both pixels must have alpha 0. The count always increases, but the
			                  // pixel is short-circuited only when skipTransparent is set.
			                  if (original.GetAlpha() == 0 && original.GetAlpha() == modified.GetAlpha())
			                  {
				                  this.transparentCount++;
				                  if (this.skipTransparent)
				                  {
					                  this.WriteOriginal(this.resultBytes, index, original);
					                  return;
				                  }
			                  }

			                  // In grey mode each pixel's outcome is decided here, and the
			                  // colour-channel test below is never used.
			                  if (this.compareGrey)
			                  {
				                  // Luminance must be stored on both pixels before IsSimilarGrey
				                  // and WriteGrey read it.
				                  this.ComputeLuminance(original);
				                  this.ComputeLuminance(modified);
				                  if (this.IsSimilarGrey(original, modified))
				                  {
					                  this.WriteGrey(this.resultBytes, index, modified);
					                  return;
				                  }

				                  this.WriteBlended(this.resultBytes, index, original, modified);
				                  this.differentCount++;
				                  this.ExtendBounds(column, row);
				                  return;
			                  }

			                  // Similar pixels are written with the original colour and an alpha
			                  // scaled by alphaScale.
			                  if (this.IsSimilarColor(original, modified))
			                  {
				                  this.WriteOriginal(this.resultBytes, index, original);
				                  return;
			                  }

			                  // ComputeLuminance always returns true, so these calls only store
			                  // luminance on both pixels before the neighbour test reads it.
			                  if (this.checkNeighbours && this.ComputeLuminance(original) && this.ComputeLuminance(modified))
			                  {
				                  // A pixel that failed the colour test is still reconsidered if
				                  // either image shows local variation around it. Only then can a
				                  // close luminance turn it into a grey, unchanged pixel.
				                  if (this.HasNeighbourDifference(original, this.originalBytes, 1, row, column, this.width) || 
				                      this.HasNeighbourDifference(modified, this.modifiedBytes, 2, row, column, this.width))
				                  {
					                  if (this.IsSimilarGrey(original, modified))
					                  {
						                  this.WriteGrey(this.resultBytes, index, modified);
						                  return;
					                  }

					                  this.WriteBlended(this.resultBytes, index, original, modified);
					                  this.differentCount++;
					                  this.ExtendBounds(column, row);
					                  return;
				                  }
			                  }

			                  // Reached when the colours differ and the neighbour test either did
			                  // not run or found no variation.
			                  this.WriteBlended(this.resultBytes, index, original, modified);
			                  this.differentCount++;
			                  this.ExtendBounds(column, row);
		                  });
		// For example, a 100x100 image with 2000 pixels transparent in both and 400 differing
		// pixels gives 400 / 8000 * 100 = 5.0 when skipTransparent is set. If every pixel is
		// transparent in both, total becomes 0 and the double division yields NaN.
		double total = this.height * this.width;
		if (this.skipTransparent)
		{
			total -= this.transparentCount;
		}
		double percent = this.differentCount / total * 100.0;
		this.SetPercentDifferent(Math.Round(percent, 2));
		// The result bitmap is rebuilt from resultBytes only after every pixel has been visited.
		this.SetResultImage(BitmapDiffer.FromByteArray(this.resultBytes, this.width, this.height));
	}

	/// <summary>
	/// Calls a method for each coordinate along our image
	/// </summary>
	private void ForEachPixel(int rows,
	                          int columns,
	                          PixelCallback pixelCallback
					          )
	{
		// Loop across the image from top to bottom
		for (int i = 0; i < rows; i++)
		{
			// Loop across the image from left to right
			for (int j = 0; j < columns; j++)
			{
				// The callback receives (row, column), matching the delegate's (p0, p1) order.
				pixelCallback(i, j);
			}
		}
	}

	/// <summary>
	/// Reports local variation around a pixel within one image. It returns true as soon as more
	/// than one of the 8 surrounding pixels differs strongly in hue or in luminance. Otherwise it
	/// returns true when fewer than two neighbours share the pixel's exact red, green and blue. The
	/// caller must already have stored the centre pixel's luminance.
	/// </summary>
	private bool HasNeighbourDifference(PixelColor color,
	                                    byte[] array,
	                                    int source,
	                                    int row,
	                                    int column,
	                                    int stride)
	{
		// Radius 1 covers the 3x3 block around the pixel, and the centre is excluded by the test
		// below.
		int radius = 1;
		int luminanceCount = 0;
		int hueCount = 0;
		int sameCount = 0;
		// The centre's hue is needed for the per-neighbour hue comparison.
		this.ComputeHue(color);

		for (int i = radius * -1; i <= radius; i++)
		{
			for (int j = radius * -1; j <= radius; j++)
			{
				if (i != 0 || j != 0)
				{
					// stride is the image width, so the offset is one row per j and one pixel per
					// i.
					int index = ((row + j) * stride + (column + i)) * 4;
					PixelColor neighbour = this.ReadPixel(array, index, source);
					// ReadPixel returns null when the index falls before the first or past the
					// last pixel of the array, so those neighbours are ignored.
					if (neighbour != null)
					{
						this.ComputeLuminance(neighbour);
						this.ComputeHue(neighbour);
						if (this.IsLuminanceDifferent(color, neighbour))
						{
							luminanceCount++;
						}
						if (this.IsSameColor(color, neighbour))
						{
							sameCount++;
						}
						// Hue is on a 0–1 scale. For example, pure red (0) against pure green
						// (0.333) gives 0.333 > 0.3 and counts as a hue jump.
						if (Math.Abs(neighbour.GetHue() - color.GetHue()) > 0.3)
						{
							hueCount++;
						}
						if (hueCount > 1 || luminanceCount > 1)
						{
							return true;
						}
					}
				}
			}
		}
		// Reached only when at most one neighbour jumped in hue and at most one in luminance.
		return sameCount < 2;
	}

	/// <summary>
	/// Computes the marker colour for a differing pixel according to the MergeMode and writes it at
	/// index in RGBA order. Unlike unchanged pixels, its alpha is not scaled by alphaScale.
	/// </summary>
	private void WriteBlended(byte[] imageArray,
	                          int index,
	                          PixelColor originalColour,
	                          PixelColor modifiedColour)
	{
		MergeMode mergeMode = this.GetDithering();
		PixelColor blended;
		switch (mergeMode)
		{
			case MergeMode.Replace:
				// The key colour is cloned, so the stored key PixelColor object is not handed out.
				blended = PixelBlender.ClonePixel(this.GetKeyColor());
				break;
			case MergeMode.Multiply:
				blended = PixelBlender.BlendSoft(this.GetKeyColor(), originalColour, modifiedColour);
				break;
			case MergeMode.Stain:
				blended = PixelBlender.ApplyAlphaAverage(this.GetKeyColor(), originalColour, modifiedColour);
				break;
			case MergeMode.StainMultiply:
				blended = PixelBlender.BlendWeighted(this.GetKeyColor(), originalColour, modifiedColour);
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		// Convert.ToByte throws OverflowException for values outside 0–255 and rounds fractional
		// doubles to the nearest integer.
		imageArray[index] = Convert.ToByte(blended.GetRed());
		imageArray[index + 1] = Convert.ToByte(blended.GetGreen());
		imageArray[index + 2] = Convert.ToByte(blended.GetBlue());
		imageArray[index + 3] = Convert.ToByte(blended.GetAlpha());
	}

	/// <summary>
	/// Copies the pixel's colour and scales its alpha. For example, alpha 200 with alphaScale 0.5
	/// is stored as 100, and with alphaScale 0 the pixel becomes invisible.
	/// </summary>
	private void WriteOriginal(byte[] imageArray,
	                           int index,
	                           PixelColor original)
	{
		imageArray[index] = Convert.ToByte(original.GetRed());
		imageArray[index + 1] = Convert.ToByte(original.GetGreen());
		imageArray[index + 2] = Convert.ToByte(original.GetBlue());
		imageArray[index + 3] = Convert.ToByte((double)original.GetAlpha() * this.GetAlphaScale());
	}

	/// <summary>
	/// Writes the pixel's stored luminance into all three colour channels and scales its alpha as
	/// WriteOriginal does. For example, pure red has luminance 76.5, which Convert.ToByte rounds to
	/// even and stores as 76.
	/// </summary>
	private void WriteGrey(byte[] imageArray,
	                       int index,
	                       PixelColor target)
	{
		imageArray[index] = Convert.ToByte(target.GetLuminance());
		imageArray[index + 1] = Convert.ToByte(target.GetLuminance());
		imageArray[index + 2] = Convert.ToByte(target.GetLuminance());
		imageArray[index + 3] = Convert.ToByte((double)target.GetAlpha() * this.GetAlphaScale());
	}

	/// <summary>
	/// Gets the colour from the array
	/// </summary>
	private PixelColor ReadPixel(byte[] imageArray,
	                             int index,
	                             int source)
	{
		// Only the start index is checked. Because indices are multiples of 4 within an array
		// whose length is a multiple of 4, the three bytes that follow are also in range.
		if ( index < 0 || index > imageArray.Length - 1)
		{
			return null;
		}
		byte red = imageArray[index];
		int green = (int)imageArray[index + 1];
		int blue = (int)imageArray[index + 2];
		int alpha = (int)imageArray[index + 3];
		return new PixelColor((int)red, green, blue, alpha);
	}

	/// <summary>
	/// Stores the luminance on the pixel object and always returns true, which lets it sit inside a
	/// condition chain.
	/// </summary>
	private bool ComputeLuminance(PixelColor color)
	{
		color.SetLuminance(this.CalculateLuminance(color.GetRed(), color.GetGreen(), color.GetBlue()));
		return true;
	}

	/// <summary>
	/// Stores the hue on the pixel object for the neighbour comparison.
	/// </summary>
	private void ComputeHue(PixelColor color)
	{
		color.SetHue(this.CalculateHue(color.GetRed(), color.GetGreen(), color.GetBlue()));
	}

	/// <summary>
	/// Calculates the intensity of the colour
	/// </summary>
	private double CalculateLuminance(int r,
	                                  int g,
	                                  int b)
	{
		// The weights add up to 1, so the result stays within 0–255. For example, (255,0,0) gives
		// 76.5 and white gives 255.
		return 0.3 * (double)r + 0.59 * (double)g + 0.11 * (double)b;
	}

	/// <summary>
	/// Both pixels need their luminance computed first, otherwise the stored default of 0 is
	/// compared. Alpha and luminance must both fall within their thresholds.
	/// </summary>
	private bool IsSimilarGrey(PixelColor color,
	                           PixelColor color2)
	{
		bool flag = this.WithinThreshold(color.GetAlpha(), color2.GetAlpha(), "alpha");
		return this.WithinThreshold(color.GetLuminance(), color2.GetLuminance(), "intensity") && flag;
	}

	/// <summary>
	/// Exact match on red, green and blue only; alpha is not compared.
	/// </summary>
	private bool IsSameColor(PixelColor color,
	                         PixelColor color2)
	{
		bool flag = color.GetRed() == color2.GetRed();
		bool flag2 = color.GetGreen() == color2.GetGreen();
		bool flag3 = color.GetBlue() == color2.GetBlue();
		return flag && flag2 && flag3;
	}

	/// <summary>
	/// All four channels must be within their thresholds. For example, in Normal mode,
	/// (100,100,100,255) against (115,84,100,255) matches, but a red of 116 would not.
	/// </summary>
	private bool IsSimilarColor(PixelColor color,
	                            PixelColor color2)
	{
		bool flag = this.WithinThreshold(color.GetRed(), color2.GetRed(), "rs");
		bool flag2 = this.WithinThreshold(color.GetGreen(), color2.GetGreen(), "gs");
		bool flag3 = this.WithinThreshold(color.GetBlue(), color2.GetBlue(), "bs");
		bool flag4 = this.WithinThreshold(color.GetAlpha(), color2.GetAlpha(), "alpha");
		return flag && flag2 && flag3 && flag4;
	}

	/// <summary>
	/// The limit comes from the "hue" entry of the thresholds. For example, in Fuzzy mode (96),
	/// luminances 20 and 130 differ by 110 and count as different.
	/// </summary>
	private bool IsLuminanceDifferent(PixelColor color,
	                                  PixelColor color2)
	{
		return Math.Abs(color.GetLuminance() - color2.GetLuminance()) > (double)this.thresholds["hue"];
	}

	/// <summary>
	/// Calculates the hue of the colour
	/// </summary>
	private double CalculateHue(int red,
	                            int green,
	                            int blue)
	{
		// Converts RGB to a hue in the range [0, 1): the sector offset (0, 2 or 4) plus the
		// position within the sector, divided by 6.
		double hue;
		double single = (float)red / 255f;
		double num2 = (float)green / 255f;
		double num3 = (float)blue / 255f;
		double num4 = Math.Max(single, num2);
		num4 = Math.Max(num4, num3);
		double num5 = Math.Min(single, num2);
		num5 = Math.Min(num5, num3);
		// Greys have no hue, so they are given 0.
		if (num4 == num5)
		{
			hue = 0.0;
		}
		else
		{
			double num6 = num4 - num5;
			if (num4 == single)
			{
				// When red is the largest channel and blue exceeds green, 6 is added to keep the
				// value positive. For example, (255,0,128) gives (0 - 0.502) / 1 + 6 = 5.498, and
				// dividing by 6 gives about 0.916.
				hue = (num2 - num3) / num6 + ((num2 < num3) ? 6.0f : 0.0f);
			}
			else if (num4 == num2)
			{
				hue = (num3 - single) / num6 + 2.0f;
			}
			else
			{
				hue = (single - num2) / num6 + 4.0f;
			}
			hue /= 6.0;
		}
		return hue;
	}

	/// <summary>
	/// The equality check lets values match even when the threshold is 0. Otherwise the absolute
	/// difference must be strictly below the threshold: with 16, values 100 and 115 match but 100
	/// and 116 do not.
	/// </summary>
	private bool WithinThreshold(double r,
	                             double g,
	                             string type)
	{
		double num = Math.Abs(r - g);
		if (r == g)
		{
			return true;
		}
		if (num < (double)this.thresholds[type])
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Mean absolute RGB difference with integer division, ranging from 0 to 255. For example,
	/// (10,10,10) against (70,40,10) gives (60 + 30 + 0) / 3 = 30.
	/// </summary>
	private static int GetColorDifference(PixelColor pixel1,
	                                      PixelColor pixel2)
	{
		return (Math.Abs(pixel1.GetRed() - pixel2.GetRed()) +
		        Math.Abs(pixel1.GetGreen() - pixel2.GetGreen()) +
		        Math.Abs(pixel1.GetBlue() - pixel2.GetBlue()))/3;
	}

	/// <summary>
	/// Reads the bitmap row by row into R, G, B, A bytes, the same layout that Process indexes and
	/// FromByteArray reads back.
	/// </summary>
	private static byte[] ToByteArray(Bitmap bitmap)
	{
		byte[] array = new byte[bitmap.Size.Width * bitmap.Size.Height * 4];
		int num = 0;

		for (int i = 0; i < bitmap.Height; i++)
		{
			for (int j = 0; j < bitmap.Width; j++)
			{
				Color pixel = bitmap.GetPixel(j, i);
				array[num++] = pixel.R;
				array[num++] = pixel.G;
				array[num++] = pixel.B;
				array[num++] = pixel.A;
			}
		}
		return array;
	}

	/// <summary>
	/// Rebuilds a bitmap from RGBA bytes. Color.FromArgb takes alpha first, so the fourth byte of
	/// each pixel is passed as its first argument.
	/// </summary>
	private static Bitmap FromByteArray(byte[] colArray,
	                                    int num,
	                                    int height)
	{
		Bitmap result = new Bitmap(num,height);
		int colArrayIterator = 0;			

		for (int i = 0; i < height; i++)
		{
			for (int j = 0; j < num; j++)
			{
				int red = colArray[colArrayIterator++];
				int green = colArray[colArrayIterator++];
				int blue = colArray[colArrayIterator++];

				Color color = Color.FromArgb(colArray[colArrayIterator++], red, green, blue);

				result.SetPixel(j, i, color);
			}
		}
		return result;
	}

	/// <summary>
	/// A mutable colour with integer channels and two derived values, luminance and hue. These stay
	/// 0 until ComputeLuminance or ComputeHue sets them, and the setters do no range checking.
	/// </summary>
	public sealed class PixelColor
	{
		/// <summary>
		/// Value from 0-255 of alpha
		/// </summary>
		private int alpha;

		/// <summary>
		/// Value from 0-255 of red
		/// </summary>
		private int red;

		/// <summary>
		/// Value from 0-255 of green
		/// </summary>
		private int green;

		/// <summary>
		/// Value from 0-255 of blue
		/// </summary>
		private int blue;

		/// <summary>
		/// The intensity value of the colour (calculated elsewhere)
		/// </summary>
		private double luminance;

		/// <summary>
		/// The Hue value of the colour (calculated elsewhere)
		/// </summary>
		private double hue;

		public PixelColor(Color color) : this((int)color.R, (int)color.G, (int)color.B, (int)color.A)
		{
		}

		/// <summary>
		/// Values are stored as given, without clamping.
		/// </summary>
		public PixelColor(int red,
		                  int green,
		                  int blue,
		                  int alpha)
		{
			this.SetAlpha(alpha);
			this.SetRed(red);
			this.SetGreen(green);
			this.SetBlue(blue);
		}

		public int GetAlpha()
		{
			return this.alpha;
		}

		public void SetAlpha(int num)
		{
			this.alpha = num;
		}

		public int GetRed()
		{
			return this.red;
		}

		public void SetRed(int num)
		{
			this.red = num;
		}

		public int GetGreen()
		{
			return this.green;
		}

		public void SetGreen(int num)
		{
			this.green = num;
		}

		public int GetBlue()
		{
			return this.blue;
		}

		public void SetBlue(int num)
		{
			this.blue = num;
		}

		/// <summary>
		/// Returns the colour as a .NET Framework colour
		/// </summary>
		public Color ToColor()
		{
			return Color.FromArgb(this.GetAlpha(), this.GetRed(), this.GetGreen(), this.GetBlue());
		}

		/// <summary>
		/// The colours intensity value
		/// </summary>
		public double GetLuminance()
		{
			return this.luminance;
		}

		public void SetLuminance(double num)
		{
			this.luminance = num;
		}

		/// <summary>
		/// The colours hue value (0-1)
		/// </summary>
		public double GetHue()
		{
			return this.hue;
		}

		public void SetHue(double num)
		{
			this.hue = num;
		}
	}

	/// <summary>
	/// Holds the rectangle of differing pixels as four inclusive integer edges, updated through
	/// ExtendBounds.
	/// </summary>
	internal sealed class ScanBounds
	{
		private int maxY;
		private int minX;
		private int maxX;
		private int minY;

		/// <summary>
		/// Holds the bounds of the modified pixels
		/// </summary>
		public ScanBounds()
		{
		}

		/// <summary>
		/// The bottom coordinate of the rectangle.
		/// </summary>
		public int GetMaxY()
		{
			return this.maxY;
		}

		public void SetMaxY(int num)
		{
			this.maxY = num;
		}

		/// <summary>
		/// The left coordinate of the rectangle.
		/// </summary>
		public int GetMinX()
		{
			return this.minX;
		}

		public void SetMinX(int num)
		{
			this.minX = num;
		}

		/// <summary>
		/// The right-hand coordinate of the rectangle.
		/// </summary>
		public int GetMaxX()
		{
			return this.maxX;
		}

		public void SetMaxX(int num)
		{
			this.maxX = num;
		}

		/// <summary>
		/// The top coordinate of the rectangle.
		/// </summary>
		public int GetMinY()
		{
			return this.minY;
		}

		public void SetMinY(int num)
		{
			this.minY = num;
		}
	}

	/// <summary>
	/// Blend formulas for MergeMode. Each takes the key colour first, then the original and
	/// modified pixels, and returns a new PixelColor.
	/// </summary>
	internal static class PixelBlender
	{
		/// <summary>
		/// Copies only the four channels; luminance and hue start at 0 on the copy.
		/// </summary>
		public static PixelColor ClonePixel(PixelColor def)
		{
			return new PixelColor(def.GetRed(), def.GetGreen(), def.GetBlue(), def.GetAlpha());
		}

		/// <summary>
		/// Averages the key colour with the modified colour tinted by the key, and keeps the
		/// modified alpha. For example, key (255,0,255) and modified (100,200,50) give red (100 +
		/// 255) / 2 = 177 after truncation, green 0 and blue 152.
		/// </summary>
		public static PixelColor BlendSoft(PixelColor def,
		                                   PixelColor origColor,
		                                   PixelColor target)
		{
			int r = (int)((target.GetRed()*(def.GetRed()/255.0) + def.GetRed())/2);
			int g = (int)((target.GetGreen()*(def.GetGreen()/255.0) + def.GetGreen())/2);
			int b = (int)((target.GetBlue()*(def.GetBlue()/255.0) + def.GetBlue())/2);
			int alpha = target.GetAlpha();
			return new PixelColor(r,g,b,alpha);
		}

		/// <summary>
		/// Uses the key colour's RGB with an alpha equal to the mean channel difference, so small
		/// changes come out faint. A difference of 30 gives alpha 30.
		/// </summary>
		public static PixelColor ApplyAlphaAverage(PixelColor def,
		                                           PixelColor origColor,
		                                           PixelColor target)
		{
			int alpha = BitmapDiffer.GetColorDifference(origColor, target);
			return new PixelColor(def.GetRed(), def.GetGreen(), def.GetBlue(), alpha);
		}

		/// <summary>
		/// The weight is the mean difference / 255 * 0.8, so it ranges from 0 to 0.8. It moves the
		/// result from the key-tinted modified colour toward the pure key colour. For example, a
		/// difference of 255 gives 20% tinted colour and 80% key. Convert.ToInt32 rounds, and the
		/// modified alpha is kept.
		/// </summary>
		public static PixelColor BlendWeighted(PixelColor def,
		                                       PixelColor origColor,
		                                       PixelColor target)
		{
			double num = BitmapDiffer.GetColorDifference(origColor, target)/255.0*0.8;
			int num2 = Convert.ToInt32((1.0 - num)*(target.GetRed()*(def.GetRed()/255.0)) + num*def.GetRed());
			int num3 = Convert.ToInt32((1.0 - num)*(target.GetGreen()*(def.GetGreen()/255.0)) + num*def.GetGreen());
			int num4 = Convert.ToInt32((1.0 - num)*(target.GetBlue()*(def.GetBlue()/255.0)) + num*def.GetBlue());
			int num5 = target.GetAlpha();
			return new PixelColor(num2,
			                      num3, num4, num5);
		}
	}


    #region delegates

    /// <summary>
    ///  Method called with the row and the column of a pixel
    /// </summary>
    /// <param name="p0"></param>
    /// <param name="p1"></param>
    private delegate void PixelCallback(int p0,
	                                    int p1);

    #endregion
}
