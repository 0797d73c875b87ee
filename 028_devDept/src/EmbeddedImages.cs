/*
 * Declares this part of a partial class as seventeen static Image fields and one static Icon
 * field, shared type-wide rather than per instance.
 */
using System.Drawing;

internal sealed partial class EmbeddedImages
{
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
	/// Typed Icon rather than Image, unlike every other field here.
	/// </summary>
	private static Icon CachedIcon;

	private static Image CachedImage16;

	private static Image CachedImage17;

	/// <summary>
	/// Private, so code outside the class cannot create instances and the static fields are reached
	/// through the type.
	/// </summary>
	private EmbeddedImages()
	{
	}
}
