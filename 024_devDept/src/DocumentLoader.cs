/*
 * Turns a file path, byte array or stream into a GlyphRun. Load first reduces the optional
 * ParsingSettings to a Policy. Parse then reads the header and start offset, corrects the offset,
 * decodes the main section, and wires a chain of builders that all share one ScriptEngine and one
 * BuildContext. The decoded section is kept in a LoadContext, so the LongValueCache created before
 * decoding can read it lazily. The order of steps matters: the offset must be adjusted before
 * Decode, and the scanner's transformer is replaced before any builder is created.
 */
using System.Linq;

static partial class DocumentLoader
{
    /// <summary>
    /// A missing file raises InvalidOperationException with the path appended. Otherwise the whole
    /// file is read into memory before parsing.
    /// </summary>
    public static GlyphRun? LoadFromFile(string filePath, ParsingSettings options)
    {
        if (!System.IO.File.Exists(filePath))
            throw new System.InvalidOperationException(StringTable.GetString(873955677) + filePath);
        byte[] fileData = System.IO.File.ReadAllBytes(filePath);
        return LoadFromBytes(fileData, options);
    }

    public static GlyphRun? LoadFromBytes(byte[] fileData, ParsingSettings options)
    {
        return Load(new ByteArrayStream(fileData), options);
    }

    /// <summary>
    /// The caller's stream is not disposed here. A failure is rethrown unchanged when the stream
    /// started at position 0; from any other starting position it is wrapped in an
    /// InvalidOperationException.
    /// </summary>
    internal static GlyphRun? LoadFromStream(System.IO.Stream stream, ParsingSettings options)
    {
        var initialPosition = stream.Position;
        var file = new StreamByteSource(stream, false);
        try
        {
            return Load(file, options);
        }
        catch (System.Exception ex)
        {
            if (initialPosition != 0)
                throw new System.InvalidOperationException(StringTable.GetString(873955771), ex);
            throw;
        }
    }

    private static GlyphRun? Load(IByteStream2 file, ParsingSettings options)
    {
        // With null options, strict mode is on, hidden names are off and a NullLogger is used.
        // GetChanged feeds two separate Policy arguments.
        var strict = options?.GetEnabled() ?? true;
        var tokenEnumerator = new TokenScanner(file, ScanMode.None, null);
        var fontNames = new System.Collections.Generic.List<string>();
        var includeHiddenNames = options?.GetDirty() ?? false;
        if (options?.GetPath() != null)
        {
            fontNames.Add(options.GetPath());
        }
        if (options?.GetEntries() != null)
        {
            fontNames.AddRange(options.GetEntries().Where(n => n != null));
        }
        // Null entries are filtered out before this point, and one empty name is always present
        // afterwards. For example, path "A" and entries {"B", null} give {"A", "B", ""}.
        if (!fontNames.Contains(string.Empty))
            fontNames.Add(string.Empty);
        var typeOneOptions = new Policy(fontNames, strict, includeHiddenNames, options?.GetChanged() ?? false, options?.GetChanged() ?? false, options?.GetProvider() ?? new NullLogger());
        return Parse(file, tokenEnumerator, typeOneOptions);
    }

