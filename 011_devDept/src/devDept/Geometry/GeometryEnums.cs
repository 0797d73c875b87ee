using System;

namespace devDept.Geometry
{
	/// <summary>
	/// Angular units.
	/// </summary>
	public enum angularUnitsType
	{
		/// <summary>
		/// 
		/// </summary>
		Degrees,
		/// <summary>
		/// 
		/// </summary>
		Radians
	}

	/// <summary>
	/// 
	/// </summary>
	public enum booleanFailureType
	{
		/// <summary>
		/// 
		/// </summary>
		NotIntersecting,
		/// <summary>
		/// 
		/// </summary>
		Failed,
		/// <summary>
		/// 
		/// </summary>
		Success
	}

	/// <summary>
	/// The unit of measure associated with LineWeightPrinting for printing. This
	/// overrides the unit of measure associated with LineWeight. This applies to actual printing
	/// as well as print preview displays. LineWeightPrinting values are converted to LineWeight when using
	/// LineWeights flag to display entities in a model space Viewport.
	/// </summary>
	public enum lineWeightPrintingUnitsType
	{
		/// <summary>
		/// 
		/// </summary>
		Inches,
		/// <summary>
		/// 
		/// </summary>
		Millimeters,
		/// <summary>
		/// 
		/// </summary>
		Pixels
	}

	/// <summary>
	///	The unit of measure associated with LineWeight values. LineWeight values are converted to
	/// LineWeightPrinting when printing, or a model space viewport with the LineWeights flag turned off.
	/// </summary>
	public enum lineWeightUnitsType
	{
		/// <summary>
		/// 
		/// </summary>
		Inches,
		/// <summary>
		/// 
		/// </summary>
		Millimeters,
		/// <summary>
		/// 
		/// </summary>
		Default,
	}

	/// <summary>
	/// Unit of measure used for mass values. Use the <see cref="Mass"/> class to convert to and from mass units.
	/// </summary>
	public enum massUnitsType : byte
	{

		/// <summary>
		/// 
		/// </summary>
		Unitless = 0,

		/// <summary>
		/// 
		/// </summary>
		Micrograms = 1,

		/// <summary>
		/// 
		/// </summary>
		Milligrams = 2,

		/// <summary>
		/// 
		/// </summary>
		Grams = 3,

		/// <summary>
		/// 
		/// </summary>
		Kilograms = 4,

		/// <summary>
		/// 
		/// </summary>
		Tons = 5,

		/// <summary>
		/// 
		/// </summary>
		Ounces = 6,

		/// <summary>
		/// 
		/// </summary>
		Pounds = 7,

		/// <summary>
		/// 
		/// </summary>
		Stones = 8,

		/// <summary>
		/// 
		/// </summary>
		ShortTons = 9,

		/// <summary>
		/// 
		/// </summary>
		LongTons = 10,

		/// <summary>
		/// 
		/// </summary>
		NotSupported = 11
	}

	/// <exclude />
	public enum planeIntersectionType
	{
		/// <exclude />
		Disjoint,
		/// <exclude />
		Coincide,
		/// <exclude />
		UniqueLine
	};

	/// <exclude />
	public enum pointStatusType
	{
		/// <exclude />
		Outside,
		/// <exclude />
		Inside,
		/// <exclude />
		Onto,
		/// <exclude />
		Undetermined
	};

	/// <exclude />
	public enum polygonStatusType
	{
		/// <exclude />
		In,
		/// <exclude />
		Out,
		/// <exclude />
		On,
		/// <exclude />
		Over
	};

	/// <exclude />
	public enum segmentIntersectionType
	{
		/// <exclude />
		Disjoint,
		/// <exclude />
		EndPointTouch,
		/// <exclude />
		Touch,
		/// <exclude />
		Cross,
		/// <exclude />
		OverlapInSegment,
		/// <exclude />
		CollinearEndPointTouch
	};

	/// <exclude />
	public enum ssiFailureType
	{ 
		/// <exclude />
		DontTouch,

