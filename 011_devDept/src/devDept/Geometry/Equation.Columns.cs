namespace devDept.Geometry
{
	public partial class Equation
	{
		/// <summary>
		/// Removes the given column from the row: its coefficient goes and the columns after it
		/// move one place down.
		/// </summary>
		public void RemoveAt(int position)
		{
			Coefficients.RemoveAll(c => c.Pos == position);
			for (int i = 0; i < Coefficients.Count; i++)
			{
				Coefficient c = Coefficients[i];
				if (c.Pos > position)
					Coefficients[i] = new Coefficient(c.Pos - 1, c.Val);
			}
		}
	}
}
