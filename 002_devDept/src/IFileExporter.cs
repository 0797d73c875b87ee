/*
 * Path-validating load and save of IModelData; it saves either to a path or to a StreamWriter.
 */
using System.IO;

internal interface IFileExporter : IPathValidator
{
    IModelData LoadModel(string path);
    void Save(IModelData model, string path);
    void Save(IModelData model, StreamWriter writer);
}
