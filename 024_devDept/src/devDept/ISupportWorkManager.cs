namespace devDept
{
	/// <summary>
	/// Marks a control that runs <see cref="WorkUnit"/> jobs in the background and is told when
	/// they complete, fail or are cancelled.
	/// </summary>
	public interface ISupportWorkManager
	{
	}
}
