/*
 * Rewrites a file with a new thumbnail in its header and keeps the rest of its bytes. DoWork reads
 * the header through the serializer to find where it ends and buffers the remaining bytes in
 * memory. It then puts the new thumbnail on the serializer's header and recreates the file with
 * that header followed by the buffered bytes. Afterwards the original thumbnail, captured in the
 * constructor, is put back on the header object, whether the write succeeded or failed.
 */
using devDept.Eyeshot;
using devDept.Serialization;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;

internal sealed class ThumbnailSaveWork : devDept.WorkUnit, IDisposable
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly string fileName;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private FileSerializer serializer;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Bitmap originalThumbnail;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Bitmap newThumbnail;

    public ThumbnailSaveWork(string path, FileSerializer fileSerializer, Bitmap thumbnail)
    {
        // A serializer without a header is rejected up front, because both the constructor and
        // DoWork use FileHeader.
        if (fileSerializer.FileHeader == null)
        {
            throw new EyeshotException(StringTable.Get(-908599769));
        }

        fileName = path;
        serializer = fileSerializer;
        originalThumbnail = fileSerializer.FileHeader.Thumbnail;
        newThumbnail = thumbnail;
    }

    public override void DoWork(BackgroundWorker worker, DoWorkEventArgs args)
    {
        Stream content = null;

        try
        {
            using (FileStream input = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                serializer.ReadHeader(input);

                long headerEnd = input.Position;
                // The buffer is sized to exactly the bytes after the header, and a MemoryStream
                // built over a given array cannot grow. FileShare.Read keeps writers out while the
                // file is read.
                content = new MemoryStream(new byte[input.Length - headerEnd], true);
                input.CopyTo(content);
            }

            serializer.FileHeader.SetThumbnail(newThumbnail);

            // FileMode.Create truncates the file, which is why the tail had to be buffered and the
            // input closed first.
            using (Stream output = File.Open(fileName, FileMode.Create, FileAccess.Write))
            {
                serializer.WriteHeader(output, serializer.FileHeader);
                // CopyTo left the buffer positioned at its end, so it is rewound before copying
                // out.
                content.Seek(0, SeekOrigin.Begin);
                content.CopyTo(output);
            }
        }
        catch (Exception error)
        {
            // Any serializer log text is logged before the error message, and the failure is then
            // rethrown as EyeshotException carrying only the message.
            if (serializer != null && !string.IsNullOrEmpty(serializer.Log))
            {
                AppendToLog(serializer.Log);
            }

            AppendToLog(error.Message);
            throw new EyeshotException(error.Message);
        }
        finally
        {
            // This also runs on success, so the in-memory header keeps its original thumbnail and
            // the new one exists only in the file.
            serializer.FileHeader.SetThumbnail(originalThumbnail);
            if (content != null)
            {
                content.Close();
                content.Dispose();
            }
        }
    }

    /// <summary>
    /// Only the new thumbnail is disposed; the original thumbnail and the serializer are dropped
    /// without being disposed.
    /// </summary>
    public void Dispose()
    {
        newThumbnail?.Dispose();
        newThumbnail = null;
        originalThumbnail = null;
        serializer = null;
    }
}
