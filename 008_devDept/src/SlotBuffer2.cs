/// <summary>
/// Holds a lazily created array of eight LayoutMetrics, plus a nested group type that stores eight
/// LayoutMetrics inline as separate fields.
/// </summary>
internal struct SlotBuffer2
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal LayoutMetrics[] slots;

    /// <summary>
    /// Creates the array on the first call and returns that same array afterwards; because this is
    /// a struct, a copy taken before that call keeps its own null field and allocates a separate
    /// array.
    /// </summary>
    public LayoutMetrics[] GetSlots()
    {
        return slots ?? (slots = new LayoutMetrics[8]);
    }

    /// <summary>
    /// Takes the group by ref so that Clear acts on the caller's storage rather than on a copy.
    /// </summary>
    internal void FlushEntry(ref SlotBuffer2.SlotGroup group)
    {
        group.Clear();
    }

    internal struct SlotGroup
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public LayoutMetrics Primary;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private LayoutMetrics second;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private LayoutMetrics third;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private LayoutMetrics fourth;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private LayoutMetrics fifth;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private LayoutMetrics sixth;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private LayoutMetrics seventh;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private LayoutMetrics eighth;

        internal void Clear()
        {
        }
    }
}
