/*
 * Decodes Group 3 and Group 4 fax-compressed bilevel image data from an inner stream into packed
 * pixel rows, one line at a time, and serves those bytes through ReadByte and Read. The static
 * constructor builds binary code trees from the run-length tables and mode codes, and ReadBit
 * feeds bits most significant first to the tree walks in ReadRunLength and
 * DecodeTwoDimensionalLine. Each line becomes a list of colour-change positions in currentChanges,
 * which DecodeLine packs into lineBuffer. Two-dimensional lines depend on the previous line's
 * changes, kept by swapping the two change arrays, so lines must be decoded strictly in order.
 * Once decoding fails or input runs out, lineLength becomes -1 and every later read yields zero
 * bytes.
 */
using System;
using System.Diagnostics;
using System.IO;

#nullable disable
internal sealed class DecoderStream : DecodingStreamBase
{
    /// <summary>
    /// Pixels per line; it sizes lineBuffer and the change arrays and tells every line loop where
    /// to stop.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly int width;
    /// <summary>
    /// Byte count of the decoded line in lineBuffer; it is 0 while a line is being decoded and -1
    /// after decoding has ended, which makes both read methods return zeros.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int lineLength;
    /// <summary>
    /// Next byte of lineBuffer to hand out; when it reaches lineLength, a new line is decoded.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int linePosition;
    /// <summary>
    /// The last byte read from the inner stream, which ReadBit consumes one bit at a time.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int currentByte = -1;
    /// <summary>
    /// Index 0 to 7 of the next bit in currentByte, counted from the most significant bit; -1 means
    /// a fresh byte must be read, which ResetBitReader forces for byte-aligned lines.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int bitIndex = -1;
    /// <summary>
    /// Change positions of the previous line, used as the reference by two-dimensional decoding;
    /// this array is swapped with currentChanges at the start of each such line.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int[] referenceChanges;
    /// <summary>
    /// Ascending pixel positions where the colour flips on the current line; the first entry ends
    /// the initial white run, so even indices end white runs and odd ones end black runs.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int[] currentChanges;
    /// <summary>
    /// Number of valid entries in referenceChanges, taken from changeCount before the swap.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int referenceCount;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int changeCount;
    /// <summary>
    /// Cached start for the FindReferenceChange scan within one line; DecodeLine resets it to 0
    /// after packing each line.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int referenceIndex;
    /// <summary>
    /// Packed output for one line, one bit per pixel, where white is 0 and black is 1.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly byte[] lineBuffer;
    /// <summary>
    /// When set, each line decode drops the unread bits of the current input byte, so every line
    /// starts on a byte boundary.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly bool byteAligned;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly FaxEncoding encoding;
    /// <summary>
    /// Row r holds bit patterns of length r + 2, paired by position with BlackRunLengths[r]; the
    /// static constructor turns each pair into one tree leaf.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly short[][] BlackCodes;
    /// <summary>
    /// Run lengths for the matching BlackCodes entries; ReadRunLength adds a value of 64 or more to
    /// the value of the code that follows it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly short[][] BlackRunLengths;
    /// <summary>
    /// Same layout as BlackCodes, but row r holds patterns of length r + 4; an empty row means
    /// there are no codes of that length.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly short[][] WhiteCodes;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly short[][] WhiteRunLengths;
    /// <summary>
    /// Shared terminal leaf with value -2000; when ReadRunLength reaches it, the line ends, and
    /// DecodeGroup3Line stops its marker search there.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly DecoderStream.CodeNode EolNode;
    /// <summary>
    /// Shared non-terminal node reached after twelve zero bits; its zero child is itself and its
    /// one child is EolNode, so a longer run of zeros followed by a one still ends at EolNode.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly DecoderStream.CodeNode FillNode;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly DecoderStream.CodeTree BlackTree;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly DecoderStream.CodeTree WhiteTree;
    /// <summary>
    /// Holds only the zero-fill and line-marker paths and is used to skip input until a marker is
    /// found.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly DecoderStream.CodeTree EolTree;
    /// <summary>
    /// Decodes the mode code that begins each step of a two-dimensional line.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly DecoderStream.CodeTree ModeTree;

    public DecoderStream(Stream stream, int width, FaxEncoding encoding, bool byteAligned)
        : base(stream)
    {
        this.width = width;
        this.encoding = encoding;
        // Rounds up to whole bytes: a width of 10 gives 2 bytes and a width of 1728 gives 216.
        this.lineBuffer = new byte[(width + 7) / 8];
        this.referenceChanges = new int[width + 2];
        this.currentChanges = new int[width + 2];
        this.byteAligned = byteAligned;
    }

