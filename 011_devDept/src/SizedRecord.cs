/*
 * Sequential layout keeps the kind and the four integer sizes in declaration order.
 */
using System.Runtime.InteropServices;

#nullable disable
[StructLayout(LayoutKind.Sequential)]
internal sealed class SizedRecord
{
  public TokenKind Kind;
  public int Width;
  public int Height;
  public int Stride;
  public int Offset;

  /// <summary>
  /// Ignores its argument. It returns the marshaled size of the type plus 4 when
  /// ArgumentDecoder.yaf equals 1, and minus 4 otherwise, so a size of 20 gives 24 or 16.
  /// </summary>
  public static int GetMarshalSize(SizedRecord record)
  {
    return (int) ArgumentDecoder.yaf == 1 ? Marshal.SizeOf(typeof (SizedRecord)) + 4 : Marshal.SizeOf(typeof (SizedRecord)) - 4;
  }
}
