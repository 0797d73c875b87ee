namespace devDept.Eyeshot
{
	/// <summary>
	/// The document of a 3D model: besides what every document holds, the materials its
	/// entities are rendered with.
	/// </summary>
	public class DesignDocument : Document
	{
		public DesignDocument()
		{
			Materials.SetDocument(this);
		}

		/// <summary>
		/// Gets the materials.
		/// </summary>
		public MaterialKeyedCollection Materials { get; } = new MaterialKeyedCollection();
	}
}
