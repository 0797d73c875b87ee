using System;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// The workspaces alive in this process. They are held by weak references, so the list
		/// keeps none of them alive; a workspace removes its own when it is disposed.
		/// </summary>
		internal static System.Collections.Concurrent.ConcurrentBag<WeakReference<devDept.Eyeshot.IWorkspaceInternal>> RuntimeInstances = new System.Collections.Concurrent.ConcurrentBag<WeakReference<devDept.Eyeshot.IWorkspaceInternal>>();
	}
}
