/*
 * Writes selected frames of a source document to an output stream. The overloads funnel into one
 * another: a path opens a read-only file stream, and a byte array or stream is opened as a
 * SourceDocument. The last overload does the writing through a FrameWriter. The byte-array
 * overloads collect the output in a MemoryStream and return its contents.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal static class FrameExport
{
    public static byte[] Encode(string path, IReadOnlyList<int> frames)
    {
        // The array is taken after Encode returns, so it holds everything the writer produced.
        using (var output = new MemoryStream())
        {
            Encode(output, path, frames);
            return output.ToArray();
        }
    }

    public static void Encode(Stream output, string path, IReadOnlyList<int> frames)
    {
        // The file is closed when encoding finishes or throws.
        using (FileStream input = File.OpenRead(path))
        {
            Encode(input, output, frames);
        }
    }

    public static byte[] Encode(byte[] data, IReadOnlyList<int> frames)
    {
        if (data == null)
            throw new ArgumentNullException(ResourceStrings.GetString(984665445));

        using (var output = new MemoryStream())
        {
            Encode(SourceDocument.Open(data, null), output, frames);
            return output.ToArray();
        }
    }

    public static void Encode(Stream input, Stream output, IReadOnlyList<int> frames)
    {
        if (input == null)
            throw new ArgumentNullException(ResourceStrings.GetString(984665374));

        if (output == null)
            throw new ArgumentNullException(ResourceStrings.GetString(984665363));

        Encode(SourceDocument.Open(input, null), output, frames);
    }

    public static void Encode(SourceDocument document, Stream output, IReadOnlyList<int> frames)
    {
        // The writer takes its version from the source document. Frames are written in the order
        // this method requests them.
        using (var writer = new FrameWriter(output, false, WriterMode.None, document.GetVersion(), new DefaultWriter()))
        {
            // A null list means every frame, numbered from 1 up to GetFrameCount. For example, a
            // 3-frame document writes frames 1, 2 and 3. A non-null list is written in its own
            // order, repeats are written again, and an empty list writes no frames.
            if (frames == null)
            {
                for (int frame = 1; frame <= document.GetFrameCount(); frame++)
                {
                    writer.WriteFrame(document, frame);
                }
                return;
            }

            foreach (int frame in frames)
            {
                writer.WriteFrame(document, frame);
            }
        }
    }
}
