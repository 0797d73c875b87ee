/*
 * Reads a compiled shape or font file into a ShapeFile of ShapeSymbol entries. Load checks the
 * ASCII header against the three type names, maps the matched name to ShapeFileType by its
 * position, then hands the stream to ReadShapes or ReadUnifont. Both read symbol headers and pass
 * each symbol's byte budget to ReadSymbolItems, which decodes one-byte vectors and commands with
 * their signed operands. The BinaryReader and the stream share one position, so a seek on the
 * stream moves the reader too.
 */
using devDept.Eyeshot;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

internal static class ShapeFileReader
{
    private static readonly string[] ShapeFileTypeNames = new string[] { "shapes", "unifont", "bigfont" };
    /// <summary>
    /// The header must open the text, and the captured group is the type name. A name added here
    /// also needs a ShapeFileType value at the same position.
    /// </summary>
    private static readonly Regex HeaderRegex = new Regex(@"^AutoCAD-86 (" + string.Join("|", ShapeFileTypeNames) + @") 1\.0");

    public static ShapeFile Load(string name, Stream stream)
    {
        ShapeFile file = null;
        using (BinaryReader reader = new BinaryReader(stream))
        {
            int typeIndex;
            MatchCollection matches;
            byte[] buffer = new byte[100];
            // Only the first 100 bytes are tested; a shorter stream leaves the rest of the buffer
            // zero, and a stream without the header yields null.
            reader.Read(buffer, 0, 100);
            matches = HeaderRegex.Matches(Encoding.ASCII.GetString(buffer));
            if (matches.Count == 0)
            {
                return null;
            }
            for (typeIndex = 0; ShapeFileTypeNames[typeIndex] != matches[0].Groups[1].Value; typeIndex++)
            {
            }
            // The index becomes the enum value directly, so the array order and the ShapeFileType
            // values must agree.
            file = new ShapeFile(name) { ShapeFileType = (ShapeFileType)((byte)typeIndex) };
            // Reading restarts three bytes past the end of the matched header text.
            stream.Seek((long)(matches[0].Length + 3), SeekOrigin.Begin);
            switch (file.ShapeFileType)
            {
                case ShapeFileType.Unifont:
                    ReadUnifont(stream, reader, file);
                    break;

                case ShapeFileType.Shape:
                    ReadShapes(stream, reader, file);
                    break;

                case ShapeFileType.BigFont:
                    throw new NotSupportedException("BigFontFile compiled shapes are not handled. The file can be saved again in Autodesk AutoCAD using the Save As option.");
            }
        }
        return file;
    }

    private static void ReadShapes(Stream stream, BinaryReader reader, ShapeFile file)
    {
        List<ShapeSymbol> list;
        // Two 16-bit values are skipped, and the third is the symbol count. The count is followed
        // by a table of number and length pairs that comes before all symbol bodies.
        reader.ReadUInt16();
        reader.ReadUInt16();
        ushort symbolCount = reader.ReadUInt16();
        list = new List<ShapeSymbol>();
        for (int i = 0; i < symbolCount; i++)
        {
            ushort number = reader.ReadUInt16();
            ushort length = reader.ReadUInt16();
            ShapeSymbol item = new ShapeSymbol(number, length, file);
            file.Add(item);
            list.Add(item);
        }
        foreach (ShapeSymbol symbol in list)
        {
            int character;
            StringBuilder builder = new StringBuilder();
            long position = stream.Position;
            do
            {
                character = reader.ReadByte();
                if (character != 0)
                {
                    builder.Append((char)character);
                }
            }
            while (character != 0);
            symbol.Name = builder.ToString();
            // The name and its zero terminator count toward the symbol's stored length. With
            // LengthInStream 20 and name A, two bytes are used and 18 remain for drawing items.
            int remaining = (int)(symbol.LengthInStream - (stream.Position - position));
            ReadSymbolItems(stream, reader, remaining, symbol, false);
        }
    }

    private static void ReadUnifont(Stream stream, BinaryReader reader, ShapeFile file)
    {
        // After a 32-bit value and the header length, the rest of the header is skipped by seeking
        // headerLength minus 6 from the current position. Six more single bytes are then
        // discarded.
        reader.ReadUInt32();
        ushort headerLength = reader.ReadUInt16();
        stream.Seek((long)(headerLength - 6), SeekOrigin.Current);
        reader.ReadByte();
        reader.ReadByte();
        reader.ReadByte();
        reader.ReadByte();
        reader.ReadByte();
        reader.ReadByte();
        while (stream.Position < stream.Length)
        {
            ushort number = reader.ReadUInt16();
            // The stored length is reduced by one to match the single byte skipped before the
            // items, and symbols are read until the stream ends.
            int length = reader.ReadUInt16() - 1;
            reader.ReadByte();
            ShapeSymbol item = new ShapeSymbol(number, length, file);
            file.Add(item);
            ReadSymbolItems(stream, reader, length, item, true);
        }
    }

