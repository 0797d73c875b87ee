/// <summary>
/// Mirrors IEntityConverter's pair of Convert overloads, but each overload here also takes a
/// ConversionContext.
/// </summary>
internal interface IEntityTransformer2
{
    IModelData Convert(IEntityGroup group, ConversionContext context);
    IModelData Convert(IEntityGroup group, ToggleState state, ConversionContext context);
}
