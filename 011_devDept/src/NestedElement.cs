/// <summary>
/// STEP record that holds one inner curve record; GeometryEntry classifies an entry by the inner
/// record's type (021's ParentChildLoader in 021_devDept/src/LofCurve_17.cs, Parent there).
/// </summary>
internal sealed class NestedElement : Element2
{
	internal Element2 Inner;
}
