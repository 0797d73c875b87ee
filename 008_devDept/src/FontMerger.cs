using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Merges several stored documents into one.
/// </summary>
internal static class FontMerger
{
    /// <summary>
    /// Merges two files from disk and returns the bytes.
    /// </summary>
    /// <param name="left">The first file.</param>
    /// <param name="right">The second file.</param>
    /// <param name="leftMapping">The id mapping for the first file.</param>
    /// <param name="rightMapping">The id mapping for the second file.</param>
    /// <param name="layout">The layout flags.</param>
    /// <param name="reading">The reading to embed.</param>
    /// <returns>The bytes of the merged output.</returns>
    public static byte[] Merge(string left, string right, IReadOnlyList<int> leftMapping, IReadOnlyList<int> rightMapping, AlphaLayout layout, PackageWriter.Reading reading)
    {
        using (var ms = new MemoryStream())
        {
            Merge(left, right, ms, leftMapping, rightMapping, layout, reading);
            return ms.ToArray();
        }
    }

    /// <summary>
    /// Merges two files from disk into the output stream.
    /// </summary>
    /// <param name="left">The first file.</param>
    /// <param name="right">The second file.</param>
    /// <param name="output">The stream to write the output to.</param>
    /// <param name="leftMapping">The id mapping for the first file.</param>
    /// <param name="rightMapping">The id mapping for the second file.</param>
    /// <param name="layout">The layout flags.</param>
    /// <param name="reading">The reading to embed.</param>
    public static void Merge(string left, string right, Stream output, IReadOnlyList<int> leftMapping, IReadOnlyList<int> rightMapping, AlphaLayout layout, PackageWriter.Reading reading)
    {
        if (left == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984664531));
        }

        if (right == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984664516));
        }

        // Both inputs stay open until the merge finishes. If opening the second file throws, the
        // using statement still closes the first.
        using (var leftStream  = File.OpenRead(left))
        using (var rightStream = File.OpenRead(right))
        {
            Merge(new Stream[] { leftStream, rightStream }, output, new IReadOnlyList<int>[] { leftMapping, rightMapping }, layout, reading);
        }
    }

    /// <summary>
    /// Merges the specified files and returns the bytes.
    /// </summary>
    /// <param name="paths">The file paths.</param>
    /// <returns>The bytes of the merged output.</returns>
    public static byte[] Merge(string[] paths)
    {
        // A null reading leaves reading disabled in the writer.
        return Merge(AlphaLayout.None, null, paths);
    }

    /// <summary>
    /// Merges the specified files and returns the bytes.
    /// </summary>
    /// <param name="layout">The layout flags.</param>
    /// <param name="reading">The reading to embed.</param>
    /// <param name="paths">The file paths.</param>
    /// <returns>The bytes of the merged output.</returns>
    public static byte[] Merge(AlphaLayout layout, PackageWriter.Reading reading, string[] paths)
    {
        using (var memoryStream = new MemoryStream())
        {
            Merge(memoryStream, layout, reading, paths);
            return memoryStream.ToArray();
        }
    }

    /// <summary>
    /// Merges the specified files into the output stream.
    /// </summary>
    /// <param name="output">The output.</param>
    /// <param name="paths">The file paths.</param>
    public static void Merge(Stream output, string[] paths)
    {
        Merge(output, AlphaLayout.None, null, paths);
    }

    /// <summary>
    /// Merges the specified files into the output stream.
    /// </summary>
    /// <param name="output">The output.</param>
    /// <param name="layout">The layout flags.</param>
    /// <param name="reading">The reading to embed.</param>
    /// <param name="paths">The file paths.</param>
    public static void Merge(Stream output, AlphaLayout layout, PackageWriter.Reading reading, string[] paths)
    {
        // Opened streams are tracked so the finally block closes them even when a later path is
        // null or fails to open. The null check reports that path's index.
        var streams = new List<Stream>(paths.Length);
        try
        {
            for (int i = 0; i < paths.Length; i++)
            {
                string path = paths[i] ?? throw new ArgumentNullException(ResourceStrings.GetString(984664569), string.Format(ResourceStrings.GetString(984664562), i));
                streams.Add(File.OpenRead(path));
            }
            // Passing no mappings makes every file use offset renumbering.
            Merge(streams, output, null, layout, reading);
        }
        finally
        {
            foreach (Stream stream in streams)
            {
                stream.Dispose();
            }
        }
    }

    /// <summary>
    /// Merges the specified buffers and returns the bytes.
    /// </summary>
    /// <param name="buffers">The buffers to merge.</param>
    /// <param name="mappings">The id mappings for the buffers.</param>
    /// <param name="layout">The layout flags.</param>
    /// <param name="reading">The reading to embed.</param>
    /// <returns>The bytes of the merged output.</returns>
    public static byte[] Merge(IReadOnlyList<byte[]> buffers, IReadOnlyList<IReadOnlyList<int>> mappings, AlphaLayout layout, PackageWriter.Reading reading)
    {
        if (buffers == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984664460));
        }

        using (MemoryStream output = new MemoryStream())
        {
            // ToArray parses every buffer before the writer is created, so any failure while
            // loading happens before output is written.
            Merge(buffers.Select(bytes => SampleSet.Load(bytes, null)).ToArray(), output, mappings, layout, reading);
            return output.ToArray();
        }
    }

    /// <summary>
    /// Merges the specified streams into the output stream.
    /// </summary>
    /// <param name="streams">The streams to merge.</param>
    /// <param name="output">The output.</param>
    /// <param name="mappings">The id mappings for the streams.</param>
    /// <param name="layout">The layout flags.</param>
    /// <param name="reading">The reading to embed.</param>
    public static void Merge(IReadOnlyList<Stream> streams, Stream output, IReadOnlyList<IReadOnlyList<int>> mappings, AlphaLayout layout, PackageWriter.Reading reading)
    {
        if (streams == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984664449));
        }

        if (output == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984664506));
        }

        // ToArray forces every stream to load before the writer exists.
        Merge(streams.Select(streamIn => SampleSet.Load(streamIn, null)).ToArray(), output, mappings, layout, reading);
    }

    private static void Merge(IReadOnlyList<SampleSet> sets, Stream output, IReadOnlyList<IReadOnlyList<int>> mappings, AlphaLayout layout, PackageWriter.Reading reading)
    {
        // The output takes the highest input version. Max throws InvalidOperationException on an
        // empty list, so at least one input is required.
        decimal maximumVersion = sets.Select(set => set.GetVersion()).Max();
        using (PackageWriter writer = new PackageWriter(output, false, WriterMode.None, maximumVersion, null))
        {
            writer.SetLayout(layout);

            if (reading != null)
            {
                writer.SetReadingEnabled(true);
                writer.SetReading(reading);
            }

            foreach (int i in Enumerable.Range(0, sets.Count))
            {
                SampleSet set = sets[i];
                IReadOnlyList<int> mapping = null;
                // When the mapping list is shorter than the inputs, or an entry is null, that
                // input falls back to offset renumbering.
                if (mappings != null && i < mappings.Count)
                {
                    mapping = mappings[i];
                }

                // Read before copying, so each input's ids start after everything already written.
                // If the first input adds three items, id 1 of the second becomes 4.
                int offset = writer.GetItems().Count;

                if (mapping == null)
                {
                    // No remapping: shift ids by the current count
                    for (int j = 1; j <= set.GetCount(); j++)
                    {
                        // Source items are indexed from 1 to GetCount() inclusive. offset is
                        // declared inside the loop, so each lambda captures this input's value
                        // even if it is invoked later.
                        writer.CopyItem(set, j, item => RemapIds(item, id => offset + id));
                    }
                }
                else
                {
                    // Remap ids according to the given mapping
                    var idMap = new Dictionary<int, int>();

                    // Mapping values are source indices in output order, and the j-th gets id
                    // offset + j + 1. With offset 10 and mapping [5, 2], source 5 becomes 11 and
                    // source 2 becomes 12. A repeated value keeps the later id and is copied
                    // twice.
                    for (int j = 0; j < mapping.Count; j++)
                    {
                        idMap[mapping[j]] = offset + j + 1;
                    }
                    foreach (int index in mapping)
                    {
                        // Each value serves both as the item index to copy and as the layer id to
                        // look up. A layer whose id is not listed maps to null, and RemapIds then
                        // returns null.
                        writer.CopyItem(set, index, item => RemapIds(item, id => idMap.TryGetValue(id, out int mapped) ? mapped : (int?)null));
                    }
                }
            }
        }
    }

    internal static ContextHolder RemapIds(ContextHolder item, Func<int, int?> idMapping)
    {
        object value = item;
        SceneLayerBase layer = value as SceneLayerBase;
        // Items that are not layers pass through with their ids untouched.
        if (layer == null)
        {
            return item;
        }

        int? id = idMapping(layer.GetOptions().GetId());
        if (!id.HasValue)
        {
            return null;
        }

        // Only the id changes; material and geometry are carried over from the old options.
        LayerOptions options = new LayerOptions(id.Value, layer.GetOptions().GetMaterial(), layer.GetOptions().GetGeometry());

        // Cases are tried in order, so a type deriving from an earlier case takes that branch.
        // Other SceneLayerBase types fall to default and keep their original id.
        switch (value)
        {
            case OptionSceneLayer _:
                return new OptionSceneLayer(options);

            case NamedOperand operand:
                return new NamedOperand(options, operand.GetName());

            case NamedDestination destination:
                return new NamedDestination(options, destination.GetLabel());

            default:
                return item;
        }
    }
}
