/*
 * Builds an XML metadata packet from a document's info fields, an amount and a conformance layout,
 * and returns it as UTF-8 bytes in a CachedValue whose map gives type, subtype and byte length.
 * CreateXmlReport drives the work: AddFields adds a namespace declaration and one element per
 * non-null value to a shared description element, and CreateConformanceElement builds a second
 * description holding a part number and a level. Values come from FieldMapping selector delegates;
 * AmountContext carries the amount into one of them, and SelectorCache keeps two delegates in
 * static fields for reuse across calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Linq;

#nullable disable
internal static class XmlReportBuilder
{
    public static CachedValue CreateXmlReport(PdfDocument.DocumentInfo info, decimal amount, ChannelLayout layout)
    {
        // The amount is held on an object so that its FormatAmount method can serve as a selector
        // with the same signature as the others.
        XmlReportBuilder.AmountContext context = new XmlReportBuilder.AmountContext();
        context.Amount = amount;
        XNamespace rootNamespace = (XNamespace) StringTable.GetString(873987599);
        XNamespace descriptionNamespace = (XNamespace) StringTable.GetString(873987680);
        // A single about attribute with an empty value is given to both description elements.
        XAttribute aboutAttribute = new XAttribute(descriptionNamespace + StringTable.GetString(873987766), (object) string.Empty);
        System.Xml.Linq.XElement description = new System.Xml.Linq.XElement(descriptionNamespace + StringTable.GetString(873987746), (object) aboutAttribute);
        // Each AddFields call declares its own namespace prefix on description and appends
        // elements in list order; the first mapping returns a fixed string instead of reading
        // info.
        XmlReportBuilder.AddFields(description, StringTable.GetString(873987728), StringTable.GetString(873987737), info, new List<XmlReportBuilder.FieldMapping>()
        {
            new XmlReportBuilder.FieldMapping(StringTable.GetString(873987808), (Func<PdfDocument.DocumentInfo, string>) (source => StringTable.GetString(873987628))),
            new XmlReportBuilder.FieldMapping(StringTable.GetString(873987821), (Func<PdfDocument.DocumentInfo, string>) (source => source.GetAuthor())),
            new XmlReportBuilder.FieldMapping(StringTable.GetString(873987807), (Func<PdfDocument.DocumentInfo, string>) (source => source.GetSubject())),
            new XmlReportBuilder.FieldMapping(StringTable.GetString(873987789), (Func<PdfDocument.DocumentInfo, string>) (source => source.GetTitle()))
        });
        // The ?? assignment creates the delegate on first use and reuses the cached one on later
        // calls.
        XmlReportBuilder.AddFields(description, StringTable.GetString(873987897), StringTable.GetString(873987879), info, new List<XmlReportBuilder.FieldMapping>()
        {
            new XmlReportBuilder.FieldMapping(StringTable.GetString(873987850), XmlReportBuilder.SelectorCache.CachedSelector5 ?? (XmlReportBuilder.SelectorCache.CachedSelector5 = new Func<PdfDocument.DocumentInfo, string>(XmlReportBuilder.SelectorCache.Instance.SelectFirstValue)))
        });
        XmlReportBuilder.AddFields(description, StringTable.GetString(873987960), StringTable.GetString(873987942), info, new List<XmlReportBuilder.FieldMapping>()
        {
            new XmlReportBuilder.FieldMapping(StringTable.GetString(873987909), new Func<PdfDocument.DocumentInfo, string>(context.FormatAmount)),
            new XmlReportBuilder.FieldMapping(StringTable.GetString(873907864), XmlReportBuilder.SelectorCache.CachedSelector6 ?? (XmlReportBuilder.SelectorCache.CachedSelector6 = new Func<PdfDocument.DocumentInfo, string>(XmlReportBuilder.SelectorCache.Instance.SelectSecondValue)))
        });
        System.Xml.Linq.XElement conformance = XmlReportBuilder.CreateConformanceElement(descriptionNamespace, aboutAttribute, layout);
        // Element tree: a root with a namespace declaration and one attribute, holding an element
        // that declares the description namespace and contains the field description followed by
        // the conformance description.
        XDocument document = new XDocument(new object[1]
        {
          (object) new System.Xml.Linq.XElement(rootNamespace + StringTable.GetString(873988026), new object[3]
          {
            (object) XmlReportBuilder.CreateNamespaceAttribute(StringTable.GetString(873920879), (XNamespace) StringTable.GetString(873987599)),
            (object) new XAttribute(rootNamespace + StringTable.GetString(873988004), (object) StringTable.GetString(873987984)),
            (object) new System.Xml.Linq.XElement(descriptionNamespace + StringTable.GetString(873988053), new object[3]
            {
              (object) XmlReportBuilder.CreateNamespaceAttribute(StringTable.GetString(873988035), descriptionNamespace),
              (object) description,
              (object) conformance
            })
          })
        });
        // Serialises with indentation (SaveOptions.None) and then replaces every occurrence of one
        // substring in the text.
        string xml = document.ToString(SaveOptions.None).Replace(StringTable.GetString(873988041), StringTable.GetString(873917097));
        // Wraps the XML text between fixed leading and trailing strings before encoding.
        string packet = StringTable.GetString(873987126) + xml + StringTable.GetString(873987137);
        byte[] bytes = Encoding.UTF8.GetBytes(packet);
        return new CachedValue(new PropertyMap((IReadOnlyDictionary<InternedString, Expression2>) new Dictionary<InternedString, Expression2>()
        {
          {
            InternedString.Type,
            (Expression2) InternedString.Metadata
          },
          {
            InternedString.Subtype,
            (Expression2) InternedString.Xml
          },
          {
            // This is the UTF-8 byte count, not the character count, so a non-ASCII character such
            // as é adds 2.
            InternedString.Length,
            (Expression2) new NumericObject((Decimal) bytes.Length)
          }
        }), bytes);
    }

    private static XAttribute CreateNamespaceAttribute(string prefix, XNamespace ns)
    {
        return new XAttribute(XNamespace.Xmlns + prefix, (object) ns);
    }

    /// <summary>
    /// The namespace declaration is added even when no field produces a value; a null result skips
    /// that field, while an empty string still yields an empty element.
    /// </summary>
    private static void AddFields(
      System.Xml.Linq.XElement description,
      string prefix,
      string namespaceName,
      PdfDocument.DocumentInfo info,
      List<XmlReportBuilder.FieldMapping> fields)
    {
        XNamespace ns = XNamespace.Get(namespaceName);
        description.Add((object) XmlReportBuilder.CreateNamespaceAttribute(prefix, ns));
        foreach (XmlReportBuilder.FieldMapping field in fields)
        {
            string value = field.GetValueSelector()(info);
            if (value != null)
            {
              System.Xml.Linq.XElement element = new System.Xml.Linq.XElement(ns + field.GetLabel(), (object) value);
              description.Add((object) element);
            }
        }
    }

    /// <summary>
    /// Builds a separate description element with its own namespace declaration and two children:
    /// the part number and the level string chosen by layout.
    /// </summary>
    private static System.Xml.Linq.XElement CreateConformanceElement(XNamespace descriptionNamespace, XAttribute aboutAttribute, ChannelLayout layout)
    {
        XNamespace conformanceNamespace = (XNamespace) StringTable.GetString(873987260);
        System.Xml.Linq.XElement description = new System.Xml.Linq.XElement(descriptionNamespace + StringTable.GetString(873987746), new object[2]
        {
          (object) aboutAttribute,
          (object) XmlReportBuilder.CreateNamespaceAttribute(StringTable.GetString(873987206), conformanceNamespace)
        });
        int part;
        string level;
        // Six layouts map to parts 1 to 3, each with one of two level strings; for example,
        // Layout2A gives part 2 and the same level string as Layout1A. Any other value throws
        // ArgumentOutOfRangeException.
        switch (layout)
        {
          case ChannelLayout.Layout1B:
            part = 1;
            level = StringTable.GetString(873857506);
            break;
          case ChannelLayout.Layout1A:
            part = 1;
            level = StringTable.GetString(873857530);
            break;
          case ChannelLayout.Layout2B:
            part = 2;
            level = StringTable.GetString(873857506);
            break;
          case ChannelLayout.Layout2A:
            part = 2;
            level = StringTable.GetString(873857530);
            break;
          case ChannelLayout.Layout3A:
            part = 3;
            level = StringTable.GetString(873857530);
            break;
          case ChannelLayout.Layout3B:
            part = 3;
            level = StringTable.GetString(873857506);
            break;
          default:
            throw new ArgumentOutOfRangeException(StringTable.GetString(873987315), (object) layout, (string) null);
        }
        description.Add((object) new System.Xml.Linq.XElement(conformanceNamespace + StringTable.GetString(873987326), (object) part));
        description.Add((object) new System.Xml.Linq.XElement(conformanceNamespace + StringTable.GetString(873987301), (object) level));
        return description;
    }

    /// <summary>
    /// Pairs an element's local name with the function that reads its value from the document info.
    /// </summary>
    private sealed class FieldMapping
    {
        private readonly string label;
        private readonly Func<PdfDocument.DocumentInfo, string> valueSelector;

        public FieldMapping(string label, Func<PdfDocument.DocumentInfo, string> valueSelector)
        {
            this.label = label;
            this.valueSelector = valueSelector;
        }

        public string GetLabel() => this.label;

        public Func<PdfDocument.DocumentInfo, string> GetValueSelector() => this.valueSelector;
    }

    private sealed class AmountContext
    {
        public decimal Amount;

        public AmountContext()
        {
        }

        /// <summary>
        /// Ignores info and formats Amount with a fixed format string under the invariant culture,
        /// so the output does not depend on the current culture's number format.
        /// </summary>
        internal string FormatAmount(PdfDocument.DocumentInfo info)
        {
            return this.Amount.ToString(StringTable.GetString(873987590), (IFormatProvider) CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Holds the creator and producer selectors as methods of one shared Instance; CreateXmlReport
    /// caches their delegates in the static fields.
    /// </summary>
    [Serializable]
    private sealed class SelectorCache
    {
        public static readonly XmlReportBuilder.SelectorCache Instance = new XmlReportBuilder.SelectorCache();
        public static Func<PdfDocument.DocumentInfo, string> CachedSelector5;
        public static Func<PdfDocument.DocumentInfo, string> CachedSelector6;

        public SelectorCache()
        {
        }

        internal string SelectFirstValue(PdfDocument.DocumentInfo info) => info.GetCreator();

        internal string SelectSecondValue(PdfDocument.DocumentInfo info) => info.GetProducer();
    }
}
