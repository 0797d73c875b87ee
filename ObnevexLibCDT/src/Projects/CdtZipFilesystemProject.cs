/*
 * Serves project files from a zip archive by matching root-relative paths to entry names,
 * normalizing each path with FixPath first. The instance owns the archive and disposes it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Obnevex.LibCDT.Projects;

public class CdtZipFilesystemProject : ICdtProjectFilesystem, IDisposable
{
    public CdtZipFilesystemProject(System.IO.Compression.ZipArchive archive)
    {
        _archive = archive;
    }

    public void Dispose()
    {
        _archive.Dispose();
    }

    private readonly ZipArchive _archive;

    /// <inheritdoc />
    public bool HasPath(string pathFromRoot)
    {
        FixPath(ref pathFromRoot);

        // This is a prefix match, so "CDT/" is found whenever any entry lies under it.
        return _archive.Entries.Any(x => x.FullName.StartsWith(pathFromRoot));
    }

    /// <summary>
    /// "/" becomes the root, and a last segment without a dot counts as a folder and gains a
    /// trailing slash, so "CDT" becomes "CDT/" while "CDT/a.cdt" stays. A leading slash is dropped
    /// and backslashes are converted last.
    /// </summary>
    private void FixPath(ref string pathFromRoot)
    {
        if (pathFromRoot == "/")
            pathFromRoot = string.Empty;

        if (!string.IsNullOrEmpty(pathFromRoot) && !pathFromRoot.EndsWith("/"))
        {
            var split = pathFromRoot.Split("/");
            var end = split.LastOrDefault();
            if (end?.Contains('.') == false)
            {
                pathFromRoot = pathFromRoot + "/";
            }
        }

        if (pathFromRoot.StartsWith("/"))
        {
            pathFromRoot = pathFromRoot[1..];
        }

        pathFromRoot = pathFromRoot.Replace("\\", "/");
    }

    /// <inheritdoc />
    public string[] GetFiles(string pathFromRoot)
    {
        FixPath(ref pathFromRoot);
        // For "CDT/" this split has two parts, so only entries with exactly one slash match,
        // meaning direct children. An empty Name excludes folder entries, and the full names
        // returned open again through OpenRead.
        var pathSplit = pathFromRoot.Split('/');

        return _archive.Entries
        .Where(x => !string.IsNullOrEmpty(x.Name) && x.FullName.Split('/').Length == pathSplit.Length && x.FullName.StartsWith(pathFromRoot))
        .Select(x => x.FullName)
        .ToArray();
    }

    /// <inheritdoc />
    public Stream OpenRead(string pathFromRoot)
    {
        FixPath(ref pathFromRoot);

        // A missing entry raises FileNotFoundException rather than returning null.
        return _archive.GetEntry(pathFromRoot)?.Open() ?? throw new FileNotFoundException($"Could not find file at path {pathFromRoot}");
    }
}
