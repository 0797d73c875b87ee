using devDept.Graphics;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// Turns off the plane at <paramref name="index"/> (all planes when it is negative) and
		/// passes the planes to the render context again. Returns the planes' former Active flags,
		/// for <see cref="RestoreClippingPlanesStatus"/>.
		/// </summary>
		internal static bool[] TurnOffClippingPlanes(ClippingPlaneBase[] planes, RenderContextBase renderContext, int index = -1)
		{
			if (planes == null)
				return null;

			bool[] status = new bool[planes.Length];

			for (int i = 0; i < planes.Length; i++)
			{
				status[i] = planes[i].Active;

				if (index < 0 || i == index)
					planes[i].Active = false;
			}

			renderContext.ProcessClippingPlanes(planes, true);

			return status;
		}

		/// <summary>
		/// Gives the planes back the Active flags <see cref="TurnOffClippingPlanes"/> returned and
		/// passes them to the render context again.
		/// </summary>
		internal static void RestoreClippingPlanesStatus(ClippingPlaneBase[] planes, RenderContextBase renderContext, bool[] status)
		{
			if (planes == null || status == null)
				return;

			for (int i = 0; i < planes.Length; i++)
				planes[i].Active = status[i];

			renderContext.ProcessClippingPlanes(planes, true);
		}
	}
}
