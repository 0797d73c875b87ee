/// <summary>
/// Takes one graphics state and returns a transformed graphics state.
/// </summary>
internal interface IModelTransformer
{
    IGraphicsState Transform(IGraphicsState state);
}