    private static GlyphRun? Parse(IByteStream2 file, IBaseCommon tokenEnumerator, Policy options)
    {
        var privateDictLazilyLoadedWrapper = new LoadContext();
        var buildContext = new BuildContext(CodecFactory.Default);
        var sectionLocator = new SectionLocator(options.GetLogger());

        // The lambda captures the LoadContext, so the cache reads Source at call time. Source is
        // null until Decode assigns it below.
        var privateDictionaryCreator = new LongValueCache(() => privateDictLazilyLoadedWrapper.Source, file);
        var eexecScanner = new ScriptEngine(file, privateDictionaryCreator, buildContext, Transformers.GetIdentity());
        var cid2gidMapProvider = new MapProvider(buildContext);

        var eexecSectionDecoder = new SectionDecoder(options.GetLogger(), sectionLocator, cid2gidMapProvider);
        var headerSection = HeaderReader.Read(tokenEnumerator, file, options.GetIsLenient(), options.GetLogger());
        // The start offset read from the file is shifted by the header length. AdjustOffset then
        // replaces it only when the locator finds a position.
        var startOfEncryptedSection = PdfStartXrefReader.ReadStartXref(file, tokenEnumerator, options.GetIsLenient()) + headerSection.GetLength();

        var patchEexecToSync = new EexecOffsetAdjuster(sectionLocator);
        startOfEncryptedSection = patchEexecToSync.AdjustOffset(startOfEncryptedSection, tokenEnumerator, file, options.GetIsLenient());

        // Any use of the cache before this assignment sees a null Source.
        privateDictLazilyLoadedWrapper.Source = eexecSectionDecoder.Decode(file, options.GetIsLenient(), startOfEncryptedSection, headerSection.GetLength(), eexecScanner, tokenEnumerator);

        (var prologSection, var fontDictionary) = ObtainTypeOneDictionaries(privateDictLazilyLoadedWrapper.Source, options.GetIsLenient(), eexecScanner, out var encoding);

        var privateDict = privateDictLazilyLoadedWrapper.Source.Info;
        // Without an encoding, the scanner keeps the identity transformer. Otherwise an
        // EncodingTransformer is built from the encoding, the section's Info and the policy's font
        // names.
        var openTypePrivateDictionaryEntries = encoding == null ? Transformers.GetIdentity() : new EncodingTransformer(encoding, privateDict, options.GetFontNames());
        eexecScanner.SetTransformer(openTypePrivateDictionaryEntries);
        var glyphTable = new RecordFactory(eexecScanner, buildContext);
        var gidInfoProvider = new FontEncodingReader(eexecScanner);
        var otfTableBuilder = new TableBuilder(glyphTable, buildContext, eexecScanner, options.GetLogger());
        var metricsTableBuilder = new ExportJob(eexecScanner, buildContext, gidInfoProvider);
        var outlineTableBuilder = new OutlineBuilder(options.GetLogger(), eexecScanner, buildContext, gidInfoProvider, OutlineDefaults.Standard, metricsTableBuilder);
        var cffBuilder = new CompositeBuilder(options.GetLogger(), otfTableBuilder, outlineTableBuilder, metricsTableBuilder, new QuadFormatReader(eexecScanner, buildContext, gidInfoProvider));
        var glyphSource = new GlyphSource(eexecScanner, cffBuilder, buildContext);
        var fontMatrix = MatrixReader.Read(eexecScanner, privateDictLazilyLoadedWrapper.Source.Info, options.GetIsLenient());
        var outlineFontContext = new ResourceContentFactory(eexecScanner, glyphSource, buildContext, new FunctionCache(new FunctionFactory()), options.GetLogger());
        var glyphDescriptions = GlyphSetBuilder.Build(prologSection, fontDictionary, eexecScanner, outlineFontContext, options.GetLogger(), options.GetIsLenient());
        var cffTableVersionIdProvider = new VersionProvider(eexecScanner, buildContext, privateDictLazilyLoadedWrapper.Source);
        var psOperatorHandler = new PsOperatorContext(options.GetLogger(), eexecScanner);
        return new GlyphRun(file, headerSection, privateDictLazilyLoadedWrapper.Source, glyphDescriptions, fontMatrix, encoding, eexecScanner, buildContext, cffTableVersionIdProvider, psOperatorHandler, options);
    }

    /// <summary>
    /// Returns null when Payload is absent or resolves to NoneValue. A payload that resolves to
    /// neither a PropertyMap nor NoneValue raises ParseException with the payload's text.
    /// </summary>
    private static EncodedRecord? ReadSubroutines(PrivateSection privateDictionary, IBlobCompiler localSubrs)
    {
        if (privateDictionary.Info.Payload == null)
            return null;
        if (!Finder.TryResolve<PropertyMap>(privateDictionary.Info.Payload, localSubrs, out var result))
        {
            if (Finder.TryResolve<NoneValue>(privateDictionary.Info.Payload, localSubrs, out _))
                return null;
            throw new ParseException(string.Format(StringTable.GetString(873956919), privateDictionary.Info.Payload));
        }
        return RecordReader.Read(result, localSubrs);
    }

    /// <summary>
    /// A mutable holder shared by reference with the cache lambda, so the decoded section can be
    /// set after the cache is constructed.
    /// </summary>
    private sealed class LoadContext
    {
        public PrivateSection? Source;
    }
}
