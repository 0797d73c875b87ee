/// <summary>
/// Converts an IEntityGroup to IModelData, with an overload that also takes a ToggleState.
/// </summary>
internal interface IEntityConverter
{
    IModelData Convert(IEntityGroup group);
    IModelData Convert(IEntityGroup group, ToggleState state);
}
