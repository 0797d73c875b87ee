/*
 * Walks a polyline of PointCL vertices by travelled distance. Build copies the input into Points,
 * storing on each copy its cumulative length from the first vertex. SeekTo, Enumerate,
 * TryMovePrevious and GetCurrentPoint compare that length with the shared Position and keep index
 * on the vertex at or before Position. Moves are made in step lengths multiplied by Scale.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal class PointPath
{
    /// <summary>
    /// Starts at distance 0, or at the end when all points coincide, because SeekSteps(0) goes to
    /// SeekToEnd when the total length is 0.
    /// </summary>
    public PointPath(Point3D
        [] points,
        double step =
            1)
    {
        Build(points);
        this.step = step;
        SeekSteps(0);
    }

    public int GetIndex()
    {
        return
            index;
    }

    /// <summary>
    /// Every input point must be a PointCL, or the casts throw InvalidCastException, and the array
    /// must be non-empty, since points[0] is read unconditionally.
    /// </summary>
    private void Build(Point3D[] points)
    {
        Points =
            new
                PointCL
                    [points.Length];
        var first =
            (PointCL)
            points[0];
        // The first vertex gets distance 0 and takes over the Tool, Speed, Feed, Code and adts
        // values of the input.
        var start =
            new
                PointCL(
                    first
                        .X,
                    first
                        .Y, first.Z,
                    0);
        start.adty(first.Tool);
        start.adtz(first.Speed);
        start.adua(first.Feed);
        start.adub(first.Code);
        start.adts = first.adts;
        Points[0] = start;
        for (var i = 0;
             i < points.Length - 1;
             i++)
        {
            var current =
                (PointCL)
                points[i];
            var next =
                (PointCL)
                points[i + 1];
            // Inputs at (0,0,0), (3,4,0) and (3,4,12) get distances 0, 5 and 17, and totalLength
            // ends at 17.
            totalLength +=
                new
                    Vector3D(current, next)
                    .Length;
            var point =
                new
                    PointCL(
                        next
                            .X,
                        next
                            .Y,
                        next.Z,
                        totalLength);
            point.adty(next.Tool);
            point.adtz(next.Speed);
            point.adua(next.Feed);
            point.adub(next.Code);
            point.adts = next.adts;
            Points[i + 1] = point;
        }
    }

    /// <summary>
    /// Uses the step field directly, so an override of GetStep does not change it.
    /// </summary>
    public PointCL SeekSteps(int steps)
    {
        return
            SeekTo(steps *
                step *
                Scale);
    }

    public PointCL SeekTo(double position)
    {
        if (position <
            0)
        {
            throw
                new
                    Exception(StringTable.plg(-908606887));
        }

        Position =
            position;
        // An exact hit on the total length is handled here because the loop below needs a vertex
        // strictly beyond Position, and at the end there is none.
        if (Position ==
            totalLength)
        {
            return
                SeekToEnd();
        }

        for (var i = 0;
             i <
             Points
                 .Length;
             i++)
        {
            // Returns the vertex before the first one lying strictly past Position, without
            // interpolating; on distances 0, 5, 17, SeekTo(7) leaves index 1 and Position 7. A
            // position beyond totalLength finds no vertex and throws.
            if (Position <
                Points
                    [
                        i]
                    .adtt)
            {
                index =
                    i -
                    1;
                return
                    Points
                        [
                            index];
            }
        }

        throw
            new
                Exception(StringTable.plg(-908606796));
    }

    public bool HasNext()
    {
        return
            index <
            Points
                    .Length -
                1;
    }

    protected virtual double GetStep()
    {
        return
            step;
    }

    /// <summary>
    /// Runs lazily: index and Position change only as the caller iterates. When the flag is false,
    /// it moves to the next vertex, which needs HasNext() to be true or Points[index] is out of
    /// range.
    /// </summary>
    public IEnumerable<PointCL
        >
        Enumerate(bool
                reverse)
    {
        if (!reverse)
        {
            index =
                index +
                1;
            Position =
                Points[index]
                    .adtt;
            yield
                return
                    Points[
                        index];
            yield
                break;
        }

        // Otherwise it advances one step, yields each vertex it passes, then an interpolated point
        // where it stops; from 0 on 0, 5, 17 with step 6, it yields Points[1], then a point 1/12
        // of the way to Points[2].
        Position +=
            GetStep() *
            Scale;
        for (var i = index + 1;
             i <
             Points
                 .Length;
             i++)
        {
            if (Position <
                Points
                    [
                        i]
                    .adtt)
            {
                index =
                    i -
                    1;
                var previous =
                    Points
                        [
                            i -
                            1];
                var next =
                    Points
                        [
                            i];
                var t =
                    (Position -
                     previous
                         .adtt) /
                    (next
                         .adtt -
                     previous
                         .adtt);
                // Built from coordinates and distance alone, unlike GetCurrentPoint, which copies
                // the previous vertex first.
                yield
                    return
                        new
                            PointCL(
                                previous
                                    .X +
                                (next
                                     .X -
                                 previous
                                     .X) *
                                t,
                                previous.Y +
                                (next
                                     .Y -
                                 previous
                                     .Y) *
                                t,
                                previous.Z +
                                (next
                                     .Z -
                                 previous
                                     .Z) *
                                t,
                                Position);
                yield
                    break;
            }

            index =
                i;
            yield
                return
                    Points[
                        i];
            // Stopping exactly on a vertex makes it the last item; running past the final vertex
            // ends with index on it and Position beyond totalLength.
            if (Position == Points[i].adtt)
            {
                yield
                    break;
            }
        }
    }

    /// <summary>
    /// Between vertices this snaps back to Points[index]; exactly on a vertex it steps to the one
    /// before, and at the first vertex it returns false with point null.
    /// </summary>
    public bool TryMovePrevious(out
        PointCL
            point)
    {
        point =
            null;
        if (Points[index]
                .adtt ==
            Position)
        {
            if (index <=
                0)
            {
                return
                    false;
            }

            index--;
        }

        Position =
            Points[index]
                .adtt;
        point =
            Points[index];
        return
            true;
    }

    public PointCL SeekToEnd()
    {
        index =
            Points
                .Length -
            1;
        Position =
            totalLength;
        return
            Points[index];
    }

    /// <summary>
    /// Interpolates at Position between Points[index] and Points[index + 1] and keeps the other
    /// data of Points[index]; at distance 7 on 0, 5, 17, t is (7 - 5) / 12.
    /// </summary>
    public PointCL GetCurrentPoint(bool
                           interpolate)
    {
        if (!interpolate ||
            index ==
            Points
                .Length -
            1)
        {
            return
                Points[index];
        }

        var previous =
            Points
                [
                    index];
        var next =
            Points
                [
                    index +
                    1];
        var t =
            (Position -
             previous.adtt) /
            (next
                 .adtt -
             previous.adtt);
        return
            new
                PointCL(previous)
                {
                    adtt =
                        Position,
                    X =
                        previous
                            .X +
                        (next.X -
                         previous.X) *
                        t,
                    Y =
                        previous
                            .Y +
                        (next.Y -
                         previous.Y) *
                        t,
                    Z =
                        previous.Z +
                        (next.Z -
                         previous.Z) *
                        t
                };
    }

    internal PointCL[] Points;

    private double totalLength;

    internal double Position;

    private int index;

    private readonly double step;

    /// <summary>
    /// Multiplies every step length used by SeekSteps and Enumerate.
    /// </summary>
    public double Scale = 1;
}
