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
	}
}
