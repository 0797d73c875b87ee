/*
 * Turns models into one nested text document built by string concatenation. A header names the
 * runtime types of the resolver and the row converter. Each model then writes its tessellated
 * lists, its info segments and its resolved composites, and composites nest element records and
 * then row records. Every record carries the current modelCounter plus its own per-kind counter,
 * and every box passes through WriteBounds for scaling and a vertical flip.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ModelTextExporter : ou
{
    readonly IRecordResolver resolver;
    readonly IRowConverter rowConverter;
    /// <summary>
    /// Every coordinate and size written is multiplied by this factor and rounded.
    /// </summary>
    readonly double scale;
    readonly string indent;

    /// <summary>
    /// These counters live as long as the instance and are never reset, so a second Export
    /// continues the numbering from where the first one stopped.
    /// </summary>
    int modelCounter;
    int boundsCounter;
    int elementCounter;
    int rowCounter;
    int itemCounter;
    int compositeCounter;
    int infoCounter;

    public ModelTextExporter(IRowConverter converter, IRecordResolver recordResolver, double scaleFactor = 1, string indentSpaces = "\t")
    {
        rowConverter = converter;
        resolver = recordResolver;

        scale = scaleFactor;
        indent = indentSpaces;
    }

    public string Export(DocumentReader document, bool tessellated, bool crossSection)
    {
        string entityUtility = BuildHeader() + indent + StringTable.plg(-908909154);
        // Pages are fetched one-based: for a document with 3 pages, GetPage is called with 1, 2
        // and 3.
        for (int i = 0; i < document.GetPageCount(); i++)
        {
            ModelContext item = document.GetPage(i + 1);
            entityUtility += WriteModel(item, tessellated, StringTable.plg(-908908879)) + StringTable.plg(-908909172);
        }

        // The cross-section flag adds a single fixed line after all models.
        if (crossSection)
        {
            entityUtility += indent + indent + StringTable.plg(-908909180);
        }

        entityUtility += indent + StringTable.plg(-908909108);

        // The fixed prefix is placed in front of the wrapped body, not inside it.
        entityUtility = StringTable.plg(-908909118) + Wrap(entityUtility);

        return entityUtility;
    }

    /// <summary>
    /// Uses the defaults: no tessellation, the standard geometry reference and no cross-section
    /// line.
    /// </summary>
    public string Export(ModelContext value)
    {
        return Export(value, false, StringTable.plg(-908908879), false);
    }

    public string Export(ModelContext item, bool tessellated, string geometryReference, bool crossSection)
    {
        string entityUtility = BuildHeader() + indent + StringTable.plg(-908909154);
        entityUtility += WriteModel(item, tessellated, geometryReference) + StringTable.plg(-908909172);

        if (crossSection)
        {
            entityUtility += indent + indent + StringTable.plg(-908909180);
        }

        entityUtility += indent + StringTable.plg(-908909108);

        entityUtility = StringTable.plg(-908909118) + Wrap(entityUtility);

        return entityUtility;
    }

    private string BuildHeader()
    {
        string entityUtility = indent + StringTable.plg(-908909413);

        entityUtility += indent + indent + StringTable.plg(-908909431);
        entityUtility += indent + indent + StringTable.plg(-908909328);
        // The header records the runtime class names of the resolver and the converter.
        entityUtility += indent + indent + StringTable.plg(-908903644) + resolver.GetType().Name;
        entityUtility += StringTable.plg(-908909140) + rowConverter.GetType().Name;
        entityUtility += StringTable.plg(-908903556);
        entityUtility += indent + indent + StringTable.plg(-908903568);

        entityUtility += indent + StringTable.plg(-908903552);
        return entityUtility;
    }

    private string Wrap(string value)
    {
        return StringTable.plg(-908903433) + value + StringTable.plg(-908903894);
    }

    /// <summary>
    /// Repeats the indent string amount times. For example, 3 with a tab gives three tabs, and 0 or
    /// a negative amount gives an empty string.
    /// </summary>
    private string Indent(int amount)
    {
        string result = string.Empty;

        for (int i = 0; i < amount; i++)
            result += indent;

        return result;
    }

    private string WriteModel(ModelContext value, bool tessellated, string geometryReference)
    {
        // Incremented before any child is written, so every nested record carries this model's
        // number.
        modelCounter += 1;

        int level = 2;
        string list = Indent(level) + StringTable.plg(-908903911) + value.GetIndex();
        list += StringTable.plg(-908903817) + geometryReference;
        // The scaled sizes are rounded, and the last field written is the model index minus one.
        list += StringTable.plg(-908903842) + (int)Math.Round(value.GetScaleX() * scale);
        list += StringTable.plg(-908921030) + (int)Math.Round(value.GetScaleY() * scale);
        list += StringTable.plg(-908903863) + (value.GetIndex() - 1);
        list += StringTable.plg(-908903750);

        if (tessellated)
        {
            foreach (FilterableList entry in value.Accessor.kdd())
            {
                // The model's Y scale is passed down as the units value that WriteBounds subtracts
                // from to flip vertical coordinates.
                list += StringTable.plg(-908909172) + WriteList(entry, value.GetScaleY(), true, level + 1);
            }
        }

        foreach (IInfoReader segment in value.GetSegments())
        {
            list += StringTable.plg(-908909172) + WriteInfo(segment, value.GetScaleY(), level + 1);
        }

        IEnumerable<SourceRow> rows = value.Enumerate(rowConverter);
        // The resolver is called only when the converter yields at least one row. Count() walks
        // the sequence once, and Resolve walks it again.
        if (rows.Count() > 0)
            foreach (CompositeBounds element in resolver.Resolve(rows))
            {
                list += StringTable.plg(-908909172) + WriteComposite(element, value.GetScaleY(), level + 1);
            }

        list += StringTable.plg(-908909172) + Indent(level) + StringTable.plg(-908903757);
        return list;
    }

    private string WriteList(FilterableList entries, double units, bool addReference, int level)
    {
        if (entries == null)
            return string.Empty;

        string list = string.Empty;

        if (addReference)
        {
            // With addReference, the list's envelope becomes a bounds record that wraps one item
            // record per region. Regions without a box are skipped and use no item number, and a
            // list without an envelope writes nothing at all.
            PdfRectangle? topBoundingBox = entries.GetEnvelope();
            if (topBoundingBox.HasValue)
            {
                boundsCounter += 1;

                list += Indent(level) + StringTable.plg(-908903776) + modelCounter;
                list += StringTable.plg(-908859048) + boundsCounter;
                list += StringTable.plg(-908903688) + WriteBounds(topBoundingBox.Value, units) + StringTable.plg(-908903704);

                foreach (jb region in entries)
                {
                    PdfRectangle? boundingBox = region.fip();
                    if (boundingBox.HasValue)
                    {
                        itemCounter += 1;

                        list += Indent(level + 1) + StringTable.plg(-908903710) + modelCounter;
                        list += StringTable.plg(-908859048) + itemCounter;
                        list += StringTable.plg(-908903688) + WriteBounds(boundingBox.Value, units) + StringTable.plg(-908903556);
                    }
                }

                list += Indent(level) + StringTable.plg(-908903757);
            }
        }
        else
        {
            // Without addReference, only the list's envelope is written, as a single item record.
            PdfRectangle? boundingBox = entries.GetEnvelope();
            if (boundingBox.HasValue)
            {
                itemCounter += 1;

                list += Indent(level) + StringTable.plg(-908903710) + modelCounter;
                list += StringTable.plg(-908859048) + itemCounter;
                list += StringTable.plg(-908903688) + WriteBounds(boundingBox.Value, units) + StringTable.plg(-908904141);
            }
        }

        return list;
    }

    private string WriteInfo(IInfoReader item, double units, int level)
    {
        infoCounter += 1;

        PdfRectangle boundingBox = item.__nd84efed1c3c4ca91bef0cb2d();

        string list = Indent(level) + StringTable.plg(-908904154) + modelCounter;
        list += StringTable.plg(-908859048) + infoCounter;
        list += StringTable.plg(-908903688) + WriteBounds(boundingBox, units) + StringTable.plg(-908904141);

        return list;
    }

    private string WriteComposite(CompositeBounds item, double units, int level)
    {
        // A composite is written as a bounds record holding one composite record, and both records
        // use the same item.GetBounds().
        boundsCounter += 1;

        string list = Indent(level) + StringTable.plg(-908903776) + modelCounter;
        list += StringTable.plg(-908859048) + boundsCounter;
        list += StringTable.plg(-908903688) + WriteBounds(item.GetBounds(), units) + StringTable.plg(-908903750);
        list += WriteCompositeItems(item, units, level + 1);
        list += StringTable.plg(-908909172) + Indent(level) + StringTable.plg(-908903757);

        return list;
    }

    private string WriteCompositeItems(CompositeBounds item, double units, int level)
    {
        compositeCounter += 1;

        string list = StringTable.plg(-908909172) + Indent(level) + StringTable.plg(-908904065) + modelCounter;
        list += StringTable.plg(-908859048) + compositeCounter;
        list += StringTable.plg(-908903688) + WriteBounds(item.GetBounds(), units) + StringTable.plg(-908903750);

        foreach (Element3 element in item.GetItems())
        {
            list += StringTable.plg(-908909172) + WriteElement(element, units, level + 1);
        }

        list += StringTable.plg(-908909172) + Indent(level) + StringTable.plg(-908904103);

        return list;
    }

    private string WriteElement(Element3 item, double units, int level)
    {
        elementCounter += 1;

        double num = 0;

        string list = Indent(level) + StringTable.plg(-908904116) + modelCounter;
        list += StringTable.plg(-908859048) + elementCounter;
        list += StringTable.plg(-908903688) + WriteBounds(item.gnw(), units);
        list += StringTable.plg(-908904021) + num.ToString() + StringTable.plg(-908904043);

        foreach (SourceRow boundaryItem in item.gnx())
        {
            list += StringTable.plg(-908909172) + WriteRow(boundaryItem, units, level + 1);
        }

        list += StringTable.plg(-908909172) + Indent(level) + StringTable.plg(-908904056);

        return list;
    }

    private string WriteRow(SourceRow item, double units, int level)
    {
        rowCounter += 1;

        // Every row currently gets group id 100, because GetGroupId does not look at the item.
        int groupId = GetGroupId(item);

        string list = Indent(level) + StringTable.plg(-908903938) + modelCounter;
        list += StringTable.plg(-908859048) + rowCounter;
        list += StringTable.plg(-908903688) + WriteBounds(item.ztk(), units);
        list += StringTable.plg(-908903978) + groupId.ToString();

        list += StringTable.plg(-908903993) + item.ztl();

        // The extra value is written only when ztm() is non-empty and its first entry's hiv()
        // differs from 1.
        if (item.ztm().Count > 0 && item.ztm()[0].hiv() != 1)
            list += StringTable.plg(-908904393) + item.ztm()[0].hiv().ToString();

        list += StringTable.plg(-908941060);

        list += StringTable.plg(-908904416) + item.zti() + StringTable.plg(-908904424);

        return list;
    }

    int GetGroupId(SourceRow item)
    {
        return 100;
    }

    /// <summary>
    /// Writes left, flipped top, right and flipped bottom, with negative results clamped to 0.
    /// Example with scale 2 and units 100: Left 10, Top 20, Right 50, Bottom 5 gives 20, 160, 100,
    /// 190. Math.Round rounds halves to even, so 2.5 becomes 2.
    /// </summary>
    private string WriteBounds(PdfRectangle boundingBox, double units)
    {
        string list;
        int scaledValue;

        scaledValue = (int)Math.Round(boundingBox.Left * scale);
        int privateIntX = (int)Math.Round((units - boundingBox.Top) * scale);
        int scaledMaxX = (int)Math.Round(boundingBox.Right * scale);
        int privateMaxX = (int)Math.Round((units - boundingBox.Bottom) * scale);

        list = StringTable.plg(-908904433) + (scaledValue > 0 ? scaledValue : 0);
        list += StringTable.plg(-908921030) + (privateIntX > 0 ? privateIntX : 0);

        list += StringTable.plg(-908921030) + (scaledMaxX > 0 ? scaledMaxX : 0);
        list += StringTable.plg(-908921030) + (privateMaxX > 0 ? privateMaxX : 0);

        return list;
    }
}
