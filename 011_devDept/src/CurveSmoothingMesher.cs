/*
 * Generates points along a curve whose spacing follows a target size that changes linearly with
 * the curve parameter from a start size to an end size. The constructor orients the curve so the
 * start size is not larger than the end size, reversing a clone when needed. Mesh marches along
 * the curve placing points one size apart, then compares three ways of absorbing the short
 * leftover segment and keeps the one with the lowest mean spacing error. It next runs the
 * configured smoothing passes and turns the parameters into points with tangents in the caller's
 * direction. Progress goes through the base Mesher, and cancellation yields an empty array.
 */
using System;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Meshing;
using devDept.Eyeshot.Triangulation;
using devDept.Geometry;

public class CurveMesher : Mesher
{
    /// <summary>
    /// Curve actually meshed; after the constructor it may be a reversed clone of the one passed
    /// in.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    ICurve curve;

    /// <summary>
    /// Sizes matching the orientation of curve; they are swapped together with it.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    SizesOnCurve sizes;

    /// <summary>
    /// Set when the constructor reversed the curve, so Mesh flips its output back.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    bool reversed;

    /// <summary>
    /// Result of the last DoWork run; each element is a PointTangent returned as Point3D.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Point3D[] Points;

    /// <summary>
    /// Throws ArgumentNullException for a null curve or sizes. When the two sizes are equal,
    /// IsPositiveDirection at the middle of the domain decides, and the curve is reversed when it
    /// returns true.
    /// </summary>
    public CurveMesher(ICurve source, SizesOnCurve sizesOnCurve) : base(0, mesherSmoothingType.AreaCentroidWeighted, 1)
    {
        curve = source ?? throw new ArgumentNullException(StringResources.GetString(923230946));
        sizes = sizesOnCurve ?? throw new ArgumentNullException(StringResources.GetString(923230935));

        // reverse direction if user asked for smaller size on segment end
        reversed = sizes.StartSize > sizes.EndSize;

        // reverse direction if needed
        if (sizes.StartSize == sizes.EndSize)
            reversed = IsPositiveDirection(curve.TangentAt(curve.Domain.Mid));

        // The clone is reversed, not the object passed in, and the swapped sizes follow it.
        if (reversed)
        {
            sizes = sizes.Swap();
            curve = (ICurve)curve.Clone();
            curve.Reverse();
        }
    }

    /// <summary>
    /// Sizes going linearly from startSize at the curve start to endSize at its end.
    /// </summary>
    public CurveMesher(ICurve source, double startSize, double endSize) : this(source, new SizesOnCurve(startSize, endSize))
    {
    }

    /// <summary>
    /// The point of the curve at the parameter, with the curve tangent there.
    /// </summary>
    internal static PointTangent GetPointAtParam(ICurve curve, double parameter)
    {
        Point3D point = curve.PointAt(parameter);
        Vector3D tangent = curve.TangentAt(parameter);
        return new PointTangent(point.X, point.Y, point.Z, tangent.X, tangent.Y, tangent.Z);
    }

    /// <summary>
    /// Share of the progress bar given to smoothing, with placement counted as 1: 10 passes give
    /// 0.2, for a total of 1.2.
    /// </summary>
    double SmoothingWeight() => this.smoothingPasses / 50.0;

    /// <summary>
    /// A direction is positive when its first nonzero component, in X, Y, Z order, is positive;
    /// normalizing keeps the signs, and a zero vector gives false.
    /// </summary>
    static bool IsPositiveDirection(Vector3D direction)
    {
        if (!direction.IsUnit) direction.Normalize();
        if (direction.X != 0) return direction.X > 0;
        if (direction.Y != 0) return direction.Y > 0;
        return direction.Z > 0;
    }

    /// <summary>
    /// Stores the result in Points for the background worker.
    /// </summary>
    public override void DoWork(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs args)
    {
        Points = Mesh(worker, args);
    }

    public Point3D[] Mesh(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs args)
    {
        OffsetPoint[] points = PlacePoints(worker);
        // With only the start and end points there is nothing to redistribute or smooth.
        if (points.Length > 2)
        {
            points = ChooseDistribution(points);
            // Cancellation returns an empty array instead of a partial result.
            if (Cancelled(worker, args)) return System.Array.Empty<Point3D>();
            if (!Smooth(worker, args, points)) return System.Array.Empty<Point3D>();
        }

        // YOffset holds each point's curve parameter.
        PointTangent[] samples = new PointTangent[points.Length];
        for (int index = 0; index < points.Length; index++)
        {
            samples[index] = GetPointAtParam(curve, points[index].YOffset);
        }

        // A closed curve needs at least four samples, so parameters at 0, 1/3, 2/3 and 1 of the
        // domain replace the placed points.
        if (curve.IsClosed && points.Length < 4)
        {
            samples = new PointTangent[4];
            for (int index = 0; index < 4; index++)
            {
                Interval domain = curve.Domain;
                double parameter = domain.ParameterAt(index / 3.0);
                samples[index] = GetPointAtParam(curve, parameter);
            }
        }

        // reverse direction if needed
        if (reversed)
        {
            // Both the order and the tangents are flipped, so the output follows the caller's
            // curve direction.
            System.Array.Reverse(samples);
            foreach (PointTangent sample in samples)
            {
                // reverse tangent direction
                Vector3D tangent = sample.Tangent;
                tangent.Negate();
                sample.Tangent = tangent;
            }
        }
        return samples.Cast<Point3D>().ToArray();
    }

