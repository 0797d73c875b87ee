/// <summary>
/// An Element2 subclass that adds nothing beyond an empty public parameterless constructor.
/// </summary>
internal sealed class SolverAdapter2 : Element2
{
	public SolverAdapter2()
	{
	}
}
