/// <summary>
/// Keeps a list of doubles that can be taken from either end. Pop removes the newest value like a
/// stack, Dequeue removes the oldest like a queue, and Push always appends. Both removals throw
/// InvalidOperationException when the list is empty.
/// </summary>
internal sealed class BufferQueue {
    private readonly System.Collections.Generic.List<double> values = new System.Collections.Generic.List<double>();
    public BufferQueue() {
    }
    public int Count() {
        return values.Count;
    }
    public bool HasItems() {
        return values.Count > 0;
    }
    public double Pop() {
        if (values.Count == 0) {
            throw new System.InvalidOperationException(ResourceStrings.GetString(984687856));
        }
        double value = values[values.Count - 1];
        values.RemoveAt(values.Count - 1);
        return value;
    }
    public double Dequeue() {
        if (values.Count == 0) {
            throw new System.InvalidOperationException(ResourceStrings.GetString(984687780));
        }
        double value = values[0];
        values.RemoveAt(0);
        return value;
    }
    public void Push(double value) {
        values.Add(value);
    }
    public double GetAt(int index) {
        // Any negative index returns the last value, not just -1; with values [1, 2, 3], GetAt(-5)
        // gives 3. A positive index out of range, or a negative one on an empty list, throws from
        // the list indexer.
        if (index < 0) {
            return values[values.Count - 1];
        }
        return values[index];
    }
    public void Clear() {
        values.Clear();
    }
    public override string ToString() {
        // Values are formatted with the invariant culture, so the output does not change with the
        // machine's locale.
        return string.Join(ResourceStrings.GetString(984740881), System.Linq.Enumerable.Select(values, value => value.ToString(System.Globalization.CultureInfo.InvariantCulture)));
    }
}
