namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// Number of items done by the threads of a parallel loop, where thread i started at
		/// item <paramref name="startIndices"/>[i] and is now at <paramref name="currentIndices"/>[i].
		/// </summary>
		internal static int GetProgress(int[] currentIndices, int[] startIndices, int threadCount)
		{
			int done = 0;
			for (int i = 0; i < threadCount; i++)
				done += currentIndices[i] - startIndices[i];
			return done;
		}
	}
}
