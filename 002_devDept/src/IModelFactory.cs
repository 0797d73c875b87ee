/// <summary>
/// Creates an IEntityModel from an AffineTransform in a single call.
/// </summary>
internal interface IModelFactory
{
    IEntityModel CreateModel(AffineTransform transform);
}
