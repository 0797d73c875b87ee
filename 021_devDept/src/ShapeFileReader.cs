using devDept.Eyeshot;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Color = System.Drawing.Color;
using Utility = devDept.Geometry.Utility;

internal static class ShapeFileReader
{
  private static readonly string[] headerNames = new string[]
  {
    StringResolver.Lookup(965897532),
    StringResolver.Lookup(965897481),
    StringResolver.Lookup(965897479)
  };

  private static readonly System.Text.RegularExpressions.Regex headerPattern = new System.Text.RegularExpressions.Regex(StringResolver.Lookup(965897493) + string.Join(StringResolver.Lookup(965897470), ShapeFileReader.headerNames) + StringResolver.Lookup(965897462));
  /// <summary>
  /// Identifies the file type from the first 100 bytes, read as ASCII text. It returns null when
  /// the header pattern does not match. Big-font files are rejected with NotSupportedException.
  /// </summary>
  public static ShapeFile Read(string fileName, Stream stream)
  {
    ShapeFile shapeFile = null;
    using (BinaryReader binaryReader = new BinaryReader(stream))
    {
      byte[] header = new byte[100];
      binaryReader.Read(header, 0, 100);
      string headerText = System.Text.Encoding.ASCII.GetString(header);
      System.Text.RegularExpressions.MatchCollection matchCollection = ShapeFileReader.headerPattern.Matches(headerText);
      if (matchCollection.Count == 0)
      {
        return null;
      }
      int typeIndex;
      // The matched group is looked up in headerNames, and its index becomes the ShapeFileType.
      // The enum values therefore have to follow the order of that array.
      for (typeIndex = 0; ShapeFileReader.headerNames[typeIndex] != matchCollection[0].Groups[1].Value; typeIndex++)
      {
      }
      shapeFile = new ShapeFile(fileName)
      {
        ShapeFileType = (ShapeFileType)((byte)typeIndex)
      };
      // Reading resumes 3 bytes past the matched header text. For example, a 20-character match
      // starts the body at offset 23.
      stream.Seek((long)(matchCollection[0].Length + 3), SeekOrigin.Begin);
      switch (shapeFile.ShapeFileType)
      {
        case ShapeFileType.Unifont:
          ShapeFileReader.ReadUnifont(stream, binaryReader, shapeFile);
          break;
        case ShapeFileType.Shape:
          ShapeFileReader.ReadShapes(stream, binaryReader, shapeFile);
          break;
        case ShapeFileType.BigFont:
          {
            throw new NotSupportedException(StringResolver.Lookup(965897413));
          }
      }
    }
    return shapeFile;
  }
  /// <summary>
  /// The file holds a table of (index, length) pairs followed by the symbol bodies in the same
  /// order. The table has to be read in full first, because each body is sized from its table
  /// entry.
  /// </summary>
  private static void ReadShapes(Stream stream, BinaryReader reader, ShapeFile shapeFile)
  {
    // These two 16-bit fields come before the symbol count and are skipped.
    reader.ReadUInt16();
    reader.ReadUInt16();
    ushort symbolCount = reader.ReadUInt16();
    List<ShapeSymbol> dictionary = new List<ShapeSymbol>();
    ushort symbolLength;
    for (int i = 0; i < (int)symbolCount; i++)
    {
      ushort index = reader.ReadUInt16();
      symbolLength = reader.ReadUInt16();
      ShapeSymbol item = new ShapeSymbol((uint)index, (int)symbolLength, shapeFile);
      shapeFile.Add(item);
      dictionary.Add(item);
    }
    foreach (ShapeSymbol current in dictionary)
    {
      StringBuilder stringBuilder = new StringBuilder();
      long position = stream.Position;
      int value;
      do
      {
        value = reader.ReadByte();
        if (value != 0)
        {
          stringBuilder.Append((char)value);
        }
      }
      while (value != 0);
      current.Name = stringBuilder.ToString();
      // The body length is the table length minus the bytes the name took, including its
      // terminator. For example, a length of 10 with the name "AB\0" leaves 7 bytes of items.
      int length = (int)((long)current.LengthInStream - (stream.Position - position));
      ShapeFileReader.ReadSymbolItems(stream, reader, length, current);
    }
  }
  /// <summary>
  /// Skips the font header and then reads records of index, length and one extra byte until the end
  /// of the stream. Each stored length counts that extra byte, which is why 1 is taken off.
  /// </summary>
  private static void ReadUnifont(Stream stream, BinaryReader reader, ShapeFile shapeFile)
  {
    reader.ReadUInt32();
    ushort length = reader.ReadUInt16();
    // The header length includes the 6 bytes already read, made up of a 32-bit value and a 16-bit
    // length. Only the rest is skipped.
    stream.Seek((long)(length - 6), SeekOrigin.Current);
    reader.ReadByte();
    reader.ReadByte();
    reader.ReadByte();
    reader.ReadByte();
    reader.ReadByte();
    reader.ReadByte();
    while (stream.Position < stream.Length)
    {
      ushort index = reader.ReadUInt16();
      int symbolLength = (int)(reader.ReadUInt16() - 1);
      reader.ReadByte();
      ShapeSymbol item = new ShapeSymbol((uint)index, symbolLength, shapeFile);
      shapeFile.Add(item);
      ShapeFileReader.ReadSymbolItems(stream, reader, symbolLength, item);
    }
  }
  /// <summary>
  /// Reads at most length bytes and also stops at the end of the stream. End codes are read and
  /// dropped, so a symbol may hold more than one end code without ending early.
  /// </summary>
  private static void ReadSymbolItems(Stream stream, BinaryReader reader, int length, ShapeSymbol symbol)
  {
    long end = stream.Position + (long)length;
    while (stream.Position < stream.Length && stream.Position < end)
    {
      byte value = reader.ReadByte();
      // A byte above 15 packs a vector, with the length in the high nibble and the direction in
      // the low nibble. For example, 0x24 is length 2 in direction 4.
      if (value > 15)
      {
        symbol.Items.Add(new ShapeSymbolRegularLine(value & 15, value >> 4));
      }
      else
      {
        ShapeCommand command = (ShapeCommand)value;
        switch (command)
        {
          case ShapeCommand.End:
            break;
          case ShapeCommand.PenDown:
          case ShapeCommand.PenUp:
          case ShapeCommand.PushLocation:
          case ShapeCommand.PopLocation:
          case ShapeCommand.VerticalOnly:
            symbol.Items.Add(new ShapeSymbolComponent(command));
            break;
          case ShapeCommand.DivideLength:
          case ShapeCommand.MultiplyLength:
          case ShapeCommand.Subshape:
            // Each command reads a fixed number of signed parameter bytes: 1, 2, 3 or 5 depending
            // on the command.
            symbol.Items.Add(new ShapeSymbolComponentWithParams(command, ShapeFileReader.ReadSignedBytes(reader, 1)));
            break;
          case ShapeCommand.Displacement:
          case ShapeCommand.OctantArc:
            symbol.Items.Add(new ShapeSymbolComponentWithParams(command, ShapeFileReader.ReadSignedBytes(reader, 2)));
            break;
          case ShapeCommand.BulgeArc:
            symbol.Items.Add(new ShapeSymbolComponentWithParams(command, ShapeFileReader.ReadSignedBytes(reader, 3)));
            break;
          case ShapeCommand.FractionalArc:
            symbol.Items.Add(new ShapeSymbolComponentWithParams(command, ShapeFileReader.ReadSignedBytes(reader, 5)));
            break;
          case ShapeCommand.MultipleDisplacements:
            symbol.Items.Add(new ShapeSymbolComponentWithParams(command, ShapeFileReader.ReadPairedValues(reader, 2)));
            break;
          case ShapeCommand.MultipleBulgeArcs:
            symbol.Items.Add(new ShapeSymbolComponentWithParams(command, ShapeFileReader.ReadPairedValues(reader, 3)));
            break;
          default:
            // Any other command code below 16 aborts reading the whole file.
            throw new NotSupportedException();
        }
      }
    }
  }
  private static int[] ReadSignedBytes(BinaryReader reader, int count)
  {
    int[] array = new int[count];
    for (int i = 0; i < count; i++)
    {
      array[i] = (int)reader.ReadSByte();
    }
    return array;
  }
  /// <summary>
  /// Reads groups of groupSize signed bytes until a group begins with the pair (0, 0). That
  /// terminating pair is consumed but not stored. For a group size of 3, only the first two bytes
  /// are tested before the third is read.
  /// </summary>
  private static int[] ReadPairedValues(BinaryReader reader, int groupSize)
  {
    List<int> list = new List<int>();
    bool flag;
    do
    {
      sbyte item = reader.ReadSByte();
      sbyte item2 = reader.ReadSByte();
      flag = (item == 0 && item2 == 0);
      if (!flag)
      {
        list.Add((int)item);
        list.Add((int)item2);
        for (int i = 0; i < groupSize - 2; i++)
        {
          list.Add((int)reader.ReadSByte());
        }
      }
    }
    while (!flag);
    return list.ToArray();
  }
}
