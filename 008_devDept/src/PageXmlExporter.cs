using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Builds one PAGE XML document per call from a page element. Ids and reading-order entries are
/// kept in fields while the call runs.
/// </summary>
internal sealed class PageXmlExporter : ReportBase
{
    private int lineCount;
    private readonly ISequenceConverter textGrouper;
    private readonly czu extractor;
    private readonly double scale;
    private readonly INodeMapper textFilter;
    private readonly string indentChars;
    private int wordCount;
    private int glyphCount;
    private int regionCount;
    private int groupCount;
    private System.Collections.Generic.List<
                      UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.
                     PageXmlDocument.PageXmlRegionRefIndexed>
            readingOrderItems;
    /// <summary>
    /// A null textFilter means no filtering and no reading order. A scale of 1 leaves coordinates
    /// in page units, and indentChars sets the XML indentation.
    /// </summary>
    public PageXmlExporter(
            czu extractor,
            ISequenceConverter textGrouper,
            INodeMapper textFilter = null,
            double scale = 1,
            string indentChars = "\t")
    {
        this.extractor = extractor;
        this.textGrouper = textGrouper;
        this.textFilter = textFilter;
        this.scale = scale;
        this.indentChars = indentChars;
    }

    /// <summary>
    /// Exports without line drawings.
    /// </summary>
    public string Export(ReportElement element)
    {
        return this.Export(element, false);
    }

    /// <summary>
    /// Every counter and the reading-order list are reset here, so numbering starts over on each
    /// call. They live in fields, so one instance must not export two pages at the same time.
    /// </summary>
    public string Export(ReportElement element, bool includeLineDrawings)
    {
        lineCount = 0;
        wordCount = 0;
        glyphCount = 0;
        regionCount = 0;
        groupCount = 0;
        readingOrderItems = new
                System.Collections.Generic.
                List<UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.
                     PageXmlDocument.PageXmlRegionRefIndexed>();
        // The id is built from the element's hash code. Created and LastChange read the clock
        // separately, so they can differ slightly.
        var uglyToad =
                new UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.
                        PageXmlDocument
                {
                    Metadata = new UglyToad.PdfPig.DocumentLayoutAnalysis.Export.
                            PAGE.PageXmlDocument.PageXmlMetadata
                    {
                        Created = System.DateTime.UtcNow,
                        LastChange = System.DateTime.UtcNow,
                        Creator = ResourceStrings.GetString(984734118),
                        Comments = textGrouper.GetType().Name + ResourceStrings.GetString(984734416) + extractor.
                                GetType().Name
                    },
                    PcGtsId = ResourceStrings.GetString(984735513) + element.GetHashCode().ToString()
                };
        uglyToad.Page = this.BuildPage(element, includeLineDrawings);
        return this.Serialize(uglyToad);
    }

    /// <summary>
    /// Scales and rounds each coordinate, flipping y so it counts down from the top edge, then
    /// clamps both to 1..scaled extent-1. With height 100 and scale 1, the point (0, 20) gives x 1
    /// and y 80. The upper clamp runs last, so it wins when a scaled extent is under 2.
    /// </summary>
    public static string FormatPoint(Point2D2 point, double width, double height, double scale)
    {
        var x = System.Math.Round(point.aaqg() * scale);
        var y = System.Math.Round((height - point.aaqh()) * scale);
        x = x > 1 ? x : 1;
        y = y > 1 ? y : 1;
        x = x < width * scale - 1 ? x : width * scale - 1;
        y = y < height * scale - 1 ? y : height * scale - 1;

        return x.ToString(ResourceStrings.GetString(984735507)) + ResourceStrings.GetString(984741302) +
                y.ToString(ResourceStrings.GetString(984735507));
    }

    private string FormatPoints(
            System.Collections.Generic.IEnumerable<Point2D2> points,
            double width,
            double height)
    {
        var imageWidth = width;
        var imageHeight = height;
        return string.Join(
                ResourceStrings.GetString(984740881),
                System.Linq.Enumerable.Select(
                        points,
                        f => FormatPoint(f, imageWidth, imageHeight, scale)));
    }

    /// <summary>
    /// The four points are written in this order as the polygon, so changing the order changes the
    /// outline.
    /// </summary>
    private string FormatPoints(PdfRectangle box, double width, double height)
    {
        return this.FormatPoints(
                new Point2D2[]
                {
                    box.sgh(),
                    box.sge(),
                    box.sgf(),
                    box.sgg()
                },
                width,
                height);
    }

    private
    UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.PageXmlDocument.PageXmlCoords
    ToCoords(PdfRectangle box, double width, double height)
    {
        return new
                UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.
                PageXmlDocument.PageXmlCoords
                {
                    Points = FormatPoints(box, width, height)
                };
    }

    /// <summary>
    /// Packs the colour as red + 256 * green + 65536 * blue, with red in the low byte. Each
    /// component is first scaled by 255 and rounded. Pure blue (0, 0, 1) gives 16711680. Mid grey
    /// (0.5, 0.5, 0.5) rounds each part to 128 and gives 128 + 32768 + 8388608 = 8421504.
    /// </summary>
    private string ToRgb(IColorSource source)
    {
        var (r, g, b) = source.GetColorTriple();
        var red = (int)System.Math.Round(255 * (float)r);
        var green = 256 * (int)System.Math.Round(255 * (float)g);
        var blue = 65536 * (int)System.Math.Round(255 * (float)b);
        return (red + green + blue).ToString();
    }

