namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// The plane idealization of two-dimensional elements.
	/// </summary>
	public enum elementType
	{
		/// <summary>Thin plate loaded in its plane: no stress across the thickness.</summary>
		PlaneStress,

		/// <summary>Long body with no strain along its length.</summary>
		PlaneStrain,

		/// <summary>Section of a body of revolution.</summary>
		Axisymmetric
	}
}
