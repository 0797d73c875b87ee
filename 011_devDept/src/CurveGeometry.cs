/*
 * Answers geometric questions about a segment stored as a start vertex with a bulge, where the
 * following vertex supplies the end point. Kind 0 is treated as a straight line, kind 1 as a
 * circular arc and kind 2 as a free-form curve reached through GetFlatCurve. The measuring methods
 * branch on that kind: lines work directly from the two origins, arcs first recover radius and
 * center through ComputeArcCenter, and curves defer to the curve object. IntersectSegments sends
 * each pairing of kinds to a closed-form line/circle or circle/circle solution, or to
 * IntersectCurves. IntersectCurves either breaks circle-like inputs into loops and re-enters
 * IntersectSegments edge by edge through IntersectPolylines, or searches their NURBS forms. The
 * class has no fields, so calls share no state.
 */
using System;
using System.Collections.Generic;
using devDept;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

#nullable disable
/// <summary>
/// Geometric operations on bulged segments that may be lines, arcs or curves.
/// </summary>
internal sealed class CurveGeometry
{
  /// <summary>Returns the radius and center of the arc.</summary>
  /// <param name="start">Segment starting the arc.</param>
  /// <param name="end">Segment at the other end of the arc.</param>
  /// <returns>Radius and center.</returns>
  internal static ArcGeometry ComputeArcCenter(BulgedSegment start, BulgedSegment end)
  {
    // The absolute bulge b = tan(θ/4), for a sweep angle θ, fixes the arc's size; the side the
    // center lies on comes only from IsClockwise below.
    double bulge = Math.Abs(start.GetBulge());
    Vector2 chord = Vector2.Subtract(end.GetOrigin(), start.GetOrigin());
    double chordLength = Vector2.Magnitude(chord);
    // The radius r = c(b²+1)/(4b) equals c / (2·sin(θ/2)). The sagitta is the arc's height above
    // the chord midpoint, so radius minus sagitta is the signed distance from that midpoint to the
    // center. Example: start (0,0), end (2,0) and b = 1 give c = 2, r = 1, sagitta 1, distance 0
    // and center (1,0).
    double radius = chordLength * (bulge * bulge + 1.0) / (4.0 * bulge);
    double sagitta = bulge * chordLength / 2.0;
    // For b > 1 the sweep exceeds a half circle and the distance turns negative, which puts the
    // center on the far side of the chord. For example b = 2 with c = 2 gives r = 1.25, sagitta 2
    // and distance −0.75.
    double distance = radius - sagitta;
    // The offset is the chord turned a quarter turn counter-clockwise, (−cy, cx)/c, and scaled by
    // that distance, so it points to the left of travel from start to end.
    double offsetX = -distance * chord.GetY() / chordLength;
    double offsetY = distance * chord.GetX() / chordLength;
    // Clockwise arcs mirror the offset to the right-hand side of the chord.
    if (start.IsClockwise())
    {
      offsetX = -offsetX;
      offsetY = -offsetY;
    }
    // The center is the start plus half the chord plus the offset, that is, the chord midpoint
    // moved along the normal.
    Vector2 center = new Vector2(start.GetOriginX() + chord.GetX() / 2.0 + offsetX, start.GetOriginY() + chord.GetY() / 2.0 + offsetY);
    return new ArcGeometry(radius, center);
  }

