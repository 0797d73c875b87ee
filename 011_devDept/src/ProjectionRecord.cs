/*
 * Holds a material, a location, three axis vectors, two corner vectors, mode and option
 * characters, and two numeric parameters.
 */
#nullable disable
internal sealed class ProjectionRecord
{
  public MaterialDesc Material;
  public Vector33 Location;
  public Vector33 AxisX;
  public Vector33 AxisY;
  public Vector33 AxisZ;
  public char Mode;
  public double Param1;
  public double Param2;
  public char Option;
  public Vector33 Corner1;
  public Vector33 Corner2;
}
