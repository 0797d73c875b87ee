/// <summary>
/// Holds a transform matrix. Create reads from the context in a fixed order. From version 9 on, it
/// reads a projection source and then a helper, and leaves the transform null. Before version 9, it
/// reads a helper and then a matrix.
/// </summary>
internal sealed class ProjectionInfo
{
	private Matrix4d transform;

	public ProjectionInfo(ProjectionSource source, ProjectionHelper helper, int count, Matrix4d transform)
	{
		this.transform = transform;
	}

	public Matrix4d GetTransform()
	{
		return transform;
	}

	public static ProjectionInfo Create(ReadContext context)
	{
		if (context.GetVersion() >= 9d)
		{
			return new ProjectionInfo(ProjectionSource.Read(context), ProjectionHelper.Read(context), context.GetHeader().GetCount(), null);
		}
		return new ProjectionInfo(null, ProjectionHelper.Read(context), context.GetHeader().GetCount(), Matrix4d.Read(context));
	}
}
