/// <summary>
/// Orders items by wrapping them all in one ItemRecord: the items go to BoundedSeries.GroupByKey
/// with the options' label, and the record carries the options' caption. GetDefault hands out one
/// shared instance built with default Options.
/// </summary>
internal sealed class DefaultRegistry : IItemOrderer {
    private readonly DefaultRegistry.Options options;
    private static readonly DefaultRegistry DefaultInstance = new DefaultRegistry();

    public DefaultRegistry() : this(new DefaultRegistry.Options()) { }
    public DefaultRegistry(DefaultRegistry.Options settings) {
        // Null settings are rejected, so OrderItems can read the label and caption without checks.
        options = settings ?? throw new System.ArgumentNullException("options");
    }

    public static DefaultRegistry GetDefault() {
        return DefaultInstance;
    }

    public System.Collections.Generic.IReadOnlyList<ItemRecord> OrderItems(System.Collections.Generic.IEnumerable<DataItem> items) {
        // Null or empty input returns an empty list rather than a record with no items.
        if (items != null ? !System.Linq.Enumerable.Any<DataItem>(items) : true)
            return EmptyArray<ItemRecord>.Get();

        return new System.Collections.Generic.List<ItemRecord>() {
                new ItemRecord(new BoundedSeries(items).GroupByKey(options.GetLabel()), options.GetCaption())
            };
    }

    public sealed class Options : ILabelled, IIntValueHolder {
        /// <summary>
        /// Defaults are value -1, label "Program" and caption "Program.nc"; all three can be
        /// changed through the setters.
        /// </summary>
        private int value = -1;
        private string label = "Program";
        private string caption = "Program.nc";
        public Options() { }

        [System.Runtime.CompilerServices.SpecialName]
        public int GetValue() {
            return value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetValue(int newValue) {
            value = newValue;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string GetLabel() {
            return label;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetLabel(string newLabel) {
            label = newLabel;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string GetCaption() {
            return caption;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetCaption(string newCaption) {
            caption = newCaption;
        }
    }
}
