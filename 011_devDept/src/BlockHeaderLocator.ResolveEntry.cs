/*
 * Maps a source object to the RecordEntry that its identifying number selects in a FontFile's
 * Records table, and builds new FontFile instances. Each ResolveEntry overload reaches the
 * FontFile and an index through a different path, then runs the same checks: it rejects a missing
 * header, an index above the header's Checksum, or a CharMap version above 30. On success status
 * is 0 and the record is returned. On failure status is 1 and the result is null. A successful
 * lookup may also record the first header version seen into a static field shared by every
 * overload.
 */
using System;
using System.Security;
using System.Security.Cryptography;
internal sealed partial class BlockHeaderLocator
{
	// Methods
	public BlockHeaderLocator() {}

	// Fields
	private static FormatVersion cachedState = FormatVersion.R_INVALID;
	private static int defaultLevel = DefaultValues.Level;

	// Methods
	public static RecordEntry ResolveEntry(ChannelData entry, ref int status)
	{
		if (entry != null)
		{
			FontFile header = entry.Header;
			// The bound is inclusive, so an Identifier equal to Checksum is accepted. Headers
			// whose CharMap version casts above 30 are refused even when the index is in range.
			if (header == null || entry.Identifier > header.Checksum || (int)header.CharMap.Version > 30)
			{
				status = 1;
				return null;
			}
			else
			{
				// This index is not checked against the length of Records itself, only against
				// Checksum.
				RecordEntry record = header.Records[(int)entry.Identifier];
				status = 0;
				// The null test always passes here, because a null header already returned above.
				if (header != null && (int)cachedState == 0)
				{
					cachedState = header.CharMap.Version;
				}
				return record;
			}
		}
		else
		{
			status = 1;
			return null;
		}
	}

	/// <summary>
	/// Same logic, but the index comes from the chunk's Length rather than an Identifier.
	/// </summary>
	public static RecordEntry ResolveEntry(ChunkData entry, ref int status)
	{
		if (entry != null)
		{
			FontFile header = entry.Header;
			if (header == null || entry.Length > header.Checksum || (int)header.CharMap.Version > 30)
			{
				status = 1;
				return null;
			}
			else
			{
				RecordEntry record = header.Records[(int)entry.Length];
				status = 0;
				if (header != null && (int)cachedState == 0)
				{
					cachedState = header.CharMap.Version;
				}
				return record;
			}
		}
		else
		{
			status = 1;
			return null;
		}
	}

	/// <summary>
	/// GetKey() is called again for each use instead of being stored once. Each call must therefore
	/// keep returning the same object, or the checked index and the used index could differ.
	/// </summary>
	public static RecordEntry ResolveEntry(ICurveKeyAccessor entry, ref int status)
	{
		if (entry != null && entry.GetKey() != null)
		{
			FontFile header = entry.GetKey().Header;
			if (header == null || entry.GetKey().Identifier > header.Checksum || (int)header.CharMap.Version > 30)
			{
				status = 1;
				return null;
			}
			else
			{
				RecordEntry record = header.Records[(int)entry.GetKey().Identifier];
				status = 0;
				if (header != null && (int)cachedState == 0)
				{
					cachedState = header.CharMap.Version;
				}
				return record;
			}
		}
		else
		{
			status = 1;
			return null;
		}
	}

	public static RecordEntry ResolveEntry(ISurfaceKeyAccessor entry, ref int status)
	{
		if (entry != null && entry.GetHandle() != null)
		{
			FontFile header = entry.GetHandle().Header;
			if (header == null || entry.GetHandle().Identifier > header.Checksum || (int)header.CharMap.Version > 30)
			{
				status = 1;
				return null;
			}
			else
			{
				RecordEntry record = header.Records[(int)entry.GetHandle().Identifier];
				status = 0;
				if (header != null && (int)cachedState == 0)
				{
					cachedState = header.CharMap.Version;
				}
				return record;
			}
		}
		else
		{
			status = 1;
			return null;
		}
	}

	/// <summary>
	/// The resource's key supplies the header and index. Only the key is null-checked, not the
	/// object GetResource returns.
	/// </summary>
	public static RecordEntry ResolveEntry(IResourceProvider entry, ref int status)
	{
		if (entry != null && entry.GetResource().GetKey() != null)
		{
			FontFile header = entry.GetResource().GetKey().Header;
			if (header == null || entry.GetResource().GetKey().Identifier > header.Checksum || (int)header.CharMap.Version > 30)
			{
				status = 1;
				return null;
			}
			else
			{
				RecordEntry record = header.Records[(int)entry.GetResource().GetKey().Identifier];
				status = 0;
				if (header != null && (int)cachedState == 0)
				{
					cachedState = header.CharMap.Version;
				}
				return record;
			}
		}
		else
		{
			status = 1;
			return null;
		}
	}

	public static RecordEntry ResolveEntry(Wrapper entry, ref int status)
	{
		if (entry != null && entry.GetHandle() != null)
		{
			FontFile header = entry.GetHandle().Header;
			if (header == null || entry.GetHandle().Identifier > header.Checksum || (int)header.CharMap.Version > 30)
			{
				status = 1;
				return null;
			}
			else
			{
				RecordEntry record = header.Records[(int)entry.GetHandle().Identifier];
				status = 0;
				if (header != null && (int)cachedState == 0)
				{
					cachedState = header.CharMap.Version;
				}
				return record;
			}
		}
		else
		{
			status = 1;
			return null;
		}
	}

	public static RecordEntry ResolveEntry(LayoutBlock entry, ref int status)
	{
		if (entry != null && entry.GetKey() != null)
		{
			FontFile header = entry.GetKey().Header;
			if (header == null || entry.GetKey().Identifier > header.Checksum || (int)header.CharMap.Version > 30)
			{
				status = 1;
				return null;
			}
			else
			{
				RecordEntry record = header.Records[(int)entry.GetKey().Identifier];
				status = 0;
				if (header != null && (int)cachedState == 0)
				{
					cachedState = header.CharMap.Version;
				}
				return record;
			}
		}
		else
		{
			status = 1;
			return null;
		}
	}

	/// <summary>
	/// The header and index come from the key of the entry's Owner.
	/// </summary>
	public static RecordEntry ResolveEntry(RecordBase entry, ref int status)
	{
		if (entry != null && entry.Owner.GetKey() != null)
		{
			FontFile header = entry.Owner.GetKey().Header;
			if (header == null || entry.Owner.GetKey().Identifier > header.Checksum || (int)header.CharMap.Version > 30)
			{
				status = 1;
				return null;
			}
			else
			{
				RecordEntry record = header.Records[(int)entry.Owner.GetKey().Identifier];
				status = 0;
				if (header != null && (int)cachedState == 0)
				{
					cachedState = header.CharMap.Version;
				}
				return record;
			}
		}
		else
		{
			status = 1;
			return null;
		}
	}

	/// <summary>
	/// Returns a new FontFile with the given version and height, or null if initialization reports
	/// a nonzero result.
	/// </summary>
	public static FontFile CreateEntry(FormatVersion version, int mode, int height)
	{
		FontFile file = new FontFile();
		file.CharMap.Version = version;
		file.Height = height;
		// Because file is passed by ref, InitializeFile may replace it. The object returned is
		// whatever file refers to after the call.
		if (InitializeFile(ref file, mode) != 0)
		{
			return null;
		}
		else
		{
			return file;
		}
	}
}
