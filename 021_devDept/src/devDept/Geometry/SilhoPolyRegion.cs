namespace devDept.Geometry
{
	/// <summary>
	/// A face of a polygon silhouette: its loops of indices into the screen vertices of the
	/// silhouette, the outer loop first.
	/// </summary>
	public class SilhoPolyRegion
	{
		/// <summary>The loops of the face, the outer loop first.</summary>
		public int[][] Loops;
	}
}
