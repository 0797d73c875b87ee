using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using devDept.Eyeshot;

/// <summary>
/// Class defining a set of tools to detect the format of a file and convert from that format to the Eyeshot ShapeFile and ShapeSymbol classes.
/// </summary>
internal static class ShapeFileReader
{
	private static readonly string[] shapeFileFormatIDs = new string[] { "AutoCAD-86 shapes 1.0", "AutoCAD-86 unifont 1.0", "AutoCAD-86 bigfont 1.0" };
	/// <summary>
	/// Multiline mode lets the identifier sit on any line of the header, with only spaces around
	/// it.
	/// </summary>
	private static readonly Regex shapeFileFormatRegex = new Regex(@"(?m)^ *(" + String.Join("|", Array.ConvertAll(shapeFileFormatIDs, Regex.Escape)) + @") *(?=\r?$)");

	/// <summary>
	/// Attempt to create a ShapeFile object from a stream.
	/// </summary>
	/// <param name="fileName">Name of the file that will be created.</param>
	/// <param name="stream">Stream of the file to be loaded.</param>
	/// <returns>Returns the ShapeFile object, or null if the file cannot be loaded as a ShapeFile.</returns>
	public static ShapeFile ReadShapeFile(string fileName, Stream stream)
	{
		ShapeFile foundShapeFile = null;

		// Disposing this reader in the finally block also closes the caller's stream, on success,
		// on a null return and on an exception.
		BinaryReader binaryReader = new BinaryReader(stream);
		try
		{
			// Read Binary header records
			byte[] headerBytes = new byte[100];
			// A stream shorter than 100 bytes leaves the rest of the buffer as zeros, which the
			// regex never matches.
			binaryReader.Read(headerBytes, 0, 100);

			string header = Encoding.ASCII.GetString(headerBytes);

			MatchCollection matches = shapeFileFormatRegex.Matches(header);

			if (matches.Count == 0)
				return null;

			// The cast below maps by array position, so the order of shapeFileFormatIDs must match
			// the order of ShapeFileType.
			int formatIndex = Array.IndexOf(shapeFileFormatIDs, matches[0].Groups[1].Value);
			if (formatIndex < 0)
				return null;

			foundShapeFile = new ShapeFile(fileName)
			{
				ShapeFileType = (ShapeFileType)formatIndex
			};

			// The offset comes from the match length alone, so this assumes the identifier starts
			// at byte 0.
			stream.Seek(matches[0].Length + 3, SeekOrigin.Begin);

			switch (foundShapeFile.ShapeFileType)
			{
				case ShapeFileType.Shape:

					ParseShape(stream, binaryReader, foundShapeFile);

					break;

				case ShapeFileType.Unifont:

					ParseShx(stream, binaryReader, foundShapeFile);

					break;

				case ShapeFileType.BigFont:

					throw new NotSupportedException($"{nameof(ShapeFileType.BigFont)} isn't supported.");
			}
		}
		finally
		{
			(binaryReader as IDisposable).Dispose();
		}

		return foundShapeFile;
	}
	/// <summary>
	/// Parse a SHP stream and fill in the ShapeFile object.
	/// </summary>
	private static void ParseShape(Stream stream, BinaryReader binaryReader, ShapeFile shapeFile)
	{
		// Two 16-bit header fields are skipped; only the shape count is kept.
		binaryReader.ReadUInt16();
		binaryReader.ReadUInt16();
		ushort shapesCount = binaryReader.ReadUInt16();

		List<ShapeSymbol> shapeSymbolsWithoutName = new List<ShapeSymbol>();

		// read records until we have found all the symbols listed in the code definition header
		for (int i = 0; i < shapesCount; i++)
		{
			// The first pass reads the whole directory of numbers and byte lengths; names and
			// geometry come in the second pass, in the same order.
			uint referenceNumber = binaryReader.ReadUInt16();
			int shapeLength = binaryReader.ReadUInt16();

			ShapeSymbol shapeSymbol = new ShapeSymbol(referenceNumber, shapeLength, shapeFile);

			shapeFile.Add(shapeSymbol);

			shapeSymbolsWithoutName.Add(shapeSymbol);
		}

		// the next thing in the shape file is a list of shape definitions
		foreach (ShapeSymbol shapeSymbol in shapeSymbolsWithoutName)
		{
			StringBuilder shapeSymbolName = new StringBuilder();
			// The name and its zero terminator count against the shape's stored length.
			long startIndex = stream.Position;
			int currentByte;
			do
			{
				currentByte = binaryReader.ReadByte();

				if (currentByte != 0)
					shapeSymbolName.Append((char)currentByte);

			} while (currentByte != 0);

			shapeSymbol.Name = shapeSymbolName.ToString();

			// For example, length 10 with name "AB" uses 3 bytes for the name, leaving 7 bytes of
			// commands.
			int shapeSymbolsComponentsStreamLength = (int)(shapeSymbol.LengthInStream - (stream.Position - startIndex));

			parseShapeSymbolComponents(stream, binaryReader, shapeSymbolsComponentsStreamLength, shapeSymbol, false);
		}
	}
	/// <summary>
	/// Parse a SHX stream and fill in the ShapeFile object.
	/// </summary>
	private static void ParseShx(Stream stream, BinaryReader binaryReader, ShapeFile shapeFile)
	{
		binaryReader.ReadUInt32();
		ushort additionalSizeOfHeader = binaryReader.ReadUInt16();

		// The header size includes the 6 bytes read after the skip, so 10 skips 4 bytes. Values
		// under 6, or ones that reach past the end, are rejected.
		if (additionalSizeOfHeader < 6 || stream.Position + additionalSizeOfHeader - 6 > stream.Length)
			throw new InvalidDataException("Invalid shape file header size.");

		stream.Seek(additionalSizeOfHeader - 6, SeekOrigin.Current);

		binaryReader.ReadByte();
		binaryReader.ReadByte();
		binaryReader.ReadByte();
		binaryReader.ReadByte();
		binaryReader.ReadByte();
		binaryReader.ReadByte();

		// the next thing in the shape file is a list of shape definitions
		while (stream.Position < stream.Length)
		{
			ushort referenceNumber = binaryReader.ReadUInt16();
			// The stored length includes the byte read next, so a stored 12 leaves 11 bytes of
			// commands.
			int shapeLength = binaryReader.ReadUInt16() - 1;

			binaryReader.ReadByte();

			ShapeSymbol shapeSymbol = new ShapeSymbol(referenceNumber, shapeLength, shapeFile);

			shapeFile.Add(shapeSymbol);

			parseShapeSymbolComponents(stream, binaryReader, shapeLength, shapeSymbol, true);
		}
	}
	/// <summary>
	/// Parse a binary stream and fill in the provided ShapeSymbol.
	/// </summary>
	private static void parseShapeSymbolComponents(Stream stream, BinaryReader binaryReader, int shapeSymbolsComponentsStreamLength, ShapeSymbol shapeSymbol, bool isFormatUnifont)
	{
		// Reading stops at this limit or at the end of the stream. A command whose parameters
		// cross the limit still reads them, and the caller continues from there.
		long endStreamPosition = stream.Position + shapeSymbolsComponentsStreamLength;

		while (stream.Position < stream.Length && stream.Position < endStreamPosition)
		{
			byte code = binaryReader.ReadByte();

			if (code >= 16)
			{
				// Low nibble is the length and high nibble the direction. For example, 0x4A gives
				// length 10 and octalcode 4.
				int length = code & 0x0F;
				int octalcode = code >> 4;

				ShapeSymbolRegularLine ssrl = new ShapeSymbolRegularLine(length, octalcode);

				shapeSymbol.Items.Add(ssrl);

				continue;
			}

			SymbolCommand specialCode = (SymbolCommand)code;

			switch (specialCode)
			{
				// Code 0 adds nothing, and the loop goes on until the limit.
				case SymbolCommand.EOF_or_IgnoreRestOfItem:
					break;

				case SymbolCommand.StopDrawing:
				case SymbolCommand.PenDown:
				case SymbolCommand.PenUp:
				case SymbolCommand.ReturnToOriginOfCharacter:
				case SymbolCommand.VerticalTextOnly:

					shapeSymbol.Items.Add(new ShapeSymbolComponent(specialCode));
					break;

				case SymbolCommand.DivideVectorLengths:
				case SymbolCommand.MultiplyVectorLengths:

					shapeSymbol.Items.Add(new ShapeSymbolComponentWithParams(specialCode, ReadSignedBytes(binaryReader, 1)));
					break;

				case SymbolCommand.SubshapeShape:
					// Unifont stores the subshape number as a big-endian 16-bit value; shape files
					// use one signed byte.
					if (isFormatUnifont)
					{
						byte[] tmp = binaryReader.ReadBytes(2); // the value is stored as big endian
						Array.Reverse(tmp);
						int val = BitConverter.ToUInt16(tmp, 0);
						shapeSymbol.Items.Add(new ShapeSymbolComponentWithParams(specialCode, new int[] { val }));
					}
					else
					{
						shapeSymbol.Items.Add(new ShapeSymbolComponentWithParams(specialCode, ReadSignedBytes(binaryReader, 1)));
					}
					break;

				case SymbolCommand.OctantArc:
				case SymbolCommand.FractionalArc:
					shapeSymbol.Items.Add(new ShapeSymbolComponentWithParams(specialCode, ReadSignedBytes(binaryReader, 2)));
					break;

				case SymbolCommand.BulgeArc:
					shapeSymbol.Items.Add(new ShapeSymbolComponentWithParams(specialCode, ReadSignedBytes(binaryReader, 3)));
					break;

				case SymbolCommand.FractionalArc2:
					shapeSymbol.Items.Add(new ShapeSymbolComponentWithParams(specialCode, ReadSignedBytes(binaryReader, 5)));
					break;

				case SymbolCommand.XY_Displacement:
					shapeSymbol.Items.Add(new ShapeSymbolComponentWithParams(specialCode, ReadShapeCodePairs(binaryReader, 2)));
					break;

				case SymbolCommand.MultipleOctantArcs:
					shapeSymbol.Items.Add(new ShapeSymbolComponentWithParams(specialCode, ReadShapeCodePairs(binaryReader, 3)));
					break;

				// An unknown code below 16 aborts reading the whole file.
				default:
					throw new NotSupportedException();
			}
		}
	}
	/// <summary>
	/// Simple utility method to read a predefined amount of bytes and convert them into ints.
	/// </summary>
	private static int[] ReadSignedBytes(BinaryReader binaryReader, int length)
	{
		int[] parms = new int[length];

		for (int j = 0; j < length; j++)
			parms[j] = binaryReader.ReadSByte();

		return parms;
	}
	/// <summary>
	/// Simple utility method to read a variable amount of bytes, with "double zero" (0, 0) marking the EOS, and convert them into ints.
	/// </summary>
	private static int[] ReadShapeCodePairs(BinaryReader binaryReader, int length)
	{
		// Each entry is the x,y pair plus length-2 extra signed bytes; the (0,0) terminator is not
		// stored. With length 3 the entries are x, y, bulge.
		List<int> parms = new List<int>();

		int j;
		sbyte x;
		sbyte y;
		bool endOfShapeCode;
		do
		{
			x = binaryReader.ReadSByte();
			y = binaryReader.ReadSByte();

			endOfShapeCode = x == 0 && y == 0;

			if (!endOfShapeCode)
			{
				parms.Add(x);
				parms.Add(y);

				for (j = 0; j < length - 2; j++)
					parms.Add(binaryReader.ReadSByte());
			}
		}
		while (!endOfShapeCode);

		return parms.ToArray();
	}
}
