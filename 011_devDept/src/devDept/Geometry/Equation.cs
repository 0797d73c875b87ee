using System.Collections.Generic;

namespace devDept.Geometry
{
	/// <summary>
	/// One row of a sparse coefficients matrix: the nonzero coefficients with their column positions.
	/// </summary>
	public partial class Equation
	{
		/// <summary>
		/// Coefficients of the row, in the order they were added.
		/// </summary>
		public List<Coefficient> Coefficients;

		/// <summary>
		/// Creates an empty row.
		/// </summary>
		public Equation()
		{
			Coefficients = new List<Coefficient>();
		}

		/// <summary>
		/// Creates an empty row with room for the given number of coefficients.
		/// </summary>
		public Equation(int capacity)
		{
			Coefficients = new List<Coefficient>(capacity);
		}

		/// <summary>
		/// Adds the coefficient of the given column.
		/// </summary>
		public void Add(int position, double value)
		{
			Coefficients.Add(new Coefficient(position, value));
		}

		/// <summary>
		/// The coefficient of the given column; a column the row does not hold gives position -1
		/// and value 0.
		/// </summary>
		public Coefficient this[int position]
		{
			get
			{
				int index = Coefficients.IndexOf(new Coefficient(position, 0.0));
				return index < 0 ? new Coefficient(-1, 0.0) : Coefficients[index];
			}
		}
	}
}
