/*
 * Pairs a magnitude with a reference to a direction record and writes such pairs out as text
 * lines. ClearDirty works in stages: the first call parses the referenced id and the magnitude
 * from the record text, and later calls look the id up in the record dictionary until a matching
 * caw appears. Each writer emits two lines: a fresh id with three coordinates, then an entity line
 * that ends with a reference to that id and a magnitude.
 */
using System;
using System.Collections.Generic;
using System.IO;

using sr = StepTranslator.ExtensionMethodsStep;

internal sealed class StepDirectionEntity : ParsedRecord
{
  /// <summary>
  /// Parsed id of the referenced direction record; -1 when the text held no valid integer.
  /// </summary>
  private int directionId;

  internal double Magnitude;

  public caw Direction;

  internal StepDirectionEntity(int index, string name, string text, Dictionary<int, ParsedRecord> records, ref int position, bool resolve) : base(index, name, text, records, ref position, resolve)
  {
    this.directionId = -1;
    this.Magnitude = 0.0;
    this.Direction = null;
    this.ClearDirty(records, resolve);
  }

  /// <summary>
  /// Builds an already resolved entity without parsing; the ref variables themselves are never
  /// reassigned.
  /// </summary>
  internal StepDirectionEntity(ref double magnitude, ref double[] direction)
  {
    this.Magnitude = magnitude;
    this.Direction = new caw(direction);
  }

  internal override void ClearDirty(Dictionary<int, ParsedRecord> records, bool resolve)
  {
    this.IsDirty = false;
    switch (this.Kind)
    {
      case ParseState.Initial:
      {
        string text = this.Expression;
        string str = string.Empty;
        // The first field loses its leading character before the integer parse, and the second
        // field is read as the magnitude.
        TextScanner.yeq(ref text, ref str);
        str = str.Trim();
        str = str.Remove(0, 1);
        if (!int.TryParse(str, out this.directionId))
        {
          this.directionId = -1;
        }
        TextScanner.yeq(ref text, ref str);
        str = str.Trim();
        this.Magnitude = devDept.Geometry.Utility.DoubleParse(str);
        this.IsDirty = false;
        this.Kind = ParseState.Resolving;
        break;
      }
      case ParseState.Resolving:
        // If no caw with that id is present yet, Kind stays Resolving and IsDirty stays false, so
        // a later call with a fuller dictionary tries again.
        this.Direction = (this.FindByIndex(this.directionId, records) as caw);
        if (this.Direction != null)
        {
          this.IsDirty = true;
          this.Kind = ParseState.Complete;
          return;
        }
        break;
      case ParseState.Complete:
        this.IsDirty = true;
        break;
      default:
        return;
    }
  }

  internal static void WriteNormalizedPoint(double[] vector, ref int entityId, StepExporter session)
  {
    if (vector == null)
    {
      return;
    }
    double num = vector[0];
    double num2 = vector[1];
    double num3 = vector[2];
    // Components are divided by the length only above 1e-9; shorter vectors are written unchanged.
    // For (3, 0, 4) the length is 5, the first line carries (0.6, 0, 0.8) and the second line
    // carries 5.
    double num4 = StepDirectionEntity.VectorLength(vector);
    if (num4 > 1E-09)
    {
      num /= num4;
      num2 /= num4;
      num3 /= num4;
    }
    // The id is taken before session.WriteEntity so the second line can refer back to the
    // coordinate line.
    int num5 = session.NextId();
    string value = string.Format(StringLookup.GetString(1159833957), new object[]
    {
      num5,
      sr.ToStringStep(num),
      sr.ToStringStep(num2),
      sr.ToStringStep(num3)
    });
    StreamWriter writer = session.GetWriter();
    writer.WriteLine(value);
    string value2 = string.Empty;
    // entityId receives the id returned by session.WriteEntity, and value2 gets the id reference
    // and length appended before it is written.
    entityId = session.WriteEntity(StringLookup.GetString(1159839623), ref value2);
    string value3 = string.Format(StringLookup.GetString(1159833442), num5, sr.ToStringStep(num4));
    value2 += value3;
    writer.WriteLine(value2);
  }

  /// <summary>
  /// Writes the same two lines as WriteNormalizedPoint, but with the coordinates as given and the
  /// supplied magnitude in place of a computed length.
  /// </summary>
  internal static void WriteScaledPoint(double[] vector, double magnitude, ref int entityId, StepExporter session)
  {
    if (vector == null)
    {
      return;
    }
    double num = vector[0];
    double num2 = vector[1];
    double num3 = vector[2];
    int pointId = session.NextId();
    string value = string.Format(StringLookup.GetString(1159833957), new object[]
    {
      pointId,
      sr.ToStringStep(num),
      sr.ToStringStep(num2),
      sr.ToStringStep(num3)
    });
    StreamWriter writer = session.GetWriter();
    writer.WriteLine(value);
    string value2 = string.Empty;
    entityId = session.WriteEntity(StringLookup.GetString(1159839623), ref value2);
    double num4 = magnitude;
    string value3 = string.Format(StringLookup.GetString(1159833442), pointId, sr.ToStringStep(num4));
    value2 += value3;
    writer.WriteLine(value2);
  }

  private static double VectorLength(double[] vector)
  {
    double num = vector[0];
    double num2 = vector[1];
    double num3 = vector[2];
    return Math.Sqrt(num * num + num2 * num2 + num3 * num3);
  }

  /// <summary>
  /// Direction must be resolved and its abwa must hold at least three values; returns the id of the
  /// second line's entity.
  /// </summary>
  internal int WriteEntity(StepExporter session)
  {
    double num = this.Direction.abwa[0];
    double num2 = this.Direction.abwa[1];
    double num3 = this.Direction.abwa[2];
    int pointId = session.NextId();
    string value = string.Format(StringLookup.GetString(1159833957), new object[]
    {
      pointId,
      sr.ToStringStep(num),
      sr.ToStringStep(num2),
      sr.ToStringStep(num3)
    });
    StreamWriter writer = session.GetWriter();
    writer.WriteLine(value);
    string value2 = string.Empty;
    int result = session.WriteEntity(StringLookup.GetString(1159839623), ref value2);
    double num4 = this.Magnitude;
    string value3 = string.Format(StringLookup.GetString(1159833442), pointId, sr.ToStringStep(num4));
    value2 += value3;
    writer.WriteLine(value2);
    return result;
  }
}
