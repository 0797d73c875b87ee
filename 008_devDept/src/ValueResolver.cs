/// <summary>
/// Looks up type in values. A FontCollection entry resolves through kind to a single value. A
/// nested dictionary resolves each of its FontCollection entries into a map keyed like the source,
/// and other entries are skipped. A resolution that is not a ByteSequenceValue is stored as null,
/// yet still counts as success. The method returns false when neither shape matches or the map
/// stays empty.
/// </summary>
internal static class ValueResolver {
    public static bool TryResolve(ValueDictionary values, ComponentTypes type, ComponentKind kind, out ResolvedValue result) {
		System.Collections.Generic.Dictionary<string, ByteSequenceValue> map;
		FontCollection font;
		ByteSequenceValue single;
		ValueDictionary nested;
		ByteSequenceValue entry;
		FontCollection collection;
		if (values.TryGetEntryAs<FontCollection>(type, out collection)) {
			single = kind.Resolve(collection.GetValue())?.GetValue() as ByteSequenceValue;
			result = new ResolvedValue(single);
			return true;
		}
		if (values.TryGetEntryAs<ValueDictionary>(type, out nested)) {
			map = new System.Collections.Generic.Dictionary<string, ByteSequenceValue>();
			foreach (string key in nested.GetValue().Keys) {
				Expression2 expression;
				if (nested.GetValue().TryGetValue(key, out expression)) {
					font = expression as FontCollection;
					if (font != null) {
						entry = kind.Resolve(font.GetValue())?.GetValue() as ByteSequenceValue;
						map[key] = entry;
					}
				}
			}
			if (map.Count > 0) {
				result = new ResolvedValue(map as System.Collections.Generic.IDictionary<string, ByteSequenceValue>);
				return true;
			}
		}
		result = null;
		return false;
	}
}