    private static void ReadSymbolItems(Stream stream, BinaryReader reader, int length, ShapeSymbol symbol, bool isUnifont)
    {
        long end = stream.Position + length;
        // Decoding stops at the byte budget or the stream end, checked only before each code, so a
        // command's operands may run past end.
        while ((stream.Position < stream.Length) && (stream.Position < end))
        {
            byte code = reader.ReadByte();
            if (code > 15)
            {
                // A code above 15 is a single vector packed in one byte; code 0x2A gives 10 from
                // its low four bits and 2 from its high four bits.
                symbol.Items.Add(new ShapeSymbolRegularLine(code & 15, code >> 4));
            }
            else
            {
                switch (((ShapeCommand)code))
                {
                    case ShapeCommand.EndOfShape:
                        break;

                    case ShapeCommand.PenDown:
                    case ShapeCommand.PenUp:
                    case ShapeCommand.PushCurrentLocationOntoStack:
                    case ShapeCommand.PopCurrentLocationFromStack:
                    case ShapeCommand.ProcessNextCommandOnlyIfVerticalText:
                        symbol.Items.Add(new ShapeSymbolComponent((ShapeCommand)code));
                        break;

                    case ShapeCommand.DivideVectorLengths:
                    case ShapeCommand.MultiplyVectorLengths:
                        symbol.Items.Add(new ShapeSymbolComponentWithParams((ShapeCommand)code, ReadSignedBytes(reader, 1)));
                        break;

                    case ShapeCommand.DrawSubshapeNumberGiven:
                        if (!isUnifont)
                        {
                            symbol.Items.Add(new ShapeSymbolComponentWithParams((ShapeCommand)code, ReadSignedBytes(reader, 1)));
                        }
                        else
                        {
                            // In unifont files the subshape number is two bytes, reversed before
                            // BitConverter, so on a little-endian host the first byte is the high
                            // one: bytes 01 02 give 258.
                            byte[] buffer = reader.ReadBytes(2);
                            Array.Reverse(buffer);
                            int item = BitConverter.ToUInt16(buffer, 0);
                            symbol.Items.Add(new ShapeSymbolComponentWithParams((ShapeCommand)code, new int[] { item }));
                        }
                        break;

                    case ShapeCommand.XYDisplacement:
                    case ShapeCommand.OctantArc:
                        symbol.Items.Add(new ShapeSymbolComponentWithParams((ShapeCommand)code, ReadSignedBytes(reader, 2)));
                        break;

                    case ShapeCommand.ArcDefinedByXYDisplacementAndBulge:
                        symbol.Items.Add(new ShapeSymbolComponentWithParams((ShapeCommand)code, ReadSignedBytes(reader, 3)));
                        break;

                    case ShapeCommand.FractionalArc:
                        symbol.Items.Add(new ShapeSymbolComponentWithParams((ShapeCommand)code, ReadSignedBytes(reader, 5)));
                        break;

                    case ShapeCommand.MultipleXYDisplacements:
                        symbol.Items.Add(new ShapeSymbolComponentWithParams((ShapeCommand)code, ReadSignedByteGroups(reader, 2)));
                        break;

                    case ShapeCommand.MultipleBulgeSpecifiedArcs:
                        symbol.Items.Add(new ShapeSymbolComponentWithParams((ShapeCommand)code, ReadSignedByteGroups(reader, 3)));
                        break;

                    default:
                        // Any other command code throws NotSupportedException, which ends the
                        // whole Load.
                        throw new NotSupportedException();
                }
            }
        }
    }

    private static int[] ReadSignedBytes(BinaryReader reader, int count)
    {
        int[] values = new int[count];
        for (int i = 0; i < count; i++)
        {
            values[i] = reader.ReadSByte();
        }
        return values;
    }

    private static int[] ReadSignedByteGroups(BinaryReader reader, int groupSize)
    {
        List<int> list = new List<int>();
        sbyte x;
        sbyte y;
        bool finished;
        do
        {
            x = reader.ReadSByte();
            y = reader.ReadSByte();
            // A 0,0 pair ends the list and is not stored. Every other pair is followed by
            // groupSize minus 2 extra bytes, so with groupSize 3 the bytes 2 3 1 0 0 give [2, 3,
            // 1].
            finished = (x == 0) && (y == 0);
            if (!finished)
            {
                list.Add((int)x);
                list.Add((int)y);
                for (int i = 0; i < (groupSize - 2); i++)
                {
                    list.Add((int)reader.ReadSByte());
                }
            }
        }
        while (!finished);
        return list.ToArray();
    }
}
