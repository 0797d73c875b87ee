/*
 * Plans milling paths for a planar region from nested inward offsets of its contours.
 * OffsetContours offsets the region again and again until nothing is left, and tags each closed
 * polyline's EntityData with its pass number, negated when the polyline runs clockwise.
 * GenerateMillingPaths lifts these rings to Z = front and splits them into positive and negative
 * groups. For each ring it records the rings of the same group that are related to it by
 * containing a start point. A depth-first walk then chains related rings into single point lists
 * through ShouldGoToNext, which refuses a link whose connecting move would cross another ring, and
 * each chain becomes a MillingPathSegment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Milling;
using devDept.Geometry;

internal sealed class MillingPathPlanner
{
    public static MillingPath[] GenerateMillingPaths(Region region, Point3D[][] toolPath, EndMill endMill, double depth, double stepOver, double front,
        bool downcut, bool climb, string layer, WorkUnit wu, BackgroundWorker bw, DoWorkEventArgs e)
    {
        // Only regions whose plane normal has a non-negative Z component are accepted.
        if (region.Plane.AxisZ.Z < 0.0)
            throw new EyeshotException(StringResolver.GetString(-436333507));

        // The first offset is depth in downcut mode, otherwise stepOver plus the tool radius, and
        // later passes are depth apart: diameter 10, stepOver 2 and depth 1.5 give offsets of 7,
        // 8.5, 10 and so on.
        ICurve[] cr = OffsetContours(region, downcut ? depth : stepOver + (endMill.Diameter / 2.0),
            depth, cornerType.Round, 0.0, layer, wu, bw, e);

        if (cr.Length == 0)
            return new MillingPath[0];

        // Climb milling reverses the direction of every ring.
        if (climb)
            foreach (ICurve c in cr)
                c.Reverse();

        List<ICurve> list = new List<ICurve>(cr);

        // Sets the Z of every ring's vertices to front before the rings are grouped.
        foreach (Entity entity in list)
            ChangeZCoordinate(front, entity);

        // Build Oredered polygon List
        List<ICurve> outlines = list.OrderBy(i => (int)((Entity)i).EntityData).ToList();

        // disjointPoliesFromLargest grabs all of the "reverse" regions from the count end of polylines
        List<ICurve> disjointPolysFromLargest = outlines.TakeWhile(j => (int)((Entity)j).EntityData < 0).OrderByDescending(i => (int)((Entity)i).EntityData).ToList();

        // jointPolywithHoles grabs all forward regions from the beginning of polygons
        List<ICurve> jointPolywithHoles = outlines.SkipWhile(j => (int)((Entity)j).EntityData < 0).OrderBy(i => (int)((Entity)i).EntityData).ToList();

        // Ascending sort puts every negative tag first, so TakeWhile and SkipWhile split exactly
        // at zero: tags -2,-1,1,2 give disjoint [-1,-2] and joint [1,2].
        int countleft = jointPolywithHoles.Count;
        int countright = disjointPolysFromLargest.Count;


        // Nodes 0 to countleft-1 are the positive rings and the rest are the negative ones; every
        // index stored in rwi follows this layout.
        var n = new ContourNode[countleft + countright];

        // first load array with joint polys
        for (int i = 0; i < countleft; i++)
        {
            var poly = jointPolywithHoles[i];
            n[i] = new ContourNode { rwi = new List<int>(), rwj = poly as LinearPath };

            // For positive rings, j is added when ring i's start point lies inside ring j, so rwi
            // lists the rings that enclose ring i.
            for (int j = 0; j < countleft; j++)
            {
                if (j == i)
                    continue;

                var vert = (jointPolywithHoles[j] as LinearPath).Vertices;
                // Is the next pt ref within the current polygon (not a disjoint another polygon)
                if (Utility.PointInPolygon(poly.StartPoint as Point2D, vert))
                    n[i].rwi.Add(j);
            }
            // Reversing puts the highest-index enclosing ring, the one from the latest pass, at
            // rwi[0], which is the only entry the walk follows.
            n[i].rwi.Reverse();
        }

        // then load array with holes, append index j with the start polys / create fast lookup
        for (int i = 0; i < countright; i++)
        {
            var poly = disjointPolysFromLargest[i];
            n[i + countleft] = new ContourNode { rwi = new List<int>(), rwj = poly as LinearPath };

            for (int j = 0; j < countright; j++)
            {
                if (j == i)
                    continue;

                // For negative rings the test is the other way round: j is added when ring j's
                // start point lies inside ring i, so rwi lists rings nested in ring i, offset by
                // countleft.
                var p = disjointPolysFromLargest[j].StartPoint;

                // disjoints from the largest "reverse" polygon need to be checked against each other as well
                if (Utility.PointInPolygon(p as Point2D, (poly as LinearPath).aewm))
                    n[i + countleft].rwi.Add(j + countleft);
            }
            n[i + countleft].rwi.Reverse();
        }

        // list2 collects the points of the chain being built, and cub collects the finished
        // chains.
        var list2 = new List<Point3D>();
        var cub = new List<ContourLoop>();

        // DFS to find nesting polyspaths
        // Thus far pushing answers to a list while iterating nodes in reverse
        for (int i = n.Length - 1; i >= 0; i--)
        {
            // Each node not yet used starts a chain, taken from the last node backwards; the chain
            // then follows rwi[0] for as long as it can.
            var current = n[i];
            if (!current.rwk)
            {
                current.rwk = true;
                list2.AddRange(current.rwj.Vertices);
                int count = 0;
                int ind = i;

                while (current.rwi.Count > 0)
                {
                    int nextindex;
                    nextindex = current.rwi[0];

                    // A node that is already used ends the chain, so no ring appears in two
                    // chains.
                    if (n[nextindex].rwk)
                        break;

                    // Every ring is passed in as a possible obstacle; ind is the ring appended
                    // last and nextindex is the candidate ring.
                    if (!ShouldGoToNext(list2, n[nextindex].rwj, n.Select(dv => (ICurve)dv.rwj).ToList(), ind, nextindex))
                        break;

                    n[nextindex].rwk = true;
                    current = n[nextindex];
                    ind = nextindex;
                    // count is the number of rings spliced in after the first one, so a chain of
                    // three rings gets Depth 2.
                    count++;
                }
                cub.Add(new ContourLoop { Points = list2.ToArray(), Depth = count, IsOuter = true });
                list2.Clear();
            }
        }
        // Sort orders by Depth ascending and Reverse flips it, so the longest chains come first.
        cub.Sort();
        cub.Reverse();


        if (downcut)
        {
            // Clones are used so that ChangeZCoordinate moves the copies and leaves the region's
            // own contours as they are.
            var poperable = (Entity)((Entity)region.ContourList[0]).Clone();
            ChangeZCoordinate(front, poperable);
            cub.Add(new ContourLoop { Points = poperable.Vertices, IsOuter = false });

            for (int i = 1; i < region.ContourList.Count; i++)
            {
                var poper2 = (Entity)((Entity)region.ContourList[i]).Clone();
                ChangeZCoordinate(front, poper2);
                cub.Add(new ContourLoop { Points = poper2.Vertices, IsOuter = false });
            }
        }
        else
        {
            // Without downcut, toolPath is replaced by the vertices of the first-pass rings, those
            // tagged 1 or -1.
            toolPath = cr.Where(dv => Math.Abs((int)((Entity)dv).EntityData) == 1).Select(k => (k as LinearPath).Vertices).ToArray();
        }

        MillingPath[] outs = new MillingPath[cub.Count];
        for (var i = 0; i < cub.Count; i++)
        {
            var x = cub[i];
            // Every segment receives the same toolPath array.
            outs[i] = new MillingPathSegment(x.Points, toolPath, x.IsOuter);
        }
        return outs;
    }

    /// <summary>
    /// Gives the next index with wraparound: Mod(3, 5) is 4 and Mod(4, 5) is 0.
    /// </summary>
    static int Mod(int a, int b)
    {
        if (a < b - 1)
            return a + 1;
        return 0;
    }

    public static ICurve[] OffsetContours(Region region, double startOffset, double step, cornerType cornerType, double cornerRadius,
        string layer, WorkUnit wu, BackgroundWorker bw, DoWorkEventArgs e)
    {
        // The total area is computed only when there is a WorkUnit, because it is used only for
        // progress reporting.
        double totalAreaToMachine = 0.0;
        if (wu != null)
            totalAreaToMachine = Area(region);

        List<ICurve> res = new List<ICurve>();

        int i = 0;

        while (true)
        {
            // Pass i offsets by startOffset + step * i, and the sign is flipped in the call below.
            double newClearance = startOffset + step * i;
            ICurve[] curves;

            try
            {
                double x, y;
                // afoo is given the negated clearance, the corner settings and a tolerance of
                // step/100; each returned item's sox and soy go through wsp.ajii to give x and y.
                var items = region.afoo(-newClearance, cornerType, cornerRadius, step / 100.0, out var wsp);
                int count = items.Count;
                curves = new ICurve[count];

                for (var j = 0; j < count; j++)
                {
                    var itemz = items[j];
                    int n = itemz.Count;
                    var pts = new Point3D[n + 1];
                    for (int k = 0; k < n; k++)
                    {
                        var ab = itemz[k];
                        wsp.ajii((int)ab.sox, (int)ab.soy, out x, out y);
                        // Every point takes the Z of the region's plane origin.
                        pts[k] = new Point3D(x, y, region.Plane.Origin.Z);
                    }

                    // The polyline is closed by a clone of its first point, so it has n + 1
                    // vertices.
                    pts[n] = pts[0].Clone() as Point3D;
                    var pol = new LinearPath(pts);
                    curves[j] = pol;
                }
            }
            catch (Exception)
            {
                // Any failure logs a message with the plane's Z and returns an empty array,
                // dropping the rings gathered so far.
                wu?.log.AppendLine(StringResolver.GetString(-436331577) + region.Plane.Origin.Z.ToString());
                return new ICurve[] { };
            }

            // The normal exit: once a pass yields no curves, all collected rings are returned.
            if (curves == null || curves.Length == 0)
                return res.ToArray();

            foreach (var c in curves)
            {
                // Clockwise rings get the negated pass number: the third pass (i = 2) is tagged -3
                // if clockwise and 3 otherwise.
                if (Utility.IsOrientedClockwise((c as LinearPath).aewm))
                    ((Entity)c).EntityData = -(i + 1);
                else
                    ((Entity)c).EntityData = i + 1;

                res.Add(c);
            }

            i++;

            if (wu != null)
            {
                Region[] finalRegion = UtilityEx.DetectRegionsFromContours(curves, 0, Plane.XY, false);
                double totalAreaExceptFinalOne = 0;

                foreach (Region r in finalRegion)
                    totalAreaExceptFinalOne += Area(r);

                // Progress is the share of area no longer inside the latest rings: a total of 200
                // with 50 remaining gives 75, capped at 100.
                int p = (int)(100.0 * (totalAreaToMachine - totalAreaExceptFinalOne) / totalAreaToMachine);
                if (p > 100)
                    p = 100;

                // When the work is cancelled the loop breaks, and the result is an empty array.
                if (!wu.UpdateProgressAndCheckCancelled(p, 100, layer, bw, e, false))
                    break;
            }
        }

        return new ICurve[] { };
    }

    private static double Area(Region r)
    {
        var ar = new AreaProperties();
        // Adds each contour's vertices to one AreaProperties, and its Area is returned.
        foreach (Entity v in r.contourList)
            ar.Add(v.Vertices);

        return ar.Area;
    }

    // Returns true if the point list you input joins with one of your Disjointed toolpaths
    static bool ShouldGoToNext(List<Point3D> aggregateToolpath, LinearPath disjointedpolynode, IList<ICurve> _3dPolys, int beginningInd, int disjointNodeInd)
    {
        // The chain's last point is matched against every edge of the candidate ring, and Mod
        // wraps the last edge back to vertex 0.
        Point3D currPoint = aggregateToolpath.Last();
        var arr = disjointedpolynode.aewm;
        var best = double.MaxValue;
        int numberOdd = -1;
        double paramP = 0;
        // find shortest distance of Last point in your polyspathlist to a point on a parametric line seg between two ptQ (points in the disjoint list) 
        // numberOdd is the original point that represents other endpoint
        for (int i = 0; i < arr.Length; i++)
        {
            var aa = new Segment2D(arr[i], arr[Mod(i, arr.Length)]);
            var param = aa.ClosestPointTo(currPoint);
            var dis = Point2D.DistanceSquared(aa.PointAt(param), currPoint);
            if (dis < best)
            {
                best = dis;
                numberOdd = i;
                paramP = param;
            }
        }

        // The candidate's vertices are copied in order, with the closest point inserted after
        // vertex numberOdd unless it falls on an existing vertex.
        int posNew = -1;

        var allPoints = new List<Point3D>(arr.Length + 1);

        for (int i = 0; i < numberOdd + 1; i++)
            allPoints.Add(arr[i]);

        // new 2d point
        var newPt = new Segment2D(arr[numberOdd], arr[numberOdd + 1]).PointAt(paramP);
        // Within 1e-6 of the edge's start vertex that vertex becomes the entry, within 1e-6 of its
        // end the next vertex does, and otherwise a new point with the current Z is inserted.
        if (Point2D.Distance(newPt, arr[numberOdd]) < 1e-6)
            posNew = numberOdd;
        else if (Point2D.Distance(newPt, arr[Mod(numberOdd, arr.Length)]) < 1e-6)
            posNew = numberOdd + 1;
        else
        {
            allPoints.Add(new Point3D(newPt.X, newPt.Y, currPoint.Z));
            posNew = numberOdd + 1;
        }

        for (int i = numberOdd + 1; i < arr.Length; i++)
            allPoints.Add(arr[i]);

        // seg2 is the connecting move from the chain's end to the entry point.
        var seg2 = new Segment2D(currPoint, allPoints[posNew]);

        // create an intermediate list, there is a list of negative polygons within-- points are disjoint polys
        // but polys that are reverse contain all of the contours of polys positively contained within

        var ints = new List<ICurve>();
        var newHole = new LinearPath(new Point3D[] { });

        // Every ring except the candidate is an obstacle; the ring the move leaves from loses its
        // first and last vertices, which is where the chain currently ends.
        for (int i = 0; i < _3dPolys.Count; i++)
        {
            if (i != disjointNodeInd)
            {
                if (i == beginningInd)
                {
                    var listofPoints = ((LinearPath)_3dPolys[i]).aewm.ToList();
                    newHole = new LinearPath(listofPoints.GetRange(1, listofPoints.Count - 2));
                    ints.Add(newHole);
                }
                else
                    ints.Add(_3dPolys[i]);
            }
        }

        // A connecting move that crosses any obstacle rejects the link.
        if (IsInALine(seg2, ints))
            return false;
        // Drops the closing duplicate, rotates the ring posNew times with Utility.RotateRight,
        // then closes it again with a clone of its new first point.
        allPoints.RemoveAt(allPoints.Count - 1);
        var pols = allPoints.ToArray();

        for (int i = 0; i < posNew; i++)
            Utility.RotateRight(pols);

        pols = pols.Append(pols.First().Clone() as Point3D).ToArray();

        // The ring is appended followed by one more copy of its first point.
        aggregateToolpath.AddRange(pols);
        aggregateToolpath.Add(pols[0].Clone() as Point3D);
        return true;
    }

    static bool IsInALine(Segment2D seg, IList<ICurve> lp)
    {
        // Returns true as soon as the segment intersects any of the given polylines.
        foreach (LinearPath l in lp)
        {
            var poly = new Polygon2D(l.Vertices);
            if (poly.Intersect(seg)) return true;
        }

        return false;
    }

    static void ChangeZCoordinate(double z, Entity l)
    {
        var verts = l.Vertices;

        foreach (Point3D a in verts)
            a.Z = z;
    }

    /// <summary>
    /// One chained or contour loop; ordering uses Depth only.
    /// </summary>
    private struct ContourLoop : IComparable<ContourLoop>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Point3D[] Points;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Depth;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsOuter;

        public int CompareTo(ContourLoop k)
        {
            return Depth.CompareTo(k.Depth);
        }

        public override string ToString()
        {
            return string.Format(StringResolver.GetString(-436547160), StringResolver.GetString(-436333568), Points.Length, StringResolver.GetString(-436333553), Depth);
        }
    }
}
