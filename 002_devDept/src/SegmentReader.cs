internal sealed class SegmentReader : IEntityHandler<ArgumentNode>
{
    /// <summary>
    /// Reads node.ToInt32() triples (start, end, count) and adds one IndexMapping per triple. A
    /// missing element throws a DecodeException, and mappings added before it stay in the sink.
    /// </summary>
    public void Handle(ArgumentNode node, IDescriptorHolder holder, ByteSink sink)
    {
        for (int i = 0; i < node.ToInt32(); i++)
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
            IndexMapping mapping = new IndexMapping(start, end, count.ToInt32());
            sink.Add(mapping);
        }
    }
}
