/*
 * Wraps a project filesystem that must contain a CDT/ folder, and lists and opens the .cdt files
 * under it. ProjectProcessInfo.json is read only when Info is first accessed. Disposing passes
 * through to the filesystem when it is disposable.
 */
using System.IO;

namespace Obnevex.LibCDT.Projects;

public class CdtProject : IDisposable
{
	private readonly ICdtProjectFilesystem _fs;
	private readonly Lazy<ProjectProcessInfo> _processInfo;

	public ProjectProcessInfo Info => _processInfo.Value;

	public CdtProject(ICdtProjectFilesystem fs)
	{
		_fs = fs;
		if (!_fs.HasPath("CDT/"))
			throw new Exception("Invalid filesystem location; no CDT project folder found.");

		// Lazy loading means a missing or malformed JSON file fails only on the first read of
		// Info.
		_processInfo = new(() => ProjectProcessInfo.ParseFromStream(_fs.OpenRead("ProjectProcessInfo.json")));
	}

	public string[] GetCdtFileNames()
	{
		return _fs.GetFiles("CDT/").Where(x => x.EndsWith(".cdt", StringComparison.OrdinalIgnoreCase)).ToArray();
	}

	public Stream GetCdtFileContents(string path)
	{
        // Normalizes separators and prefixes bare relative names with CDT/, so both "a.cdt" and
        // names from GetCdtFileNames open.
        path = path.Replace("\\", "/");
        if (!path.StartsWith("CDT/") && !Path.IsPathRooted(path))
        {
            path = $"CDT/{path}";
        }
        return _fs.OpenRead(path);
    }

	public static CdtProject LoadFromZip(Stream stream)
	{
		return new(new CdtZipFilesystemProject(new System.IO.Compression.ZipArchive(stream)));
	}

	public void Dispose()
	{
		if (_fs is IDisposable d)
			d.Dispose();
	}

}
