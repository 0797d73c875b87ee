/*
 * Mutable holder of a byte source, a scale, a node kind, an index, a label and a byte order, each
 * with plain get and set methods.
 */
#pragma warning disable 1591

internal sealed class ParameterBlock {

	#region Fields
	private ByteBuffer source;
	private float scale;
	private ElementKind2 node;
	private int index;
	private string label;
	private ByteBuffer.ByteOrder mode;
	#endregion Fields

	#region Constructors
	public ParameterBlock() {
	}
	#endregion Constructors
	#region Methods
	/// <summary>
	/// Copies only source, scale and node, so index, label and mode keep their defaults. The copy
	/// shares the same source buffer reference.
	/// </summary>
	public ParameterBlock Clone() {
		ParameterBlock copy = new ParameterBlock();
		copy.SetSource(this.source);
		copy.SetScale(this.scale);
		copy.SetNode(this.node);
		return copy;
	}

	public void SetSource(ByteBuffer value) {
		this.source = value;
	}

	public ByteBuffer GetSource() {
		return this.source;
	}

	public void SetScale(float value) {
		this.scale = value;
	}

	public float GetScale() {
		return this.scale;
	}

	public void SetNode(ElementKind2 value) {
		this.node = value;
	}

	public ElementKind2 GetNode() {
		return this.node;
	}

	public void SetIndex(int value) {
		this.index = value;
	}

	public int GetIndex() {
		return this.index;
	}

	public void SetLabel(string value) {
		this.label = value;
	}

	public string GetLabel() {
		return this.label;
	}

	public void SetMode(ByteBuffer.ByteOrder value) {
		this.mode = value;
	}

	public ByteBuffer.ByteOrder GetMode() {
		return this.mode;
	}
	#endregion Methods
}
