using System;
using System.Collections.Generic;

/// <summary>
/// Holds a map of offsets per key, the trailer and the collection of spans read off a source.
/// </summary>
[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces")]
[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
internal sealed class ChainResult
{
    /// <summary>
    /// Implements an offset with an optional length.
    /// </summary>
    public struct OptionalRange
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly long offset;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly long? length;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChainResult.OptionalRange"/> struct.
        /// </summary>
        public OptionalRange(long offset, long? length)
        {
            this.offset = offset;
            this.length = length;
        }

        /// <summary>
        /// Gets the offset.
        /// </summary>
        public long GetOffset()
        {
            return offset;
        }

        /// <summary>
        /// Gets the length, or <b>null</b> if it is not known.
        /// </summary>
        public long? GetOptionalLength()
        {
            return length;
        }

        /// <summary>
        /// Gets a string that represents this <see cref="OptionalRange"/> instance.
        /// </summary>
        /// <returns>A string that represents this <see cref="OptionalRange"/> instance.</returns>
        public override string ToString()
        {
            // The length part is left out when it is null. For example, offset 40 with length 8
            // prints "40 (8 bits)", and with no length it prints just "40".
            string sizeExpression = GetOptionalLength() != null
                ? string.Format(System.Globalization.CultureInfo.CurrentCulture, " ({0} bits)", GetOptionalLength())
                : string.Empty;

            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}{1}", GetOffset(), sizeExpression);
        }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly Dictionary<CompositeKey, long> offsets;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly GlyphSource owner;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TrailerInfo trailer;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly IReadOnlyList<OptionalRange> spans;

    /// <summary>
    /// Initializes a new instance of the <see cref="ChainResult"/> class.
    /// </summary>
    /// <param name="header">The object this instance is built from.</param>
    /// <param name="objectMap">Map of an offset per key; it is copied.</param>
    /// <param name="trailer">The trailer.</param>
    /// <param name="description">The collection of spans.</param>
    internal ChainResult(GlyphSource header, IReadOnlyDictionary<CompositeKey, long> objectMap, TrailerInfo trailer, IReadOnlyList<OptionalRange> description)
    {
        // The map, trailer and spans are required; the owner may be null.
        if (objectMap == null)
            throw new ArgumentNullException(nameof(objectMap));

        owner = header;
        this.trailer = trailer ?? throw new ArgumentNullException(nameof(trailer));
        spans = description ?? throw new ArgumentNullException(nameof(description));

        // The map is copied, so later changes made by the caller do not show through Offsets. The
        // spans list is kept by reference.
        var objectMapCopy = new Dictionary<CompositeKey, long>();
        foreach (var item in objectMap)
            objectMapCopy[item.Key] = item.Value;
        offsets = objectMapCopy;
    }

    /// <summary>
    /// Maps an offset per key.
    /// </summary>
    [NonLocalized]
    public IReadOnlyDictionary<CompositeKey, long> Offsets => offsets;

    /// <summary>
    /// Gets the object from which this object is instantiated.
    /// </summary>
    public GlyphSource GetOwner()
    {
        return owner;
    }

    /// <summary>
    /// Gets the trailer.
    /// </summary>
    [NonLocalized]
    public TrailerInfo Trailer => trailer;

    /// <summary>
    /// Gets the collection of spans.
    /// </summary>
    [NonLocalized]
    public IReadOnlyList<OptionalRange> Spans => spans;
}
