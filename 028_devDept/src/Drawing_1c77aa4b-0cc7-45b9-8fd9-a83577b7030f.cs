/*
 * Holds several small types used when reading and writing drawing data. SerializedRecord carries a
 * fixed set of header numbers plus a payload, a pointer list and a text string, and writes them to
 * a stream in one fixed order. NameTokenParser reads a name that starts with '/' from a byte
 * reader and turns it into a Binding key. LineParseState is a mutable cursor record for parsing.
 * UnitSentinel is a single-instance key, and ProductLicenseValidator picks a result name from the
 * document's host kind before handing off to its base validation.
 */
using ZaltaVex.Licensing.v5;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml;

/// <summary>
/// Immutable after construction: every field is assigned once in the constructor and only read
/// afterwards. Write emits no counts or lengths for the payload, pointers or text, so whoever reads
/// the stream back must learn those sizes some other way.
/// </summary>
internal class SerializedRecord : INamedSource, IStreamWriter
{
	private readonly CanvasSurface canvas;
	private readonly ushort typeCode;
	private readonly short sizeCode;
	private readonly ushort layerIndex;
	private readonly ushort colorIndex;
	private readonly ushort lineFontIndex;
	private readonly short weight;
	private readonly short transformIndex;
	private readonly short labelLevel;
	private readonly short statusCode;
	private readonly short formNumber;
	private readonly short lineWeightNumber;
	private readonly short depthCode;
	private readonly short blankStatus;
	private readonly short subordinateStatus;
	private readonly short useFlag;
	private readonly short hierarchy;
	private readonly IReadOnlyList<byte> payload;
	private readonly IReadOnlyList<uint> pointers;
	private readonly string text;
	private readonly ushort sequenceNumber;
	private readonly ushort parameterLineCount;
	private readonly ushort lastSequence;

	public SerializedRecord(CanvasSurface canvas, ushort typeCode, short sizeCode, ushort layerIndex, ushort colorIndex, ushort lineFontIndex, short weight, short transformIndex, short labelLevel, short statusCode, short formNumber, short lineWeightNumber, short depthCode, short blankStatus, short subordinateStatus, short useFlag, short hierarchy, IReadOnlyList<byte> payload, IReadOnlyList<uint> pointers, string text, ushort sequenceNumber, ushort parameterLineCount, ushort lastSequence)
	{
		this.canvas = canvas;
		this.typeCode = typeCode;
		this.sizeCode = sizeCode;
		this.layerIndex = layerIndex;
		this.colorIndex = colorIndex;
		this.lineFontIndex = lineFontIndex;
		this.weight = weight;
		this.transformIndex = transformIndex;
		this.labelLevel = labelLevel;
		this.statusCode = statusCode;
		this.formNumber = formNumber;
		this.lineWeightNumber = lineWeightNumber;
		this.depthCode = depthCode;
		this.blankStatus = blankStatus;
		this.subordinateStatus = subordinateStatus;
		this.useFlag = useFlag;
		this.hierarchy = hierarchy;
		this.payload = payload;
		this.pointers = pointers;
		this.text = text;
		this.sequenceNumber = sequenceNumber;
		this.parameterLineCount = parameterLineCount;
		this.lastSequence = lastSequence;
	}

	/// <summary>
	/// The title is the same resolved string for every record, whatever its contents.
	/// </summary>
	public string GetTitle()
	{
		return StringResolver.GetString(-436569357);
	}

	public CanvasSurface GetCanvas()
	{
		return canvas;
	}

	public ushort TypeCode()
	{
		return typeCode;
	}

	public short SizeCode()
	{
		return sizeCode;
	}

	public ushort LayerIndex()
	{
		return layerIndex;
	}

	public ushort ColorIndex()
	{
		return colorIndex;
	}

	public ushort LineFontIndex()
	{
		return lineFontIndex;
	}

	public short Weight()
	{
		return weight;
	}

	public short TransformIndex()
	{
		return transformIndex;
	}

