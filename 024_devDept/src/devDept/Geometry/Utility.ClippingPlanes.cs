using devDept.Graphics;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// Turns off every clipping plane but the one at <paramref name="index"/> (all of them when it is
		/// negative), as <see cref="UtilityEx.DisableClippingPlanesExcept"/> does; returns their former Active
		/// flags, for <see cref="RestoreClippingPlanesStatus"/>.
		/// </summary>
		internal static bool[] TurnOffClippingPlanes(ClippingPlaneBase[] planes, RenderContextBase renderContext, int index = -1)
		{
			return UtilityEx.DisableClippingPlanesExcept(planes, renderContext, index);
		}

		/// <summary>
		/// Gives the planes back the Active flags <see cref="TurnOffClippingPlanes"/> returned.
		/// </summary>
		internal static void RestoreClippingPlanesStatus(ClippingPlaneBase[] planes, RenderContextBase renderContext, bool[] status)
		{
			UtilityEx.SetClippingPlanesActive(planes, renderContext, status);
		}
	}
}
