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
    /// clamps both to 1..extent-1. With height 100 and scale 1, the point (0, 20) gives x 1 and y
    /// 80. The upper clamp runs last, so it wins when an extent is under 2.
    /// </summary>
    public static string FormatPoint(Point2D2 point, double width, double height, double scale)
    {
        var x = System.Math.Round(point.aaqg() * scale);
        var y = System.Math.Round((height - point.aaqh()) * scale);
        x = x > 1 ? x : 1;
        y = y > 1 ? y : 1;
        x = x < width - 1 ? x : width - 1;
        y = y < height - 1 ? y : height - 1;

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
internal sealed class Sentinel2 : Expression2, System.IEquatable<Expression2>
{
    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    private static readonly Sentinel2 instance = new Sentinel2();

    private Sentinel2()
    {
    }

    public static Sentinel2 GetInstance()
    {
        return instance;
    }

    public bool Equals(Expression2 other)
    {
        // The constructor is private, so only one instance exists and this amounts to reference
        // equality. A null argument gives false.
        return ReferenceEquals(this, other) || other is Sentinel2;
    }
}
/// <summary>
/// Stream over a Win32 file handle opened with CreateFile. position is tracked in a field alongside
/// the OS file pointer, and data moves through native memory in ReadBuffer and WriteBuffer.
/// </summary>
internal sealed class NativeFileStream : System.IO.Stream
{
    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool canRead;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool canWrite;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool canSeek;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.IntPtr handle;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    private long position;

    public NativeFileStream(string path, le mode, bus access, bsm share = bsm.Read)
    {
        handle = NativeFile.CreateFile(
                path,
                access,
                share,
                System.IntPtr.Zero,
                mode,
                bjo.None,
                System.IntPtr.Zero);
        // CreateFile signals failure with the invalid-handle value -1, not with zero. The error
        // code is read straight away, before any other call can overwrite it.
        if (handle == new System.IntPtr(-1))
        {
            var error = GetLastError();
            // Win32 error 2 is "file not found" and gets its own exception type. Every other code
            // becomes an IOException wrapping the exception built from that code.
            if (error == 2)
            {
                throw new System.IO.FileNotFoundException(
                        ResourceStrings.GetString(984716654),
                        path);
            }

            var execptionInner =
                    ResourceOwner
                            .adpi(error);
            throw new System.IO.IOException(
                    string.Format(
                            System.Globalization.CultureInfo.InvariantCulture,
                            ResourceStrings.GetString(984716560),
                            path),
                    execptionInner.adpd());
        }

        canRead = (access & bus.GenericRead) != 0;
        canWrite = (access & bus.GenericWrite) != 0;
        // Seeking is reported as available for any handle CreateFile returns, whatever kind of
        // file it names.
        canSeek = true;
    }

    public System.IntPtr GetHandle()
    {
        return handle;
    }

    private static int GetLastError()
    {
        return System.Runtime.InteropServices.Marshal.GetLastWin32Error();
    }

    public override void Flush()
    {
        if (!NativeFile.FlushFileBuffers(handle))
        {
            throw new System.IO.IOException(
                    ResourceStrings.GetString(984716598),
                    GetLastError());
        }
    }

    public override long Seek(long offset, System.IO.SeekOrigin origin)
    {
        if (!NativeFile.SetFilePointerEx(handle, offset, out var pos, origin))
        {
            throw new System.IO.IOException(
                    ResourceStrings.GetString(984716757),
                    GetLastError());
        }

        position = pos;
        return position;
    }

    public override void SetLength(long value)
    {
        // SetFilePointerEx moves the OS file pointer without updating position, so the old
        // position is restored further down.
        if (!NativeFile.SetFilePointerEx(handle, value, out _, System.IO.SeekOrigin.Begin))
        {
            throw new System.IO.IOException(
                    ResourceStrings.GetString(984716757),
                    GetLastError());
        }

        if (!NativeFile.SetEndOfFile(handle))
        {
            throw new System.IO.IOException(
                    ResourceStrings.GetString(984716787),
                    GetLastError());
        }

        // A position inside the new length is kept; otherwise the stream ends up at the new end.
        // With position 100, SetLength(50) leaves it at 50 and SetLength(200) leaves it at 100.
        if (position < value)
        {
            Seek(position, System.IO.SeekOrigin.Begin);
        }
        else
        {
            Seek(0, System.IO.SeekOrigin.End);
        }
    }

    public unsafe int ReadBuffer(System.IntPtr buffer, int offset, int count)
    {
        if (buffer == System.IntPtr.Zero)
        {
            throw new System.ArgumentNullException(ResourceStrings.GetString(984716673));
        }

        // offset is a byte offset added to the pointer without a check. The caller must keep
        // offset + count inside the native block.
        var ptr = (void*)((byte*)(void*)buffer + offset);

        if (!NativeFile.ReadFile(handle, new System.IntPtr(ptr), count, out var bytesRead, System.IntPtr.Zero))
        {
            throw new System.IO.IOException(
                    ResourceStrings.GetString(984716730),
                    GetLastError());
        }

        // position advances by the bytes actually read, which can be fewer than count. A
        // successful read of 0 bytes means end of file.
        position = position + bytesRead;
        return bytesRead;
    }

    public unsafe void WriteBuffer(System.IntPtr buffer, int offset, int count)
    {
        if (buffer == System.IntPtr.Zero)
        {
            throw new System.ArgumentNullException(ResourceStrings.GetString(984716876));
        }

        var ptr = (void*)((byte*)(void*)buffer + offset);

        if (!NativeFile.WriteFile(handle, new System.IntPtr(ptr), count, out var bytesWritten, System.IntPtr.Zero))
        {
            throw new System.IO.IOException(
                    ResourceStrings.GetString(984716865),
                    GetLastError());
        }

        // position advances by the bytes the OS reports as written.
        position = position + bytesWritten;
    }

    public override bool CanRead => canRead;

    public override bool CanSeek => canSeek;

    public override bool CanWrite => canWrite;

    public override long Length
    {
        get
        {
            // Asked of the OS on every access, not cached.
            if (!NativeFile.GetFileSizeEx(handle, out var length))
            {
                throw new System.IO.IOException(
                        ResourceStrings.GetString(984716903),
                        GetLastError());
            }

            return length;
        }
    }

    public override long Position
    {
        get => position;
        set
        {
            // Seek already stores the OS result in position; the assignment after it repeats that
            // value.
            Seek(value, System.IO.SeekOrigin.Begin);
            position = value;
        }
    }

    protected override void Dispose(bool disposing)
    {
        // The handle is zeroed after closing, so later calls see IntPtr.Zero rather than the
        // closed value.
        StringMarshaller.abty(handle);
        handle = System.IntPtr.Zero;
        base.Dispose(disposing);
    }
}
internal sealed class NullSink : ExportBase
{
    public const string Symbol = @"S";

    private NullSink()
    {
    }

    /// <summary>
    /// The only instance, since the constructor is private.
    /// </summary>
    public static readonly NullSink Instance = new NullSink();

    [System.Runtime.CompilerServices.SpecialName]
    public string Name()
    {
        return ResourceStrings.GetString(984692239);
    }

    public void WriteTo(Visitor visitor)
    {
        visitor.__n27040ec905b4561060aecdb6(false);
    }

    public void WriteToStream(System.IO.Stream stream)
    {
        StreamWriterExtensions.WriteText(
                stream,
                ResourceStrings.GetString(984692239),
                false);
        StreamWriterExtensions.WriteFalseByte(stream);
    }

    public override string ToString()
    {
        return ResourceStrings.GetString(984692239);
    }
}
internal struct ViewState2 : IStateBinder
{
    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 Plane0;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 Plane1;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 Plane2;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 Plane3;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 Plane4;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 Plane5;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 FlagBits;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public float IsClipped;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public float IsHidden;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public float Width;

    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    public float Height;

    [System.Runtime.CompilerServices.SpecialName]
    public int GetSlot()
    {
        // Returns the marshalled size of this struct. Field order and types therefore define the
        // native layout: six Vector4 planes, FlagBits, then four floats. Adding or reordering
        // fields changes both size and layout.
        return System.Runtime.InteropServices.Marshal.SizeOf(this);
    }

    public void SetState(SourceState state)
    {
        // state.yzn must hold at least six entries.
        Plane0 = state.yzn[0];
        Plane1 = state.yzn[1];
        Plane2 = state.yzn[2];
        Plane3 = state.yzn[3];
        Plane4 = state.yzn[4];
        Plane5 = state.yzn[5];

        // Copies flag bits 0 to 3 of yzo into the four components of FlagBits, as 1 or 0.
        for (var i = 0; i < 4; i++)
        {
            FlagBits[i] = devDept.Geometry.FlagsHelper.IsSet(
                     state.yzo,
                     (art)(1 << i))
                    ? 1
                    : 0;
        }

        // Clipped and Hidden are stored as the floats 0 or 1.
        IsClipped = devDept.Geometry.FlagsHelper.IsSet(state.yzo, art.Clipped)
                ? 1
                : 0;
        IsHidden = devDept.Geometry.FlagsHelper.IsSet(state.yzo, art.Hidden)
                ? 1
                : 0;
        Width = state.yzp.Width;
        Height = state.yzp.Height;
    }
}
internal sealed class IntStringMap : FontMap
{
    public IntStringMap(
            System.Collections.Generic.IReadOnlyDictionary<int, string> entries)
    {
        // Entries are added in the dictionary's enumeration order; the dictionary guarantees
        // unique keys.
        foreach (var d in entries)
        {
            gtf(d.Key, d.Value);
        }
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetTitle()
    {
        return ResourceStrings.GetString(984680079);
    }
}
[System.Runtime.InteropServices.GuidAttribute(
        "ea82e40d-51dc-4f33-93d4-db7c9125ae8c")]
internal sealed class NativeHandle6 : DocumentHandle2
{
    public NativeHandle6(System.IntPtr pointer) : base(pointer)
    {

    }

    public static explicit operator NativeHandle6(System.IntPtr pointer)
    {
        // Zero maps to null, so callers can test the result for null instead of getting a wrapper
        // around an empty pointer.
        return pointer == System.IntPtr.Zero ? null : new NativeHandle6(pointer);
    }
}
internal sealed class WrappedRef : ManagedResource<DocumentHandle>
{
    public static implicit operator DocumentHandle(WrappedRef wrapped)
    {
        // A null wrapper converts to null rather than throwing.
        return wrapped == null ? null : wrapped.Resource();
    }

    public WrappedRef(DocumentHandle resource, ResourceOwner owner, string name) : base(resource, owner, name)
    {
    }
}
[System.Runtime.InteropServices.GuidAttribute(
        "B64BB1B5-FD70-4df6-BF91-19D0A12455E3")]
internal sealed partial class NativeDescriptor : NativeComBase
{
    public NativeDescriptor(System.IntPtr pointer) : base(pointer)
    {
    }

    public NativeDescriptor(
            DocumentHandle3 owner,
            int length,
            BufferLayout layout,
            bjm pool,
            ExtraData extra) : base(System.IntPtr.Zero)
    {
        owner.fmz(length, layout, pool, extra, this, System.IntPtr.Zero);
    }

    public unsafe NativeDescriptor(
            DocumentHandle3 owner,
            int length,
            BufferLayout layout,
            bjm pool,
            ExtraData extra,
            ref System.IntPtr sharedHandle) : base(System.IntPtr.Zero)
    {
        // Cleared before the call. fixed pins it so its address stays valid while fmz has it, even
        // when the ref points into a heap object.
        sharedHandle = System.IntPtr.Zero;
        fixed (void* ptr = &sharedHandle)
        {
            owner.fmz(length, layout, pool, extra, this, new System.IntPtr(ptr));
        }
    }

    public static explicit operator NativeDescriptor(System.IntPtr pointer)
    {
        // Zero maps to null, as in the other pointer wrappers.
        return pointer == System.IntPtr.Zero ? null : new NativeDescriptor(pointer);
    }

    public SessionState GetDesc()
    {
        this.pbj(out var pSize);
        return pSize;
    }

    public BufferView Map(int offset, int size, BufferFlags flags)
    {
        this.pbh(offset, size, out var pTask, flags);
        // The zero-size substitution comes after pbh, so pbh is called with size 0. Only the
        // returned view gets the size from GetDesc().Flags.
        if (size == 0)
        {
            size = this.GetDesc().Flags;
        }

        // The view is writable unless ReadOnly is among the flags.
        return new BufferView(
                pTask,
                size,
                true,
                (flags & BufferFlags.ReadOnly) == 0);
    }

    public System.IntPtr MapPointer(int offset, int size, BufferFlags flags)
    {
        // Unlike Map, a zero size is replaced before pbh, so pbh never sees 0 here.
        if (size == 0)
        {
            size = this.GetDesc().Flags;
        }

        this.pbh(offset, size, out var pTask, flags);
        return pTask;
    }
}
internal sealed class NativeBuffer5
{
    internal struct NativeHeader
    {
        [System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Left;

        [System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Top;

        [System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Right;

        [System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Bottom;

        [System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Flags;

        [System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never)]
        public System.IntPtr Buffer;

        internal void Free()
        {
            // A zero Buffer means nothing was allocated.
            if (Buffer != System.IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
            }
        }
    }

    public int[] Items;

    public int Left;

    public int Top;

    public int Right;

    public int Bottom;

    public int Flags;

    internal System.IntPtr Handle;

    internal void Release(ref NativeBuffer5.NativeHeader header)
    {
        header.Free();
    }

    internal void ReadFrom(ref NativeBuffer5.NativeHeader header)
    {
        Left = header.Left;
        Top = header.Top;
        Right = header.Right;
        Bottom = header.Bottom;
        Flags = header.Flags;
        // Only the pointer is taken over; Items is left unchanged.
        Handle = header.Buffer;
    }

    internal void WriteTo(ref NativeBuffer5.NativeHeader header)
    {
        header.Left = Left;
        header.Top = Top;
        header.Right = Right;
        header.Bottom = Bottom;
        header.Flags = Flags;
        header.Buffer = System.IntPtr.Zero;

        if (Items != null)
        {
            // Four bytes per int, so 10 items take 40 bytes. The block belongs to the header and
            // is released through Release. Buffer stays zero when Items is null.
            header.Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(Items.Length * 4);
        }
    }
}
[System.Runtime.InteropServices.GuidAttribute(
        "0c733a82-2a1c-11ce-ade5-00aa0044773d")]
internal sealed class NativeReference : ComObjectBase
{
    public NativeReference(System.IntPtr pointer) : base(pointer)
    {
    }

    public static explicit operator NativeReference(System.IntPtr pointer)
    {
        // Zero maps to null rather than a wrapper around an empty pointer.
        return pointer == System.IntPtr.Zero ? null : new NativeReference(pointer);
    }
}
