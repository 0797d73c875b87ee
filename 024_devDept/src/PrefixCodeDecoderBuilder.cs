/*
 * Gathers the settings for a PrefixCodeDecoder through setters and add-methods, then passes them
 * all to its constructor in Build. Names are keyed by codes that ReadCode packs big-endian from
 * bytes into an int, and byte-form names are turned into text by DecodeName. Build replaces null
 * layer and segment lists with empty arrays. A non-null context must be set before Build, since
 * ResolveContext reads its text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal sealed class PrefixCodeDecoderBuilder
{
    private TaggedText context;
    private readonly OptionSet options = new OptionSet();
	private int mode;
	private string title;
	private string label;
	/// <summary>
	/// -1 is the value Build passes on when SetIndex is never called.
	/// </summary>
	private int index = -1;
	private IReadOnlyList<CodeEntry> layers;
	private IReadOnlyList<CodeSegmentInfo> segments;
    private List<CodeGroup> items = new List<CodeGroup>();
    private readonly Dictionary<int, string> names = new Dictionary<int, string>();

    public TaggedText GetContext()
    {
        return this.context;
    }

    public void SetContext(TaggedText value)
    {
        this.context = value;
    }

    public OptionSet GetOptions()
    {
        return this.options;
    }

	public int GetMode()
	{
		return this.mode;
	}

	public void SetMode(int value)
	{
		this.mode = value;
	}

	public string GetTitle()
	{
		return this.title;
	}

	public void SetTitle(string value)
	{
		this.title = value;
	}

	public string GetLabel()
	{
		return this.label;
	}

	public void SetLabel(string value)
	{
		this.label = value;
	}

	public int GetIndex()
	{
		return this.index;
	}

	public void SetIndex(int value)
	{
		this.index = value;
	}

	public IReadOnlyList<CodeEntry> GetLayers()
	{
		return this.layers;
	}

	public void SetLayers(IReadOnlyList<CodeEntry> value)
	{
		this.layers = value;
	}

	public IReadOnlyList<CodeSegmentInfo> GetSegments()
	{
		return this.segments;
	}

	public void SetSegments(IReadOnlyList<CodeSegmentInfo> value)
	{
		this.segments = value;
	}

	public IReadOnlyList<CodeGroup> GetItems()
	{
		return this.items;
	}

    public Dictionary<int, string> GetNames()
    {
        return this.names;
    }

    public void AddName(IReadOnlyList<byte> code, IReadOnlyList<byte> name)
	{
		this.AddName(code, DecodeName(name.ToArray()));
	}

    public void AddName(IReadOnlyList<byte> code, string name)
    {
        // The whole byte list forms the key, so {0x01, 0x02} gives 258. A later name for the same
        // key replaces the earlier one.
        int key = this.ReadCode(code, code.Count);
        this.GetNames()[key] = name;
    }

    public PrefixCodeDecoder Build()
    {
        return new PrefixCodeDecoder(this.ResolveContext(), this.GetIndex(), this.GetMode(), this.GetTitle(), this.GetLabel(), this.GetNames() ?? new Dictionary<int, string>(), this.GetLayers() ?? new CodeEntry[0], this.GetItems() ?? new CodeGroup[0], this.GetSegments() ?? Array.Empty<CodeSegmentInfo>());
    }

    private TaggedText ResolveContext()
    {
        // The context's own text takes priority. The options are used only when that text is null
        // and the options hold text, tag and index together. Otherwise the context is returned
        // unchanged.
        if (this.GetContext().GetText() != null)
        {
            return this.GetContext();
        }

        if (this.GetOptions().HasText() && this.GetOptions().HasTag() && this.GetOptions().HasIndex())
        {
            return new TaggedText(this.GetOptions().GetText(), this.GetOptions().GetTag(), this.GetOptions().GetIndex());
        }

        return this.GetContext();
    }

	/// <summary>
	/// When one side is null, the other list itself is returned, not a copy. A new list, holding
	/// first's items followed by second's, is built only when both are present.
	/// </summary>
	private static IReadOnlyList<T> Concat<T>(IReadOnlyList<T> first, IReadOnlyList<T> second)
	{
		if (first == null && second == null)
		{
			return new T[0];
		}

		if (first == null)
		{
			return second;
		}

		if (second == null)
		{
			return first;
		}

		var result = new List<T>(first);
		result.AddRange(second);
		return result;
	}


	private int ReadCode(IReadOnlyList<byte> bytes, int length)
	{
		int result = 0;
		for (int i = 0; i < length; i++)
		{
			result <<= 8;
			// Adding 256 and then taking mod 256 leaves each byte at its value in 0..255. Each
			// earlier byte moves left by 8 bits, so past four bytes the leading ones drop off the
			// int. With exactly four bytes, a first byte of 0x80 or more makes the key negative.
			result |= (bytes[i] + 256) % 256;
		}

		return result;
	}

	private static string DecodeName(byte[] bytes)
	{
		// A single byte goes to ByteEncoder. Any other length, including zero, is read as UTF-16
		// big-endian, so {0x00, 0x41} becomes "A".
		if (bytes.Length != 1)
		{
			var text = Encoding.BigEndianUnicode.GetString(bytes);
			return text;
		}

		return ByteEncoder.GetString(bytes);
	}

	public void AddItem(CodeGroup tag)
	{
		this.items.Add(tag);
	}
}
