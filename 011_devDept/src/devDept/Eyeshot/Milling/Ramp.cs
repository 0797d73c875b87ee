namespace devDept.Eyeshot.Milling
{
	/// <summary>
	/// How the cutter descends into the material before a pass, starting clearanceHeight above it;
	/// a subclass builds the path in Init for the depth reached.
	/// </summary>
	public abstract class Ramp : LeadBase
	{
		protected readonly double clearanceHeight;

		protected Ramp(double clearanceHeight)
		{
			this.clearanceHeight = clearanceHeight;
		}

		public virtual void Init(cutDirectionType cutDirection, double tolerance, double height)
		{
			base.Init(cutDirection);
		}
	}
}
