/*
 * Decodes fax-compressed bilevel image data from the inner stream one row at a time, using the
 * CCITT Modified Huffman, Group 3 and Group 4 codings. ReadBit takes bits most significant first.
 * DecodeRun and the mode tree turn those bits into run lengths and coding modes, and Decode1D or
 * Decode2D record the column where each run ends in currentChanges. DecodeRow packs these
 * positions into decodedRow, one bit per pixel with black as 1. Read and ReadByte hand out its
 * bytes and fetch the next row only when the current one is used up. After a row fails with
 * nothing decoded, every later read returns zeros.
 */
using System;
using System.Diagnostics;
using System.IO;

#nullable disable
internal sealed class FaxDecoderStream : StreamWrapper
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly int columns;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly byte[] decodedRow;
  /// <summary>
  /// When set, each row starts on a fresh input byte because the bit buffer is discarded before the
  /// row is decoded.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly bool byteAligned;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly bep compression;
  /// <summary>
  /// Count of valid bytes in decodedRow; -1 marks the end, after which reads return zeros.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private int decodedLength;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private int decodedPosition;
  /// <summary>
  /// Change positions of the previous row, which Decode2D uses as the reference; the two arrays are
  /// swapped rather than copied for each 2D row.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private int[] referenceChanges;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private int[] currentChanges;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private int referenceChangeCount;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private int currentChangeCount;
  /// <summary>
  /// Index where the last reference search succeeded; GetNextChangingElement resumes near it, and
  /// DecodeRow resets it to 0 for every row.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private int lastChangingElement;
  /// <summary>
  /// Entry i of a code table holds codes of bit length i + 2 (black) or i + 4 (white), each paired
  /// with the run length at the same indices of the matching lengths table.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private static readonly short[][] blackCodes;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private static readonly short[][] blackRunLengths;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private static readonly short[][] whiteCodes;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private static readonly short[][] whiteRunLengths;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private static readonly CodeTreeNode endOfLineNode;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private static readonly CodeTreeNode fillNode;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private static readonly HuffmanCodeTree blackRunTree;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private static readonly HuffmanCodeTree whiteRunTree;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private static readonly HuffmanCodeTree endOfLineTree;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private static readonly HuffmanCodeTree modeCodeTree;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private int currentByte = -1;
  /// <summary>
  /// -1 means the next ReadBit must fetch a byte; 0 to 7 is the next bit of currentByte, counted
  /// from the most significant.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private int bitPosition = -1;

  public FaxDecoderStream(Stream stream, int columns, bep compression, bool byteAligned)
    : base(stream)
  {
    this.columns = columns;
    this.compression = compression;
    // One bit per column, rounded up: 1728 columns give 216 bytes and 10 give 2.
    this.decodedRow = new byte[(columns + 7) / 8];
    this.referenceChanges = new int[columns + 2];
    this.currentChanges = new int[columns + 2];
    this.byteAligned = byteAligned;
  }

  private void FetchRow()
  {
    if (this.decodedPosition < this.decodedLength)
      return;
    // This is reset before decoding so the catch can tell that the row produced nothing. Such a
    // failure, including running out of input, then sets -1 and ends the stream instead of
    // propagating.
    this.decodedLength = 0;
    try
    {
      this.DecodeRow();
    }
    catch (InvalidOperationException)
    {
      if (this.decodedLength != 0)
        throw;
      this.decodedLength = -1;
    }
    this.decodedPosition = 0;
  }

  private void Decode1D()
  {
    // Runs alternate starting with white, and each cumulative end column is stored. With 8
    // columns, white 3 then black 5 give changes 3 and 8. A leading white run of 0 stores 0, so a
    // row can begin black.
    int position = 0;
    bool white = true;
    this.currentChangeCount = 0;
    do
    {
      int runLength = white ? this.DecodeRun(FaxDecoderStream.whiteRunTree) : this.DecodeRun(FaxDecoderStream.blackRunTree);
      position += runLength;
      this.currentChanges[this.currentChangeCount++] = position;
      white = !white;
    }
    while (position < this.columns);
  }

  private void Decode2D()
  {
    // The previous row's changes become the reference by swapping arrays. On the first row the
    // count is 0, so every lookup below falls back to columns.
    this.referenceChangeCount = this.currentChangeCount;
    int[] previousChanges = this.currentChanges;
    this.currentChanges = this.referenceChanges;
    this.referenceChanges = previousChanges;
    bool white = true;
    int position = 0;
    this.currentChangeCount = 0;
    while (position < this.columns)
    {
      CodeTreeNode node = FaxDecoderStream.modeCodeTree.GetRoot();
      do
      {
        node = node.GetChild(this.ReadBit());
      }
      while (node != null && !node.IsLeaf());
      // A bit pattern that matches no mode code restarts at the root; running out of input ends
      // the loop through the ReadBit exception.
      if (node == null)
        continue;
      switch (node.GetValue())
      {
        // Horizontal mode reads two explicit runs, the current color and then the opposite one, so
        // the color after both is unchanged.
        case -4000:
          position += this.DecodeRun(white ? FaxDecoderStream.whiteRunTree : FaxDecoderStream.blackRunTree);
          this.currentChanges[this.currentChangeCount++] = position;
          position += this.DecodeRun(white ? FaxDecoderStream.blackRunTree : FaxDecoderStream.whiteRunTree);
          this.currentChanges[this.currentChangeCount++] = position;
          break;
        // Pass mode jumps to the reference change after the next one, without recording a change
        // or switching color.
        case -3000:
          int nextIndex = this.GetNextChangingElement(position, white) + 1;
          position = nextIndex >= this.referenceChangeCount ? this.columns : this.referenceChanges[nextIndex];
          break;
        // Vertical mode shifts the next reference change by the node value, -3 to 3. A reference
        // change at 10 with value -2 records a change at 8 and switches color.
        default:
          int changingIndex = this.GetNextChangingElement(position, white);
          position = changingIndex >= this.referenceChangeCount || changingIndex == -1 ? this.columns + node.GetValue() : this.referenceChanges[changingIndex] + node.GetValue();
          this.currentChanges[this.currentChangeCount] = position;
          ++this.currentChangeCount;
          white = !white;
          break;
      }
    }
  }

  private int GetNextChangingElement(int position, bool white)
  {
    // The mask clears bit 0, and black adds 1, so the search visits only even indices for white
    // and odd ones for black. Stepping back two lets it find a change just before the last hit: 7
    // with black gives 6 + 1 = 7, then 5.
    int start = (int) ((long) this.lastChangingElement & 4294967294L) + (white ? 0 : 1);
    if (start > 2)
      start -= 2;
    // At column 0 the start index is returned unchecked, even past referenceChangeCount, where
    // callers fall back to columns.
    if (position == 0)
      return start;
    for (int index = start; index < this.referenceChangeCount; index += 2)
    {
      if (position < this.referenceChanges[index])
      {
        this.lastChangingElement = index;
        return index;
      }
    }
    return -1;
  }

  private void DecodeModifiedHuffmanRow()
  {
    if (this.byteAligned)
      this.ResetBitBuffer();
    this.Decode1D();
  }

  private void DecodeGroup3Row()
  {
    if (this.byteAligned)
      this.ResetBitBuffer();
    // Bits are consumed until the end-of-line tree reaches a leaf. The fill node loops on zero
    // bits, so any number of zero fill bits before the final 1 is skipped, and a failed pattern
    // restarts the search.
    CodeTreeNode node;
    do
    {
      node = FaxDecoderStream.endOfLineTree.GetRoot();
      do
      {
        node = node.GetChild(this.ReadBit());
      }
      while (node != null && !node.IsLeaf());
    }
    while (node == null);
    // After the end of line, Group3_2D reads one tag bit, where 0 selects 2D and 1 selects 1D;
    // Group3_1D reads no tag bit.
    if (this.compression != bep.Group3_1D && !this.ReadBit())
      this.Decode2D();
    else
      this.Decode1D();
  }

  private void DecodeGroup4Row()
  {
    if (this.byteAligned)
      this.ResetBitBuffer();
    this.Decode2D();
  }

  private void DecodeRow()
  {
    switch (this.compression)
    {
      case bep.ModifiedHuffman:
        this.DecodeModifiedHuffmanRow();
        break;
      case bep.Group3_1D:
      case bep.Group3_2D:
        this.DecodeGroup3Row();
        break;
      case bep.Group4_2D:
        this.DecodeGroup4Row();
        break;
      // FetchRow catches this exception, so an unsupported compression ends the stream with zeros.
      default:
        throw new InvalidOperationException(this.compression.ToString() + ResourceStrings.GetString(984689867));
    }
    int bitIndex = 0;
    bool white = true;
    this.lastChangingElement = 0;
    // The loop runs one step past the last change so the final run reaches columns, and run ends
    // are clamped to columns. With 10 columns and changes 3 and 10, bits 0–2 stay 0 and bits 3–9
    // become 1, giving 0x1F and 0xC0.
    for (int changeIndex = 0; changeIndex <= this.currentChangeCount; ++changeIndex)
    {
      int runEnd = this.columns;
      if (changeIndex != this.currentChangeCount)
        runEnd = this.currentChanges[changeIndex];
      if (runEnd > this.columns)
        runEnd = this.columns;
      int byteIndex = bitIndex / 8;
      // This finishes a partly written byte; that byte was zeroed when its first bit was written,
      // so no bits of the previous row survive.
      while (bitIndex % 8 != 0 && runEnd - bitIndex > 0)
      {
        this.decodedRow[byteIndex] |= (byte) ((white ? 0 : 1) << 7 - bitIndex % 8);
        ++bitIndex;
      }
      // On a byte boundary, whole bytes of the run are written at once as 0x00 or 0xFF.
      if (bitIndex % 8 == 0)
      {
        byteIndex = bitIndex / 8;
        byte fill = (byte) (white ? 0 : (int) byte.MaxValue);
        for (; runEnd - bitIndex > 7; bitIndex += 8)
        {
          this.decodedRow[byteIndex] = fill;
          ++byteIndex;
        }
      }
      for (; runEnd - bitIndex > 0; ++bitIndex)
      {
        if (bitIndex % 8 == 0)
          this.decodedRow[byteIndex] = (byte) 0;
        this.decodedRow[byteIndex] |= (byte) ((white ? 0 : 1) << 7 - bitIndex % 8);
      }
      white = !white;
    }
    if (bitIndex != this.columns)
      throw new InvalidOperationException(ResourceStrings.GetString(984689823) + bitIndex.ToString() + ResourceStrings.GetString(984689825) + this.columns.ToString());
    this.decodedLength = (bitIndex + 7) / 8;
  }

  private int DecodeRun(HuffmanCodeTree tree)
  {
    // Leaf values of 64 or more are makeup lengths. They are added, and decoding restarts at the
    // root until a value below 64 ends the run, so 128 then 5 gives 133.
    int total = 0;
    CodeTreeNode node = tree.GetRoot();
    while (true)
    {
      node = node.GetChild(this.ReadBit());
      if (node == null)
        throw new InvalidOperationException(ResourceStrings.GetString(984690011));
      if (node.IsLeaf())
      {
        total += node.GetValue();
        if (node.GetValue() < 64)
          break;
        node = tree.GetRoot();
      }
    }
    // A negative final leaf, such as the end-of-line node, makes the run cover the whole row.
    return node.GetValue() >= 0 ? total : this.columns;
  }

  private void ResetBitBuffer() => this.bitPosition = -1;

  private bool ReadBit()
  {
    // A byte is read only when the previous one is used up or the buffer was reset. Running out of
    // input throws, and FetchRow turns that into the end of decoded data.
    if (this.bitPosition < 0 || this.bitPosition > 7)
    {
      this.currentByte = this.inner.ReadByte();
      if (this.currentByte == -1)
        throw new InvalidOperationException(ResourceStrings.GetString(984690034));
      this.bitPosition = 0;
    }
    bool bit = (this.currentByte >> 7 - this.bitPosition & 1) == 1;
    ++this.bitPosition;
    if (this.bitPosition > 7)
      this.bitPosition = -1;
    return bit;
  }

  public override int ReadByte()
  {
    // Returns 0 rather than -1 after the end, so callers never see end of stream here.
    if (this.decodedLength < 0)
      return 0;
    if (this.decodedPosition >= this.decodedLength)
    {
      this.FetchRow();
      if (this.decodedLength < 0)
        return 0;
    }
    return (int) this.decodedRow[this.decodedPosition++] & (int) byte.MaxValue;
  }

  public override int Read(byte[] buffer, int offset, int count)
  {
    // After the end, the requested range is zero-filled and reported as fully read.
    if (this.decodedLength < 0)
    {
      ArrayRangeFiller.FillRange<byte>(buffer, offset, offset + count, (byte) 0);
      return count;
    }
    if (this.decodedPosition >= this.decodedLength)
    {
      this.FetchRow();
      if (this.decodedLength < 0)
      {
        ArrayRangeFiller.FillRange<byte>(buffer, offset, offset + count, (byte) 0);
        return count;
      }
    }
    // A read never crosses a row: with 216-byte rows, position 200 and count 100, it returns 16.
    int length = Math.Min(this.decodedLength - this.decodedPosition, count);
    Array.Copy((Array) this.decodedRow, this.decodedPosition, (Array) buffer, offset, length);
    this.decodedPosition += length;
    return length;
  }

  static FaxDecoderStream()
  {
    FaxDecoderStream.blackCodes = new short[][]
    {
      new short[] { 2, 3 },
      new short[] { 2, 3 },
      new short[] { 2, 3 },
      new short[] { 3 },
      new short[] { 4, 5 },
      new short[] { 4, 5, 7 },
      new short[] { 4, 7 },
      new short[] { 24 },
      new short[] { 23, 24, 55, 8, 15 },
      new short[] { 23, 24, 40, 55, 103, 104, 108, 8, 12, 13 },
      new short[]
      {
        18, 19, 20, 21, 22, 23, 28, 29, 30, 31, 36, 39, 40, 43, 44, 51, 52, 53, 55, 56,
        82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 100, 101, 102, 103, 104, 105, 106, 107, 108, 109,
        200, 201, 202, 203, 204, 205, 210, 211, 212, 213, 214, 215, 218, 219
      },
      new short[] { 74, 75, 76, 77, 82, 83, 84, 85, 90, 91, 100, 101, 108, 109, 114, 115, 116, 117, 118, 119 }
    };
    FaxDecoderStream.blackRunLengths = new short[][]
    {
      new short[] { 3, 2 },
      new short[] { 1, 4 },
      new short[] { 6, 5 },
      new short[] { 7 },
      new short[] { 9, 8 },
      new short[] { 10, 11, 12 },
      new short[] { 13, 14 },
      new short[] { 15 },
      new short[] { 16, 17, 0, 18, 64 },
      new short[] { 24, 25, 23, 22, 19, 20, 21, 1792, 1856, 1920 },
      new short[]
      {
        1984, 2048, 2112, 2176, 2240, 2304, 2368, 2432, 2496, 2560, 52, 55, 56, 59, 60, 320, 384, 448, 53, 54,
        50, 51, 44, 45, 46, 47, 57, 58, 61, 256, 48, 49, 62, 63, 30, 31, 32, 33, 40, 41,
        128, 192, 26, 27, 28, 29, 34, 35, 36, 37, 38, 39, 42, 43
      },
      new short[] { 640, 704, 768, 832, 1280, 1344, 1408, 1472, 1536, 1600, 1664, 1728, 512, 576, 896, 960, 1024, 1088, 1152, 1216 }
    };
    FaxDecoderStream.whiteCodes = new short[][]
    {
      new short[] { 7, 8, 11, 12, 14, 15 },
      new short[] { 18, 19, 20, 27, 7, 8 },
      new short[] { 23, 24, 42, 43, 3, 52, 53, 7, 8 },
      new short[] { 19, 23, 24, 36, 39, 40, 43, 3, 55, 4, 8, 12 },
      new short[]
      {
        18, 19, 20, 21, 22, 23, 26, 27, 2, 36, 37, 40, 41, 42, 43, 44, 45, 3, 50, 51,
        52, 53, 54, 55, 4, 74, 75, 5, 82, 83, 84, 85, 88, 89, 90, 91, 100, 101, 103, 104,
        10, 11
      },
      new short[] { 152, 153, 154, 155, 204, 205, 210, 211, 212, 213, 214, 215, 216, 217, 218, 219 },
      new short[0],
      new short[] { 8, 12, 13 },
      new short[] { 18, 19, 20, 21, 22, 23, 28, 29, 30, 31 }
    };
    FaxDecoderStream.whiteRunLengths = new short[][]
    {
      new short[] { 2, 3, 4, 5, 6, 7 },
      new short[] { 128, 8, 9, 64, 10, 11 },
      new short[] { 192, 1664, 16, 17, 13, 14, 15, 1, 12 },
      new short[] { 26, 21, 28, 27, 18, 24, 25, 22, 256, 23, 20, 19 },
      new short[]
      {
        33, 34, 35, 36, 37, 38, 31, 32, 29, 53, 54, 39, 40, 41, 42, 43, 44, 30, 61, 62,
        63, 0, 320, 384, 45, 59, 60, 46, 49, 50, 51, 52, 55, 56, 57, 58, 448, 512, 640, 576,
        47, 48
      },
      new short[] { 1472, 1536, 1600, 1728, 704, 768, 832, 896, 960, 1024, 1088, 1152, 1216, 1280, 1344, 1408 },
      new short[0],
      new short[] { 1792, 1856, 1920 },
      new short[] { 1984, 2048, 2112, 2176, 2240, 2304, 2368, 2432, 2496, 2560 }
    };
    // The end-of-line node is a leaf. The fill node is not; it points to itself on 0 and to end of
    // line on 1, absorbing zero runs of any length.
    CodeTreeNode endOfLine = new CodeTreeNode();
    endOfLine.SetLeaf(true);
    endOfLine.SetValue(-2000);
    FaxDecoderStream.endOfLineNode = endOfLine;
    CodeTreeNode fill = new CodeTreeNode();
    fill.SetValue(-1000);
    FaxDecoderStream.fillNode = fill;
    FaxDecoderStream.fillNode.SetZeroChild(FaxDecoderStream.fillNode);
    FaxDecoderStream.fillNode.SetOneChild(FaxDecoderStream.endOfLineNode);
    FaxDecoderStream.endOfLineTree = new HuffmanCodeTree();
    // Twelve zero bits reach the fill node, and eleven zeros then a one reach end of line. The run
    // trees get the same entries, so a run decode can meet an end of line.
    FaxDecoderStream.endOfLineTree.Insert(12, 0, FaxDecoderStream.fillNode);
    FaxDecoderStream.endOfLineTree.Insert(12, 1, FaxDecoderStream.endOfLineNode);
    FaxDecoderStream.blackRunTree = new HuffmanCodeTree();
    for (int index1 = 0; index1 < FaxDecoderStream.blackCodes.Length; ++index1)
    {
      for (int index2 = 0; index2 < FaxDecoderStream.blackCodes[index1].Length; ++index2)
        FaxDecoderStream.blackRunTree.Insert(index1 + 2, (int) FaxDecoderStream.blackCodes[index1][index2], (int) FaxDecoderStream.blackRunLengths[index1][index2]);
    }
    FaxDecoderStream.blackRunTree.Insert(12, 0, FaxDecoderStream.fillNode);
    FaxDecoderStream.blackRunTree.Insert(12, 1, FaxDecoderStream.endOfLineNode);
    FaxDecoderStream.whiteRunTree = new HuffmanCodeTree();
    for (int index3 = 0; index3 < FaxDecoderStream.whiteCodes.Length; ++index3)
    {
      for (int index4 = 0; index4 < FaxDecoderStream.whiteCodes[index3].Length; ++index4)
        FaxDecoderStream.whiteRunTree.Insert(index3 + 4, (int) FaxDecoderStream.whiteCodes[index3][index4], (int) FaxDecoderStream.whiteRunLengths[index3][index4]);
    }
    FaxDecoderStream.whiteRunTree.Insert(12, 0, FaxDecoderStream.fillNode);
    FaxDecoderStream.whiteRunTree.Insert(12, 1, FaxDecoderStream.endOfLineNode);
    FaxDecoderStream.modeCodeTree = new HuffmanCodeTree();
    // -3000 and -4000 select the pass and horizontal branches of Decode2D, and the other values
    // are vertical offsets. Codes are read most significant bit first, so length 3 with code 3 is
    // 011 for +1.
    FaxDecoderStream.modeCodeTree.Insert(4, 1, -3000);
    FaxDecoderStream.modeCodeTree.Insert(3, 1, -4000);
    FaxDecoderStream.modeCodeTree.Insert(1, 1, 0);
    FaxDecoderStream.modeCodeTree.Insert(3, 3, 1);
    FaxDecoderStream.modeCodeTree.Insert(6, 3, 2);
    FaxDecoderStream.modeCodeTree.Insert(7, 3, 3);
    FaxDecoderStream.modeCodeTree.Insert(3, 2, -1);
    FaxDecoderStream.modeCodeTree.Insert(6, 2, -2);
    FaxDecoderStream.modeCodeTree.Insert(7, 2, -3);
  }

  private sealed class HuffmanCodeTree
  {
    private readonly CodeTreeNode root = new CodeTreeNode();

    public CodeTreeNode GetRoot() => this.root;

    /// <summary>
    /// Walks the code's bits from the most significant, creating missing nodes, and only the last
    /// node gets the value and becomes a leaf. Passing through an existing leaf throws, since one
    /// code would then be a prefix of another.
    /// </summary>
    public void Insert(int length, int code, int value)
    {
      CodeTreeNode current = this.GetRoot();
      for (int index = 0; index < length; ++index)
      {
        bool bit = (code >> length - 1 - index & 1) == 1;
        CodeTreeNode child = current.GetChild(bit);
        if (child == null)
        {
          child = new CodeTreeNode();
          if (index == length - 1)
          {
            child.SetValue(value);
            child.SetLeaf(true);
          }
          if (code == 0)
            child.SetZeroLength(true);
          current.SetChild(bit, child);
        }
        else if (child.IsLeaf())
          throw new InvalidOperationException(ResourceStrings.GetString(984689714));
        current = child;
      }
    }

    /// <summary>
    /// The same walk, but the final position receives the given node, so the shared fill and
    /// end-of-line nodes can sit in several trees.
    /// </summary>
    public void Insert(int length, int code, CodeTreeNode node)
    {
      CodeTreeNode current = this.GetRoot();
      for (int index = 0; index < length; ++index)
      {
        bool bit = (code >> length - 1 - index & 1) == 1;
        CodeTreeNode child = current.GetChild(bit);
        if (child == null)
        {
          child = index != length - 1 ? new CodeTreeNode() : node;
          if (code == 0)
            child.SetZeroLength(true);
          current.SetChild(bit, child);
        }
        else if (child.IsLeaf())
          throw new InvalidOperationException(ResourceStrings.GetString(984689714));
        current = child;
      }
    }

    public HuffmanCodeTree()
    {
    }
  }

  private sealed class CodeTreeNode
  {
    private CodeTreeNode zeroChild;
    private CodeTreeNode oneChild;
    private int value;
    private bool zeroLength;
    private bool leaf;

    public CodeTreeNode GetZeroChild() => this.zeroChild;

    public void SetZeroChild(CodeTreeNode node) => this.zeroChild = node;

    public CodeTreeNode GetOneChild() => this.oneChild;

    public void SetOneChild(CodeTreeNode node) => this.oneChild = node;

    public int GetValue() => this.value;

    public void SetValue(int value) => this.value = value;

    public bool IsZeroLength() => this.zeroLength;

    public void SetZeroLength(bool zeroLength) => this.zeroLength = zeroLength;

    public bool IsLeaf() => this.leaf;

    public void SetLeaf(bool leaf) => this.leaf = leaf;

    public void SetChild(bool bit, CodeTreeNode node)
    {
      if (bit)
        this.SetOneChild(node);
      else
        this.SetZeroChild(node);
    }

    public CodeTreeNode GetChild(bool bit) => bit ? this.GetOneChild() : this.GetZeroChild();

    public override string ToString()
    {
      return string.Format(ResourceStrings.GetString(984689785), (object) ResourceStrings.GetString(984689691), (object) this.IsLeaf(), (object) ResourceStrings.GetString(984689678), (object) this.GetValue(), (object) ResourceStrings.GetString(984689666), (object) this.IsZeroLength());
    }
  }
}
