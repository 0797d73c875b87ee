namespace devDept.Eyeshot.Milling
{
	/// <summary>
	/// The cutter of a milling operation: a flat end mill of the given diameter.
	/// </summary>
	public class EndMill
	{
		public EndMill(double diameter)
		{
			Diameter = diameter;
		}

		/// <summary>
		/// Gets the cutting diameter; toolpaths stay half of it away from the boundaries.
		/// </summary>
		public double Diameter { get; private set; }
	}
}