    /// <summary>
    /// Builds the static trees once for the type; all instances share them and only read them
    /// afterwards.
    /// </summary>
    static DecoderStream()
    {
        BlackCodes = new short[12][]
        {
          new short[2]{ (short) 2, (short) 3 },
          new short[2]{ (short) 2, (short) 3 },
          new short[2]{ (short) 2, (short) 3 },
          new short[1]{ (short) 3 },
          new short[2]{ (short) 4, (short) 5 },
          new short[3]{ (short) 4, (short) 5, (short) 7 },
          new short[2]{ (short) 4, (short) 7 },
          new short[1]{ (short) 24 },
          new short[5]
          {
            (short) 23,
            (short) 24,
            (short) 55,
            (short) 8,
            (short) 15
          },
          new short[10]
          {
            (short) 23,
            (short) 24,
            (short) 40,
            (short) 55,
            (short) 103,
            (short) 104,
            (short) 108,
            (short) 8,
            (short) 12,
            (short) 13
          },
          new short[54]
          {
            (short) 18,
            (short) 19,
            (short) 20,
            (short) 21,
            (short) 22,
            (short) 23,
            (short) 28,
            (short) 29,
            (short) 30,
            (short) 31,
            (short) 36,
            (short) 39,
            (short) 40,
            (short) 43,
            (short) 44,
            (short) 51,
            (short) 52,
            (short) 53,
            (short) 55,
            (short) 56,
            (short) 82,
            (short) 83,
            (short) 84,
            (short) 85,
            (short) 86,
            (short) 87,
            (short) 88,
            (short) 89,
            (short) 90,
            (short) 91,
            (short) 100,
            (short) 101,
            (short) 102,
            (short) 103,
            (short) 104,
            (short) 105,
            (short) 106,
            (short) 107,
            (short) 108,
            (short) 109,
            (short) 200,
            (short) 201,
            (short) 202,
            (short) 203,
            (short) 204,
            (short) 205,
            (short) 210,
            (short) 211,
            (short) 212,
            (short) 213,
            (short) 214,
            (short) 215,
            (short) 218,
            (short) 219
          },
          new short[20]
          {
            (short) 74,
            (short) 75,
            (short) 76,
            (short) 77,
            (short) 82,
            (short) 83,
            (short) 84,
            (short) 85,
            (short) 90,
            (short) 91,
            (short) 100,
            (short) 101,
            (short) 108,
            (short) 109,
            (short) 114,
            (short) 115,
            (short) 116,
            (short) 117,
            (short) 118,
            (short) 119
          }
        };
        BlackRunLengths = new short[12][]
        {
          new short[2]{ (short) 3, (short) 2 },
          new short[2]{ (short) 1, (short) 4 },
          new short[2]{ (short) 6, (short) 5 },
          new short[1]{ (short) 7 },
          new short[2]{ (short) 9, (short) 8 },
          new short[3]{ (short) 10, (short) 11, (short) 12 },
          new short[2]{ (short) 13, (short) 14 },
          new short[1]{ (short) 15 },
          new short[5]
          {
            (short) 16,
            (short) 17,
            (short) 0,
            (short) 18,
            (short) 64
          },
          new short[10]
          {
            (short) 24,
            (short) 25,
            (short) 23,
            (short) 22,
            (short) 19,
            (short) 20,
            (short) 21,
            (short) 1792,
            (short) 1856,
            (short) 1920
          },
          new short[54]
          {
            (short) 1984,
            (short) 2048,
            (short) 2112,
            (short) 2176,
            (short) 2240,
            (short) 2304,
            (short) 2368,
            (short) 2432,
            (short) 2496,
            (short) 2560,
            (short) 52,
            (short) 55,
            (short) 56,
            (short) 59,
            (short) 60,
            (short) 320,
            (short) 384,
            (short) 448,
            (short) 53,
            (short) 54,
            (short) 50,
            (short) 51,
            (short) 44,
            (short) 45,
            (short) 46,
            (short) 47,
            (short) 57,
            (short) 58,
            (short) 61,
            (short) 256,
            (short) 48,
            (short) 49,
            (short) 62,
            (short) 63,
            (short) 30,
            (short) 31,
            (short) 32,
            (short) 33,
            (short) 40,
            (short) 41,
            (short) 128,
            (short) 192,
            (short) 26,
            (short) 27,
            (short) 28,
            (short) 29,
            (short) 34,
            (short) 35,
            (short) 36,
            (short) 37,
            (short) 38,
            (short) 39,
            (short) 42,
            (short) 43
          },
          new short[20]
          {
            (short) 640,
            (short) 704,
            (short) 768,
            (short) 832,
            (short) 1280,
            (short) 1344,
            (short) 1408,
            (short) 1472,
            (short) 1536,
            (short) 1600,
            (short) 1664,
            (short) 1728,
            (short) 512,
            (short) 576,
            (short) 896,
            (short) 960,
            (short) 1024,
            (short) 1088,
            (short) 1152,
            (short) 1216
          }
        };
        WhiteCodes = new short[9][]
        {
          new short[6]
          {
            (short) 7,
            (short) 8,
            (short) 11,
            (short) 12,
            (short) 14,
            (short) 15
          },
          new short[6]
          {
            (short) 18,
            (short) 19,
            (short) 20,
            (short) 27,
            (short) 7,
            (short) 8
          },
          new short[9]
          {
            (short) 23,
            (short) 24,
            (short) 42,
            (short) 43,
            (short) 3,
            (short) 52,
            (short) 53,
            (short) 7,
            (short) 8
          },
          new short[12]
          {
            (short) 19,
            (short) 23,
            (short) 24,
            (short) 36,
            (short) 39,
            (short) 40,
            (short) 43,
            (short) 3,
            (short) 55,
            (short) 4,
            (short) 8,
            (short) 12
          },
          new short[42]
          {
            (short) 18,
            (short) 19,
            (short) 20,
            (short) 21,
            (short) 22,
            (short) 23,
            (short) 26,
            (short) 27,
            (short) 2,
            (short) 36,
            (short) 37,
            (short) 40,
            (short) 41,
            (short) 42,
            (short) 43,
            (short) 44,
            (short) 45,
            (short) 3,
            (short) 50,
            (short) 51,
            (short) 52,
            (short) 53,
            (short) 54,
            (short) 55,
            (short) 4,
            (short) 74,
            (short) 75,
            (short) 5,
            (short) 82,
            (short) 83,
            (short) 84,
            (short) 85,
            (short) 88,
            (short) 89,
            (short) 90,
            (short) 91,
            (short) 100,
            (short) 101,
            (short) 103,
            (short) 104,
            (short) 10,
            (short) 11
          },
          new short[16]
          {
            (short) 152,
            (short) 153,
            (short) 154,
            (short) 155,
            (short) 204,
            (short) 205,
            (short) 210,
            (short) 211,
            (short) 212,
            (short) 213,
            (short) 214,
            (short) 215,
            (short) 216,
            (short) 217,
            (short) 218,
            (short) 219
          },
          new short[0],
          new short[3]
          {
            (short) 8,
            (short) 12,
            (short) 13
          },
          new short[10]
          {
            (short) 18,
            (short) 19,
            (short) 20,
            (short) 21,
            (short) 22,
            (short) 23,
            (short) 28,
            (short) 29,
            (short) 30,
            (short) 31
          }
        };
        WhiteRunLengths = new short[9][]
        {
          new short[6]
          {
            (short) 2,
            (short) 3,
            (short) 4,
            (short) 5,
            (short) 6,
            (short) 7
          },
          new short[6]
          {
            (short) 128,
            (short) 8,
            (short) 9,
            (short) 64,
            (short) 10,
            (short) 11
          },
          new short[9]
          {
            (short) 192,
            (short) 1664,
            (short) 16,
            (short) 17,
            (short) 13,
            (short) 14,
            (short) 15,
            (short) 1,
            (short) 12
          },
          new short[12]
          {
            (short) 26,
            (short) 21,
            (short) 28,
            (short) 27,
            (short) 18,
            (short) 24,
            (short) 25,
            (short) 22,
            (short) 256,
            (short) 23,
            (short) 20,
            (short) 19
          },
          new short[42]
          {
            (short) 33,
            (short) 34,
            (short) 35,
            (short) 36,
            (short) 37,
            (short) 38,
            (short) 31,
            (short) 32,
            (short) 29,
            (short) 53,
            (short) 54,
            (short) 39,
            (short) 40,
            (short) 41,
            (short) 42,
            (short) 43,
            (short) 44,
            (short) 30,
            (short) 61,
            (short) 62,
            (short) 63,
            (short) 0,
            (short) 320,
            (short) 384,
            (short) 45,
            (short) 59,
            (short) 60,
            (short) 46,
            (short) 49,
            (short) 50,
            (short) 51,
            (short) 52,
            (short) 55,
            (short) 56,
            (short) 57,
            (short) 58,
            (short) 448,
            (short) 512,
            (short) 640,
            (short) 576,
            (short) 47,
            (short) 48
          },
          new short[16]
          {
            (short) 1472,
            (short) 1536,
            (short) 1600,
            (short) 1728,
            (short) 704,
            (short) 768,
            (short) 832,
            (short) 896,
            (short) 960,
            (short) 1024,
            (short) 1088,
            (short) 1152,
            (short) 1216,
            (short) 1280,
            (short) 1344,
            (short) 1408
          },
          new short[0],
          new short[3]
          {
            (short) 1792,
            (short) 1856,
            (short) 1920
          },
          new short[10]
          {
            (short) 1984,
            (short) 2048,
            (short) 2112,
            (short) 2176,
            (short) 2240,
            (short) 2304,
            (short) 2368,
            (short) 2432,
            (short) 2496,
            (short) 2560
          }
        };
        // The line marker is terminal, so tree walks stop on it and its negative value sets it
        // apart from real run lengths.
        DecoderStream.CodeNode eolNode = new DecoderStream.CodeNode();
        eolNode.SetIsTerminal(true);
        eolNode.SetValue(-2000);
        DecoderStream.EolNode = eolNode;
        DecoderStream.CodeNode fillNode = new DecoderStream.CodeNode();
        fillNode.SetValue(-1000);
        DecoderStream.FillNode = fillNode;
        // The self-loop on the zero bit absorbs any number of extra fill zeros before the closing
        // one bit.
        DecoderStream.FillNode.SetZeroChild(DecoderStream.FillNode);
        DecoderStream.FillNode.SetOneChild(DecoderStream.EolNode);
        DecoderStream.EolTree = new DecoderStream.CodeTree();
        // Twelve zero bits lead to FillNode, and eleven zeros followed by a one lead to EolNode;
        // the second call walks through the zero nodes that the first call created.
        DecoderStream.EolTree.AddNode(12, 0, DecoderStream.FillNode);
        DecoderStream.EolTree.AddNode(12, 1, DecoderStream.EolNode);
        DecoderStream.BlackTree = new DecoderStream.CodeTree();
        // Black patterns start at length 2, so row index r maps to bit length r + 2; AddCode
        // throws if a pattern runs through an existing leaf.
        for (int row = 0; row < DecoderStream.BlackCodes.Length; ++row)
        {
            for (int column = 0; column < DecoderStream.BlackCodes[row].Length; ++column)
                DecoderStream.BlackTree.AddCode(row + 2, (int) DecoderStream.BlackCodes[row][column], (int) DecoderStream.BlackRunLengths[row][column]);
        }
        // Each run tree also recognises the fill and marker paths, so ReadRunLength can meet
        // EolNode where it expects a run.
        DecoderStream.BlackTree.AddNode(12, 0, DecoderStream.FillNode);
        DecoderStream.BlackTree.AddNode(12, 1, DecoderStream.EolNode);
        DecoderStream.WhiteTree = new DecoderStream.CodeTree();
        // White patterns start at length 4, so row r maps to length r + 4.
        for (int row = 0; row < DecoderStream.WhiteCodes.Length; ++row)
        {
            for (int column = 0; column < DecoderStream.WhiteCodes[row].Length; ++column)
                DecoderStream.WhiteTree.AddCode(row + 4, (int) DecoderStream.WhiteCodes[row][column], (int) DecoderStream.WhiteRunLengths[row][column]);
        }
        DecoderStream.WhiteTree.AddNode(12, 0, DecoderStream.FillNode);
        DecoderStream.WhiteTree.AddNode(12, 1, DecoderStream.EolNode);
        // Each call gives bit length, pattern and value: AddCode(3, 1, -4000) is bits 001, and
        // AddCode(1, 1, 0) is the single bit 1. Values 0 and ±1 to ±3 are offsets from a reference
        // change; -3000 and -4000 select the other two branches in DecodeTwoDimensionalLine.
        DecoderStream.ModeTree = new DecoderStream.CodeTree();
        DecoderStream.ModeTree.AddCode(4, 1, -3000);
        DecoderStream.ModeTree.AddCode(3, 1, -4000);
        DecoderStream.ModeTree.AddCode(1, 1, 0);
        DecoderStream.ModeTree.AddCode(3, 3, 1);
        DecoderStream.ModeTree.AddCode(6, 3, 2);
        DecoderStream.ModeTree.AddCode(7, 3, 3);
        DecoderStream.ModeTree.AddCode(3, 2, -1);
        DecoderStream.ModeTree.AddCode(6, 2, -2);
        DecoderStream.ModeTree.AddCode(7, 2, -3);
    }

