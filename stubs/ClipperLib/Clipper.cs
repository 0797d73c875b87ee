// Stand-in for ClipperLib (Clipper 6): the polygon clipper, handing each run on to Clipper2's Clipper64.
using System;
using System.Collections.Generic;
using Clipper2Lib;

namespace ClipperLib
{
    /// <summary>Boolean operations (union, intersection, difference, xor) on integer paths.</summary>
    public class Clipper
    {
        private readonly Paths64 subjects = new Paths64();
        private readonly Paths64 openSubjects = new Paths64();
        private readonly Paths64 clips = new Paths64();

        public Clipper(int initOptions = 0)
        {
        }

        /// <summary>Gets or sets whether the result paths run in the opposite orientation.</summary>
        public bool ReverseSolution { get; set; }

        public bool AddPath(List<IntPoint> path, PolyType polyType, bool closed)
        {
            if (path.Count < (closed ? 3 : 2))
                return false;
            var p = ToPath64(path);
            if (polyType == PolyType.Clip)
                clips.Add(p);
            else if (closed)
                subjects.Add(p);
            else
                openSubjects.Add(p);
            return true;
        }

        public bool AddPaths(List<List<IntPoint>> paths, PolyType polyType, bool closed)
        {
            bool added = false;
            foreach (var path in paths)
                if (AddPath(path, polyType, closed))
                    added = true;
            return added;
        }

        public void Clear()
        {
            subjects.Clear();
            openSubjects.Clear();
            clips.Clear();
        }

        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            solution.Clear();
            var result = new Paths64();
            var open = new Paths64();
            if (!CreateClipper().Execute(ToClipType(clipType), ToFillRule(subjFillType), result, open))
                return false;
            foreach (var p in result)
                solution.Add(FromPath64(p));
            return true;
        }

        public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            polytree.Clear();
            var tree = new PolyTree64();
            var open = new Paths64();
            if (!CreateClipper().Execute(ToClipType(clipType), ToFillRule(subjFillType), tree, open))
                return false;
            AddChildren(polytree, tree);
            return true;
        }

        /// <summary>True when the path winds counter-clockwise (its signed area is not negative).</summary>
        public static bool Orientation(List<IntPoint> poly)
        {
            return Clipper2Lib.Clipper.IsPositive(ToPath64(poly));
        }

        /// <summary>Bounds of all the vertices of the paths; all zero when there are none.</summary>
        public static IntRect GetBounds(List<List<IntPoint>> paths)
        {
            bool any = false;
            var r = new IntRect();
            foreach (var path in paths)
                foreach (var p in path)
                {
                    if (!any)
                    {
                        r = new IntRect(p.X, p.Y, p.X, p.Y);
                        any = true;
                        continue;
                    }
                    r.MinX = Math.Min(r.MinX, p.X);
                    r.MinY = Math.Min(r.MinY, p.Y);
                    r.MaxX = Math.Max(r.MaxX, p.X);
                    r.MaxY = Math.Max(r.MaxY, p.Y);
                }
            return r;
        }

        /// <summary>True for values so small that an offset by them changes nothing.</summary>
        public static bool NearZero(double value)
        {
            return value > -1.0E-20 && value < 1.0E-20;
        }

        private Clipper64 CreateClipper()
        {
            var c = new Clipper64 { ReverseSolution = ReverseSolution };
            c.AddSubject(subjects);
            c.AddOpenSubject(openSubjects);
            c.AddClip(clips);
            return c;
        }

        private static void AddChildren(PolyNode node, PolyPathBase path)
        {
            foreach (PolyPath64 child in path)
            {
                var childNode = new PolyNode();
                childNode.Contour.AddRange(FromPath64(child.Polygon));
                node.AddChild(childNode);
                AddChildren(childNode, child);
            }
        }

        private static Path64 ToPath64(List<IntPoint> path)
        {
            var p = new Path64(path.Count);
            foreach (var pt in path)
                p.Add(pt);
            return p;
        }

        private static List<IntPoint> FromPath64(Path64 path)
        {
            var p = new List<IntPoint>(path.Count);
            foreach (var pt in path)
                p.Add(pt);
            return p;
        }

        private static Clipper2Lib.ClipType ToClipType(ClipType clipType)
        {
            switch (clipType)
            {
                case ClipType.Intersection: return Clipper2Lib.ClipType.Intersection;
                case ClipType.Difference: return Clipper2Lib.ClipType.Difference;
                case ClipType.Xor: return Clipper2Lib.ClipType.Xor;
                default: return Clipper2Lib.ClipType.Union;
            }
        }

        private static FillRule ToFillRule(PolyFillType fillType)
        {
            switch (fillType)
            {
                case PolyFillType.NonZero: return FillRule.NonZero;
                case PolyFillType.Positive: return FillRule.Positive;
                case PolyFillType.Negative: return FillRule.Negative;
                default: return FillRule.EvenOdd;
            }
        }
    }
}
