/// <summary>
/// Reads count triples from the source: start text, end text, numeric value. Both texts are
/// converted with TextItem.xvw, and one IntRangeMap per triple is added to the builder. A missing
/// item throws DateRangeException after earlier entries were already added, and a count of zero or
/// less adds nothing.
/// </summary>
sealed class RangeEntryWriter : IMessageHandler<NumericObject>
{
	public RangeEntryWriter()
	{
	}

	public void Handle(NumericObject count, IResultSource source, ResultBuilder builder)
	{
		for (int index = 0; index < count.ToInt(); index++)
		{
			if (!source.TryGetValue<TextItem>(out TextItem startItem))
			{
				throw new DateRangeException(ResourceStrings.GetString(984652116));
			}

			if (!source.TryGetValue<TextItem>(out TextItem endItem))
			{
				throw new DateRangeException(ResourceStrings.GetString(984652041));
			}

			if (!source.TryGetValue<NumericObject>(out NumericObject value))
			{
				throw new DateRangeException(ResourceStrings.GetString(984652231));
			}

			int start = TextItem.xvw(startItem);
			int end = TextItem.xvw(endItem);
			IntRangeMap entry = new IntRangeMap(start, end, value.ToInt());
			builder.AddEntry(entry);
		}
	}
}
