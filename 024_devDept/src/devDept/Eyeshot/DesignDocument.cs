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
		/// Gets or sets the materials.
		/// </summary>
		public MaterialKeyedCollection Materials
		{
			get { return materials; }
			set { materials = value; materials.SetDocument(this); }
		}

		private MaterialKeyedCollection materials = new MaterialKeyedCollection();

		/// <summary>
		/// Empties the materials besides what every document empties.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			Materials.Clear();
		}
	}
}
