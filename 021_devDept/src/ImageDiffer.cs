/*
 * Compares two bitmaps of equal size pixel by pixel and builds a result bitmap. Pixels judged
 * alike are copied from the source, pixels let through on an edge are drawn in gray, and differing
 * pixels are painted from the tint by the chosen blend kind. The constructor stores the images and
 * settings, and SetMode fills the tolerance table and the neighbour and luminance switches.
 * Compare turns both bitmaps into RGBA byte arrays, calls ComparePixel for every pixel through
 * ForEachPixel, then sets the difference percentage and the result image, so those getters hold
 * results only after Compare has run. ComparePixel works on the byte arrays, width, counters and
 * bounds that Compare prepares.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

internal sealed class ImageDiffer
{
	private Bitmap sourceImage;

	private Bitmap compareImage;

	private Bitmap resultImage;

	private DitherMode mode;

	private byte[] sourceBytes;

	private byte[] compareBytes;

	private byte[] resultBytes;

	private BlendKind blendMode;

	/// <summary>
	/// Zero means a full comparison; 6 makes ComparePixel skip every pixel whose row or column is a
	/// multiple of 6.
	/// </summary>
	private int sampleStep;

	/// <summary>
	/// SetStrength keeps this within 0..1. It scales the alpha of copied and gray pixels, but not
	/// of painted differences.
	/// </summary>
	private double strength;

	/// <summary>
	/// Counts the pixels painted as different in the last Compare; it is the numerator of the
	/// difference percentage.
	/// </summary>
	private int differentCount;

	public bool SkipTransparent;

	/// <summary>
	/// Counts the pixels fully transparent in both images; Compare subtracts them from the area
	/// when SkipTransparent is set.
	/// </summary>
	private int transparentCount;

	private double differencePercent;

	private ImageDiffer.PixelColor tint;

	/// <summary>
	/// Holds the smallest and largest X and Y of the differing pixels; Compare resets it before
	/// each run.
	/// </summary>
	private ImageDiffer.BoundingBox2 bounds;

	/// <summary>
	/// Sampling starts only when neighbour checking is on and either side exceeds this many pixels;
	/// a value of zero or less turns sampling off.
	/// </summary>
	private int maxFullSize = 1200;

	/// <summary>
	/// Compare replaces this and width with the source image size.
	/// </summary>
	private int height = 768;

	private int width = 1024;

	private bool checkNeighbours = false;

	private bool compareLuminance = false;

	/// <summary>
	/// Six limits looked up by key. Judged by the code below, they are the red, green, blue and
	/// alpha checks of IsSimilarColor, the luminance check of IsSimilarLuminance, and the threshold
	/// IsLuminanceFar uses. The starting values equal the Normal mode setting.
	/// </summary>
	private readonly Dictionary<string, int> tolerances = new Dictionary<string, int>
	{
		{
			StringResolver.Lookup(965899069),
			16
		},
		{
			StringResolver.Lookup(966213741),
			16
		},
		{
			StringResolver.Lookup(966213735),
			16
		},
		{
			StringResolver.Lookup(966213747),
			16
		},
		{
			StringResolver.Lookup(965899017),
			16
		},
		{
			StringResolver.Lookup(965899037),
			240
		}
	};

	/// <summary>
	/// Shortcut that uses Fuchsia as the tint, Solid blending and SkipTransparent on.
	/// </summary>
	public ImageDiffer(Bitmap OriginalImage, Bitmap SecondImage, double PrecisionRatio = 1.0, DitherMode PerspectiveMode = DitherMode.Normal) : this(OriginalImage, SecondImage, PrecisionRatio, PerspectiveMode, Color.Fuchsia, BlendKind.Solid, true)
	{
	}

	/// <summary>
	/// PrecisionRatio goes through SetStrength, so values outside 0..1 are clamped; SetMode throws
	/// for a mode it does not handle.
	/// </summary>
	public ImageDiffer(Bitmap OriginalImage, Bitmap SecondImage, double PrecisionRatio, DitherMode PerspectiveMode, Color BackgroundColor, BlendKind ColorSubstitutionMode = BlendKind.Solid, bool CreatesMovingPixelsMask = true)
	{
		this.SetSourceImage(OriginalImage);
		this.SetCompareImage(SecondImage);
		this.SetStrength(PrecisionRatio);
		this.SetMode(PerspectiveMode);
		this.SetTint(new ImageDiffer.PixelColor(BackgroundColor));
		this.SetBlendMode(ColorSubstitutionMode);
		this.SkipTransparent = CreatesMovingPixelsMask;
	}

	public Bitmap GetSourceImage()
	{
		return this.sourceImage;
	}

	private void SetSourceImage(Bitmap value)
	{
		this.sourceImage = value;
	}

	public Bitmap GetCompareImage()
	{
		return this.compareImage;
	}

	private void SetCompareImage(Bitmap value)
	{
		this.compareImage = value;
	}

	public Bitmap GetResultImage()
	{
		return this.resultImage;
	}

	private void SetResultImage(Bitmap value)
	{
		this.resultImage = value;
	}

	public DitherMode GetMode()
	{
		return this.mode;
	}

	/// <summary>
	/// Rewrites the tolerance table for the mode. A tolerance of 0 makes IsWithinTolerance pass
	/// only equal values, as in Exact. Tolerant widens the limits, lowers the luminance threshold
	/// to 96 and turns on the neighbour check. Any other value throws ArgumentOutOfRangeException
	/// after mode has already been stored.
	/// </summary>
	public void SetMode(DitherMode value)
	{
		this.mode = value;
		DitherMode current = this.mode;
		bool check = current == DitherMode.Exact;
		if (check)
		{
			this.tolerances[StringResolver.Lookup(966213741)] = 0;
			this.tolerances[StringResolver.Lookup(966213735)] = 0;
			this.tolerances[StringResolver.Lookup(966213747)] = 0;
			this.tolerances[StringResolver.Lookup(965899069)] = 0;
			this.tolerances[StringResolver.Lookup(965899017)] = 0;
			this.tolerances[StringResolver.Lookup(965899037)] = 255;
			this.checkNeighbours = false;
			this.compareLuminance = false;
		}
		else
		{
			check = (current == DitherMode.Normal);
			if (check)
			{
				this.tolerances[StringResolver.Lookup(966213741)] = 16;
				this.tolerances[StringResolver.Lookup(966213735)] = 16;
				this.tolerances[StringResolver.Lookup(966213747)] = 16;
				this.tolerances[StringResolver.Lookup(965899069)] = 16;
				this.tolerances[StringResolver.Lookup(965899017)] = 16;
				this.tolerances[StringResolver.Lookup(965899037)] = 240;
				this.checkNeighbours = false;
				this.compareLuminance = false;
			}
			else
			{
				check = (current == DitherMode.Tolerant);
				if (check)
				{
					this.tolerances[StringResolver.Lookup(966213741)] = 32;
					this.tolerances[StringResolver.Lookup(966213735)] = 32;
					this.tolerances[StringResolver.Lookup(966213747)] = 32;
					this.tolerances[StringResolver.Lookup(965899069)] = 32;
					this.tolerances[StringResolver.Lookup(965899017)] = 64;
					this.tolerances[StringResolver.Lookup(965899037)] = 96;
					this.checkNeighbours = true;
					this.compareLuminance = false;
				}
				else
				{
					// Luminance mode leaves the red, green and blue entries as they were; with
					// compareLuminance on, ComparePixel never reads them.
					check = (current == DitherMode.Luminance);
					if (check)
					{
						this.tolerances[StringResolver.Lookup(965899069)] = 16;
						this.tolerances[StringResolver.Lookup(965899017)] = 16;
						this.tolerances[StringResolver.Lookup(965899037)] = 240;
						this.checkNeighbours = false;
						this.compareLuminance = true;
					}
					else
					{
						throw new ArgumentOutOfRangeException();
					}
				}
			}
		}
	}

	public BlendKind GetBlendMode()
	{
		return this.blendMode;
	}

	public void SetBlendMode(BlendKind value)
	{
		this.blendMode = value;
	}

	public double GetStrength()
	{
		return this.strength;
	}

	/// <summary>
	/// Clamps the value into 0..1: 1.5 becomes 1.0 and -0.2 becomes 0.0.
	/// </summary>
	public void SetStrength(double value)
	{
		this.strength = value;
		bool check = this.strength > 1.0;
		if (check)
		{
			this.strength = 1.0;
		}
		else
		{
			check = (this.strength < 0.0);
			if (check)
			{
				this.strength = 0.0;
			}
		}
	}

	public double GetDifferencePercent()
	{
		return this.differencePercent;
	}

	private void SetDifferencePercent(double value)
	{
		this.differencePercent = value;
	}

	public ImageDiffer.PixelColor GetTint()
	{
		return this.tint;
	}

	private void SetTint(ImageDiffer.PixelColor value)
	{
		this.tint = value;
	}

	/// <summary>
	/// Widens the box to take in (X, Y). Compare starts the box inverted, with the minimums at the
	/// image size and the maximums at 0, so the first difference sets all four edges.
	/// </summary>
	private void UpdateBounds(int X, int Y)
	{
		this.bounds.SetMinX(Math.Min(X, this.bounds.GetMinX()));
		this.bounds.SetMaxX(Math.Max(X, this.bounds.GetMaxX()));
		this.bounds.SetMinY(Math.Min(Y, this.bounds.GetMinY()));
		this.bounds.SetMaxY(Math.Max(Y, this.bounds.GetMaxY()));
	}

	public void Compare()
	{
		// Sizes are checked first because both byte arrays are indexed with the same offsets.
		bool sizesDiffer = this.GetSourceImage().Size != this.GetCompareImage().Size;
		if (sizesDiffer)
		{
			throw new Exception(StringResolver.Lookup(965898977));
		}
		this.height = this.GetSourceImage().Height;
		this.width = this.GetSourceImage().Width;
		this.sourceBytes = ImageDiffer.ToBytes(this.GetSourceImage());
		this.compareBytes = ImageDiffer.ToBytes(this.GetCompareImage());
		// The result array starts all zero, so any pixel ComparePixel returns from without writing
		// stays transparent black.
		this.resultBytes = new byte[this.sourceBytes.Length];
		this.differentCount = 0;
		this.transparentCount = 0;
		ImageDiffer differ = this;
		ImageDiffer.BoundingBox2 box = new ImageDiffer.BoundingBox2();
		box.SetMinY(this.height);
		box.SetMinX(this.width);
		box.SetMaxY(0);
		box.SetMaxX(0);
		differ.bounds = box;
		// Sampling needs all three conditions: a positive limit, neighbour checking (Tolerant
		// mode), and an image wider or taller than the limit.
		bool useSampling = this.maxFullSize > 0 && this.checkNeighbours && (this.width > this.maxFullSize || this.height > this.maxFullSize);
		if (useSampling)
		{
			this.sampleStep = 6;
		}
		else
		{
			this.sampleStep = 0;
		}
		this.ForEachPixel(this.height, this.width, new ImageDiffer.PixelAction(this.ComparePixel));
		// The percentage is taken over all pixels, less the doubly transparent ones when
		// SkipTransparent is set, and rounded to two places. Example: a 100 x 100 image with 2000
		// transparent pixels skipped and 300 different gives 300 / 8000 * 100 = 3.75.
		double countedArea = (double)this.height * (double)this.width;
		bool skip = this.SkipTransparent;
		if (skip)
		{
			countedArea -= (double)this.transparentCount;
		}
		double percent = (double)this.differentCount / countedArea * 100.0;
		this.SetDifferencePercent(Math.Round(percent, 2));
		this.SetResultImage(ImageDiffer.FromBytes(this.resultBytes, this.width, this.height));
	}

	/// <summary>
	/// Decides one pixel. It is skipped on sampling lines, and copied when both pixels are
	/// transparent and skipping is on. Otherwise Luminance mode judges it by luminance alone; the
	/// other modes judge it by colour, falling back to luminance on an edge when neighbour checking
	/// is on.
	/// </summary>
	private void ComparePixel(int Y, int X)
	{
		bool isSampling = this.sampleStep > 0;
		if (isSampling)
		{
			bool onSkippedLine = Y % this.sampleStep == 0 || X % this.sampleStep == 0;
			if (onSkippedLine)
			{
				return;
			}
		}
		// Four bytes per pixel in row-major order: in a 1024-wide image, X 3 and Y 2 give (2 *
		// 1024 + 3) * 4 = 8204.
		int byteOffset = (Y * this.width + X) * 4;
		ImageDiffer.PixelColor first = this.ReadPixel(this.sourceBytes, byteOffset, 1);
		ImageDiffer.PixelColor second = this.ReadPixel(this.compareBytes, byteOffset, 2);
		// True only when both alphas are 0. Such a pixel is counted even when SkipTransparent is
		// off, and in that case it is still compared.
		bool bothTransparent = first.GetAlpha() == 0 && first.GetAlpha() == second.GetAlpha();
		if (bothTransparent)
		{
			this.transparentCount++;
			bool skip = this.SkipTransparent;
			if (skip)
			{
				this.WritePixel(this.resultBytes, byteOffset, first);
				return;
			}
		}
		bool similar;
		bool luminanceOnly = this.compareLuminance;
		if (luminanceOnly)
		{
			// Luminance is not set when a PixelColor is built, so it must be computed here before
			// IsSimilarLuminance reads it.
			this.UpdateLuminance(first);
			this.UpdateLuminance(second);
			similar = this.IsSimilarLuminance(first, second);
		}
		else
		{
			bool close = this.IsSimilarColor(first, second);
			if (close)
			{
				this.WritePixel(this.resultBytes, byteOffset, first);
				return;
			}
			// UpdateLuminance always returns true; it sits in this chain only to fill both
			// luminances before IsEdgePixel and the IsSimilarLuminance call below read them. An
			// edge found in either image sends the pixel to the softer luminance test instead of
			// counting it at once.
			bool onEdge = this.checkNeighbours && (this.UpdateLuminance(first) && this.UpdateLuminance(second) && (this.IsEdgePixel(first, this.sourceBytes, 1, Y, X, this.width) || this.IsEdgePixel(second, this.compareBytes, 2, Y, X, this.width)));
			if (!onEdge)
			{
				this.WriteDifference(this.resultBytes, byteOffset, first, second);
				this.differentCount++;
				this.UpdateBounds(X, Y);
				return;
			}
			similar = this.IsSimilarLuminance(first, second);
		}
		// Pixels that pass by luminance are drawn in gray from the second image's luminance rather
		// than copied.
		if (similar)
		{
			this.WriteGrayPixel(this.resultBytes, byteOffset, second);
		}
		else
		{
			this.WriteDifference(this.resultBytes, byteOffset, first, second);
			this.differentCount++;
			this.UpdateBounds(X, Y);
		}
	}

	/// <summary>
	/// Calls Callback with (row, column), rows in the outer loop, so pixels run in the same order
	/// as the byte arrays.
	/// </summary>
	private void ForEachPixel(int MaxY, int MaxX, ImageDiffer.PixelAction Callback)
	{
		for (int i = 0; i < MaxY; i++)
		{
			for (int j = 0; j < MaxX; j++)
			{
				Callback(i, j);
			}
		}
	}

	/// <summary>
	/// Looks at the eight neighbours of (Row, Column) in one image. It returns true as soon as two
	/// neighbours differ from the centre in luminance by more than the far threshold, or two differ
	/// in hue by more than 0.3 on the 0..1 scale. Otherwise it returns true when fewer than two
	/// neighbours have exactly the centre's RGB, so a lone pixel also counts. The caller must
	/// already have set the centre's luminance.
	/// </summary>
	private bool IsEdgePixel(ImageDiffer.PixelColor OriginalPixel, byte[] SecondImage, int ImagePosition, int Row, int Column, int ImageWidth)
	{
		int range = 1;
		int luminanceChanges = 0;
		int hueChanges = 0;
		int equalNeighbours = 0;
		this.UpdateHue(OriginalPixel);
		for (int i = -range; i <= range; i++)
		{
			for (int j = -range; j <= range; j++)
			{
				bool isCentre = i == 0 && j == 0;
				if (!isCentre)
				{
					// i moves along the row and j across rows. An offset outside the byte array
					// makes ReadPixel return null, and that neighbour is skipped.
					int pixelPosition = ((Row + j) * ImageWidth + (Column + i)) * 4;
					ImageDiffer.PixelColor neighbour = this.ReadPixel(SecondImage, pixelPosition, ImagePosition);
					bool noNeighbour = neighbour == null;
					if (!noNeighbour)
					{
						this.UpdateLuminance(neighbour);
						this.UpdateHue(neighbour);
						bool luminanceFar = this.IsLuminanceFar(OriginalPixel, neighbour);
						if (luminanceFar)
						{
							luminanceChanges++;
						}
						bool sameColor = this.IsSameColor(OriginalPixel, neighbour);
						if (sameColor)
						{
							equalNeighbours++;
						}
						bool hueFar = Math.Abs(neighbour.GetHue() - OriginalPixel.GetHue()) > 0.3;
						if (hueFar)
						{
							hueChanges++;
						}
						bool isEdge = hueChanges > 1 || luminanceChanges > 1;
						if (isEdge)
						{
							return true;
						}
					}
				}
			}
		}
		return equalNeighbours < 2;
	}

	/// <summary>
	/// Builds the marker colour from the tint by blend kind and writes it without the strength
	/// scaling used for alike pixels. Convert.ToByte throws for channels outside 0..255; the
	/// blenders below stay inside that range when their inputs are in 0..255.
	/// </summary>
	private void WriteDifference(byte[] Image, int PixelPosition, ImageDiffer.PixelColor FirstPixel, ImageDiffer.PixelColor SecondPixel)
	{
		BlendKind blend = this.GetBlendMode();
		ImageDiffer.PixelColor r;
		switch (blend)
		{
			case BlendKind.Solid:
				r = ImageDiffer.PixelBlender.CopyPixel(this.GetTint());
				break;
			case BlendKind.Light:
				r = ImageDiffer.PixelBlender.BlendLight(this.GetTint(), FirstPixel, SecondPixel);
				break;
			case BlendKind.DifferenceAlpha:
				r = ImageDiffer.PixelBlender.ApplyDifferenceAlpha(this.GetTint(), FirstPixel, SecondPixel);
				break;
			case BlendKind.Difference:
				r = ImageDiffer.PixelBlender.BlendByDifference(this.GetTint(), FirstPixel, SecondPixel);
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		Image[PixelPosition] = Convert.ToByte(r.GetRed());
		Image[PixelPosition + 1] = Convert.ToByte(r.GetGreen());
		Image[PixelPosition + 2] = Convert.ToByte(r.GetBlue());
		Image[PixelPosition + 3] = Convert.ToByte(r.GetAlpha());
	}

	/// <summary>
	/// Alpha is scaled by strength, and Convert.ToByte rounds half to even: alpha 255 with strength
	/// 0.5 gives 127.5, which is written as 128.
	/// </summary>
	private void WritePixel(byte[] Image, int PixelPosition, ImageDiffer.PixelColor Pixel)
	{
		Image[PixelPosition] = Convert.ToByte(Pixel.GetRed());
		Image[PixelPosition + 1] = Convert.ToByte(Pixel.GetGreen());
		Image[PixelPosition + 2] = Convert.ToByte(Pixel.GetBlue());
		Image[PixelPosition + 3] = Convert.ToByte((double)Pixel.GetAlpha() * this.GetStrength());
	}

	/// <summary>
	/// Writes the luminance into all three colour channels, so the caller must have set it.
	/// </summary>
	private void WriteGrayPixel(byte[] Image, int PixelPosition, ImageDiffer.PixelColor Pixel)
	{
		Image[PixelPosition] = Convert.ToByte(Pixel.GetLuminance());
		Image[PixelPosition + 1] = Convert.ToByte(Pixel.GetLuminance());
		Image[PixelPosition + 2] = Convert.ToByte(Pixel.GetLuminance());
		Image[PixelPosition + 3] = Convert.ToByte((double)Pixel.GetAlpha() * this.GetStrength());
	}

	/// <summary>
	/// Returns null for an offset outside the array. Checking only the first byte suffices because
	/// offsets and the array length are both multiples of 4, so the next three bytes are also
	/// inside.
	/// </summary>
	private ImageDiffer.PixelColor ReadPixel(byte[] Image, int PixelPosition, int ImagePosition)
	{
		bool flag = PixelPosition < 0 || PixelPosition > Image.Length - 1;
		ImageDiffer.PixelColor result;
		if (flag)
		{
			result = null;
		}
		else
		{
			int red = (int)Image[PixelPosition];
			int green = (int)Image[PixelPosition + 1];
			int blue = (int)Image[PixelPosition + 2];
			int alpha = (int)Image[PixelPosition + 3];
			result = new ImageDiffer.PixelColor(red, green, blue, alpha);
		}
		return result;
	}

	/// <summary>
	/// Returns true only so that it can be chained inside a boolean expression in ComparePixel.
	/// </summary>
	private bool UpdateLuminance(ImageDiffer.PixelColor Pixel)
	{
		Pixel.SetLuminance(this.ComputeLuminance(Pixel.GetRed(), Pixel.GetGreen(), Pixel.GetBlue()));
		return true;
	}

	private void UpdateHue(ImageDiffer.PixelColor Pixel)
	{
		Pixel.SetHue(this.ComputeHue(Pixel.GetRed(), Pixel.GetGreen(), Pixel.GetBlue()));
	}

	/// <summary>
	/// The weights sum to 1, so the result stays within 0..255: white gives 255 and black gives 0.
	/// </summary>
	private double ComputeLuminance(int R, int G, int B)
	{
		return 0.3 * (double)R + 0.59 * (double)G + 0.11 * (double)B;
	}

	/// <summary>
	/// Both alpha and luminance must pass their tolerances.
	/// </summary>
	private bool IsSimilarLuminance(ImageDiffer.PixelColor FirstPixel, ImageDiffer.PixelColor SecondPixel)
	{
		bool alphaClose = this.IsWithinTolerance(FirstPixel.GetAlpha(), SecondPixel.GetAlpha(), StringResolver.Lookup(965899069));
		bool luminanceClose = this.IsWithinTolerance(FirstPixel.GetLuminance(), SecondPixel.GetLuminance(), StringResolver.Lookup(965899017));
		return luminanceClose && alphaClose;
	}

	/// <summary>
	/// Requires an exact RGB match with no tolerance; alpha is ignored.
	/// </summary>
	private bool IsSameColor(ImageDiffer.PixelColor FirstPixel, ImageDiffer.PixelColor SecondPixel)
	{
		bool sameRed = FirstPixel.GetRed() == SecondPixel.GetRed();
		bool sameGreen = FirstPixel.GetGreen() == SecondPixel.GetGreen();
		bool sameBlue = FirstPixel.GetBlue() == SecondPixel.GetBlue();
		return sameRed && sameGreen && sameBlue;
	}

	/// <summary>
	/// Each of the four channels must pass its own tolerance entry.
	/// </summary>
	private bool IsSimilarColor(ImageDiffer.PixelColor FirstPixel, ImageDiffer.PixelColor SecondPixel)
	{
		bool redClose = this.IsWithinTolerance(FirstPixel.GetRed(), SecondPixel.GetRed(), StringResolver.Lookup(966213741));
		bool greenClose = this.IsWithinTolerance(FirstPixel.GetGreen(), SecondPixel.GetGreen(), StringResolver.Lookup(966213735));
		bool blueClose = this.IsWithinTolerance(FirstPixel.GetBlue(), SecondPixel.GetBlue(), StringResolver.Lookup(966213747));
		bool alphaClose = this.IsWithinTolerance(FirstPixel.GetAlpha(), SecondPixel.GetAlpha(), StringResolver.Lookup(965899069));
		return redClose && greenClose && blueClose && alphaClose;
	}

	/// <summary>
	/// The gap must be strictly greater than the threshold. In Tolerant mode, luminances 200 and
	/// 100 differ by 100 &gt; 96 and count as far.
	/// </summary>
	private bool IsLuminanceFar(ImageDiffer.PixelColor FirstPixel, ImageDiffer.PixelColor SecondPixel)
	{
		bool result = Math.Abs(FirstPixel.GetLuminance() - SecondPixel.GetLuminance()) > (double)this.tolerances[StringResolver.Lookup(965899037)];
		return result;
	}

	/// <summary>
	/// Computes the HSV hue scaled to 0..1: pure red gives 0, pure green (0 + 2) / 6 = 0.333 and
	/// pure blue 4 / 6 = 0.667. Grays, where max equals min, return 0, which avoids dividing by a
	/// zero delta.
	/// </summary>
	private double ComputeHue(int R, int G, int B)
	{
		double h;
		double redValue = R / 255f;
		double greenValue = G / 255f;
		double blueValue = B / 255f;
		double maxValue = Math.Max(redValue, greenValue);
		maxValue = Math.Max(maxValue, blueValue);
		double minValue = Math.Min(redValue, greenValue);
		minValue = Math.Min(minValue, blueValue);
		bool isGray = maxValue == minValue;
		if (isGray)
		{
			h = 0.0;
		}
		else
		{
			double delta = maxValue - minValue;
			bool redIsMax = maxValue == redValue;
			if (redIsMax)
			{
				// Adding 6 keeps red-dominant hues with blue above green positive before the
				// division by 6.
				h = (greenValue - blueValue) / delta + ((greenValue < blueValue) ? 6.0 : 0.0);
			}
			else
			{
				bool greenIsMax = maxValue == greenValue;
				if (greenIsMax)
				{
					h = (blueValue - redValue) / delta + 2.0;
				}
				else
				{
					h = (redValue - greenValue) / delta + 4.0;
				}
			}
			h /= 6.0;
		}
		return h;
	}

	/// <summary>
	/// Equal values always pass; otherwise the gap must be strictly below the tolerance, so a
	/// tolerance of 0 passes only equality. With a tolerance of 16, 100 and 115 pass while 100 and
	/// 116 fail.
	/// </summary>
	private bool IsWithinTolerance(double FirstValue, double SecondValue, string Difference)
	{
		double gap = Math.Abs(FirstValue - SecondValue);
		bool equal = FirstValue == SecondValue;
		bool result;
		if (equal)
		{
			result = true;
		}
		else
		{
			bool withinTolerance = gap < (double)this.tolerances[Difference];
			if (withinTolerance)
			{
				result = true;
			}
			else
			{
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the mean absolute RGB difference using integer division: (200,100,0) against
	/// (100,100,60) gives (100 + 0 + 60) / 3 = 53.
	/// </summary>
	private static int ColorDistance(ImageDiffer.PixelColor Pixel, ImageDiffer.PixelColor OtherPixel)
	{
		return (Math.Abs(Pixel.GetRed() - OtherPixel.GetRed()) + Math.Abs(Pixel.GetGreen() - OtherPixel.GetGreen()) + Math.Abs(Pixel.GetBlue() - OtherPixel.GetBlue())) / 3;
	}

	/// <summary>
	/// Packs the pixels row by row, top to bottom, as R, G, B, A bytes through GetPixel; every
	/// offset in this class assumes this layout.
	/// </summary>
	private static byte[] ToBytes(Bitmap Image)
	{
		byte[] result = new byte[Image.Width * Image.Height * 4];
		int num = 0;
		for (int i = 0; i < Image.Height; i++)
		{
			for (int j = 0; j < Image.Width; j++)
			{
				Color pixel = Image.GetPixel(j, i);
				result[num++] = pixel.R;
				result[num++] = pixel.G;
				result[num++] = pixel.B;
				result[num++] = pixel.A;
			}
		}
		return result;
	}

	/// <summary>
	/// Reverses ToBytes into a new bitmap; Color.FromArgb takes alpha first.
	/// </summary>
	private static Bitmap FromBytes(byte[] Image, int Width, int Height)
	{
		Bitmap bitmap = new Bitmap(Width, Height);
		int num = 0;
		for (int i = 0; i < Height; i++)
		{
			for (int j = 0; j < Width; j++)
			{
				int r = (int)Image[num++];
				int g = (int)Image[num++];
				int b = (int)Image[num++];
				int a = (int)Image[num++];
				Color color = Color.FromArgb(a, r, g, b);
				bitmap.SetPixel(j, i, color);
			}
		}
		return bitmap;
	}

	/// <summary>
	/// Mutable colour whose cached luminance and hue stay 0 until UpdateLuminance or UpdateHue sets
	/// them.
	/// </summary>
	public sealed class PixelColor
	{
		private int alpha;

		private int red;

		private int green;

		private int blue;

		private double luminance;

		private double hue;

		public PixelColor(Color ARGBColor) : this((int)ARGBColor.R, (int)ARGBColor.G, (int)ARGBColor.B, (int)ARGBColor.A)
		{
		}

		public PixelColor(int Red, int Green, int Blue, int Alpha)
		{
			this.SetAlpha(Alpha);
			this.SetRed(Red);
			this.SetGreen(Green);
			this.SetBlue(Blue);
		}

		public int GetAlpha()
		{
			return this.alpha;
		}

		public void SetAlpha(int value)
		{
			this.alpha = value;
		}

		public int GetRed()
		{
			return this.red;
		}

		public void SetRed(int value)
		{
			this.red = value;
		}

		public int GetGreen()
		{
			return this.green;
		}

		public void SetGreen(int value)
		{
			this.green = value;
		}

		public int GetBlue()
		{
			return this.blue;
		}

		public void SetBlue(int value)
		{
			this.blue = value;
		}

		public Color ToColor()
		{
			return Color.FromArgb(this.GetAlpha(), this.GetRed(), this.GetGreen(), this.GetBlue());
		}

		public double GetLuminance()
		{
			return this.luminance;
		}

		public void SetLuminance(double value)
		{
			this.luminance = value;
		}

		public double GetHue()
		{
			return this.hue;
		}

		public void SetHue(double value)
		{
			this.hue = value;
		}
	}

	internal static class PixelBlender
	{
		public static ImageDiffer.PixelColor CopyPixel(ImageDiffer.PixelColor ColorARGB)
		{
			return new ImageDiffer.PixelColor(ColorARGB.GetRed(), ColorARGB.GetGreen(), ColorARGB.GetBlue(), ColorARGB.GetAlpha());
		}

		/// <summary>
		/// Averages the tinted second pixel with the tint and keeps the second pixel's alpha. With
		/// a tint red of 255 and a second red of 100, (100 + 255) / 2 = 177.5 is cut to 177.
		/// </summary>
		public static ImageDiffer.PixelColor BlendLight(ImageDiffer.PixelColor ColorARGB, ImageDiffer.PixelColor FirstPixel, ImageDiffer.PixelColor SecondPixel)
		{
			// The second pixel's channel is scaled by the tint channel as a share of 255.
			int red = (int)((SecondPixel.GetRed() * (ColorARGB.GetRed() / 255.0) + ColorARGB.GetRed()) / 2);
			int green = (int)((SecondPixel.GetGreen() * (ColorARGB.GetGreen() / 255.0) + ColorARGB.GetGreen()) / 2);
			int blue = (int)((SecondPixel.GetBlue() * (ColorARGB.GetBlue() / 255.0) + ColorARGB.GetBlue()) / 2);
			int alpha = SecondPixel.GetAlpha();
			return new ImageDiffer.PixelColor(red, green, blue, alpha);
		}

		/// <summary>
		/// Returns the tint colour with an alpha equal to the mean channel difference, so a larger
		/// difference gives a more opaque marker.
		/// </summary>
		public static ImageDiffer.PixelColor ApplyDifferenceAlpha(ImageDiffer.PixelColor ColorARGB, ImageDiffer.PixelColor FirstPixel, ImageDiffer.PixelColor SecondPixel)
		{
			int num = ImageDiffer.ColorDistance(FirstPixel, SecondPixel);
			return new ImageDiffer.PixelColor(ColorARGB.GetRed(), ColorARGB.GetGreen(), ColorARGB.GetBlue(), num);
		}

		/// <summary>
		/// Blends the tinted second pixel toward the pure tint by a weight of distance / 255 * 0.8,
		/// which stays within 0..0.8. Identical pixels give the tinted second pixel; a distance of
		/// 255 gives 0.2 of it plus 0.8 of the tint. Convert.ToInt32 rounds half to even.
		/// </summary>
		public static ImageDiffer.PixelColor BlendByDifference(ImageDiffer.PixelColor ColorARGB, ImageDiffer.PixelColor FirstPixel, ImageDiffer.PixelColor SecondPixel)
		{
			double num = (double)ImageDiffer.ColorDistance(FirstPixel, SecondPixel) / 255.0 * 0.8;
			int red = Convert.ToInt32((1.0 - num) * (double)(SecondPixel.GetRed() * (ColorARGB.GetRed() / 255.0)) + num * (double)ColorARGB.GetRed());
			int green = Convert.ToInt32((1.0 - num) * (double)(SecondPixel.GetGreen() * (ColorARGB.GetGreen() / 255.0)) + num * (double)ColorARGB.GetGreen());
			int blue = Convert.ToInt32((1.0 - num) * (double)(SecondPixel.GetBlue() * (ColorARGB.GetBlue() / 255.0)) + num * (double)ColorARGB.GetBlue());
			int alpha = SecondPixel.GetAlpha();
			return new ImageDiffer.PixelColor(red, green, blue, alpha);
		}
	}

	/// <summary>
	/// Holder for the difference box that UpdateBounds widens.
	/// </summary>
	internal sealed class BoundingBox2
	{
		private int maxY;

		private int minX;

		private int maxX;

		private int minY;

		public BoundingBox2()
		{
		}

		public int GetMaxY()
		{
			return this.maxY;
		}

		public void SetMaxY(int value)
		{
			this.maxY = value;
		}

		public int GetMinX()
		{
			return this.minX;
		}

		public void SetMinX(int value)
		{
			this.minX = value;
		}

		public int GetMaxX()
		{
			return this.maxX;
		}

		public void SetMaxX(int value)
		{
			this.maxX = value;
		}

		public int GetMinY()
		{
			return this.minY;
		}

		public void SetMinY(int value)
		{
			this.minY = value;
		}
	}

	/// <summary>
	/// Arguments come as (Y, X), row first.
	/// </summary>
	private delegate void PixelAction(int Y, int X);
}