  /// <summary>Splits a segment at the specified point.</summary>
  /// <param name="segment">Segment to split.</param>
  /// <param name="next">Segment at the end of the one to split.</param>
  /// <param name="point">Split point.</param>
  /// <param name="trimPoint">Optional point the second part is trimmed to.</param>
  internal static EdgePair TrimSegments(BulgedSegment segment, BulgedSegment next, Vector2 point, Vector2 trimPoint)
  {
    // The branches are tried in order and the first match decides. In each branch the first part
    // begins at the segment's origin and the second part begins at the split point.
    EdgePair pair = new EdgePair();
    // For a split at the start, the first part collapses to a zero-length straight stub at the
    // point and the second part inherits the whole bulge and curve.
    if (Vector2.AreEqual(segment.GetOrigin(), point))
    {
      pair.PrimaryBuffer = new BulgedSegment(point, 0.0);
      BulgedSegment second = new BulgedSegment(point, segment.GetBulge());
      second.SetCurve(segment.GetCurve());
      pair.SecondaryBuffer = second;
    }
    else if (segment.GetSegmentKind() != 2 && Vector2.AreEqual(segment.GetOrigin(), next.GetOrigin()))
    {
      // A non-curve segment whose start and end coincide has no length to divide, so it is handled
      // like a split at the start.
      pair.PrimaryBuffer = new BulgedSegment(point, 0.0);
      BulgedSegment second = new BulgedSegment(point, segment.GetBulge());
      second.SetCurve(segment.GetCurve());
      pair.SecondaryBuffer = second;
    }
    else if (Vector2.AreEqual(next.GetOrigin(), point))
    {
      // For a split at the end, the input segment is kept whole as the first part. The second part
      // is a straight stub at the end point that carries over the next segment's curve, if it has
      // one.
      pair.PrimaryBuffer = segment;
      pair.SecondaryBuffer = new BulgedSegment(next.GetOrigin(), 0.0);
      if (next.GetCurve() != null)
        pair.SecondaryBuffer.SetCurve(next.GetCurve());
    }
    else if (segment.GetSegmentKind() == 0 && segment.GetCurve() == null)
    {
      // A straight segment without a curve keeps its origin and its zero bulge, so it serves
      // unchanged as the first part, and the second part is a straight piece from the point.
      pair.PrimaryBuffer = segment;
      pair.SecondaryBuffer = new BulgedSegment(point, 0.0);
    }
    else
    {
      if (segment.GetSegmentKind() == 1)
      {
        // An interior split of an arc keeps the same center and gives each part the bulge tan(Δ/4)
        // of its own subtended angle, the inverse of the span 4·atan(b) used by ComputeAngles.
        // Splitting a half circle at its midpoint gives each half a quarter turn and a bulge of
        // magnitude tan(π/8) ≈ 0.414.
        Vector2 center = ComputeArcCenter(segment, next).Center;
        double pointAngle = PlanarOps.DirectionAngle(center, point);
        double firstBulge = Math.Tan(AngleMath.AngleDelta(PlanarOps.DirectionAngle(center, segment.GetOrigin()), pointAngle) / 4.0);
        double endAngle = PlanarOps.DirectionAngle(center, next.GetOrigin());
        double secondBulge = Math.Tan(AngleMath.AngleDelta(pointAngle, endAngle) / 4.0);
        BulgedSegment first = new BulgedSegment(segment.GetOrigin(), firstBulge);
        first.SetClosed(segment.IsClosed());
        pair.PrimaryBuffer = first;
        BulgedSegment second = new BulgedSegment(point, secondBulge);
        second.SetClosed(segment.IsClosed());
        pair.SecondaryBuffer = second;
      }
      else
      {
        // A curve segment first tests whether the point sits on its first or last control point
        // before it tries a real split.
        Point3D P = new Point3D(point.GetX(), point.GetY());
        Point4D[] controlPoints = segment.GetFlatCurve().ControlPoints;
        // The tolerance is compared with a squared distance, so a point within 1e-4 of a control
        // point counts as lying on it.
        double tolerance = 1E-08;
        if (Point3D.DistanceSquared(controlPoints[0], P) < tolerance)
        {
          // At the first control point, the first part becomes a straight stub and the second part
          // takes a copy of the whole curve.
          pair.PrimaryBuffer = new BulgedSegment(segment.GetOrigin(), 0.0);
          BulgedSegment second = new BulgedSegment(point, 0.0);
          second.SetCurve((Curve) segment.GetCurve().Clone());
          pair.SecondaryBuffer = second;
        }
        else if (Point3D.DistanceSquared(controlPoints[controlPoints.Length - 1], P) < tolerance)
        {
          // At the last control point, the first part takes a copy of the whole curve and the
          // second part starts at the point with the next segment's bulge.
          BulgedSegment first = new BulgedSegment(segment.GetOrigin(), 0.0);
          first.SetCurve((Curve) segment.GetCurve().Clone());
          pair.PrimaryBuffer = first;
          pair.SecondaryBuffer = new BulgedSegment(point, next.GetBulge());
        }
        else if (segment.GetCurve().SplitBy(P, out ICurve before, out ICurve after))
        {
          // Otherwise the curve is split at the point into a before piece and an after piece, one
          // for each part.
          BulgedSegment first = new BulgedSegment(segment.GetOrigin(), 0.0);
          first.SetCurve((Curve) before);
          pair.PrimaryBuffer = first;
          BulgedSegment second = new BulgedSegment(point, 0.0);
          second.SetCurve((Curve) after);
          pair.SecondaryBuffer = second;
          // When the original curve is a trimmed curve, the after piece is turned back into a
          // trimmed curve over a copy of the original edge.
          if ((object) segment.GetCurve() is TrimCurve)
            pair.SecondaryBuffer.SetCurve(pair.SecondaryBuffer.GetCurve().CreateTrimCurve((ICurve) ((TrimCurve) (object) segment.GetCurve()).Edge.Clone()));
        }
      }
    }
    // An optional trim point shortens only the second part, through TrimToPoint, which requires
    // that part to carry a curve.
    if (trimPoint != null)
      TrimToPoint(trimPoint, pair.SecondaryBuffer);
    // Both parts take the closed flag and both anchors from the input segment, so the pieces keep
    // referring to the same anchors as the segment they came from.
    pair.SecondaryBuffer.SetClosed(segment.IsClosed());
    pair.SecondaryBuffer.SetStartAnchor(segment.GetStartAnchor());
    pair.SecondaryBuffer.SetEndAnchor(segment.GetEndAnchor());
    pair.PrimaryBuffer.SetClosed(segment.IsClosed());
    pair.PrimaryBuffer.SetStartAnchor(segment.GetStartAnchor());
    pair.PrimaryBuffer.SetEndAnchor(segment.GetEndAnchor());
    return pair;
  }

  /// <summary>
  /// Trims the curve of the segment so that it ends at the projection of the point onto it.
  /// </summary>
  /// <param name="point">The point to trim the segment by.</param>
  /// <param name="segment">The segment to trim.</param>
  internal static void TrimToPoint(Vector2 point, BulgedSegment segment)
  {
    // A segment without a curve cannot be trimmed and raises an exception instead of returning.
    if (segment.GetCurve() == null)
      throw new EyeshotException(StringResources.GetString(923196215));
    // The piece before the point is kept as the new curve; if SplitBy reports no split, the curve
    // is left as it was.
    if (segment.GetCurve().SplitBy(new Point3D(point.GetX(), point.GetY()), out ICurve before, out ICurve after))
      segment.SetCurve((Curve) before);
  }

  /// <summary>Returns the direction of the segment at the specified point.</summary>
  /// <param name="start">Segment.</param>
  /// <param name="end">Segment at the other end.</param>
  /// <param name="point">Point where to calculate the direction.</param>
  /// <returns>Direction of the segment.</returns>
  public static Vector2 ComputeTangent(BulgedSegment start, BulgedSegment end, Vector2 point)
  {
    // For a curve, the tangent at its start is returned whatever point is passed.
    if (start.GetSegmentKind() == 2)
    {
      Vector3D startTangent = start.GetFlatCurve().StartTangent;
      return new Vector2(startTangent.X, startTangent.Y);
    }
    // For a line, the direction is the chord from start to end. It is not normalized, so its
    // length equals the segment's length.
    if (start.GetSegmentKind() == 0)
      return Vector2.Subtract(end.GetOrigin(), start.GetOrigin());
    ArcGeometry arc = ComputeArcCenter(start, end);
    // For an arc, the radius vector from center to point is turned a quarter turn:
    // counter-clockwise for counter-clockwise arcs and clockwise otherwise, without normalizing.
    // Example: center (1,0) and point (1,1) on a counter-clockwise arc give (−1,0).
    return start.IsCounterClockwise() ? new Vector2(-(point.GetY() - arc.Center.GetY()), point.GetX() - arc.Center.GetX()) : new Vector2(point.GetY() - arc.Center.GetY(), -(point.GetX() - arc.Center.GetX()));
  }

