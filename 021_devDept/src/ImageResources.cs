/*
 * Holds seventeen images and one icon in static fields shared across the process; every field is
 * null until assigned, and the private constructor prevents creating instances.
 */
using System.Drawing;

#nullable disable
internal sealed partial class ImageResources
{
  private static Image ImageSlot01;
  private static Image ImageSlot02;
  private static Image ImageSlot03;
  private static Image ImageSlot04;
  private static Image ImageSlot05;
  private static Image ImageSlot06;
  private static Image ImageSlot07;
  private static Image ImageSlot08;
  private static Image ImageSlot09;
  private static Image ImageSlot10;
  private static Image ImageSlot11;
  private static Image ImageSlot12;
  private static Image ImageSlot13;
  private static Image ImageSlot14;
  private static Image ImageSlot15;
  /// <summary>
  /// The only slot typed as Icon rather than Image.
  /// </summary>
  private static Icon IconSlot;
  private static Image ImageSlot16;
  private static Image ImageSlot17;

  /// <summary>
  /// Private, so no instance can be created and the fields are reached only through the type.
  /// </summary>
  private ImageResources()
  {
  }
}
