namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// The flag of <see cref="supportedLinearUnitsType"/> that stands for a unit: the flags follow the
		/// units in the same order, Unitless first. US survey feet and undefined units have none.
		/// </summary>
		public static supportedLinearUnitsType GetSupportedLinearUnits(linearUnitsType units)
		{
			int index = (int)units;
			return index <= (int)linearUnitsType.Parsecs ? (supportedLinearUnitsType)(1 << index) : supportedLinearUnitsType.None;
		}
	}
}
