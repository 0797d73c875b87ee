using System.IO;

namespace Obnevex.LibCDT.Projects
{
    /// <summary>
    /// Represents the filesystem used by the CDT project.
    /// </summary>
    public interface ICdtProjectFilesystem
    {
        Stream OpenRead(string pathFromRoot);
        string[] GetFiles(string pathFromRoot);
        bool HasPath(string pathFromRoot);
    }
}
