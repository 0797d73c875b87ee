using System;

namespace devDept
{
	/// <summary>
	/// Event data that carries the work unit the event is about.
	/// </summary>
	public class WorkUnitEventArgs : EventArgs
	{
		public WorkUnitEventArgs(WorkUnit wu)
		{
			WorkUnit = wu;
		}

		/// <summary>
		/// Gets the work unit.
		/// </summary>
		public WorkUnit WorkUnit { get; }
	}
}
