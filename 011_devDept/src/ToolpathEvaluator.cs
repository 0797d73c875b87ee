/// <summary>
/// Evaluates a TetraElement by handing the mesh builder's current points and values to its own
/// MeshSettings instance.
/// </summary>
internal sealed class ToolpathEvaluator
{
	private readonly MeshBuilder2 mesh;

	private MeshSettings settings = new MeshSettings();

	public ToolpathEvaluator(MeshBuilder2 mesh)
	{
		this.mesh = mesh;
	}

	public double Evaluate(TetraElement element)
	{
		return settings.Evaluate((Geometry2)mesh.GetPoints(), mesh.GetValues(), element);
	}
}
