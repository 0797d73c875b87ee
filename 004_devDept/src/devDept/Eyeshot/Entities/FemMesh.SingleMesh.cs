namespace devDept.Eyeshot.Entities
{
	public partial class FemMesh
	{
		/// <summary>
		/// The tessellation of the mesh as one mesh: its pieces merged, their common vertices
		/// welded when <paramref name="weld"/> is set.
		/// </summary>
		public Mesh ConvertToMesh(bool weld)
		{
			Mesh[] pieces = GetTessellation();
			if (pieces == null || pieces.Length == 0)
				return null;

			Mesh result = (Mesh)pieces[0].Clone();
			for (int i = 1; i < pieces.Length; i++)
				result.MergeWith(pieces[i], weld);
			return result;
		}
	}
}
