/*
 * Moves a font file's fixed-layout metrics header between a stream context and a MetricsHeader,
 * one field after another in a single fixed order. ReadState and ReadStateByRef fill file.Metrics,
 * the first from PrimitiveReader return values and the second through ref-taking ServiceResolver
 * helpers. WriteState and WriteStateBoxed emit a given header through Emitter and BlockEncoder
 * respectively. All four share the same version gates: the three index fields change width at
 * Release2013, Word7 and Word8 exist only from Release2004, and ExtraWords only from Version2018.
 * A change to the field order or to a gate has to be made in all four alike, since the fields are
 * taken one after another with no offsets.
 */
using System;
using System.Linq;


/// <summary>
/// Holds no instance state; apart from the delegate cached in ConverterCache, each public method
/// works only on the context and header or file it is given.
/// </summary>
internal sealed class RecordSerializer
{
	/// <summary>
	/// Replaces each field of file.Metrics with values read in stream order, so file and
	/// file.Metrics must be non-null. Before Release2004, Word7 and Word8 are not read and keep
	/// their earlier values; before Version2018 ExtraWords likewise stays as it was.
	/// </summary>
	public static void ReadState(WriteContext context, FontFile file)
	{
		// With Release2000 or later and the feature flag on, seeds the version and reserved words
		// and copies code, index and range data from CharMap and VerticalData. The secondary code
		// and index take the primary values.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context) && FeatureFlags.IsEnabled())
		{
			file.Metrics.VersionWords = new uint[6] { 4u, 1381u, 0u, 0u, 2u, 1u };
			// The last reserved word packs 6 into the upper 16 bits and 2 into the lower: 6 *
			// 65536 + 2 = 393218.
			file.Metrics.ReservedWords = new uint[5] { 0u, 0u, 0u, 256u, 65536u * (ushort)6 + 2u };
			file.Metrics.Marker[0] = unchecked((char)255);
			file.Metrics.Marker[1] = unchecked((char)255);
			file.Metrics.Marker[2] = unchecked((char)255);
			file.Metrics.PrimaryCode = file.CharMap.PrimaryCode;
			file.Metrics.PrimaryIndex = file.CharMap.PrimaryIndex;
			file.Metrics.SecondaryCode = file.CharMap.PrimaryCode;
			file.Metrics.SecondaryIndex = file.CharMap.PrimaryIndex;
			file.Metrics.FirstRange = file.VerticalData.FirstRange;
			file.Metrics.SecondRange = file.VerticalData.SecondRange;
			// A null RangeTable gives a count of 0; otherwise its Count is taken as uint.
			file.Metrics.RangeCount = ((file.VerticalData.RangeTable == null) ? 0u : ((uint)file.VerticalData.RangeTable.Count));
		}
		// A fresh three-element buffer is allocated before the read, so whatever Marker held
		// before is discarded and ReadArray fills exactly three chars.
		file.Metrics.Marker = new char[3];
		ServiceResolver.ReadArray(context, file.Metrics.Marker, StringResources.GetString(922894083), 3);
		file.Metrics.PrimaryCode = PrimitiveReader.ReadUInt16(context);
		// At Release2013 or earlier the primary index is read as 32 bits and truncated to 16, so
		// any high bits are lost. Later versions keep the full 32-bit value.
		if (CodeTables.IsAtOrBelow(FormatVersion.Release2013, context))
		{
			file.Metrics.PrimaryIndex = (ushort)PrimitiveReader.ReadUInt32(context);
		}
		else
		{
			file.Metrics.PrimaryIndex = PrimitiveReader.ReadUInt32(context);
		}
		file.Metrics.HeaderWord = PrimitiveReader.ReadUInt32(context);
		// The 32-bit word is cast to int. In an unchecked context, values above int.MaxValue come
		// out negative: for example, 0xFFFFFFFF becomes -1.
		file.Metrics.Length = (int)PrimitiveReader.ReadUInt32(context);
		file.Metrics.LowBound = PrimitiveReader.ReadUInt16(context);
		file.Metrics.HighBound = PrimitiveReader.ReadUInt16(context);
		file.Metrics.Flags = PrimitiveReader.ReadUInt32(context);
		file.Metrics.StyleCode = PrimitiveReader.ReadUInt16(context);
		// StyleIndex is narrowed to 16 bits at Release2013 or earlier. Later versions keep the
		// full 32-bit value.
		if (CodeTables.IsAtOrBelow(FormatVersion.Release2013, context))
		{
			file.Metrics.StyleIndex = (ushort)PrimitiveReader.ReadUInt32(context);
		}
		else
		{
			file.Metrics.StyleIndex = PrimitiveReader.ReadUInt32(context);
		}
		file.Metrics.SecondaryCode = PrimitiveReader.ReadUInt16(context);
		if (CodeTables.IsAtOrBelow(FormatVersion.Release2013, context))
		{
			file.Metrics.SecondaryIndex = (ushort)PrimitiveReader.ReadUInt32(context);
		}
		else
		{
			file.Metrics.SecondaryIndex = PrimitiveReader.ReadUInt32(context);
		}
		// VersionWords (6) and ReservedWords (5) are read the same way as Marker, each into a new
		// array of the fixed length passed to ReadArray.
		file.Metrics.VersionWords = new uint[6];
		ServiceResolver.ReadArray(context, file.Metrics.VersionWords, StringResources.GetString(922893993), 6);
		file.Metrics.ReservedWords = new uint[5];
		ServiceResolver.ReadArray(context, file.Metrics.ReservedWords, StringResources.GetString(922893828), 5);
		// The two ranges are read before RangeCount and EntryCount. The writers emit them in that
		// same position.
		file.Metrics.FirstRange = PrimitiveReader.ReadRange(context);
		file.Metrics.SecondRange = PrimitiveReader.ReadRange(context);
		file.Metrics.RangeCount = PrimitiveReader.ReadUInt32(context);
		file.Metrics.EntryCount = PrimitiveReader.ReadUInt32(context);
		file.Metrics.Ascent = PrimitiveReader.ReadUInt16(context);
		file.Metrics.Descent = PrimitiveReader.ReadUInt16(context);
		file.Metrics.Word1 = PrimitiveReader.ReadUInt32(context);
		file.Metrics.Word2 = PrimitiveReader.ReadUInt32(context);
		file.Metrics.Word3 = PrimitiveReader.ReadUInt32(context);
		file.Metrics.Word4 = PrimitiveReader.ReadUInt32(context);
		file.Metrics.Word5 = PrimitiveReader.ReadUInt32(context);
		file.Metrics.Word6 = PrimitiveReader.ReadUInt32(context);
		// For example, a Release2004 context that is older than Version2018 reads Word1 through
		// Word8 and stops there, with no ExtraWords.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
		{
			file.Metrics.Word7 = PrimitiveReader.ReadUInt32(context);
			file.Metrics.Word8 = PrimitiveReader.ReadUInt32(context);
		}
		if (ServiceResolver.IsAtLeast(FormatVersion.Version2018, context))
		{
			// ExtraWords gets a new five-element array only when it is read, so on older versions
			// it may still be null after this method.
			file.Metrics.ExtraWords = new uint[5];
			ServiceResolver.ReadArray(context, file.Metrics.ExtraWords, StringResources.GetString(922893993), 5);
		}
	}

