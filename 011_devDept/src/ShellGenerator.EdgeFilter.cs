internal sealed partial class ShellGenerator
{
	internal class EdgeFilter
	{
		public EdgeFilter()
		{
		}

		public virtual bool ContainsEdge(Segment2 segment)
		{
			return false;
		}
	}
}
