/// <summary>
/// Plain record read from a model file: a break of a leader line, from Start to End; smy is the line
/// (ModelBlock) it belongs to.
/// </summary>
internal sealed class CellValue
{
	public ModelBlock smy;
	public Vector33 Start;
	public Vector33 End;
	public CellValue()
	{
	}
}
