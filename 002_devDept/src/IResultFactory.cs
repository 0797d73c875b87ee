/// <summary>
/// Covariant factory that builds IKeyedItem results from a tag, a bit reader and read options.
/// </summary>
internal interface IResultFactory<out T> where T : IKeyedItem
{
    T Process(FourCcTag tag, BitReader reader, Serialization2.ReadOptions options);
}
