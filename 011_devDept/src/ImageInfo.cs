/// <summary>
/// Holds an image source identifier with its width and height; Read takes an Identifier and then
/// three aligned ints in order, and keeps only the first two of those ints.
/// </summary>
internal sealed class ImageInfo
{
	private Identifier source;
	private int width;
	private int height;

	public ImageInfo(Identifier source, int width, int height, int depth)
	{
		this.source = source;
		this.width = width;
		this.height = height;
	}

	public Identifier GetSource()
	{
		return source;
	}

	public int GetWidth()
	{
		return width;
	}

	public int GetHeight()
	{
		return height;
	}

	public static ImageInfo Read(ParameterBlock block)
	{
		ByteBuffer buffer = block.GetSource();
		return new ImageInfo(Identifier.Read(block), buffer.ReadAlignedInt(), buffer.ReadAlignedInt(), buffer.ReadAlignedInt());
	}
}