    /// <summary>
    /// Decodes the next line only after the current one has been fully consumed. An
    /// InvalidOperationException during decoding, including end of input from ReadBit, leaves
    /// lineLength at 0, and the handler turns that into -1, which the read methods treat as the end
    /// of data.
    /// </summary>
    private void FillLineBuffer()
    {
        if (this.linePosition < this.lineLength)
            return;
        // A value of 0 marks a line in progress, so the handler can tell a failed decode apart
        // from a completed one.
        this.lineLength = 0;
        try
        {
            this.DecodeLine();
        }
        catch (InvalidOperationException)
        {
            if (this.lineLength != 0)
                throw;
            else
                this.lineLength = -1;
        }
        // Reading restarts at byte 0 of the new line; after a failure the position does not
        // matter, because lineLength is -1.
        this.linePosition = 0;
    }

    /// <summary>
    /// Reads alternating runs, white first, and stores the running end of each run as a change.
    /// Example with width 10: a white run of 3 and then a black run of 7 store 3 and 10 and stop,
    /// leaving changeCount at 2. A run that ends at the line marker returns width, which also ends
    /// the loop.
    /// </summary>
    private void DecodeOneDimensionalLine()
    {
        int position = 0;
        bool white = true;
        this.changeCount = 0;
        do
        {
            int runLength = !white ? this.ReadRunLength(DecoderStream.BlackTree) : this.ReadRunLength(DecoderStream.WhiteTree);
            position += runLength;
            this.currentChanges[this.changeCount++] = position;
            white = !white;
        }
        while (position < this.width);
    }

