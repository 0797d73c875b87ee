namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// The result a <see cref="Entities.FemMesh"/> plots on its nodes or elements.
	/// </summary>
	public enum plotType
	{
		/// <summary>Nothing is plotted.</summary>
		None,

		/// <summary>Displacement along X.</summary>
		Ux,

		/// <summary>Displacement along Y.</summary>
		Uy,

		/// <summary>Displacement along Z.</summary>
		Uz,

		/// <summary>Total displacement magnitude.</summary>
		U,

		/// <summary>Rotation about X (beam studies).</summary>
		Rx,

		/// <summary>Rotation about Y (beam studies).</summary>
		Ry,

		/// <summary>Rotation about Z (beam studies).</summary>
		Rz,

		/// <summary>Normal stress along X.</summary>
		Sx,

		/// <summary>Normal stress along Y.</summary>
		Sy,

		/// <summary>Normal stress along Z.</summary>
		Sz,

		/// <summary>Shear stress in the XY plane.</summary>
		Txy,

		/// <summary>Shear stress in the XZ plane.</summary>
		Txz,

		/// <summary>Shear stress in the YZ plane.</summary>
		Tyz,

		/// <summary>First principal stress.</summary>
		P1,

		/// <summary>Second principal stress.</summary>
		P2,

		/// <summary>Third principal stress.</summary>
		P3,

		/// <summary>Von Mises equivalent stress.</summary>
		VonMises,

		/// <summary>Tresca equivalent stress.</summary>
		Tresca,

		/// <summary>Beam axial force.</summary>
		AxialForce,

		/// <summary>Beam bending moment about the V axis.</summary>
		BeamBendingMomentV,

		/// <summary>Beam bending moment about the W axis.</summary>
		BeamBendingMomentW,

		/// <summary>Beam twist angle.</summary>
		TwistAngle,

		/// <summary>Beam torsion moment.</summary>
		TorsionMoment,

		/// <summary>Beam shear force along V.</summary>
		ShearForceV,

		/// <summary>Beam shear force along W.</summary>
		ShearForceW
	}
}
