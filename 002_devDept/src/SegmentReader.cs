internal sealed class SegmentReader : IEntityHandler<ArgumentNode>
{
    /// <summary>
    /// Reads node.GetInt() triples (start, end, count) and adds one IndexMapping per triple. A
    /// missing element throws a DecodeException, and mappings added before it stay in the sink.
    /// </summary>
    public void Handle(ArgumentNode node, IDescriptorHolder holder, ByteSink sink)
    {
        for (int i = 0; i < node.GetInt(); i++)
        {
            if (!holder.TryGetHolder(out ByteStringValue first))
            {
                throw new DecodeException(StringTable.Get(-909055596));
            }

            if (!holder.TryGetHolder(out ByteStringValue second))
            {
                throw new DecodeException(StringTable.Get(-909055537));
            }

            if (!holder.TryGetHolder(out ArgumentNode count))
            {
                throw new DecodeException(StringTable.Get(-909055995));
            }

            int start = ByteStringValue.ToInteger(first);
            int end = ByteStringValue.ToInteger(second);
            IndexMapping mapping = new IndexMapping(start, end, count.GetInt());
            sink.Add(mapping);
        }
    }
}