    /// <summary>
    /// Decodes a line against the previous line's changes. Swapping the arrays turns the old
    /// current line into the reference without copying, and the new line overwrites the older
    /// array. Each outer pass walks ModeTree bit by bit; a bit with no child abandons the walk, and
    /// the next pass starts again at the root.
    /// </summary>
    private void DecodeTwoDimensionalLine()
    {
        // This must run before the swap and before changeCount is cleared. On the first line
        // changeCount is 0, so the reference is empty and every lookup falls back to width.
        this.referenceCount = this.changeCount;
        int[] changes = this.currentChanges;
        this.currentChanges = this.referenceChanges;
        this.referenceChanges = changes;
        bool white = true;
        int position = 0;
        this.changeCount = 0;
        while (position < this.width)
        {
            DecoderStream.CodeNode node = DecoderStream.ModeTree.GetRoot();
            while (true)
            {
                node = node.GetChild(this.ReadBit());
                if (node == null)
                    break;
                if (!node.IsTerminal())
                    continue;
                int mode = node.GetValue();
                // Horizontal step: two run lengths follow, first in the current colour and then in
                // the other one, giving two changes; the colour after both runs is unchanged, so
                // white is not toggled.
                if (mode == -4000)
                {
                    position += this.ReadRunLength(white ? DecoderStream.WhiteTree : DecoderStream.BlackTree);
                    this.currentChanges[this.changeCount++] = position;
                    position += this.ReadRunLength(white ? DecoderStream.BlackTree : DecoderStream.WhiteTree);
                    this.currentChanges[this.changeCount++] = position;
                }
                else if (mode == -3000)
                {
                    int index = this.FindReferenceChange(position, white) + 1;
                    if (index >= this.referenceCount)
                        position = this.width;
                    else
                        position = this.referenceChanges[index];
                }
                else
                {
                    // Vertical step: the new change lies mode pixels (-3 to 3) from the reference
                    // change, or from width when none is found, and the colour flips. Example:
                    // reference change 5 with mode -1 records a change at 4.
                    int index = this.FindReferenceChange(position, white);
                    if (index >= this.referenceCount || index == -1)
                        position = this.width + mode;
                    else
                        position = this.referenceChanges[index] + mode;
                    this.currentChanges[this.changeCount] = position;
                    ++this.changeCount;
                    white = !white;
                }
                // Leaves the bit walk after one decoded mode; the outer loop goes on until
                // position reaches width.
                break;
            }
        }
    }

