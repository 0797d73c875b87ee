/// <summary>
/// Holds a link like the accessor types but implements neither interface, so code typed against
/// ICurveKeyAccessor cannot reach it.
/// </summary>
internal sealed class ShipmentRecord
{
	private ChannelData link;

	public Vector33 Created;

	public double Length;

	public double Height;

	public ushort Priority;

	public ushort Group;

	public Vector33 Sent;

	public Vector33 Received;

	public double Offset;

	public double Span;

	public double Rate;

	public double Ratio;

	public double Ceiling;

	public double Floor;

	public Point2D3 Primary;

	public Point2D3 Secondary;

	public Point2D3 Tertiary;

	public Point2D3 Quaternary;

	public ushort Sequence;

	public ushort Step;

	public uint Count;

	public uint Checksum;

	public string Label;

	public char Symbol;

	public char Separator;

	public char Suffix;

	public Vector33 Origin;

	public Vector33 Target;

	public Vector33 Direction;

	public double Cost;

	public ushort Hops;

	public ushort Legs;

	public char Tag;

	public char Kind;

	public double Minimum;

	public double Maximum;

	public Frame2 Parent;

	/// <summary>
	/// Starts null, unlike History; check before indexing.
	/// </summary>
	public Frame2[] Children;

	public Frame2 Owner;

	public Frame2 Reviewer;

	public Frame2 Approver;

	public Frame2 Auditor;

	public Frame2 Carrier2;

	public Frame2 Agent;

	public Frame2 Broker;

	/// <summary>
	/// Each instance creates its own TextStyle2, so history is not shared between shipments.
	/// </summary>
	public TextStyle2 History = new TextStyle2();

	public ChannelData GetLink()
	{
		return link;
	}

	public void SetLink(ChannelData value)
	{
		link = value;
	}
}
