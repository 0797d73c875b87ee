/*
 * Path-validating loader and saver of IEntityGroup data; it saves either to a path or to a
 * StreamWriter.
 */
using System.IO;

internal interface IEntityFileExporter : IPathValidator
{
    IEntityGroup Load(string path);
    void Save(IEntityGroup group, string path);
    void Save(IEntityGroup group, StreamWriter writer);
}
