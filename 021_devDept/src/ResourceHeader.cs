/// <summary>
/// Holds one resource's header fields behind get and set pairs with no checks of their own, so any
/// value, including null strings, is stored as given. The constructor starts the format numbers,
/// offset and size at zero and the strings at empty. It starts length at -1, so a new header
/// differs from one whose length was set to zero. GetType is declared with new and hides
/// object.GetType only when called through a ResourceHeader reference; through object it returns
/// the runtime Type.
/// </summary>
internal sealed class ResourceHeader
{
	#region Properties Definition

	private ushort formatMajor;
	private ushort formatMinor;
	private string name;
	private string type;
	private string path;
	private long offset;
	private long length;
	private string tag;
	private long size;

	#endregion

	#region Constructors

	public ResourceHeader()
	{
		this.SetFormatMajor(0);
		this.SetFormatMinor(0);
		this.SetName(string.Empty);
		this.SetType(string.Empty);
		this.SetPath(string.Empty);
		this.SetOffset(0);
		this.SetLength(-1L);
		this.SetTag(string.Empty);
		this.SetSize(0L);
	}

	#endregion

	#region Methods

	public ushort GetFormatMajor()
	{
		return this.formatMajor;
	}

	public void SetFormatMajor(ushort value)
	{
		this.formatMajor = value;
	}

	public ushort GetFormatMinor()
	{
		return this.formatMinor;
	}

	public void SetFormatMinor(ushort value)
	{
		this.formatMinor = value;
	}

	public string GetName()
	{
		return this.name;
	}

	public void SetName(string value)
	{
		this.name = value;
	}

	public new string GetType()
	{
		return this.type;
	}

	public void SetType(string value)
	{
		this.type = value;
	}

	public string GetPath()
	{
		return this.path;
	}

	public void SetPath(string value)
	{
		this.path = value;
	}

	public long GetOffset()
	{
		return this.offset;
	}

	public void SetOffset(long value)
	{
		this.offset = value;
	}

	public long GetLength()
	{
		return this.length;
	}

	public void SetLength(long value)
	{
		this.length = value;
	}

	public string GetTag()
	{
		return this.tag;
	}

	public void SetTag(string value)
	{
		this.tag = value;
	}

	public long GetSize()
	{
		return this.size;
	}

	public void SetSize(long value)
	{
		this.size = value;
	}

	#endregion
}
