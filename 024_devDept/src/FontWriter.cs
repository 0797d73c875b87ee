/*
 * Merges the glyph runs of one or more sources into a single PdfDocument, written to a caller's
 * stream or returned as a byte array. Each public overload turns its input into a list of GlyphRun
 * objects by opening files by path, loading byte arrays or reading streams. The overloads end in
 * the private Write, which creates the document from the largest Advance among the runs, applies
 * the ChannelLayout and optional document info, and then adds pages run by run. Each added page's
 * resources pass through RemapGlyph, which shifts the index carried by styled elements to its
 * position in the combined output. File streams opened here are also disposed here; streams
 * supplied by the caller are left open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal static class FontWriter
{
    private readonly static ILogWriter _logger = new NullLogger();
    private readonly static IItemProvider2 _provider = CodecFactory.Default;

    /// <summary>
    /// Buffers the output in a MemoryStream and returns its bytes once the merge has finished.
    /// </summary>
    public static byte[] Write(string first, string second, IReadOnlyList<int> firstIndices, IReadOnlyList<int> secondIndices, ChannelLayout layout, PdfDocument.DocumentInfo info)
    {
        using (var stream = new MemoryStream())
        {
            Write(first, second, stream, firstIndices, secondIndices, layout, info);
            return stream.ToArray();
        }
    }

    public static void Write(string first, string second, Stream destination, IReadOnlyList<int> firstIndices, IReadOnlyList<int> secondIndices, ChannelLayout layout, PdfDocument.DocumentInfo info)
    {
        // Both paths are checked before either file is opened, so a null second path leaves no
        // file handle behind.
        if (first is null)
        {
            throw new ArgumentNullException("Arg_param_nothing");
        }

        if (second is null)
        {
            throw new ArgumentNullException("Arg_param_nothing");
        }

        // Both files stay open until the inner Write returns, because the runs are loaded from
        // these streams.
        using (var firstStream = File.OpenRead(first))
        using (var secondStream = File.OpenRead(second))
        {
            // The index lists pair with the sources by position; a null list means every glyph of
            // that source is included.
            Write(new FileStream[] { firstStream, secondStream }, destination, new IReadOnlyList<int>[] { firstIndices, secondIndices }, layout, info);
        }
    }

    /// <summary>
    /// Uses ChannelLayout.None and no document info, so SetShareResources and SetInfo are never
    /// called.
    /// </summary>
    public static byte[] Write(string[] paths)
    {
        return Write(ChannelLayout.None, null, paths);
    }

    public static byte[] Write(ChannelLayout layout, PdfDocument.DocumentInfo info, string[] paths)
    {
        using (var stream = new MemoryStream())
        {
            Write(stream, layout, info, paths);
            return stream.ToArray();
        }
    }

    public static void Write(Stream destination, string[] paths)
    {
        Write(destination, ChannelLayout.None, null, paths);
    }

    public static void Write(Stream destination, ChannelLayout layout, PdfDocument.DocumentInfo info, string[] paths)
    {
        // Streams opened so far are tracked so the finally block closes them even when a later
        // path is null or fails to open.
        var streams = new List<Stream>(paths.Length);

        try
        {
            for (var i = 0; i < paths.Length; i++)
            {
                // A null entry throws with its index in the message, and files opened earlier are
                // still disposed.
                var path = paths[i] ?? throw new ArgumentNullException("Arg_param_nothing", string.Format("Index: {0}", i));
                streams.Add(File.OpenRead(path));
            }

            // No index lists are passed, so each file contributes all its glyphs in order.
            Write(streams, destination, null, layout, info);
        }
        finally
        {
            foreach (var stream in streams)
            {
                stream.Dispose();
            }
        }
    }

    /// <summary>
    /// Every byte array is loaded into a GlyphRun before the document is created; only a null
    /// sources list is rejected here.
    /// </summary>
    public static byte[] Write(IReadOnlyList<byte[]> sources, IReadOnlyList<IReadOnlyList<int>> indices, ChannelLayout layout, PdfDocument.DocumentInfo info)
    {
        if (sources is null)
        {
            throw new ArgumentNullException("Arg_param_nothing");
        }

        using (var stream = new MemoryStream())
        {
            Write(sources.Select(source => GlyphRun.Load(source, null)).ToArray(), stream, indices, layout, info);
            return stream.ToArray();
        }
    }

    /// <summary>
    /// Validates both arguments before loading anything; the source streams are read but not
    /// disposed, so the caller keeps ownership of them.
    /// </summary>
    public static void Write(IReadOnlyList<Stream> sources, Stream destination, IReadOnlyList<IReadOnlyList<int>> indices, ChannelLayout layout, PdfDocument.DocumentInfo info)
    {
        if (sources is null)
        {
            throw new ArgumentNullException("Arg_param_nothing");
        }

        if (destination is null)
        {
            throw new ArgumentNullException("Arg_param_nothing");
        }

        Write(sources.Select(source => GlyphRun.Load(source, null)).ToArray(), destination, indices, layout, info);
    }

    private static void Write(IReadOnlyList<GlyphRun> _entitiesIn, Stream _destination, IReadOnlyList<IReadOnlyList<int>> _entityIndices, ChannelLayout _options, PdfDocument.DocumentInfo _settings)
    {
        // The document is created with the largest Advance among all runs, not with the Advance of
        // each run.
        var maximum = _entitiesIn.Max(run => run.Advance());
        using (var document = new PdfDocument(_destination, false, TextDirection.LeftToRight, maximum, null))
        {
            document.SetConformance(_options);
            // Document info, when given, also turns on resource sharing; without it neither call
            // is made.
            if (_settings != null)
            {
                document.SetShareResources(true);
                document.SetInfo(_settings);
            }

            foreach (var i in Enumerable.Range(0, _entitiesIn.Count))
            {
                var key = _entitiesIn[i];
                IReadOnlyList<int> indices = null;
                // An index list shorter than the sources list leaves the remaining runs with null,
                // which means all of their glyphs are taken.
                if (_entityIndices != null && i < _entityIndices.Count)
                {
                    indices = _entityIndices[i];
                }

                // offset is the page count before this run is added, so the run's indices land
                // after earlier runs: if earlier runs added 3 pages, index 2 of this run maps to
                // 5.
                var offset = document.Pages().Count;
                if (indices == null)
                {
                    // Glyph numbers are 1-based, from 1 through GlyphCount inclusive.
                    for (var j = 1; j <= key.GlyphCount(); j++)
                    {
                        document.AddPage(key, j, holder => RemapGlyph(holder, value => offset + value));
                    }
                }
                else
                {
                    // Maps each selected source index to its 1-based output position: with offset
                    // 4 and indices [7, 2], 7 maps to 5 and 2 maps to 6. A repeated index keeps
                    // its last position but is still added once per occurrence.
                    var dictionary = new Dictionary<int, int>();
                    for (var k = 0; k < indices.Count; k++)
                    {
                        dictionary[indices[k]] = offset + k + 1;
                    }

                    foreach (var item in indices)
                    {
                        // An index outside the selection maps to null, which makes RemapGlyph
                        // return null for that element.
                        document.AddPage(key, item, holder => RemapGlyph(holder, value =>
                        {
                            return dictionary.TryGetValue(value, out var mapped)
                                ? (int?)mapped
                                : null;
                        }));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holders that are not StyledElementBase come back unchanged. For styled elements the style's
    /// index goes through b. A null result returns null; otherwise a new Destination keeps the
    /// style's mode and values with the new index. SpaceGlyph, LigatureGlyph and KerningGlyph are
    /// rebuilt around that Destination, keeping their components or kerning. Any other styled
    /// element comes back as the original holder with its old index.
    /// </summary>
    internal static ResourceHolder2 RemapGlyph(ResourceHolder2 holder, Func<int, int?> b)
    {
        if (!(holder is StyledElementBase element))
        {
            return holder;
        }

        var value = b(element.GetStyle().GetIndex());

        if (!value.HasValue)
        {
            return null;
        }

        var a = new Destination(value.Value, element.GetStyle().GetMode(), element.GetStyle().GetValues());

        if (holder is SpaceGlyph)
        {
            return new SpaceGlyph(a);
        }

        if (holder is LigatureGlyph ligature)
        {
            return new LigatureGlyph(a, ligature.GetComponents());
        }

        if (holder is KerningGlyph kerning)
        {
            return new KerningGlyph(a, kerning.GetKerning());
        }

        return holder;
    }
}
