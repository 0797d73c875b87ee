namespace devDept.Eyeshot.Entities
{
	public partial class LinearPath
	{
		/// <summary>The constant width of the polyline, as a drawing file gives it; 0 for none.</summary>
		public double GlobalWidth { get; set; }
	}
}
