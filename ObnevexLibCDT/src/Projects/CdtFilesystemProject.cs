using System.IO;

namespace Obnevex.LibCDT.Projects;

/// <summary>
/// Resolves every path against the root folder given to the constructor.
/// </summary>
public class CdtFilesystemProject : ICdtProjectFilesystem
{
    public CdtFilesystemProject(string path)
    {
        _path = path;
    }

    public string[] GetFiles(string pathFromRoot)
    {
        // Returns paths from the root, as the zip variant returns archive entry names, so each can
        // be opened again through OpenRead.
        return Directory.GetFiles(Path.Combine(_path, pathFromRoot)).Select(x => Path.GetRelativePath(_path, x)).ToArray();
    }

    public Stream OpenRead(string pathFromRoot)
    {
        return File.OpenRead(Path.Combine(_path, pathFromRoot));
    }

    /// <summary>
    /// Tests only for a folder, so a file path gives false.
    /// </summary>
    public bool HasPath(string pathFromRoot)
    {
        return Directory.Exists(Path.Combine(_path, pathFromRoot));
    }

    private readonly string _path;
}
