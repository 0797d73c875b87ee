/// <summary>
/// Item that exposes a display name and a FourCcTag key.
/// </summary>
internal interface IKeyedItem
{
    string GetDisplayName();
    FourCcTag GetTag();
}