    /// <summary>
    /// Each OffsetPoint keeps arc length in XOffset and the parameter in YOffset. The next point is
    /// placed at the current arc length plus the size there. It is then nudged forward in steps of
    /// one hundredth of that size until its straight distance from the current point reaches the
    /// size, or the curve length is reached.
    /// </summary>
    OffsetPoint[] PlacePoints(System.ComponentModel.BackgroundWorker worker)
    {
        double length, totalLength;
        OffsetPoint current;
        double parameter;
        System.Collections.Generic.List<OffsetPoint> points;
        Interval domain;
        OffsetPoint first, last;
        double spacing;

        // Utility.alsm is used as a relative tolerance on lengths and spacings.
        double tolerance = Utility.alsm;

        // using starting and ending solutions to guarantee extremes match
        points = new System.Collections.Generic.List<OffsetPoint>();
        length = 0;
        totalLength = curve.Length();
        // Exact domain endpoints make the first and last points match the curve ends.
        domain = curve.Domain; first = new OffsetPoint(curve.PointAt(domain.Low), 0, domain.Low);
        domain = curve.Domain; last = new OffsetPoint(curve.PointAt(domain.High), totalLength, domain.High);
        current = first; // start at pt with smallest length (at parameter t = dom.Min)
        // iteratively find a new pt at sizeOnCrv away from bestPt until we pass curve end
        while (length < (1 - tolerance) * totalLength)
        {
            // collect point
            points.Add(current);

            // compute spacing to last node
            spacing = SizeAt(current);

            // update length following spacing
            length += spacing;

            parameter = ParameterAtLength(length, first, last, totalLength);
            while (curve.PointAt(parameter).DistanceTo(current) < (1 - tolerance) * spacing && length < totalLength)
            {
                length += spacing / 100;
                parameter = ParameterAtLength(length, first, last, totalLength);
            }

            // pick as next one the one closest to the desired spacing
            current = new OffsetPoint(curve.PointAt(parameter), length, parameter);
            UpdateProgress(length / totalLength, 1 + SmoothingWeight(), TriangulatingText, worker, false);
        }
        // The last marched point is dropped in favour of the exact end: length 10 with size 3
        // gives lengths 0, 3, 6, 9, 10, leaving a short last segment.
        points.Add(last); // add last solution
        return points.ToArray();
    }

    /// <summary>
    /// Each pass moves every interior point, in place, along the curve to balance how far its two
    /// neighbouring gaps exceed their target sizes. Later points see the earlier ones already
    /// moved. Returns false when cancelled after a pass.
    /// </summary>
    bool Smooth(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs args, System.Collections.Generic.IList<OffsetPoint> points)
    {
        int index, pass;
        double progress;
        int passes;
        string text;
        double length, parameter;

        double totalLength = this.curve.Length();
        for (passes = smoothingPasses, pass = 0; pass < passes; pass++)
        {
            text = SmoothingText + StringResources.GetString(923148023) + (pass + 1).ToString();
            progress = pass;
            UpdateProgress(1 + progress / passes * SmoothingWeight(), 1 + SmoothingWeight(), text, worker, false);

            double previousSize, currentSize, nextDistance, shift;

            for (index = 1; index < points.Count - 1; index++)
            {
                previousSize = SizeAt(points[index - 1]);
                currentSize = SizeAt(points[index]);
                double previousDistance = points[index].DistanceTo(points[index - 1]);
                nextDistance = points[index].DistanceTo(points[index + 1]);

                // Gaps 4 and 2 with sizes 3 and 3 give shift (1 - (-1)) / 2 = 1, moving the point
                // back by 1 so both gaps approach 3.
                shift = (previousDistance - previousSize - (nextDistance - currentSize)) / 2;

                length = points[index].XOffset - shift;
                // The lookup is limited to the span between the two neighbours.
                parameter = ParameterAtLength(length, points[index - 1], points[index + 1], totalLength);

                points[index] = new OffsetPoint(curve.PointAt(parameter), length, parameter);
                // After the inner loop, progress has advanced by one whole pass.
                progress += 1.0 / (points.Count - 2.0);
            }
            UpdateProgress(1 + progress / passes * SmoothingWeight(), 1 + SmoothingWeight(), text, worker, false);
            if (Cancelled(worker, args)) return false;
        }

        return true;
    }

    /// <summary>
    /// For an Entities.Curve, the lookup runs on the sub-curve between start and end, with length
    /// measured from start's arc length. Any other curve is searched over its whole length, and
    /// start and end are ignored.
    /// </summary>
    double ParameterAtLength(double length, OffsetPoint start, OffsetPoint end, double totalLength)
    {
        if (curve is devDept.Eyeshot.Entities.Curve entity)
        {
            entity.SubCurve(start.YOffset, end.YOffset, out devDept.Eyeshot.Entities.ICurve part);
            part.GetParamFromLength(length - start.XOffset, totalLength, out double parameter);
            return parameter;
        }
        curve.GetParamFromLength(length, out double result);
        return result;
    }

