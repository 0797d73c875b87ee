/*
 * Collects vertices and their bounding box, then lays evenly spaced sample points along a line
 * through Origin perpendicular to Direction. Callers set step, direction and origin and add
 * vertices before Sample runs. GetSamples returns a new list holding the same points, and Dispose
 * does nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class SweepSampler : IDisposable {
 [DebuggerBrowsable(DebuggerBrowsableState.Never)]
 protected double StepSize;

 [DebuggerBrowsable(DebuggerBrowsableState.Never)]
 protected Coord3 Direction = new Coord3();

 [DebuggerBrowsable(DebuggerBrowsableState.Never)]
 protected Coord3 Origin = new Coord3();

 [DebuggerBrowsable(DebuggerBrowsableState.Never)]
 protected List<Coord3> Vertices = new List<Coord3>();

 [DebuggerBrowsable(DebuggerBrowsableState.Never)]
 protected List<Coord3> Samples = new List<Coord3>();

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

 public void SetDirection(Coord3 value) {
  Direction.CopyFrom(value);
 }

 public void SetOrigin(Coord3 value) {
  Origin.CopyFrom(value);
 }

 public void Sample() {
  double offset;
  Coord3 perpendicular = Direction.Perpendicular();
  perpendicular.Normalize2D();
  // The bounds and vertices are projected onto the unit normal of Direction, so the samples span the full width
  // of the point set across the direction.
  double max = (Bounds.Max - Origin).Dot(perpendicular);
  double min = (Bounds.Min - Origin).Dot(perpendicular);
  // The two bound corners can project in either order, depending on the perpendicular's sign, so
  // they are swapped into min ≤ max.
  bool swap = max < min;
  double temp;
  if(swap) {
   temp = max;
   max = min;
   min = temp;
  }
  foreach(Coord3 vertex in Vertices) {
   double projected = (vertex - Origin).Dot(perpendicular);
   max = Math.Max(max, projected);
   min = Math.Min(min, projected);
  }
  // StepSize must be positive for this loop to end. For example, min -1, max 1 and step 0.5 give
  // five points at -1, -0.5, 0, 0.5 and 1. Samples is never cleared, so each call appends to
  // earlier results.
  for(offset = min; offset <= max; offset += StepSize) {
   Samples.Add(Origin + offset * perpendicular);
  }
 }

 public List<Coord3> GetSamples() {
  List<Coord3> result = new List<Coord3>();
  foreach(Coord3 sample in Samples) {
   result.Add(sample);
  }
  return result;
 }

 public void AddVertex(Coord3 vertex) {
  Vertices.Add(vertex);
  Bounds.Extend(vertex);
 }

 public override string ToString() {
  return "OrdinatePlanes Count " + Vertices.Count + " WordPoint Count ";
 }
}
