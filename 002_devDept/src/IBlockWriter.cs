/// <summary>
/// Writes an IModelData, with an overload that adds an int count argument.
/// </summary>
internal interface IBlockWriter
{
    void Write(IModelData model);
    void Write(IModelData model, int count);
}
