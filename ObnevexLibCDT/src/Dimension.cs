using UnitsNet;

namespace Obnevex.LibCDT;

/// <summary>
/// Size of an element as the three sizes of its CDT line, in file order. Length runs along X and
/// Width along Y.
/// </summary>
public readonly struct Dimension
{
	public Dimension(Length length, Length width, Length height)
	{
		Length = length;
		Width = width;
		Height = height;
	}

	public Length Length { get; }

	public Length Width { get; }

	/// <summary>
	/// The third size, kept so the line can be written back.
	/// </summary>
	internal Length Height { get; }
}
