/// <summary>
/// Exposes the scale options an object holds through one getter.
/// </summary>
internal interface IOptionsHolder
{
    ScaleOptions GetOptions();
}
