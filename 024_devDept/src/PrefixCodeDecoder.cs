/*
 * Decodes variable-length prefix codes from a byte stream and returns the matched bytes packed
 * big-endian into an int. With no entries, it reads a fixed 4-byte block. Otherwise it reads at
 * least the shortest entry length and then grows one byte at a time until some entry matches. It
 * throws ParseException if no entry matches by the longest length. LookupValue maps a key through
 * segments indexed by width, then through the groups.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class PrefixCodeDecoder
{
	private readonly TaggedText _source;
	private readonly int _capacity;
	private readonly string _name;
	private readonly string _label;
	private readonly IReadOnlyDictionary<int, string> _names;
	private readonly IReadOnlyList<CodeEntry> _entries;
	private readonly IReadOnlyList<CodeGroup> _groups;
	private readonly IReadOnlyDictionary<int, CodeSegmentInfo> _byKey;
	private readonly CodeKind _kind;
	private readonly bool _fixedLength;
	private readonly int _maxLength;
	/// <summary>
	/// Stays 4 only when there are no entries; otherwise the constructor replaces it with the
	/// shortest entry length.
	/// </summary>
	private readonly int _minLength = 4;

	public PrefixCodeDecoder(TaggedText source, int capacity, int kind, string name, string label, IReadOnlyDictionary<int, string> names, IReadOnlyList<CodeEntry> entries, IReadOnlyList<CodeGroup> groups, IReadOnlyList<CodeSegmentInfo> segments)
	{
		if (segments == null)
			throw new ArgumentNullException(nameof(segments));

		_source = source;
		_capacity = capacity;
		_kind = (CodeKind)kind;
		_name = name;
		_label = label;
		_names = names ?? throw new ArgumentNullException(nameof(names));
		_entries = entries ?? throw new ArgumentNullException(nameof(entries));
		_groups = groups ?? throw new ArgumentNullException(nameof(groups));

		// With entries present, the accepted code lengths run from the shortest to the longest
		// entry sequence.
		if (Entries.Count > 0)
		{
			_maxLength = Entries.Max(entry => entry.GetSequenceLength());
			_minLength = Entries.Min(entry => entry.GetSequenceLength());
		}
		else
		{
			_fixedLength = true;
		}

		Dictionary<int, CodeSegmentInfo> byKey = new Dictionary<int, CodeSegmentInfo>();
		// Segments are indexed by their width, so a later segment with the same width replaces an
		// earlier one.
		foreach (CodeSegmentInfo segment in segments)
			byKey[segment.Width()] = segment;
		_byKey = byKey;
	}

	public TaggedText GetSource()
	{
		return _source;
	}

	public int GetCapacity()
	{
		return _capacity;
	}

	public string GetName()
	{
		return _name;
	}

	[AllowNull]
	public string Label
	{
		get
		{
			return _label;
		}
	}

	[NonLocalized]
	public IReadOnlyDictionary<int, string> Names
	{
		get
		{
			return _names;
		}
	}

	[NonLocalized]
	public IReadOnlyList<CodeEntry> Entries
	{
		get
		{
			return _entries;
		}
	}

	[NonLocalized]
	public IReadOnlyList<CodeGroup> Groups
	{
		get
		{
			return _groups;
		}
	}

	[NonLocalized]
	public IReadOnlyDictionary<int, CodeSegmentInfo> ByKey
	{
		get
		{
			return _byKey;
		}
	}

	public CodeKind GetKind()
	{
		return _kind;
	}

	public bool HasEntries()
	{
		return ByKey.Count > 0 || Groups.Count > 0;
	}

	public bool HasNames()
	{
		return Names.Count > 0;
	}

	public bool TryGetName(int key, out string name)
	{
		return Names.TryGetValue(key, out name);
	}

	/// <summary>
	/// A segment match wins over the groups, which are tried in list order with the first success
	/// returned. The fallback 0 cannot be told apart from a mapped value of 0.
	/// </summary>
	public int LookupValue(int key)
	{
		CodeSegmentInfo segment;
		if (ByKey.TryGetValue(key, out segment))
			return segment.Height();

		foreach (CodeGroup group in Groups)
		{
			int value;
			if (group.TryMap(key, out value))
				return value;
		}

		return 0;
	}

	public override string ToString()
	{
		return GetName();
	}

	public int Decode(IByteStream2 stream)
	{
		if (_fixedLength)
		{
			byte[] block = new byte[_minLength];
			stream.ReadBlock(block, null);
			return ToInt(block, _minLength);
		}

		byte[] buffer = new byte[_maxLength];
		buffer[0] = stream.ReadByte();
		// Fills the first _minLength bytes, stopping early if CanSeek reports true. Each read
		// after the first throws when the stream cannot be read.
		for (int i = 1; i < _minLength; i++)
		{
			if (stream.CanSeek())
				break;
			buffer[i] = ReadNext(stream);
		}

		// Tests the candidate at each length from _minLength to _maxLength and returns at the
		// first length any entry matches. With lengths 2 to 3, two bytes are tested first, then a
		// third byte is read and all three are tested.
		for (int i = _minLength - 1; i < _maxLength; i++)
		{
			int length = i + 1;
			foreach (CodeEntry entry in Entries)
			{
				if (entry.IsMatch(buffer, length))
					return ToInt(buffer, length);
			}

			if (length < _maxLength)
				buffer[length] = ReadNext(stream);
		}

		throw new ParseException(string.Format("No code matched between {0} and {1} bytes.", _minLength, _maxLength));
	}

	private static byte ReadNext(IByteStream2 stream)
	{
		if (!stream.CanRead())
			throw new InvalidOperationException("Unexpected end of data, length " + stream.GetLength().ToString());
		return stream.ReadByte();
	}

	/// <summary>
	/// Packs bytes big-endian, so 0x12, 0x34 give 0x1234 = 4660. Past 4 bytes, the earliest bytes
	/// shift out of the int.
	/// </summary>
	internal static int ToInt(IReadOnlyList<byte> buffer, int length)
	{
		int value = 0;
		for (int i = 0; i < length; i++)
		{
			value <<= 8;
			value |= buffer[i] & 255;
		}
		return value;
	}
}
