/*
 * Resolves named native type layouts and their fields from static banks and a caller-supplied
 * cache, and writes values into objects through reflection. The TryResolveField overloads share
 * one path: argument checks, a header title match against the name, a cache lookup through
 * FindMatchingField, then an output copy for one specific field name only. GetTypeSize prefers the
 * cache, then the static layout table, and computes a size from field lengths when a stored size
 * is zero. The other helpers look up layouts, fields and fixed name buffers by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

internal sealed partial class NativeTypeResolver
{
	/// <summary>
	/// The argument checks run only when IsCheckEnabled returns false. A true result means the
	/// header matched and a field was found, even when fieldName is not the one that copies
	/// Children into frames.
	/// </summary>
	public static bool TryResolveField(LayoutBlock block, string name, string fieldName, ref Frame2[] frames, FieldLayout layout, Dictionary<string, CacheEntry> cache)
	{
		if (!IsCheckEnabled())
		{
			if (block == null || name == string.Empty || fieldName == string.Empty || frames == null)
				return false;
		}

		int position = 0;
		// A missing header is not a failure; only a header whose Title differs from name stops the
		// lookup.
		BlockHeader header = BlockHeaderLocator.ResolveEntry(block, ref position);
		if (header != null && TextUtilities.IsNotEqual(header.Title, name))
			return false;

		FieldLayout match = FindMatchingField(name, fieldName, cache);
		if (match == null)
			return false;

		if (layout != null)
			layout = match;

		if (fieldName == StringResources.GetString(922926743))
			frames = block.Children;

		return true;
	}

	/// <summary>
	/// Same path as the block overload, but the one recognised field name copies record.Data.Id
	/// into value; other names leave value unchanged.
	/// </summary>
	public static bool TryResolveField(RecordBase record, string name, string fieldName, ref uint value, FieldLayout layout, Dictionary<string, CacheEntry> cache)
	{
		if (!IsCheckEnabled())
		{
			if (record == null || name == string.Empty || fieldName == string.Empty)
				return false;
		}

		int position = 0;
		BlockHeader header = BlockHeaderLocator.ResolveEntry(record, ref position);
		if (header != null && TextUtilities.IsNotEqual(header.Title, name))
			return false;

		FieldLayout match = FindMatchingField(name, fieldName, cache);
		if (match == null)
			return false;

		if (layout != null)
			layout = match;

		if (fieldName == StringResources.GetString(922893196))
			value = record.Data.Id;

		return true;
	}

	/// <summary>
	/// The frames variant copies record.Data.Frames when fieldName matches its resource string;
	/// frames must be non-null to pass the argument checks.
	/// </summary>
	public static bool TryResolveField(RecordBase record, string name, string fieldName, ref Frame2[] frames, FieldLayout layout, Dictionary<string, CacheEntry> cache)
	{
		if (!IsCheckEnabled())
		{
			if (record == null || name == string.Empty || fieldName == string.Empty || frames == null)
				return false;
		}

		int position = 0;
		BlockHeader header = BlockHeaderLocator.ResolveEntry(record, ref position);
		if (header != null && TextUtilities.IsNotEqual(header.Title, name))
			return false;

		FieldLayout match = FindMatchingField(name, fieldName, cache);
		if (match == null)
			return false;

		if (layout != null)
			layout = match;

		if (fieldName == StringResources.GetString(922893140))
			frames = record.Data.Frames;

		return true;
	}

	/// <summary>
	/// EmptyRecord is cast to RecordBase so the same header locator serves it; otherwise this
	/// matches the RecordBase id overload.
	/// </summary>
	public static bool TryResolveField(EmptyRecord record, string name, string fieldName, ref uint value, FieldLayout layout, Dictionary<string, CacheEntry> cache)
	{
		if (!IsCheckEnabled())
		{
			if (record == null || name == string.Empty || fieldName == string.Empty)
				return false;
		}

		int position = 0;
		BlockHeader header = BlockHeaderLocator.ResolveEntry((RecordBase)record, ref position);
		if (header != null && TextUtilities.IsNotEqual(header.Title, name))
			return false;

		FieldLayout match = FindMatchingField(name, fieldName, cache);
		if (match == null)
			return false;

		if (layout != null)
			layout = match;

		if (fieldName == StringResources.GetString(922893196))
			value = record.Data.Id;

		return true;
	}

	public static bool TryResolveField(EmptyRecord record, string name, string fieldName, ref Frame2[] frames, FieldLayout layout, Dictionary<string, CacheEntry> cache)
	{
		if (!IsCheckEnabled())
		{
			if (record == null || name == string.Empty || fieldName == string.Empty || frames == null)
				return false;
		}

		int position = 0;
		BlockHeader header = BlockHeaderLocator.ResolveEntry((RecordBase)record, ref position);
		if (header != null && TextUtilities.IsNotEqual(header.Title, name))
			return false;

		FieldLayout match = FindMatchingField(name, fieldName, cache);
		if (match == null)
			return false;

		if (layout != null)
			layout = match;

		if (fieldName == StringResources.GetString(922893140))
			frames = record.Data.Frames;

		return true;
	}

	/// <summary>
	/// Order of resolution: a cache entry's non-zero Size, else the sum of its field lengths;
	/// without a cache entry, the static layout's Size, else the sum of its field lengths. Example:
	/// a cached entry with Size 0 and fields of Length 4, 2 and 8 gives 14. An unknown name ends at
	/// SumFieldSizes(null), which is 0.
	/// </summary>
	public static int GetTypeSize(string typeName, Dictionary<string, CacheEntry> cache)
	{
		if (!IsCheckEnabled())
		{
			if (typeName == string.Empty || typeName == null)
				return 0;
		}

		CacheEntry entry = FindCacheEntry(typeName, cache);
		if (entry != null)
		{
			if (entry.Size != 0)
				return entry.Size;

			return SumFieldSizes(entry.Fields);
		}

		int layoutSize = GetLayoutSize(typeName);
		if (layoutSize != 0)
			return layoutSize;

		return SumFieldSizes(GetFieldsOf(typeName));
	}

	public static int GetLayoutSize(string typeName)
	{
		TypeLayout layout = FindTypeLayout(typeName);
		return layout == null ? 0 : layout.Size;
	}

	public static CacheEntry FindCacheEntry(string typeName, Dictionary<string, CacheEntry> cache)
	{
		CacheEntry entry;
		// TryGetValue leaves entry null when the key is absent, so an unknown name yields null
		// rather than an exception.
		cache.TryGetValue(typeName, out entry);
		return entry;
	}

	public static bool IsExemptName(string name)
	{
		return ExemptNames.Contains(name);
	}

	public static int SumFieldSizes(FieldLayout[] fields)
	{
		if (fields == null)
			return 0;

		int total = 0;
		foreach (FieldLayout field in fields)
			total += field.Length;

		return total;
	}

	public static bool IsReservedName(string name)
	{
		return LabelNames.Contains(name);
	}

	public static bool SetFieldValue(FontFile font, ChunkData target, FieldLayout layout, Frame2 value, bool flag, string fieldName)
	{
		if (!IsCheckEnabled())
		{
			if (target == null || layout == null || value == null)
				return false;
		}

		// The format version comes from the font's character map and is 0 when no font is given.
		FormatVersion version = (FormatVersion)(font != null ? (int)font.CharMap.Version : 0);
		SetFieldValue(typeof(ChunkData).GetField(fieldName), target, layout, version, value, flag);
		return true;
	}

	public static bool SetFieldValue(FontFile font, object target, FieldLayout layout, object value, bool flag, string fieldName)
	{
		if (!IsCheckEnabled())
		{
			if (target == null || layout == null || value == null)
				return false;
		}

		Type targetType = target.GetType();
		FieldInfo field = targetType.GetField(fieldName);
		// When the runtime type has no public field of that name, FindFieldRecursive supplies the
		// field through ref and returns the object that holds it, which replaces target.
		if (field == null)
			target = ArgumentDecoder.FindFieldRecursive(target, targetType, fieldName, ref field, layout.DefaultValue);

		FormatVersion version = (FormatVersion)(font != null ? (int)font.CharMap.Version : 0);
		SetFieldValue(field, target, layout, version, value, flag);
		return true;
	}

	/// <summary>
	/// Only checks arguments, and only when IsCheckEnabled is false; values is not otherwise read
	/// or changed.
	/// </summary>
	public static bool ValidateArguments(object target, FieldLayout layout, ref ushort[] values)
	{
		if (!IsCheckEnabled())
		{
			if (target == null || layout == null || values.Length == 0)
				return false;
		}

		return true;
	}

	public static bool ValidateArguments(object target, FieldLayout layout, ref Vector33[] values)
	{
		if (!IsCheckEnabled())
		{
			if (target == null || layout == null || values.Length == 0)
				return false;
		}

		return true;
	}

	public static FieldLayout[] GetPrimaryLayouts()
	{
		return ItemBank80;
	}

	public static FieldLayout[] GetSecondaryLayouts()
	{
		return ItemBank81;
	}

	public static FieldLayout[] GetFieldsOf(string typeName)
	{
		TypeLayout layout = FindTypeLayout(typeName);
		return layout == null ? null : layout.Fields;
	}

	/// <summary>
	/// Returns the first field whose name matches fieldName, skipping unnamed fields. One exact
	/// combination of type name, requested field name and context is redirected to a differently
	/// named field, and fieldName is rewritten so the caller sees the name actually used.
	/// </summary>
	public static FieldLayout FindField(string typeName, ref string fieldName, string context, object owner)
	{
		FieldLayout[] fields = GetFieldsOf(typeName);
		if (fields != null && fields.Length != 0)
		{
			foreach (FieldLayout field in fields)
			{
				if (field.Name == null)
					continue;

				if (TextUtilities.IsEqual(field.Name, fieldName))
					return field;

				if (typeName == StringResources.GetString(922943315) &&
					fieldName == StringResources.GetString(922896368) &&
					context == StringResources.GetString(923223394) &&
					field.Name == StringResources.GetString(922970301))
				{
					fieldName = StringResources.GetString(922970301);
					return field;
				}
			}
		}

		return null;
	}

	public static FieldLayout FindField(string typeName, string fieldName, object owner)
	{
		FieldLayout[] fields = GetFieldsOf(typeName);
		if (fields != null && fields.Length != 0)
		{
			foreach (FieldLayout field in fields)
			{
				if (field.Name != null && TextUtilities.IsEqual(field.Name, fieldName))
					return field;
			}
		}

		return null;
	}

	public static TypeLayout FindTypeLayout(string typeName)
	{
		TypeLayout layout;
		// A dictionary keyed by Name is rebuilt from GroupBank on each call; ToDictionary throws
		// if two layouts share a Name.
		GroupBank.ToDictionary(item => item.Name).TryGetValue(typeName, out layout);
		return layout;
	}

	/// <summary>
	/// Tries six prefixes in order and strips the first one found, returning null when none
	/// matches; one prefix skips exactly four characters instead of its own length.
	/// </summary>
	public static char[] StripPointerSuffix(string typeName)
	{
		int length = TextUtilities.GetLength(typeName);
		int[] prefixIds = { 922969266, 922969248, 922969230, 922969219, 922969193, 922969167 };

		foreach (int prefixId in prefixIds)
		{
			string prefix = StringResources.GetString(prefixId);
			if (!TextUtilities.HasPrefix(typeName, prefix))
				continue;

			int skip = prefixId == 922969230 ? 4 : TextUtilities.GetLength(prefix);
			char[] buffer = TextUtilities.SkipChars(typeName, skip).ToCharArray();
			// A trailing '*' is overwritten with '\0' rather than removed, so the array keeps its
			// length. Example: for a 10-character name with skip 4, if 6 characters remain, index
			// 10 - 4 - 1 = 5 is their last slot.
			if (typeName[length - 1] == '*')
				buffer[length - skip - 1] = '\0';

			return buffer;
		}

		return null;
	}

	public static bool MatchesNameBuffer(string name, string candidate)
	{
		if (name == null)
			return false;

		FixedBuffer entry;
		BatchBank.ToDictionary(item => item.Name).TryGetValue(name, out entry);
		if (entry != null)
		{
			// The buffer is a zero-terminated list of at most eight characters; candidate matches
			// when it equals one of them as a one-character string. Example: buffer 'a', 'b', '\0'
			// gives true for "b" and false for "c" at the terminator.
			for (int i = 0; i < 8; i++)
			{
				if (entry.Buffer[i] == 0)
					return false;

				if (TextUtilities.IsEqual(candidate, entry.Buffer[i].ToString()))
					return true;
			}
		}

		return false;
	}

	public sealed class CacheEntry
	{
		public string EntryName;
		public ObjectType Descriptor;
		public FieldLayout[] Fields;
		/// <summary>
		/// Zero means no stored size, and GetTypeSize then sums Fields instead.
		/// </summary>
		public int Size;
	}

	public sealed class FixedBuffer
	{
		public string Name;
		public char[] Buffer = new char[8];
	}

	public sealed class TypeLayout
	{
		public string Name;
		public int Flags;
		public string Signature;
		public FieldLayout[] Fields;
		public int Size;
	}

	public sealed class FieldLayout
	{
		public string Name;
		public string TypeName;
		public ushort Length;
		public string DefaultValue;
		public ushort Offset;
		public ushort Alignment;
		public ushort Flags;
		public short Index;
	}
}
