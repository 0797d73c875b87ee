/*
 * Turns embedded byte arrays into images and one icon on demand, and keeps each result in a static
 * field. Each getter pairs one data array with one cache field. On its first call it wraps the
 * array in a MemoryStream, decodes it, stores the result and disposes the stream. Later calls
 * return the stored object without decoding again. The getters share no state with each other, so
 * they can be called in any order.
 */
using System;
using System.Drawing;
using System.IO;

internal sealed partial class EmbeddedImages
{
	/// <summary>
	/// Each cache field stays null until its getter first succeeds, and that getter is the only
	/// code here that assigns it. A null field therefore means either "not yet loaded" or "the last
	/// attempt threw".
	/// </summary>
	private static Image CachedImage1;

	private static Image CachedImage2;

	private static Image CachedImage3;

	private static Image CachedImage4;

	private static Image CachedImage5;

	private static Image CachedImage6;

	private static Image CachedImage7;

	private static Image CachedImage8;

	private static Image CachedImage9;

	private static Image CachedImage10;

	private static Image CachedImage11;

	private static Image CachedImage12;

	private static Image CachedImage13;

	private static Image CachedImage14;

	private static Image CachedImage15;

	/// <summary>
	/// Holds an Icon rather than an Image because the icon getter builds a System.Drawing.Icon
	/// directly instead of copying into a Bitmap.
	/// </summary>
	private static Icon CachedIcon;

	private static Image CachedImage16;

	private static Image CachedImage17;

	/// <summary>
	/// These fields are readonly, so they can only be assigned by a static initializer or a static
	/// constructor of this class. Each array must contain a complete encoded image, or the matching
	/// getter will throw.
	/// </summary>
	internal readonly static byte[] ImageData1;

	internal readonly static byte[] ImageData2;

	internal readonly static byte[] ImageData3;

	internal readonly static byte[] ImageData4;

	internal readonly static byte[] ImageData5;

	internal readonly static byte[] ImageData6;

	internal readonly static byte[] ImageData7;

	internal readonly static byte[] ImageData8;

	internal readonly static byte[] ImageData9;

	internal readonly static byte[] ImageData10;

	internal readonly static byte[] ImageData11;

	internal readonly static byte[] ImageData12;

	internal readonly static byte[] ImageData13;

	internal readonly static byte[] ImageData14;

	internal readonly static byte[] ImageData15;

	/// <summary>
	/// Must contain icon-format data, because it is passed to the Icon stream constructor rather
	/// than to Image.FromStream.
	/// </summary>
	internal readonly static byte[] IconData;

	internal readonly static byte[] ImageData16;

	internal readonly static byte[] ImageData17;

	/// <summary>
	/// Returns the shared decoded copy of ImageData1, creating it on the first call. Callers
	/// receive the cached instance itself, so a caller that disposes or edits it affects every
	/// later caller of this method.
	/// </summary>
	public static Image GetEmbeddedImage1()
	{
		Image image;
		if (EmbeddedImages.CachedImage1 == null)
		{
			// The stream reads straight from the static array and does not copy it. A null array
			// throws ArgumentNullException here, before anything is cached.
			MemoryStream stream = new MemoryStream(EmbeddedImages.ImageData1);
			// If decoding throws, for example because the array is empty, the finally block still
			// disposes the stream. The cache stays null, so the next call tries the decode again.
			try
			{
				// GDI+ needs the source stream to stay open for as long as an image loaded from it
				// is in use. The image is therefore copied into a new Bitmap, which no longer
				// depends on the stream.
				Image image1 = Image.FromStream(stream);
				// Passing the source's own Size means the copy is not scaled. A 32×32 source gives
				// a 32×32 Bitmap, whatever format the bytes were encoded in.
				EmbeddedImages.CachedImage1 = new Bitmap(image1, image1.Size);
			}
			finally
			{
				((IDisposable)stream).Dispose();
			}
		}
		// The cached object is returned on every call, including the first, so all callers get the
		// same instance.
		image = EmbeddedImages.CachedImage1;
		return image;
	}

	public static Image GetEmbeddedImage2()
	{
		Image image;
		if (EmbeddedImages.CachedImage2 == null)
		{
			MemoryStream stream = new MemoryStream(EmbeddedImages.ImageData2);
			try
			{
				Image image1 = Image.FromStream(stream);
				EmbeddedImages.CachedImage2 = new Bitmap(image1, image1.Size);
			}
			finally
			{
				((IDisposable)stream).Dispose();
			}
		}
		image = EmbeddedImages.CachedImage2;
		return image;
	}

