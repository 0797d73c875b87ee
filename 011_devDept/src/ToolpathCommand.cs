/// <summary>
/// Abstract base for toolpath commands arranged as a tree through the children list. Each setter
/// stores its value on this node and then calls the same setter on every child, so one call on the
/// root reaches the whole subtree. Derived classes provide Recompute and override whichever no-op
/// scan, point or segment hooks they need.
/// </summary>
internal abstract class ToolpathCommand : System.IDisposable {

	#region Fields

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	protected double resolution;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	protected int flag;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	protected uint tag;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	protected Cutter cutter;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	protected TriangleCollector collector;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	protected bzw state;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	protected bmq< SurfaceMapper > mappers;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	protected uint globalIndex;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	protected System.Collections.Generic.List< ToolpathCommand > children = new System.Collections.Generic.List< ToolpathCommand >();

	#endregion

	#region abstract_methods

	public abstract void Recompute();

	#endregion

	#region Methods

	public ToolpathCommand() {
	}

	public virtual void Dispose() {
	}

	/// <summary>
	/// The collector is stored before the recursion, so this node holds it before any child
	/// receives it.
	/// </summary>
	public virtual void BeginScan(TriangleCollector value) {
		collector = value;
		foreach (ToolpathCommand child in children) {
			child.BeginScan(value);
		}
	}

	public virtual void SetCutter(Cutter value) {
		cutter = value;
		foreach (ToolpathCommand child in children) {
			child.SetCutter(cutter);
		}
	}

	public void SetGlobalIndex(uint value) {
		globalIndex = value;
		foreach (ToolpathCommand child in children) {
			child.SetGlobalIndex(globalIndex);
		}
	}

	/// <summary>
	/// The uint is cast to int, so in an unchecked context any value above int.MaxValue comes back
	/// negative, for example 4294967295 returns -1. GetTag converts the same way.
	/// </summary>
	public int GetGlobalIndex() {
		return (int)globalIndex;
	}

	public int GetTag() {
		return (int)tag;
	}

	public void SetTag(uint value) {
		tag = value;
		foreach (ToolpathCommand child in children) {
			child.SetTag(tag);
		}
	}

	/// <summary>
	/// Nothing in this class writes flag, so it stays 0 unless a derived class sets it.
	/// </summary>
	public int GetFlag() {
		return flag;
	}

	public virtual void SetResolution(double value) {
		resolution = value;
		foreach (ToolpathCommand child in children) {
			child.SetResolution(resolution);
		}
	}

	public virtual double GetResolution() {
		return resolution;
	}

	public virtual void ScanRegion(IncumbentPoint point) {
	}

	public virtual void ScanSegments(SegmentChain chain) {
	}

	public virtual void Finish() {
	}

	/// <summary>
	/// A new empty list is returned on each call, so a caller may add to it without affecting other
	/// callers.
	/// </summary>
	public virtual System.Collections.Generic.List< IncumbentPoint > GetPoints() {
		return new System.Collections.Generic.List< IncumbentPoint >();
	}

	public virtual void Reset() {
	}

	public virtual void AddPoint(IncumbentPoint point) {
	}

	public virtual void Update() {
	}

	public virtual void Cleanup() {
	}

	public virtual void AddSegments(SegmentChain chain) {
	}

	/// <summary>
	/// The default returns null rather than an empty list, so callers must check for null before
	/// iterating.
	/// </summary>
	public virtual System.Collections.Generic.List< SegmentChain > GetSegmentChains() {
		return null;
	}

	#endregion
}
