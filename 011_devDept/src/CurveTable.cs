/*
 * Holds a ConfigBlock3 table, a separator character and a Frame2 factory as public fields.
 */
#nullable disable
internal sealed class CurveTable
{
  public ConfigBlock3 Table;
  public char Separator;
  public Frame2 Factory;
}