	public static Image GetEmbeddedImage3()
	{
		Image image;
		if (EmbeddedImages.CachedImage3 == null)
		{
			MemoryStream stream = new MemoryStream(EmbeddedImages.ImageData3);
			try
			{
				Image image1 = Image.FromStream(stream);
				EmbeddedImages.CachedImage3 = new Bitmap(image1, image1.Size);
			}
			finally
			{
				((IDisposable)stream).Dispose();
			}
		}
		image = EmbeddedImages.CachedImage3;
		return image;
	}

	public static Image GetEmbeddedImage4()
	{
		Image image;
		if (EmbeddedImages.CachedImage4 == null)
		{
			MemoryStream stream = new MemoryStream(EmbeddedImages.ImageData4);
			try
			{
				Image image1 = Image.FromStream(stream);
				EmbeddedImages.CachedImage4 = new Bitmap(image1, image1.Size);
			}
			finally
			{
				((IDisposable)stream).Dispose();
			}
		}
		image = EmbeddedImages.CachedImage4;
		return image;
	}

	public static Image GetEmbeddedImage5()
	{
		Image image;
		if (EmbeddedImages.CachedImage5 == null)
		{
			MemoryStream stream = new MemoryStream(EmbeddedImages.ImageData5);
			try
			{
				Image image1 = Image.FromStream(stream);
				EmbeddedImages.CachedImage5 = new Bitmap(image1, image1.Size);
			}
			finally
			{
				((IDisposable)stream).Dispose();
			}
		}
		image = EmbeddedImages.CachedImage5;
		return image;
	}

	public static Image GetEmbeddedImage6()
	{
		Image image;
		if (EmbeddedImages.CachedImage6 == null)
		{
			MemoryStream stream = new MemoryStream(EmbeddedImages.ImageData6);
			try
			{
				Image image1 = Image.FromStream(stream);
				EmbeddedImages.CachedImage6 = new Bitmap(image1, image1.Size);
			}
			finally
			{
				((IDisposable)stream).Dispose();
			}
		}
		image = EmbeddedImages.CachedImage6;
		return image;
	}

	public static Image GetEmbeddedImage7()
	{
		Image image;
		if (EmbeddedImages.CachedImage7 == null)
		{
			MemoryStream stream = new MemoryStream(EmbeddedImages.ImageData7);
			try
			{
				Image image1 = Image.FromStream(stream);
				EmbeddedImages.CachedImage7 = new Bitmap(image1, image1.Size);
			}
			finally
			{
				((IDisposable)stream).Dispose();
			}
		}
		image = EmbeddedImages.CachedImage7;
		return image;
	}

	public static Image GetEmbeddedImage8()
	{
		Image image;
		if (EmbeddedImages.CachedImage8 == null)
		{
			MemoryStream stream = new MemoryStream(EmbeddedImages.ImageData8);
			try
			{
				Image image1 = Image.FromStream(stream);
				EmbeddedImages.CachedImage8 = new Bitmap(image1, image1.Size);
			}
			finally
			{
				((IDisposable)stream).Dispose();
			}
		}
		image = EmbeddedImages.CachedImage8;
		return image;
	}

	public static Image GetEmbeddedImage9()
	{
		Image image;
		if (EmbeddedImages.CachedImage9 == null)
		{
			MemoryStream stream = new MemoryStream(EmbeddedImages.ImageData9);
			try
			{
				Image image1 = Image.FromStream(stream);
				EmbeddedImages.CachedImage9 = new Bitmap(image1, image1.Size);
			}
			finally
			{
				((IDisposable)stream).Dispose();
			}
		}
		image = EmbeddedImages.CachedImage9;
		return image;
	}

	/// <summary>
	/// Works the same way as the getters above, reading ImageData10 into CachedImage10. Whether
	/// this image is loaded does not depend on any other getter having run.
	/// </summary>
	public static Image GetEmbeddedImage10()
	{
		Image image;
		if (EmbeddedImages.CachedImage10 == null)
		{
			MemoryStream stream = new MemoryStream(EmbeddedImages.ImageData10);
			try
			{
				Image image1 = Image.FromStream(stream);
				EmbeddedImages.CachedImage10 = new Bitmap(image1, image1.Size);
			}
			finally
			{
				((IDisposable)stream).Dispose();
			}
		}
		image = EmbeddedImages.CachedImage10;
		return image;
	}

