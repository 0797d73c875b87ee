/// <summary>
/// A byte-sized enum whose values start at 1, so its default value 0 matches no member.
/// </summary>
internal enum TilingMode : byte
{
	ConstantSpacing = 1,
	NoDistortion,
	ConstantSpacingFasterTiling
}