    /// <summary>
    /// Finds the first reference change strictly right of position whose index parity matches the
    /// colour: even for white and odd for black. The result is cached in referenceIndex, and -1
    /// means there is no such change.
    /// </summary>
    private int FindReferenceChange(int position, bool white)
    {
        // Clearing the low bit rounds the cached index down to even. Example: referenceIndex 5
        // with black gives 4 + 1 = 5, then 3 after the step back, so the scan checks indices 3, 5,
        // 7 and on.
        int start = (int) ((long) this.referenceIndex & 4294967294L) + (white ? 0 : 1);
        if (start > 2)
            start -= 2;
        // At the start of a line, the first candidate of the right parity is returned without
        // being compared with position.
        if (position == 0)
            return start;
        for (int index = start; index < this.referenceCount; index += 2)
        {
            if (position < this.referenceChanges[index])
            {
                this.referenceIndex = index;
                return index;
            }
        }
        return -1;
    }

    /// <summary>
    /// With byte alignment, the unread bits of the current input byte are dropped so the line
    /// starts on a fresh byte.
    /// </summary>
    private void DecodeModifiedHuffmanLine()
    {
        if (this.byteAligned)
            this.ResetBitReader();
        this.DecodeOneDimensionalLine();
    }

    /// <summary>
    /// Skips input until the line marker: a bit with no matching child restarts the walk at the
    /// root, and reaching the terminal EolNode ends the search.
    /// </summary>
    private void DecodeGroup3Line()
    {
        if (this.byteAligned)
            this.ResetBitReader();
        DecoderStream.CodeNode node = DecoderStream.EolTree.GetRoot();
        while (true)
        {
            node = node.GetChild(this.ReadBit());
            if (node == null)
                node = DecoderStream.EolTree.GetRoot();
            else if (node.IsTerminal())
                break;
        }
        // One-dimensional Group 3 reads no tag bit; otherwise one more bit chooses the coding,
        // with 1 for one-dimensional and 0 for two-dimensional. The || short-circuit leaves that
        // bit unread in the one-dimensional case.
        if (this.encoding == FaxEncoding.Group3_1D || this.ReadBit())
            this.DecodeOneDimensionalLine();
        else
            this.DecodeTwoDimensionalLine();
    }

