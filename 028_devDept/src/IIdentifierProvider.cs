/// <summary>
/// Returns the hardware identifier strings gathered for one hardware category.
/// </summary>
internal interface IIdentifierProvider
{
    string[] GetHardwareIds(HardwareCategory category);
}
