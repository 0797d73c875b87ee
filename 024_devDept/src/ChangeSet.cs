/*
 * Bundles one change record: a ChangeSource, a target DocumentInfo, a list of Extent ranges and a
 * map from PageKey to long offsets. The constructor throws ArgumentNullException for a null
 * offsets map, target or entries list, while the source is stored even when null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class ChangeSet
{
	private readonly Dictionary<PageKey, long> offsets;
	private readonly ChangeSource source;
	private readonly DocumentInfo target;
	private readonly IReadOnlyList<ChangeSet.Extent> entries;

	internal ChangeSet(ChangeSource source, IReadOnlyDictionary<PageKey, long> offsets, DocumentInfo target, IReadOnlyList<ChangeSet.Extent> entries)
	{
		if (offsets == null)
		{
			throw new ArgumentNullException(StringTable.GetString(873920188));
		}
		this.source = source;
		this.target = target ?? throw new ArgumentNullException(StringTable.GetString(873920171));
		this.entries = entries ?? throw new ArgumentNullException(StringTable.GetString(873920150));

		// The offsets are copied entry by entry into a new dictionary, so later changes to the
		// caller's map do not show through Offsets; the entries list is kept as passed, not
		// copied.
		Dictionary<PageKey, long> copy = new Dictionary<PageKey, long>();
		foreach (KeyValuePair<PageKey, long> pair in offsets)
		{
			copy[pair.Key] = pair.Value;
		}
		this.offsets = copy;
	}

	[NonLocalized]
	public IReadOnlyDictionary<PageKey, long> Offsets
	{
		get
		{
			return offsets;
		}
	}

	public ChangeSource GetSource()
	{
		return source;
	}

	[NonLocalized]
	public DocumentInfo Target
	{
		get
		{
			return target;
		}
	}

	[NonLocalized]
	public IReadOnlyList<ChangeSet.Extent> Entries
	{
		get
		{
			return entries;
		}
	}

	/// <summary>
	/// A start position with an optional end; ToString adds end text only when End has a value and
	/// uses an empty string otherwise.
	/// </summary>
	public struct Extent
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly long start;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly Nullable<long> end;

		public Extent(long start, Nullable<long> end)
		{
			this.start = start;
			this.end = end;
		}

		public readonly long Start()
		{
			return start;
		}

		public readonly Nullable<long> End()
		{
			return end;
		}

		public override string ToString()
		{
			Nullable<long> endValue = End();
			string endText = endValue.HasValue ? string.Format(StringTable.GetString(873920068), End()) : string.Empty;
			return string.Format(StringTable.GetString(873920179), Start(), endText);
		}
	}
}
