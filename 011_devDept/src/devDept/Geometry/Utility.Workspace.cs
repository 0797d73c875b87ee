using System;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// The workspaces alive in this process. They are held by weak references, so the list
		/// keeps none of them alive; a workspace removes its own when it is disposed.
		/// </summary>
		/// <summary>
		/// Tells whether a point lies on the inner side of every plane of a frustum (normals
		/// pointing in), or outside by no more than <paramref name="tolerance"/>.
		/// </summary>
		internal static bool IsInFrustum(Plane[] frustum, Point3D point, double tolerance)
		{
			foreach (Plane plane in frustum)
			{
				if (plane.DistanceTo(point) < -tolerance)
					return false;
			}
			return true;
		}

		internal static System.Collections.Concurrent.ConcurrentBag<WeakReference<devDept.Eyeshot.IWorkspaceInternal>> RuntimeInstances = new System.Collections.Concurrent.ConcurrentBag<WeakReference<devDept.Eyeshot.IWorkspaceInternal>>();

		/// <summary>
		/// Orders the corners of a screen box so that <paramref name="first"/> is the top-left one
		/// and <paramref name="second"/> the bottom-right one, whatever the drag direction.
		/// </summary>
		internal static void NormalizeBox(ref System.Drawing.Point first, ref System.Drawing.Point second)
		{
			int minX = Math.Min(first.X, second.X), maxX = Math.Max(first.X, second.X);
			int minY = Math.Min(first.Y, second.Y), maxY = Math.Max(first.Y, second.Y);

			first = new System.Drawing.Point(minX, minY);
			second = new System.Drawing.Point(maxX, maxY);
		}

		/// <summary>
		/// The user interface text named <paramref name="name"/> in the current culture, from the
		/// control's embedded resources (null where they hold no such text).
		/// </summary>
		internal static string Tr(string name)
		{
			return devDept.Eyeshot.Control.Localization.GetString(name, devDept.Eyeshot.Control.Localization.UsedCulture);
		}
	}
}