  /// <summary>
  /// Returns the point on the segment which is closest to the specified point.
  /// </summary>
  /// <param name="start">Segment.</param>
  /// <param name="end">Segment at the other end.</param>
  /// <param name="point">Specified point.</param>
  /// <returns>Closest point.</returns>
  internal static Vector2 ClosestPointOnSegment(BulgedSegment start, BulgedSegment end, Vector2 point)
  {
    // A curve finds the parameter of its closest point and then evaluates the curve there.
    if (start.GetSegmentKind() == 2)
    {
      start.GetFlatCurve().ClosestPointTo(new Point3D(point.GetX(), point.GetY()), out double parameter);
      Point3D point3D = start.GetFlatCurve().PointAt(parameter);
      return new Vector2(point3D.X, point3D.Y);
    }
    // A line projects the point onto the segment between the two origins.
    if (start.GetSegmentKind() == 0)
      return PlanarOps.ProjectOntoSegment(start.GetOrigin(), end.GetOrigin(), point);
    ArcGeometry arc = ComputeArcCenter(start, end);
    // At the center every point of the circle is equally close, so the start point is returned.
    if (Vector2.AreEqual(point, arc.Center))
      return start.GetOrigin();
    // Inside the angular wedge spanned by the arc, the closest point is the radial projection: the
    // direction from center to point, scaled to the radius.
    if (PlanarOps.IsInsideWedge(arc.Center, start.GetOrigin(), end.GetOrigin(), start.GetBulge(), point))
    {
      Vector2 direction = Vector2.Subtract(point, arc.Center);
      Vector2.Normalize(direction);
      return Vector2.Add(Vector2.Scale(direction, arc.Radius), arc.Center);
    }
    // Outside the wedge the nearer end point wins; when the two distances are equal, the end point
    // is returned.
    return PlanarOps.SquaredDistance(start.GetOrigin(), point) < PlanarOps.SquaredDistance(end.GetOrigin(), point) ? start.GetOrigin() : end.GetOrigin();
  }

  /// <summary>
  /// Returns a rectangle which bounds the segment, including the bulge.
  /// </summary>
  /// <param name="start">Segment.</param>
  /// <param name="end">The segment defining the end point.</param>
  /// <returns>Bounding rectangle.</returns>
  internal static Bounds4 ComputeBoundingBox(BulgedSegment start, BulgedSegment end)
  {
    Bounds4 bounds = new Bounds4();
    double minX;
    double maxX;
    double minOffsetX;
    double maxOffsetX;
    double minY;
    double maxY;
    double minOffsetY;
    double maxOffsetY;
    // A curve uses the box of its control points, which can be larger than the curve itself.
    if (start.GetSegmentKind() == 2)
    {
      start.GetFlatCurve().ControlBoundingBox(out Point3D boxMin, out Point3D boxMax);
      bounds.MinX = boxMin.X;
      bounds.MinY = boxMin.Y;
      bounds.MaxX = boxMax.X;
      bounds.MaxY = boxMax.Y;
      return bounds;
    }
    // A line's box is the minimum and maximum of its two end points on each axis.
    if (start.GetSegmentKind() == 0)
    {
      if (start.GetOriginX() < end.GetOriginX())
      {
        bounds.MinX = start.GetOriginX();
        bounds.MaxX = end.GetOriginX();
      }
      else
      {
        bounds.MinX = end.GetOriginX();
        bounds.MaxX = start.GetOriginX();
      }
      if (start.GetOriginY() < end.GetOriginY())
      {
        bounds.MinY = start.GetOriginY();
        bounds.MaxY = end.GetOriginY();
      }
      else
      {
        bounds.MinY = end.GetOriginY();
        bounds.MaxY = start.GetOriginY();
      }
      return bounds;
    }
    double bulge = start.GetBulge();
    // For an arc, the chord is shifted sideways by (b·dy/2, −b·dx/2), which is perpendicular to
    // the chord and has length b·c/2, the sagitta. The box then encloses both the chord and the
    // shifted chord. Example: (0,0) to (2,0) with b = 1 shifts by (0,−1), giving x from 0 to 2 and
    // y from −1 to 0.
    double offsetX = bulge * (end.GetOriginY() - start.GetOriginY()) / 2.0;
    double offsetY = -bulge * (end.GetOriginX() - start.GetOriginX()) / 2.0;
    double startOffsetX = start.GetOriginX() + offsetX;
    double endOffsetX = end.GetOriginX() + offsetX;
    double startOffsetY = start.GetOriginY() + offsetY;
    double endOffsetY = end.GetOriginY() + offsetY;
    if (start.GetOriginX() < end.GetOriginX())
    {
      minX = start.GetOriginX();
      maxX = end.GetOriginX();
    }
    else
    {
      minX = end.GetOriginX();
      maxX = start.GetOriginX();
    }
    if (startOffsetX < endOffsetX)
    {
      minOffsetX = startOffsetX;
      maxOffsetX = endOffsetX;
    }
    else
    {
      minOffsetX = endOffsetX;
      maxOffsetX = startOffsetX;
    }
    if (start.GetOriginY() < end.GetOriginY())
    {
      minY = start.GetOriginY();
      maxY = end.GetOriginY();
    }
    else
    {
      minY = end.GetOriginY();
      maxY = start.GetOriginY();
    }
    if (startOffsetY < endOffsetY)
    {
      minOffsetY = startOffsetY;
      maxOffsetY = endOffsetY;
    }
    else
    {
      minOffsetY = endOffsetY;
      maxOffsetY = startOffsetY;
    }
    bounds.MinX = Math.Min(minX, minOffsetX);
    bounds.MinY = Math.Min(minY, minOffsetY);
    bounds.MaxX = Math.Max(maxX, maxOffsetX);
    bounds.MaxY = Math.Max(maxY, maxOffsetY);
    return bounds;
  }

