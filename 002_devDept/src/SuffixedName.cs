using System;
using System.Diagnostics;

/// <summary>
/// Pairs a file path with the import kind chosen from its ending.
/// </summary>
internal struct SuffixedName
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly string name;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly FileKind kind;

	public SuffixedName(string extension, FileKind vectorizeMethod)
    {
		// A null extension throws here, so a constructed value always has a non-null name.
		this.name = extension ?? throw new ArgumentNullException(StringTable.plg(-908899022));
		this.kind = vectorizeMethod;
    }

	public string GetName() => name;
	public FileKind GetKind() => kind;

	/// <summary>
	/// Returns false and leaves the default value when no known ending matches. The whole path is
	/// stored as the name, not only its ending. Endings are tested in order and the first match
	/// wins, so the order matters when one ending is the tail of another. EndsWith(string) compares
	/// case-sensitively using the current culture, and a null path throws.
	/// </summary>
	public static bool TryParse(string filePath, out SuffixedName vectorizationSettings)
	{
		vectorizationSettings = default;

		FileKind settingsMethod;

		if (filePath.EndsWith(StringTable.plg(-908899035)))
		{
			settingsMethod = FileKind.XyzPlane;
		}
		else if (filePath.EndsWith(StringTable.plg(-908899048)))
		{
			settingsMethod = FileKind.XzPlane;
		}
		else if (filePath.EndsWith(StringTable.plg(-908899053)))
		{
			settingsMethod = FileKind.Stl;
		}
		else if (filePath.EndsWith(StringTable.plg(-908899066)))
		{
			settingsMethod = FileKind.CompressedStl;
		}
		else if (filePath.EndsWith(StringTable.plg(-908898951)))
		{
			settingsMethod = FileKind.Iges;
		}
		else
			return false;

		vectorizationSettings = new SuffixedName(filePath, settingsMethod);
		return true;
	}
}
