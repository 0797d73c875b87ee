/*
 * Builds a PDF file through a single IDataBuffer writer. Pages are either created blank or
 * imported from another parsed document, and other documents and encoded streams are registered as
 * handles whose object references are reserved up front. Imported pages are copied object by
 * object through DictionaryExtensions.ImportObject, using one import map per source, and their
 * link annotations can be rewritten by a caller-supplied handler. Nothing page-level is emitted
 * until WriteDocument runs from ToArray or Dispose. It writes the registered handles, the pages, a
 * Pages tree with at most 25 kids per leaf node, outlines, optional conformance metadata, the
 * catalog, the Info dictionary and the trailer. The finished flag then stops Dispose from writing
 * a second time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

internal sealed class PdfDocument : IDisposable
{
    /// <summary>
    /// The single output sink. Every object, reserved reference and the trailer goes through it,
    /// and its writable state is toggled around content-stream writes.
    /// </summary>
    private readonly IDataBuffer writer;
    /// <summary>
    /// Set at the end of WriteDocument, so Dispose does not write the document again after ToArray
    /// has already done so.
    /// </summary>
    private bool finished;
    /// <summary>
    /// Incremented once on each AddStream call.
    /// </summary>
    private int streamCounter;
    /// <summary>
    /// The default value means no conformance level. Any other value makes AddStream throw and adds
    /// metadata to the catalog in WriteDocument.
    /// </summary>
    private ChannelLayout conformance;
    private SequenceFlattener outlines;
    /// <summary>
    /// Pages keyed by their 1-based number. WriteDocument writes them in this dictionary's
    /// enumeration order.
    /// </summary>
    private readonly Dictionary<int, PdfPage> pages = new Dictionary<int, PdfPage>();
    /// <summary>
    /// Imported documents and encoded streams, keyed by the Guid in their ObjectHandle. Each one is
    /// written into its reserved reference at the start of WriteDocument.
    /// </summary>
    private readonly Dictionary<Guid, ResourceEntry> objectHandles = new Dictionary<Guid, ResourceEntry>();
    /// <summary>
    /// Passed to ConformanceWriter.WriteMetadata when a conformance level is set.
    /// </summary>
    private decimal version = 1.7m;
    /// <summary>
    /// WriteDocument reads this only to decide whether an Info dictionary built from info is
    /// written. It defaults to true.
    /// </summary>
    private bool shareResources = true;
    private DocumentInfo info = new DocumentInfo();
    /// <summary>
    /// One import map per source compiler, shared by WriteResource and both page-import paths so
    /// repeated imports from one source use the same map. The weak table does not keep a compiler
    /// alive.
    /// </summary>
    private readonly ConditionalWeakTable<IBlobCompiler, Dictionary<PageKey, KeyWrapper>> resourceMaps = new ConditionalWeakTable<IBlobCompiler, Dictionary<PageKey, KeyWrapper>>();
    /// <summary>
    /// Page layers of an imported source, keyed by 1-based page number. They are built on the first
    /// AddPage call for a GlyphRun and reused after that.
    /// </summary>
    private readonly ConditionalWeakTable<GlyphRun, Dictionary<int, PageLayer>> pageLayers = new ConditionalWeakTable<GlyphRun, Dictionary<int, PageLayer>>();

    /// <summary>
    /// Fixed ProcSet array set on every page in WriteDocument. Its first name comes from the string
    /// table; the rest are Text, ImageB, ImageC and ImageI.
    /// </summary>
    private static readonly ReadOnlyCommandList procSetArray = new ReadOnlyCommandList(new List<InternedString>
    {
        InternedString.Get(StringTable.Get(873971908)),
        InternedString.Text,
        InternedString.ImageB,
        InternedString.ImageC,
        InternedString.ImageI
    });

    /// <summary>
    /// Writes into an owned in-memory stream with a version limit of 1.7, so ToArray can return
    /// that buffer's contents directly.
    /// </summary>
    public PdfDocument()
    {
        writer = new PdfStreamWriter(new MemoryStream(), true, null, new Action<decimal>(value => version = value));
        writer.SetLimit(1.7m);
    }

    /// <summary>
    /// Same in-memory setup as the parameterless constructor, but the version limit is taken from
    /// the argument.
    /// </summary>
    public PdfDocument(decimal version)
    {
        writer = new PdfStreamWriter(new MemoryStream(), true, null, new Action<decimal>(value => version = value));
        writer.SetLimit(version);
    }

    /// <summary>
    /// Writes into the caller's stream. ownsStream and recordWriter are handed to the chosen writer
    /// unchanged.
    /// </summary>
    public PdfDocument(Stream stream, bool ownsStream = false, TextDirection mode = default, decimal version = 1.7m, IRecordWriter recordWriter = null)
    {
        // Vertical selects CompressedStreamWriter; every other TextDirection value, including the
        // default, selects PdfStreamWriter.
        if (mode == TextDirection.Vertical)
        {
            writer = new CompressedStreamWriter(stream, ownsStream, recordWriter, new Action<decimal>(value => version = value));
        }
        else
        {
            writer = new PdfStreamWriter(stream, ownsStream, recordWriter, new Action<decimal>(value => version = value));
        }
        // The limit comes from the version argument, which is 1.7 unless given.
        writer.SetLimit(version);
    }

    public ChannelLayout GetConformance()
    {
        return conformance;
    }

    public void SetConformance(ChannelLayout value)
    {
        conformance = value;
    }

    public bool GetShareResources()
    {
        return shareResources;
    }

    public void SetShareResources(bool value)
    {
        shareResources = value;
    }

    public DocumentInfo GetInfo()
    {
        return info;
    }

    public void SetInfo(DocumentInfo value)
    {
        info = value;
    }

    public SequenceFlattener GetOutlines()
    {
        return outlines;
    }

    public void SetOutlines(SequenceFlattener value)
    {
        outlines = value;
    }

    /// <summary>
    /// Returns the live dictionary behind a read-only view, so pages added later appear in it.
    /// </summary>
    public IReadOnlyDictionary<int, PdfPage> Pages()
    {
        return pages;
    }

    internal IReadOnlyDictionary<Guid, ResourceEntry> ObjectHandles()
    {
        return objectHandles;
    }

    /// <summary>
    /// Parses the bytes and checks that the trailer carries Root, Size and Info, stopping at the
    /// first failure with a single message. errors is assigned before any check, so callers get a
    /// list even on success, when it is empty. A parse exception is turned into a false result
    /// carrying the exception message rather than propagating.
    /// </summary>
    public bool Validate(IReadOnlyList<byte> data, out IReadOnlyList<string> errors)
    {
        List<string> messages = new List<string>();
        errors = messages;
        try
        {
            if (data == null)
            {
                messages.Add(StringTable.Get(873972018));
                return false;
            }
            if (data.Count == 0)
            {
                messages.Add(StringTable.Get(873971986));
                return false;
            }
            DataTable table = TableReader2.ReadTable(new ByteReader((IByteStream2)new ByteListStream(data)));
            if (table.GetTrailer().GetRoot() == null)
            {
                messages.Add(StringTable.Get(873972083));
                return false;
            }
            if (table.GetTrailer().GetSize() == null)
            {
                messages.Add(StringTable.Get(873972113));
                return false;
            }
            if (table.GetTrailer().GetInfo() == null)
            {
                messages.Add(StringTable.Get(873973304));
                return false;
            }
            return true;
        }
        catch (Exception ex)
        {
            messages.Add(ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Parses the bytes immediately, so malformed data fails here, wrapped in
    /// InvalidOperationException. Only an object reference is reserved now; the imported content is
    /// written into that reference when WriteDocument resolves the entry.
    /// </summary>
    public ObjectHandle ImportDocument(IReadOnlyList<byte> data)
    {
        try
        {
            DataTable table = TableReader2.ReadTable(new ByteReader((IByteStream2)new ByteListStream(data)));
            Guid id = Guid.NewGuid();
            ObjectHandle handle = new ObjectHandle(id, writer.CreateItem());
            objectHandles[id] = new ResourceEntry(handle, new ImportedDocumentReader(table, data));
            return handle;
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException(StringTable.Get(873973317), ex);
        }
    }

    /// <summary>
    /// Throws NotSupportedException whenever a conformance level is set. Otherwise the source is
    /// encoded now and a reference is reserved, and the encoded data is written into that reference
    /// during WriteDocument.
    /// </summary>
    public ObjectHandle AddStream(StreamSource source)
    {
        if (GetConformance() != default)
        {
            throw new NotSupportedException(string.Format(StringTable.Get(873973499), GetConformance(), StringTable.Get(873973548)));
        }
        Guid id = Guid.NewGuid();
        InternedString.Get(string.Format(StringTable.Get(873973510), streamCounter++));
        ObjectHandle handle = new ObjectHandle(id, writer.CreateItem());
        objectHandles[id] = new ResourceEntry(handle, new FontMetricsReader(StreamEncoder.Encode(source)));
        return handle;
    }

    /// <summary>
    /// Wraps the map and raw bytes as a CachedValue and writes it at once, returning the writer's
    /// reference to the new object.
    /// </summary>
    internal KeyWrapper WriteObject(PropertyMap map, byte[] data)
    {
        CachedValue cached = new CachedValue(map, data);
        return writer.WriteObject(cached);
    }

    /// <summary>
    /// Negative sizes throw, but zero is accepted. The page takes the lowest number from 1 to
    /// pages.Count that is not yet used, or pages.Count + 1 if none is free. For example, with
    /// pages 1 and 3 present, the loop finds 1 taken, then 2 missing, and creates page 2.
    /// </summary>
    public PdfPage AddPage(double width, double height)
    {
        if (width < 0d)
        {
            throw new ArgumentOutOfRangeException(StringTable.Get(873973517), string.Format(StringTable.Get(873973624), width));
        }
        if (height < 0d)
        {
            throw new ArgumentOutOfRangeException(StringTable.Get(873973574), string.Format(StringTable.Get(873973581), height));
        }
        PdfPage page = null;
        for (int i = 0; i < pages.Count; i++)
        {
            if (!pages.ContainsKey(i + 1))
            {
                page = new PdfPage(i + 1, this);
                break;
            }
        }
        if (page == null)
        {
            page = new PdfPage(pages.Count + 1, this);
        }
        // Only the media box is stored here. WriteDocument turns it into a MediaBox array when no
        // imported MediaBox entry exists.
        page.SetMediaBox(new RotatedRectangle(0d, 0d, width, height));
        pages[page.GetNumber()] = page;
        return page;
    }

    /// <summary>
    /// Width and height come from MatrixFactory.TryGetSize. A default size, or one it cannot read,
    /// throws ArgumentException.
    /// </summary>
    public PdfPage AddPage(Matrix2D size, bool keepOrientation)
    {
        if (size == default)
        {
            throw new ArgumentException(StringTable.Get(873973656), StringTable.Get(873972777));
        }
        RotatedRectangle bounds;
        if (!MatrixFactory.TryGetSize(size, out bounds))
        {
            throw new ArgumentException(string.Format(StringTable.Get(873972756), size));
        }
        // When keepOrientation is false the dimensions are swapped. For example, bounds 200 wide
        // and 300 high call AddPage(300, 200).
        if (!keepOrientation)
        {
            return AddPage(bounds.Height(), bounds.Width());
        }
        return AddPage(bounds.Width(), bounds.Height());
    }

    /// <summary>
    /// Imports one value from another source into this writer. The compiler's import map is created
    /// on first use, so later imports from the same compiler share it.
    /// </summary>
    internal Expression2 WriteResource(IBlobCompiler compiler, Expression2 value)
    {
        Dictionary<PageKey, KeyWrapper> resourceMap;
        if (!resourceMaps.TryGetValue(compiler, out resourceMap))
        {
            resourceMap = new Dictionary<PageKey, KeyWrapper>();
            resourceMaps.Add(compiler, resourceMap);
        }
        return DictionaryExtensions.ImportObject(writer, value, compiler, resourceMap, null);
    }

    public PdfPage AddPage(GlyphRun source, int pageNumber)
    {
        return AddPage(source, pageNumber, (Func<ResourceHolder2, ResourceHolder2>)null);
    }

    /// <summary>
    /// Copies one page of an already-parsed source into this document and numbers it pages.Count +
    /// 1. Inherited Resources, MediaBox, CropBox and Rotate are read from the layer's children
    /// first, and the page's own entries are then imported over them. When linkHandler is given, it
    /// can swap the action of each link annotation.
    /// </summary>
    public PdfPage AddPage(GlyphRun source, int pageNumber, Func<ResourceHolder2, ResourceHolder2> linkHandler)
    {
        IBlobCompiler compiler = source.Reader.GetCompiler();
        Dictionary<PageKey, KeyWrapper> resourceMap;
        if (!resourceMaps.TryGetValue(compiler, out resourceMap))
        {
            resourceMap = new Dictionary<PageKey, KeyWrapper>();
            resourceMaps.Add(compiler, resourceMap);
        }

        Dictionary<int, PageLayer> layers;
        if (!pageLayers.TryGetValue(source, out layers))
        {
            layers = new Dictionary<int, PageLayer>();
            // Numbers follow the enumeration order of the source's page tree, starting at 1, so
            // pageNumber 1 is the first page enumerated.
            int number = 1;
            foreach ((PropertyMap content, IReadOnlyList<PropertyMap> children) in DictionaryExtensions.EnumerateDependents(source.Reader.Trailer.GetRoot().GetPages(), null))
            {
                PageLayer pageLayer = new PageLayer();
                pageLayer.SetContent(content);
                pageLayer.SetChildren(children);
                layers[number] = pageLayer;
                number++;
            }
            pageLayers.Add(source, layers);
        }

        PageLayer layer;
        // This check runs after the layer cache is built, so an unknown page number still leaves
        // the source's page list cached before KeyNotFoundException is thrown.
        if (!layers.TryGetValue(pageNumber, out layer))
        {
            throw new KeyNotFoundException(string.Format(StringTable.Get(873972832), pageNumber));
        }

        PageLayout layout = source.GetPageLayout(pageNumber);
        List<PdfPage.ImportedContent> contents = new List<PdfPage.ImportedContent>();

        Expression2 contentsValue;
        // Only referenced content streams are imported. A single reference becomes one
        // ImportedContent; in an array, each KeyWrapper item is imported and any direct element is
        // skipped.
        if (layer.GetContent().TryGet(InternedString.Contents, out contentsValue))
        {
            // The writer is put into its non-writable state for the stream imports, and the
            // previous state is restored afterwards. WriteDocument does the same around page
            // content.
            bool wasReadable = writer.IsReadable();
            writer.SetWritable(false);
            if (contentsValue is ReadOnlyCommandList contentArray)
            {
                foreach (Expression2 item in contentArray.GetValue())
                {
                    if (item is KeyWrapper itemReference)
                    {
                        contents.Add(new PdfPage.ImportedContent(DictionaryExtensions.ImportObject(writer, itemReference, compiler, resourceMap, null) as KeyWrapper));
                    }
                }
            }
            else if (contentsValue is KeyWrapper contentReference)
            {
                contents.Add(new PdfPage.ImportedContent(DictionaryExtensions.ImportObject(writer, contentReference, compiler, resourceMap, null) as KeyWrapper));
            }
            writer.SetWritable(wasReadable);
        }

        Dictionary<InternedString, Expression2> entries = new Dictionary<InternedString, Expression2>();
        List<(PropertyMap, ResourceHolder2)> linkOverrides = new List<(PropertyMap, ResourceHolder2)>();
        Dictionary<InternedString, Expression2> resources = new Dictionary<InternedString, Expression2>();

        // The children maps are read in order. For MediaBox, CropBox and Rotate, the last map that
        // has the key wins; Resources from all of them are merged into one dictionary.
        foreach (PropertyMap parent in layer.GetChildren())
        {
            if (parent.TryGet(InternedString.Resources, out Expression2 inheritedResources))
            {
                MergeResources(inheritedResources, resources, compiler, resourceMap);
            }
            if (parent.TryGet(InternedString.MediaBox, out Expression2 mediaBox))
            {
                entries[InternedString.MediaBox] = DictionaryExtensions.ImportObject(writer, mediaBox, compiler, resourceMap, null);
            }
            if (parent.TryGet(InternedString.CropBox, out Expression2 cropBox))
            {
                entries[InternedString.CropBox] = DictionaryExtensions.ImportObject(writer, cropBox, compiler, resourceMap, null);
            }
            if (parent.TryGet(InternedString.Rotate, out Expression2 rotate))
            {
                entries[InternedString.Rotate] = DictionaryExtensions.ImportObject(writer, rotate, compiler, resourceMap, null);
            }
        }

        foreach (KeyValuePair<string, Expression2> entry in layer.GetContent().GetValue())
        {
            // Contents was handled above. Parent and Type are skipped because WriteDocument sets
            // both on every page.
            if (entry.Key == (string)InternedString.Contents || entry.Key == (string)InternedString.Parent || entry.Key == (string)InternedString.Type)
            {
                continue;
            }

            // Page-level resources are merged after the inherited ones, into the same dictionary.
            if (entry.Key == (string)InternedString.Resources)
            {
                MergeResources(entry.Value, resources, compiler, resourceMap);
            }
            else if (entry.Key == (string)InternedString.Annots)
            {
                // An indirect Annots value is resolved first. If it cannot be resolved, or the
                // result is not an array, the page gets no Annots entry at all.
                Expression2 annotations = entry.Value;
                if (entry.Value is KeyWrapper annotationsReference)
                {
                    ResourceHandle handle = compiler.CreateResource(annotationsReference.GetValue());
                    if (handle == null)
                    {
                        continue;
                    }
                    annotations = handle.GetValue();
                }
                if (annotations is ReadOnlyCommandList annotationArray)
                {
                    List<Expression2> imported = new List<Expression2>();
                    foreach (Expression2 item in annotationArray.GetValue())
                    {
                        // Elements that do not resolve to a map are dropped.
                        PropertyMap annotation = ResolveMap(item, compiler);
                        if (annotation == null)
                        {
                            continue;
                        }
                        if (annotation.TryGet(InternedString.Subtype, out Expression2 subtype)
                            && subtype is InternedString subtypeName && subtypeName == InternedString.Link)
                        {
                            // Without a handler, link annotations are dropped from the page. With
                            // one, a link is still dropped if its action cannot be read or if the
                            // handler returns null.
                            if (linkHandler == null)
                            {
                                continue;
                            }
                            ResourceHolder2 original = layout.resources.GetLinkAction(annotation);
                            if (original == null)
                            {
                                continue;
                            }
                            ResourceHolder2 replacement = linkHandler(original);
                            if (replacement == null)
                            {
                                continue;
                            }
                            // Only a different action object counts as a change; returning the
                            // original keeps the annotation as a plain import. A changed
                            // annotation is imported but kept in linkOverrides instead of Annots.
                            // WriteDocument appends it with the new action once page references
                            // exist.
                            if (!ReferenceEquals(replacement, original))
                            {
                                PropertyMap importedAnnotation = (PropertyMap)DictionaryExtensions.ImportObject(writer, annotation, compiler, resourceMap, null);
                                linkOverrides.Add((importedAnnotation, replacement));
                                continue;
                            }
                        }
                        imported.Add(DictionaryExtensions.ImportObject(writer, annotation, compiler, resourceMap, null));
                    }
                    // Annots is stored as a direct array of the kept annotations. It can be empty
                    // when every element was dropped or moved to linkOverrides.
                    entries[InternedString.Annots] = new ReadOnlyCommandList(imported);
                }
            }
            else
            {
                // Any other key, including MediaBox, CropBox and Rotate, is imported as-is and
                // replaces a value taken from the children.
                entries[InternedString.Get(entry.Key)] = DictionaryExtensions.ImportObject(writer, entry.Value, compiler, resourceMap, null);
            }
        }

        // Resources is always set, as an empty map when neither the page nor its children had one.
        entries[InternedString.Resources] = new PropertyMap((IReadOnlyDictionary<InternedString, Expression2>)resources);
        PdfPage page = new PdfPage(pages.Count + 1, this, contents, entries, linkOverrides);
        pages[page.GetNumber()] = page;
        return page;
    }

    /// <summary>
    /// References for every Pages node and every page are reserved before any page is written. This
    /// lets page Parent entries, outline destinations and rewritten link actions point at objects
    /// that are written later.
    /// </summary>
    private void WriteDocument()
    {
        // Each registered import or stream is written into the reference reserved when it was
        // added.
        foreach (KeyValuePair<Guid, ResourceEntry> entry in objectHandles)
        {
            entry.Value.Writer.ResolveReference(writer, entry.Value.Handle.GetContent());
        }

        // One leaf Pages node per 25 pages, rounded up. For example, 60 pages give 3 nodes holding
        // 25, 25 and 10 pages, and zero pages give no nodes.
        int nodeCount = (int)Math.Ceiling(decimal.Divide(Pages().Count, 25m));
        List<KeyWrapper> nodeReferences = new List<KeyWrapper>();
        List<List<KeyWrapper>> nodeKids = new List<List<KeyWrapper>>();
        List<Dictionary<InternedString, Expression2>> nodes = new List<Dictionary<InternedString, Expression2>>();
        for (int i = 0; i < nodeCount; i++)
        {
            nodes.Add(new Dictionary<InternedString, Expression2> { { InternedString.Type, InternedString.Pages } });
            nodeKids.Add(new List<KeyWrapper>());
            nodeReferences.Add(writer.CreateItem());
        }

        int nodeIndex = 0;
        // Every page gets a reserved reference up front, so destinations can target pages later in
        // the loop.
        Dictionary<int, KeyWrapper> pageReferences = pages.ToDictionary(pair => pair.Key, pair => writer.CreateItem());
        foreach (KeyValuePair<int, PdfPage> pair in pages)
        {
            Dictionary<InternedString, Expression2> entries = pair.Value.Entries;
            // Type, Parent and ProcSet are set on every page, replacing anything imported under
            // those keys.
            entries[InternedString.Type] = InternedString.Page;
            entries[InternedString.Parent] = nodeReferences[nodeIndex];
            entries[InternedString.ProcSet] = procSetArray;
            // An imported MediaBox takes priority. Otherwise the page's own media box is written
            // as a four-number array.
            if (!entries.ContainsKey(InternedString.MediaBox))
            {
                entries[InternedString.MediaBox] = ToRectangleArray(pair.Value.GetMediaBox());
            }
            // A rotation set on the page overrides any Rotate copied from an imported page.
            if (pair.Value.Rotation.HasValue)
            {
                entries[InternedString.Rotate] = new NumericObject((decimal)pair.Value.Rotation.Value);
            }

            bool wasReadable = writer.IsReadable();
            writer.SetWritable(false);
            // Only visible content is written. None gives a freshly written empty stream, one
            // gives a single value, and several give an array in their original order.
            List<PdfPage.PageContent> visible = pair.Value.Contents.Where(content => content.IsVisible()).ToList();
            if (visible.Count == 0)
            {
                entries[InternedString.Contents] = new PdfPage.EmptyContent().Write(writer);
            }
            else if (visible.Count == 1)
            {
                entries[InternedString.Contents] = visible[0].Write(writer);
            }
            else
            {
                List<Expression2> streams = new List<Expression2>();
                foreach (PdfPage.PageContent content in visible)
                {
                    streams.Add(content.Write(writer));
                }
                entries[InternedString.Contents] = new ReadOnlyCommandList(streams);
            }
            writer.SetWritable(wasReadable);

            // Rewritten link annotations are appended after the annotations already in Annots.
            if (pair.Value.LinkOverrides != null && pair.Value.LinkOverrides.Count > 0)
            {
                List<Expression2> annotations = new List<Expression2>();
                if (entries.TryGetValue(InternedString.Annots, out Expression2 existing))
                {
                    // This cast assumes Annots on an imported page is always a direct array.
                    // AddPage only ever stores a ReadOnlyCommandList there.
                    annotations.AddRange(((ReadOnlyCommandList)existing).GetValue());
                }
                foreach ((PropertyMap annotation, ResourceHolder2 action) in pair.Value.LinkOverrides)
                {
                    annotations.Add(ReplaceAction(annotation, action, pageReferences));
                }
                entries[InternedString.Annots] = new ReadOnlyCommandList(annotations);
            }

            // The page is written into its reserved reference and recorded as a kid of the current
            // node. Once that node holds 25 kids, later pages go to the next node.
            nodeKids[nodeIndex].Add(writer.WriteObject(new PropertyMap((IReadOnlyDictionary<InternedString, Expression2>)entries), pageReferences[pair.Key]));
            if (nodeKids[nodeIndex].Count >= 25)
            {
                nodeIndex++;
            }
        }

        // This key temporarily holds each node's reserved reference inside the node dictionary. It
        // is removed before the node is written.
        InternedString countKey = InternedString.Get(StringTable.Get(873972917));
        for (int i = 0; i < nodes.Count; i++)
        {
            nodes[i][InternedString.Kids] = new ReadOnlyCommandList(nodeKids[i]);
            // On a leaf node, Count equals its number of page kids.
            nodes[i][InternedString.Count] = new NumericObject((decimal)nodeKids[i].Count);
            nodes[i][countKey] = nodeReferences[i];
        }

        Dictionary<InternedString, Expression2> catalog = new Dictionary<InternedString, Expression2> { { InternedString.Type, InternedString.Catalog } };
        // With 1 to 25 pages, the single node is written as the catalog's Pages root with no
        // Parent. More nodes, or none at all, go to BuildPageTree; with zero pages it writes a
        // root that has no kids and a Count of 0.
        if (nodes.Count == 1)
        {
            Dictionary<InternedString, Expression2> rootNode = nodes[0];
            KeyWrapper rootNodeReference = rootNode[countKey] as KeyWrapper;
            // Removing the temporary key keeps it out of the written root node.
            rootNode.Remove(countKey);
            catalog[InternedString.Pages] = writer.WriteObject(new PropertyMap((IReadOnlyDictionary<InternedString, Expression2>)rootNode), rootNodeReference);
        }
        else
        {
            (int, KeyWrapper) tree = BuildPageTree(nodes, null, countKey);
            catalog[InternedString.Pages] = tree.Item2;
        }

        // Count on the outline root is the number of top-level items only. First and Last come
        // from the references that WriteOutlineItems returns.
        if (GetOutlines() != null && GetOutlines().GetSequences().Count > 0)
        {
            KeyWrapper[] items = WriteOutlineItems(GetOutlines().GetSequences(), pageReferences, null);
            Dictionary<InternedString, Expression2> outlineRoot = new Dictionary<InternedString, Expression2>
            {
                { InternedString.Type, InternedString.Outlines },
                { InternedString.Count, new NumericObject((decimal)GetOutlines().GetSequences().Count) },
                { InternedString.First, items[0] },
                { InternedString.Last, items[items.Length - 1] }
            };
            catalog[InternedString.Outlines] = writer.WriteObject(new PropertyMap((IReadOnlyDictionary<InternedString, Expression2>)outlineRoot));
        }

        // Conformance metadata is added to the catalog before the catalog is written. The three
        // listed layouts also get DefaultMappings entries.
        if (GetConformance() != default)
        {
            ConformanceWriter.WriteMetadata(catalog, obj => writer.WriteObject(obj), GetInfo(), GetConformance(), version);
            switch (GetConformance())
            {
                case ChannelLayout.Layout1A:
                case ChannelLayout.Layout2A:
                case ChannelLayout.Layout3A:
                    DefaultMappings.Populate(catalog);
                    break;
            }
        }

        PropertyMap root = new PropertyMap((IReadOnlyDictionary<InternedString, Expression2>)catalog);
        // Pages and outlines are already written at this point, so the catalog only holds
        // references to them.
        KeyWrapper rootReference = writer.WriteObject(root);
        KeyWrapper infoReference = null;
        // No Info dictionary is written when shareResources is false or when every info field is
        // null. Because producer has a default value, the dictionary is non-empty unless that
        // value is cleared.
        if (GetShareResources())
        {
            Dictionary<InternedString, Expression2> infoEntries = GetInfo().BuildInfoDictionary();
            if (infoEntries.Count > 0)
            {
                PropertyMap infoMap = new PropertyMap((IReadOnlyDictionary<InternedString, Expression2>)infoEntries);
                infoReference = writer.WriteObject(infoMap);
            }
        }
        // infoReference stays null when no Info dictionary was written.
        writer.WriteTrailer(rootReference, infoReference);
        finished = true;
    }

    /// <summary>
    /// Writes the document and returns its bytes. When the writer's stream is a MemoryStream, its
    /// whole contents are returned. Any other stream must be seekable and is read from position 0
    /// to its end; otherwise InvalidOperationException is thrown.
    /// </summary>
    public byte[] ToArray()
    {
        WriteDocument();
        if (writer.GetStream() is MemoryStream memory)
        {
            return memory.ToArray();
        }
        if (!writer.GetStream().CanSeek)
        {
            throw new InvalidOperationException(StringTable.Get(873972906));
        }
        using (MemoryStream copy = new MemoryStream())
        {
            // After the copy, the stream is left positioned at its end.
            writer.GetStream().Seek(0L, SeekOrigin.Begin);
            writer.GetStream().CopyTo(copy);
            return copy.ToArray();
        }
    }

    /// <summary>
    /// Emits the third corner's X and Y, then the second corner's X and Y, each converted from
    /// double to decimal.
    /// </summary>
    private static ReadOnlyCommandList ToRectangleArray(RotatedRectangle box)
    {
        return new ReadOnlyCommandList(new NumericObject[]
        {
            new NumericObject((decimal)box.ThirdCorner().GetX()),
            new NumericObject((decimal)box.ThirdCorner().GetY()),
            new NumericObject((decimal)box.SecondCorner().GetX()),
            new NumericObject((decimal)box.SecondCorner().GetY())
        });
    }

    /// <summary>
    /// Writes one level of outline items, recursing into children, and returns their references in
    /// order so the caller can set First and Last. All sibling references are reserved before any
    /// item is written, so Prev and Next can point forward. Each item's Count is its number of
    /// direct children.
    /// </summary>
    private KeyWrapper[] WriteOutlineItems(IReadOnlyList<OutlineItem> items, Dictionary<int, KeyWrapper> pageReferences, KeyWrapper parent)
    {
        KeyWrapper[] references = new KeyWrapper[items.Count];
        for (int i = 0; i < items.Count; i++)
        {
            references[i] = writer.CreateItem();
        }
        for (int i = 0; i < items.Count; i++)
        {
            OutlineItem item = items[i];
            KeyWrapper itemReference = references[i];
            Dictionary<InternedString, Expression2> entries = new Dictionary<InternedString, Expression2>
            {
                { InternedString.Title, new EncodedText(item.GetTitle(), default(EncodedText.TextEncoding)) },
                { InternedString.Count, new NumericObject((decimal)item.GetChildren().Count) }
            };
            if (parent != null)
            {
                entries[InternedString.Parent] = parent;
            }
            // The first sibling gets no Prev and the last gets no Next.
            if (i > 0)
            {
                entries[InternedString.Prev] = references[i - 1];
            }
            if (i < references.Length - 1)
            {
                entries[InternedString.Next] = references[i + 1];
            }
            // Children are written before their parent item and receive this item's reference as
            // their Parent.
            if (item.GetChildren().Count > 0)
            {
                KeyWrapper[] children = WriteOutlineItems(item.GetChildren(), pageReferences, itemReference);
                entries[InternedString.First] = children[0];
                entries[InternedString.Last] = children[children.Length - 1];
            }

            // An item carries either a destination or a URI action. Any other OutlineItem type
            // throws NotSupportedException.
            if (item is NamedGlyphBase destinationItem)
            {
                entries[InternedString.Dest] = ToDestinationArray(destinationItem.GetDestination(), pageReferences);
            }
            else if (item is LinkOutlineItem linkItem)
            {
                entries[InternedString.Action] = new PropertyMap((IReadOnlyDictionary<InternedString, Expression2>)new Dictionary<InternedString, Expression2>
                {
                    [InternedString.S] = InternedString.URI,
                    [InternedString.URI] = new EncodedText(linkItem.GetUri(), default(EncodedText.TextEncoding))
                });
            }
            else
            {
                throw new NotSupportedException(item.GetType().Name + StringTable.Get(873972961));
            }

            writer.WriteObject(new PropertyMap((IReadOnlyDictionary<InternedString, Expression2>)entries), itemReference);
        }
        return references;
    }

    /// <summary>
    /// Builds an explicit destination array whose first element is the target page's reserved
    /// reference. A page number with no page in this document throws KeyNotFoundException. Unset
    /// coordinates fall back to GetValueOrDefault: for example, XYZ with X1 = 100 and Y1 unset
    /// gives the page, XYZ, 100 and 0.
    /// </summary>
    private static ReadOnlyCommandList ToDestinationArray(Destination destination, Dictionary<int, KeyWrapper> pageReferences)
    {
        KeyWrapper pageReference;
        if (!pageReferences.TryGetValue(destination.GetPageNumber(), out pageReference))
        {
            throw new KeyNotFoundException(string.Format(StringTable.Get(873972832), destination.GetPageNumber()));
        }
        switch (destination.GetFitMode())
        {
            case FitMode.XyzCoordinates:
                return new ReadOnlyCommandList(new Expression2[]
                {
                    pageReference,
                    InternedString.XYZ,
                    new NumericObject(destination.GetParameters().GetX1().GetValueOrDefault()),
                    new NumericObject(destination.GetParameters().GetY1().GetValueOrDefault())
                });
            case FitMode.FitPage:
                return new ReadOnlyCommandList(new Expression2[] { pageReference, InternedString.Fit });
            case FitMode.FitHorizontally:
                return new ReadOnlyCommandList(new Expression2[]
                {
                    pageReference,
                    InternedString.FitH,
                    new NumericObject(destination.GetParameters().GetY1().GetValueOrDefault())
                });
            case FitMode.FitVertically:
                return new ReadOnlyCommandList(new Expression2[]
                {
                    pageReference,
                    InternedString.FitV,
                    new NumericObject(destination.GetParameters().GetX1().GetValueOrDefault())
                });
            case FitMode.FitRectangle:
                return new ReadOnlyCommandList(new Expression2[]
                {
                    pageReference,
                    InternedString.FitR,
                    new NumericObject(destination.GetParameters().GetX1().GetValueOrDefault()),
                    new NumericObject(destination.GetParameters().GetY1().GetValueOrDefault()),
                    new NumericObject(destination.GetParameters().GetX2().GetValueOrDefault()),
                    new NumericObject(destination.GetParameters().GetY2().GetValueOrDefault())
                });
            case FitMode.FitBoundingBox:
                return new ReadOnlyCommandList(new Expression2[] { pageReference, InternedString.FitB });
            case FitMode.FitBoundingBoxHorizontally:
                return new ReadOnlyCommandList(new Expression2[]
                {
                    pageReference,
                    InternedString.FitBH,
                    new NumericObject(destination.GetParameters().GetX1().GetValueOrDefault())
                });
            case FitMode.FitBoundingBoxVertically:
                return new ReadOnlyCommandList(new Expression2[]
                {
                    pageReference,
                    InternedString.FitBV,
                    new NumericObject(destination.GetParameters().GetX1().GetValueOrDefault())
                });
            default:
                throw new NotSupportedException(string.Format(StringTable.Get(873973043), destination.GetFitMode()));
        }
    }

    /// <summary>
    /// Copies every entry except Action and Dest, then sets the new Action. Dropping Dest leaves
    /// the replacement action as the annotation's only target.
    /// </summary>
    private static PropertyMap ReplaceAction(PropertyMap annotation, ResourceHolder2 action, Dictionary<int, KeyWrapper> pageReferences)
    {
        Dictionary<InternedString, Expression2> entries = new Dictionary<InternedString, Expression2>();
        foreach (KeyValuePair<string, Expression2> entry in annotation.GetValue())
        {
            InternedString key = InternedString.Get(entry.Key);
            if (!(key == InternedString.Action) && !(key == InternedString.Dest))
            {
                entries[key] = entry.Value;
            }
        }
        entries[InternedString.Action] = ToActionMap(action, pageReferences);
        return new PropertyMap((IReadOnlyDictionary<InternedString, Expression2>)entries);
    }

    /// <summary>
    /// Maps each supported action type to an action dictionary: UriLink to URI, SpaceGlyph to GoTo,
    /// LigatureGlyph to GoToE and KerningGlyph to GoToR, with the last two also carrying the file
    /// name. Every destination is resolved against this document's page references, so its page
    /// number must exist here. Any other type throws NotSupportedException.
    /// </summary>
    private static PropertyMap ToActionMap(ResourceHolder2 action, Dictionary<int, KeyWrapper> pageReferences)
    {
        if (action is UriLink uriLink)
        {
            return new PropertyMap((IReadOnlyDictionary<InternedString, Expression2>)new Dictionary<InternedString, Expression2>
            {
                [InternedString.S] = InternedString.URI,
                [InternedString.URI] = new EncodedText(uriLink.GetUri(), default(EncodedText.TextEncoding))
            });
        }
        if (action is SpaceGlyph goTo)
        {
            return new PropertyMap((IReadOnlyDictionary<InternedString, Expression2>)new Dictionary<InternedString, Expression2>
            {
                [InternedString.S] = InternedString.GoTo,
                [InternedString.D] = ToDestinationArray(goTo.GetDestination(), pageReferences)
            });
        }
        if (action is LigatureGlyph embeddedGoTo)
        {
            return new PropertyMap((IReadOnlyDictionary<InternedString, Expression2>)new Dictionary<InternedString, Expression2>
            {
                [InternedString.S] = InternedString.GoToE,
                [InternedString.F] = new EncodedText(embeddedGoTo.GetFileName(), default(EncodedText.TextEncoding)),
                [InternedString.D] = ToDestinationArray(embeddedGoTo.GetDestination(), pageReferences)
            });
        }
        if (action is KerningGlyph remoteGoTo)
        {
            return new PropertyMap((IReadOnlyDictionary<InternedString, Expression2>)new Dictionary<InternedString, Expression2>
            {
                [InternedString.S] = InternedString.GoToR,
                [InternedString.F] = new EncodedText(remoteGoTo.GetFileName(), default(EncodedText.TextEncoding)),
                [InternedString.D] = ToDestinationArray(remoteGoTo.GetDestination(), pageReferences)
            });
        }
        throw new NotSupportedException(action.GetType().Name + StringTable.Get(873973003));
    }

    /// <summary>
    /// Writes the document first unless ToArray already did, then disposes the writer.
    /// </summary>
    public void Dispose()
    {
        if (!finished)
        {
            WriteDocument();
        }
        writer.Dispose();
    }

    /// <summary>
    /// Merges one Resources value, direct or referenced, into target; a value that does not resolve
    /// to a map adds nothing. A key not yet present is imported once. A reference whose target is a
    /// CachedValue stays a reference, while other referenced values are imported as their resolved
    /// value. A key already present is replaced by the new value when either side is not a map.
    /// </summary>
    private void MergeResources(Expression2 value, Dictionary<InternedString, Expression2> target, IBlobCompiler compiler, Dictionary<PageKey, KeyWrapper> resourceMap)
    {
        PropertyMap map = ResolveMap(value, compiler);
        if (map == null)
        {
            return;
        }
        foreach (KeyValuePair<string, Expression2> entry in map.GetValue())
        {
            InternedString key = InternedString.Get(entry.Key);
            if (!target.ContainsKey(key))
            {
                if (entry.Value is KeyWrapper reference)
                {
                    ResourceHandle handle = compiler.CreateResource(reference.GetValue());
                    if (handle.GetValue() is CachedValue)
                    {
                        target[key] = DictionaryExtensions.ImportObject(writer, entry.Value, compiler, resourceMap, null);
                    }
                    else
                    {
                        target[key] = DictionaryExtensions.ImportObject(writer, handle.GetValue(), compiler, resourceMap, null);
                    }
                }
                else
                {
                    target[key] = DictionaryExtensions.ImportObject(writer, entry.Value, compiler, resourceMap, null);
                }
            }
            else
            {
                PropertyMap nested = ResolveMap(entry.Value, compiler);
                if (!(target[key] is PropertyMap) || nested == null)
                {
                    if (entry.Value is KeyWrapper nestedReference)
                    {
                        target[key] = DictionaryExtensions.ImportObject(writer, compiler.CreateResource(nestedReference.GetValue()).GetValue(), compiler, resourceMap, null);
                    }
                    else
                    {
                        target[key] = DictionaryExtensions.ImportObject(writer, entry.Value, compiler, resourceMap, null);
                    }
                }
                else
                {
                    foreach (KeyValuePair<string, Expression2> inner in nested.GetValue())
                    {
                        target[InternedString.Get(inner.Key)] = DictionaryExtensions.ImportObject(writer, inner.Value, compiler, resourceMap, null);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the map a reference points to, or a direct map as it is. Anything else, including a
    /// reference to a non-map, gives null.
    /// </summary>
    private static PropertyMap ResolveMap(Expression2 value, IBlobCompiler compiler)
    {
        PropertyMap map = null;
        if (value is KeyWrapper reference)
        {
            map = compiler.CreateResource(reference.GetValue()).GetValue() as PropertyMap;
        }
        else if (value is PropertyMap direct)
        {
            map = direct;
        }
        return map;
    }

    /// <summary>
    /// Writes a Pages subtree over the given nodes and returns its page total and reference. Up to
    /// 25 nodes become direct kids, each with Parent set and the temporary key removed. More are
    /// split into groups: 30 nodes give depth ceil(log25 30) = 2, group size 25^1 = 25, and groups
    /// of 25 and 5, each built recursively under this node.
    /// </summary>
    private (int, KeyWrapper) BuildPageTree(List<Dictionary<InternedString, Expression2>> nodes, KeyWrapper parent, InternedString countKey)
    {
        int total = 0;
        KeyWrapper nodeReference = writer.CreateItem();
        List<KeyWrapper> kids = new List<KeyWrapper>();
        if (nodes.Count > 25)
        {
            int depth = (int)Math.Ceiling(Math.Log(nodes.Count, 25d));
            int groupSize = (int)Math.Ceiling(Math.Pow(25d, depth - 1));
            int groupCount = (int)Math.Ceiling(decimal.Divide(nodes.Count, groupSize));
            for (int i = 0; i < groupCount; i++)
            {
                List<Dictionary<InternedString, Expression2>> group = nodes.Skip(i * groupSize).Take(groupSize).ToList();
                (int count, KeyWrapper childReference) = BuildPageTree(group, nodeReference, countKey);
                total += count;
                kids.Add(childReference);
            }
        }
        else
        {
            foreach (Dictionary<InternedString, Expression2> node in nodes)
            {
                node[InternedString.Parent] = nodeReference;
                KeyWrapper reference = node[countKey] as KeyWrapper;
                node.Remove(countKey);
                // Summing the leaf Counts makes each intermediate Count the number of pages below
                // it, not its number of kids.
                total += (node[InternedString.Count] as NumericObject).ToInt32();
                kids.Add(writer.WriteObject(new PropertyMap((IReadOnlyDictionary<InternedString, Expression2>)node), reference));
            }
        }

        Dictionary<InternedString, Expression2> entries = new Dictionary<InternedString, Expression2>
        {
            { InternedString.Type, InternedString.Pages },
            { InternedString.Kids, new ReadOnlyCommandList(kids) },
            { InternedString.Count, new NumericObject((decimal)total) }
        };
        // Only the top-level call passes a null parent, so the root node has no Parent entry.
        if (parent != null)
        {
            entries[InternedString.Parent] = parent;
        }
        return (total, writer.WriteObject(new PropertyMap((IReadOnlyDictionary<InternedString, Expression2>)entries), nodeReference));
    }

    /// <summary>
    /// Metadata strings for the Info dictionary. BuildInfoDictionary writes only the fields that
    /// are not null, so an empty string is still written.
    /// </summary>
    public sealed class DocumentInfo
    {
        private string title;
        private string author;
        private string subject;
        private string keywords;
        private string creator;
        private string creationDate;
        private string modificationDate;
        /// <summary>
        /// Producer starts with a value from the string table; setting it to null leaves it out of
        /// the Info dictionary.
        /// </summary>
        private string producer = StringTable.Get(873919963);

        public string GetTitle()
        {
            return title;
        }

        public void SetTitle(string value)
        {
            title = value;
        }

        public string GetAuthor()
        {
            return author;
        }

        public void SetAuthor(string value)
        {
            author = value;
        }

        public string GetSubject()
        {
            return subject;
        }

        public void SetSubject(string value)
        {
            subject = value;
        }

        public string GetKeywords()
        {
            return keywords;
        }

        public void SetKeywords(string value)
        {
            keywords = value;
        }

        public string GetCreator()
        {
            return creator;
        }

        public void SetCreator(string value)
        {
            creator = value;
        }

        public string GetProducer()
        {
            return producer;
        }

        public void SetProducer(string value)
        {
            producer = value;
        }

        public string GetCreationDate()
        {
            return creationDate;
        }

        public void SetCreationDate(string value)
        {
            creationDate = value;
        }

        public string GetModificationDate()
        {
            return modificationDate;
        }

        public void SetModificationDate(string value)
        {
            modificationDate = value;
        }

        /// <summary>
        /// Dates are written as the strings given, with no formatting or checking.
        /// </summary>
        internal Dictionary<InternedString, Expression2> BuildInfoDictionary()
        {
            Dictionary<InternedString, Expression2> entries = new Dictionary<InternedString, Expression2>();
            if (GetTitle() != null)
            {
                entries[InternedString.Title] = new EncodedText(GetTitle(), default(EncodedText.TextEncoding));
            }
            if (GetAuthor() != null)
            {
                entries[InternedString.Author] = new EncodedText(GetAuthor(), default(EncodedText.TextEncoding));
            }
            if (GetSubject() != null)
            {
                entries[InternedString.Subject] = new EncodedText(GetSubject(), default(EncodedText.TextEncoding));
            }
            if (GetKeywords() != null)
            {
                entries[InternedString.Keywords] = new EncodedText(GetKeywords(), default(EncodedText.TextEncoding));
            }
            if (GetCreator() != null)
            {
                entries[InternedString.Creator] = new EncodedText(GetCreator(), default(EncodedText.TextEncoding));
            }
            if (GetProducer() != null)
            {
                entries[InternedString.Producer] = new EncodedText(GetProducer(), default(EncodedText.TextEncoding));
            }
            if (GetCreationDate() != null)
            {
                entries[InternedString.CreationDate] = new EncodedText(GetCreationDate(), default(EncodedText.TextEncoding));
            }
            if (GetModificationDate() != null)
            {
                entries[InternedString.ModDate] = new EncodedText(GetModificationDate(), default(EncodedText.TextEncoding));
            }
            return entries;
        }
    }

    /// <summary>
    /// Pairs a handle's reserved reference with the object that writes the imported or encoded
    /// content into it. Both are required, and a null throws ArgumentNullException.
    /// </summary>
    internal sealed class ResourceEntry
    {
        private readonly ObjectHandle handle;
        private readonly ITextScanner entryWriter;

        public ResourceEntry(ObjectHandle handle, ITextScanner writer)
        {
            this.handle = handle ?? throw new ArgumentNullException(StringTable.Get(873971922));
            entryWriter = writer ?? throw new ArgumentNullException(StringTable.Get(873971929));
        }

        [NonLocalized]
        public ObjectHandle Handle
        {
            get
            {
                return handle;
            }
        }

        [NonLocalized]
        public ITextScanner Writer
        {
            get
            {
                return entryWriter;
            }
        }
    }

    /// <summary>
    /// Holds one source page's own dictionary and the list of maps that AddPage reads for inherited
    /// attributes.
    /// </summary>
    private sealed class PageLayer
    {
        private PropertyMap content;
        private IReadOnlyList<PropertyMap> children;

        public PropertyMap GetContent()
        {
            return content;
        }

        public void SetContent(PropertyMap value)
        {
            content = value;
        }

        public IReadOnlyList<PropertyMap> GetChildren()
        {
            return children;
        }

        public void SetChildren(IReadOnlyList<PropertyMap> value)
        {
            children = value;
        }
    }

    /// <summary>
    /// Token handed back for a registered import or stream. It carries the Guid that keys
    /// objectHandles and the reference reserved for the content, and its constructor is internal.
    /// </summary>
    public sealed class ObjectHandle
    {
        private readonly Guid id;
        private readonly KeyWrapper content;

        internal ObjectHandle(Guid id, KeyWrapper content)
        {
            this.id = id;
            this.content = content;
        }

        internal Guid GetId()
        {
            return id;
        }

        internal KeyWrapper GetContent()
        {
            return content;
        }
    }
}
