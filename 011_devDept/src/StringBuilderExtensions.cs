using System.Runtime.InteropServices;
using System.Text;

#nullable disable
/// <summary>
/// Helpers for <see cref="StringBuilder" />.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal static class StringBuilderExtensions
{
  /// <summary>
  /// Appends the end of the specified string to the builder.
  /// </summary>
  /// <param name="builder">The builder to append to.</param>
  /// <param name="value">The string to append.</param>
  /// <param name="startIndex">The index to start copying the appended string from.</param>
  /// <returns>A reference to the builder after the append operation has completed.</returns>
  internal static StringBuilder AppendSuffix(StringBuilder builder, string value, int startIndex)
  {
    // Appends value[startIndex..]. A startIndex equal to the length appends nothing. A null value
    // throws, and an out-of-range startIndex makes Append throw.
    return builder.Append(value, startIndex, value.Length - startIndex);
  }
}
