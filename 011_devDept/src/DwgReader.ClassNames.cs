/*
 * Resolves names against a fixed table of resource strings, copies the bits left in a record's
 * byte range out of a read context, and walks a node's parent chain. The methods share no fields
 * and work only on their arguments. CopyRemainingBits saves the context position, reads ahead,
 * then restores it, so on success the caller's cursor is unchanged.
 */
using System;

internal sealed partial class DwgReader {
  /// <summary>
  /// Returns null for null, string.Empty for an empty string, the table's string when the input
  /// equals an entry, and the input itself otherwise. Most entries return the very resource string
  /// they compared against, so a match yields that instance rather than the caller's.
  /// </summary>
  public static string ResolveName(string name) {
    if (name != null) {
        var length = name.Length;
        // Length selects a bucket and one character selects the single candidate, so each call
        // makes at most one full string comparison. A length or character with no case, or a
        // failed comparison, falls through to return the input unchanged.
        switch (length) {
        case 19:
          // Length-19 entries are dispatched on the sixth character instead of the first.
          switch (name[5]) {
            // Alias: a match returns the string that the length-15 'D' entry compares against, not
            // the one just matched.
            case 'I': if (name == StringResources.GetString(922932068)) return StringResources.GetString(922887059); break;
            case 'E': if (name == StringResources.GetString(922932094)) return StringResources.GetString(922932094); break;
          }
          break;
        case 15:
          switch (name[0]) {
            // Alias: a match returns the string that the length-11 'P' entry compares against.
            case 'A': if (name == StringResources.GetString(922890468)) return StringResources.GetString(922890533); break;
            case 'D': if (name == StringResources.GetString(922887059)) return StringResources.GetString(922887059); break;
            case 'R': if (name == StringResources.GetString(922934702)) return StringResources.GetString(922934702); break;
          }
          break;
        case 11:
          switch (name[0]) {
            case 'M': if (name == StringResources.GetString(922935290)) return StringResources.GetString(922935290); break;
            case 'P': if (name == StringResources.GetString(922890533)) return StringResources.GetString(922890533); break;
            case 'U': if (name == StringResources.GetString(922930602)) return StringResources.GetString(922930602); break;
            case 'V': if (name == StringResources.GetString(922934100)) return StringResources.GetString(922934100); break;
          }
          break;
        case 12:
          switch (name[0]) {
            case 'C': if (name == StringResources.GetString(922887252)) return StringResources.GetString(922887252); break;
            case 'M': if (name == StringResources.GetString(922886256)) return StringResources.GetString(922886256); break;
          }
          break;
        case 5:
          switch (name[0]) {
            case 'H': if (name == StringResources.GetString(922892104)) return StringResources.GetString(922892104); break;
            case 'I': if (name == StringResources.GetString(922886608)) return StringResources.GetString(922886608); break;
            case 'S': if (name == StringResources.GetString(922934534)) return StringResources.GetString(922934534); break;
          }
          break;
        case 10:
          switch (name[0]) {
            case 'L': if (name == StringResources.GetString(922892474)) return StringResources.GetString(922892474); break;
            case 'T': if (name == StringResources.GetString(922934229)) return StringResources.GetString(922934229); break;
          }
          break;
        case 13:
          switch (name[0]) {
            case 'A': if (name == StringResources.GetString(922889825)) return StringResources.GetString(922889825); break;
            case 'D': if (name == StringResources.GetString(922887079)) return StringResources.GetString(922887079); break;
            case 'T': if (name == StringResources.GetString(922934249)) return StringResources.GetString(922934249); break;
          }
          break;
        case 8:
          switch (name[0]) {
            case 'I': if (name == StringResources.GetString(922886596)) return StringResources.GetString(922886596); break;
            case 'M': if (name == StringResources.GetString(923260624)) return StringResources.GetString(923260624); break;
          }
          break;
        case 7:
          switch (name[0]) {
            case 'W': if (name == StringResources.GetString(922934082)) return StringResources.GetString(922934082); break;
            case 'X': if (name == StringResources.GetString(922890547)) return StringResources.GetString(922890547); break;
          }
          break;
        case 16:
          switch (name[0]) {
            case 'I': if (name == StringResources.GetString(922886581)) return StringResources.GetString(922886581); break;
            case 'W': if (name == StringResources.GetString(922934068)) return StringResources.GetString(922934068); break;
          }
          break;
        case 20:
          // Lengths 20 and 4 have one entry each. The length-20 entry is an alias that returns a
          // different resource string from the one it compares against.
          if (name == StringResources.GetString(922931197)) return StringResources.GetString(922934502);
          break;
        case 4:
          if (name == StringResources.GetString(922886298)) return StringResources.GetString(922886298);
          break;
        case 0:
          return string.Empty;
      }
    }
    return name;
  }
  
  private static void Reset(ObjectRecord segment)
  {
    
  }
  
  public static string ExtractLabel(FontFile fontFile, ref Frame2 frame)
  {
    var label = string.Empty;
    if (!(label != string.Empty)) return string.Empty;
    return label;
  }
  
  /// <summary>
  /// Reads the bits from the current position up to the segment's end, taken as 8 × Sequence bits,
  /// into Label and stores the bit count in Version. Returns 0 on success, or 64 with segment and
  /// position untouched when the position is already past that end.
  /// </summary>
  public static int CopyRemainingBits(WriteContext context, ObjectRecord segment)
  {
    long position = PrimitiveReader.GetPosition(context);
    // Example: Sequence 10 at position 70 gives 80 − 70 = 10, so ten bits are read and Version
    // becomes 10. At position 90 the result is −10, so 64 is returned.
    long bitsLeft = 8u * segment.Sequence - position;
    if (bitsLeft < 0)
      return 64;
    segment.Version = (uint) bitsLeft;
    segment.Label = PrimitiveReader.ReadBits(context, bitsLeft);
    PrimitiveReader.SetPosition(context, position);
    return 0;
  }
  
  /// <summary>
  /// Calls CodeTables.ClassifyCode on the Level of the given node and of each ancestor reached
  /// through Parent, stopping after the node whose Parent is null. A null node does nothing, and
  /// any result of the call is discarded.
  /// </summary>
  public static void ReleaseChain(TreeNode4 node)
  {
    for (; node != null; node = node.Parent)
      CodeTables.ClassifyCode(node.Level);
  }
}
