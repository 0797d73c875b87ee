using System;

#nullable disable
/// <summary>
/// A paper size held as a rectangle in points, where one point is 1/72 inch, with its origin at
/// zero and in portrait orientation.
/// </summary>
internal sealed class MediaBox
{
  private readonly RotatedRectangle bounds;

  /// <summary>
  /// Null bounds throw ArgumentNullException.
  /// </summary>
  public MediaBox(RotatedRectangle? bounds)
  {
    RotatedRectangle? value = bounds;
    if (!value.HasValue)
      throw new ArgumentNullException(StringTable.GetString(873907214));
    this.bounds = value.GetValueOrDefault();
  }

  /// <summary>
  /// Letter is 8.5 × 11 inches, which gives 612 × 792 points.
  /// </summary>
  public static readonly MediaBox Letter = new MediaBox(new RotatedRectangle?(new RotatedRectangle(0.0, 0.0, 612.0, 792.0)));
  public static readonly MediaBox Legal = new MediaBox(new RotatedRectangle?(new RotatedRectangle(0.0, 0.0, 612.0, 1008.0)));
  /// <summary>
  /// A sizes are millimetres × 72 / 25.4. For example, A4 at 210 mm gives 595.2756 points. Each
  /// size is the one above it with its longer side halved.
  /// </summary>
  public static readonly MediaBox A0 = new MediaBox(new RotatedRectangle?(new RotatedRectangle(0.0, 0.0, 2383.9370078740158, 3370.3937007874015)));
  public static readonly MediaBox A1 = new MediaBox(new RotatedRectangle?(new RotatedRectangle(0.0, 0.0, 1683.779527559055, 2383.9370078740158)));
  public static readonly MediaBox A2 = new MediaBox(new RotatedRectangle?(new RotatedRectangle(0.0, 0.0, 1190.551181102362, 1683.779527559055)));
  public static readonly MediaBox A3 = new MediaBox(new RotatedRectangle?(new RotatedRectangle(0.0, 0.0, 841.8897637795275, 1190.551181102362)));
  public static readonly MediaBox A4 = new MediaBox(new RotatedRectangle?(new RotatedRectangle(0.0, 0.0, 595.275590551181, 841.8897637795275)));
  public static readonly MediaBox A5 = new MediaBox(new RotatedRectangle?(new RotatedRectangle(0.0, 0.0, 419.5275590551181, 595.275590551181)));
  public static readonly MediaBox A6 = new MediaBox(new RotatedRectangle?(new RotatedRectangle(0.0, 0.0, 297.6377952755905, 419.5275590551181)));

  public RotatedRectangle GetBounds() => this.bounds;
}
