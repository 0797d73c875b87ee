/*
 * Static checks on a document model's plane points and edge views, each reporting problems through
 * MoveEntry on the MessageQueue instance and returning a bool. ValidateEntityPoints runs the full
 * check: too few points, null or non-finite points, null or zero-length edges, then either an edge
 * index range check or a duplicate id check. HasAdjacentDuplicates sorts a copy of the points and
 * compares neighbours, and HasAcuteCorners walks consecutive edges and flags joints whose angle is
 * within a tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class ProfileValidator
{
  public static bool ValidateEntityPoints(IDocumentModel mesh)
  {
    int errorCount = 0;
    int position = 0;
    IEntityCollection<LogMessage> messages = MessageQueue.GetInstance();
    List<TaggedPlanePoint> points = mesh.GetElements();
    int count = points.Count;
    // Fewer than three points fails at once with one message; this also guarantees points[0] and
    // points[1] exist for the id test further down.
    if (count < 3)
    {
      messages.MoveEntry(StringResources.GetString(923197270), StringResources.GetString(923197225));
      return false;
    }
    foreach (TaggedPlanePoint arg in points)
    {
      if ((PlanePoint)arg == (PlanePoint)null)
      {
        errorCount++;
        messages.MoveEntry(string.Format(StringResources.GetString(923197187), position), StringResources.GetString(923197225));
      }
      else if (double.IsNaN(arg.X) || double.IsNaN(arg.Y))
      {
        errorCount++;
        messages.MoveEntry(string.Format(StringResources.GetString(923197162), position), StringResources.GetString(923197225));
      }
      else if (double.IsInfinity(arg.X) || double.IsInfinity(arg.Y))
      {
        errorCount++;
        messages.MoveEntry(string.Format(StringResources.GetString(923197162), position), StringResources.GetString(923197225));
      }
      position++;
    }
    position = 0;
    foreach (IElementSource item in mesh.GetViews())
    {
      // A null edge stops validation at once and returns false, skipping the id checks.
      if (item == null)
      {
        errorCount++;
        messages.MoveEntry(string.Format(StringResources.GetString(923197121), position), StringResources.GetString(923197225));
        return false;
      }
      TaggedPlanePoint first = item.GetPoint(0);
      TaggedPlanePoint second = item.GetPoint(1);
      // Coordinates are compared exactly, so ends that differ by any amount pass.
      if (first.X == second.X && first.Y == second.Y)
      {
        errorCount++;
        messages.MoveEntry(string.Format(StringResources.GetString(923197094), position, first.Id, second.Id), StringResources.GetString(923197225));
      }
      position++;
    }
    // Matching ids on the first two points select the index range check, otherwise ids are checked
    // for uniqueness; example: with 5 points an edge end with id 5 or -1 is counted as bad.
    if (points[0].Id == points[1].Id)
    {
      errorCount += CountBadIndices(mesh, count);
    }
    else
    {
      errorCount += CountDuplicateIds(mesh);
    }
    return errorCount == 0;
  }

  public static bool HasAdjacentDuplicates(IDocumentModel mesh)
  {
    IEntityCollection<LogMessage> messages = MessageQueue.GetInstance();
    int repeatedVertices = 0;
    TaggedPlanePoint[] vertices = mesh.GetElements().ToArray();
    // Only neighbours after sorting are compared, so equal points are found only when the sort
    // places them next to each other.
    PartialQuickSorter.Sort(vertices, 57113);
    for (int i = 1; i < vertices.Length; i++)
    {
      // Each extra copy counts once: three equal points in a row give two reports.
      if ((PlanePoint)vertices[i - 1] == (PlanePoint)vertices[i])
      {
        repeatedVertices++;
        messages.MoveEntry(string.Format(StringResources.GetString(923197031), vertices[i]), StringResources.GetString(923196998));
      }
    }
    return repeatedVertices > 0;
  }

  public static bool HasAcuteCorners(IDocumentModel mesh, double angleTolerance)
  {
    PlanePoint ptA, ptB;
    int repeatedPoint = 0;
    int cur = 0;
    IEntityCollection<LogMessage> messages = MessageQueue.GetInstance();
    ptA = null;
    ptB = null;
    _ = mesh.GetElements().Count;
    foreach (IElementSource edge in mesh.GetViews())
    {
      PlanePoint prevA = ptA;
      PlanePoint prevB = ptB;
      ptA = edge.GetPoint(0);
      ptB = edge.GetPoint(1);
      // Both the current and the previous edge must have distinct ends; cur counts only edges that
      // pass, so reported indices skip degenerate edges.
      if (!(ptA == ptB) && !(prevA == prevB))
      {
        // A joint is tested only when the edges chain, meaning the current start equals the
        // previous end.
        if (prevA != (PlanePoint)null && prevB != (PlanePoint)null && ptA == prevB && ptB != (PlanePoint)null && IsWithinAngle(prevA, ptA, ptB, angleTolerance))
        {
          repeatedPoint++;
          messages.MoveEntry(string.Format(StringResources.GetString(923196952), cur), StringResources.GetString(923196908));
        }
        cur++;
      }
    }
    return repeatedPoint > 0;
  }

  /// <summary>
  /// atan2(cross, dot) is the signed angle at p1 between the directions to p0 and p2; example: p0
  /// (1,0), p1 (0,0), p2 (1,0.1) give dot 1 and cross 0.1, an angle of about 0.0997, flagged for a
  /// tolerance of 0.1.
  /// </summary>
  private static bool IsWithinAngle(PlanePoint p0, PlanePoint p1, PlanePoint p2, double angleTolerance)
  {
    double dot = Dot(p0, p1, p2);
    return Math.Abs(Math.Atan2(Cross(p0, p1, p2), dot)) <= angleTolerance;
  }

  private static double Dot(PlanePoint p0, PlanePoint p1, PlanePoint p2)
  {
    return (p0.X - p1.X) * (p2.X - p1.X) + (p0.Y - p1.Y) * (p2.Y - p1.Y);
  }

  private static double Cross(PlanePoint p0, PlanePoint p1, PlanePoint p2)
  {
    return (p0.X - p1.X) * (p2.Y - p1.Y) - (p0.Y - p1.Y) * (p2.X - p1.X);
  }

  /// <summary>
  /// Each edge end is checked against [0, numVertices) separately, so one edge can add two errors.
  /// </summary>
  private static int CountBadIndices(IDocumentModel mesh, int numVertices)
  {
    int badIndexFound = 0;
    int i = 0;
    IEntityCollection<LogMessage> messages = MessageQueue.GetInstance();
    foreach (IElementSource edge in mesh.GetViews())
    {
      TaggedPlanePoint new0 = edge.GetPoint(0);
      TaggedPlanePoint new1 = edge.GetPoint(1);
      if (new0.Id < 0 || new0.Id >= numVertices)
      {
        badIndexFound++;
        messages.MoveEntry(string.Format(StringResources.GetString(923196870), i), StringResources.GetString(923197225));
      }
      if (new1.Id < 0 || new1.Id >= numVertices)
      {
        badIndexFound++;
        messages.MoveEntry(string.Format(StringResources.GetString(923196828), i), StringResources.GetString(923197225));
      }
      i++;
    }
    return badIndexFound;
  }

  /// <summary>
  /// Stops at the first repeated id, so at most 1 is returned however many duplicates exist.
  /// </summary>
  private static int CountDuplicateIds(IDocumentModel mesh)
  {
    HashSet<int> hashSet = new HashSet<int>();
    foreach (TaggedPlanePoint item in mesh.GetElements())
    {
      if (!hashSet.Add(item.Id))
      {
        MessageQueue.GetInstance().MoveEntry(StringResources.GetString(923196788), StringResources.GetString(923197225));
        return 1;
      }
    }
    return 0;
  }
}
