/*
 * Pairs a file name with a FileFormat chosen by the digit just before ".json"; the constructor
 * rejects a null name.
 */
using System;
using System.Diagnostics;

internal struct FileTypeInfo
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly string path;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly FileFormat kind;

	public FileTypeInfo(string name, FileFormat kind)
	{
		this.path = name ?? throw new ArgumentNullException("name");
		this.kind = kind;
	}

	public string Path()
	{
		return path;
	}

	public FileFormat Kind()
	{
		return kind;
	}

	/// <summary>
	/// Maps endings as 1 to Format1, 3 to Format2, 5 to Format4, 7 to Format5 and 6 to Format3. Any
	/// other ending returns false and leaves result at default. For example, "data3.json" gives
	/// Format2.
	/// </summary>
	public static bool TryParse(string value, out FileTypeInfo result)
	{
		result = default(FileTypeInfo);
		FileFormat kind;
		if (value.EndsWith("1.json"))
		{
			kind = FileFormat.Format1;
		}
		else if (value.EndsWith("3.json"))
		{
			kind = FileFormat.Format2;
		}
		else if (value.EndsWith("5.json"))
		{
			kind = FileFormat.Format4;
		}
		else if (value.EndsWith("7.json"))
		{
			kind = FileFormat.Format5;
		}
		else if (value.EndsWith("6.json"))
		{
			kind = FileFormat.Format3;
		}
		else
		{
			return false;
		}

		result = new FileTypeInfo(value, kind);
		return true;
	}
}