    /// <summary>
    /// Group 4 lines have no markers and are always two-dimensional, each relative to the line
    /// before it.
    /// </summary>
    private void DecodeGroup4Line()
    {
        if (this.byteAligned)
            this.ResetBitReader();
        this.DecodeTwoDimensionalLine();
    }

    /// <summary>
    /// Decodes one line into currentChanges and then packs it into lineBuffer, most significant bit
    /// first. Segments run from one change to the next, and the last segment runs to width; colours
    /// alternate starting with white.
    /// </summary>
    private void DecodeLine()
    {
        switch (this.encoding)
        {
            case FaxEncoding.ModifiedHuffman:
                this.DecodeModifiedHuffmanLine();
                break;
            case FaxEncoding.Group3_1D:
            case FaxEncoding.Group3_2D:
                this.DecodeGroup3Line();
                break;
            case FaxEncoding.Group4_2D:
                this.DecodeGroup4Line();
                break;
            default:
                // Any other encoding throws here; FillLineBuffer catches the exception, so the
                // stream then yields zero bytes.
                throw new InvalidOperationException(this.encoding.ToString() + StringTable.GetString(873863350));
        }
        int position = 0;
        bool white = true;
        // Resets the reference scan for the next line, which uses these changes as its reference.
        this.referenceIndex = 0;
        // There is one more segment than there are changes: the index equal to changeCount fills
        // from the last change up to width.
        for (int index = 0; index <= this.changeCount; ++index)
        {
            int end = this.width;
            if (index != this.changeCount)
                end = this.currentChanges[index];
            if (end > this.width)
                end = this.width;
            int byteIndex = position / 8;
            // Finishes a byte that an earlier segment began; that byte was cleared when its first
            // bit was written, so OR is enough, and white bits add nothing.
            for (; position % 8 != 0 && end - position > 0; ++position)
                this.lineBuffer[byteIndex] |= (byte) ((white ? 0 : 1 << 7 - position % 8) & (int) byte.MaxValue);
            // On a byte boundary, whole bytes are written at once: 0x00 for white and 0xFF for
            // black.
            if (position % 8 == 0)
            {
                byteIndex = position / 8;
                byte fill = white ? (byte) 0 : byte.MaxValue;
                while (end - position > 7)
                {
                    this.lineBuffer[byteIndex] = fill;
                    position += 8;
                    ++byteIndex;
                }
            }
            // Writes the remaining bits; the first bit of each new byte clears that byte first, so
            // data from earlier lines cannot leak in.
            while (end - position > 0)
            {
                if (position % 8 == 0)
                    this.lineBuffer[byteIndex] = (byte) 0;
                this.lineBuffer[byteIndex] |= (byte) ((white ? 0 : 1 << 7 - position % 8) & (int) byte.MaxValue);
                ++position;
            }
            white = !white;
        }
        // The filled length must equal width; otherwise the line is rejected with an
        // InvalidOperationException, which FillLineBuffer turns into end of data.
        if (position != this.width)
            throw new InvalidOperationException(StringTable.GetString(873863298) + (object) position + StringTable.GetString(873863384) + this.width.ToString());
        // Example: width 10 with changes 3 and 10 packs bytes 0x1F and 0xC0, with pixels 0 to 2
        // white and 3 to 9 black, so lineLength is 2.
        this.lineLength = (position + 7) / 8;
    }

