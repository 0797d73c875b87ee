namespace devDept.Geometry
{

	/// <summary>
	/// Represents an equation coefficient.
	/// </summary>
	public struct Coefficient : System.IEquatable<Coefficient>
	{

		#region Fields

		public int Pos;

		public double Val;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Coefficient"/> class.
		/// </summary>
		/// <param name="position">Coefficient position.</param>
		/// <param name="value">Coefficient value.</param>
		public Coefficient(int position, double value)
		{
			Pos = position;
			Val = value;
		}

		#endregion

		#region Public methods

		#region IEquatable interface implementation

		/// <summary>
		/// Indicates whether the current object has the same position as an indicated coefficient.
		/// </summary>
		/// <param name="other">The coefficient with which to compare this instance.</param>
		/// <returns> <b>true</b> if the specified coefficient has the same position as the current coefficient, otherwise <b>false</b>.</returns>
		public bool Equals(Coefficient other)
		{
			// Equality looks at Pos alone: two coefficients at the same position are equal even
			// when their Val values differ.
			return (Pos == other.Pos);
		}
		#endregion

		/// <summary>
		/// Returns a string representation of this instance.
		/// </summary>
		/// <returns>A <see cref="string"/>.</returns>
		public override string ToString()
		{
			return string.Format(StringTable.GetString(922896535), Pos, Val);
		}

		#endregion
	}
}
