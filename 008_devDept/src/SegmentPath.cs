/*
 * Turns a polyline into points that carry their cumulative length from the first point, and walks
 * along it by distance. SeekTo maps a step count or a length to the segment that holds it.
 * CurrentLength and currentIndex are shared by every walking method: EnumeratePoints moves
 * forward, TryMovePrevious moves back, and InterpolatedPoint reads the position between the
 * current point and the next.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections.Generic;

internal class SegmentPath
{
    internal PointCL[] Points;
    private double totalLength;
    internal double CurrentLength;
    private int currentIndex;
    private readonly double stepLength;
    public double Multiplier = 1d;

    public SegmentPath(Point3D[] points, double step = 1d)
    {
        BuildPoints(points);
        stepLength = step;
        SeekTo(0);
    }

    public int GetCurrentIndex()
    {
        return currentIndex;
    }

    private void BuildPoints(Point3D[] points)
    {
        Points = new PointCL[points.Length];
        PointCL point = (PointCL)points[0];
        // The first point sits at length 0, and each later point stores the running sum of segment
        // lengths.
        Points[0] = new PointCL(point.X, point.Y, point.Z, 0.0)
        {
            Tool = point.Tool,
            Speed = point.Speed,
            Feed = point.Feed,
            Code = point.Code,
            MotionIndex = point.MotionIndex
        };
        for (int i = 0; i < points.Length - 1; i++)
        {
            PointCL start = (PointCL)points[i];
            PointCL end = (PointCL)points[i + 1];
            // Points (0,0,0), (3,4,0) and (3,4,2) get lengths 0, 5 and 7.
            totalLength += new Vector3D(start, end).Length;
            Points[i + 1] = new PointCL(end.X, end.Y, end.Z, totalLength)
            {
                Tool = end.Tool,
                Speed = end.Speed,
                Feed = end.Feed,
                Code = end.Code,
                MotionIndex = end.MotionIndex
            };
        }
    }

    public PointCL SeekTo(int step)
    {
        // Step 3 with step length 0.5 and Multiplier 2 seeks to length 3.
        return SeekTo((double)step * stepLength * Multiplier);
    }

    public PointCL SeekTo(double length)
    {
        if (length < 0d)
        {
            throw new Exception(ResourceStrings.GetString(984985021));
        }

        CurrentLength = length;
        // An exact end length is handled here because the loop below matches only lengths strictly
        // below a stored one.
        if (CurrentLength == totalLength)
        {
            return GetLastPoint();
        }

        for (int i = 0; i < Points.Length; i++)
        {
            // With lengths 0, 5 and 7, length 6 first falls below 7 at i = 2, giving index 1.
            // Points[0] has length 0, so i is at least 1 here.
            if (CurrentLength < Points[i].lengthUpTo)
            {
                currentIndex = i - 1;
                return Points[currentIndex];
            }
        }

        // Reached when the length passes the total, and CurrentLength keeps that value.
        throw new Exception(ResourceStrings.GetString(984985182));
    }

    public bool HasNext()
    {
        return currentIndex < Points.Length - 1;
    }

    protected virtual double GetStepLength()
    {
        return stepLength;
    }

    public IEnumerable<PointCL> EnumeratePoints(bool reverse)
    {
        if (!reverse)
        {
            // Moves exactly one stored point forward and snaps CurrentLength to it.
            currentIndex++;
            CurrentLength = Points[currentIndex].lengthUpTo;
            yield return Points[currentIndex];
            yield break;
        }

        // Advances by one step length and yields each stored point passed on the way, then the
        // interpolated point where the new length falls.
        CurrentLength += GetStepLength() * Multiplier;
        // If the new length passes the total, every remaining point is yielded and currentIndex
        // ends at the last one.
        for (int i = currentIndex + 1; i < Points.Length; i++)
        {
            if (CurrentLength < Points[i].lengthUpTo)
            {
                currentIndex = i - 1;
                PointCL start = Points[i - 1];
                PointCL end = Points[i];
                // Lengths 5 and 7 with CurrentLength 6 give ratio 0.5, the segment midpoint, and
                // only coordinates and length are set on the result.
                double ratio = (CurrentLength - start.lengthUpTo) / (end.lengthUpTo - start.lengthUpTo);
                yield return new PointCL(
                    start.X + (end.X - start.X) * ratio,
                    start.Y + (end.Y - start.Y) * ratio,
                    start.Z + (end.Z - start.Z) * ratio,
                    CurrentLength);
                yield break;
            }

            currentIndex = i;
            yield return Points[i];
            // Landing exactly on a stored length ends after that point.
            if (CurrentLength == Points[i].lengthUpTo)
            {
                yield break;
            }
        }
    }

    public bool TryMovePrevious(out PointCL point)
    {
        point = null;
        // On a point, this steps back one point, and at index 0 it returns false. Between points,
        // it snaps back to the current segment's start without changing the index.
        if (Points[currentIndex].lengthUpTo == CurrentLength)
        {
            if (currentIndex <= 0)
            {
                return false;
            }

            currentIndex--;
        }

        CurrentLength = Points[currentIndex].lengthUpTo;
        point = Points[currentIndex];
        return true;
    }

    public PointCL GetLastPoint()
    {
        currentIndex = Points.Length - 1;
        CurrentLength = totalLength;
        return Points[currentIndex];
    }

    public PointCL InterpolatedPoint(bool interpolate)
    {
        // The last point has no next point to interpolate toward.
        if (!interpolate || currentIndex == Points.Length - 1)
        {
            return Points[currentIndex];
        }

        PointCL point = Points[currentIndex];
        PointCL point2 = Points[currentIndex + 1];
        double num = (CurrentLength - point.lengthUpTo) /
                     (point2.lengthUpTo - point.lengthUpTo);
        // Starts from the current point through the PointCL(point) constructor, then overrides its
        // length and coordinates.
        return new PointCL(point)
        {
            lengthUpTo = CurrentLength,
            X = point.X + (point2.X - point.X) * num,
            Y = point.Y + (point2.Y - point.Y) * num,
            Z = point.Z + (point2.Z - point.Z) * num
        };
    }
}
