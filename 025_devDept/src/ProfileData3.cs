/// <summary>
/// Holds a flat set of profile settings: offsets, scales, tolerance, colors, points,
/// single-character options, 16-bit counts and five BlockInfo slots. Only Extras is initialized
/// here, and every other field starts at its default.
/// </summary>
internal sealed class ProfileData3 : ContextHolderBase
{
  public EntryRecord Extras = new EntryRecord();
  public double OffsetX;
  public double OffsetY;
  public double OffsetZ;
  public Vertex3 Origin;
  public Vec3Store PrimaryColor;
  public Vec3Store SecondaryColor;
  public double ScaleX;
  public double ScaleY;
  public double ScaleZ;
  public double Tolerance;
  public char Mode;
  public char Flag;
  public char Kind;
  public char Level;
  public double Weight;
  public double Length;
  public Vertex3 Anchor;
  public Vertex3 Pivot;
  public char Code;
  public ushort Count;
  public char Option;
  public char Tier;
  public char Group;
  public Vertex3 Reference;
  public char Marker;
  public char Symbol;
  public ushort Index;
  public double Radius;
  public Vertex3 Center;
  public Vertex3 EndPoint;
  public char Style;
  public char Layer;
  public Vec3Store FillColor;
  public Vec3Store LineColor;
  public Vec3Store TextColor;
  public double Ratio;
  public ushort Stride;
  public ushort Segments;
  public ushort Sides;
  public BlockInfo Material;
  public BlockInfo Texture;
  public BlockInfo Shading;
  public BlockInfo Finish;
  public BlockInfo Coating;
}
