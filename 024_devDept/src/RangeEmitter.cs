/// <summary>
/// Reads count triples from the item source, each a start byte string, an end byte string and a
/// number. It converts both bounds to integers and adds one CodeGroup per triple to the builder,
/// and a missing or mistyped item throws DataFormatException.
/// </summary>
internal sealed class RangeEmitter : IRenderPass<NumericObject>
{
	public void Visit(NumericObject count, IItemSource source, PrefixCodeDecoderBuilder builder)
	{
		for (int index = 0; index < count.ToInt(); index++)
		{
			ByteStringValue startBound;
			if (!source.TryGetItem<ByteStringValue>(out startBound))
			{
				throw new DataFormatException(StringTable.Get(873968877));
			}

			ByteStringValue endBound;
			if (!source.TryGetItem<ByteStringValue>(out endBound))
			{
				throw new DataFormatException(StringTable.Get(873968920));
			}

			NumericObject value;
			if (!source.TryGetItem<NumericObject>(out value))
			{
				throw new DataFormatException(StringTable.Get(873968962));
			}

			int start = ByteStringValue.ToInteger(startBound);
			int end = ByteStringValue.ToInteger(endBound);
			CodeGroup group = new CodeGroup(start, end, value.ToInt());
			builder.AddItem(group);
		}
	}
}
