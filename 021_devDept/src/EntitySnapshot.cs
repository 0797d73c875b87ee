/// <summary>
/// Holds a source buffer, a scale, a style, a layer number, a tag and a byte-order value behind
/// plain getters and setters. Copy builds a new snapshot and sets only its source, scale and style
/// from this one, so the copy's layer, tag and kind stay at their defaults.
/// </summary>
internal sealed class EntitySnapshot
{
	private ByteBuffer source;

	private float scale;

	private UnitPreset style;

	private int layer;

	private string tag;

	private ByteBuffer.Endianness kind;

	public EntitySnapshot()
	{
	}

	public EntitySnapshot Copy()
	{
		EntitySnapshot copy = new EntitySnapshot();
		copy.SetSource(this.source);
		copy.SetScale(this.scale);
		copy.SetStyle(this.style);
		return copy;
	}

	public void SetSource(ByteBuffer value)
	{
		this.source = value;
	}

	public ByteBuffer GetSource()
	{
		return this.source;
	}

	public void SetScale(float value)
	{
		this.scale = value;
	}

	public float GetScale()
	{
		return this.scale;
	}

	public void SetStyle(UnitPreset value)
	{
		this.style = value;
	}

	public UnitPreset GetStyle()
	{
		return this.style;
	}

	public void SetLayer(int value)
	{
		this.layer = value;
	}

	public int GetLayer()
	{
		return this.layer;
	}

	public void SetTag(string value)
	{
		this.tag = value;
	}

	public string GetTag()
	{
		return this.tag;
	}

	public void SetKind(ByteBuffer.Endianness value)
	{
		this.kind = value;
	}

	public ByteBuffer.Endianness GetKind()
	{
		return this.kind;
	}
}
