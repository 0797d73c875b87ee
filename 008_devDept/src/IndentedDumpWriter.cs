/*
 * Produces a nested, indented text dump of report elements. Render builds a header, describes each
 * element and wraps the result. Each element's description recurses into its groups, auxiliary
 * images and converter-mapped records, and each record into its items, faces and loops, with the
 * indentation level rising by one per step. Coordinates are scaled by scale, and y is measured
 * down from the element's secondary extent. The per-kind counters are instance fields that are
 * never reset, so numbering continues across Render calls on the same writer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class IndentedDumpWriter : ReportBase
{
	private readonly ISequenceConverter converter;
	private readonly ReportModel model;
	private readonly double scale;
	private readonly string indent;
	/// <summary>
	/// Incremented once per described element, before its children are written, so every child line
	/// carries the number of the element it belongs to.
	/// </summary>
	private int elementCount;
	private int recordCount;
	private int faceCount;
	private int loopCount;
	private int areaCount;
	private int groupCount;
	private int imageCount;
	public IndentedDumpWriter(ReportModel model, ISequenceConverter converter, double scale = 1, string indent = "\t")
	{
		this.model = model;
		this.converter = converter;
		this.scale = scale;
		this.indent = indent;
	}
	public string Render(SampleSet entityList, bool active, bool visible)
	{
		string bodyText = this.GetHeader() + indent + ResourceStrings.GetString(984734402);
		// zxb is given indices 1 through zwy(), one above the loop counter. An empty set yields
		// only the header, the opening text and the closing text.
		for (int i = 0; i < entityList.zwy(); i++)
		{
			ReportElement element = entityList.zxb(i + 1);
			// Every element in the set is described with the same fixed type string and the shared
			// active flag.
			bodyText += this.Describe(element, active, ResourceStrings.GetString(984714902)) + ResourceStrings.GetString(984734448);
		}
		// The visible flag only adds one extra fixed line before the closing text.
		if (visible)
		{
			bodyText += indent + indent + ResourceStrings.GetString(984734440);
		}
		bodyText += indent + ResourceStrings.GetString(984734384);
		return ResourceStrings.GetString(984734374) + this.Wrap(bodyText);
	}
	public string Render(ReportElement entity)
	{
		// Describes the entity as not active, with the default type string and not visible, so
		// group detail is skipped.
		return Render(entity, false, ResourceStrings.GetString(984714902), false);
	}
	public string Render(ReportElement entity, bool active, string type, bool visible)
	{
		string bodyText = this.GetHeader() + indent + ResourceStrings.GetString(984734402);
		bodyText += this.Describe(entity, active, type) + ResourceStrings.GetString(984734448);
		if (visible)
		{
			bodyText += indent + indent + ResourceStrings.GetString(984734440);
		}
		bodyText += indent + ResourceStrings.GetString(984734384);
		return ResourceStrings.GetString(984734374) + this.Wrap(bodyText);
	}
	private string GetHeader()
	{
		// The header embeds the runtime type names of the converter and the model, so it reflects
		// the concrete classes that were passed in.
		return indent + ResourceStrings.GetString(984734713) + indent + indent + ResourceStrings.GetString(984734703) + indent + indent + ResourceStrings.GetString(984734612) + indent + indent + ResourceStrings.GetString(984734792) + converter.GetType().Name + ResourceStrings.GetString(984734416) + model.GetType().Name + ResourceStrings.GetString(984734816) + indent + indent + ResourceStrings.GetString(984734740) + indent + ResourceStrings.GetString(984734948);
	}
	private string Wrap(string content)
	{
		return ResourceStrings.GetString(984734869) + content + ResourceStrings.GetString(984735054);
	}
	private string Indent(int level)
	{
		// Repeats indent level times. Level 0 gives an empty string, and level 3 with the default
		// tab gives three tabs.
		string text = string.Empty;
		for (int i = 0; i < level; i++)
		{
			text += indent;
		}
		return text;
	}
	private string Describe(ReportElement entity, bool active, string type)
	{
		elementCount++;
		// Elements always start at level 2, and each nested call passes level + 1.
		int level = 2;
		// Extents are scaled and rounded to whole numbers; for example, a primary extent of 10.4
		// at scale 2 prints 21. The last value is capacity minus one.
		string text = this.Indent(level) + ResourceStrings.GetString(984735103) + entity.GetCapacity() + ResourceStrings.GetString(984734997) + type + ResourceStrings.GetString(984734978) + (int)(Math.Round(entity.GetPrimaryExtent() * scale)) + ResourceStrings.GetString(984740881) + (int)(Math.Round(entity.GetSecondaryExtent() * scale)) + ResourceStrings.GetString(984735023) + (entity.GetCapacity() - 1) + ResourceStrings.GetString(984735198);
		// Groups are described only when active is true, while auxiliary images and records are
		// always included.
		if (active)
		{
			foreach (EntryGroup area in entity.Grouping.juv())
			{
				// The element's secondary extent is passed down as the height that FormatBounds
				// subtracts y values from.
				text += ResourceStrings.GetString(984734448) + this.Describe(area, entity.GetSecondaryExtent(), true, level + 1);
			}
		}
		foreach (PdfImage image in entity.GetAuxiliaryItems())
		{
			text += ResourceStrings.GetString(984734448) + this.Describe(image, entity.GetSecondaryExtent(), level + 1);
		}
		IEnumerable<ResourceSource> sources = entity.EnumerateItems(this.model);
		// The converter is called only when the element yields at least one source.
		if (sources.Any())
		{
			foreach (ResourceRecord record in this.converter.MapToList(sources))
			{
				text += ResourceStrings.GetString(984734448) + this.DescribeRecord(record, entity.GetSecondaryExtent(), level + 1);
			}
		}
		text += ResourceStrings.GetString(984734448) + Indent(level) + ResourceStrings.GetString(984735185);
		return text;
	}
	private string Describe(EntryGroup area, double height, bool convertChildren, int level)
	{
		// A null group produces no text, but the caller still adds its separator.
		if (area == null)
		{
			return string.Empty;
		}
		string text = string.Empty;
		// With convertChildren, the group becomes an opening line, nested item lines and a closing
		// line, numbered by recordCount for the group and areaCount for its items. Otherwise it
		// becomes a single line numbered by areaCount.
		if (convertChildren)
		{
			PdfRectangle? areaBounds = area.ComputeBounds();
			// A group without bounds is skipped entirely, items included, and no counter advances.
			if (areaBounds.HasValue)
			{
				recordCount++;
				text += this.Indent(level) + ResourceStrings.GetString(984735172) + elementCount + ResourceStrings.GetString(984735132) + recordCount + ResourceStrings.GetString(984735124) + this.FormatBounds(areaBounds.Value, height) + ResourceStrings.GetString(984735108);
				foreach (ContentElement item in area)
				{
					PdfRectangle? itemBounds = item.xny();
					// Items without bounds are left out and do not advance areaCount.
					if (itemBounds.HasValue)
					{
						areaCount++;
						text += this.Indent(level + 1) + ResourceStrings.GetString(984735166) + elementCount + ResourceStrings.GetString(984735132) + areaCount + ResourceStrings.GetString(984735124) + this.FormatBounds(itemBounds.Value, height) + ResourceStrings.GetString(984734816);
					}
				}
				text += this.Indent(level) + ResourceStrings.GetString(984735185);
			}
		}
		else
		{
			PdfRectangle? areaBounds = area.ComputeBounds();
			if (areaBounds.HasValue)
			{
				areaCount++;
				text += this.Indent(level) + ResourceStrings.GetString(984735166) + elementCount + ResourceStrings.GetString(984735132) + areaCount + ResourceStrings.GetString(984735124) + this.FormatBounds(areaBounds.Value, height) + ResourceStrings.GetString(984735305);
			}
		}
		return text;
	}
	private string Describe(PdfImage image, double height, int level)
	{
		imageCount++;
		// Images are numbered by their own counter and are written without any bounds check.
		PdfRectangle imageBounds = image.__nc5b8c643236b0d7e53c73792();
		return this.Indent(level) + ResourceStrings.GetString(984735298) + elementCount + ResourceStrings.GetString(984735132) + imageCount + ResourceStrings.GetString(984735124) + this.FormatBounds(imageBounds, height) + ResourceStrings.GetString(984735305);
	}
	private string DescribeRecord(ResourceRecord record, double height, int level)
	{
		recordCount++;
		// The record line is followed by its item group one level deeper, then by a closing line
		// at the record's level.
		return this.Indent(level) + ResourceStrings.GetString(984735172) + elementCount + ResourceStrings.GetString(984735132) + recordCount + ResourceStrings.GetString(984735124) + this.FormatBounds(record.GetBounds(), height) + ResourceStrings.GetString(984735198) + this.DescribeItems(record, height, level + 1) + ResourceStrings.GetString(984734448) + this.Indent(level) + ResourceStrings.GetString(984735185);
	}
	private string DescribeItems(ResourceRecord record, double height, int level)
	{
		// groupCount advances once per record, because DescribeItems is called once from each
		// DescribeRecord.
		groupCount++;
		string bodyText = ResourceStrings.GetString(984734448) + this.Indent(level) + ResourceStrings.GetString(984735253) + elementCount + ResourceStrings.GetString(984735132) + groupCount + ResourceStrings.GetString(984735124) + this.FormatBounds(record.GetBounds(), height) + ResourceStrings.GetString(984735198);
		foreach (OrientedBounds face in record.GetItems())
		{
			bodyText += ResourceStrings.GetString(984734448) + this.Describe(face, height, level + 1);
		}
		bodyText += ResourceStrings.GetString(984734448) + this.Indent(level) + ResourceStrings.GetString(984735287);
		return bodyText;
	}
	private string Describe(OrientedBounds face, double height, int level)
	{
		faceCount++;
		double highestZValue = 0;
		// Indexing [0] assumes the face has at least one item and that the first item's aaou() has
		// at least one entry.
		double lowestZValue = (double)face.GetItems()[0].aaou()[0].xec().aaqh();
		// The printed value is the quad's sgq() value minus that first value; for example, 12
		// minus 4 prints 8.
		highestZValue = (double)face.GetQuad().sgq() - lowestZValue;
		string text = this.Indent(level) + ResourceStrings.GetString(984735272) + elementCount + ResourceStrings.GetString(984735132) + faceCount + ResourceStrings.GetString(984735124) + this.FormatBounds(face.GetQuad(), height) + ResourceStrings.GetString(984735425) + highestZValue + ResourceStrings.GetString(984735475);
		foreach (ResourceSource loop in face.GetItems())
		{
			text += ResourceStrings.GetString(984734448) + this.Describe(loop, height, level + 1);
		}
		text += ResourceStrings.GetString(984734448) + this.Indent(level) + ResourceStrings.GetString(984735460);
		return text;
	}
	private string Describe(ResourceSource loop, double height, int level)
	{
		loopCount++;
		// The suffix carrying xeg() appears only when aaou() is non-empty and its first entry's
		// xeg() differs from 1.
		return this.Indent(level) + ResourceStrings.GetString(984735386) + elementCount + ResourceStrings.GetString(984735132) + loopCount + ResourceStrings.GetString(984735124) + this.FormatBounds(loop.aaos(), height) + ResourceStrings.GetString(984735410) + GetLoopWeight(loop) + ResourceStrings.GetString(984735581) + loop.aaot() + ((loop.aaou().Count > 0 && loop.aaou()[0].xeg() != 1 ? ResourceStrings.GetString(984735565) + loop.aaou()[0].xeg() : string.Empty)) + ResourceStrings.GetString(984722790) + ResourceStrings.GetString(984735612) + loop.aaoq() + ResourceStrings.GetString(984735604);
	}
	/// <summary>
	/// Returns 100, so every loop line shows the same weight.
	/// </summary>
	private int GetLoopWeight(ResourceSource loop)
	{
		return 100;
	}
	private string FormatBounds(PdfRectangle rectangle, double height)
	{
		int x = (int)(Math.Round(rectangle.sgn() * scale));
		// y values are flipped against height before scaling. With height 100, an sgo() of 30 and
		// scale 2, y prints 140.
		int y = (int)(Math.Round((height - rectangle.sgo()) * scale));
		int width = (int)(Math.Round(rectangle.sgp() * scale));
		int bottom = (int)(Math.Round((height - rectangle.sgq()) * scale));
		// Any negative result prints as 0. For example, an sgq() of 120 with height 100 gives -40
		// at scale 2 and prints 0.
		return ResourceStrings.GetString(984735589) + (x > 0 ? x : 0) + ResourceStrings.GetString(984740881) + (y > 0 ? y : 0) + ResourceStrings.GetString(984740881) + (width > 0 ? width : 0) + ResourceStrings.GetString(984740881) + (bottom > 0 ? bottom : 0);
	}
}
