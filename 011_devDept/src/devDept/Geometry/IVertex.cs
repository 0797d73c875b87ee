namespace devDept.Geometry
{
	/// <summary>
	/// 
	/// </summary>
	public interface IVertex
	{
		/// <summary>
		/// 
		/// </summary>
		double[] ToArray();
	}
}
