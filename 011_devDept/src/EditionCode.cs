/// <summary>
/// The edition a validated licence carries, as the licence checker stores it; an unset code (0)
/// is no edition and maps to licenseType.None.
/// </summary>
internal enum EditionCode
{
	Pro = 1,
	Ultimate = 2,
	Fem = 3,
}
