/// <summary>
/// Recognises an array opener in a byte stream and parses the array's elements into a
/// ReadOnlyCommandList. TryResolve declines any byte other than 91. Otherwise it pulls expressions
/// from a tokenizer over the same reader until IsArrayEnd sees byte 93 next or the tokenizer fails,
/// and it drops Identifier2 items.
/// </summary>
internal sealed class ArrayObjectParser : IEntryLookup {
    private readonly bool advance;
    public ArrayObjectParser() {
    }
    [System.Runtime.CompilerServices.SpecialName]
    public bool Advance() {
        return advance;
    }
    public bool TryResolve(byte value, ByteReader reader, out Expression2 result) {
        result = null;
        if (value != 91) {
            return false;
        }
        ExpressionTokenizer tokenizer = new ExpressionTokenizer(reader, (TokenizerMode)1, null);
        System.Collections.Generic.List<Expression2> items = new System.Collections.Generic.List<Expression2>();
        Expression2 last = null;
        while (!IsArrayEnd(reader, last) && tokenizer.IsSuccess()) {
            last = tokenizer.GetCurrent();
            if (!(tokenizer.GetCurrent() is Identifier2)) {
                items.Add(tokenizer.GetCurrent());
            }
        }
        result = new ReadOnlyCommandList(items);
        return true;
    }
    private static bool IsArrayEnd(ByteReader reader, Expression2 last) {
        // A closing byte right after a nested ReadOnlyCommandList does not end this array, so the
        // loop keeps reading while the tokenizer succeeds.
        if (reader.PeekNext() == 93 && !(last is ReadOnlyCommandList)) {
            return true;
        }
        return false;
    }
}
