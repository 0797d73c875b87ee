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

    public char Mode;

    public ushort CircleZoom;

    public char FastZoom;

    public char Phase;

    public char GridOn;

    public Point2D3 GridSpacing;

    public char SnapOn;

    public char SnapStyle;

    public ushort SnapIsoPair;

    public double SnapRotation;

    public Point2D3 SnapBase;

    public Point2D3 SnapSpacing;

    public char Shading;

    public char Tint;

    public Vector33 Offset;

    public Vector33 Offset2;

    public Vector33 Offset3;

    public double Elevation;

    public ushort OrthographicType;

    public ushort Bonus;

    public ushort GridMajor;

    public Frame2 Background;

    public Frame2 VisualStyle;

    public Frame2 Sun;

    public Frame2 NamedUcs;

    public Frame2 BaseUcs;

    /// <summary>
    /// Each instance gets its own TextStyle2, so Settings is never null after construction and is
    /// never shared between viewport records.
    /// </summary>
    public TextStyle2 Settings = new TextStyle2();

    public PlayerState()
    {
    }
}