  /// <summary>Returns the length of the segment, including the bulge.</summary>
  /// <param name="start">Segment.</param>
  /// <param name="end">The segment defining the end point.</param>
  /// <returns>Length.</returns>
  public static double ComputeLength(BulgedSegment start, BulgedSegment end)
  {
    // A curve is measured first, so a closed curve between coincident ends keeps its length; arcs
    // never reach ComputeArcCenter with a zero-length chord.
    if (start.GetSegmentKind() == 2)
      return start.GetFlatCurve().Length();
    if (Vector2.AreEqual(start.GetOrigin(), end.GetOrigin()))
      return 0.0;
    if (start.GetSegmentKind() == 0)
      return Math.Sqrt(PlanarOps.SquaredDistance(start.GetOrigin(), end.GetOrigin()));
    // For an arc, the length is the radius times the absolute angle between the directions to the
    // two end points; a half circle of radius 1 gives π ≈ 3.14.
    ArcGeometry arc = ComputeArcCenter(start, end);
    double startAngle = PlanarOps.DirectionAngle(arc.Center, start.GetOrigin());
    double endAngle = PlanarOps.DirectionAngle(arc.Center, end.GetOrigin());
    return Math.Abs(arc.Radius * AngleMath.AngleDelta(startAngle, endAngle));
  }

  /// <summary>Returns the segment's middle point.</summary>
  /// <param name="start">Segment.</param>
  /// <param name="end">Segment at the other end.</param>
  /// <returns>Middle point.</returns>
  public static Vector2 ComputeMidpoint(BulgedSegment start, BulgedSegment end)
  {
    // For a curve, the midpoint is taken in parameter space through Domain.ParameterAt(0.5) and
    // then evaluated.
    if (start.GetSegmentKind() == 2)
    {
      double u = start.GetFlatCurve().Domain.ParameterAt(0.5);
      Point3D point3D = start.GetFlatCurve().PointAt(u);
      return new Vector2(point3D.X, point3D.Y);
    }
    if (start.GetSegmentKind() == 0)
      return PlanarOps.Midpoint(start.GetOrigin(), end.GetOrigin());
    ArcGeometry arc = ComputeArcCenter(start, end);
    double startAngle = PlanarOps.DirectionAngle(arc.Center, start.GetOrigin());
    double endAngle = PlanarOps.DirectionAngle(arc.Center, end.GetOrigin());
    // Half the absolute angular span is added to the start angle for counter-clockwise arcs and
    // subtracted otherwise, and the circle point at that angle is returned. Example: center (1,0),
    // start angle π and half span π/2 on a counter-clockwise arc give angle 3π/2 and point (1,−1).
    double halfSpan = Math.Abs(AngleMath.AngleDelta(startAngle, endAngle) / 2.0);
    double midAngle = start.IsCounterClockwise() ? startAngle + halfSpan : startAngle - halfSpan;
    return PlanarOps.PolarOffset(arc.Radius, arc.Center, midAngle);
  }

