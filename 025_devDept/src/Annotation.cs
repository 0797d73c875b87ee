/// <summary>
/// The data every drawing entity shares: how its owner is given, its reactor count, and the flags
/// and references for line type, plot style, material, shadow and visual styles. RecordWriter
/// writes these fields in the order of the drawing version.
/// </summary>
internal sealed class Annotation
{
	/// <summary>How the owner is given: 0 by the iub reference, 1 and 2 by the shared handles, 3 always by iub.</summary>
	public byte isz;

	/// <summary>Owner reference.</summary>
	public BlockInfo iub;

	/// <summary>Number of reactors.</summary>
	public int ita;

	/// <summary>Set to 1 when the line type comes from the layer, so no line type reference is written.</summary>
	public char itc;

	/// <summary>No links to the previous and next entity when nonzero.</summary>
	public byte itd;

	/// <summary>Previous and next entity.</summary>
	public BlockInfo iue;
	public BlockInfo iuf;

	/// <summary>Layer reference.</summary>
	public BlockInfo iug;

	/// <summary>Line type flags; 3 means the line type reference iuh follows.</summary>
	public byte ith;
	public BlockInfo iuh;

	/// <summary>Plot style flags; 3 means the reference iuk follows.</summary>
	public byte iti;
	public BlockInfo iuk;

	/// <summary>Material flags; 3 means the reference iui follows.</summary>
	public byte itj;
	public BlockInfo iui;

	/// <summary>Shadow flags; 3 means the reference iuj follows.</summary>
	public byte itk;
	public BlockInfo iuj;

	/// <summary>Line weight code; 29 stands for the default.</summary>
	public byte itp;

	/// <summary>Full, face and edge visual styles: each reference is written when its flag is nonzero.</summary>
	public byte itl;
	public BlockInfo iul;
	public byte itm;
	public BlockInfo ium;
	public byte itn;
	public BlockInfo iun;
}
