using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class SweepSampler : IDisposable {
 [DebuggerBrowsable(DebuggerBrowsableState.Never)]
 protected double StepSize;

 [DebuggerBrowsable(DebuggerBrowsableState.Never)]
 protected Vector3 Direction = new Vector3();

 [DebuggerBrowsable(DebuggerBrowsableState.Never)]
 protected Vector3 Origin = new Vector3();

 [DebuggerBrowsable(DebuggerBrowsableState.Never)]
 protected List<Vector3> Vertices = new List<Vector3>();

 [DebuggerBrowsable(DebuggerBrowsableState.Never)]
 protected List<Vector3> Samples = new List<Vector3>();

 [DebuggerBrowsable(DebuggerBrowsableState.Never)]
 protected BoundingBox3 Bounds = new BoundingBox3();

 public SweepSampler() {
  // ctor
 }

 public void Dispose() {
  // do nothing
 }

 public void SetStepSize(double value) {
  StepSize = value;
 }

 public void SetDirection(Vector3 value) {
  Direction.CopyFrom(value);
 }

 public void SetOrigin(Vector3 value) {
  Origin.CopyFrom(value);
 }

 public void Sample() {
  double offset;
  Vector3 perpendicular = Direction.Perpendicular();
  perpendicular.Normalize2D();
  // The bounds are projected onto the unit normal of Direction, so the samples span the full width
  // of the point set across the direction.
  double max = (Bounds.Max - Origin).Dot(perpendicular);
  double min = (Bounds.Min - Origin).Dot(perpendicular);
  bool swap = max < min;
  double temp;
  if(swap) {
   temp = max;
   max = min;
   min = temp;
  }
  // This requires a positive StepSize, otherwise the loop never ends. Samples are added to any
  // already present, never cleared.
  for(offset = min; offset <= max; offset += StepSize) {
   Samples.Add(Origin + offset * perpendicular);
  }
 }

 public List<Vector3> GetSamples() {
  List<Vector3> result = new List<Vector3>();
  foreach(Vector3 sample in Samples) {
   result.Add(sample);
  }
  return result;
 }

 /// <summary>
 /// Each vertex extends Bounds, which sets the range Sample covers.
 /// </summary>
 public void AddVertex(Vector3 vertex) {
  Vertices.Add(vertex);
  Bounds.Extend(vertex);
 }

 public override string ToString() {
  string result = "OrdinatePlanes Count " + Vertices.Count + " WordPoint Count ";
  return result;
 }
}
