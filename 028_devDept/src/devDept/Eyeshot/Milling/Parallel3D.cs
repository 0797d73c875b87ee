/*
 * Computes a parallel (raster) 3D milling toolpath over a part's geometry. GetRawPasses picks the
 * regions to machine: either the offset boundary split into regions, or one rectangle around the
 * geometry box. DoWorkParallel2 then lays parallel lines over each region and projects every line
 * onto the geometry on parallel threads, through ApproxPass and the refinement loop in
 * BuildPathsFromPasses. DoWork splits the flat pass list back per region and orients the passes
 * for the cut direction. It then links the passes and merges any link shorter than
 * StayDownDistance into one chain, and hands the chains to SetComputedMillingPasses. Cancellation
 * at any stage returns null or false, and nothing is stored.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Diagnostics;

namespace devDept.Eyeshot.Milling
{
	/// <summary>
	/// <para>Parallel toolpath type.</para>
	/// </summary>
	public class Parallel3D:Machining3D
    {
		/// <summary>
		/// Parallel toolpath type.
		/// </summary>
		/// <param name="cutter">End mill for roughing.</param>
		/// <param name="setup">Machining setup.</param>
		/// <param name="stepOver">Step Over.</param>
		/// <param name="angleInRadians">Angle in Radians.</param>
		/// <param name="verticalLeadAmount">Vertical Lead Amount.</param>
		public Parallel3D(EndMill cutter, Setup setup, double stepOver, double angleInRadians, double verticalLeadAmount) : base(cutter, setup)
		{
			this.stepOver = stepOver;
			angle = angleInRadians;
			CutDirectionMode = cutDirectionType.Mixed;
			verticalLeadAmount_ = verticalLeadAmount;

			//Default values for no null fields
			LeadIn = null;
			openContoursRamp = null;
			pocketRamp=null;
			Ramp=null;
			// Example: a box with Z from 0 to 50 gives a range of 0..55, because the top is raised
			// by 10% of the box height.
			zRange = new Interval(setup.Geometry.BoxMin.Z, setup.Geometry.BoxMax.Z + setup.Geometry.BoxSize.Z * 0.1); //zRange is default to a little over the box (a rule of thumb arbitrary value).
			EstimateSafetyHeights(null);

			// Links whose end points are closer than this, in DoWork and JoinNearbyPaths, keep the
			// tool down instead of starting a new chain.
			StayDownDistance = cutter.Diameter;
		}

		/// <summary>
		/// Parallel toolpath type.
		/// </summary>
		/// <param name="cutter">End mill for roughing.</param>
		/// <param name="setup">Machining setup.</param>
		/// <param name="stepOver">Step Over.</param>
		/// <param name="angleInRadians">Angle in Radians.</param>
		/// <param name="verticalLeadAmount">Vertical Lead Amount.</param>
		/// <param name="zLow">Safe Height.</param>
		public Parallel3D(EndMill cutter, Setup setup, double stepOver, double angleInRadians, double verticalLeadAmount, double zLow)
			: this(cutter, setup, stepOver, angleInRadians, verticalLeadAmount)
		{
			// Replaces the default range set by the chained constructor. Only the low end changes
			// to zLow, and the top is still computed by BoxZRange.
			zRange = BoxZRange(setup.Geometry, zLow);
		}

		/// <summary>
		/// Parallel toolpath type.
		/// </summary>
		/// <param name="cutter">End mill for roughing.</param>
		/// <param name="setup">Machining setup.</param>
		/// <param name="boundary">Boundary.</param>
		/// <param name="stepOver">Step Over.</param>
		/// <param name="angleInRadians">Angle in Radians.</param>
		/// <param name="verticalLeadAmount">Vertical Lead Amount.</param>
		public Parallel3D(EndMill cutter, Setup setup, Region boundary, double stepOver, double angleInRadians, double verticalLeadAmount): this(cutter,setup, stepOver, angleInRadians,verticalLeadAmount)
		{
			// A non-null boundary makes GetRawPasses build regions from it. In Mixed mode it also
			// makes DoWork use LinkPassesInsideBoundary and re-project the links onto the
			// geometry.
			this.boundary = boundary;
		}

		/// <summary>
		/// Parallel toolpath type.
		/// </summary>
		/// <param name="cutter">End mill for roughing.</param>
		/// <param name="setup">Machining setup.</param>
		/// <param name="boundary">Boundary.</param>
		/// <param name="stepOver">Step Over.</param>
		/// <param name="angleInRadians">Angle in Radians</param>
		/// <param name="verticalLeadAmount">Vertical Lead Amount.</param>
		/// <param name="zLow">Safe Height.</param>
		public Parallel3D(EndMill cutter, Setup setup, Region boundary, double stepOver, double angleInRadians, double verticalLeadAmount, double zLow): this(cutter, setup, boundary, stepOver, angleInRadians, verticalLeadAmount)
		{
			// Same override of the low Z as in the zLow constructor without a boundary.
			zRange = BoxZRange(setup.Geometry, zLow);
		}

		/// <summary>
		/// Returns true if toolpath should only cover contact areas.
		/// It is usable with small cutting tools.
		/// </summary>
		public bool ContactOnly
		{
			get { return contactOnly; }
			set { contactOnly = value; }
		}
		/// <summary>
		/// Read in GetRawPasses, to widen the default rectangle, and in ToPointArrays, to keep only
		/// runs of points touching the geometry.
		/// </summary>
		bool contactOnly=false;

		/// <summary>
		/// Returns or sets the distance under which tool must stay in contact with material in order to reduce the number of retraction and consequently machining time.
		/// </summary>
		public double StayDownDistance
		{
			get;
			set;
		}

		/// <summary>
		/// Direction of the parallel lines in radians, passed to
		/// ParallelLinesBetweenPointsRepeating.
		/// </summary>
		protected double angle;
		/// <summary>
		/// Used only when the result is handed to SetComputedMillingPasses.
		/// </summary>
		double verticalLeadAmount_;

		/// <summary>
		/// Builds the final chains per region and stores them. Each region is handled
		/// independently, so stay-down joining never crosses a region border.
		/// </summary>
		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			//Suddivido i percorsi in regioni del modello.
			Region[] actualRegions;
			// rawPasses holds the passes of all regions in one flat array, and startIndices[i] is
			// the index of region i's first pass. A null result means the work was cancelled.
			var rawPasses = GetRawPasses(worker, doWorkEventArgs, out int[] startIndices, out actualRegions);
			if (rawPasses == null) return;

			//Subdividing paths from boundary
			Point3D[][][][] regionsPaths = new Point3D[startIndices.Length][][][];
			int count;
			for (int i = 0; i < startIndices.Length; i++)
			{
				// A region's pass count is the gap to the next start index, or to the end of the
				// array for the last region. Example: starts {0,4,9} with 12 passes give counts 4,
				// 5 and 3.
				count = (i + 1 < startIndices.Length ? startIndices[i + 1] : rawPasses.Length) - startIndices[i];
				regionsPaths[i] = new Point3D[count][][];
				// Array.Copy copies references to the inner arrays, so the reversals below change
				// the same arrays that rawPasses holds.
				Array.Copy(rawPasses, startIndices[i], regionsPaths[i], 0, count);
			}

			bool isBoundary = boundary != null;

			// Set to null when link projection is cancelled, which skips the final
			// SetComputedMillingPasses.
			List<ToolpathBase[]> shell = new List<ToolpathBase[]>();
			int j;

			for (int i = 0; i < regionsPaths.Length; i++)
			{
				//CutDirectionMode
				switch (CutDirectionMode)
				{
					// Conventional reverses both the order of the pieces in every pass and the
					// points inside each piece, so every pass runs end to start.
					case cutDirectionType.Conventional:
						for (j = 0; j < regionsPaths[i].Length; j++)
						{
							Array.Reverse(regionsPaths[i][j]);
							for (int k = 0; k < regionsPaths[i][j].Length; k++)
							{
								Array.Reverse(regionsPaths[i][j][k]);
							}
						}
						break;

					// Mixed reverses only the even passes (0, 2, 4…) of the region, so consecutive
					// passes alternate direction in a zigzag.
					case cutDirectionType.Mixed:
						for (j = 0; j < regionsPaths[i].Length; j++)
						{
							if (j % 2 == 0)
							{
								Array.Reverse(regionsPaths[i][j]);

								for (int k = 0; k < regionsPaths[i][j].Length; k++)
								{
									Array.Reverse(regionsPaths[i][j][k]);
								}
							}
						}
						break;
				}

				// In each tuple, Item1 is a cutting pass. Item2, when not null, is the connecting
				// polyline that follows it; its end-to-end distance decides the stay-down below.
				Tuple<Point3D[], Point3D[]>[] paths;

				if (CutDirectionMode == cutDirectionType.Mixed)
				{
					if (isBoundary)
						paths = LinkPassesInsideBoundary(regionsPaths[i], Tolerance).SelectMany(a => (a)).ToArray();
					else
						paths = LinkPasses(regionsPaths[i], Tolerance).SelectMany(a => (a)).ToArray();
				}
				else
					paths = LinkOneWayPasses(regionsPaths[i], Tolerance).SelectMany(a => (a)).ToArray();

				// Only zigzag passes inside a boundary get their links re-projected. A link that
				// cannot be projected cleanly becomes null and so forces a retract.
				if (CutDirectionMode == cutDirectionType.Mixed && isBoundary)
				{
					if (!ApproxOpenContourBoundaries(worker, doWorkEventArgs, paths, actualRegions[i]))
					{
						shell = null;
						break;
					}
				}

				List<List<Point3D>> newPaths = new List<List<Point3D>>();

				for (int k = 0; k < paths.Length; k++)
				{
					newPaths.Add(paths[k].Item1.ToList());
					if (paths[k].Item2 != null && (Point3D.Distance(paths[k].Item2.LastOrDefault(), paths[k].Item2[0]) < StayDownDistance))
						newPaths.Add(paths[k].Item2.ToList());
				}

				// Join alternating paths
				List<Point3D> currentPath = new List<Point3D>();
				List<ToolpathBase> currentShell = new List<ToolpathBase>();

				// Appends each pass, skipping its first point when the chain already has points,
				// because that point repeats the end of the previous link. A short link is
				// appended the same way. Otherwise the chain is closed and a new one starts.
				// Example: with StayDownDistance 10, link ends 6 apart stay down, while 12 apart
				// split the chain.
				for (int k = 0; k < paths.Length; k++)
				{
					currentPath.AddRange(currentPath.Count != 0 ? paths[k].Item1.Skip(1) : paths[k].Item1);
					if (paths[k].Item2 != null && (Point3D.Distance(paths[k].Item2.LastOrDefault(), paths[k].Item2[0]) < StayDownDistance))
						currentPath.AddRange(paths[k].Item2.Skip(1));
					else
					{
						currentShell.Add(new ClosedPointChain(currentPath.ToArray(), false));
						currentPath.Clear();
					}
				}

				shell.Add(currentShell.ToArray());
			}

			if (shell != null)
			{
				SetComputedMillingPasses(new[] { shell.SelectMany(a => a).ToArray() }, log, false, verticalLeadAmount_, null);
			}
		}

		/// <summary>
		/// Prepares the geometry, derives the regions and concatenates every region's passes,
		/// recording where each region starts. It returns null if any region is cancelled, and it
		/// assigns both out arrays before the loop so they are set on that path too.
		/// </summary>
		protected Point3D[][][] GetRawPasses(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs, out int[] startIndices, out Region[] actualRegions)
		{
			HandleGeometryParallel(worker);

			double offset = BoundaryOffset;

			//Calcolo delle regioni.
			Region[] regions = null;
			var toolpathBoundary = GetTransformedBoundary(boundary, transformMatrix);

			// Without a boundary, ContactOnly widens the default rectangle by half the GetMinBound
			// value of a new machining context, instead of BoundaryOffset.
			if (ContactOnly && toolpathBoundary == null)
				offset = CreateMachiningContext().GetMinBound() / 2d;

			// With a boundary, the offset always uses BoundaryOffset. The ContactOnly offset above
			// affects only the rectangle case.
			if (toolpathBoundary != null)
				regions = UtilityEx.DetectRegionsFromContours(toolpathBoundary.QuickOffset(BoundaryOffset, tolerance), tolerance);
			else
			{
				// This forces a region for the general case.
				regions = new[] { Region.CreateRectangle(geometry.BoxMin.X - offset, geometry.BoxMin.Y - offset, geometry.BoxMax.X - geometry.BoxMin.X + 2* offset, geometry.BoxMax.Y - geometry.BoxMin.Y + 2* offset, 0, false) };
			}

			actualRegions = regions;

			//Calcolo dei percorsi utensile.
			startIndices = new int[regions.Length];
			int count = 0;
			// Starts empty and grows by each region's passes, and count tracks the next free
			// index.
			Point3D[][][] rawPasses = new Point3D[count][][];

			for (int i = 0; i < regions.Length; i++)
			{
				startIndices[i] = count;
				Point3D[][][] passes = DoWorkParallel2(worker, doWorkEventArgs, regions[i]);

				if (passes == null) return null;

				Array.Resize(ref rawPasses, count + passes.Length);
				Array.Copy(passes, 0, rawPasses, count, passes.Length);
				count = rawPasses.Length;
			}

			return rawPasses;
		}

		/// <summary>
		/// Replaces the first and last point of every projected piece with a MachiningPoint
		/// carrying null key data and -1 key arrays. A pass end that matches the original line's
		/// start or end within 1e-6 in XY then takes over that line point's key data. All default
		/// points share one keyArray instance.
		/// </summary>
		private void AddStartEnd(MachiningPoint start, MachiningPoint end, Point3D[][] passes)
		{
			if (passes.Length == 0) return;

			int[] keyArray = { -1, -1 };

			// adds start and end
			for (int i = 0; i < passes.Length; i++)
			{
				passes[i][0] = new MachiningPoint(passes[i].First(), null, 0, false, keyArray, keyArray, keyArray);
				passes[i][passes[i].Length - 1] = new MachiningPoint(passes[i][passes[i].Length - 1], null, 0, false, keyArray, keyArray, keyArray);
			}
			// Handles the case of generic rectangular parallel pass or small boundary
			if (passes[0][0] == null || passes[passes.Length - 1][passes[passes.Length - 1].Length - 1] == null)
				return;

			// A squared XY distance below 1e-12 means the points match within 1e-6.
			if (Point2D.DistanceSquared(start, passes[0][0]) < 1e-12)
				passes[0][0] = new MachiningPoint(passes[0][0], start.mykey, start.theta, start.upperL, start.keyCopyL1, start.keyCopyL2, start.keyCopyL3);

			if (Point2D.DistanceSquared(end, passes[passes.Length - 1][passes[passes.Length - 1].Length - 1]) < 1e-12)
				passes[passes.Length - 1][passes[passes.Length - 1].Length - 1] = new MachiningPoint(passes[passes.Length - 1].LastOrDefault(), end.mykey, end.theta, end.upperL, end.keyCopyL1, end.keyCopyL2, end.keyCopyL3);
		}


		/// <summary>
		/// Projects every parallel pass of one region onto the geometry on worker threads and
		/// returns them in pass order. It returns null if cancelled and throws if the region is
		/// null.
		/// </summary>
		Point3D[][][] DoWorkParallel2(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs, Region actualRegion)
		{
			BoundingBox3 box = new BoundingBox3(geometry.BoxMin.X, geometry.BoxMax.X, geometry.BoxMin.Y, geometry.BoxMax.Y, 0, 0);
			if (actualRegion != null)
			{
				actualRegion.Regen(Tolerance);
				box = new BoundingBox3(actualRegion.BoxMin.X, actualRegion.BoxMax.X, actualRegion.BoxMin.Y, actualRegion.BoxMax.Y,0,0);
			}
			else
				throw new EyeshotException("CheckCollision method requires a valid Region.");

			//Beginning
			List<IList<Line>> lineList = ParallelLinesBetweenPointsRepeating(actualRegion, angle, stepOver, actualRegion.BoxMin, actualRegion.BoxMax);

			Point3D[][][] rawPasses = new Point3D[lineList.Count][][];

			int _currentPass = 0;
			int currentPassCount = lineList.Count;

			// The hit tester and sampling are created once and shared by all iterations. Each
			// iteration builds its own ContourSolver, because SetSlice and Compute change the
			// solver's state.
			TriangleHitTester eml = CreateMachiningContext();
			double pa = GetSampling();
			bool returnValue = true;

			// Each thread collects its results in a local dictionary keyed by pass index. The
			// merge therefore puts every pass at its own slot, whatever order the threads finish
			// in.
			System.Threading.Tasks.Parallel.For(0, currentPassCount, () => { return new Dictionary<int, Point3D[][]>(); },
				(ii, state, localDictionary) =>
				{
					ContourSolver engine = new ContourSolver();
					engine.Initialize(geometry, box);
					engine.SetMinimumZ(zRange.Low);
					engine.SetContext(eml);
					engine.SetSampling(pa);

					Point3D[][] newPasses, currentPasses;
					int versus;
					//Provisional stopwatch
					Stopwatch stopwatch = new Stopwatch();

					currentPasses = new Point3D[0][];
					versus = 0;

					foreach (Line l in lineList[ii])
					{
						Slice segment = new Slice();
						segment.Add(new Segment2D(new Point2D(l.StartPoint.X, l.StartPoint.Y), new Point2D(l.EndPoint.X, l.EndPoint.Y)));
						newPasses = ApproxPass(engine, segment, stopwatch);
						AddStartEnd((MachiningPoint)l.StartPoint, (MachiningPoint)l.EndPoint, newPasses);

						// Concatenates the projected pieces of all lines of this pass, and versus
						// tracks the next free index.
						Array.Resize(ref currentPasses, versus + newPasses.Length);
						Array.Copy(newPasses, 0, currentPasses, versus, newPasses.Length);
						versus = currentPasses.Length;
					}

					// Interlocked keeps the progress count exact across threads. On cancel, Stop
					// prevents new iterations, but running ones still finish.
					int cp = System.Threading.Interlocked.Increment(ref _currentPass);
					if (!UpdateProgressAndCheckCancelled(cp, currentPassCount, ComputingPassesText, worker, doWorkEventArgs))
					{
						returnValue = false;
						state.Stop();
					}
					localDictionary.Add(ii, currentPasses);
					return localDictionary;
				},
				localDictionary =>
				{
					lock (rawPasses)	// we have to lock the result array because this adding step is NOT thread-safe
					{
						foreach (var k in localDictionary)
						{
							rawPasses[k.Key] = k.Value;
						}
					}
				});

			// The null result tells GetRawPasses to abort.
			if (!returnValue) return null;
			return rawPasses;
		}

		/// <summary>
		/// Projecting links
		/// </summary>
		public string ProjectingLinksText { get; set; } = "Projecting links...";

		/// <summary>
		/// Re-projects each link (Item2) segment by segment onto the geometry. Each iteration
		/// writes only its own slot of paths, so the threads do not overlap. It returns false only
		/// when cancelled.
		/// </summary>
		bool ApproxOpenContourBoundaries(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs, Tuple<Point3D[], Point3D[]>[] paths, Region actualRegion)
		{
			BoundingBox3 box = new BoundingBox3(actualRegion.BoxMin.X, actualRegion.BoxMax.X, actualRegion.BoxMin.Y, actualRegion.BoxMax.Y, 0, 0);

			int _currentPass = 0;
			int currentPassCount = paths.Length;

			TriangleHitTester eml = CreateMachiningContext();
			double pa = GetSampling();
			bool returnValue = true;
			
			System.Threading.Tasks.Parallel.For(0, currentPassCount, (ii, state) =>
			{
				ContourSolver engine = new ContourSolver();
				engine.Initialize(geometry, box);
				engine.SetMinimumZ(zRange.Low);
				engine.SetContext(eml);
				engine.SetSampling(pa);
				Point3D[][] newPasses;

				//Provisional stopwatch
				Stopwatch stopwatch = new Stopwatch();

				Point3D[] newPath;
				newPath = new Point3D[0];
				int versus = 0;

				//Select only previously marked path lines
				if (paths[ii].Item2 != null)
				{
					// A link of n points has n-1 segments, and each is projected separately.
					for (int j = 0; j < paths[ii].Item2.Length - 1; j++)
					{
						Slice segment = new Slice();
						segment.Add(new Segment2D(new Point2D(paths[ii].Item2[j].X, paths[ii].Item2[j].Y), new Point2D(paths[ii].Item2[j + 1].X, paths[ii].Item2[j + 1].Y)));
						newPasses = ApproxPass(engine, segment, stopwatch);

						// A segment is accepted only when it projects to exactly one piece whose
						// ends match the segment ends within 1e-6 in XY. Any other result drops
						// the whole link.
						if (newPasses.Length == 1 && Point2D.DistanceSquared(newPasses[0][0], paths[ii].Item2[j]) < 1e-12 && Point2D.DistanceSquared(newPasses[0][newPasses[0].Length - 1], paths[ii].Item2[j + 1]) < 1e-12)
						{
							// Every piece but the last omits its final point, since the next piece
							// starts there. Example: a 3-point link yields all of piece two plus
							// piece one without its last point.
							if (j < paths[ii].Item2.Length - 2)
							{
								Array.Resize(ref newPath, versus + (newPasses[0].Length - 1));
								Array.Copy(newPasses[0], 0, newPath, versus, newPasses[0].Length - 1);
								versus = newPath.Length;

							}
							else
							{
								Array.Resize(ref newPath, versus + newPasses[0].Length);
								Array.Copy(newPasses[0], 0, newPath, versus, newPasses[0].Length);
								versus = newPath.Length;
							}
						}
						else
						{
							// A null link makes DoWork close the chain and retract at this point.
							newPath = null;
							break;
						}
					}

					// A new tuple is needed because tuple items are read-only.
					paths[ii] = new Tuple<Point3D[], Point3D[]>(paths[ii].Item1, newPath);
				}

				int cp = System.Threading.Interlocked.Increment(ref _currentPass);
				if (!UpdateProgressAndCheckCancelled(cp, currentPassCount, ProjectingLinksText, worker, doWorkEventArgs))
				{
					returnValue = false;
					state.Stop();
				}
			});
			if (!returnValue) return false;
			return true;
		}

		/// <summary>
		/// Merges the first chain of each group onto the last chain kept so far when their ends are
		/// within StayDownDistance. It grows previous.Vertices in place, and empty groups are
		/// skipped without resetting previous.
		/// </summary>
		private ToolpathBase[][] JoinNearbyPaths(ToolpathBase[][] paths, TriangleHitTester context, double sampling, BoundingBox3 box)
		{
			Stopwatch stopwatch = new Stopwatch();
			ContourSolver engine = new ContourSolver();
			engine.Initialize(geometry, box);
			engine.SetMinimumZ(zRange.Low);
			engine.SetContext(context);
			engine.SetSampling(sampling);

			List<ToolpathBase[]> joined = new List<ToolpathBase[]>();
			ToolpathBase previous = null;

			for (int i = 0; i < paths.Length; i++)
			{
				ToolpathBase[] current = paths[i];

				if (current.Length != 0 && previous != null)
				{
					Point3D end = previous.Vertices.Last();
					Point3D start = current.First().Vertices.First();

					if (start.DistanceTo(end) < StayDownDistance)
					{
						Slice segment = new Slice();
						segment.Add(new Segment2D(new Point2D(end.X, end.Y), new Point2D(start.X, start.Y)));

						int count;
						if (boundary != null)
						{
							// With a boundary, the link is projected and only its interior points
							// are inserted, hence the start index 1 and the length minus 2.
							// Example: a 5-point link adds 3 points.
							Point3D[][] link = ApproxPass(engine, segment, stopwatch);
							count = previous.Vertices.Length;
							// Points is resized in place, so the previous ToolpathBase object
							// itself is extended.
							Array.Resize(ref previous.Vertices, previous.Vertices.Length + link.First().Length - 2);
							Array.Copy(link.First(), 1, previous.Vertices, count, link.First().Length - 2);
						}

						count = previous.Vertices.Length;
						Array.Resize(ref previous.Vertices, previous.Vertices.Length + current.First().Vertices.Length);
						Array.Copy(current.First().Vertices, 0, previous.Vertices, count, current.First().Vertices.Length);
						current = current.Skip(1).ToArray();
					}
				}

				if (current.Length != 0)
				{
					joined.Add(current);
					previous = current.Last();
				}
			}

			return joined.ToArray();
		}

		// Approximate sections of a long segments to fit the actual geometry and reduce projection error
		Point3D[][] ApproxPass(ContourSolver engine, Slice segment, Stopwatch stopwatch)
		{
			engine.SetSlice(segment); // Send segment to engine				

			//Exec
			stopwatch.Start();
			engine.Compute();
			stopwatch.Stop();
			stopwatch.Reset();

			stopwatch.Start();
			var newPasses = BuildPathsFromPasses(engine);
			stopwatch.Stop();

			var filtered = Filter(newPasses);

			if (AxialStockToLeave != 0)
				Machining3D.TranslateZ(filtered, AxialStockToLeave, zRange);

			return filtered;
		}

		/// <summary>
		/// Runs the parallel preprocessing only when the geometry is not yet ready, and shows an
		/// animation while it runs.
		/// </summary>
		private void HandleGeometryParallel(BackgroundWorker worker)
		{
			if (!geometry.IsReadyParallel)
			{
				StartContinuousAnimation(PreparingGeometryText, worker);
				geometry.PreProcessParallel();
				StopContinuousAnimation(worker);
			}
		}

		/// <summary>
		/// Orients one pass the same way DoWork does, using index for the Mixed parity. The points
		/// are copied first, so only the order of the passes array is changed, not the point
		/// arrays.
		/// </summary>
		private ToolpathBase[] ToMillingPaths(Point3D[][] passes, int index)
		{
			ToolpathBase[] result = new ToolpathBase[passes.Length];

			switch (CutDirectionMode)
			{
				case cutDirectionType.Conventional:
					Array.Reverse(passes);
					break;

				case cutDirectionType.Mixed:
					if (index % 2 == 0)
						Array.Reverse(passes);
					break;
			}

			for (int i = 0; i < passes.Length; i++)
			{
				Point3D[] points = new Point3D[passes[i].Length];
				Array.Copy(passes[i], points, passes[i].Length);

				switch (CutDirectionMode)
				{
					case cutDirectionType.Conventional:
						Array.Reverse(points);
						break;

					case cutDirectionType.Mixed:
						if (index % 2 == 0)
							Array.Reverse(points);
						break;
				}

				result[i] = new ClosedPointChain(points, false);
			}

			return result;
		}

		/// <summary>
		/// Turns each solver contour into point arrays, refining it until the shape is within
		/// tolerance. An empty contour ends the call with an empty result, dropping contours
		/// already collected. A single-point contour ends it with just that point.
		/// </summary>
		private Point3D[][] BuildPathsFromPasses(ContourSolver engine)
		{
			List<Point3D[]> paths = new List<Point3D[]>();

			foreach (List<TrackedPoint> points in engine.GetContours())
			{
				if (points.Count == 0)
					return new Point3D[0][];

				List<List<TrackedPoint>> groups = new List<List<TrackedPoint>>();

				if (points.Count < 2)
					return ToPointArrays(points, groups);

				// Extends the contour on both sides to evaluate the first and last points
				Point3D before = ExtendBeyond(points[1], points[0]);
				points.Insert(0, new TrackedPoint(before.X, before.Y, before.Z));
				int count = points.Count;
				Point3D after = ExtendBeyond(points[count - 2], points[count - 1]);
				points.Add(new TrackedPoint(after.X, after.Y, after.Z));

				IComparer<TrackedPoint> comparer = new ContourPointComparer(new TrackedPoint(points[0]));
				int sharpCorners;
				double deviation;

				// Each round adds segment midpoints where the curve deviates or turns sharply and
				// projects them. It then re-sorts the list with the comparer and repeats until the
				// deviation is within tolerance and no sharp corner is left.
				do
				{
					sharpCorners = 0;
					List<TrackedPoint> added = new List<TrackedPoint>();
					AddRefinementPoints(points, added, ref sharpCorners);
					engine.ProjectPoints(added);
					points.AddRange(added);
					points.Sort(comparer);
					deviation = MaxDeviation(points);
				} while (deviation > tolerance || sharpCorners > 0);

				List<TrackedPoint> trimmed = points.Skip(1).ToList();
				List<TrackedPoint> inner = trimmed.Take(trimmed.Count - 1).ToList();
				paths.AddRange(ToPointArrays(inner, groups));
			}

			return paths.ToArray();
		}

		/// <summary>
		/// With 4 points (two real ones plus the helpers), it adds the midpoint of the single real
		/// segment. With 5, it adds the midpoints of both real segments. Longer lists use a sliding
		/// window of four points and CheckDeviation.
		/// </summary>
		private double AddRefinementPoints(List<TrackedPoint> points, List<TrackedPoint> added, ref int sharpCorners)
		{
			double deviation = 0;
			double z = Math.Max(geometry.BoxMin.Z, zRange.Low);

			if (points.Count == 4)
			{
				TrackedPoint p1 = points[1];
				TrackedPoint p2 = points[2];
				Segment3D segment = new Segment3D(p1.X, p1.Y, p1.Z, p2.X, p2.Y, p2.Z);
				added.Add(new TrackedPoint(segment.MidPoint.X, segment.MidPoint.Y, z));
			}
			else if (points.Count == 5)
			{
				TrackedPoint p1 = points[1];
				TrackedPoint p2 = points[2];
				TrackedPoint p3 = points[3];
				Segment3D first = new Segment3D(p1.X, p1.Y, p1.Z, p2.X, p2.Y, p2.Z);
				Segment3D second = new Segment3D(p2.X, p2.Y, p2.Z, p3.X, p3.Y, p3.Z);
				added.Add(new TrackedPoint(first.MidPoint.X, first.MidPoint.Y, z));
				added.Add(new TrackedPoint(second.MidPoint.X, second.MidPoint.Y, z));
			}
			else
			{
				for (int i = 0; i < points.Count - 3; i++)
				{
					TrackedPoint p0 = points[i];
					TrackedPoint p1 = points[i + 1];
					TrackedPoint p2 = points[i + 2];
					TrackedPoint p3 = points[i + 3];
					Segment3D previous = new Segment3D(p0.X, p0.Y, p0.Z, p1.X, p1.Y, p1.Z);
					Segment3D current = new Segment3D(p1.X, p1.Y, p1.Z, p2.X, p2.Y, p2.Z);
					Segment3D next = new Segment3D(p2.X, p2.Y, p2.Z, p3.X, p3.Y, p3.Z);
					CheckDeviation(previous, current, next, added, ref deviation, ref sharpCorners);
				}
			}

			return deviation;
		}

		/// <summary>
		/// Uses the same four-point window as the refinement but adds no points. Fewer than 4
		/// points give 0.
		/// </summary>
		private double MaxDeviation(IList<TrackedPoint> points)
		{
			double deviation = 0;

			for (int i = 0; i < points.Count - 3; i++)
			{
				TrackedPoint p0 = points[i];
				TrackedPoint p1 = points[i + 1];
				TrackedPoint p2 = points[i + 2];
				TrackedPoint p3 = points[i + 3];
				Segment3D previous = new Segment3D(p0.X, p0.Y, p0.Z, p1.X, p1.Y, p1.Z);
				Segment3D current = new Segment3D(p1.X, p1.Y, p1.Z, p2.X, p2.Y, p2.Z);
				Segment3D next = new Segment3D(p2.X, p2.Y, p2.Z, p3.X, p3.Y, p3.Z);
				CheckDeviation(previous, current, next, ref deviation);
			}

			return deviation;
		}

		/// <summary>
		/// Returns the points as one array, or, with ContactOnly, one array per run of consecutive
		/// points whose normal Style is not NONE. Example: styles F,F,NONE,F give runs {p0,p1} and
		/// {p3}.
		/// </summary>
		private Point3D[][] ToPointArrays(List<TrackedPoint> points, List<List<TrackedPoint>> groups)
		{
			groups.Add(points);

			// Keeps only the runs of points in contact with the geometry
			if (ContactOnly)
			{
				groups.Clear();
				List<TrackedPoint> run = new List<TrackedPoint>();

				for (int i = 0; i < points.Count; i++)
				{
					TrackedPoint point = points[i];

					if (point.normal.Style != TopologyKind.NONE)
						run.Add(point);
					else if (run.Count > 0)
					{
						groups.Add(run);
						run = new List<TrackedPoint>();
					}
				}

				if (run.Count > 0)
					groups.Add(run);
			}

			List<Point3D[]> result = new List<Point3D[]>(groups.Count);

			foreach (List<TrackedPoint> group in groups)
			{
				Point3D[] array = new Point3D[group.Count];

				for (int i = 0; i < group.Count; i++)
				{
					Coord3 coord = group[i];
					array[i] = new Point3D(coord.X, coord.Y, coord.Z);
				}

				result.Add(array);
			}

			return result.ToArray();
		}

		/// <summary>
		/// Returns a point one unit past 'to' along the XY direction from 'from', with the Z of
		/// 'to'. Example: from (0,0) to (3,4) gives (3.6,4.8).
		/// </summary>
		private static Point3D ExtendBeyond(TrackedPoint from, TrackedPoint to)
		{
			Point3D start = new Point3D(from.X, from.Y, from.Z);
			Point3D end = new Point3D(to.X, to.Y, to.Z);
			Vector2D direction = new Vector2D(start, end);
			direction.Normalize();
			Point3D result = end + new Vector3D(direction.X, direction.Y);
			result.Z = to.Z;
			return result;
		}

		/// <summary>
		/// Segments shorter than tolerance in XY are ignored. A segment counts only when it turns
		/// by more than ANG_THRESHOLD against both neighbours. It then gets its midpoint added at
		/// zRange.Low if its deviation exceeds tolerance or the neighbour directions differ by more
		/// than 0.7 or coincide.
		/// </summary>
		private void CheckDeviation(Segment3D previous, Segment3D current, Segment3D next, List<TrackedPoint> added, ref double maxDeviation, ref int sharpCorners)
		{
			double dx = current.P1.X - current.P0.X;
			double dy = current.P1.Y - current.P0.Y;

			if (Math.Sqrt(dx * dx + dy * dy) < tolerance)
				return;

			Vector3D previousDir = (Vector3D)previous;
			Vector3D currentDir = (Vector3D)current;
			Vector3D nextDir = (Vector3D)next;
			previousDir.Normalize();
			currentDir.Normalize();
			nextDir.Normalize();

			double angleBefore = Vector3D.AngleBetween(previousDir, currentDir);
			double angleAfter = Vector3D.AngleBetween(currentDir, nextDir);

			if (angleBefore > ANG_THRESHOLD && angleAfter > ANG_THRESHOLD)
			{
				double parameter;
				double deviation = Utility.GetDeviation(current.P0, previousDir, current.P1, nextDir, out parameter);

				if (deviation > maxDeviation)
					maxDeviation = deviation;

				bool sharp = Vector3D.AngleBetween(previousDir, nextDir) > 0.7 || Vector3D.AreCoincident(previousDir, nextDir);

				if (sharp)
					sharpCorners = sharpCorners + 1;

				if (deviation > tolerance || sharp)
					added.Add(new TrackedPoint(current.MidPoint.X, current.MidPoint.Y, zRange.Low));
			}
		}

		/// <summary>
		/// Applies the same tests as the overload above without adding points, so the loop's exit
		/// check matches its refinement check.
		/// </summary>
		private void CheckDeviation(Segment3D previous, Segment3D current, Segment3D next, ref double maxDeviation)
		{
			double dx = current.P1.X - current.P0.X;
			double dy = current.P1.Y - current.P0.Y;

			if (Math.Sqrt(dx * dx + dy * dy) < tolerance)
				return;

			Vector3D previousDir = (Vector3D)previous;
			Vector3D currentDir = (Vector3D)current;
			Vector3D nextDir = (Vector3D)next;
			previousDir.Normalize();
			currentDir.Normalize();
			nextDir.Normalize();

			double angleBefore = Vector3D.AngleBetween(previousDir, currentDir);
			double angleAfter = Vector3D.AngleBetween(currentDir, nextDir);

			if (angleBefore > ANG_THRESHOLD && angleAfter > ANG_THRESHOLD)
			{
				double parameter;
				double deviation = Utility.GetDeviation(current.P0, previousDir, current.P1, nextDir, out parameter);

				if (deviation > maxDeviation)
					maxDeviation = deviation;
			}
		}

		/// <summary>
		/// Example: zLow -5 with a box Z of 0..20 gives -5..22, because the top is raised by 10% of
		/// the box height.
		/// </summary>
		private static Interval BoxZRange(GeometryBase geometry, double zLow)
		{
			return new Interval(zLow, geometry.BoxMax.Z + geometry.BoxSize.Z * 0.1);
		}
	}
}
