/*
 * Intersects a closed subject contour group with a clip group by scaling every point by 10000 into
 * integer pairs and handing them to ClipEngine. The engine returns polylines or polygons, whose
 * coordinates are divided back. EnumerateSegmentPoints flattens a contour into those scaled
 * points, expanding curves through tessellation. BooleanOperation picks the open or closed output
 * path depending on whether the clip group still counts as closed after its contours are checked.
 * The result is a new group of the clip group's kind, or null when the engine fails or produces
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class ContourOperations
{
    public static EntryGroup BooleanOperation(this EntryGroup subject, EntryGroup clip, ILogSink log)
    {
        if (subject == null)
            throw new ArgumentNullException(ResourceStrings.GetString(984695144), ResourceStrings.GetString(984695069));

        if (!subject.IsClosed())
            throw new ArgumentException(ResourceStrings.GetString(984695091), ResourceStrings.GetString(984695270));

        if (clip == null)
            throw new ArgumentNullException(ResourceStrings.GetString(984695195), ResourceStrings.GetString(984695180));

        // An empty clip group is returned itself, not a copy.
        if (clip.Count == 0)
            return clip;

        var engine = new ClipEngine(0);

        // Subject contours are registered under ClipOperation.Clip and always as closed paths;
        // open subject contours are closed here first.
        foreach (ContentElement subjectContour in subject)
        {
            if (subjectContour.GetSegments().Count != 0)
            {
                if (!subjectContour.IsClosed())
                    subjectContour.Close();

                // A path the engine rejects is only logged as a warning, and the operation
                // continues with the remaining contours.
                if (!engine.AddPath(subjectContour.EnumerateSegmentPoints().ToList(), ClipOperation.Clip, true))
                {
                    if (log != null)
                    {
                        log.Warning(ResourceStrings.GetString(984695203));
                    }
                }
            }
        }

        // The clip group is treated as closed when it is a region or already closed.
        bool isUnion = clip.IsRegion() || clip.IsClosed();

        foreach (ContentElement clipContour in clip)
        {
            if (clipContour.GetSegments().Count != 0)
            {
                if (isUnion && !clipContour.IsClosed())
                {
                    // An open clip contour with fewer than two line segments and no curves cannot
                    // form an area, so it switches the whole group to open handling. Contours
                    // already added stay registered as closed.
                    if (clipContour.GetSegments().Count(segment => segment is ContentElement.LineSegment) < 2
                        && clipContour.GetSegments().Count(segment => segment is ContentElement.CurveSegment) == 0)
                    {
                        isUnion = false;
                    }
                }

                if (isUnion && !clipContour.IsClosed())
                    clipContour.Close();

                // Clip contours are registered under ClipOperation.Subject, closed or open
                // according to the current isUnion value.
                if (!engine.AddPath(clipContour.EnumerateSegmentPoints().ToList(), ClipOperation.Subject, isUnion))
                {
                    if (log != null)
                    {
                        log.Warning(ResourceStrings.GetString(984695394));
                    }
                }
            }
        }

        // A path kind of InsideSubject selects the non-zero fill rule, and any other kind selects
        // even-odd.
        var subjectFill = subject.GetPathKind() == PathKind.InsideSubject ? FillMode.NonZero : FillMode.EvenOdd;
        var clipFill = clip.GetPathKind() == PathKind.InsideSubject ? FillMode.NonZero : FillMode.EvenOdd;

        if (!isUnion)
        {
            EntryGroup openResult = clip.CreateEmpty();

            // Open paths come back as a tree, and only its direct children are read.
            TaskList tree = new TaskList();

            if (engine.Execute(ClipType.Intersection, tree, clipFill, subjectFill))
            {
                foreach (PayloadTreeNode node in tree.Children)
                {
                    if (node.GetEntries().Count > 0)
                    {
                        var contour = new ContentElement();
                        // Dividing by 10000.0 reverses the scaling in ToScaledPoint, so an integer
                        // coordinate of 12500 becomes 1.25.
                        contour.MoveTo(node.GetEntries()[0].First / 10000.0, node.GetEntries()[0].Second / 10000.0);

                        for (int i = 1; i < node.GetEntries().Count; i++)
                            contour.LineTo(node.GetEntries()[i].First / 10000.0, node.GetEntries()[i].Second / 10000.0);

                        openResult.Add(contour);
                    }
                }

                if (openResult.Count > 0)
                    return openResult;
            }
        }
        else
        {
            EntryGroup closedResult = clip.CreateEmpty();

            {
                var paths = new List<List<LongPair>>();

                // Closed output comes back as a flat list of polygons, and each is closed again as
                // a contour.
                if (engine.Execute(ClipType.Intersection, paths, clipFill, subjectFill))
                {
                    foreach (List<LongPair> path in paths)
                    {
                        if (path.Count > 0)
                        {
                            var contour = new ContentElement();
                            contour.MoveTo(path[0].First / 10000.0, path[0].Second / 10000.0);

                            for (int i = 1; i < path.Count; i++)
                                contour.LineTo(path[i].First / 10000.0, path[i].Second / 10000.0);

                            contour.Close();

                            closedResult.Add(contour);
                        }
                    }

                    if (closedResult.Count > 0)
                        return closedResult;
                }
            }
        }

        // Null, not an empty group, signals that the engine failed or produced nothing.
        return null;
    }

    /// <summary>
    /// Yields scaled points in drawing order. Line segments yield both endpoints, so a shared
    /// vertex appears twice in a row; a closing segment yields the start point again. A contour
    /// holding only its start yields one point.
    /// </summary>
    internal static IEnumerable<LongPair> EnumerateSegmentPoints(this ContentElement contour)
    {
        if (contour.GetSegments().Count == 0)
            yield break;

        LongPair startPoint;

        // The first segment must be a StartSegment, because later closing segments repeat its
        // point.
        if (contour.GetSegments()[0] is ContentElement.StartSegment start)
        {
            startPoint = ToScaledPoint(start.GetPoint());
            yield return startPoint;
        }
        else
        {
            throw new ArgumentException(string.Format(ResourceStrings.GetString(984694977), contour.GetSegments()[0].GetType()), ResourceStrings.GetString(984694967));
        }

        if (contour.GetSegments().Count == 1)
            yield break;

        for (int i = 1; i < contour.GetSegments().Count; i++)
        {
            ContentElement.SectionRun segment = contour.GetSegments()[i];

            if (segment is ContentElement.StartSegment)
            {
                // A second StartSegment is rejected, because one enumeration produces only one
                // continuous path.
                throw new ArgumentException(ResourceStrings.GetString(984694949), ResourceStrings.GetString(984694967));
            }
            else if (segment is ContentElement.LineSegment line)
            {
                yield return ToScaledPoint(line.GetStart());
                yield return ToScaledPoint(line.GetEnd());
            }
            else if (segment is ContentElement.CurveSegment curve)
            {
                // Each curve is split into pieces by Tessellate(10), and every piece contributes
                // its two endpoints.
                foreach (var piece in curve.Tessellate(10))
                {
                    yield return ToScaledPoint(piece.GetStart());
                    yield return ToScaledPoint(piece.GetEnd());
                }
            }
            else if (segment is ContentElement.ClosingSegment)
            {
                yield return startPoint;
            }
        }
    }

    internal static IEnumerable<LongPair> EnumerateBoxCorners(this PdfRectangle box)
    {
        // Corners follow the order bottom-left, bottom-right, top-right, top-left around the box.
        yield return ToScaledPoint(box.GetBottomLeft());
        yield return ToScaledPoint(box.GetBottomRight());
        yield return ToScaledPoint(box.GetTopRight());
        yield return ToScaledPoint(box.GetTopLeft());
    }

    internal static LongPair ToScaledPoint(this Point2D2 point)
    {
        // Scaling by 10000 keeps four decimal places once coordinates become integers. For
        // example, (1.25, -0.5) becomes (12500, -5000).
        return new LongPair(point.GetX() * 10000, point.GetY() * 10000);
    }

    internal static List<LongPair> ToScaledPoints(this LineSegment segment)
    {
        return new List<LongPair> { ToScaledPoint(segment.Start()), ToScaledPoint(segment.End()) };
    }
}