    private
    UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.PageXmlDocument.PageXmlPage
    BuildPage(ReportElement element, bool includeLineDrawings)
    {
        var pageXmlPage = new
                UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.
                PageXmlDocument.PageXmlPage
                {
                    ImageFilename = ResourceStrings.GetString(984714902),
                    ImageHeight = (int)System.Math.Round(element.GetSecondaryExtent() * scale),
                    ImageWidth = (int)System.Math.Round(element.GetPrimaryExtent() * scale)
                };

        var regions =
                new System.Collections.Generic.List<
                        UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.
                        PageXmlDocument.PageXmlRegion>();

        // Pages without text items skip grouping, and their reading order stays unset.
        var textImageBoxes = element.EnumerateItems(extractor).ToList();
        if (textImageBoxes.Count > 0)
        {
            var textRegions = textGrouper.MapToList(textImageBoxes);
            if (textFilter != null)
            {
                textRegions = textFilter.__nb1c7ba3cabe58b2c3dc94e54(textRegions).ToList();
            }

            // ToTextRegion fills readingOrderItems as a side effect, and Select is lazy, so the
            // entries exist only after AddRange has enumerated the regions. The Count check below
            // must stay after this call.
            regions.AddRange(
                    textRegions
                            .Select(
                                    r =>
                                            ToTextRegion(
                                                    r,
                                                    element.GetPrimaryExtent(),
                                                    element.GetSecondaryExtent())));
            if (readingOrderItems.Count > 0)
            {
                pageXmlPage.ReadingOrder = new UglyToad.PdfPig.DocumentLayoutAnalysis.
                        Export.PAGE.PageXmlDocument.PageXmlReadingOrder
                {
                    Item = new UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.
                            PageXmlDocument.PageXmlOrderedGroup
                    {
                        Items = readingOrderItems.ToArray(),
                        Id = ResourceStrings.GetString(984719981) + groupCount++
                    }
                };
            }
        }

        // Image regions follow the text regions, so their ids continue from the last text region.
        var imageImageBoxes = element.GetAuxiliaryItems().ToList();
        if (imageImageBoxes.Count > 0)
        {
            regions.AddRange(
                    imageImageBoxes.Select(
                            r =>
                                    ToImageRegion(
                                            r,
                                            element.GetPrimaryExtent(),
                                            element.GetSecondaryExtent())));
        }

        // Line drawings come last and are added only on request.
        if (includeLineDrawings)
        {
            var graphicLines = element.Grouping.juv();
            foreach (var p in graphicLines)
            {
                var r = ToLineDrawingRegion(p, element.GetPrimaryExtent(), element.GetSecondaryExtent());
                if (r != null)
                {
                    regions.Add(r);
                }
            }
        }

        pageXmlPage.Items = regions.ToArray();
        return pageXmlPage;
    }

    private
    UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.PageXmlDocument.
            PageXmlLineDrawingRegion
    ToLineDrawingRegion(EntryGroup group, double width, double height)
    {
        var bbox = group.aina();
        if (bbox.HasValue)
        {
            // The counter moves only when a region is made, so a group without a box leaves no gap
            // in the ids. BuildPage drops the returned null.
            regionCount++;

            var r = new UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.
                            PageXmlDocument.PageXmlLineDrawingRegion()
            {
                Coords = ToCoords(bbox.Value, width, height),
                Id = ResourceStrings.GetString(984735499) + regionCount
            };
            return r;
        }

        return null;
    }

    private
    UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.PageXmlDocument.
            PageXmlImageRegion
    ToImageRegion(PdfImage image, double width, double height)
    {
        regionCount++;
        var bbox = image.__nc5b8c643236b0d7e53c73792();
        var r = new UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.
                        PageXmlDocument.PageXmlImageRegion()
        {
            Coords = ToCoords(bbox, width, height),
            Id = ResourceStrings.GetString(984735499) + regionCount.ToString()
        };
        return r;
    }

    private
    UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.PageXmlDocument.
            PageXmlTextRegion
    ToTextRegion(ResourceRecord record, double width, double height)
    {
        // Pre-increment, so the first region id ends in 1. Text, image and line-drawing regions
        // share this prefix and the same counter, which keeps their ids distinct within a page.
        var regionId = ResourceStrings.GetString(984735499) + ++regionCount;
        // Only regions that went through textFilter get a reading-order entry, and a level of -1
        // or below keeps a region out of it. Index is the level itself, not the region's position
        // in the list.
        if (textFilter != null && record.GetLevel() > -1)
        {
            readingOrderItems.Add(
                    new UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.
                            PageXmlDocument.PageXmlRegionRefIndexed()
                    {
                        RegionRef = regionId,
                        Index = record.GetLevel()
                    });
        }

        var xmlar =
                new UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.
                        PageXmlDocument.PageXmlTextRegion
                {
                    Coords = ToCoords(record.GetBounds(), width, height),
                    Type = UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.
                            PageXmlDocument.PageXmlTextSimpleType.Paragraph,
                    TextLines = record.GetItems().Select(i => ToTextLine(i, width, height)).ToArray(),
                    TextEquivs = new[]
                    {
                        new UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.
                                PageXmlDocument.PageXmlTextEquiv
                        {
                            Unicode = record.GetJoinedText()
                        }
                    },
                    Id = regionId
                };
        return xmlar;
    }

