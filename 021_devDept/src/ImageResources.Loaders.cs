/*
 * Turns embedded byte arrays into System.Drawing images and one icon on first request, then keeps
 * each result in a static field so later calls return the same object. Every loader checks its
 * cache slot, wraps its byte array in a MemoryStream, decodes it, stores the result and disposes
 * the stream in a finally block. The image loaders copy each decoded picture into a new Bitmap so
 * the cached image no longer depends on the stream. The icon loader builds an Icon straight from
 * the stream. From the icon onward, the numbers of the slots, the arrays and the loaders no longer
 * line up, so they are paired by method.
 */
using System;
using System.Drawing;
using System.IO;

internal sealed partial class ImageResources
{
	/// <summary>
	/// Cache for LoadImage01. It is null until the first successful call and stays null if decoding
	/// throws, so the next call tries again.
	/// </summary>
	private static System.Drawing.Image ImageSlot01;

	private static System.Drawing.Image ImageSlot02;

	private static System.Drawing.Image ImageSlot03;

	private static System.Drawing.Image ImageSlot04;

	private static System.Drawing.Image ImageSlot05;

	private static System.Drawing.Image ImageSlot06;

	private static System.Drawing.Image ImageSlot07;

	private static System.Drawing.Image ImageSlot08;

	private static System.Drawing.Image ImageSlot09;

	private static System.Drawing.Image ImageSlot10;

	private static System.Drawing.Image ImageSlot11;

	private static System.Drawing.Image ImageSlot12;

	private static System.Drawing.Image ImageSlot13;

	private static System.Drawing.Image ImageSlot14;

	private static System.Drawing.Image ImageSlot15;

	/// <summary>
	/// Cache for LoadIcon. The loaders run LoadImage01 to LoadImage15, then LoadIcon, then
	/// LoadImage17 and LoadImage18; there is no LoadImage16.
	/// </summary>
	private static System.Drawing.Icon IconSlot;

	/// <summary>
	/// Filled by LoadImage17 from ImageData17, so from here on slot numbers run one behind the
	/// loader and data numbers.
	/// </summary>
	private static System.Drawing.Image ImageSlot16;

	/// <summary>
	/// Filled by LoadImage18 from ImageData18.
	/// </summary>
	private static System.Drawing.Image ImageSlot17;

	/// <summary>
	/// Encoded image bytes read by LoadImage01. If an array is null when its loader runs, the
	/// MemoryStream constructor throws ArgumentNullException and nothing is cached.
	/// </summary>
	internal static readonly byte[] ImageData01;

	internal static readonly byte[] ImageData02;

	internal static readonly byte[] ImageData03;

	internal static readonly byte[] ImageData04;

	internal static readonly byte[] ImageData05;

	internal static readonly byte[] ImageData06;

	internal static readonly byte[] ImageData07;

	internal static readonly byte[] ImageData08;

	internal static readonly byte[] ImageData09;

	internal static readonly byte[] ImageData10;

	internal static readonly byte[] ImageData11;

	internal static readonly byte[] ImageData12;

	internal static readonly byte[] ImageData13;

	internal static readonly byte[] ImageData14;

	internal static readonly byte[] ImageData15;

	/// <summary>
	/// Icon-format bytes, read only by LoadIcon.
	/// </summary>
	internal static readonly byte[] IconData;

	/// <summary>
	/// Read by LoadImage17, which caches its result in ImageSlot16 rather than a slot numbered 17.
	/// </summary>
	internal static readonly byte[] ImageData17;

	internal static readonly byte[] ImageData18;

