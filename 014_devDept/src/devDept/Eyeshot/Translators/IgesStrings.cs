namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// The fixed texts of the exchange-file reader: the field markers of the format and the names it
	/// gives to what the file leaves unnamed (those as 021's reader of the same files has them).
	/// </summary>
	internal static class IgesStrings
	{
		/// <summary>A directory field left blank.</summary>
		internal const string UndefinedField = "        ";

		/// <summary>A matrix field that points to no matrix.</summary>
		internal const string UndefinedMatrixField = "       0";

		/// <summary>The marker of a counted (Hollerith) string of the global section.</summary>
		internal const string HollerithMarker = "H";

		/// <summary>The parameter delimiter, which joins back the pieces of a counted string split at its commas.</summary>
		internal const string FieldSeparator = ",";

		/// <summary>Name of the records of unsupported kinds.</summary>
		internal const string DefaultEntityName = "System entity";

		/// <summary>Layer of the records of unsupported kinds.</summary>
		internal const string DefaultLayerName = "DXF";

		/// <summary>Put before the number of a layer named by its level number only.</summary>
		internal const string LayerNamePrefix = "Level ";
	}
}
