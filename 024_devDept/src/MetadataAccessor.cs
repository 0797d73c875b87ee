/*
 * Wraps an optional PrefixCodeDecoder. Name lookups return false when no decoder is present, and
 * the constructor records once whether the decoder's name starts with a fixed string, ignoring
 * case.
 */
using System;
using System.Diagnostics.CodeAnalysis;

internal sealed class MetadataAccessor
{
	[AllowNull]
	private readonly PrefixCodeDecoder decoder;
	private readonly bool isPrefixMatch;

	public MetadataAccessor([AllowNull] PrefixCodeDecoder decoder)
	{
		this.decoder = decoder;
		if (HasReader())
		{
			// A null name counts as no match.
			isPrefixMatch = decoder.GetName()?.StartsWith(StringTable.lha(873970427), StringComparison.InvariantCultureIgnoreCase) ?? false;
		}
	}

	public bool HasReader()
	{
		return decoder != null;
	}

	public bool IsPrefixMatch()
	{
		return isPrefixMatch;
	}

	public bool TryGetName(int index, out string name)
	{
		name = null;
		if (!HasReader())
		{
			return false;
		}
		return decoder.TryGetName(index, out name);
	}

	/// <summary>
	/// Unlike TryGetName, this does not check for a decoder, so callers need HasReader to be true
	/// first.
	/// </summary>
	public int GetKeyIndex(IByteStream2 stream)
	{
		return decoder.Decode(stream);
	}
}