	public short LabelLevel()
	{
		return labelLevel;
	}

	public short StatusCode()
	{
		return statusCode;
	}

	public short FormNumber()
	{
		return formNumber;
	}

	public short LineWeightNumber()
	{
		return lineWeightNumber;
	}

	public short DepthCode()
	{
		return depthCode;
	}

	public short BlankStatus()
	{
		return blankStatus;
	}

	public short SubordinateStatus()
	{
		return subordinateStatus;
	}

	public short UseFlag()
	{
		return useFlag;
	}

	public short Hierarchy()
	{
		return hierarchy;
	}

	public IReadOnlyList<byte> Payload()
	{
		return payload;
	}

	public IReadOnlyList<uint> Pointers()
	{
		return pointers;
	}

	public string Text()
	{
		return text;
	}

	public ushort SequenceNumber()
	{
		return sequenceNumber;
	}

	public ushort ParameterLineCount()
	{
		return parameterLineCount;
	}

	public ushort LastSequence()
	{
		return lastSequence;
	}

	/// <summary>
	/// The order is fixed: sixteen header values, then the raw payload, then each pointer, then the
	/// text, then three trailing values. A reader must consume them in exactly this order, so any
	/// new field has to go at a matching position on both sides.
	/// </summary>
	public virtual void Write(System.IO.Stream stream)
	{
		BinaryIO.WriteUInt16(stream, TypeCode());
		BinaryIO.WriteInt16(stream, SizeCode());
		BinaryIO.WriteUInt16(stream, LayerIndex());
		BinaryIO.WriteUInt16(stream, ColorIndex());
		BinaryIO.WriteInt16(stream, LineFontIndex());
		BinaryIO.WriteInt16(stream, Weight());
		BinaryIO.WriteInt16(stream, TransformIndex());
		BinaryIO.WriteInt16(stream, LabelLevel());
		BinaryIO.WriteInt16(stream, StatusCode());
		BinaryIO.WriteInt16(stream, FormNumber());
		BinaryIO.WriteInt16(stream, LineWeightNumber());
		BinaryIO.WriteInt16(stream, DepthCode());
		BinaryIO.WriteInt16(stream, BlankStatus());
		BinaryIO.WriteInt16(stream, SubordinateStatus());
		BinaryIO.WriteInt16(stream, UseFlag());
		BinaryIO.WriteInt16(stream, Hierarchy());
		// The payload is copied to an array and written in full; the count comes from the same
		// list, so it matches the array length.
		stream.Write(Enumerable.ToArray(Payload()), 0, Payload().Count);
		for (int i = 0; i < Pointers().Count; i++)
		{
			BinaryIO.WriteUInt32(stream, Pointers()[i]);
		}
		// Write the text one byte per character.
		for (int i = 0; i < Text().Length; i++)
			stream.WriteByte((byte)Text()[i]);
		BinaryIO.WriteUInt16(stream, SequenceNumber());
		BinaryIO.WriteUInt16(stream, ParameterLineCount());
		BinaryIO.WriteUInt16(stream, LastSequence());
	}
}

/// <summary>
/// Only one instance can exist because the constructor is private. Instance hands out that shared
/// object.
/// </summary>
internal sealed class UnitSentinel : IKey, IEquatable<IKey>
{
	private UnitSentinel() { }

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static readonly UnitSentinel instance = new UnitSentinel();

	public static UnitSentinel Instance()
	{
		return instance;
	}

	/// <summary>
	/// Returns true for the shared instance or for any other UnitSentinel. A null argument gives
	/// false, because the 'is' test fails on null.
	/// </summary>
	public bool Equals(IKey other)
	{
		if (ReferenceEquals(this, other))
		{
			return true;
		}

		return other is UnitSentinel;
	}
}

/// <summary>
/// IsFinished always reports true, since the flag is fixed at construction.
/// </summary>
internal sealed class NameTokenParser : IRecordStep
{
	private readonly bool finished = true;

	public NameTokenParser() { }

	public bool IsFinished()
	{
		return finished;
	}

