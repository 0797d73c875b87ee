/*
 * Collects the pieces of a Symbol through setters and assembles them in Build. Strings are stored
 * under an integer key built from big-endian bytes. Entries accumulate through AddEntry in call
 * order. The TrackedState options are consulted by ResolveInfo when the stored info's hcn() is
 * null. Build substitutes empty collections for layers or tags that were never set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal sealed class ResultBuilder
{
	private nm info;

	private int depth;

	private string title;

	private string author;

	private IReadOnlyList<bre> layers;

	private IReadOnlyList<IntPair> tags;

	private readonly TrackedState options = new TrackedState();

	/// <summary>
	/// Build receives -1 when no index was set.
	/// </summary>
	private int selectedIndex = -1;

	private List<IntRangeMap> entries = new List<IntRangeMap>();

	private readonly Dictionary<int, string> strings = new Dictionary<int, string>();

	public nm GetInfo()
	{
		return info;
	}

	public void SetInfo(nm value)
	{
		info = value;
	}

	public TrackedState GetOptions()
	{
		return options;
	}

	public int GetDepth()
	{
		return depth;
	}

	public void SetDepth(int value)
	{
		depth = value;
	}

	public string GetTitle()
	{
		return title;
	}

	public void SetTitle(string value)
	{
		title = value;
	}

	public string GetAuthor()
	{
		return author;
	}

	public void SetAuthor(string value)
	{
		author = value;
	}

	public int GetSelectedIndex()
	{
		return selectedIndex;
	}

	public void SetSelectedIndex(int value)
	{
		selectedIndex = value;
	}

	public IReadOnlyList<bre> GetLayers()
	{
		return layers;
	}

	public void SetLayers(IReadOnlyList<bre> value)
	{
		layers = value;
	}

	public IReadOnlyList<IntPair> GetTags()
	{
		return tags;
	}

	public void SetTags(IReadOnlyList<IntPair> value)
	{
		tags = value;
	}

	public IReadOnlyList<IntRangeMap> GetEntries()
	{
		return entries;
	}

	public Dictionary<int, string> GetStrings()
	{
		return strings;
	}

	public void SetStringFromBytes(IReadOnlyList<byte> key, IReadOnlyList<byte> value)
	{
		// A single-byte value goes through ByteEncoder.GetString; longer values are decoded as
		// big-endian UTF-16.
		SetStringFromBytes(key, DecodeString(value.ToArray()));
	}

	public void SetStringFromBytes(IReadOnlyList<byte> key, string value)
	{
		// Every key byte takes part, so the key's length sets how many bytes form the index, and a
		// repeated key replaces the earlier string.
		int index = ReadBigEndian(key, key.Count);
		GetStrings()[index] = value;
	}

	public Symbol Build()
	{
		return new Symbol(ResolveInfo(), GetSelectedIndex(), GetDepth(), GetTitle(), GetAuthor(), GetStrings() ?? new Dictionary<int, string>(), GetLayers() ?? new bre[0], GetEntries() ?? new IntRangeMap[0], GetTags() ?? new IntPair[0]);
	}

	private nm ResolveInfo()
	{
		// The stored info is used whenever its hcn() is non-null. Otherwise a new one is built
		// only if name, path and count were all changed in options. If any of the three was not
		// changed, the stored info is returned as is.
		if (GetInfo().hcn() != null)
		{
			return GetInfo();
		}
		if (GetOptions().IsPathChanged() && GetOptions().IsNameChanged() && GetOptions().IsCountChanged())
		{
			return new nm(GetOptions().GetName(), GetOptions().GetPath(), GetOptions().GetCount());
		}
		return GetInfo();
	}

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
		List<T> list = new List<T>(first);
		list.AddRange(second);
		return list;
	}

	private int ReadBigEndian(IReadOnlyList<byte> bytes, int count)
	{
		int num = 0;
		for (int i = 0; i < count; i++)
		{
			num <<= 8;
			// Adding 256 and taking the remainder keeps each byte within 0-255. For bytes 0x01
			// 0x02 the loop gives 1, then 256 + 2 = 258. With more than four bytes, the earliest
			// bytes are shifted out of the int.
			num |= (bytes[i] + 256) % 256;
		}
		return num;
	}

	private static string DecodeString(byte[] bytes)
	{
		if (bytes.Length == 1)
		{
			return ByteEncoder.GetString(bytes);
		}
		return Encoding.BigEndianUnicode.GetString(bytes);
	}

	public void AddEntry(IntRangeMap entry)
	{
		entries.Add(entry);
	}
}
