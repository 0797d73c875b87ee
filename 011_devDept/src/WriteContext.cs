/*
 * Holds a file stream, a byte buffer with start and end positions, the file length, two
 * characters, two FormatVersion values and an index. Every field is public and none is filled by
 * the default constructor.
 */
using System;
using System.IO;
using devDept.Eyeshot.Entities;

internal sealed class WriteContext
{
    public byte[] Buffer;

    public long BufferStart;

    public long BufferEnd;

    public long FileLength;

    public char FirstChar;

    public char SecondChar;

    public FileStream Stream;

    public FormatVersion LeftTree;

    public FormatVersion RightTree;

    public ushort Index;

    public WriteContext()
    {
    } // constructor

    /// <summary>
    /// Copies every field. Buffer and Stream are references, so the copy shares the same array and
    /// stream object with other.
    /// </summary>
    public WriteContext(WriteContext other)
    {
        this.Buffer = other.Buffer;
        this.FileLength = other.FileLength;
        this.BufferStart = other.BufferStart;
        this.BufferEnd = other.BufferEnd;
        this.FirstChar = other.FirstChar;
        this.SecondChar = other.SecondChar;
        this.Stream = other.Stream;
        this.LeftTree = other.LeftTree;
        this.RightTree = other.RightTree;
        this.Index = other.Index;
    }
} // internal sealed class WriteContext
