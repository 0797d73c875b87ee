/*
 * Reads a font file's name table from a context and writes it back out. The table holds a format
 * value, a string array read according to that format, and a counted list of records. Each record
 * has four strings and five numeric fields. Read fills the given table in place through ref
 * parameters, and Write emits the same fields in the same order. Both return 0.
 */
using devDept.Geometry;

/// <summary>
/// Contains methods to serialize data to native file format.
/// </summary>
internal sealed class FontTableSerializer {

	#region Constructors

	public FontTableSerializer() {
	}

	#endregion

	#region Static Methods

	/// <summary>
	/// Fields are read in a fixed sequence: format, strings, count, then each record's fields. This
	/// sequence mirrors Write's emit order, so reordering either method breaks round-tripping.
	/// </summary>
	public static int Read(WriteContext context, FontFile fontFile, ObjectRecord settings, FontFile.NameTable table) {
		ServiceResolver.ReadUInt32Checked(context, ref table.Format, StringResources.GetString(922893828), 0);
		ServiceResolver.ReadStringArray(context, settings, ref table.Strings, StringResources.GetString(922927634), table.Format, 0);
		ServiceResolver.ReadUInt32Checked(context, ref table.Count, StringResources.GetString(922893828), 0);
		// Above 0xffff the records come from ReadAjrArray. Otherwise a fresh array of Count null
		// entries is made, so a Count of 3 gives three nulls that the loop below fills.
		if ( table.Count > 0xffff ) {
			ServiceResolver.ReadAjrArray(ref table.Count, ref table.Records, (int)CodeTables.RecordSize118, context, settings);
		}
		else {
			table.Records = new RecordInfo[table.Count];
		}
		for ( int idx = 0; idx < table.Count; idx++ ) {
			// New array slots start null, so a record is created before any of its fields are read
			// by ref.
			if ( table.Records[ idx ] == null ) {
				table.Records[ idx ] = new RecordInfo();
			}
			ServiceResolver.ReadStringValue(context, ref table.Records[ idx ].Name, StringResources.GetString(922971307), 0);
			ServiceResolver.ReadStringValue(context, ref table.Records[ idx ].Description, StringResources.GetString(922948583), 0);
			ServiceResolver.ReadStringValue(context, ref table.Records[ idx ].Label, StringResources.GetString(922948568), 0);
			ServiceResolver.ReadStringValue(context, ref table.Records[ idx ].Comment, StringResources.GetString(922893403), 0);
			ServiceResolver.ReadUInt32Checked(context, ref table.Records[ idx ].Id, StringResources.GetString(922893828), 0);
			ServiceResolver.ReadUInt32Checked(context, ref table.Records[ idx ].Length, StringResources.GetString(922893828), 0);
			ServiceResolver.ReadUInt32Checked(context, ref table.Records[ idx ].Size, StringResources.GetString(922893828), 0);
			ServiceResolver.ReadShortValue(context, ref table.Records[ idx ].Kind, 0);
			ServiceResolver.ReadUInt32Checked(context, ref table.Records[ idx ].Index, StringResources.GetString(922893828), 0);
		}
		return 0;
	}

	public static int Write(WriteContext context, FontFile fontFile, ObjectRecord settings, FontFile.NameTable table) {
		Emitter.mof(StringResources.GetString(922948550), table.Format, context, 0);
		Emitter.mqp(StringResources.GetString(922948531), table.Strings, context, table.Format, 0);
		Emitter.mof(StringResources.GetString(922948516), table.Count, context, 0);
		// A list is opened using the record count, before any records are emitted.
		Emitter.mon(StringResources.GetString(922948500), table.Count, context);
		for ( int idx = 0; idx < table.Count; idx++ ) {
			// Each record's fields are bracketed by the moq and mor calls on the context.
			Emitter.moq(context);
			Emitter.mqq(StringResources.GetString(922971307), table.Records[ idx ].Name, context, 0);
			Emitter.mqq(StringResources.GetString(922948583), table.Records[ idx ].Description, context, 0);
			Emitter.mqq(StringResources.GetString(922948568), table.Records[ idx ].Label, context, 0);
			Emitter.mqq(StringResources.GetString(922893403), table.Records[ idx ].Comment, context, 0);
			Emitter.mof(StringResources.GetString(922948488), table.Records[ idx ].Id, context, 0);
			Emitter.mof(StringResources.GetString(922948468), table.Records[ idx ].Length, context, 0);
			Emitter.mof(StringResources.GetString(922948452), table.Records[ idx ].Size, context, 0);
			Emitter.moc(StringResources.GetString(922948437), table.Records[ idx ].Kind, context, 0);
			Emitter.mof(StringResources.GetString(922948414), table.Records[ idx ].Index, context, 0);
			Emitter.mor(context);
		}
		// The key-based closing call is emitted only when at least one record exists, so with
		// Count 0 nothing follows the list header.
		if ( table.Count > 0 ) {
			Emitter.mop(StringResources.GetString(922948500), context);
		}
		return 0;
	}

	#endregion
}
