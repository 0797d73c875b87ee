using devDept.Eyeshot.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Milling
{
	/// <summary>
	/// A Contour operation is used for 2D profiling of parts on a fixed Z plane to finish walls and steps.
	/// </summary>
	/// <remarks>Might be useful for also for facing and for highly-precise rust removal with slotting cutters.</remarks>
	public class Contour2D : Machining
    {
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool orderByDepth;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point2D[] entryPoints = new Point2D[0];

		/// <summary>
		/// Contour constructor.
		/// </summary>
		/// <param name="setup">Setup which contains the operation.</param>
		/// <param name="cutter">Cutter to be used for the operation.</param>
		/// <param name="geometry">Geometry to be machined.</param>
		/// <param name="zRange">Range to be machined.</param>
		/// <param name="stepDown">Tool depth</param>
		public Contour2D(Setup setup, EndMill cutter, Geometry2D geometry, Interval zRange, double stepDown) : base(setup, cutter, geometry, zRange, stepDown)
        {
            // Lead-in and lead-out are separate instances with the same radius, because Init
            // builds each one with a different arc range.
            double leadRadius = GetDefaultCircularLeadRadius(cutter);
            LeadIn = new CircularLead(leadRadius);
            LeadOut = new CircularLead(leadRadius);
        }

		/// <summary>
		/// True if depth passes order to be primary sorting, false if depth order is only secondary, useful for finish slot milling to preserve shared edge.
		/// </summary>
		/// <remarks>Iss444</remarks>
		public bool OrderByDepth
        {
            get => orderByDepth;
            set => orderByDepth = value;
        }

		/// <summary>
		/// Toolpath entry hint, useful for obtain better slot entry in pocket (center of half circle that enters before lead-in).
		/// </summary>
		/// <remarks>Iss962</remarks>
		public Point2D[] EntryPoints
		{
			get => entryPoints;
			set => entryPoints = value;
		}

		/// <summary>
		/// The heavy job is done here. Checks whether the operation has been cancelled, performs computations and checks again. Runs on a different thread.
		/// </summary>
		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            // Depth steps stay within zRange only. Unlike the clearing operations, the stock is
            // not taken into account.
            double[] steps = ComputeStepsZ(zRange.Low, zRange.High, stepDown, tolerance);
            Point2D[][] geometryLoops = ((Geometry2D)geometry).GetPolylines(transformMatrix);
            int edges = geometryLoops.Length;
            bool cutDirClockwise;
            cutDirClockwise = CutDirectionMode != cutDirectionType.Conventional;
            List<Entity> exactLoops = new List<Entity>(edges);

            Region geometryToCenter = new Region(new ICurve[0], Plane.XY);
            List<Point2D[]> polylines = new List<Point2D[]>();
            for (int i = 0; i < edges; i++)
            {
                var loop = geometryLoops[i];
                // Loops whose first and last points are equal are offset together as one region.
                // Open loops are offset one at a time.
                if (loop.First().Equals(loop.Last()))
                    geometryToCenter.ContourList.Add(new LinearPath(Plane.XY, loop));
                else
                    polylines.Add(loop);
            }

            double radiusAdjustment = cutter.Diameter / 2 + RadialStockToLeave;
            // With flipped geometry the offset side is reversed, so the cutter centre moves to the
            // other side of the contour.
            if (((Geometry2D)geometry).Flip)
                radiusAdjustment *= -1;
            if (geometryToCenter.ContourList.Count > 0)
            {
                // Entry points are applied only to the closed, region-offset loops. Open polylines
                // keep their own start points.
                ICurve[] exactEntities = geometryToCenter.QuickOffset(radiusAdjustment, cornerType.Miter);
                ConsiderEntryPoints(exactEntities.Cast<Entity>().ToArray());
                exactLoops.AddRange(exactEntities.Cast<Entity>());
            }
            for (int i = 0; i < polylines.Count; i++)
                exactLoops.Add((Entity)new LinearPath(Plane.XY, polylines[i]).QuickOffset(radiusAdjustment, Plane.XY)[0]);

            // need reverse because is algorithm set for CCW geometry
            Entity[] exactLoopsArray = exactLoops.ToArray();
            // The lambda ignores e, so either every loop is reversed or none is.
            foreach (Entity e in exactLoopsArray.Where(e => cutDirClockwise))
                Array.Reverse(e.Vertices);

            int exactLoopsLength = exactLoopsArray.Length;
            ToolpathBase[][] computeOffsets;
            // Without depth ordering, passes are grouped per loop, with all depths of one loop
            // together. With depth ordering, passes are grouped per depth level, covering every
            // loop.
            if (!orderByDepth)
            {
                computeOffsets = new ToolpathBase[exactLoopsLength][];
                for (int eIndex = 0; eIndex < exactLoopsLength; eIndex++)
                {
                    Entity e = exactLoopsArray[eIndex];
                    computeOffsets[eIndex] = new ToolpathBase[steps.Length];
                    for (int sIndex = 0; sIndex < steps.Length; sIndex++)
                    {
                        Point3D[] offsetApproxPoints = new Point3D[e.Vertices.Length];
                        for (int i = 0; i < e.Vertices.Length; i++)
                        {
                            Point3D v = e.Vertices[i];
                            offsetApproxPoints[i] = new Point3D(v.X, v.Y, steps[sIndex]);
                        }
                        if (!IsClosed(offsetApproxPoints))
                            computeOffsets[eIndex][sIndex] = new ClosedPointChain(offsetApproxPoints, true);
                        else
                            computeOffsets[eIndex][sIndex] = new ContourBoundary(offsetApproxPoints);
                    }

                    // Progress is reported against steps.Length while the loop counts over loops.
                    if (!UpdateProgressAndCheckCancelled(eIndex, steps.Length, ComputingPassesText, worker, doWorkEventArgs))
                        return;
                }
            }
            else
            {
                computeOffsets = new ToolpathBase[steps.Length][];
                for (int sIndex = 0; sIndex < steps.Length; sIndex++)
                {
                    computeOffsets[sIndex] = new ToolpathBase[exactLoopsLength];
                    for (int eIndex = 0; eIndex < exactLoopsLength; eIndex++)
                    {
                        Entity e = exactLoopsArray[eIndex];
                        if (e != null)
                        {
                            Point3D[] offsetApproxPoints = new Point3D[e.Vertices.Length];
                            for (int i = 0; i < e.Vertices.Length; i++)
                            {
                                Point3D v = e.Vertices[i];
                                offsetApproxPoints[i] = new Point3D(v.X, v.Y, steps[sIndex]);
                            }
                            if (!IsClosed(offsetApproxPoints))
                                computeOffsets[sIndex][eIndex] = new ClosedPointChain(offsetApproxPoints, true);
                            else
                                computeOffsets[sIndex][eIndex] = new ContourBoundary(offsetApproxPoints);

                            if (!UpdateProgressAndCheckCancelled(sIndex, steps.Length, ComputingPassesText, worker, doWorkEventArgs))
                                return;
                        }
                    }
                }
            }

            SetComputedMillingPasses(computeOffsets, log, orderByDepth, flipped: ((Geometry2D)geometry).Flip);
        }

		/// <summary>
		/// Checks if a polyline is closed.
		/// </summary>
		/// <param name="loop">Polyline.</param>
		/// <returns>True if the first and last points are the same.</returns>
		private static bool TryEntity(Point2D[] loop)
        {
            // Two points count as equal when Utility.Compare of their coordinates returns 0.
            Point2D first = loop[0]; Point2D last = loop[loop.Length - 1];
            return Utility.Compare(first.X, last.X) == 0 && Utility.Compare(first.Y, last.Y) == 0;
        }

		/// <summary>
		/// Find the closest entry point.
		/// </summary>
		/// <param name="ent"></param>
		private void ConsiderEntryPoints(Entity[] ent)
        {
            // With no entry points, each contour keeps the start vertex it got from the offset.
            if (EntryPoints.Length == 0)
                return;

            for (int j = 0; j < ent.Length; j++)
            {
                int minSegFound = -1;
                double minParamOnSeg = 0;
                double epsMin = double.MaxValue;
                Point2D[] closedContour = ent[j].Vertices;
                // search
                foreach (Point2D ePoint in EntryPoints)
                {
                    // compute inflated point to plane where was computed (initial transform moved to origin and ence to offset of radius)
                    Point2D ePointTransformed = (Point2D)ePoint.Clone();
                    // Entry points are given in part coordinates. They are moved by the transformMatrix
                    // so they can be compared with the aligned contour.
                    ePointTransformed.TransformBy(transformMatrix);

                    // This searches every segment of the closed contour, over all entry points,
                    // for the single position closest to any entry point.
                    for (int i = 0; i < closedContour.Length - 1; i++)
                    {
                        Point2D p0 = closedContour[i];
                        Point2D p1 = closedContour[i + 1];

                        Segment2D seg = new Segment2D(p0, p1);
                        double paramOnSeg = seg.ClosestPointTo(ePointTransformed);
                        double eps = Point2D.DistanceSquared(seg.PointAt(paramOnSeg), ePointTransformed);
                        
                        if (eps < epsMin)
                        {
                            epsMin = eps;
                            minSegFound = i;
                            minParamOnSeg = paramOnSeg;
                        }
                    }
                }

                {
                    // If the closest point falls strictly inside a segment, a vertex is inserted
                    // there. That vertex becomes the new start.
                    Segment2D seg = new Segment2D((Point2D)ent[j].Vertices[minSegFound], (Point2D)ent[j].Vertices[minSegFound + 1]);
                    if (Utility.Compare(Utility.Epsilon, minParamOnSeg, 0) != 0 && Utility.Compare(Utility.Epsilon, minParamOnSeg, 1) != 0)
                    {
                        var vertices = ent[j].Vertices.ToList();
                        Point2D ipt = seg.PointAt(minParamOnSeg);
                        vertices.Insert(minSegFound + 1, new Point3D(ipt.X, ipt.Y));
                        ent[j].Vertices = vertices.ToArray();

                        minSegFound++;
                    }
                    else
                    {
                        // A hit at the segment's end uses the next vertex as the start. A hit at
                        // its beginning uses the current vertex.
                        minSegFound +=
                            Utility.Compare(Utility.Epsilon, minParamOnSeg, 0) != 0 ? 1 : 0;
                    }
                    // The duplicated closing vertex is dropped before rotating. The array is then
                    // rotated minSegFound times, and the closing vertex is appended again so the
                    // loop stays closed at the new start.
                    var array = ent[j].Vertices.Take(ent[j].Vertices.Length-1).ToArray();
                    for (int i = 0; i < minSegFound; i++)
                        Utility.RotateRight(array);
                    array = array.Append(array[0]).ToArray();
                    ent[j].Vertices = array;
                }
            }
        }
	}
}
