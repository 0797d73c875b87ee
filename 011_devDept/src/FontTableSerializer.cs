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

	public static int Read(WriteContext context, FontFile fontFile, ObjectRecord settings, FontFile.NameTable table) {
		ServiceResolver.ReadUInt32Checked(context, ref table.dje_zAKR9DL2SKYXMSCZ_ejd, StringResources.GetString(922893828), 0);
		ServiceResolver.ReadStringArray(context, settings, ref table.dje_zM23VR82B_ejd, StringResources.GetString(922927634), table.dje_zAKR9DL2SKYXMSCZ_ejd, 0);
		ServiceResolver.ReadUInt32Checked(context, ref table.dje_zHESAJCDCV4PNQ2Q_ejd, StringResources.GetString(922893828), 0);
		if ( table.dje_zHESAJCDCV4PNQ2Q_ejd > 0xffff ) {
			ServiceResolver.ReadAjrArray(ref table.dje_zHESAJCDCV4PNQ2Q_ejd, ref table.dje_zEG6Y43M8_ejd, (int)CodeTables.RecordSize118, context, settings);
		}
		else {
			table.dje_zEG6Y43M8_ejd = new RecordInfo[table.dje_zHESAJCDCV4PNQ2Q_ejd];
		}
		for ( int idx = 0; idx < table.dje_zHESAJCDCV4PNQ2Q_ejd; idx++ ) {
			if ( table.dje_zEG6Y43M8_ejd[ idx ] == null ) {
				table.dje_zEG6Y43M8_ejd[ idx ] = new RecordInfo();
			}
			ServiceResolver.ReadStringValue(context, ref table.dje_zEG6Y43M8_ejd[ idx ].Name, StringResources.GetString(922971307), 0);
			ServiceResolver.ReadStringValue(context, ref table.dje_zEG6Y43M8_ejd[ idx ].Description, StringResources.GetString(922948583), 0);
			ServiceResolver.ReadStringValue(context, ref table.dje_zEG6Y43M8_ejd[ idx ].Label, StringResources.GetString(922948568), 0);
			ServiceResolver.ReadStringValue(context, ref table.dje_zEG6Y43M8_ejd[ idx ].Comment, StringResources.GetString(922893403), 0);
			ServiceResolver.ReadUInt32Checked(context, ref table.dje_zEG6Y43M8_ejd[ idx ].Id, StringResources.GetString(922893828), 0);
			if ( table.dje_zEG6Y43M8_ejd[ idx ].Id == 0 ) {
				ServiceResolver.ReadUInt32Checked(context, ref table.dje_zEG6Y43M8_ejd[ idx ].Id, StringResources.GetString(922893828), 0);
			}
			ServiceResolver.ReadUInt32Checked(context, ref table.dje_zEG6Y43M8_ejd[ idx ].Length, StringResources.GetString(922893828), 0);
			ServiceResolver.ReadUInt32Checked(context, ref table.dje_zEG6Y43M8_ejd[ idx ].Size, StringResources.GetString(922893828), 0);
			ServiceResolver.ReadShortValue(context, ref table.dje_zEG6Y43M8_ejd[ idx ].Kind, 0);
			ServiceResolver.ReadUInt32Checked(context, ref table.dje_zEG6Y43M8_ejd[ idx ].Index, StringResources.GetString(922893828), 0);
		}
		return 0;
	}

	public static int Write(WriteContext context, FontFile fontFile, ObjectRecord settings, FontFile.NameTable table) {
		Emitter.mof(StringResources.GetString(922948550), table.dje_zAKR9DL2SKYXMSCZ_ejd, context, 0);
		Emitter.mqp(StringResources.GetString(922948531), table.dje_zM23VR82B_ejd, context, table.dje_zAKR9DL2SKYXMSCZ_ejd, 0);
		Emitter.mof(StringResources.GetString(922948516), table.dje_zHESAJCDCV4PNQ2Q_ejd, context, 0);
		Emitter.mon(StringResources.GetString(922948500), table.dje_zHESAJCDCV4PNQ2Q_ejd, context);
		for ( int idx = 0; idx < table.dje_zHESAJCDCV4PNQ2Q_ejd; idx++ ) {
			Emitter.moq(context);
			Emitter.mqq(StringResources.GetString(922971307), table.dje_zEG6Y43M8_ejd[ idx ].Name, context, 0);
			Emitter.mqq(StringResources.GetString(922948583), table.dje_zEG6Y43M8_ejd[ idx ].Description, context, 0);
			Emitter.mqq(StringResources.GetString(922948568), table.dje_zEG6Y43M8_ejd[ idx ].Label, context, 0);
			Emitter.mqq(StringResources.GetString(922893403), table.dje_zEG6Y43M8_ejd[ idx ].Comment, context, 0);
			Emitter.mof(StringResources.GetString(922948488), table.dje_zEG6Y43M8_ejd[ idx ].Id, context, 0);
			Emitter.mof(StringResources.GetString(922948468), table.dje_zEG6Y43M8_ejd[ idx ].Length, context, 0);
			Emitter.mof(StringResources.GetString(922948452), table.dje_zEG6Y43M8_ejd[ idx ].Size, context, 0);
			Emitter.moc(StringResources.GetString(922948437), table.dje_zEG6Y43M8_ejd[ idx ].Kind, context, 0);
			Emitter.mof(StringResources.GetString(922948414), table.dje_zEG6Y43M8_ejd[ idx ].Index, context, 0);
			Emitter.mor(context);
		}
		if ( table.dje_zHESAJCDCV4PNQ2Q_ejd > 0 ) {
			Emitter.mop(StringResources.GetString(922948500), context);
		}
		return 0;
	}

	#endregion
}
