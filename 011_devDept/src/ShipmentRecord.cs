/// <summary>
/// Holds a viewport's settings as public fields: centre and size, view target and direction, twist,
/// lens and clip distances, snap and grid spacing, UCS origin and axes, shading and lighting
/// values, and several Frame2 references. The link sits in a private field behind GetLink and
/// SetLink. Most fields start at their defaults; only AmbientColor is created with the instance.
/// </summary>
internal sealed class ShipmentRecord
{
	private ChannelData link;

	public Vector33 Center;

	public double Width;

	public double Height;

	public ushort Priority;

	public ushort Group;

	public Vector33 ViewTarget;

	public Vector33 ViewDirection;

	public double TwistAngle;

	public double ViewHeight;

	public double LensLength;

	public double FrontClip;

	public double BackClip;

	public double SnapAngle;

	public Point2D3 ViewCenter;

	public Point2D3 SnapBase;

	public Point2D3 SnapSpacing;

	public Point2D3 GridSpacing;

	public ushort CircleZoom;

	public ushort GridMajor;

	/// <summary>
	/// Stored separately from FrozenLayers; nothing here keeps this count equal to that array's
	/// length.
	/// </summary>
	public uint FrozenLayerCount;

	public uint StatusFlags;

	public string PlotStyleSheet;

	public char RenderMode;

	public char UcsAtOrigin;

	public char UcsPerViewport;

	public Vector33 UcsOrigin;

	public Vector33 UcsXAxis;

	public Vector33 UcsYAxis;

	public double Elevation;

	public ushort OrthographicType;

	public ushort ShadePlotMode;

	public char DefaultLighting;

	public char DefaultLightingType;

	public double Brightness;

	public double Contrast;

	public Frame2 ViewportEntityHeader;

	/// <summary>
	/// Starts null, unlike AmbientColor; check before indexing.
	/// </summary>
	public Frame2[] FrozenLayers;

	public Frame2 ClipBoundary;

	public Frame2 NamedUcs;

	public Frame2 BaseUcs;

	public Frame2 Background;

	public Frame2 VisualStyle;

	public Frame2 ShadePlot;

	public Frame2 Sun;

	/// <summary>
	/// Each instance creates its own TextStyle2, so the ambient colour is not shared between viewport
	/// records.
	/// </summary>
	public TextStyle2 AmbientColor = new TextStyle2();

	/// <summary>
	/// Plain methods with no SpecialName attribute, and the class implements no accessor interface,
	/// so code that works through ICurveKeyAccessor cannot reach this link.
	/// </summary>
	public ChannelData GetLink()
	{
		return link;
	}

	public void SetLink(ChannelData value)
	{
		link = value;
	}
}