	/// <summary>
	/// Emits the header in the order ReadState reads it. A null Marker, VersionWords or
	/// ReservedWords is replaced on the header itself by a zero-filled array of the fixed length,
	/// so the caller's header is changed by the call. ExtraWords gets no such default.
	/// </summary>
	public static void WriteState(WriteContext context, FontFile file, FontFile.MetricsHeader header)
	{
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context) && FeatureFlags.IsEnabled())
		{
		}
		// A missing Marker is written as three NUL chars rather than failing.
		if (header.Marker == null)
		{
			header.Marker = new char[3];
			for (int iter = 0; iter <= 2; iter++)
			{
				header.Marker[iter] = '\0';
			}
		}
		// Boxes each char to object for EmitArray. The converter delegate is created from
		// Instance.BoxChar on the first call, stored in CharToObject, and reused on every later
		// call.
		object?[] array = ((header.Marker == null) ? null : Array.ConvertAll(header.Marker, ConverterCache.CharToObject ?? (ConverterCache.CharToObject = ConverterCache.Instance.BoxChar)));
		// The count of 3 matches the three-element array that ReadState reads back.
		Emitter.EmitArray(context, unchecked(array), StringResources.GetString(922891770), 3, 0);
		FeatureFlags.WriteShortField(StringResources.GetString(922891754), header.PrimaryCode, context, 0);
		if (CodeTables.IsAtOrBelow(FormatVersion.Release2013, context))
		{
			// Only the low 16 bits are emitted here. An index of 70000, for example, is written as
			// 70000 - 65536 = 4464.
			Emitter.EmitUInt16(StringResources.GetString(922891736), (ushort)header.PrimaryIndex, context, 0);
		}
		else
		{
			Emitter.EmitUInt32(StringResources.GetString(922891736), header.PrimaryIndex, context, 0);
		}
		Emitter.EmitUInt32(StringResources.GetString(922891716), header.HeaderWord, context, 0);
		// The int length is reinterpreted as uint, so -1 is written as 4294967295.
		Emitter.EmitUInt32(StringResources.GetString(922891701), (uint)header.Length, context, 0);
		Emitter.EmitUInt16(StringResources.GetString(922891687), header.LowBound, context, 0);
		Emitter.EmitUInt16(StringResources.GetString(922891670), header.HighBound, context, 0);
		Emitter.EmitUInt32(StringResources.GetString(922891653), header.Flags, context, 0);
		FeatureFlags.WriteShortField(StringResources.GetString(922891642), header.StyleCode, context, 0);
		if (CodeTables.IsAtOrBelow(FormatVersion.Release2013, context))
		{
			Emitter.EmitUInt16(StringResources.GetString(922891622), (ushort)header.StyleIndex, context, 0);
		}
		else
		{
			Emitter.EmitUInt32(StringResources.GetString(922891622), header.StyleIndex, context, 0);
		}
		FeatureFlags.WriteShortField(StringResources.GetString(922891600), header.SecondaryCode, context, 0);
		if (CodeTables.IsAtOrBelow(FormatVersion.Release2013, context))
		{
			Emitter.EmitUInt16(StringResources.GetString(922891580), (ushort)header.SecondaryIndex, context, 0);
		}
		else
		{
			Emitter.EmitUInt32(StringResources.GetString(922891580), header.SecondaryIndex, context, 0);
		}
		// A null VersionWords is written as six zeros, and the new array stays on the header.
		if (header.VersionWords == null)
		{
			header.VersionWords = new uint[6];
			for (int iter2 = 0; iter2 <= 5; iter2++)
			{
				header.VersionWords[iter2] = 0u;
			}
		}
		// The lambda boxes each uint so that EmitArray receives an object array.
		array = ((header.VersionWords == null) ? null : Array.ConvertAll<uint, object>(header.VersionWords, (uint f) => f));
		Emitter.EmitArray(context, unchecked(array), StringResources.GetString(922891558), 6, 0);
		// A null ReservedWords is written as five zeros, and the new array stays on the header.
		if (header.ReservedWords == null)
		{
			header.ReservedWords = new uint[5];
			for (int iter3 = 0; iter3 <= 4; iter3++)
			{
				header.ReservedWords[iter3] = 0u;
			}
		}
		array = ((header.ReservedWords == null) ? null : Array.ConvertAll<uint, object>(header.ReservedWords, (uint f) => f));
		Emitter.EmitArray(context, unchecked(array), StringResources.GetString(922891540), 5, 0);
		// The ranges and RangeCount go out in the same slots ReadState reads them from, between
		// ReservedWords and EntryCount.
		Emitter.EmitRange(context, StringResources.GetString(922891522), header.FirstRange, 0);
		Emitter.EmitRange(context, StringResources.GetString(922891507), header.SecondRange, 0);
		FeatureFlags.WriteUIntField(StringResources.GetString(922891492), header.RangeCount, context, 0);
		Emitter.EmitUInt32(StringResources.GetString(922891477), header.EntryCount, context, 0);
		Emitter.EmitUInt16(StringResources.GetString(922891460), header.Ascent, context, 0);
		Emitter.EmitUInt16(StringResources.GetString(922891447), header.Descent, context, 0);
		Emitter.EmitUInt32(StringResources.GetString(922891430), header.Word1, context, 0);
		Emitter.EmitUInt32(StringResources.GetString(922891417), header.Word2, context, 0);
		Emitter.EmitUInt32(StringResources.GetString(922891404), header.Word3, context, 0);
		Emitter.EmitUInt32(StringResources.GetString(922891391), header.Word4, context, 0);
		Emitter.EmitUInt32(StringResources.GetString(922891374), header.Word5, context, 0);
		Emitter.EmitUInt32(StringResources.GetString(922891361), header.Word6, context, 0);
		// Word7 and Word8 are emitted under the same Release2004 gate the readers use to read
		// them.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
		{
			Emitter.EmitUInt32(StringResources.GetString(922891348), header.Word7, context, 0);
			Emitter.EmitUInt32(StringResources.GetString(922891335), header.Word8, context, 0);
		}
		// At Version2018 or later, ExtraWords must be non-null, because Array.ConvertAll throws
		// ArgumentNullException on a null array.
		if (ServiceResolver.IsAtLeast(FormatVersion.Version2018, context))
		{
			array = Array.ConvertAll<uint, object>(header.ExtraWords, (uint f) => f);
			Emitter.EmitArray(context, unchecked(array), StringResources.GetString(922891322), 5, 0);
		}
	}

	/// <summary>
	/// Writes the same field sequence through BlockEncoder, turning each array into an object array
	/// with Cast&lt;object&gt;. It does not default null arrays the way WriteState does. Marker,
	/// VersionWords and ReservedWords must therefore be non-null, and ExtraWords too at Version2018
	/// or later, since Enumerable.Cast throws ArgumentNullException on null.
	/// </summary>
	public static void WriteStateBoxed(WriteContext context, FontFile.MetricsHeader header)
	{
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context) && FeatureFlags.IsEnabled())
		{
		}
		// Cast<object> on a char array boxes each char, so the three Marker entries reach the
		// encoder as objects.
		BlockEncoder.WriteObjectArrayForward(context, header.Marker.Cast<object>().ToArray(), StringResources.GetString(922894083), 3, 0);
		BlockEncoder.WriteObject(context, header.PrimaryCode, StringResources.GetString(922893993), 0);
		// At Release2013 or earlier, the index value is passed whole to WriteObjectCore, with no
		// narrowing cast at this point. Later versions go through WriteUInt32.
		if (CodeTables.IsAtOrBelow(FormatVersion.Release2013, context))
		{
			BlockEncoder.WriteObjectCore(context, header.PrimaryIndex, StringResources.GetString(922893993), 0);
		}
		else
		{
			BlockEncoder.WriteUInt32(context, header.PrimaryIndex, StringResources.GetString(922893828), 0);
		}
		BlockEncoder.WriteUInt32(context, header.HeaderWord, StringResources.GetString(922893828), 0);
		// As in WriteState, a negative Length is reinterpreted as uint. For example, -1 becomes
		// 4294967295.
		BlockEncoder.WriteUInt32(context, (uint)header.Length, StringResources.GetString(922893828), 0);
		BlockEncoder.WriteUInt16(context, header.LowBound, StringResources.GetString(922893993), 0);
		BlockEncoder.WriteUInt16(context, header.HighBound, StringResources.GetString(922893993), 0);
		BlockEncoder.WriteUInt32(context, header.Flags, StringResources.GetString(922893828), 0);
		BlockEncoder.WriteObject(context, header.StyleCode, StringResources.GetString(922893993), 0);
		if (CodeTables.IsAtOrBelow(FormatVersion.Release2013, context))
		{
			BlockEncoder.WriteObjectCore(context, header.StyleIndex, StringResources.GetString(922893993), 0);
		}
		else
		{
			BlockEncoder.WriteUInt32(context, header.StyleIndex, StringResources.GetString(922893828), 0);
		}
		BlockEncoder.WriteObject(context, header.SecondaryCode, StringResources.GetString(922893993), 0);
		if (CodeTables.IsAtOrBelow(FormatVersion.Release2013, context))
		{
			BlockEncoder.WriteObjectCore(context, header.SecondaryIndex, StringResources.GetString(922893993), 0);
		}
		else
		{
			BlockEncoder.WriteUInt32(context, header.SecondaryIndex, StringResources.GetString(922893828), 0);
		}
		// VersionWords and ReservedWords go out with the fixed counts 6 and 5, matching the array
		// lengths the readers allocate.
		BlockEncoder.WriteObjectArrayForward(context, header.VersionWords.Cast<object>().ToArray(), StringResources.GetString(922893993), 6, 0);
		BlockEncoder.WriteObjectArrayForward(context, header.ReservedWords.Cast<object>().ToArray(), StringResources.GetString(922893828), 5, 0);
		// The two ranges are written with WriteRangeAlt, which takes no name argument, unlike the
		// neighbouring fields.
		BlockEncoder.WriteRangeAlt(context, header.FirstRange, 0);
		BlockEncoder.WriteRangeAlt(context, header.SecondRange, 0);
		BlockEncoder.WriteObjectAlt(context, header.RangeCount, StringResources.GetString(922893828), 0);
		BlockEncoder.WriteUInt32(context, header.EntryCount, StringResources.GetString(922893828), 0);
		BlockEncoder.WriteUInt16(context, header.Ascent, StringResources.GetString(922893993), 0);
		BlockEncoder.WriteUInt16(context, header.Descent, StringResources.GetString(922893993), 0);
		BlockEncoder.WriteUInt32(context, header.Word1, StringResources.GetString(922893828), 0);
		BlockEncoder.WriteUInt32(context, header.Word2, StringResources.GetString(922893828), 0);
		BlockEncoder.WriteUInt32(context, header.Word3, StringResources.GetString(922893828), 0);
		BlockEncoder.WriteUInt32(context, header.Word4, StringResources.GetString(922893828), 0);
		BlockEncoder.WriteUInt32(context, header.Word5, StringResources.GetString(922893828), 0);
		BlockEncoder.WriteUInt32(context, header.Word6, StringResources.GetString(922893828), 0);
		// Word7 and Word8 are gated at Release2004, matching the other three methods.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
		{
			BlockEncoder.WriteUInt32(context, header.Word7, StringResources.GetString(922893828), 0);
			BlockEncoder.WriteUInt32(context, header.Word8, StringResources.GetString(922893828), 0);
		}
		if (ServiceResolver.IsAtLeast(FormatVersion.Version2018, context))
		{
			// All five ExtraWords entries are requested.
			BlockEncoder.WriteObjectArrayForward(context, header.ExtraWords.Cast<object>().ToArray(), StringResources.GetString(922893993), 5, 0);
		}
	}

	/// <summary>
	/// Reads a 16-bit value into value only when name equals the string stored under key 922893993.
	/// For any other name, nothing is consumed from the context and value keeps its old contents.
	/// The result widens to uint with zero high bits: 0xABCD becomes 43981.
	/// </summary>
	public static void ReadNamedUInt(WriteContext context, string name, ref uint value, int options)
	{
		if (name == StringResources.GetString(922893993))
		{
			value = PrimitiveReader.ReadUInt16(context);
		}
	}

	/// <summary>
	/// Fills file.Metrics in the same order as ReadState, but stores each value straight into its
	/// field through ref parameters. At Release2013 or earlier, the three index fields are read
	/// through ReadNamedUInt, which consumes a 16-bit value. Later versions read 32 bits.
	/// </summary>
	public static void ReadStateByRef(WriteContext context, FontFile file)
	{
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context) && FeatureFlags.IsEnabled())
		{
			file.Metrics.VersionWords = new uint[6] { 4u, 1381u, 0u, 0u, 2u, 1u };
			file.Metrics.ReservedWords = new uint[5] { 0u, 0u, 0u, 256u, 65536u * (ushort)6 + 2u };
			// Inside this branch Marker must already be non-null with at least three elements,
			// because the array is replaced only at the read below.
			ServiceResolver.Assign(ref file.Metrics.Marker[0], 255);
			ServiceResolver.Assign(ref file.Metrics.Marker[1], 119);
			ServiceResolver.Assign(ref file.Metrics.Marker[2], 1);
			ServiceResolver.Assign(ref file.Metrics.Length, -1);
			ServiceResolver.Assign(ref file.Metrics.PrimaryCode, file.Metrics.PrimaryCode);
			ServiceResolver.Assign(ref file.Metrics.PrimaryIndex, file.Metrics.PrimaryIndex);
			ServiceResolver.Assign(ref file.Metrics.SecondaryCode, file.Metrics.SecondaryCode);
			ServiceResolver.Assign(ref file.Metrics.SecondaryIndex, file.Metrics.SecondaryIndex);
			file.Metrics.FirstRange = file.VerticalData.FirstRange;
			file.Metrics.SecondRange = file.VerticalData.SecondRange;
			// As in ReadState, a null RangeTable gives a RangeCount of 0.
			file.Metrics.RangeCount = ((file.VerticalData.RangeTable == null) ? 0u : ((uint)file.VerticalData.RangeTable.Count));
		}
		// A new three-element Marker is allocated, so the seeded entries above do not survive into
		// the read.
		file.Metrics.Marker = new char[3];
		ServiceResolver.ReadArray(context, file.Metrics.Marker, StringResources.GetString(922894083), 3);
		ServiceResolver.ReadUShortTyped(context, ref file.Metrics.PrimaryCode, 0);
		if (CodeTables.IsAtOrBelow(FormatVersion.Release2013, context))
		{
			// The name passed here is the one ReadNamedUInt checks for, so the call always reads
			// 16 bits. A stored 0x0102, for example, yields PrimaryIndex 258.
			ReadNamedUInt(context, StringResources.GetString(922893993), ref file.Metrics.PrimaryIndex, 0);
		}
		else
		{
			ServiceResolver.ReadUInt32Direct(context, ref file.Metrics.PrimaryIndex, StringResources.GetString(922891736), 0);
		}
		ServiceResolver.ReadUInt32Checked(context, ref file.Metrics.HeaderWord, StringResources.GetString(922893828), 0);
		ServiceResolver.ReadInt32Direct(context, ref file.Metrics.Length, StringResources.GetString(922891308), 0);
		ServiceResolver.ReadUShortTyped(context, ref file.Metrics.LowBound, 0);
		ServiceResolver.ReadUShortTyped(context, ref file.Metrics.HighBound, 0);
		ServiceResolver.ReadUInt32Checked(context, ref file.Metrics.Flags, StringResources.GetString(922893828), 0);
		ServiceResolver.ReadUShortTyped(context, ref file.Metrics.StyleCode, 0);
		if (CodeTables.IsAtOrBelow(FormatVersion.Release2013, context))
		{
			ReadNamedUInt(context, StringResources.GetString(922893993), ref file.Metrics.StyleIndex, 0);
		}
		else
		{
			ServiceResolver.ReadUInt32Direct(context, ref file.Metrics.StyleIndex, StringResources.GetString(922891622), 0);
		}
		ServiceResolver.ReadUShortTyped(context, ref file.Metrics.SecondaryCode, 0);
		if (CodeTables.IsAtOrBelow(FormatVersion.Release2013, context))
		{
			ReadNamedUInt(context, StringResources.GetString(922893993), ref file.Metrics.SecondaryIndex, 0);
		}
		else
		{
			ServiceResolver.ReadUInt32Direct(context, ref file.Metrics.SecondaryIndex, StringResources.GetString(922891580), 0);
		}
		// The array fields are rebuilt at their fixed lengths before ReadArray fills them, exactly
		// as in ReadState.
		file.Metrics.VersionWords = new uint[6];
		ServiceResolver.ReadArray(context, file.Metrics.VersionWords, StringResources.GetString(922893993), 6);
		file.Metrics.ReservedWords = new uint[5];
		ServiceResolver.ReadArray(context, file.Metrics.ReservedWords, StringResources.GetString(922893828), 5);
		// The ranges are read by ref through ReadValueHolder, in the same slot ReadState reads
		// them with ReadRange.
		ServiceResolver.ReadValueHolder(context, ref file.Metrics.FirstRange, StringResources.GetString(922891522), 0);
		ServiceResolver.ReadValueHolder(context, ref file.Metrics.SecondRange, StringResources.GetString(922891507), 0);
		ServiceResolver.ReadUInt32Direct(context, ref file.Metrics.RangeCount, StringResources.GetString(922891492), 0);
		ServiceResolver.ReadUInt32Checked(context, ref file.Metrics.EntryCount, StringResources.GetString(922893828), 0);
		ServiceResolver.ReadUShortTyped(context, ref file.Metrics.Ascent, 0);
		ServiceResolver.ReadUShortTyped(context, ref file.Metrics.Descent, 0);
		ServiceResolver.ReadUInt32Checked(context, ref file.Metrics.Word1, StringResources.GetString(922893828), 0);
		ServiceResolver.ReadUInt32Checked(context, ref file.Metrics.Word2, StringResources.GetString(922893828), 0);
		ServiceResolver.ReadUInt32Checked(context, ref file.Metrics.Word3, StringResources.GetString(922893828), 0);
		ServiceResolver.ReadUInt32Checked(context, ref file.Metrics.Word4, StringResources.GetString(922893828), 0);
		ServiceResolver.ReadUInt32Checked(context, ref file.Metrics.Word5, StringResources.GetString(922893828), 0);
		ServiceResolver.ReadUInt32Checked(context, ref file.Metrics.Word6, StringResources.GetString(922893828), 0);
		// Word7 and Word8 are read only from Release2004. On older versions they keep their
		// previous values.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
		{
			ServiceResolver.ReadUInt32Checked(context, ref file.Metrics.Word7, StringResources.GetString(922893828), 0);
			ServiceResolver.ReadUInt32Checked(context, ref file.Metrics.Word8, StringResources.GetString(922893828), 0);
		}
		// ExtraWords is allocated and read only from Version2018, matching the writers' gate.
		if (ServiceResolver.IsAtLeast(FormatVersion.Version2018, context))
		{
			file.Metrics.ExtraWords = new uint[5];
			ServiceResolver.ReadArray(context, file.Metrics.ExtraWords, StringResources.GetString(922893993), 5);
		}
	}

	/// <summary>
	/// Caches a Converter delegate in a static field so that WriteState builds the char-boxing
	/// converter once and reuses it. Instance is the object whose BoxChar method backs that
	/// delegate.
	/// </summary>
	[Serializable]
	private sealed class ConverterCache
	{
		/// <summary>
		/// Stays null until the first WriteState call stores a delegate to Instance.BoxChar here.
		/// </summary>
		public static Converter<char, object> CharToObject;

		public static Converter<uint, object> UIntToObjectA;

		public static Converter<uint, object> UIntToObjectB;

		public static Converter<uint, object> UIntToObjectC;

		/// <summary>
		/// The single instance whose BoxChar method is bound into CharToObject.
		/// </summary>
		public static readonly ConverterCache Instance = new ConverterCache();

		/// <summary>
		/// Returns the char boxed as object, so Array.ConvertAll produces the object array that
		/// EmitArray takes.
		/// </summary>
		internal object BoxChar(char value)
		{
			return value;
		}
	}
}