  /// <summary>
  /// Calculate the intersection point(s) between a segment and another.
  /// </summary>
  /// <param name="first">The start of the first segment.</param>
  /// <param name="firstEnd">The end of the first segment.</param>
  /// <param name="second">The start of the other segment.</param>
  /// <param name="secondEnd">The end of the other segment.</param>
  /// <returns>The intersection(s) point(s).</returns>
  internal static IntersectionResult IntersectSegments(BulgedSegment first, BulgedSegment firstEnd, BulgedSegment second, BulgedSegment secondEnd)
  {
    // The status decides which point fields are meaningful. Point fills the first; TwoPoints,
    // Collinear, ArcOverlap and Overlap fill both; MultiplePoints fills Points; None fills
    // neither.
    IntersectionResult result = new IntersectionResult();
    bool firstIsLine = first.GetSegmentKind() == 0;
    bool secondIsLine = second.GetSegmentKind() == 0;
    bool firstIsArc = first.GetSegmentKind() == 1;
    bool secondIsArc = second.GetSegmentKind() == 1;
    // For two lines, the solver's outcome is mapped onto a status, and a parallel pair counts as
    // no intersection.
    if (firstIsLine && secondIsLine)
    {
      TriangulationSample sample = Geometry2D2.Intersect(first.GetOrigin(), firstEnd.GetOrigin(), second.GetOrigin(), secondEnd.GetOrigin());
      switch (sample.bounds)
      {
        case RootKind.None:
          result.ConfigBlock = IntersectionStatus.None;
          break;
        case RootKind.Point:
          result.ConfigBlock = IntersectionStatus.Point;
          result.FirstPointQueue = sample.samples;
          break;
        // For overlapping lines, the solver's lower and upper parameters are applied along the
        // second segment, so the shared part is reported in that segment's terms.
        case RootKind.Overlap:
          result.ConfigBlock = IntersectionStatus.Collinear;
          result.FirstPointQueue = PlanarOps.Interpolate(second.GetOrigin(), secondEnd.GetOrigin(), sample.lower);
          result.SecondPointQueue = PlanarOps.Interpolate(second.GetOrigin(), secondEnd.GetOrigin(), sample.upper);
          break;
        case RootKind.Parallel:
          result.ConfigBlock = IntersectionStatus.None;
          break;
      }
    }
    else if (firstIsLine & secondIsArc)
    {
      // IntersectLines always takes the line first, so a line/arc pair and an arc/line pair go
      // through the same solution.
      IntersectLines(first.GetOrigin(), firstEnd.GetOrigin(), second, secondEnd, result);
    }
    else if (secondIsLine & firstIsArc)
    {
      IntersectLines(second.GetOrigin(), secondEnd.GetOrigin(), first, firstEnd, result);
    }
    else if (secondIsArc & firstIsArc)
    {
      // For two arcs, their full circles are intersected first. Each root is kept only if it lies
      // inside both arcs' angular wedges, which ContainsIntersection checks.
      ArcGeometry firstArc = ComputeArcCenter(first, firstEnd);
      ArcGeometry secondArc = ComputeArcCenter(second, secondEnd);
      SolverState state = QuadraticSolver.IntersectCircles(firstArc.Radius, firstArc.Center, secondArc.Radius, secondArc.Center);
      switch (state.Model)
      {
        case Config.None:
          result.ConfigBlock = IntersectionStatus.None;
          break;
        case Config.Tangent:
          if (ContainsIntersection(state.Current, first, firstEnd, second, secondEnd, firstArc, secondArc))
          {
            result.ConfigBlock = IntersectionStatus.Point;
            result.FirstPointQueue = state.Current;
            break;
          }
          result.ConfigBlock = IntersectionStatus.None;
          break;
        // With two circle roots, both, one or neither may lie on both arcs, giving TwoPoints,
        // Point or None.
        case Config.TwoPoints:
          bool currentInside = ContainsIntersection(state.Current, first, firstEnd, second, secondEnd, firstArc, secondArc);
          bool previousInside = ContainsIntersection(state.Previous, first, firstEnd, second, secondEnd, firstArc, secondArc);
          if (currentInside && previousInside)
          {
            result.ConfigBlock = IntersectionStatus.TwoPoints;
            result.FirstPointQueue = state.Current;
            result.SecondPointQueue = state.Previous;
            break;
          }
          if (currentInside)
          {
            result.ConfigBlock = IntersectionStatus.Point;
            result.FirstPointQueue = state.Current;
            break;
          }
          if (previousInside)
          {
            result.ConfigBlock = IntersectionStatus.Point;
            result.FirstPointQueue = state.Previous;
            break;
          }
          result.ConfigBlock = IntersectionStatus.None;
          break;
        // For coincident circles, the overlap is found from angular spans (start angle and signed
        // sweep) rather than from points. The second span has already been turned by
        // ComputeAngleSpan to run in the first arc's direction.
        case Config.Coincident:
          Tuple<double, double> firstAngles = ComputeAngles(first.GetOrigin(), firstArc.Center, first.GetBulge());
          bool @out;
          // The flag reports whether the second arc already ran that way. When it did not, its
          // effective start is secondEnd and its effective end is second, which is why later
          // branches pick end points by this flag.
          Tuple<double, double> secondAngles = ComputeAngleSpan(first, second, secondEnd, secondArc, out @out);
          double firstEndAngle = firstAngles.Item1 + firstAngles.Item2;
          double secondEndAngle = secondAngles.Item1 + secondAngles.Item2;
          // These tests check, within 1e-8 radians, whether the arcs meet end to end: the first's
          // start against the second's end, and the second's start against the first's end. When
          // both hold, the arcs touch at both ends and only those two points are reported.
          bool firstStartMatches = Math.Abs(AngleMath.AngleDelta(firstAngles.Item1, secondEndAngle)) < 1E-08;
          bool secondStartMatches = Math.Abs(AngleMath.AngleDelta(secondAngles.Item1, firstEndAngle)) < 1E-08;
          if (firstStartMatches && secondStartMatches)
          {
            result.ConfigBlock = IntersectionStatus.TwoPoints;
            result.FirstPointQueue = first.GetOrigin();
            result.SecondPointQueue = @out ? second.GetOrigin() : secondEnd.GetOrigin();
            break;
          }
          if (firstStartMatches)
          {
            result.ConfigBlock = IntersectionStatus.Point;
            result.FirstPointQueue = first.GetOrigin();
            break;
          }
          if (secondStartMatches)
          {
            result.ConfigBlock = IntersectionStatus.Point;
            result.FirstPointQueue = @out ? second.GetOrigin() : secondEnd.GetOrigin();
            break;
          }
          // If the arcs do not touch end to end, containment decides. Both ends of the second span
          // inside the first mean the whole second arc is shared. One end inside means the overlap
          // runs from that end to the matching end of the first arc.
          bool secondStartInside = AngleMath.IsAngleBetween(firstAngles.Item1, firstAngles.Item2, secondAngles.Item1);
          bool secondEndInside = AngleMath.IsAngleBetween(firstAngles.Item1, firstAngles.Item2, secondEndAngle);
          if (secondStartInside && secondEndInside)
          {
            result.ConfigBlock = IntersectionStatus.ArcOverlap;
            result.FirstPointQueue = second.GetOrigin();
            result.SecondPointQueue = secondEnd.GetOrigin();
            break;
          }
          if (secondStartInside)
          {
            result.ConfigBlock = IntersectionStatus.ArcOverlap;
            result.FirstPointQueue = @out ? second.GetOrigin() : secondEnd.GetOrigin();
            result.SecondPointQueue = firstEnd.GetOrigin();
            break;
          }
          if (secondEndInside)
          {
            result.ConfigBlock = IntersectionStatus.ArcOverlap;
            result.FirstPointQueue = first.GetOrigin();
            result.SecondPointQueue = @out ? secondEnd.GetOrigin() : second.GetOrigin();
            break;
          }
          // If no end of the second arc lies inside the first, the first arc is either wholly
          // inside the second, tested through its start angle, or the two arcs are disjoint.
          if (AngleMath.IsAngleBetween(secondAngles.Item1, secondAngles.Item2, firstAngles.Item1))
          {
            result.ConfigBlock = IntersectionStatus.ArcOverlap;
            result.FirstPointQueue = first.GetOrigin();
            result.SecondPointQueue = firstEnd.GetOrigin();
            break;
          }
          result.ConfigBlock = IntersectionStatus.None;
          break;
      }
    }
    else if (secondIsArc)
    {
      // Any pairing with a curve goes to IntersectCurves, with an arc rebuilt as an Arc entity or
      // a line as a Line entity, keeping the first/second order.
      Curve curve = first.GetFlatCurve();
      Arc other = BuildArc(second, secondEnd);
      IntersectCurves(curve, other, result, first, firstEnd, second, secondEnd);
    }
    else if (firstIsArc)
    {
      Arc arc = BuildArc(first, firstEnd);
      Curve curve = second.GetFlatCurve();
      IntersectCurves(arc, curve, result, first, firstEnd, second, secondEnd);
    }
    else if (secondIsLine)
    {
      Curve curve = first.GetFlatCurve();
      Line other = new Line(second.GetOriginX(), second.GetOriginY(), secondEnd.GetOriginX(), secondEnd.GetOriginY());
      IntersectCurves(curve, other, result, first, firstEnd, second, secondEnd);
    }
    else if (firstIsLine)
    {
      Line line = new Line(first.GetOriginX(), first.GetOriginY(), firstEnd.GetOriginX(), firstEnd.GetOriginY());
      Curve curve = second.GetFlatCurve();
      IntersectCurves(line, curve, result, first, firstEnd, second, secondEnd);
    }
    else
      IntersectCurves(first.GetFlatCurve(), second.GetFlatCurve(), result, first, firstEnd, second, secondEnd);
    return result;
  }

