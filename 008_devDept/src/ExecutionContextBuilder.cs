/*
 * Collects start, end, root dictionary, scope, optional limit and keyed entries through setters,
 * and Build hands their current values to a new StreamCursor.
 */
using System.Collections.Generic;
using OpenGL;
using devDept.Geometry;

internal sealed class ExecutionContextBuilder
{
	private readonly Dictionary<NodeKey, long> entries = new Dictionary<NodeKey, long>();

	private long start;

	private long end;

	private ValueDictionary root;

	private Scope scope;

	private long? limit;

	public long GetStart()
	{
		return start;
	}


	public void SetStart(long a)
	{
		start = a;
	}


	public long GetEnd()
	{
		return end;
	}


	public void SetEnd(long a)
	{
		end = a;
	}


	public ValueDictionary GetRoot()
	{
		return root;
	}


	public void SetRoot(ValueDictionary a)
	{
		root = a;
	}


	public Scope GetScope()
	{
		return scope;
	}


	public void SetScope(Scope a)
	{
		scope = a;
	}


	public long? GetLimit()
	{
		return limit;
	}


	public void SetLimit(long? a)
	{
		limit = a;
	}


	/// <summary>
	/// Keys pair a with b and keep the first value, so AddEntry(1, 2, 10) then AddEntry(1, 2, 20)
	/// leaves 10.
	/// </summary>
	public void AddEntry(long a, int b, long c)
	{
		NodeKey d = new NodeKey(a, b);

		if (!entries.ContainsKey(d))
			entries[d] = c;
	}


	public StreamCursor Build()
	{
		return new StreamCursor(entries, GetStart(), GetEnd(), GetRoot(), GetScope(), GetLimit());
	}
}
