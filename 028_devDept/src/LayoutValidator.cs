/// <summary>
/// Checks a triangle mesh and returns true only when no error was counted; ScopeSwitch's exact flag
/// is turned off during each check and then restored. Validate visits every edge of every face:
/// each face's first edge must give positive Orientation, the opposite of a neighbour's opposite
/// must be the same face and edge, and shared edges must run in reverse. It then rebuilds the point
/// index and, in verbose mode, logs points lacking an incident face without counting them.
/// CheckOverlaps runs InCircle once per neighbouring face pair, skipping pairs touching the three
/// bound points and, in strict mode, segment edges.
/// </summary>
internal static class LayoutValidator
{
    public static bool Validate(KeyedCollection mesh)
    {
        Cursor current = default(Cursor);
        Cursor neighbour = default(Cursor);
        Cursor back = default(Cursor);
        IItemCollection<ActivityRecord> log = Diagnostics2.GetLog();

        bool previousExact = ScopeSwitch.IsExact();
        ScopeSwitch.SetExact(false);

        int errors = 0;

        foreach (Filter face in mesh.Faces.Values)
        {
            current.Face = face;

            for (current.Index = 0; current.Index < 3; current.Index++)
            {
                Row origin = current.Origin();
                Row destination = current.Destination();

                if (current.Index == 0)
                {
                    Row apex = current.Apex();

                    if (GeometryMath.Orientation(origin, destination, apex) <= 0d)
                    {
                        if (Diagnostics2.IsVerbose())
                            log.ReplaceText(string.Format(StringResolver.GetString(-436535957), face.Id), StringResolver.GetString(-436536010));

                        errors++;
                    }
                }

                current.GetOpposite(ref neighbour);

                if (neighbour.Face.Id != -1)
                {
                    neighbour.GetOpposite(ref back);

                    if (!ReferenceEquals(current.Face, back.Face) || current.Index != back.Index)
                    {
                        if (ReferenceEquals(current.Face, back.Face) && Diagnostics2.IsVerbose())
                            log.ReplaceText(StringResolver.GetString(-436536101), StringResolver.GetString(-436536010));

                        errors++;
                    }

                    Row neighbourOrigin = neighbour.Origin();
                    Row neighbourDestination = neighbour.Destination();

                    if (origin != neighbourDestination || destination != neighbourOrigin)
                    {
                        if (Diagnostics2.IsVerbose())
                            log.ReplaceText(StringResolver.GetString(-436536186), StringResolver.GetString(-436536010));

                        errors++;
                    }
                }
            }
        }

        mesh.BuildPointIndex();

        foreach (Row point in mesh.Points.Values)
        {
            if (point.Incident.Face == null && Diagnostics2.IsVerbose())
                log.ReplaceText(string.Concat(StringResolver.GetString(-436536255), point.Id, StringResolver.GetString(-436536205)), StringResolver.GetString(-436536010));
        }

        ScopeSwitch.SetExact(previousExact);

        return errors == 0;
    }

    public static bool CheckOverlaps(KeyedCollection mesh)
    {
        return CheckOverlaps(mesh, false);
    }

    public static bool CheckOverlapsStrict(KeyedCollection mesh)
    {
        return CheckOverlaps(mesh, true);
    }

    private static bool CheckOverlaps(KeyedCollection mesh, bool strict)
    {
        Cursor current = default(Cursor);
        Cursor neighbour = default(Cursor);
        PathInfo segment = default(PathInfo);
        IItemCollection<ActivityRecord> log = Diagnostics2.GetLog();

        bool previousExact = ScopeSwitch.IsExact();
        ScopeSwitch.SetExact(false);

        int errors = 0;

        Row firstBound = mesh.FirstBound;
        Row secondBound = mesh.SecondBound;
        Row thirdBound = mesh.ThirdBound;

        foreach (Filter face in mesh.Faces.Values)
        {
            current.Face = face;

            for (current.Index = 0; current.Index < 3; current.Index++)
            {
                Row origin = current.Origin();
                Row destination = current.Destination();
                Row apex = current.Apex();

                current.GetOpposite(ref neighbour);
                Row opposite = neighbour.Apex();

                bool check = current.Face.Id < neighbour.Face.Id
                    && !Cursor.IsDead(neighbour.Face)
                    && neighbour.Face.Id != -1
                    && origin != firstBound && origin != secondBound && origin != thirdBound
                    && destination != firstBound && destination != secondBound && destination != thirdBound
                    && apex != firstBound && apex != secondBound && apex != thirdBound
                    && opposite != firstBound && opposite != secondBound && opposite != thirdBound;

                if (strict && mesh.HasSegments && check)
                {
                    current.GetSegment(ref segment);

                    if (segment.Segment.Id != -1)
                        check = false;
                }

                if (check)
                {
                    if (GeometryMath.InCircle(origin, destination, apex, opposite) > 0d)
                    {
                        if (Diagnostics2.IsVerbose())
                            log.ReplaceText(string.Format(StringResolver.GetString(-436536309), current.Face.Id, neighbour.Face.Id), StringResolver.GetString(-436542526));

                        errors++;
                    }
                }
            }
        }

        ScopeSwitch.SetExact(previousExact);

        return errors == 0;
    }
}