  /// <summary>
  /// Intersects two curves by breaking each into a loop of bulged vertices and running
  /// IntersectSegments on every pair of edges, then merges the hits into one result.
  /// </summary>
  private static void IntersectPolylines(
    IntersectionResult result,
    ICurve first,
    ICurve second,
    BulgedSegment firstStart,
    BulgedSegment firstEnd,
    BulgedSegment secondStart,
    BulgedSegment secondEnd)
  {
    Contour firstLoop = RegionBoolean.ConvertCurveToLoop(first, null);
    Contour secondLoop = RegionBoolean.ConvertCurveToLoop(second, null);
    List<IntersectionResult> found = new List<IntersectionResult>();
    // An open loop has one edge fewer than it has vertices. A closed loop also uses the closing
    // edge, which wraps back to vertex 0 through the modulo below; for example, 4 vertices give 3
    // edges when open and 4 when closed.
    int firstCount = first.IsClosed ? firstLoop.VerticesCopy().Count : firstLoop.VerticesCopy().Count - 1;
    int secondCount = second.IsClosed ? secondLoop.VerticesCopy().Count : secondLoop.VerticesCopy().Count - 1;
    for (int index1 = 0; index1 < firstCount; ++index1)
    {
      BulgedSegment o = firstLoop.VerticesCopy()[index1];
      BulgedSegment p = firstLoop.VerticesCopy()[(index1 + 1) % firstLoop.VerticesCopy().Count];
      for (int index2 = 0; index2 < secondCount; ++index2)
      {
        BulgedSegment q = secondLoop.VerticesCopy()[index2];
        BulgedSegment r = secondLoop.VerticesCopy()[(index2 + 1) % secondLoop.VerticesCopy().Count];
        IntersectionResult intersection = IntersectSegments(o, p, q, r);
        if (intersection.ConfigBlock != IntersectionStatus.None)
          found.Add(intersection);
      }
    }
    // A single hit is copied as it is, including collinear and overlap statuses.
    if (found.Count == 1)
    {
      result.ConfigBlock = found[0].ConfigBlock;
      result.FirstPointQueue = found[0].FirstPointQueue;
      result.SecondPointQueue = found[0].SecondPointQueue;
    }
    else if (found.Count > 1)
    {
      // With several hits, only point results are merged. Any overlap status, or more than two
      // distinct points after merging, raises an exception.
      List<Point3D> points = new List<Point3D>();
      // Points are merged within a millionth of the shorter curve's length (AddUniquePoint scales it by 1e-6).
      double tolerance = Math.Min(first.Length(), second.Length());
      foreach (IntersectionResult intersection in found)
      {
        if (intersection.ConfigBlock == IntersectionStatus.Point)
          Utility.AddUniquePoint(new Point3D(intersection.FirstPointQueue.GetX(), intersection.FirstPointQueue.GetY()), points, tolerance);
        else if (intersection.ConfigBlock == IntersectionStatus.TwoPoints)
        {
          Utility.AddUniquePoint(new Point3D(intersection.FirstPointQueue.GetX(), intersection.FirstPointQueue.GetY()), points, tolerance);
          Utility.AddUniquePoint(new Point3D(intersection.SecondPointQueue.GetX(), intersection.SecondPointQueue.GetY()), points, tolerance);
        }
        else
          throw new EyeshotException(StringResources.GetString(923196154));
      }
      int count = points.Count;
      switch (count)
      {
        case 1:
          result.ConfigBlock = IntersectionStatus.Point;
          result.FirstPointQueue = new Vector2(points[0].X, points[0].Y);
          result.SecondPointQueue = null;
          break;
        case 2:
          result.ConfigBlock = IntersectionStatus.TwoPoints;
          result.FirstPointQueue = new Vector2(points[0].X, points[0].Y);
          result.SecondPointQueue = new Vector2(points[1].X, points[1].Y);
          break;
        default:
          throw new EyeshotException(StringResources.GetString(923196154));
      }
    }
    else
      result.ConfigBlock = IntersectionStatus.None;
  }

