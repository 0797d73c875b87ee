/// <summary>
/// Element type of the values a TypedDataWriter packs; Text entries are kept as strings.
/// </summary>
internal enum DataKind
{
	Int8,
	UInt8,
	Int16,
	UInt16,
	Int32,
	UInt32,
	Int64,
	Boolean,
	Float,
	Double,
	Text
}