    /// <summary>
    /// Walks the tree bit by bit. A terminal value of 64 or more is a partial length: it is added
    /// and the walk restarts at the root; the first terminal below 64 ends the run. Example: 64 and
    /// then 5 give 69. A missing child throws InvalidOperationException.
    /// </summary>
    private int ReadRunLength(DecoderStream.CodeTree tree)
    {
        int total = 0;
        DecoderStream.CodeNode node = tree.GetRoot();
        while (true)
        {
            bool bit = this.ReadBit();
            node = node.GetChild(bit);
            if (node == null)
                throw new InvalidOperationException(StringTable.GetString(873863366));
            if (node.IsTerminal())
            {
                total += node.GetValue();
                if (node.GetValue() < 64)
                    break;
                node = tree.GetRoot();
            }
        }
        // A negative last terminal, such as the marker's -2000, ends the line early; returning
        // width makes the caller's position reach the end.
        if (node.GetValue() >= 0)
            return total;
        return this.width;
    }

    private void ResetBitReader() => this.bitIndex = -1;

    /// <summary>
    /// Serves bits most significant first from one input byte at a time; after bit 7, bitIndex goes
    /// back to -1 so the next call fetches a new byte. Example: byte 0xA0 yields 1, 0, 1 and then
    /// five zeros. End of input throws InvalidOperationException.
    /// </summary>
    private bool ReadBit()
    {
        if (this.bitIndex < 0 || this.bitIndex > 7)
        {
            this.currentByte = this.innerStream.ReadByte();
            if (this.currentByte == -1)
                throw new InvalidOperationException(StringTable.GetString(873863471));
            this.bitIndex = 0;
        }
        bool bit = (this.currentByte >> 7 - this.bitIndex & 1) == 1;
        ++this.bitIndex;
        if (this.bitIndex > 7)
            this.bitIndex = -1;
        return bit;
    }

    /// <summary>
    /// Returns the next packed byte and decodes a new line when the current one is used up; after
    /// decoding has ended it returns 0, not -1, on every call.
    /// </summary>
    public override int ReadByte()
    {
        if (this.lineLength < 0)
            return 0;
        if (this.linePosition >= this.lineLength)
        {
            this.FillLineBuffer();
            if (this.lineLength < 0)
                return 0;
        }
        return (int) this.lineBuffer[this.linePosition++] & (int) byte.MaxValue;
    }

    /// <summary>
    /// Copies at most the rest of the current line, so a call can return fewer than count bytes
    /// even when more lines follow; after the end it fills offset to offset + count with zeros and
    /// reports count.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count)
    {
        if (this.lineLength < 0)
        {
            ArrayUtil.Fill<byte>(buffer, offset, offset + count, (byte) 0);
            return count;
        }
        if (this.linePosition >= this.lineLength)
        {
            this.FillLineBuffer();
            if (this.lineLength < 0)
            {
                ArrayUtil.Fill<byte>(buffer, offset, offset + count, (byte) 0);
                return count;
            }
        }
        int available = Math.Min(this.lineLength - this.linePosition, count);
        Array.Copy((Array) this.lineBuffer, this.linePosition, (Array) buffer, offset, available);
        this.linePosition += available;
        return available;
    }

