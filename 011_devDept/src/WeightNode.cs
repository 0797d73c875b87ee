internal sealed class WeightNode {
    private uint used;
    private uint capacity;
    private double baseValue;
    private double rate;
    private double limit;
    private double lastValue;
    private System.Collections.Generic.List<WeightNode.WeightEdge> edges = new System.Collections.Generic.List<WeightNode.WeightEdge>();
    public WeightNode() {
        Reset(0u, 0d, 0d);
    }
    public WeightNode(uint capacity, double baseValue, double limit) {
        Reset(capacity, baseValue, limit);
    }
    /// <summary>
    /// The rate spreads limit over capacity. For example, capacity 4 and limit 1 give 0.25 per used
    /// unit. With capacity 0 the rate is 0, so Evaluate returns only baseValue, or a higher earlier
    /// value.
    /// </summary>
    public void Reset(uint capacity, double baseValue, double limit) {
        used = 0u;
        this.capacity = capacity;
        this.baseValue = lastValue = baseValue;
        this.limit = limit;
        if (capacity > 0u) {
            rate = limit / capacity;
            return;
        }
        rate = 0d;
    }
    /// <summary>
    /// Evaluation: the capped own usage plus weighted child results, scaled by rate, capped at
    /// limit, and offset by baseValue. The result never drops below the last value returned, so it
    /// is monotone across calls. For example, used 2, capacity 4, rate 0.25 and no children give
    /// 0.5 plus baseValue.
    /// </summary>
    public double Evaluate() {
        double total = System.Math.Min(used, capacity);
        for (int index = 0; index < edges.Count; index++) {
            total += edges[index].weight * edges[index].child.Evaluate();
        }
        total *= rate;
        total = System.Math.Min(total, limit);
        total += baseValue;
        total = System.Math.Max(total, lastValue);
        lastValue = total;
        return total;
    }
    public void AddUsed(uint amount) {
        used += amount;
    }
    public void SetUsed(uint amount) {
        used = amount;
    }
    public WeightNode GetChild(int index) {
        return edges[index].child;
    }
    public WeightNode AddChild(double weight, uint childCapacity) {
        WeightNode child = new WeightNode(childCapacity, 0d, 1d);
        edges.Add(new WeightNode.WeightEdge(child, weight));
        return child;
    }
    public void AddChildren(IDoubleVector weights) {
        for (uint index = 0u; index < weights.GetLength(); index++) {
            AddChild(weights.GetAt(index), 1u);
        }
    }
    public void RemoveChildren(uint count) {
        // Removes up to count edges from the end. A count larger than the edge count stops when
        // the list is empty.
        while (edges.Count > 0 && count-- != 0u) {
            edges.RemoveAt(edges.Count - 1);
        }
    }
    /// <summary>
    /// Marks the node complete: usage is full and lastValue is set to the maximum, so later
    /// evaluations return at least baseValue + limit.
    /// </summary>
    public void Clear() {
        while (edges.Count > 0) {
            edges.RemoveAt(edges.Count - 1);
        }
        used = capacity;
        lastValue = baseValue + limit;
    }
    public void Clear(int index) {
        GetChild(index).Clear();
    }
    private sealed class WeightEdge {
        public double weight;
        public WeightNode child = new WeightNode();
        public WeightEdge(WeightNode child, double weight) {
            this.child = child;
            this.weight = weight;
        }
    }
}
