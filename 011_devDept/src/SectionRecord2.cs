/*
 * Holds a material description and three axis vectors as public fields.
 */
#nullable disable
internal sealed class SectionRecord2
{
  public MaterialDesc Material;
  public Vector33 AxisX;
  public Vector33 AxisY;
  public Vector33 AxisZ;
}
