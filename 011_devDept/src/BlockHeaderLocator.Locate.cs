/*
 * Resolves a source object to the block-header record it belongs to. Each LocateBlockHeader
 * overload reads an object from the source's channel through ReadObject and looks up the object
 * that its primary link points at. If that object is not a block header, it makes exactly one
 * fallback lookup, chosen by the link kind. IsValidIdentifier is a separate character check on
 * names.
 */
using System;

internal sealed partial class BlockHeaderLocator
{
	public static RecordBlock LocateBlockHeader(Keyframe source)
	{
		int error = 0;
		DwgObject entry = ReadObject(source.GetChannel(), ref error);
		// A read error, a missing object or nonzero flags each end the lookup with null rather
		// than an exception.
		if (error != 0 || entry == null || entry.Flags != 0)
		{
			return null;
		}
		FontFile owner = entry.Owner;
		Frame2 frame = entry.Entries.Link.Primary;
		DwgObject candidate = ObjectFactory.FindObject(owner, frame);
		int attempts = 0;
		// The loop body runs at most twice: the attempts counter lets one fallback through, and a
		// second miss returns null.
		while (candidate == null || candidate.FixedType != ObjectType.DWG_TYPE_BLOCK_HEADER)
		{
			if (attempts != 0)
			{
				return null;
			}
			// Kind 2 falls back to the owner's model-space record and kind 1 to its paper-space
			// record; any other kind has no fallback.
			if (entry.Entries.Link.Kind == 2)
			{
				attempts++;
				candidate = ObjectFactory.FindObject(owner, owner.VerticalData.ModelSpaceRecord);
				continue;
			}
			if (entry.Entries.Link.Kind != 1)
			{
				return null;
			}
			attempts++;
			candidate = ObjectFactory.FindObject(owner, owner.VerticalData.PaperSpaceRecord);
		}
		return candidate.Entries.Records.Entries.BlockHeader;
	}

	public static RecordBlock LocateBlockHeader(CharPair source)
	{
		int error = 0;
		DwgObject entry = ReadObject(source.GetChannel(), ref error);
		if (error != 0 || entry == null || entry.Flags != 0)
		{
			return null;
		}
		FontFile owner = entry.Owner;
		Frame2 frame = entry.Entries.Link.Primary;
		DwgObject candidate = ObjectFactory.FindObject(owner, frame);
		int attempts = 0;
		while (candidate == null || candidate.FixedType != ObjectType.DWG_TYPE_BLOCK_HEADER)
		{
			if (attempts != 0)
			{
				return null;
			}
			if (entry.Entries.Link.Kind == 2)
			{
				attempts++;
				candidate = ObjectFactory.FindObject(owner, owner.VerticalData.ModelSpaceRecord);
				continue;
			}
			if (entry.Entries.Link.Kind != 1)
			{
				return null;
			}
			attempts++;
			candidate = ObjectFactory.FindObject(owner, owner.VerticalData.PaperSpaceRecord);
		}
		return candidate.Entries.Records.Entries.BlockHeader;
	}

	public static DwgObject ReadObject(ChannelData data, ref int error)
	{
		return ResolveEntry(data, ref error);
	}

	public static void StoreChunk(ref DwgObject entry, uint index, Frame2[] frames)
	{
		Helpers.ProcessSeqendEntity(entry, index, frames);
	}

	/// <summary>
	/// Accepts at most 256 characters, none lowercase, each a '$', '_', '-', letter or digit; e.g.
	/// "LAYER_1" passes while "Layer1" and "A B" fail.
	/// </summary>
	public static bool IsValidIdentifier(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return false;
		}
		if (name.Contains(' ') || name.Contains('!') || name.Length > 256)
		{
			return false;
		}
		if (name.Length == 0)
		{
			return false;
		}
		string text = name;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (char.IsLower(c))
			{
				return false;
			}
			switch (c)
			{
			case '$':
			case '_':
				continue;
			}
			if (c != '-' && !char.IsLetterOrDigit(c))
			{
				return false;
			}
		}
		return true;
	}
}