	public static Image GetEmbeddedImage11()
	{
		Image image;
		if (EmbeddedImages.CachedImage11 == null)
		{
			MemoryStream stream = new MemoryStream(EmbeddedImages.ImageData11);
			try
			{
				Image image1 = Image.FromStream(stream);
				EmbeddedImages.CachedImage11 = new Bitmap(image1, image1.Size);
			}
			finally
			{
				((IDisposable)stream).Dispose();
			}
		}
		image = EmbeddedImages.CachedImage11;
		return image;
	}

	public static Image GetEmbeddedImage12()
	{
		Image image;
		if (EmbeddedImages.CachedImage12 == null)
		{
			MemoryStream stream = new MemoryStream(EmbeddedImages.ImageData12);
			try
			{
				Image image1 = Image.FromStream(stream);
				EmbeddedImages.CachedImage12 = new Bitmap(image1, image1.Size);
			}
			finally
			{
				((IDisposable)stream).Dispose();
			}
		}
		image = EmbeddedImages.CachedImage12;
		return image;
	}

	public static Image GetEmbeddedImage13()
	{
		Image image;
		if (EmbeddedImages.CachedImage13 == null)
		{
			MemoryStream stream = new MemoryStream(EmbeddedImages.ImageData13);
			try
			{
				Image image1 = Image.FromStream(stream);
				EmbeddedImages.CachedImage13 = new Bitmap(image1, image1.Size);
			}
			finally
			{
				((IDisposable)stream).Dispose();
			}
		}
		image = EmbeddedImages.CachedImage13;
		return image;
	}

	public static Image GetEmbeddedImage14()
	{
		Image image;
		if (EmbeddedImages.CachedImage14 == null)
		{
			MemoryStream stream = new MemoryStream(EmbeddedImages.ImageData14);
			try
			{
				Image image1 = Image.FromStream(stream);
				EmbeddedImages.CachedImage14 = new Bitmap(image1, image1.Size);
			}
			finally
			{
				((IDisposable)stream).Dispose();
			}
		}
		image = EmbeddedImages.CachedImage14;
		return image;
	}

	public static Image GetEmbeddedImage15()
	{
		Image image;
		if (EmbeddedImages.CachedImage15 == null)
		{
			MemoryStream stream = new MemoryStream(EmbeddedImages.ImageData15);
			try
			{
				Image image1 = Image.FromStream(stream);
				EmbeddedImages.CachedImage15 = new Bitmap(image1, image1.Size);
			}
			finally
			{
				((IDisposable)stream).Dispose();
			}
		}
		image = EmbeddedImages.CachedImage15;
		return image;
	}

	/// <summary>
	/// Returns the shared Icon built from IconData, creating it on the first call. Unlike the image
	/// getters, it makes no Bitmap copy. The Icon is constructed directly from the stream, and that
	/// stream is disposed right afterwards.
	/// </summary>
	public static Icon GetEmbeddedIcon()
	{
		Icon icon;
		if (EmbeddedImages.CachedIcon == null)
		{
			MemoryStream stream = new MemoryStream(EmbeddedImages.IconData);
			try
			{
				// If the bytes are not a valid icon, the constructor throws. CachedIcon then stays
				// null and the next call tries again.
				EmbeddedImages.CachedIcon = new Icon(stream);
			}
			finally
			{
				((IDisposable)stream).Dispose();
			}
		}
		icon = EmbeddedImages.CachedIcon;
		return icon;
	}

	/// <summary>
	/// Sits after the icon getter but follows the image pattern, pairing ImageData16 with
	/// CachedImage16.
	/// </summary>
	public static Image GetEmbeddedImage16()
	{
		Image image;
		if (EmbeddedImages.CachedImage16 == null)
		{
			MemoryStream stream = new MemoryStream(EmbeddedImages.ImageData16);
			try
			{
				Image image1 = Image.FromStream(stream);
				EmbeddedImages.CachedImage16 = new Bitmap(image1, image1.Size);
			}
			finally
			{
				((IDisposable)stream).Dispose();
			}
		}
		image = EmbeddedImages.CachedImage16;
		return image;
	}

	/// <summary>
	/// Pairs ImageData17 with CachedImage17. Like the other image getters, it hands out the single
	/// cached Bitmap rather than a fresh copy.
	/// </summary>
	public static Image GetEmbeddedImage17()
	{
		Image image;
		if (EmbeddedImages.CachedImage17 == null)
		{
			MemoryStream stream = new MemoryStream(EmbeddedImages.ImageData17);
			try
			{
				Image image1 = Image.FromStream(stream);
				EmbeddedImages.CachedImage17 = new Bitmap(image1, image1.Size);
			}
			finally
			{
				((IDisposable)stream).Dispose();
			}
		}
		image = EmbeddedImages.CachedImage17;
		return image;
	}
}
