/// <summary>
/// Reads a run of key-value entries from a result source and stores each one in a ResultBuilder.
/// The count object sets how many entries are attempted. Keys must be TextItem values, and values
/// must be either a ComponentTypes name or a TextItem; their value or bytes are passed to
/// SetStringFromBytes. Either of two identifiers, matched case-insensitively, ends reading early,
/// and any other unexpected item throws InvalidOperationException naming the entry index.
/// </summary>
internal sealed class EntryPairReader : IMessageHandler<NumericObject> {
    public EntryPairReader() {
    }
    public void Handle(NumericObject count, IResultSource source, ResultBuilder builder) {
        // A count of zero or less reads nothing.
        for (int index = 0; index < count.GetIntValue(); index++) {
            TextItem key = null;
            if (source.IsSuccess()) {
                key = source.GetCurrent() as TextItem;
            }
            if (key == null) {
                Identifier2 identifier = source.GetCurrent() as Identifier2;
                if (identifier != null) {
                    if (string.Equals(identifier.GetValue(), ResourceStrings.GetString(984646823), System.StringComparison.OrdinalIgnoreCase) || string.Equals(identifier.GetValue(), ResourceStrings.GetString(984646999), System.StringComparison.OrdinalIgnoreCase)) {
                        return;
                    }
                }
                throw new System.InvalidOperationException(string.Format(ResourceStrings.GetString(984646981), (object)index, (object)source.GetCurrent()));
            }
            // A second successful IsSuccess check is required before the value is taken from
            // GetCurrent; a failure throws the same error as a bad key.
            if (!source.IsSuccess()) {
                throw new System.InvalidOperationException(string.Format(ResourceStrings.GetString(984646981), (object)index, (object)source.GetCurrent()));
            }
            ComponentTypes name = source.GetCurrent() as ComponentTypes;
            if ((object)name != null) {
                builder.SetStringFromBytes(key.GetBytes(), name.GetValue());
            } else {
                TextItem text = source.GetCurrent() as TextItem;
                if (text != null) {
                    builder.SetStringFromBytes(key.GetBytes(), text.GetBytes());
                } else {
                    throw new System.InvalidOperationException(string.Format(ResourceStrings.GetString(984646981), (object)index, (object)source.GetCurrent()));
                }
            }
        }
    }
}