    /// <summary>
    /// Linear in the parameter, not in arc length: with domain 0 to 2 and sizes 1 to 3, parameter
    /// 0.5 gives 1.5.
    /// </summary>
    double SizeAt(OffsetPoint point)
    {
        double ratio;
        ratio = (point.YOffset - curve.Domain.Low) / curve.Domain.Length;
        return sizes.StartSize + ((sizes.EndSize - sizes.StartSize) * ratio);
    }

    /// <summary>
    /// Mean relative deviation of the straight distance from each end's size: distance 2 with sizes
    /// 2 and 4 gives (0 + 0.5) / 2 = 0.25.
    /// </summary>
    double SpacingError(OffsetPoint first, OffsetPoint second)
    {
        double distance, firstSize, secondSize;
        distance = first.DistanceTo(second);
        firstSize = SizeAt(first);
        secondSize = SizeAt(second);
        return (Math.Abs(firstSize - distance) / firstSize + Math.Abs(secondSize - distance) / secondSize) / 2.0;
    }

    /// <summary>
    /// Merged spreads the last gap over the interior points and then drops one point. Unchanged
    /// keeps the points as they are. Shifted moves every point by the average excess of the last
    /// gap over its size. With lengths 0, 3, 6, 9, 10 and size 3, merged gives 0, 3.33, 6.67, 10,
    /// and shifted (shift -0.5) gives 0, 2.5, 5, 7.5, 10.
    /// </summary>
    OffsetPoint[] ChooseDistribution(OffsetPoint[] points)
    {
        double totalLength;

        OffsetPoint last = points.Last();
        OffsetPoint beforeLast = points[points.Length - 2];
        double lastGap = last.XOffset - beforeLast.XOffset;

        totalLength = curve.Length();

        OffsetPoint[] merged = Redistribute(points, totalLength, lastGap / (points.Length - 2), true, out double mergedError);
        OffsetPoint[] unchanged = Redistribute(points, totalLength, 0, false, out double unchangedError);
        double shift = (lastGap -
                    (SizeAt(last) + SizeAt(beforeLast)) / 2.0) // removing the last segment
                    / (points.Length - 1);       // average over the number of segments

        OffsetPoint[] shifted;
        double shiftedError;

        // if result is too far off on the other side use the last segment
        if (points[1].XOffset + shift <= 0)
        {
            // When the shift would put the first interior point at or before the start, the
            // shifted candidate instead keeps the first n - 1 points with the end placed in the
            // last slot, and its error is measured with no offset.
            shifted = new OffsetPoint[points.Length - 1];
            Array.Copy(points, shifted, shifted.Length);
            shifted[shifted.Length - 1] = last;
            Redistribute(shifted, totalLength, 0, false, out shiftedError);
        }
        else
            shifted = Redistribute(points, totalLength, shift, false, out shiftedError);

        // Ties favour shifted, then unchanged; merged wins only when strictly lowest.
        if (mergedError < Math.Min(unchangedError, shiftedError)) return merged;
        if (unchangedError < shiftedError) return unchanged;
        return shifted;
    }

    /// <summary>
    /// Moves interior point i by offset * i along the arc, keeps both ends, and returns the mean
    /// SpacingError per segment. With dropLast, the moved second-to-last point is replaced by the
    /// end and the array shrinks by one.
    /// </summary>
    OffsetPoint[] Redistribute(OffsetPoint[] points, double totalLength, double offset, bool dropLast, out double error)
    {
        error = 0;
        OffsetPoint[] result = new OffsetPoint[points.Length];
        result[0] = points[0]; // start node is the same as before
        int index;
        for (index = 1; index < points.Length - 1; index++)
        {
            double length = points[index].XOffset + offset * index;
            // The lookup span runs from the point toward the side it moves to.
            OffsetPoint from = offset < 0 ? points[index - 1] : points[index];
            OffsetPoint to = offset < 0 ? points[index] : points[index + 1];
            if (offset != 0)
            {
                double parameter = ParameterAtLength(length, from, to, totalLength);
                result[index] = new OffsetPoint(curve.PointAt(parameter), length, parameter);
            }
            else
                result[index] = points[index];
            // Each segment's error is added as it is built; the final segment is added below only
            // without dropLast.
            error += SpacingError(result[index], result[index - 1]);
        }
        result[result.Length - 1] = points[points.Length - 1]; // end node is the same as before

        OffsetPoint beforeEnd = result[result.Length - 2];
        OffsetPoint end = result[result.Length - 1];
        if (!dropLast)
            error += SpacingError(beforeEnd, end);
        else
        {
            result[result.Length - 2] = end;
            Array.Resize(ref result, result.Length - 1);
        }

        // Divides by the number of segments left in the result.
        error /= (result.Length - 1);
        return result;
    }
}
