/*
 * Opens a document through the static Open methods and then serves pages, catalog, info stream and
 * annotations from collaborators that the constructor wires around one shared store. Page, info,
 * annotation and catalog access first check the disposed flag; page lookups are logged and may
 * wrap failures with the stored failure info. The catalog is built lazily on first request.
 * Dispose releases the forms, the store and the stream reader in that order. Also in the file: a
 * locator that scans two Windows subfolders for fonts, a checkbox field, a singleton symbol and a
 * reader of offset-packed byte chunks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

internal sealed class DocumentReader : IDisposable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool disposed;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Lazy<aqt> catalog;
    [DebuggerBrowsable(DebuggerBrowsableState.Never), NonLocalized]
    private readonly boi scaleSource;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ILogger logger;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly IStreamReader streamReader;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly bool readFlag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never), NonLocalized]
    private readonly ckp context;
    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebugHidden]
    private readonly afs failureInfo;
    [DebuggerBrowsable(DebuggerBrowsableState.Never), NonLocalized]
    private readonly IPersistentStore store;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly IDrawableSource drawableSource;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly byd annotationReader;
    [NonLocalized]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly big pages;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly alh cache;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly bhd content;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly bit forms;
    /// <summary>
    /// Six dependencies are null-checked here; logger, streamReader, failureInfo and resolver are
    /// not. A null resolver therefore only fails at the first catalog access.
    /// </summary>
    internal DocumentReader(ILogger logger, IStreamReader streamReader, boi scaleSource, btv contentSource, ckp context, ISelectionBuilder selectionBuilder, NodeIndex options, alh cache, afs failureInfo, IPersistentStore store, IDrawableSource drawableSource, bjg resolver, byd annotationReader, bool readFlag)
    {
        // The factory keeps resolver and options for the Lazy delegate. The same Options instance
        // also feeds pages, content and forms.
        DocumentReader.LazyCatalogFactory factory = new DocumentReader.LazyCatalogFactory();
        factory.Resolver = resolver;
        factory.Options = options;
        this.logger = logger;
        this.streamReader = streamReader;
        this.scaleSource = scaleSource ?? throw new ArgumentNullException(StringTable.plg(-909075630));
        this.context = context ?? throw new ArgumentNullException(StringTable.plg(-909075643));
        this.failureInfo = failureInfo;
        this.store = store ?? throw new ArgumentNullException(StringTable.plg(-909075528));
        this.drawableSource = drawableSource ?? throw new ArgumentNullException(StringTable.plg(-909075533));
        this.annotationReader = annotationReader ?? throw new ArgumentNullException(StringTable.plg(-909075546));
        this.readFlag = readFlag;
        this.cache = cache ?? throw new ArgumentNullException(StringTable.plg(-909075559));
        // Pages, content and forms share the one store, which Dispose later closes.
        this.pages = new big(factory.Options, selectionBuilder, store);
        this.content = new bhd(factory.Options, contentSource, store);
        this.forms = new bit(store, drawableSource, factory.Options);
        this.catalog = new Lazy<aqt>(factory.CreateCatalog);
    }

    [NonLocalized, DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public alh Cache => this.cache;

    [DebuggerBrowsable(DebuggerBrowsableState.Never), NonLocalized]
    public bhd Content => this.content;

    public bit GetForms()
    {
        return this.forms;
    }

    public decimal GetScale()
    {
        return this.scaleSource.urd();
    }

    public int GetPageCount()
    {
        return this.pages.tdu();
    }

    public bool HasFailureInfo()
    {
        return this.failureInfo != null;
    }

    public static DocumentReader OpenBytes(byte[] data, cis settings)
    {
        return xc.irq(data, settings);
    }

    public static DocumentReader OpenString(string path, cis settings)
    {
        return xc.irq(path, settings);
    }

    public static DocumentReader OpenStream(Stream stream, cis settings)
    {
        return xc.irq(stream, settings);
    }

    public ModelContext GetPage(int index)
    {
        if (this.disposed)
            throw new ObjectDisposedException(StringTable.plg(-909075572));
        // The index is logged before the lookup, so failed requests are still recorded.
        this.logger.LogInfo(string.Format(StringTable.plg(-909075499), index));
        try
        {
            return this.pages.tdv(index, this.readFlag);
        }
        catch (Exception ex)
        {
            // With failure info present, any lookup error becomes a PdfFormatException that
            // carries the info and keeps the original as its inner exception. Otherwise the bare
            // throw rethrows with the original stack.
            if (this.HasFailureInfo())
                throw new PdfFormatException(StringTable.plg(-909075905), this.failureInfo, ex);
            throw;
        }
    }

    /// <summary>
    /// Runs lazily and reads the page count again on every step. If the reader is disposed
    /// mid-iteration, the next GetPage throws ObjectDisposedException.
    /// </summary>
    public IEnumerable<ModelContext> EnumeratePages()
    {
        for (int index = 0; index < this.GetPageCount(); ++index)
            yield return this.GetPage(index);
    }

    public bool TryGetInfo(out DocumentSource info)
    {
        if (this.disposed)
            throw new ObjectDisposedException(StringTable.plg(-909075858));
        // Assigned first so that the out value is null on every false return.
        info = null;
        PdfStream blob;
        // Looks up a PdfStream under PdfName.sdn, starting from the first source of Content.amkv
        // and resolving through the store. A false result means no such entry.
        if (!ByteWriter.fmt<PdfStream>(this.Content.amkv.FirstSource, PdfName.sdn, this.store, out blob))
            return false;
        info = new DocumentSource(blob, this.drawableSource, this.store);
        return true;
    }

    public bool TryGetAnnotation(out BifSequence annotation)
    {
        if (this.disposed)
            throw new ObjectDisposedException(StringTable.plg(-909075808));
        // A null result from the annotation reader is reported as false.
        annotation = this.annotationReader.xgt(this.Content.amkv);
        if (annotation != null)
            return true;
        return false;
    }

    public bool TryGetCatalog(out aqt result)
    {
        if (this.disposed)
            throw new ObjectDisposedException(StringTable.plg(-909075742));
        result = this.catalog.Value;
        // A resolver that returns null reports false; the Lazy keeps that null, so it is not
        // resolved again.
        return result != null;
    }

    public void Dispose()
    {
        // One try covers all three calls, so if one throws, the later ones are skipped. The
        // exception is logged as a warning and not passed on.
        try
        {
            this.GetForms().Dispose();
            this.store.Dispose();
            this.streamReader.Dispose();
        }
        catch (Exception ex)
        {
            this.logger.LogWarning(StringTable.plg(-909076185), ex);
        }
        finally
        {
            // Set in finally, so the reader counts as disposed even when cleanup failed.
            this.disposed = true;
        }
    }

    private sealed class LazyCatalogFactory
    {
        public bjg Resolver;
        public NodeIndex Options;

        public LazyCatalogFactory()
        {
        }

        internal aqt CreateCatalog()
        {
            return this.Resolver.tle(this.Options);
        }
    }
}

internal sealed class SystemFontLocator : IArkSource
{
    public SystemFontLocator()
      : base()
    {
    }

    /// <summary>
    /// Lazy iterator: the file system is read only while the caller enumerates. The primary
    /// folder's fonts come first, missing folders are skipped, and files that SuffixedName.TryParse
    /// rejects are left out.
    /// </summary>
    public IEnumerable<SuffixedName> GetItems()
    {
        string windowsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
        string primaryFolder = Path.Combine(windowsFolder, StringTable.plg(-908898964));
        if (Directory.Exists(primaryFolder))
        {
            foreach (string file in Directory.GetFiles(primaryFolder))
            {
                SuffixedName font;
                if (SuffixedName.TryParse(file, out font))
                    yield return font;
            }
        }
        string secondaryFolder = Path.Combine(windowsFolder, StringTable.plg(-908898976));
        if (Directory.Exists(secondaryFolder))
        {
            foreach (string file in Directory.GetFiles(secondaryFolder))
            {
                SuffixedName font;
                if (SuffixedName.TryParse(file, out font))
                    yield return font;
            }
        }
    }
}

internal sealed class CheckboxField : bgs
{
    private readonly bah checkedValue;
    private readonly PdfName options;
    private readonly bool isChecked;

    /// <summary>
    /// The base receives the checked value cast to uint and the Checkbox kind, while this class
    /// keeps the typed value and its own state.
    /// </summary>
    public CheckboxField(PdfDictionary values, string name, bah checkedValue, ValueInfo valueInfo, PdfName options, bool isChecked, int? index, PdfRectangle? glyph)
        : base(values, name, (uint)checkedValue, FormFieldKind.Checkbox, valueInfo, index, glyph)
    {
        this.checkedValue = checkedValue;
        this.options = options;
        this.isChecked = isChecked;
    }

    public bah GetCheckedValue()
    {
        return this.checkedValue;
    }

    public PdfName GetOptions()
    {
        return this.options;
    }

    public bool IsChecked()
    {
        return this.isChecked;
    }
}

internal sealed class FlagSymbol : IReportExporter
{
    public const string Symbol = "F";

    /// <summary>
    /// The private constructor leaves Instance as the only object of this type.
    /// </summary>
    private FlagSymbol()
    {
    }

    public static readonly FlagSymbol Instance = new FlagSymbol();

    [System.Runtime.CompilerServices.SpecialName]
    public string GetName() => StringTable.plg(-908978041);

    /// <summary>
    /// Draws with the non-zero fill rule; the meaning of the false argument is set by DrawShape.
    /// </summary>
    public void Render(IPdfDrawingContext context) => context.DrawShape(BooleanFormat.NonZero, false);

    public void WriteTo(Stream stream)
    {
        // The text is followed by the terminator, in that order.
        StreamWriterExtensions.WriteText(stream, StringTable.plg(-908923125), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }

    public override string ToString() => StringTable.plg(-908978041);
}

internal static class PackedBufferReader
{
    /// <summary>
    /// Each chunk runs from one offset to the next, so n+1 offsets give n chunks. For example,
    /// offsets [1, 4, 9] give chunks of 3 and 5 bytes. Chunks are read one after another, so only
    /// the differences between offsets matter here.
    /// </summary>
    public static SectionHandle ReadChunks(ByteStream stream)
    {
        int[] offsets = ReadOffsets(stream);
        // A zero count yields a handle over null rather than over an empty array.
        if (offsets.Length == 0)
            return new SectionHandle(null);
        int count = offsets.Length - 1;
        byte[][] chunks = new byte[count][];
        for (int index = 0; index < count; ++index)
        {
            int size = offsets[index + 1] - offsets[index];
            // Offsets that decrease give a negative size and throw, with the size, the chunk index
            // and stream.vka() in the message.
            if (size < 0)
                throw new InvalidOperationException(string.Format(StringTable.plg(-908891924), size, index, stream.vka()));
            // A size above the value stream.vkc() reports also throws before any bytes are read.
            if (size > stream.vkc())
                throw new InvalidOperationException(string.Format(StringTable.plg(-908890324), size, stream.vkc()));
            chunks[index] = stream.vko(size);
        }
        return new SectionHandle(chunks);
    }

    /// <summary>
    /// Layout is a 16-bit count, then one width byte, then count+1 offsets, each read with that
    /// width. A count of zero stops before the width byte is read.
    /// </summary>
    public static int[] ReadOffsets(ByteStream stream)
    {
        ushort count = stream.vkf();
        if (count == 0)
            return EmptyArray<int>.Get();
        byte width = stream.vkg();
        int[] offsets = new int[count + 1];
        for (int index = 0; index < offsets.Length; ++index)
            offsets[index] = stream.vkh(width);
        return offsets;
    }
}
