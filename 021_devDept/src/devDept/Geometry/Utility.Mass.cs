namespace devDept.Geometry
{
	public partial class Utility
	{
		// kilograms in one unit, indexed by massUnitsType
		private static readonly double[] KilogramsPerUnit = { 1, 1e-9, 1e-6, 1e-3, 1, 1000, 0.028349523125, 0.45359237, 6.35029318, 907.18474, 1016.0469088, 1 };

		/// <summary>The factor that turns a mass in one unit into the other (1 when either is unitless or not supported).</summary>
		public static double GetMassUnitsConversionFactor(massUnitsType from, massUnitsType to)
		{
			if (from == to || from == massUnitsType.Unitless || to == massUnitsType.Unitless || from == massUnitsType.NotSupported || to == massUnitsType.NotSupported)
				return 1;
			return KilogramsPerUnit[(int)from] / KilogramsPerUnit[(int)to];
		}
	}
}