	/// <summary>
	/// Decodes ImageData01 once and afterwards returns the cached Bitmap; every caller gets the
	/// same instance.
	/// </summary>
	public static System.Drawing.Image LoadImage01()
	{
		if (ImageResources.ImageSlot01 == null) {
			MemoryStream memoryStream = new MemoryStream(ImageResources.ImageData01);
			try {
				System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream);
				// Image.FromStream needs its stream to stay open for the image's lifetime. The
				// picture is therefore copied into a new Bitmap of the same size while the stream
				// is still open, and only that copy is cached before the stream is disposed.
				ImageResources.ImageSlot01 = new System.Drawing.Bitmap(image, image.Size);
			}
			finally {
				((System.IDisposable)memoryStream).Dispose();
			}
		}
		return ImageResources.ImageSlot01;
	}

	/// <summary>
	/// Same lazy decode, copy and cache steps as LoadImage01, for ImageData02 into ImageSlot02.
	/// </summary>
	public static System.Drawing.Image LoadImage02()
	{
		if (ImageResources.ImageSlot02 == null) {
			MemoryStream memoryStream = new MemoryStream(ImageResources.ImageData02);
			try {
				System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream);
				ImageResources.ImageSlot02 = new System.Drawing.Bitmap(image, image.Size);
			}
			finally {
				((System.IDisposable)memoryStream).Dispose();
			}
		}
		return ImageResources.ImageSlot02;
	}

	/// <summary>
	/// Lazily decodes ImageData03 into ImageSlot03. If FromStream throws on bad bytes, the finally
	/// block still disposes the stream and the slot stays null.
	/// </summary>
	public static System.Drawing.Image LoadImage03()
	{
		if (ImageResources.ImageSlot03 == null) {
			MemoryStream memoryStream = new MemoryStream(ImageResources.ImageData03);
			try {
				System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream);
				ImageResources.ImageSlot03 = new System.Drawing.Bitmap(image, image.Size);
			}
			finally {
				((System.IDisposable)memoryStream).Dispose();
			}
		}
		return ImageResources.ImageSlot03;
	}

	/// <summary>
	/// Lazily decodes ImageData04 into ImageSlot04, with the same Bitmap copy taken before the
	/// stream is disposed.
	/// </summary>
	public static System.Drawing.Image LoadImage04()
	{
		if (ImageResources.ImageSlot04 == null) {
			MemoryStream memoryStream = new MemoryStream(ImageResources.ImageData04);
			try {
				System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream);
				ImageResources.ImageSlot04 = new System.Drawing.Bitmap(image, image.Size);
			}
			finally {
				((System.IDisposable)memoryStream).Dispose();
			}
		}
		return ImageResources.ImageSlot04;
	}

	/// <summary>
	/// Lazily decodes ImageData05 into ImageSlot05. Once the slot is non-null, the byte array is no
	/// longer read.
	/// </summary>
	public static System.Drawing.Image LoadImage05()
	{
		if (ImageResources.ImageSlot05 == null) {
			MemoryStream memoryStream = new MemoryStream(ImageResources.ImageData05);
			try {
				System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream);
				ImageResources.ImageSlot05 = new System.Drawing.Bitmap(image, image.Size);
			}
			finally {
				((System.IDisposable)memoryStream).Dispose();
			}
		}
		return ImageResources.ImageSlot05;
	}

	/// <summary>
	/// Lazily decodes ImageData06 into ImageSlot06 using the shared decode, copy and cache steps.
	/// </summary>
	public static System.Drawing.Image LoadImage06()
	{
		if (ImageResources.ImageSlot06 == null) {
			MemoryStream memoryStream = new MemoryStream(ImageResources.ImageData06);
			try {
				System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream);
				ImageResources.ImageSlot06 = new System.Drawing.Bitmap(image, image.Size);
			}
			finally {
				((System.IDisposable)memoryStream).Dispose();
			}
		}
		return ImageResources.ImageSlot06;
	}

	/// <summary>
	/// Lazily decodes ImageData07 into ImageSlot07. A failed decode leaves the slot null so a later
	/// call retries.
	/// </summary>
	public static System.Drawing.Image LoadImage07()
	{
		if (ImageResources.ImageSlot07 == null) {
			MemoryStream memoryStream = new MemoryStream(ImageResources.ImageData07);
			try {
				System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream);
				ImageResources.ImageSlot07 = new System.Drawing.Bitmap(image, image.Size);
			}
			finally {
				((System.IDisposable)memoryStream).Dispose();
			}
		}
		return ImageResources.ImageSlot07;
	}

	/// <summary>
	/// Lazily decodes ImageData08 into ImageSlot08 and returns the cached copy on later calls.
	/// </summary>
	public static System.Drawing.Image LoadImage08()
	{
		if (ImageResources.ImageSlot08 == null) {
			MemoryStream memoryStream = new MemoryStream(ImageResources.ImageData08);
			try {
				System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream);
				ImageResources.ImageSlot08 = new System.Drawing.Bitmap(image, image.Size);
			}
			finally {
				((System.IDisposable)memoryStream).Dispose();
			}
		}
		return ImageResources.ImageSlot08;
	}

	/// <summary>
	/// Lazily decodes ImageData09 into ImageSlot09, copying into a Bitmap before the stream is
	/// disposed.
	/// </summary>
	public static System.Drawing.Image LoadImage09()
	{
		if (ImageResources.ImageSlot09 == null) {
			MemoryStream memoryStream = new MemoryStream(ImageResources.ImageData09);
			try {
				System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream);
				ImageResources.ImageSlot09 = new System.Drawing.Bitmap(image, image.Size);
			}
			finally {
				((System.IDisposable)memoryStream).Dispose();
			}
		}
		return ImageResources.ImageSlot09;
	}

	/// <summary>
	/// Lazily decodes ImageData10 into ImageSlot10 using the same pattern.
	/// </summary>
	public static System.Drawing.Image LoadImage10()
	{
		if (ImageResources.ImageSlot10 == null) {
			MemoryStream memoryStream = new MemoryStream(ImageResources.ImageData10);
			try {
				System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream);
				ImageResources.ImageSlot10 = new System.Drawing.Bitmap(image, image.Size);
			}
			finally {
				((System.IDisposable)memoryStream).Dispose();
			}
		}
		return ImageResources.ImageSlot10;
	}

	/// <summary>
	/// Lazily decodes ImageData11 into ImageSlot11. The null check, the store and the return all
	/// use that one slot.
	/// </summary>
	public static System.Drawing.Image LoadImage11()
	{
		if (ImageResources.ImageSlot11 == null) {
			MemoryStream memoryStream = new MemoryStream(ImageResources.ImageData11);
			try {
				System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream);
				ImageResources.ImageSlot11 = new System.Drawing.Bitmap(image, image.Size);
			}
			finally {
				((System.IDisposable)memoryStream).Dispose();
			}
		}
		return ImageResources.ImageSlot11;
	}

	/// <summary>
	/// Lazily decodes ImageData12 into ImageSlot12 using the same pattern.
	/// </summary>
	public static System.Drawing.Image LoadImage12()
	{
		if (ImageResources.ImageSlot12 == null) {
			MemoryStream memoryStream = new MemoryStream(ImageResources.ImageData12);
			try {
				System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream);
				ImageResources.ImageSlot12 = new System.Drawing.Bitmap(image, image.Size);
			}
			finally {
				((System.IDisposable)memoryStream).Dispose();
			}
		}
		return ImageResources.ImageSlot12;
	}

	/// <summary>
	/// Lazily decodes ImageData13 into ImageSlot13 using the same pattern.
	/// </summary>
	public static System.Drawing.Image LoadImage13()
	{
		if (ImageResources.ImageSlot13 == null) {
			MemoryStream memoryStream = new MemoryStream(ImageResources.ImageData13);
			try {
				System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream);
				ImageResources.ImageSlot13 = new System.Drawing.Bitmap(image, image.Size);
			}
			finally {
				((System.IDisposable)memoryStream).Dispose();
			}
		}
		return ImageResources.ImageSlot13;
	}

	/// <summary>
	/// Lazily decodes ImageData14 into ImageSlot14 using the same pattern.
	/// </summary>
	public static System.Drawing.Image LoadImage14()
	{
		if (ImageResources.ImageSlot14 == null) {
			MemoryStream memoryStream = new MemoryStream(ImageResources.ImageData14);
			try {
				System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream);
				ImageResources.ImageSlot14 = new System.Drawing.Bitmap(image, image.Size);
			}
			finally {
				((System.IDisposable)memoryStream).Dispose();
			}
		}
		return ImageResources.ImageSlot14;
	}

	/// <summary>
	/// Lazily decodes ImageData15 into ImageSlot15. This is the last loader whose slot, data and
	/// method numbers all match.
	/// </summary>
	public static System.Drawing.Image LoadImage15()
	{
		if (ImageResources.ImageSlot15 == null) {
			MemoryStream memoryStream = new MemoryStream(ImageResources.ImageData15);
			try {
				System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream);
				ImageResources.ImageSlot15 = new System.Drawing.Bitmap(image, image.Size);
			}
			finally {
				((System.IDisposable)memoryStream).Dispose();
			}
		}
		return ImageResources.ImageSlot15;
	}

	/// <summary>
	/// Builds the Icon directly from the stream with no Bitmap copy, caches it in IconSlot, then
	/// disposes the stream in the finally block.
	/// </summary>
	public static System.Drawing.Icon LoadIcon()
	{
		if (ImageResources.IconSlot == null) {
			MemoryStream memoryStream = new MemoryStream(ImageResources.IconData);
			try {
				ImageResources.IconSlot = new System.Drawing.Icon(memoryStream);
			}
			finally {
				((System.IDisposable)memoryStream).Dispose();
			}
		}
		return ImageResources.IconSlot;
	}

	/// <summary>
	/// Decodes ImageData17 but caches in ImageSlot16. The null check and the return use the same
	/// slot, so the caching still holds.
	/// </summary>
	public static System.Drawing.Image LoadImage17()
	{
		if (ImageResources.ImageSlot16 == null) {
			MemoryStream memoryStream = new MemoryStream(ImageResources.ImageData17);
			try {
				System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream);
				ImageResources.ImageSlot16 = new System.Drawing.Bitmap(image, image.Size);
			}
			finally {
				((System.IDisposable)memoryStream).Dispose();
			}
		}
		return ImageResources.ImageSlot16;
	}

	/// <summary>
	/// Decodes ImageData18 into ImageSlot17 with the same lazy decode, copy and cache steps.
	/// </summary>
	public static System.Drawing.Image LoadImage18()
	{
		if (ImageResources.ImageSlot17 == null) {
			MemoryStream memoryStream = new MemoryStream(ImageResources.ImageData18);
			try {
				System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream);
				ImageResources.ImageSlot17 = new System.Drawing.Bitmap(image, image.Size);
			}
			finally {
				((System.IDisposable)memoryStream).Dispose();
			}
		}
		return ImageResources.ImageSlot17;
	}
}
