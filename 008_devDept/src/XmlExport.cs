/*
 * Serializes fields of a Reading, a decimal ratio and an AlphaLayout into an XML document, encodes
 * it as UTF-8 and pairs the bytes with a ValueDictionary that includes their length. Export fills
 * a metadata element through three AddElements calls, each of which declares its own namespace
 * prefix. It adds an encoding element from CreateEncodingElement, nests both under a root element,
 * and post-processes the serialized text before encoding. ColumnSpec pairs an element name with a
 * selector that is run against the Reading.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Linq;

internal static class XmlExport
{
	private sealed class ColumnSpec
	{
		private readonly string elementName;
		private readonly Func<Reading, string> selector;

		public ColumnSpec(string elementName, Func<Reading, string> function)
		{
			this.elementName = elementName;
			selector = function;
		}

		public string GetElementName()
		{
			return elementName;
		}

		public Func<Reading, string> GetSelector()
		{
			return selector;
		}
	}

	public static ByteSequenceValue Export(Reading table, decimal shrinkRatio, AlphaLayout granularity)
	{
		XNamespace nspcBase = ResourceStrings.GetString(984665658);
		XNamespace nspcProperties = ResourceStrings.GetString(984665633);
		// This same attribute instance is also given to the encoding element built later.
		XAttribute attrXsi = new XAttribute(nspcProperties + ResourceStrings.GetString(984665843), string.Empty);
		XElement nodeMetaXmlFilepath = new XElement(nspcProperties + ResourceStrings.GetString(984665831), attrXsi);
		// The first column ignores the Reading and writes the same resource string on every call.
		AddElements(nodeMetaXmlFilepath, ResourceStrings.GetString(984665745), ResourceStrings.GetString(984665736), table, new List<ColumnSpec>
		{
			new ColumnSpec(ResourceStrings.GetString(984665761), item => ResourceStrings.GetString(984665621)),
			new ColumnSpec(ResourceStrings.GetString(984665940), item => item.kxd()),
			new ColumnSpec(ResourceStrings.GetString(984665930), item => item.kxf()),
			new ColumnSpec(ResourceStrings.GetString(984665972), item => item.kxb())
		});
		AddElements(nodeMetaXmlFilepath, ResourceStrings.GetString(984665960), ResourceStrings.GetString(984665954), table, new List<ColumnSpec>
		{
			new ColumnSpec(ResourceStrings.GetString(984665919), item => item.kxj())
		});
		// The ratio is formatted with the invariant culture, so its decimal separator does not
		// depend on the current locale. The selector ignores its argument.
		AddElements(nodeMetaXmlFilepath, ResourceStrings.GetString(984665897), ResourceStrings.GetString(984665891), table, new List<ColumnSpec>
		{
			new ColumnSpec(ResourceStrings.GetString(984666108), item => shrinkRatio.ToString(ResourceStrings.GetString(984665603), CultureInfo.InvariantCulture)),
			new ColumnSpec(ResourceStrings.GetString(984741527), item => item.kxl())
		});
		// Built with the same element name and the same attribute as the metadata node, plus a
		// prefix declaration for its own revision namespace.
		XElement nodeEncodingInfo = CreateEncodingElement(nspcProperties, attrXsi, granularity);
		// The root carries a prefix declaration for the base namespace and one attribute. The
		// properties namespace is declared on the single child that holds both nodes.
		XDocument xDocument = new XDocument(new object[]
		{
			new XElement(nspcBase + ResourceStrings.GetString(984666095), new object[]
			{
				CreateNamespaceAttribute(ResourceStrings.GetString(984730912), ResourceStrings.GetString(984665658)),
				new XAttribute(nspcBase + ResourceStrings.GetString(984666013), ResourceStrings.GetString(984666001)),
				new XElement(nspcProperties + ResourceStrings.GetString(984662092), new object[]
				{
					CreateNamespaceAttribute(ResourceStrings.GetString(984662086), nspcProperties),
					nodeMetaXmlFilepath,
					nodeEncodingInfo
				})
			})
		});
		// SaveOptions.None keeps the indentation. Replace then rewrites every occurrence of one
		// resource string as another across the whole text.
		string xmlDocumentAsString = xDocument.ToString(SaveOptions.None).Replace(ResourceStrings.GetString(984662136), ResourceStrings.GetString(984734448));
		// The prefix and suffix are concatenated after serialization, so they are not XML-escaped
		// and are counted in the byte length.
		xmlDocumentAsString = ResourceStrings.GetString(984662131) + xmlDocumentAsString + ResourceStrings.GetString(984662208);
		byte[] xmlBuffer = Encoding.UTF8.GetBytes(xmlDocumentAsString);
		// The length entry is taken from the final UTF-8 buffer, so it matches the returned bytes
		// exactly, multi-byte characters included.
		ValueDictionary columnId = new ValueDictionary(new Dictionary<ComponentTypes, Expression2>
		{
			{ ComponentTypes.tmj, (Expression2)ComponentTypes.tfp },
			{ ComponentTypes.tld, (Expression2)ComponentTypes.tnu },
			{ ComponentTypes.tek, (Expression2)new NumericObject((decimal)xmlBuffer.Length) }
		});
		return new ByteSequenceValue(columnId, xmlBuffer);
	}

	private static XAttribute CreateNamespaceAttribute(string localName, XNamespace ns)
	{
		return new XAttribute(XNamespace.Xmlns + localName, ns);
	}

	private static void AddElements(XElement parent, string localName, string ns, Reading table, List<ColumnSpec> list)
	{
		XNamespace nsp = XNamespace.Get(ns);
		// The namespace is declared on parent before any of its elements are added, so those
		// elements serialize with localName as their prefix.
		parent.Add(CreateNamespaceAttribute(localName, nsp));
		foreach (ColumnSpec current in list)
		{
			// Each selector receives the same Reading. A null result skips that column, while an
			// empty string still writes an empty element.
			string elementValue = current.GetSelector()(table);
			if (elementValue != null)
			{
				parent.Add(new XElement(nsp + current.GetElementName(), elementValue));
			}
		}
	}

	private static XElement CreateEncodingElement(XNamespace nspcProperties, XAttribute attrXsi, AlphaLayout granularity)
	{
		XNamespace nspcRevision = ResourceStrings.GetString(984662245);
		XElement nodeEncodingInfo = new XElement(nspcProperties + ResourceStrings.GetString(984665831), new object[]
		{
			attrXsi,
			CreateNamespaceAttribute(ResourceStrings.GetString(984662147), nspcRevision)
		});
		int num;
		string text;
		// The layout picks a number from 1 to 3 and one of two resource strings. For example, A2B
		// gives 2 with the same string as A1B and A3B, while the A-suffixed values share the other
		// string.
		switch (granularity)
		{
		case AlphaLayout.A1B:
			num = 1;
			text = ResourceStrings.GetString(984692159);
			break;
		case AlphaLayout.A1A:
			num = 1;
			text = ResourceStrings.GetString(984692103);
			break;
		case AlphaLayout.A2B:
			num = 2;
			text = ResourceStrings.GetString(984692159);
			break;
		case AlphaLayout.A2A:
			num = 2;
			text = ResourceStrings.GetString(984692103);
			break;
		case AlphaLayout.A3A:
			num = 3;
			text = ResourceStrings.GetString(984692103);
			break;
		case AlphaLayout.A3B:
			num = 3;
			text = ResourceStrings.GetString(984692159);
			break;
		default:
			// Any other value, including an undefined value cast to the enum, throws before either
			// child element is added.
			throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984662198), granularity, null);
		}
		// Both child elements are placed in the revision namespace declared on this node.
		nodeEncodingInfo.Add(new XElement(nspcRevision + ResourceStrings.GetString(984662187), num));
		nodeEncodingInfo.Add(new XElement(nspcRevision + ResourceStrings.GetString(984662364), text));
		return nodeEncodingInfo;
	}
}
