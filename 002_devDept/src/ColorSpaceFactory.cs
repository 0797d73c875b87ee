/*
 * Builds color-space objects from parsed PDF color-space descriptions, and returns the shared
 * unresolved instance whenever a description is absent, unsupported or malformed. Device gray, RGB
 * and CMYK map to shared instances. Indexed and Separation are built from a four-element array
 * stored under the ColorSpace key of the supplied dictionary, with references resolved through the
 * store. Their base or alternate space comes from a recursive call flagged as nested, and an
 * array-form base is first wrapped in a new one-entry dictionary so the recursive call finds it
 * under the same key. Two small exporter types also live here: one wraps a decimal that it applies
 * as a horizontal scale, and the other is a single shared false value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Windows.Forms.Design;
using System.Windows.Forms.VisualStyles;
using System.IO;
using ContentAlignment = System.Drawing.ContentAlignment;

/// <summary>
/// Wraps one decimal. GetName, WriteTo and ToString all use the same string-table entry as its
/// name, and ToString formats the value together with that name.
/// </summary>
internal sealed class RealNumber : IReportExporter
{
    public const string Symbol = "Ts";
    private readonly decimal value;

    public RealNumber(decimal value) => this.value = value;

    public string GetName() => StringTable.GetString(-909073146);

    public decimal GetValue() => this.value;

    /// <summary>
    /// The decimal is converted to double before use, so precision beyond a double is lost; for
    /// example, 1.5m is passed as 1.5.
    /// </summary>
    public void Render(IPdfDrawingContext context) => context.SetScaleX((double) this.GetValue());

    public void WriteTo(Stream stream) => StreamWriterExtensions.WriteNamedDecimal(stream, this.GetValue(), StringTable.GetString(-909073146));

    public override string ToString() => string.Format(StringTable.GetString(-908942817), (object) this.GetValue(), (object) StringTable.GetString(-909073146));
}

[AttributeUsage(AttributeTargets.Parameter)]
internal sealed class ParameterHintAttribute : Attribute
{
    public ParameterHintAttribute()
    {
    }
}

internal sealed class FalseObject : IReportExporter
{
    public const string Symbol = "f";
    /// <summary>
    /// The constructor is private, so this field holds the only object of this type.
    /// </summary>
    public static readonly FalseObject Instance = new FalseObject();

    private FalseObject()
    {
    }

    public string GetName() => StringTable.GetString(-908923125);

    public void Render(IPdfDrawingContext context) => context.DrawShape(BooleanFormat.NonZero, false);

    /// <summary>
    /// The name text is written first and the terminator after it.
    /// </summary>
    public void WriteTo(Stream stream)
    {
        StreamWriterExtensions.WriteText(stream, StringTable.GetString(-908923125), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }

    public override string ToString() => StringTable.GetString(-908923125);
}

internal static class ColorSpaceFactory
{
    /// <summary>
    /// A null kind yields the unresolved instance. The nested flag is true only on the recursive
    /// calls made for a base or alternate space; it makes the Indexed case give up, so an indexed
    /// space is never built as the base of another indexed space.
    /// </summary>
    public static ColorSpace ResolveColorSpace(ColorSpaceKind? kind, PdfDictionary resources, IPersistentStore store, IDrawableRegistry registry, IDrawableSource source, bool nested)
    {
        if (!kind.HasValue)
            return UnresolvedColorSpace.Instance;
        ColorSpaceKind kindValue = kind.Value;
        switch (kindValue)
        {
            case ColorSpaceKind.DeviceGray:
                return GrayColorSpace.Instance;
            case ColorSpaceKind.DeviceRGB:
                return RgbColorSpace.Instance;
            case ColorSpaceKind.DeviceCMYK:
                return CmykColorSpace.Instance;
            // CalGray, CalRGB, Lab, ICCBased, Pattern and DeviceN are not built here and fall back
            // to the unresolved instance, like any unknown kind.
            case ColorSpaceKind.CalGray:
                return UnresolvedColorSpace.Instance;
            case ColorSpaceKind.CalRGB:
                return UnresolvedColorSpace.Instance;
            case ColorSpaceKind.Lab:
                return UnresolvedColorSpace.Instance;
            case ColorSpaceKind.ICCBased:
                return UnresolvedColorSpace.Instance;
            case ColorSpaceKind.Indexed:
                if (nested)
                    return UnresolvedColorSpace.Instance;
                ExpressionList entries;
                // The dictionary must hold the whole Indexed array under the ColorSpace key, in
                // the order family name, base space, highest index, lookup data. Any length other
                // than four gives up.
                if (!ByteWriter.TryGetValue<ExpressionList>(resources, PdfName.ColorSpace, store, out entries) || entries.Count() != 4)
                    return UnresolvedColorSpace.Instance;
                PdfName familyName = entries[0] as PdfName;
                ColorSpaceKind familyKind;
                // The first element must itself map to the Indexed kind through the registry; any
                // other family name, or a non-name element, gives up.
                if (familyName == (PdfName) null || !ColorSpaceNames.TryGetKind(familyName, registry, out familyKind) || familyKind != ColorSpaceKind.Indexed)
                    return UnresolvedColorSpace.Instance;
                Expression2 baseEntry = entries[1];
                ColorSpace baseSpace;
                PdfName baseName;
                ColorSpaceKind baseKind;
                // The base may be a plain name, which is resolved against the same dictionary, or
                // an array whose first element is a family name.
                if (ObjectResolver.TryResolve<PdfName>(baseEntry, store, out baseName) && ColorSpaceNames.TryGetKind(baseName, registry, out baseKind))
                {
                    baseSpace = ColorSpaceFactory.ResolveColorSpace(new ColorSpaceKind?(baseKind), resources, store, registry, source, true);
                }
                else
                {
                    ExpressionList baseEntries;
                    ColorSpaceKind baseArrayKind;
                    if (ObjectResolver.TryResolve<ExpressionList>(baseEntry, store, out baseEntries) && baseEntries.Count() > 0 && baseEntries[0] is PdfName && ColorSpaceNames.TryGetKind(baseEntries[0] as PdfName, registry, out baseArrayKind))
                    {
                        // An array base is wrapped in a new dictionary under ColorSpace because
                        // the recursive call reads its array from that key. For example, a base of
                        // the form [/Separation ...] is then found there by the Separation case.
                        PdfDictionary baseResources = new PdfDictionary((IReadOnlyDictionary<PdfName, Expression2>) new Dictionary<PdfName, Expression2>()
                        {
                            {
                                PdfName.ColorSpace,
                                (Expression2) baseEntries
                            }
                        });
                        baseSpace = ColorSpaceFactory.ResolveColorSpace(new ColorSpaceKind?(baseArrayKind), baseResources, store, registry, source, true);
                    }
                    else
                        return UnresolvedColorSpace.Instance;
                }
                // If the base cannot be resolved, the whole indexed space fails; no space is built
                // over an unknown base.
                if (baseSpace is UnresolvedColorSpace)
                    return UnresolvedColorSpace.Instance;
                ArgumentNode highNode;
                if (!ObjectResolver.TryResolve<ArgumentNode>(entries[2], store, out highNode))
                    return UnresolvedColorSpace.Instance;
                // The later cast to byte keeps only the low eight bits in an unchecked context, so
                // 255 stays 255 while 256 becomes 0.
                int highValue = highNode.GetInt();
                Expression2 lookupEntry = entries[3];
                IReadOnlyList<byte> bytes;
                ByteStringValue lookupString;
                // The lookup table may be a byte string or a stream. Stream contents are read
                // through ByteWriter using the source and the store.
                if (ObjectResolver.TryResolve<ByteStringValue>(lookupEntry, store, out lookupString))
                {
                    bytes = lookupString.GetBytes();
                }
                else
                {
                    PdfStream lookupBlob;
                    if (!ObjectResolver.TryResolve<PdfStream>(lookupEntry, store, out lookupBlob))
                        return UnresolvedColorSpace.Instance;
                    bytes = ByteWriter.ReadBytes(lookupBlob, source, store);
                }
                return new IndexedColorSpace(baseSpace, (byte) highValue, bytes);
            case ColorSpaceKind.Pattern:
                return UnresolvedColorSpace.Instance;
            case ColorSpaceKind.Separation:
                ExpressionList separationEntries;
                // A Separation array holds family, colorant name, alternate space and tint
                // transform, in that order. Unlike the Indexed case, this case does not check the
                // nested flag.
                if (!ByteWriter.TryGetValue<ExpressionList>(resources, PdfName.ColorSpace, store, out separationEntries) || separationEntries.Count() != 4)
                    return UnresolvedColorSpace.Instance;
                PdfName separationFamily;
                // The family is compared directly with the Separation name using IsSameAs, not
                // through the registry.
                if (!ObjectResolver.TryResolve<PdfName>(separationEntries[0], store, out separationFamily) || !separationFamily.IsSameAs(PdfName.Separation))
                    return UnresolvedColorSpace.Instance;
                PdfName colorantName;
                if (!ObjectResolver.TryResolve<PdfName>(separationEntries[1], store, out colorantName))
                    return UnresolvedColorSpace.Instance;
                PdfName alternateName;
                ColorSpaceKind alternateKind;
                ColorSpace alternateSpace;
                // The alternate is resolved like the Indexed base, either by name against the same
                // dictionary or as a wrapped array. Unlike the base, an unresolved alternate is
                // kept and passed on.
                if (ObjectResolver.TryResolve<PdfName>(separationEntries[2], store, out alternateName) && ColorSpaceNames.TryGetKind(alternateName, registry, out alternateKind))
                {
                    alternateSpace = ColorSpaceFactory.ResolveColorSpace(new ColorSpaceKind?(alternateKind), resources, store, registry, source, true);
                }
                else
                {
                    ExpressionList alternateEntries;
                    ColorSpaceKind alternateArrayKind;
                    if (ObjectResolver.TryResolve<ExpressionList>(separationEntries[2], store, out alternateEntries) && alternateEntries.Count() > 0 && alternateEntries[0] is PdfName && ColorSpaceNames.TryGetKind(alternateEntries[0] as PdfName, registry, out alternateArrayKind))
                    {
                        PdfDictionary alternateResources = new PdfDictionary((IReadOnlyDictionary<PdfName, Expression2>) new Dictionary<PdfName, Expression2>()
                        {
                            {
                                PdfName.ColorSpace,
                                (Expression2) alternateEntries
                            }
                        });
                        alternateSpace = ColorSpaceFactory.ResolveColorSpace(new ColorSpaceKind?(alternateArrayKind), alternateResources, store, registry, source, true);
                    }
                    else
                        return UnresolvedColorSpace.Instance;
                }
                Expression2 tintEntry = separationEntries[3];
                Either<PdfDictionary, PdfStream> tintTransform;
                PdfDictionary tintDictionary;
                // The tint transform is stored without being evaluated, either as a dictionary or
                // as a stream. The dictionary form is tried first, and anything else gives up.
                if (ObjectResolver.TryResolve<PdfDictionary>(tintEntry, store, out tintDictionary))
                {
                    tintTransform = Either<PdfDictionary, PdfStream>.FromFirst(tintDictionary);
                }
                else
                {
                    PdfStream tintBlob;
                    if (!ObjectResolver.TryResolve<PdfStream>(tintEntry, store, out tintBlob))
                        return UnresolvedColorSpace.Instance;
                    tintTransform = Either<PdfDictionary, PdfStream>.FromSecond(tintBlob);
                }
                return new SeparationColorSpace(colorantName, alternateSpace, tintTransform);
            case ColorSpaceKind.DeviceN:
                return UnresolvedColorSpace.Instance;
            default:
                return UnresolvedColorSpace.Instance;
        }
    }
}
