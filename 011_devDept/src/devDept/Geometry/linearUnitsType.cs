namespace devDept.Geometry
{
	/// <summary>
	/// Linear units, in the order of the bits of <see cref="supportedLinearUnitsType"/>.
	/// </summary>
	public enum linearUnitsType
	{
		/// <summary>No units.</summary>
		Unitless,
		/// <summary></summary>
		Inches,
		/// <summary></summary>
		Feet,
		/// <summary></summary>
		Miles,
		/// <summary></summary>
		Millimeters,
		/// <summary></summary>
		Centimeters,
		/// <summary></summary>
		Meters,
		/// <summary></summary>
		Kilometers,
		/// <summary></summary>
		Microinches,
		/// <summary></summary>
		Mils,
		/// <summary></summary>
		Yards,
		/// <summary></summary>
		Angstroms,
		/// <summary></summary>
		Nanometers,
		/// <summary></summary>
		Microns,
		/// <summary></summary>
		Decimeters,
		/// <summary></summary>
		Decameters,
		/// <summary></summary>
		Hectometers,
		/// <summary></summary>
		Gigameters,
		/// <summary></summary>
		Astronomical,
		/// <summary></summary>
		LightYears,
		/// <summary></summary>
		Parsecs,
		/// <summary>US survey feet (1200/3937 m).</summary>
		USSurveyFeet,
		/// <summary>Units not given or not recognised.</summary>
		Undefined
	}
}