  /// <summary>
  /// Calculate the intersection point(s) between two curves.
  /// </summary>
  /// <param name="first">The first curve.</param>
  /// <param name="second">The other curve.</param>
  /// <param name="result">Receives the intersection(s).</param>
  /// <param name="firstStart">The start of the first segment.</param>
  /// <param name="firstEnd">The end of the first segment.</param>
  /// <param name="secondStart">The start of the other segment.</param>
  /// <param name="secondEnd">The end of the other segment.</param>
  private static void IntersectCurves(
    ICurve first,
    ICurve second,
    IntersectionResult result,
    BulgedSegment firstStart,
    BulgedSegment firstEnd,
    BulgedSegment secondStart,
    BulgedSegment secondEnd)
  {
    Circle arc1 = null;
    Circle arc2 = null;
    // A side qualifies for the loop path when it is not a curve segment or when TryGetArc yields a
    // circle for its curve. Because of the short-circuit, TryGetArc runs only for curve segments.
    bool arc = firstStart.GetSegmentKind() != 2 || ((Curve) first).TryGetArc(out arc1);
    bool flag = secondStart.GetSegmentKind() != 2 || ((Curve) second).TryGetArc(out arc2);
    if (arc & flag)
    {
      // A detected circle replaces the original curve; otherwise the given Line, Arc or curve is
      // passed on.
      ICurve firstCurve = (ICurve) arc1 ?? first;
      ICurve secondCurve = (ICurve) arc2 ?? second;
      IntersectPolylines(result, firstCurve, secondCurve, firstStart, firstEnd, secondStart, secondEnd);
    }
    else
    {
      // Other pairs go through their NURBS forms, and an overlap, if one is found, is reported by
      // its start and end points.
      Curve nurbsForm1 = first.GetNurbsForm();
      Curve nurbsForm2 = second.GetNurbsForm();
      Point3D overlapStart;
      Point3D overlapEnd;
      bool sameDirection;
      if (Curve.ComputeOverlap(nurbsForm1, nurbsForm2, out overlapStart, out overlapEnd, out sameDirection, 1.0) != default)
      {
        result.ConfigBlock = IntersectionStatus.Overlap;
        result.FirstPointQueue = new Vector2(overlapStart.X, overlapStart.Y);
        result.SecondPointQueue = new Vector2(overlapEnd.X, overlapEnd.Y);
      }
      else
      {
        double diagonal1 = nurbsForm1.ControlBoundingBox().Diagonal;
        double diagonal2 = nurbsForm2.ControlBoundingBox().Diagonal;
        // The search step is 1% of the smaller control-box diagonal; for example, diagonals 10 and
        // 4 give a step of 0.04. The points found are then merged with a tolerance based on the
        // larger diagonal.
        double step = Math.Min(diagonal1, diagonal2) * 0.01;
        Point3D[] point3DArray = Utility.SearchIntersections(nurbsForm1, nurbsForm2, 1E-08, step, true, 0.0, null);
        List<Point3D> point3DList = new List<Point3D>();
        foreach (Point3D pt in point3DArray)
        {
          double dblEpsilon = Math.Max(nurbsForm1.ControlBoundingBox().Diagonal, nurbsForm2.ControlBoundingBox().Diagonal);
          Utility.AddUniquePoint(pt, point3DList, dblEpsilon);
        }
        point3DArray = point3DList.ToArray();
        int length = point3DArray.Length;
        // The number of distinct points chooses the status, and more than two are returned as an
        // array in Points.
        switch (length)
        {
          case 0:
            result.ConfigBlock = IntersectionStatus.None;
            break;
          case 1:
            result.ConfigBlock = IntersectionStatus.Point;
            InterPoint interPoint1 = (InterPoint) point3DArray[0];
            result.FirstPointQueue = new Vector2(interPoint1.X, interPoint1.Y);
            break;
          case 2:
            result.ConfigBlock = IntersectionStatus.TwoPoints;
            InterPoint interPoint2 = (InterPoint) point3DArray[0];
            InterPoint interPoint3 = (InterPoint) point3DArray[1];
            result.FirstPointQueue = new Vector2(interPoint2.X, interPoint2.Y);
            result.SecondPointQueue = new Vector2(interPoint3.X, interPoint3.Y);
            break;
          default:
            result.ConfigBlock = IntersectionStatus.MultiplePoints;
            result.Points = point3DArray;
            break;
        }
      }
    }
  }

  /// <summary>
  /// Creates the arc described by a bulged segment.
  /// </summary>
  /// <param name="start">Segment starting the arc.</param>
  /// <param name="end">Segment at the other end of the arc.</param>
  /// <returns>Arc between the two segments' origins.</returns>
  internal static Arc BuildArc(BulgedSegment start, BulgedSegment end)
  {
    Point3D center = RegionBoolean.ToPoint3D(ComputeArcCenter(start, end).Center);
    Point3D point1 = RegionBoolean.ToPoint3D(start);
    Point3D point2 = RegionBoolean.ToPoint3D(end);
    // The arc's plane passes through the center, the start and the end.
    Plane plane = new Plane(center, point1, point2);
    // When those three points are collinear the plane is invalid, and the XY or YX plane is used
    // according to direction. This happens with a half circle, such as (0,0) to (2,0) with center
    // (1,0), where the center lies on the chord.
    if (!plane.IsValid())
      plane = start.IsCounterClockwise() ? Plane.XY : Plane.YX;
    else if (start.IsCounterClockwise())
    {
      // Otherwise the plane's normal is flipped to point along +Z for counter-clockwise arcs and
      // along −Z for the rest, so the arc's orientation follows the segment's direction.
      if (plane.AxisZ.Z < 0.0)
        plane.Flip();
    }
    else if (plane.AxisZ.Z > 0.0)
      plane.Flip();
    // Copies of the three points are moved into the plane's local frame, and their 2D coordinates
    // are passed to the Arc constructor with the plane; the original points are left unchanged.
    Transformation transformation = new Align3D(plane, Plane.XY);
    Point3D pt1 = (Point3D) center.Clone();
    Point3D pt2 = (Point3D) point1.Clone();
    Point3D pt3 = (Point3D) point2.Clone();
    pt1.TransformBy(transformation);
    pt2.TransformBy(transformation);
    pt3.TransformBy(transformation);
    return new Arc(plane, (Point2D) pt1, (Point2D) pt2, (Point2D) pt3);
  }

