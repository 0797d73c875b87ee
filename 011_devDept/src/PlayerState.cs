internal sealed class PlayerState : MarkerBase
{
    public double ViewHeight;

    public double ViewWidth;

    public double AspectRatio;

    public Point2D3 ViewCenter;

    public Vector33 ViewTarget;

    public Vector33 ViewDirection;

    public double TwistAngle;

    public double LensLength;

    public double FrontClip;

    public double BackClip;

    public char ViewMode;

    public char RenderMode;

    public char DefaultLighting;

    public char DefaultLightingType;

    public double LightBrightness;

    public double Contrast;

    public Point2D3 LowerLeft;

    public Point2D3 UpperRight;

    public char UcsFollow;

    public ushort CircleZoom;

    public char FastZoom;

    public char UcsIcon;

    public char GridOn;

    public Point2D3 GridSpacing;

    public char SnapOn;

    public char SnapStyle;

    public ushort SnapIsoPair;

    public double SnapRotation;

    public Point2D3 SnapBase;

    public Point2D3 SnapSpacing;

    public char Shading;

    public char UcsPerViewport;

    public Vector33 UcsOrigin;

    public Vector33 UcsXAxis;

    public Vector33 UcsYAxis;

    public double Elevation;

    public ushort OrthographicType;

    public ushort GridFlags;

    public ushort GridMajor;

    public Frame2 Background;

    public Frame2 VisualStyle;

    public Frame2 Sun;

    public Frame2 NamedUcs;

    public Frame2 BaseUcs;

    /// <summary>
    /// Each instance gets its own TextStyle2, so AmbientColor is never null after construction and is
    /// never shared between viewport records.
    /// </summary>
    public TextStyle2 AmbientColor = new TextStyle2();

    public PlayerState()
    {
    }
}
