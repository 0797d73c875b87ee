/*
 * Collects accepted points into a bounding extent. It then generates evenly spaced points along a
 * line through endEdge, in the direction of a copy of startEdge after uor() is applied. The points
 * cover the span of the extent projected onto that direction. Points must be added before
 * ComputeSamples runs, and samples from repeated calls accumulate because samplePoints is never
 * cleared.
 */
using System.Collections.Generic;
sealed class CurveSampleSession : System.IDisposable {
	public CurveSampleSession() {
	}
	public void Dispose() {
	}
	public void SetStep(double value) {
		step = value;
	}
	public void AddStartEdge(Vector3D2 edge) {
		startEdge.CopyFrom(edge);
	}
	public void AddEndEdge(Vector3D2 edge) {
		endEdge.CopyFrom(edge);
	}
	public void ComputeSamples() {
		double distance;
		Vector3D2 direction = startEdge.Clone();
		direction.uor();
		// Both extent corners are projected onto the direction relative to endEdge, and the swap
		// puts the smaller first. For projections 5 and -3 with step 2, the distances are -3, -1,
		// 1, 3, 5.
		double maxDistance = (extents.Max - endEdge).Dot(direction);
		double minDistance = (extents.Min - endEdge).Dot(direction);
		if (maxDistance < minDistance) {
			double swap = maxDistance;
			maxDistance = minDistance;
			minDistance = swap;
		}
		for (distance = minDistance; distance <= maxDistance; distance += step) {
			samplePoints.Add(endEdge + distance * direction);
		}
	}
	/// <summary>
	/// Returns a new list, so callers cannot change samplePoints through it.
	/// </summary>
	public List<Vector3D2> GetSamples() {
		List<Vector3D2> result = new List<Vector3D2>();
		System.Collections.Generic.IEnumerator<Vector3D2> enumerator = samplePoints.GetEnumerator();
		try {
			while (enumerator.MoveNext()) {
				Vector3D2 point = enumerator.Current;
				result.Add(point);
			}
		} finally {
			if (enumerator != null) {
				enumerator.Dispose();
			}
		}
		return result;
	}
	public void AddAcceptedPoint(Vector3D2 point) {
		acceptedPoints.Add(point);
		extents.Add(point);
	}
	public override string ToString() {
		return StringLookup.GetString(1159973014) + acceptedPoints.Count.ToString() + StringLookup.GetString(1159770178);
	}
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] double step;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] Vector3D2 startEdge = new Vector3D2();
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] Vector3D2 endEdge = new Vector3D2();
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] List<Vector3D2> acceptedPoints = new List<Vector3D2>();
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] List<Vector3D2> samplePoints = new List<Vector3D2>();
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] ExtentTracker extents = new ExtentTracker();
}
