/*
 * Event arguments that pass the completed WorkUnit on to the base.
 */
namespace devDept
{
	public class WorkCompletedEventArgs : WorkUnitEventArgs
	{
		public WorkCompletedEventArgs(WorkUnit wu) : base(wu) { }
	}
}
