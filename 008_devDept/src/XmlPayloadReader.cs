/*
 * Wraps a byte sequence together with a font catalog and a component kind, and produces either the
 * transformed bytes or an XML document parsed from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

internal sealed class XmlPayloadReader {
    private readonly IFontCatalog fontCatalog;
    private readonly ComponentKind kind;
    private readonly ByteSequenceValue value;

    internal XmlPayloadReader(ByteSequenceValue value, IFontCatalog fontCatalog, ComponentKind kind) {
        // Both references are required and checked at construction, so the readers below never see
        // null for them.
        this.fontCatalog = fontCatalog ?? throw new ArgumentNullException(ResourceStrings.GetString(984727740));
        this.kind = kind;
        this.value = value ?? throw new ArgumentNullException(ResourceStrings.GetString(984727729));
    }

    [Preserve]
    public ByteSequenceValue Source => this.value;

    /// <summary>
    /// The transforms run again on every call, and nothing is cached.
    /// </summary>
    public IReadOnlyList<byte> GetBytes() => LookupExtensions.ApplyTransforms(this.Source, this.fontCatalog, this.kind);

    /// <summary>
    /// The transformed bytes are decoded to text and then parsed, so malformed XML raises an
    /// exception from XDocument.Parse.
    /// </summary>
    public XDocument ParseDocument() => XDocument.Parse(ByteEncoder.GetString(Enumerable.ToArray<byte>(this.GetBytes())));
}
