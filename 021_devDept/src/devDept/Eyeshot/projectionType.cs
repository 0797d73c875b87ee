namespace devDept.Eyeshot
{
	/// <summary>
	/// How a camera projects the scene on the screen.
	/// </summary>
	public enum projectionType
	{
		/// <summary>Farther objects look smaller.</summary>
		Perspective,

		/// <summary>Parallel projection: size does not change with distance.</summary>
		Orthographic,
		Orthogonal = Orthographic,
	}
}
