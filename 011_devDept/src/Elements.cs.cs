/*
 * Tracks match and candidate progress: counts start at zero, indices at -1, before any valid
 * position.
 */
using System.Collections.Concurrent;
using devDept.Graphics;
internal sealed class MatchState
{
	public int matchCount;
	public int matchIndex;
	public int candidateCount;
	public int candidateIndex;
	public MatchState()
	{
		matchCount = 0;
		matchIndex = -1;
		candidateCount = 0;
		candidateIndex = -1;
	}
}
