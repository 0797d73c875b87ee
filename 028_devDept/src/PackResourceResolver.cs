/*
 * Serves a URI as a stream over an entry of a document package. The URI host picks either the
 * context's own package or its source's package, and the path names the entry. Unmatched hosts and
 * missing documents, contexts or entries return null instead of throwing.
 */
using System;
using System.IO;

internal sealed class PackResourceResolver : IUrlValidator
{
    public PackResourceResolver()
    {
    }

    public string GetAddress()
    {
        return StringResolver.GetString(-436485584);
    }

    public bool IsAvailable()
    {
        return true;
    }

    public bool CanConnect(Uri uri)
    {
        ArgumentCheck.NotNull(uri, StringResolver.GetString(-436485569));
        return true;
    }

    public Stream GetStream(Uri absoluteUri, Document document)
    {
        ArgumentCheck.NotNull(absoluteUri, StringResolver.GetString(-436485569));

        // Callers may pass null, in which case Document.Current() is used. If that is also null,
        // the method returns null.
        if (document == null)
            document = Document.Current();

        if (document == null || document.GetContext() == null)
            return null;

        IPageContext context = document.GetContext();

        int count = 0;

        // Strips every leading '/' or '\', so "//img/a.png" becomes the entry name "img/a.png".
        while (absoluteUri.LocalPath.Length > count && (absoluteUri.LocalPath[count] == '/' || absoluteUri.LocalPath[count] == '\\'))
            count++;

        string f = absoluteUri.LocalPath.Substring(count);

        byte[] data;

        // Host names match case-insensitively.
        if (string.Compare(absoluteUri.Host, StringResolver.GetString(-436485591), true) == 0)
            data = context.GetPackage().ReadEntry(f);
        else if (context.GetSource() != null && string.Compare(absoluteUri.Host, StringResolver.GetString(-436485673), true) == 0)
            data = context.GetSource().GetPackage().ReadEntry(f);
        else
            return null;

        if (data != null)
            return new MemoryStream(data);

        return null;
    }

    public Stream GetStream(Uri absoluteUri)
    {
        return GetStream(absoluteUri, DefaultOptions.GetDocument());
    }
}
