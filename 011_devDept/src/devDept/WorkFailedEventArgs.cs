using System;

namespace devDept
{
	/// <summary>
	/// Raised when a background work unit throws; it carries the work unit and the exception.
	/// </summary>
	public class WorkFailedEventArgs : WorkUnitEventArgs
	{
		public WorkFailedEventArgs(WorkUnit wu, Exception error) : base(wu)
		{
			Error = error;
		}

		/// <summary>
		/// Gets the exception the work threw.
		/// </summary>
		public Exception Error { get; }
	}
}
