/*
 * Resolves a URI to a read-only in-memory stream over bytes held by a license session, either in
 * its components or in its document's relations. The session comes from the argument or, if that
 * is null, from the current session. The host picks the source by a case-insensitive comparison
 * with two lookup strings, and the local path with its leading separators removed is the key. An
 * absent session or component, an unknown host or missing data all give null, not an exception.
 */
using System;
using System.IO;

/// <summary>
/// opens streams for addresses that point into data held by the current license.
/// </summary>
internal sealed class DataUriStreamReader : IWebLink
{
    public DataUriStreamReader()
    {
    }

    public string GetAddress()
    {
        return StringLookup.GetString(1159784400);
    }

    public bool IsEnabled()
    {
        return true;
    }

    public bool Accepts(Uri uri)
    {
        CallerGuard.ThrowIfNull(uri, StringLookup.GetString(1159784421));
        return true;
    }

    public Stream OpenStream(Uri uri, LicenseSession session)
    {
        CallerGuard.ThrowIfNull(uri, StringLookup.GetString(1159784421));
        if (session == null)
        {
            session = LicenseSession.GetCurrentSession();
        }

        if (session == null || session.GetComponentOrFallback() == null)
        {
            return null;
        }

        ActivationLicense license = session.GetComponentOrFallback();

        // skip leading separators of the path.
        int start = 0;
        // Removes every leading '/' or '\', repeated or mixed, so a local path of "/\a/b" gives
        // the key "a/b".
        while (uri.LocalPath.Length > start && (uri.LocalPath[start] == '/' || uri.LocalPath[start] == '\\'))
        {
            start++;
        }

        string path = uri.LocalPath.Substring(start);
        byte[] data;
        if (string.Compare(uri.Host, StringLookup.GetString(1159784447), true) == 0)
        {
            data = license.GetComponents().GetData(path);
        }
        else if (license.GetDocument() != null && string.Compare(uri.Host, StringLookup.GetString(1159783949), true) == 0)
        {
            data = license.GetDocument().GetRelations().GetData(path);
        }
        else
        {
            return null;
        }

        if (data != null)
        {
            return new MemoryStream(data);
        }

        return null;
    }

    public Stream OpenStream(Uri uri)
    {
        // The overload without a session uses LicenseCache's current context.
        return this.OpenStream(uri, LicenseCache.GetCurrentLicenseContext());
    }
}
