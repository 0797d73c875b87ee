namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// How a <see cref="Entities.FemMesh"/> is cut by its clipping plane.
	/// </summary>
	public enum clippingMethodType
	{
		/// <summary>The plane clips the drawn geometry.</summary>
		ByPlane,

		/// <summary>Whole elements on the clipped side are left out.</summary>
		ByElement
	}
}
