/*
 * Maps a color to a type 314 table entry and back. Writing emits red, green and blue as
 * percentages of 255, and reading rescales three percentages back into a color.
 */
using System.Drawing;

internal sealed class ColorMarker : ElementBase2 {
 public ColorMarker(Color color, string layerName) : base("TABLE COLOR", false, layerName, color) {
  EntityType = 314;
  EntityLabel = "AutoCAD Color Index (ACI)";
 }

 public ColorMarker(int sequence, int colorNumber, int level, int matrix, bool subordinate, bool visible, int form) : base(sequence, colorNumber, level, matrix, subordinate, visible, form) {}

 public override void WriteParameters(System.Collections.Generic.Dictionary<string, int> indices) {
  base.WriteParameters(indices);
  // For example, R = 128 gives 100 * 128 / 255 ≈ 50.2. The semicolon written after blue ends the
  // record.
  double red = 100 * Color.R / 255d;
  double green = 100 * Color.G / 255d;
  double blue = 100 * Color.B / 255d;
  WriteValue(red, ',');
  WriteValue(green, ',');
  WriteValue(blue, ';');
 }

 public override void ReadParameters(string data, System.Collections.Generic.List<ElementBase2> entities) {
  string[] fields = SplitFields(data);
  // The reverse of the write step, rounded on the way back. Field 0 is skipped.
  int red = (int)System.Math.Round(devDept.Geometry.Utility.DoubleParse(fields[1]) * 255d / 100d);
  int green = (int)System.Math.Round(devDept.Geometry.Utility.DoubleParse(fields[2]) * 255d / 100d);
  int blue = (int)System.Math.Round(devDept.Geometry.Utility.DoubleParse(fields[3]) * 255d / 100d);
  // Color.FromArgb throws if a channel falls outside 0-255, which a percentage above 100 would
  // cause.
  Color = Color.FromArgb(red, green, blue);
 }

 public Color GetColor() {
  return Color;
 }
}