		/// <exclude />
		InvalidIntersectionCurves,
		/// <exclude />
		Success,
		/// <exclude />
		BoundaryProcessingFailed,
		/// <exclude />
		UnknownFailure,
		/// <exclude />
		FilletIntersectionNotFound,
		/// <exclude />
		InvalidFillet,
		/// <exclude />
		ToleranceTooLarge
	}

	/// <summary>
	/// Flags that represent individual units.
	/// </summary>
	[Flags]
	public enum supportedLinearUnitsType
	{
		/// <summary>
		/// 
		/// </summary>
		Unitless = 1,
		/// <summary>
		/// 
		/// </summary>
		Inches = 2,
		/// <summary>
		/// 
		/// </summary>
		Feet = 4,
		/// <summary>
		/// 
		/// </summary>
		Miles = 8,
		/// <summary>
		/// 
		/// </summary>
		Millimeters = 16,
		/// <summary>
		/// 
		/// </summary>
		Centimeters = 32,
		/// <summary>
		/// 
		/// </summary>
		Meters = 64,
		/// <summary>
		/// 
		/// </summary>
		Kilometers = 128,
		/// <summary>
		/// 
		/// </summary>
		Microinches = 256,
		/// <summary>
		/// 
		/// </summary>
		Mils = 512,
		/// <summary>
		/// 
		/// </summary>
		Yards = 1024,
		/// <summary>
		/// 
		/// </summary>
		Angstroms = 2048,
		/// <summary>
		/// 
		/// </summary>
		Nanometers = 4096,
		/// <summary>
		/// 
		/// </summary>
		Microns = 8192,
		/// <summary>
		/// 
		/// </summary>
		Decimeters = 16384,
		/// <summary>
		/// 
		/// </summary>
		Decameters = 32768,
		/// <summary>
		/// 
		/// </summary>
		Hectometers = 65536,
		/// <summary>
		/// 
		/// </summary>
		Gigameters = 131072,
		/// <summary>
		/// 
		/// </summary>
		Astronomical = 262144,
		/// <summary>
		/// 
		/// </summary>
		LightYears = 524288,
		/// <summary>
		/// 
		/// </summary>
		Parsecs = 1048576,
		/// <summary>
		/// 
		/// </summary>
		All = 2097151,
		/// <summary>
		/// No units: the translator writes no lengths in units.
		/// </summary>
		None = 0,
		/// <summary>
		/// Any units: the file has none of its own.
		/// </summary>
		Any = All,
	}

	/// <summary>
	/// Flags that represent individual units.
	/// </summary>
	[Flags]
	public enum supportedMassUnitsType
	{
		/// <summary>
		/// 
		/// </summary>
		Unitless = 1,

		/// <summary>
		/// 
		/// </summary>
		Micrograms = 2,

		/// <summary>
		/// 
		/// </summary>
		Milligrams = 4,

		/// <summary>
		/// 
		/// </summary>
		Grams = 8,

		/// <summary>
		/// 
		/// </summary>
		Kilograms = 16,

		/// <summary>
		/// 
		/// </summary>
		Ton = 32,

		/// <summary>
		/// 
		/// </summary>
		Ounce = 64,

		/// <summary>
		/// 
		/// </summary>
		Pound = 128,

		/// <summary>
		/// 
		/// </summary>
		Stone = 256,

		/// <summary>
		/// 
		/// </summary>
		ShortTon = 512,

		/// <summary>
		/// 
		/// </summary>
		LongTon = 1024,

		/// <summary>
		/// 
		/// </summary>
		All = 2047,
	}

	/// <summary>
	/// Texture mapping methods.
	/// </summary>
	public enum textureMappingType : byte
	{
		/// <summary>
		/// 
		/// </summary>
		Plate = 0,

		/// <summary>
		/// 
		/// </summary>
		Cubic = 1,

		/// <summary>
		/// 
		/// </summary>
		Cylindrical = 2,

		/// <summary>
		/// 
		/// </summary>
		Spherical = 3
	}
}