	/// <summary>
	/// If the first byte is not '/', it returns false with a null key, so a caller can try another
	/// step. Otherwise it always returns true. It collects bytes until ReadFlag reports false or a
	/// delimiter appears: whitespace, '{', '&lt;', '/', '[' or '('. The delimiter is not added to
	/// the name.
	/// </summary>
	public bool TryRead(byte first, IByteStreamReader reader, out IKey key)
	{
		key = null;

		if (first != '/')
		{
			return false;
		}

		var builder = new StringBuilder();

		while (reader.ReadFlag())
		{
			if (CharClass.IsWhiteSpace(reader.ReadByte()) || reader.ReadByte() == '{' || reader.ReadByte() == '<' || reader.ReadByte() == '/' || reader.ReadByte() == '[' || reader.ReadByte() == '(')
			{
				break;
			}

			builder.Append((char)reader.ReadByte());
		}

		key = Binding.FromName(builder.ToString());
		return true;
	}
}

/// <summary>
/// LastToken and LastSeparator start at -1, while the other counters start at 0. Current stays null
/// until a parser assigns it.
/// </summary>
internal sealed class LineParseState
{
	public int Position;
	public int LineNumber;
	public int LastToken;
	public int LastSeparator;
	public int Depth;
	public int Flags;
	public long Offset;
	public ParseNode Current;

	public LineParseState()
	{
		Position = 0;
		Flags = 0;
		LineNumber = 0;
		Depth = 0;
		LastToken = -1;
		LastSeparator = -1;
		Offset = 0L;
	}
}

/// <summary>
/// Validate stores a name chosen from the document's host kind, then returns whatever the base
/// validation decides. LastResultText reports that stored name.
/// </summary>
internal sealed class ProductLicenseValidator : dje_z7DJFA8JM6375MDG55RQGB4V7XYSA_ejd
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static readonly List<string> supportedNames;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string resultName;

	static ProductLicenseValidator()
	{
		supportedNames = new List<string>();
		supportedNames.Add(StringResolver.GetString(-436491619));
		supportedNames.Add(StringResolver.GetString(-436491593));
		supportedNames.Add(StringResolver.GetString(-436491695));
		supportedNames.Add(StringResolver.GetString(-436491681));
		supportedNames.Add(StringResolver.GetString(-436491659));
	}

	public ProductLicenseValidator() { }

	public override string Title()
	{
		return StringFormatter.Format(StringResolver.GetString(-436491669), Array.Empty<object>());
	}

	public override string Description()
	{
		return StringResolver.GetString(-436491725);
	}

	/// <summary>
	/// Before the first Validate call, resultName is null, so this falls back to the first
	/// supported name.
	/// </summary>
	public override string LastResultText()
	{
		return resultName ?? StringResolver.GetString(-436491619);
	}

	public override IList<string> Features()
	{
		return supportedNames;
	}

	public override ValidationResult Validate(Document document)
	{
		resultName = ResolveName(document);
		return base.Validate(document);
	}

	/// <summary>
	/// The primary-host test runs first, so a document that is both primary and secondary gets the
	/// fifth name. A document that is neither gets the first name, and one that is secondary only
	/// gets the second.
	/// </summary>
	private static string ResolveName(Document document)
	{
		if (document.IsPrimaryHost())
		{
			return StringResolver.GetString(-436491659);
		}

		if (!document.IsSecondaryHost())
		{
			return StringResolver.GetString(-436491619);
		}

		return StringResolver.GetString(-436491593);
	}

	/// <summary>
	/// Writes no extra XML and reports success.
	/// </summary>
	protected override bool WriteExtras(XmlWriter xmlWriter, XmlWriteContext context)
	{
		return true;
	}

	/// <summary>
	/// Skips the current element instead of reading any content from it.
	/// </summary>
	protected override bool ReadXml(XmlReader xmlReader)
	{
		return SkipElement(xmlReader);
	}

	public sealed class LicenseOptions
	{
		public LicenseOptions() { }
	}
}
