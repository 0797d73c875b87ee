/*
 * Writes an assembly-type file through its WriteFile base, keeping arrays of paths and file types
 * that are copied into the file body. The constructor hands the block, camera and bitmap to
 * inherited fields and sets the block's FullPath to the target file path.
 */
using System;
using System.Diagnostics;
using System.Linq;

internal sealed class ManifestWriter : devDept.Eyeshot.Translators.WriteFile
{
	#region Fields

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	string[] filePaths;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	devDept.Serialization.fileType[] fileTypes;
	#endregion

	public ManifestWriter(devDept.Eyeshot.Translators.WriteFileParams param, String filePath, devDept.Eyeshot.Block mainBlock, devDept.Eyeshot.Camera camera, System.Drawing.Bitmap bm, String[] paths, devDept.Serialization.fileType[] types, devDept.Serialization.FileSerializer ser = null) : base(param, filePath, ser)
	{
		SetPaths(paths);
		SetTypes(types);
		ajcm = mainBlock;
		ajco = camera;
		ajcn = bm;
		mainBlock.FullPath = filePath;
	}


	public String[] GetPaths()
	{
		return filePaths;
	}

	private void SetPaths(string[] value)
	{
		filePaths = value;
	}

	public devDept.Serialization.fileType[] GetTypes()
	{
		return fileTypes;
	}

	private void SetTypes(devDept.Serialization.fileType[] value)
	{
		fileTypes = value;
	}

	#region Internal Operations

	internal override void PopulateBody(devDept.Serialization.FileBody body)
	{
		base.PopulateBody(body);
		// ToArray copies both arrays, so later changes to them do not reach the body; both arrays
		// must be non-null here.
		body.Paths = GetPaths().ToArray();
		body.Types = GetTypes().ToArray();
	}

	internal override devDept.Serialization.fileType ResolveFileType()
	{
		return devDept.Serialization.fileType.Assembly;
	}
	#endregion
}
