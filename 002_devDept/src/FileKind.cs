/// <summary>
/// The kind of a font file, told by SuffixedName.TryParse from the file's ending.
/// </summary>
internal enum FileKind
{
	XyzPlane,
	XzPlane,
	Stl,
	CompressedStl,
	Iges
}
