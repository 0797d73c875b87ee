/// <summary>
/// Pairs a name with a devDept.Geometry.Transformation. Both references are fixed in the
/// constructor through readonly fields and returned as they are by the two getters.
/// </summary>
internal sealed class NamedTransform
{
	private readonly string name;

	private readonly devDept.Geometry.Transformation transformation;

	public NamedTransform(string name, devDept.Geometry.Transformation transform)
	{
		this.name = name;
		this.transformation = transform;
	}

	public string GetName()
	{
		return this.name;
	}

	public devDept.Geometry.Transformation GetTransformation()
	{
		return this.transformation;
	}
}