    /// <summary>
    /// Binary tree node: GetChild picks the zero or one branch for a bit, terminal nodes carry a
    /// decoded value, and the prefix marker is set on nodes created while adding an all-zero
    /// pattern.
    /// </summary>
    private sealed class CodeNode
    {
        private DecoderStream.CodeNode zeroChild;
        private DecoderStream.CodeNode oneChild;
        private int value;
        private bool isPrefixMarker;
        private bool isTerminal;

        public CodeNode()
        {
        }

        public DecoderStream.CodeNode GetZeroChild() => this.zeroChild;

        public void SetZeroChild(DecoderStream.CodeNode node) => this.zeroChild = node;

        public DecoderStream.CodeNode GetOneChild() => this.oneChild;

        public void SetOneChild(DecoderStream.CodeNode node) => this.oneChild = node;

        public int GetValue() => this.value;

        public void SetValue(int value) => this.value = value;

        public bool GetIsPrefixMarker() => this.isPrefixMarker;

        public void SetIsPrefixMarker(bool value) => this.isPrefixMarker = value;

        public bool IsTerminal() => this.isTerminal;

        public void SetIsTerminal(bool value) => this.isTerminal = value;

        public void SetChild(bool bit, DecoderStream.CodeNode node)
        {
            if (!bit)
                this.SetZeroChild(node);
            else
                this.SetOneChild(node);
        }

        public DecoderStream.CodeNode GetChild(bool bit)
        {
            if (!bit)
                return this.GetZeroChild();
            return this.GetOneChild();
        }

        /// <summary>
        /// Text listing the terminal flag, the value and the prefix marker, with labels taken from
        /// StringTable.
        /// </summary>
        public override string ToString() => string.Format(StringTable.GetString(873863200), (object) StringTable.GetString(873863174), (object) this.IsTerminal(), (object) StringTable.GetString(873863283), (object) this.GetValue(), (object) StringTable.GetString(873863295), (object) this.GetIsPrefixMarker());
    }

    private sealed class CodeTree
    {
        private readonly DecoderStream.CodeNode root = new DecoderStream.CodeNode();

        public CodeTree()
        {
        }

        public DecoderStream.CodeNode GetRoot() => this.root;

        /// <summary>
        /// Walks the low length bits of code from the most significant bit down and creates any
        /// missing nodes; only the node at the last bit becomes terminal with value. Passing
        /// through an existing terminal throws, which rejects a code that extends another code.
        /// Example: length 3 and code 1 follow bits 0, 0, 1.
        /// </summary>
        public void AddCode(int length, int code, int value)
        {
            DecoderStream.CodeNode node = this.GetRoot();
            for (int index = 0; index < length; ++index)
            {
                int shift = length - 1 - index;
                bool bit = (code >> shift & 1) == 1;
                DecoderStream.CodeNode child = node.GetChild(bit);
                if (child == null)
                {
                    child = new DecoderStream.CodeNode();
                    if (index == length - 1)
                    {
                        child.SetValue(value);
                        child.SetIsTerminal(true);
                    }
                    if (code == 0)
                        child.SetIsPrefixMarker(true);
                    node.SetChild(bit, child);
                }
                else if (child.IsTerminal())
                    throw new InvalidOperationException(StringTable.GetString(873863279));
                node = child;
            }
        }

        /// <summary>
        /// Same walk as AddCode, but the last bit links to the given shared node instead of a new
        /// leaf, so several trees can end in the same FillNode or EolNode.
        /// </summary>
        public void AddNode(int length, int code, DecoderStream.CodeNode last)
        {
            DecoderStream.CodeNode node = this.GetRoot();
            for (int index = 0; index < length; ++index)
            {
                int shift = length - 1 - index;
                bool bit = (code >> shift & 1) == 1;
                DecoderStream.CodeNode child = node.GetChild(bit);
                if (child == null)
                {
                    // Intermediate nodes are new; on the last bit the shared node is attached as
                    // it is, and for code 0 it also receives the prefix marker.
                    child = index != length - 1 ? new DecoderStream.CodeNode() : last;
                    if (code == 0)
                        child.SetIsPrefixMarker(true);
                    node.SetChild(bit, child);
                }
                else if (child.IsTerminal())
                    throw new InvalidOperationException(StringTable.GetString(873863279));
                node = child;
            }
        }
    }
}