    private
    UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.PageXmlDocument.
            PageXmlTextLine
    ToTextLine(OrientedBounds line, double width, double height)
    {
        // Line, word and glyph counters run across the whole page, not per region, so those ids
        // are unique within a page.
        lineCount++;

        var xmlResult =
                new UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.
                        PageXmlDocument.PageXmlTextLine
                {
                    Coords = ToCoords(line.GetQuad(), width, height),
                    Production = UglyToad.PdfPig.DocumentLayoutAnalysis.Export.
                                                 PAGE.PageXmlDocument.
                            PageXmlProductionSimpleType.Printed,
                    Words = line.GetItems().Select(g => ToWord(g, width, height)).ToArray(),
                    TextEquivs = new[]
                    {
                        new UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.
                                PageXmlDocument.PageXmlTextEquiv
                        {
                            Unicode = line.GetText()
                        }
                    },
                    Id = ResourceStrings.GetString(984735491) + lineCount
                };
        return xmlResult;
    }

    private
    UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.PageXmlDocument.
            PageXmlWord
    ToWord(ResourceSource word, double width, double height)
    {
        wordCount++;

        var xmlResult =
                new UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.
                        PageXmlDocument.PageXmlWord
                {
                    Coords = ToCoords(word.aaos(), width, height),
                    Glyphs = word.aaou().Select(g => ToGlyph(g, width, height)).ToArray(),
                    TextEquivs = new[]
                    {
                        new UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.
                                PageXmlDocument.PageXmlTextEquiv
                        {
                            Unicode = word.aaoq()
                        }
                    },
                    Id = ResourceStrings.GetString(984735547) + wordCount
                };
        return xmlResult;
    }

    private
    UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.PageXmlDocument.
            PageXmlGlyph
    ToGlyph(ShapeElement glyph, double width, double height)
    {
        glyphCount++;

        var xmlResult =
                new UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.
                        PageXmlDocument.PageXmlGlyph
                {
                    Coords = ToCoords(glyph.GetBrush(), width, height),
                    Ligature = false,
                    Production = UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.
                            PageXmlDocument.PageXmlProductionSimpleType.Printed,
                    TextStyle = new UglyToad.PdfPig.DocumentLayoutAnalysis.Export.
                                                 PAGE.PageXmlDocument.
                            PageXmlTextStyle
                    {
                        FontSize = (float)glyph.GetScale(),
                        FontFamily = glyph.GetFontName(),
                        TextColourRgb = ToRgb(glyph.GetPrimaryFill())
                    },
                    TextEquivs = new[]
                    {
                        new UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.
                                PageXmlDocument.PageXmlTextEquiv
                        {
                            Unicode = glyph.GetLabel()
                        }
                    },
                    Id = ResourceStrings.GetString(984735539) + glyphCount
                };
        return xmlResult;
    }

    private
            string
            Serialize(
                    UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.PageXmlDocument
                            document)
    {
        var xmlSerializer = new
                System.Xml.Serialization.XmlSerializer(
                        typeof(UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.
                               PageXmlDocument));
        var settings = new System.Xml.XmlWriterSettings
        {
            Encoding = System.Text.Encoding.UTF8,
            Indent = true,
            IndentChars = indentChars
        };

        // XmlSerializer.Serialize flushes the writer, so ToArray sees the whole document even
        // though it runs before the using blocks dispose the writer. Writing bytes rather than
        // using a StringWriter keeps the XML declaration at utf-8. Encoding.UTF8 also writes a
        // byte order mark, and GetString keeps it as a leading U+FEFF in the returned string.
        using (var memoryStream = new System.IO.MemoryStream())
        using (var xmlWriter = System.Xml.XmlWriter
                        .Create(memoryStream, settings))
        {
            xmlSerializer.Serialize(xmlWriter, document);
            return System.Text
                    .Encoding
                    .UTF8
                    .GetString(
                            memoryStream
                                    .ToArray());
        }
    }

    /// <summary>
    /// Reads a PAGE XML file from path. Malformed content surfaces as the InvalidOperationException
    /// that XmlSerializer throws.
    /// </summary>
    public static
    UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.PageXmlDocument
    Deserialize(
            string path)
    {
        var xmlSerializer = new
                System.Xml.Serialization.XmlSerializer(
                        typeof(UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.PageXmlDocument));
        using (var reader = System.Xml.XmlReader.Create(path))
        {
            return(
                UglyToad.PdfPig.DocumentLayoutAnalysis.Export.PAGE.PageXmlDocument)xmlSerializer.Deserialize(reader);
        }
    }
}