  /// <summary>
  /// Returns the normalized direction angle of the point seen from the center, together with the
  /// signed sweep 4·atan(bulge); bulge 1 gives π and bulge −1 gives −π.
  /// </summary>
  public static Tuple<double, double> ComputeAngles(Vector2 point, Vector2 center, double bulge)
  {
    double startAngle = AngleMath.NormalizeAngle(PlanarOps.DirectionAngle(center, point));
    double span = 4.0 * Math.Atan(bulge);
    return Tuple.Create<double, double>(startAngle, span);
  }

  /// <summary>
  /// True only when the point lies inside both arcs' angular wedges. Callers pass circle
  /// intersection points, which already lie on both circles.
  /// </summary>
  internal static bool ContainsIntersection(
    Vector2 point,
    BulgedSegment firstStart,
    BulgedSegment firstEnd,
    BulgedSegment secondStart,
    BulgedSegment secondEnd,
    ArcGeometry firstArc,
    ArcGeometry secondArc)
  {
    return PlanarOps.IsInsideWedge(firstArc.Center, firstStart.GetOrigin(), firstEnd.GetOrigin(), firstStart.GetBulge(), point) && PlanarOps.IsInsideWedge(secondArc.Center, secondStart.GetOrigin(), secondEnd.GetOrigin(), secondStart.GetBulge(), point);
  }

  /// <summary>
  /// Expresses the second arc's span in the first arc's turning direction. With equal clockwise
  /// flags it uses the arc's own start and bulge. Otherwise it starts from the arc's end with the
  /// bulge negated, which traces the same arc backwards. The out flag tells the caller which end
  /// point is the effective start.
  /// </summary>
  internal static Tuple<double, double> ComputeAngleSpan(
    BulgedSegment first,
    BulgedSegment secondStart,
    BulgedSegment secondEnd,
    ArcGeometry secondArc,
    out bool sameDirection)
  {
    if (first.IsClockwise() == secondStart.IsClockwise())
    {
      sameDirection = true;
      return ComputeAngles(secondStart.GetOrigin(), secondArc.Center, secondStart.GetBulge());
    }
    sameDirection = false;
    return ComputeAngles(secondEnd.GetOrigin(), secondArc.Center, -secondStart.GetBulge());
  }

  /// <summary>
  /// Intersects the segment from lineStart to lineEnd with an arc segment and writes the status and
  /// points into result.
  /// </summary>
  internal static void IntersectLines(
    Vector2 lineStart,
    Vector2 lineEnd,
    BulgedSegment arcStart,
    BulgedSegment arcEnd,
    IntersectionResult result)
  {
    ArcGeometry arc = ComputeArcCenter(arcStart, arcEnd);
    // The radius and center are rounded to 12 decimal places before solving; for example, a radius
    // of 1.0000000000004 becomes 1.0.
    arc.Radius = Math.Round(arc.Radius, 12);
    arc.Center = new Vector2(Math.Round(arc.Center.GetX(), 12), Math.Round(arc.Center.GetY(), 12));
    LineCircleResult roots = LineCircleSolver.IntersectLineCircle(lineStart, lineEnd, arc.Radius, arc.Center);
    // Index holds the root count: 0 means no intersection, 1 a single root in Offset, and
    // otherwise two roots in Offset and Weight, each a parameter along the line.
    if (roots.Index == 0)
    {
      result.ConfigBlock = IntersectionStatus.None;
    }
    else
    {
      if (roots.Index == 1)
      {
        Tuple<bool, Vector2> biPoint = ValidateIntersection(roots.Offset, lineStart, lineEnd, arcStart, arcEnd, arc);
        if (biPoint.Item1)
        {
          result.ConfigBlock = IntersectionStatus.Point;
          result.FirstPointQueue = biPoint.Item2;
        }
        else
          result.ConfigBlock = IntersectionStatus.None;
      }
      else
      {
        // Each root is kept only if it lies within the line segment and inside the arc's wedge, so
        // two roots can yield two, one or no points.
        Tuple<bool, Vector2> biPoint1 = ValidateIntersection(roots.Offset, lineStart, lineEnd, arcStart, arcEnd, arc);
        Tuple<bool, Vector2> biPoint2 = ValidateIntersection(roots.Weight, lineStart, lineEnd, arcStart, arcEnd, arc);
        if (biPoint1.Item1 && biPoint2.Item1)
        {
          result.ConfigBlock = IntersectionStatus.TwoPoints;
          result.FirstPointQueue = biPoint1.Item2;
          result.SecondPointQueue = biPoint2.Item2;
        }
        else if (biPoint1.Item1)
        {
          result.ConfigBlock = IntersectionStatus.Point;
          result.FirstPointQueue = biPoint1.Item2;
        }
        else if (biPoint2.Item1)
        {
          result.ConfigBlock = IntersectionStatus.Point;
          result.FirstPointQueue = biPoint2.Item2;
        }
        else
          result.ConfigBlock = IntersectionStatus.None;
      }
    }
  }

  internal static Tuple<bool, Vector2> ValidateIntersection(
    double parameter,
    Vector2 lineStart,
    Vector2 lineEnd,
    BulgedSegment arcStart,
    BulgedSegment arcEnd,
    ArcGeometry arc)
  {
    // A line parameter is accepted within [−1e-8, 1 + 1e-8], so a root just past either end still
    // counts. A rejected parameter returns false with a vector the callers above never read.
    if (parameter + 1E-08 < 0.0 || parameter > 1.00000001)
      return Tuple.Create<bool, Vector2>(false, new Vector2(2));
    // The point at that parameter is returned together with whether it lies inside the arc's
    // wedge.
    Vector2 point = PlanarOps.Interpolate(lineStart, lineEnd, parameter);
    return Tuple.Create<bool, Vector2>(PlanarOps.IsInsideWedge(arc.Center, arcStart.GetOrigin(), arcEnd.GetOrigin(), arcStart.GetBulge(), point), point);
  }
}
