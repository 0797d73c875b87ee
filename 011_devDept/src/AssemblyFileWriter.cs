/*
 * Writes an assembly file. The constructor stores the paths and file types, keeps the block,
 * camera and byte data in inherited fields, and sets the block's file path to the target file
 * name. PopulateFileBody lets the base class fill the body first, then adds the paths and types.
 * The reported file type is always Assembly.
 */
using System.Diagnostics;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Translators;
using devDept.Serialization;

internal sealed class AssemblyFileWriter : WriteFile
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string[] paths;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private fileType[] fileTypes;

	public AssemblyFileWriter(WriteFileParams parameters, string fileName, Block block, Camera camera, byte[] data, string[] paths, fileType[] fileTypes, FileSerializer serializer = null)
		: base(parameters, fileName, serializer)
	{
		SetPaths(paths);
		SetFileTypes(fileTypes);
		ajwz = block;
		ajxb = camera;
		ajxa = data;
		block._filePath = fileName;
	}

	public string[] GetPaths()
	{
		return paths;
	}

	private void SetPaths(string[] value)
	{
		paths = value;
	}

	public fileType[] GetFileTypes()
	{
		return fileTypes;
	}

	private void SetFileTypes(fileType[] value)
	{
		fileTypes = value;
	}

	internal override void PopulateFileBody(FileBody body)
	{
		base.PopulateFileBody(body);
		// ToArray gives the body new arrays, so later edits to the body's arrays do not reach this
		// writer's fields.
		body.Paths = GetPaths().ToArray();
		body.Types = GetFileTypes().ToArray();
	}

	internal override fileType __ncad559f69e52c56db14675df()
	{
		return fileType.Assembly;
	}
}
