/*
 * Collects static helpers used across the geometry and viewport code: mass and volume figures for
 * meshes and materials, clipping-plane state backups, curve-chain checks, DPI scaling of sizes and
 * fonts, string splitting and replacing, and screen-polygon tests on projected vertices. The
 * methods share no state except the static Environments bag, which ValidateEnvironments scans pair
 * by pair through CheckEnvironmentPair and CollectSharedItems to report resources held by more
 * than one environment by reference. The clipping-plane helpers work as a pair:
 * DisableClippingPlanesExcept or GetClippingPlanesActive returns a snapshot of the Active flags,
 * and SetClippingPlanesActive later writes that snapshot back and pushes it to the render context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using Point = System.Drawing.Point;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;

namespace devDept.Geometry
{
	public partial class UtilityEx : Utility
	{
		public UtilityEx()
		{
		}

        /// <summary>
        /// Registry scanned by ValidateEnvironments; a ConcurrentBag lets environments be added
        /// from several threads without a lock.
        /// </summary>
        internal static ConcurrentBag<Eyeshot.Environment> Environments = new ConcurrentBag<Eyeshot.Environment>();

        /// <summary>
        /// Thrown by ValidateProfileIntersection and ValidatePlanarProfileIntersection when a
        /// closed profile is required but the vertex list is not closed.
        /// </summary>
        private static string NotClosedProfileMessage = Translation.Language.CurveMustBePlanar;

        /// <summary>
        /// Message of the EyeshotException that ResizeBitmapHighQuality throws for any failure
        /// while scaling.
        /// </summary>
        private static string _setGraphics = "Error while resizing image.";

        private static bool IsLocked = false;

        private static int PendingCount = 0;

        private static int ActiveCount = 0;

        private static bool IsEnabled = true;

        /// <summary>
        /// Two selection items match only when they hold the very same entity object and their
        /// block-reference parent stacks compare equal, so one entity reached through two different
        /// block instances counts as two selections.
        /// </summary>
        internal static bool ContainsSelection(Tuple<Stack<BlockReference>, Entity> curSelItem, List<Tuple<Stack<BlockReference>, Entity>> selEntities)
        {
            foreach (Tuple<Stack<BlockReference>, Entity> selItem in selEntities)
            {
                if (object.ReferenceEquals(curSelItem.Item2, selItem.Item2) && SelectedItemBase.AreParentsEqual(curSelItem.Item1, selItem.Item1))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns volume times a density converted into the target units; conversion receives that
        /// converted density. The mass factor is divided by the cube of the linear factor because
        /// density is per unit volume, so a linear factor of 10 divides the density by 1000.
        /// </summary>
        internal static double ScaleByMaterialDensity(Material m, string linearUnitString, massUnitsType massUnits, linearUnitsType linearUnits, double volume, out double conversion)
		{
			double density, tmp;
			// With no material the density is 1 in kilograms per cubic meter, so the result is the
			// volume scaled only by unit conversion.
			if (m == null)
			{
				density = 1.0;
				conversion = density * Utility.GetMassUnitsConversionFactor(massUnitsType.Kilograms, massUnits);
				tmp = Utility.GetLinearUnitsConversionFactor(linearUnitsType.Meters, linearUnits);
				conversion = conversion / (tmp * tmp * tmp);
				return volume * conversion;
			}
			density = m.Density;
			conversion = density * Utility.GetMassUnitsConversionFactor(m.MassUnits, massUnits);
			tmp = Utility.GetLinearUnitsConversionFactor(m.LinearUnits, linearUnits);
			conversion = conversion / (tmp * tmp * tmp);
			return volume * conversion;
		}

		/// <summary>
		/// All meshes are accumulated into one VolumeProperties, so the returned volume and
		/// centroid belong to the combined set, not to any single mesh.
		/// </summary>
		internal static double ComputeMeshVolume(Eyeshot.Entities.Mesh[] msArrayA, out Point3D centroid)
		{
			VolumeProperties vp = new VolumeProperties();
			foreach(Eyeshot.Entities.Mesh m in msArrayA)
				vp.Add(m.Vertices, m.Triangles);

			centroid = vp.Centroid; 
			return vp.Volume;
		}

		/// <summary>
		/// Like ComputeMeshVolume, but sums surface area over all meshes and returns the centroid
		/// of the combined surface.
		/// </summary>
		internal static double ComputeMeshArea(Eyeshot.Entities.Mesh[] msArrayA, out Point3D centroid)
		{
			AreaProperties ap = new AreaProperties();
			foreach(Eyeshot.Entities.Mesh m in msArrayA)
				ap.Add(m.Vertices, m.Triangles);

			centroid = ap.Centroid;
			return ap.Area;
		}

		/// <summary>
		/// It changes the active state of each clipping plane locally. It doesn't require impact the main rendercontext processes since it's just used for rendering purposes
		/// </summary>
		/// <param name="clippingPlanes"></param>
		/// <param name="rc"></param>
		/// <param name="status"></param>
		internal static void SetClippingPlanesActive(ClippingPlaneBase[] clippingPlanes, RenderContextBase rc, bool[] status)
		{
			// status must have at least as many entries as clippingPlanes; it is usually the array
			// returned by DisableClippingPlanesExcept or GetClippingPlanesActive.
			for (int i = 0; i < clippingPlanes.Length; i++)
				clippingPlanes[i].Active = status[i];

			// The flags alone do not change rendering; the render context must be told to apply
			// the new visibility.
			rc.ProcessClippingPlanesVisibility(clippingPlanes, false);
		}

		/// <summary>
		/// Returns the status of the clipping plane and at the same time deactivates all except one wich is passed in the index parameter - used by Ambient Occlusion and "Wire S&S" render mode
		/// </summary>
		internal static bool[] DisableClippingPlanesExcept(ClippingPlaneBase[] clippingPlanes, RenderContextBase rc, int index)
		{
			// The snapshot is taken before any flag changes so the caller can restore the exact
			// prior state with SetClippingPlanesActive.
			bool[] backup = new bool[clippingPlanes.Length];

			for (int i = 0; i < clippingPlanes.Length; i++)
			{
				backup[i] = clippingPlanes[i].Active;

				// An index outside the array, such as -1, leaves no plane active.
				if (i != index)
					clippingPlanes[i].Active = false;
			}

			rc.ProcessClippingPlanesVisibility(clippingPlanes, false);
			return backup;
		}

		/// <summary>
		/// Returns the largest distance between the end of one curve and the start of the next,
		/// including the last-to-first gap when closed is true. Example: one curve ending at
		/// (0,0,0) followed by one starting at (3,4,0) gives a squared gap of 25 and a result of 5.
		/// </summary>
		public static double GetMaxGap(IList<ICurve> sorted, bool closed)
		{
			// A single curve has no joint to measure, so the result is 0 even when closed is true.
			if (sorted.Count == 1)
				return 0;

			// Squared distances are compared and only the largest one is square-rooted, which
			// avoids a square root per joint.
			double maxGap = double.MinValue;
			double gap;

			if (closed)
			{
				ICurve curve1 = sorted.Last();
				ICurve curve2 = sorted.First();
				// For a closed chain the closing joint runs from the last curve's end to the first
				// curve's start.
				gap = Point3D.DistanceSquared(curve2.StartPoint, curve1.EndPoint);
				if (gap > maxGap)
					maxGap = gap;
			}

			for (int i = 0; i < sorted.Count - 1; i++)
			{
				ICurve curve1 = sorted[i];
				ICurve curve2 = sorted[i + 1];
				gap = Point3D.DistanceSquared(curve1.EndPoint, curve2.StartPoint);
				if (gap > maxGap)
					maxGap = gap;
			}

			// The root is taken once, on the squared maximum, which gives the same maximum as
			// comparing real distances.
			return Math.Sqrt(maxGap);
		}

		/// <summary>
		/// Returns the status of the clipping
		/// </summary>
		internal static bool[] GetClippingPlanesActive(ClippingPlaneBase[] clippingPlanes, RenderContextBase rc)
		{
			bool[] backup = new bool[clippingPlanes.Length];

			for (int i = 0; i < clippingPlanes.Length; i++)
				backup[i] = clippingPlanes[i].Active;

			return backup;
		}

        /// <summary>
        /// If the passed curveList contains more than one member this method returns a new CompositeCurve otherwise it returns the same curveList first item. If list is empty it returns null.
        /// </summary>
        public static ICurve SmartAdd(IList<ICurve> curveList, bool sortAndOrient = false)
        {
            if (curveList.Count == 0)
                return null;

            // sortAndOrient only matters when a CompositeCurve is built; a single curve is
            // returned as is, not wrapped.
            if (curveList.Count > 1)
                return new CompositeCurve(curveList, sortAndOrient);

            return curveList[0];
        }

        /// <summary>
        /// Returns true only for chains of more than two curves holding at least one Circle where
        /// two tangent reversals (an end tangent opposite the next start tangent) happen at the
        /// same point. The wrap-around joint from the last curve to the first is checked first, so
        /// it can supply the reference point.
        /// </summary>
        internal static bool IsClosedCurveChain(IList<ICurve> curveArray)
        {
            int n = curveArray.Count;

            // A single curve is never treated as a closed chain here.
            if (n == 1)
                return false;

            //checks if there is at least a circle. Note that checking a circle is enough to determine a toggle curve (if and only if the curve is not a single midpoint circle).
            int numberOfClosedOrCircle = 0;
            foreach (ICurve curve in curveArray)
                if (curve is Circle)
                    numberOfClosedOrCircle++;

            int baCount = 0;
            Point3D referencePos = null;

            // Without a circle, or with two or fewer curves, the reversal search is skipped and
            // the method returns false.
            if (numberOfClosedOrCircle > 0 && n > 2)
            {
                // AreOpposite compares the direction arriving at a joint with the direction
                // leaving it; a reversal means the path turns back on itself there.
                if (Vector3D.AreOpposite(curveArray[n - 1].EndTangent, curveArray[0].StartTangent))
                {
                    baCount++;
                    referencePos = curveArray[n - 1].EndPoint;
                }

                for (int i = 0; i < n - 1; i++)
                {
                    ICurve curve1 = curveArray[i];
                    ICurve curve2 = curveArray[i + 1];

                    if (Vector3D.AreOpposite(curve1.EndTangent, curve2.StartTangent))
                    {
                        baCount++;
                        Point3D currentPos = curve1.EndPoint;

                        // Only the second reversal is tested against the stored point; later
                        // reversals just move the reference and cannot return true. The point test
                        // uses the == operator that Point3D defines.
                        if (baCount == 2 && currentPos == referencePos)
                            return true;

                        referencePos = currentPos;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Groups the flat array three floats at a time into points, so (x0,y0,z0,x1,y1,z1) becomes
        /// two points; the length is expected to be a multiple of three.
        /// </summary>
        internal static void ToPoint3DArray(float[] floatArray, out Point3D[] pointArray)
        {
            // Integer division sets the point count; for length 9 the array holds 3 points.
            pointArray = new Point3D[floatArray.Length / 3];
            int k = 0;
            for (int i = 0; i < floatArray.Length; )
                pointArray[k++] = new Point3D(floatArray[i++], floatArray[i++], floatArray[i++]);
        }

        /// <summary>
        /// The box gets the extents of the Size3D built from the two points, is created from the
        /// origin, and is then moved so that corner sits on pt1.
        /// </summary>
        internal static Eyeshot.Entities.Mesh CreateBoxBetweenPoints(Point3D pt1, Point3D pt2)
        {
            Size3D bBox = new Size3D(pt1, pt2);
            Eyeshot.Entities.Mesh box = Eyeshot.Entities.Mesh.CreateBox(bBox.X, bBox.Y, bBox.Z);
            box.Translate(pt1.X, pt1.Y, pt1.Z);
            return box;
        }
        
        /// <summary>
        /// Checks if resources used by different Environment objects are, improperly, shared instead of cloned.
        /// </summary>
        /// <param name="log">String containing link to error details on the specific Environment</param>
        /// <param name="sharedItems">Dictionary containing the shared resources</param>
        /// <returns>
        /// True if no resources are shared.
        /// </returns>
        public static bool CheckDataIntegrity(out string log, out Dictionary<
            //Resource type like Material, Layer, Block, etc.
            string,
            Dictionary<
                //The specific shared resource
                object,
                //The list of the Environment InstanceIds that reference the shared resource
                HashSet<string>>>
            //the return value
            sharedItems)
        {
            return ValidateEnvironments(out log, out sharedItems);
        }

        /// <summary>
        /// Compares every registered environment with every later one, so each unordered pair is
        /// checked once; with three environments the pairs are (0,1), (0,2) and (1,2). log gets a
        /// text summary, sharedItems maps each resource category to the shared objects and the
        /// InstanceIds that reference them, and the result is false when anything is shared.
        /// </summary>
        internal static bool ValidateEnvironments(out string log, out Dictionary<string, Dictionary<object, HashSet<string>>> sharedItems)
        {
            log = string.Empty;
            sharedItems = new Dictionary<string, Dictionary<object, HashSet<string>>>();

            // With fewer than two environments nothing can be shared, so the empty log and empty
            // dictionary are returned as success.
            if (Environments.Count < 2)
                return true;

            StringBuilder sb = new StringBuilder();

            bool result = true;

            //Compare Environments to find shared resources.
            for (int i = 0; i < Environments.Count - 1; i++)
            {
                Eyeshot.Environment currEnv = Environments.ElementAt(i);

                for (int j = i + 1; j < Environments.Count; j++)
                {
                    Eyeshot.Environment envToCompare = Environments.ElementAt(j);

                    // The &= keeps result false once any pair reports sharing, while still
                    // scanning the remaining pairs so the dictionary is complete.
                    result &= CheckEnvironmentPair(currEnv, envToCompare, sharedItems);
                }
            }

            //Filter out dictionary sharedItems so it only contains entries with actual shared data.
            sharedItems = sharedItems
                .Where(p => p.Value.Count > 0)
                .ToDictionary(q => q.Key, q => q.Value);

            //Summarize shared resources and generate log string
            foreach (KeyValuePair<string, Dictionary<object, HashSet<string>>> item in sharedItems)
            {
                string itemType;
                object obj;
                string key = item.Key;

                sb.AppendLine(key);
                sb.AppendLine("--------------------");

                //List shared resources
                foreach (KeyValuePair<object, HashSet<string>> shared in item.Value)
                {
                    // Category keys are those passed by CheckEnvironmentPair; the switch casts
                    // each shared object to the type of its category to print its Name, and "?" is
                    // only a placeholder overwritten in every branch.
                    itemType = "?"; obj = shared.Key;
                    
                    switch (key)
                    {
                        case ("Layers"): itemType = ((Layer)obj).Name; break;
                        case ("Blocks"): itemType = ((Block)obj).Name; break;
                        case ("Materials"): itemType = ((Material)obj).Name; break;
                        case ("TextStyles"): itemType = ((TextStyle)obj).Name; break;
                        case ("LineTypes"): itemType = ((LinePattern)obj).Name; break;
                        default:
                            {
                                // The "Entities" category lands here: entities are printed by type
                                // name, plus ToString for block references and regions.
                                itemType = obj.GetType().Name ?? string.Empty;

                                if (obj is BlockReference || obj is Eyeshot.Entities.Region)
                                    itemType += " " + obj.ToString();
                            }
                            break;
                    }

                    // Each line reads as the item label followed by the InstanceIds that share it,
                    // joined with " - ".
                    sb.AppendLine(itemType + " " + string.Join(" - ", shared.Value));
                }

                sb.AppendLine();
            }

            log = sb.ToString();

            return result;
        }

        /// <summary>
        /// Reports resources held by reference in both environments and entities held by more than
        /// one block across the two. Returns true when nothing is shared; the findings are merged
        /// into sharedItems.
        /// </summary>
        private static bool CheckEnvironmentPair(Eyeshot.Environment env1, Eyeshot.Environment env2, Dictionary<string, Dictionary<object, HashSet<string>>> sharedItems)
        {
            bool returnValue = true;

            Eyeshot.Environment env;
            Eyeshot.Environment toCompareWith;

            // The environment with more blocks becomes env; since the compare-to-compare block
            // pass runs inside the loop over env's blocks, this ensures that pass runs whenever
            // toCompareWith has any blocks.
            if (env1.Blocks.Count >= env2.Blocks.Count)
            {
                env = env1;
                toCompareWith = env2;
            }
            else
            {
                env = env2;
                toCompareWith = env1;
            }

            string currId = env.InstanceId;
            BlockKeyedCollection currBlocks = env.Blocks;

            string compareId = toCompareWith.InstanceId;
            BlockKeyedCollection compareBlocks = toCompareWith.Blocks;
            
            // Each table is compared by object reference; an entry with the same name but a
            // separate instance is not reported.
            returnValue &= CollectSharedItems(sharedItems, "Layers", env.Layers, toCompareWith.Layers, currId, compareId);
            returnValue &= CollectSharedItems(sharedItems, "Blocks", env.Blocks, toCompareWith.Blocks, currId, compareId);
            returnValue &= CollectSharedItems(sharedItems, "Materials", env.Materials, toCompareWith.Materials, currId, compareId);
            returnValue &= CollectSharedItems(sharedItems, "TextStyles", env.TextStyles, toCompareWith.TextStyles, currId, compareId);
            returnValue &= CollectSharedItems(sharedItems, "LineTypes", env.LineTypes, toCompareWith.LineTypes, currId, compareId);

            // For each block of env, its entities are compared with every later block of env and
            // with every block of toCompareWith.
            for (int i = 0; i < currBlocks.Count; i++)
            {
                Block block1 = currBlocks[i];

                for(int j = i + 1; j < currBlocks.Count; j++)
                {
                    Block block2 = currBlocks[j];
                    // Both ids are currId, so sharing inside one environment is recorded under
                    // that single InstanceId.
                    returnValue &= CollectSharedItems(sharedItems, "Entities", block1.Entities, block2.Entities, currId, currId);
                }

                for (int j = 0; j < compareBlocks.Count; j++)
                {
                    Block block2 = compareBlocks[j];
                    returnValue &= CollectSharedItems(sharedItems, "Entities", block1.Entities, block2.Entities, currId, compareId);

                    // This pass repeats for every block of env; the HashSet keeps the recorded ids
                    // unique, so the repeats add no duplicates.
                    for (int k = j + 1; k < compareBlocks.Count; k++)
                    {
                        Block block3 = compareBlocks[k];
                        returnValue &= CollectSharedItems(sharedItems, "Entities", block2.Entities, block3.Entities, compareId, compareId);
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Checks every pair of items from the two sequences by reference, an n by m scan, and
        /// records each shared item with both ids under resourceType. The category entry is created
        /// even when nothing matches, which is why ValidateEnvironments later drops empty
        /// categories.
        /// </summary>
        private static bool CollectSharedItems<T>(
            Dictionary<string, Dictionary<object, HashSet<string>>> dict,
            string resourceType,
            IEnumerable<T> env1Resource, 
            IEnumerable<T> env2Resource, 
            string env1Id,
            string env2Id)
        {
            bool returnValue = true;

            Dictionary<object, HashSet<string>> resDict;

            if (!dict.TryGetValue(resourceType, out resDict))
            {
                resDict = new Dictionary<object, HashSet<string>>();
                dict.Add(resourceType, resDict);
            }

            foreach (T tEnv1 in env1Resource)
            {
                foreach (T tEnv2 in env2Resource)
                {
                    // Reference identity, not value equality, is the test, so two equal but
                    // separate objects are not reported.
                    if (object.ReferenceEquals(tEnv1, tEnv2))
                    {
                        HashSet<string> instanceIds;

                        if(!resDict.TryGetValue(tEnv1, out instanceIds))
                        {
                            instanceIds = new HashSet<string>();
                            resDict.Add(tEnv1, instanceIds);
                        }

                        instanceIds.Add(env1Id);
                        instanceIds.Add(env2Id);
                        // Any single match makes the whole comparison fail, while scanning
                        // continues to record the rest.
                        returnValue = false;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Adds pt and returns true unless a stored point lies within tolerance times 1e-6 of it.
        /// Example: with tolerance 0.01 a point 1e-9 away from a stored point is rejected and 1e-7
        /// away is accepted.
        /// </summary>
        internal static bool AddPointIfDistinct(Point3D pt, List<Point3D> ptList, double tolerance)
        {
            if (ptList.Count == 0)
            {
                ptList.Add(pt);
                return true;
            }

            foreach (Point3D ptOne in ptList)
            {
                // Dividing by tolerance makes the cut-off relative: distance / tolerance < 1e-6
                // means distance < tolerance * 1e-6 for a positive tolerance.
                if (Point3D.Distance(ptOne, pt) / tolerance < 1e-006)
                        return false;           
            }

            ptList.Add(pt);
            return true;
        }

        /// <summary>
        /// True when the difference is below tolerance * 1e-3 for a positive tolerance; with
        /// tolerance 1, values 2.0 and 2.0005 compare equal and 2.0 and 2.002 do not. The next
        /// three methods apply the same test with 1e-4, 1e-5 and 1e-6.
        /// </summary>
        internal static bool IsEqualWithin1e3(double x, double y, double tolerance)
        {
            return Math.Abs(y - x) / tolerance < 1e-03;
        }

        internal static bool IsEqualWithin1e4(double x, double y, double tolerance)
        {
            return Math.Abs(y - x) / tolerance < 1e-04;
        }

        internal static bool IsEqualWithin1e5(double x, double y, double tolerance)
        {
            return Math.Abs(y - x) / tolerance < 1e-05;
        }

        internal static bool IsEqualWithin1e6(double x, double y, double tolerance)
        {
            return Math.Abs(y - x) / tolerance < 1e-06;
        }

        internal static bool IsPointOnSegment(Point3D pt, Segment3D seg)
        {
            // The segment's closest parameter is turned back into a point and its distance to pt
            // compared with a fixed 1e-9, so this is an absolute tolerance independent of model
            // scale.
            return Math.Abs(pt.DistanceTo(seg.PointAt(seg.ClosestPointTo(pt)))) < 1e-9;
        }

        private static bool IsProjectedPointOnSegment(Plane pl, Point2D pt2d, Segment3D seg)
        {
            // The 2D point is lifted onto the plane's 3D space before the segment test.
            return IsPointOnSegment(pl.PointAt(pt2d), seg);
        }

        internal static bool IsPointInScreenPolygon(RenderContextBase rc3P, Point3D pt, IList<Point2D> cameraSP, double[] viewportProj, int[] viewport)
        {
            return IsCoordinatesInScreenPolygon(rc3P, pt.X, pt.Y, pt.Z, cameraSP, viewportProj, viewport);
        }

        internal static bool IsCoordinatesInScreenPolygon(RenderContextBase rc3P, double x, double y, double z, IList<Point2D> cameraSP, double[] viewportProj, int[] viewport)
        {
            double sx, sy, sz;
            // The point is projected to screen coordinates with the supplied projection and
            // viewport; the depth output sz is not used.
            Camera.ProjectMultiThreadSafe(rc3P, viewportProj, viewport, x, y, z, out sx, out sy, out sz);
            return Utility.PointInPolygon(new Point2D(sx, sy), cameraSP);
        }

        internal static bool IsCurveClockwiseOnPlane(Plane cameraPlane, ICurve curve)
        {
            // The camera plane is rotated onto XY so the orientation test can work on the
            // transformed vertices as 2D points.
            Plane frontPlane = Plane.XY;
            Transformation toFrontPlane = new Transformation();
            toFrontPlane.Rotation(cameraPlane, frontPlane);
            return IsCurveClockwiseTransformed(toFrontPlane, curve);
        }

        /// <summary>
        /// Retrieves the number of physical cpu cores as well as the array of indexes partitioning the input length value to be assigned to each thread
        /// </summary>
        /// <param name="len">Integer value to be partitioned for parallel execution, in order to align the threads assignation to aligned vectors</param>
        /// <param name="startIndex">Output array containing the start indices for each thread</param>
        /// <param name="endIndex">Output array containing the excluded end indices for each thread</param>
        /// <returns>Int value representing the number of available cpu cores</returns>
        public static int GetCpuCount(int len, out int[] startIndex, out int[] endIndex)
        {
            // Environment.ProcessorCount is the logical processor count; it is capped at len so no
            // thread gets an empty range.
            int cpuCount = System.Environment.ProcessorCount;

            if (cpuCount > len)
                cpuCount = len;

            // Each thread gets len / cpuCount items and the remainder goes to the last one.
            // Example: 4 processors and len 10 give partLen 2 and partRes 2, so ranges are [0,2),
            // [2,4), [4,6) and [6,10).
            int partLen = len / cpuCount;
            int partRes = len % cpuCount;

            startIndex = new int[cpuCount];
            endIndex = new int[cpuCount];
            for (int i = 0; i < cpuCount; i++)
            {
                startIndex[i] = partLen * i;
                endIndex[i] = partLen * (i + 1);
                if (i == cpuCount - 1 && partRes > 0)
                    endIndex[i] += partRes;
            }

            return cpuCount;
        }

        internal static IEnumerable<string> EnumerateRegexMatches(string s, string delimiterString, string delimiterChars, RegexOptions regexOptions)
        {
            // Splitting first on the literal delimiterString, then on the regex delimiterChars,
            // yields pieces lazily. Example: "a;b c" with ";" and " " yields "a", "b", "c"; empty
            // pieces are kept by both splits.
            string[] strings = s.Split(new string[] { delimiterString }, StringSplitOptions.None);

            foreach (string c in strings)
            {
                string[] splitStrings = Regex.Split(c, delimiterChars, regexOptions);

                foreach (string sString in splitStrings)
                {
                    yield return sString;
                }
            }
        }

        /// <summary>
        /// Replaces every occurrence using the given StringComparison, so case-insensitive
        /// replacement is possible. Example: "aXbxc" with "x", "--" and OrdinalIgnoreCase gives
        /// "a--b--c".
        /// </summary>
        internal static string ReplaceAllOccurrences(string text, string searchText, string replaceText, StringComparison comparisonType)
        {
            StringBuilder sb = new StringBuilder();

            int previousIndex = 0;
            // Found matches are skipped past their full length before searching again, so a match
            // is never counted twice and replaced text is never searched.
            int index = text.IndexOf(searchText, comparisonType);

            while (index != -1)
            {
                // Append all of the unchanged text up to the found index
                sb.Append(text, previousIndex, index - previousIndex);

                // Append the replacement text
                sb.Append(replaceText);

                index += searchText.Length;
                previousIndex = index;

                // Find the next occurrence
                index = text.IndexOf(searchText, index, comparisonType);
            }

            // Append any remaining text
            sb.Append(text, previousIndex, text.Length - previousIndex);           

            return sb.ToString();
        }

        #region Device independent code, avoid in new implementation

        /// <summary>
        /// The graphics scale factors returned by Utility.GetScalingLevel() are usually required
        /// to scale objects (icons, fonts, controls) from the native size to take PPI monitor
        /// settings into account.
        /// Any per-pixel decision made based on arbitrary icon.Width/Height, or Font.Height, etc. will
        /// eventually fail on some PPI settings different from the default. This code helps scaling
        /// the image accordingly.
        /// </summary>
        internal static Bitmap ResizeBitmapHighQuality(Bitmap img, Size size)
        {
            try
            {
                // The new bitmap keeps the source pixel format and belongs to the caller; the
                // source bitmap is left untouched.
                Bitmap scaledImg = new Bitmap(size.Width, size.Height, img.PixelFormat);

                // Graphics.FromImage throws for indexed pixel formats; such failures also end in
                // the EyeshotException below.
                using (System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(scaledImg))
                {
                    graph.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    graph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

                    // Drawing into the full target rectangle stretches the image to the requested
                    // size without keeping its aspect ratio.
                    graph.DrawImage(img, 0, 0, size.Width, size.Height);
                }

                return scaledImg;
            }
            catch
            { 
                // Any exception is replaced by an EyeshotException carrying _setGraphics, so
                // callers see one error type.
                throw new EyeshotException(_setGraphics); 
            }
        }

        /// <summary>
        /// Same computation as ScaleByMaterialDensity: density receives the material density
        /// converted to the target mass and length units (dividing by the cube of the linear
        /// factor), and the return value is volume times that density.
        /// </summary>
        internal static double ComputeMass(Material material, String documentUnit, massUnitsType massUnits, linearUnitsType linearUnits, double volume, out double density)
        {
            double num;
            // A null material means a density of 1 in kilograms per cubic meter.
            if (material == null)
            {
                num = 1;
                density = num * Utility.GetMassUnitsConversionFactor(massUnitsType.Kilograms, massUnits);
                double linearUnitsConversionFactor = Utility.GetLinearUnitsConversionFactor(linearUnitsType.Meters, linearUnits);
                density = density / (linearUnitsConversionFactor * linearUnitsConversionFactor * linearUnitsConversionFactor);
                return volume * density;
            }
            num = material.Density;
            density = num * Utility.GetMassUnitsConversionFactor(material.MassUnits, massUnits);
            double linearUnitsConversionFactor1 = Utility.GetLinearUnitsConversionFactor(material.LinearUnits, linearUnits);
            density = density / (linearUnitsConversionFactor1 * linearUnitsConversionFactor1 * linearUnitsConversionFactor1);
            return volume * density;
        }

        /// <summary>
        /// Decodes bytes written by <see cref="ConvertImageToBytes"/> into a new bitmap the caller disposes.
        /// </summary>
        internal static Bitmap ConvertBytesToImage(byte[] bytes)
        {
            // The image is copied into a new Bitmap because a GDI+ image read from a stream needs
            // that stream for its lifetime; the copy stays valid after the stream is disposed.
            using (var stream = new System.IO.MemoryStream(bytes))
            using (var image = Image.FromStream(stream))
                return new Bitmap(image);
        }

        /// <summary>
        /// Scales the vector size by the current monitor DPI settings.
        /// </summary>
        internal static Size ScaleSize(Size size)
        {
            // Scaling factors are queried on every call and results are truncated by the int cast:
            // 16 at 1.5 gives 24, and 15 at 1.25 gives 18.
            SizeF scaleFactors = Utility.GetScalingLevel();

            return new Size((int)(size.Width * scaleFactors.Width), (int)(size.Height * scaleFactors.Height));
        }

        internal static Point ScalePoint(Point point)
        {
            SizeF scaleFactors = Utility.GetScalingLevel();

            return new Point((int)(point.X * scaleFactors.Width), (int)(point.Y * scaleFactors.Height));
        }

        internal static int ScaleInt(int value)
        {
            SizeF scaleFactors = Utility.GetScalingLevel();

            // Only the width factor is used for scalar values; ScaleFloat below does the same
            // without truncation.
            return (int)(value * scaleFactors.Width);
        }

        internal static float ScaleFloat(float value)
        {
            SizeF scaleFactors = Utility.GetScalingLevel();

            return value * scaleFactors.Width;
        }

        /// <summary>
        /// Returns a new font with the size scaled by the current width factor and the same family,
        /// style and unit, or null for null input.
        /// </summary>
        internal static Font ScaleFont(Font font, bool dispose)
        {
            Font returnValue = null;

            if (font != null)
            {
                var fontFamily = font.FontFamily.Name;
                var size = ScaleFloat(font.Size);
                var style = font.Style;
                var unit = font.Unit;

                returnValue = new Font(fontFamily, size, style, unit);

                // The old font is released only on request, so callers that still use it must pass
                // false.
                if (dispose)
                    font.Dispose();
            }

            return returnValue;
        }

        /// <summary>
        /// These overloads take the factor from the caller instead of querying the display, and
        /// truncate the same way as ScaleSize.
        /// </summary>
        internal static Size ScaleForDpi(Size s, SizeF factor)
        {
            return new Size((int)(s.Width * factor.Width), (int)(s.Height * factor.Height));
        }

        internal static Point ScaleForDpi(Point p, SizeF factor)
        {
            return new Point((int)(p.X * factor.Width), (int)(p.Y * factor.Height));
        }

        internal static int ScaleForDpi(int i, SizeF factor)
        {
            return (int)(i * factor.Width);
        }

        internal static float ScaleForDpi(float f, SizeF factor)
        {
            return f * factor.Width;
        }

        /// <summary>
        /// Returns a new font of the same family, style and unit scaled by the width factor, or
        /// null for null input. The old font is disposed only when disposeOld is set.
        /// </summary>
        internal static Font ScaleFontForDpi(Font f, bool disposeOld, SizeF factor)
        {
            Font font = null;
            if (f != null)
            {
                font = new Font(f.FontFamily.Name, ScaleForDpi(f.Size, factor), f.Style, f.Unit);
                if (disposeOld)
                    f.Dispose();
            }
            return font;
        }

        /// <summary>
        /// Builds a GDI+ font from WPF font settings, its size multiplied by scalingRatio.
        /// </summary>
        public static Font GetFont(System.Windows.Media.FontFamily fontFamily, System.Windows.FontStyle fontStyle, System.Windows.FontWeight fontWeight, double fontSize, float scalingRatio = 1f)
        {
            // WPF sizes are in device-independent pixels of 1/96 inch while GDI+ uses points of
            // 1/72 inch; 16 DIP at ratio 1 becomes 12 points.
            float sizeInPoints = Convert.ToSingle(fontSize * scalingRatio * 72 / 96);

            // A null family falls back to the system caption font family.
            if (fontFamily == null)
                fontFamily = System.Windows.SystemFonts.CaptionFontFamily;

            // The first entry of the family's name table supplies the GDI+ family name.
            string englishString = fontFamily.FamilyNames.FirstOrDefault().Value;

            // translate fontStyle to GDI+ styles
            System.Drawing.FontStyle styles = System.Drawing.FontStyle.Regular;
            // GDI+ has no oblique style, so Oblique maps to Italic as well.
            if (fontStyle == System.Windows.FontStyles.Italic || fontStyle == System.Windows.FontStyles.Oblique)
            {
                styles = System.Drawing.FontStyle.Italic;
            }
            // ... and fontWeight
            if (fontWeight == System.Windows.FontWeights.Bold
                || fontWeight == System.Windows.FontWeights.Black
                || fontWeight == System.Windows.FontWeights.DemiBold
                || fontWeight == System.Windows.FontWeights.ExtraBlack
                || fontWeight == System.Windows.FontWeights.ExtraBold
                || fontWeight == System.Windows.FontWeights.Heavy
                || fontWeight == System.Windows.FontWeights.SemiBold
                || fontWeight == System.Windows.FontWeights.UltraBlack
                || fontWeight == System.Windows.FontWeights.UltraBold)
            {
                // Every weight in the list, from SemiBold upward, sets Bold; Medium and lighter
                // stay regular.
                styles = styles | System.Drawing.FontStyle.Bold;
            }
            // The size unit is left to the Font constructor default, which is points, matching the
            // conversion above.
            return new Font(englishString, sizeInPoints, styles);
        }

        #endregion

        #region Only one specific method about the whole shape should belongs on this class (used by Triangle)

        /// <summary>
        /// Applies view to each vertex to get 2D points and tests their winding, so the answer
        /// depends on the view direction.
        /// </summary>
        internal static bool IsCurveClockwiseTransformed(Transformation view, ICurve curve)
        {
            // Winding is only meaningful for a closed outline, so open curves throw.
            if (!curve.IsClosed)
                throw new EyeshotException("Curve must be closed. Currently only analyzes curves on a XY plane");

            // The curve must also be an Entity, since its Vertices supply the polygon points.
            Point3D[] pts = ((Entity)curve).Vertices;
            Point2D[] view2D = new Point2D[pts.Length];
            for (int i = 0; i < pts.Length; i++)
                view2D[i] = view * pts[i];

            return Utility.IsOrientedClockwise(view2D);
        }

        /// <summary>
        /// Utility method - Checks if a 3D polygon view is has clockwise orientation. Useful to determine polygon parameters/area sign.
        /// </summary>
        /// <param name="polygon3D">Array of Point3D defining the curve or polygon vertices.</param>
        /// <param name="p">Plane parallel to XY global to project the polyline on. 
        /// Vertices of the curve have to all lay on the same plane.</param>
        /// <returns>False if orientation is counterclockwise or coplanar, true otherwise.</returns>
        internal static bool IsPointsClockwiseOnPlane(IList<Point3D> polygon3D, Plane p)
        {
            // Each vertex is projected onto p to 2D coordinates, and the winding is judged in the
            // plane's own axes.
            Point2D[] polygon2D = new Point2D[polygon3D.Count];
            for (int i = 0; i < polygon3D.Count; i++)
                polygon2D[i] = p.Project(polygon3D[i]);

            return Utility.IsOrientedClockwise(polygon2D);
        }

        #endregion

        #region New methods to be used by determineCrossSectionByLoop3P(...) and determineCrossSectionByLoop(...)

        /// <summary>
        /// Verifies if profiles "see through" the cutting plane
        /// </summary>
        public static bool AllVerticesInScreenPolygon(ScreenPolygonParams data, IList<Point3D> vertices, int count)
        {
            // A null or identity transformation skips the per-vertex multiplication; otherwise
            // each vertex is transformed before projection. Only the first count vertices are
            // checked, the first one outside returns false, and count 0 returns true.
            if (data.Transformation == null || data.Transformation.IsIdentity())
            {
                for (int j = 0; j < count; j++)
                {
                    if (!VertexInScreenPolygon(vertices[j], data.ScreenPolygon, data.Min, data.Max, data.ModelViewProj, data.ViewFrame))
                        return false;
                }
            }
            else
            {
                for (int j = 0; j < count; j++)
                {
                    if (!VertexInScreenPolygon(data.Transformation * vertices[j], data.ScreenPolygon, data.Min, data.Max, data.ModelViewProj, data.ViewFrame))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Projects the point to screen coordinates and accepts it only when it is strictly inside
        /// the min/max box and inside screenPolygon.
        /// </summary>
        public static bool VertexInScreenPolygon(Point3D pt, IList<Point2D> screenPolygon, Point2D min, Point2D max, double[] modelViewProj, int[] viewFrame)
        {
            double px, py;
            Camera.ProjectOnWCSMultiThreadSafe(modelViewProj, viewFrame, pt.X, pt.Y, pt.Z, out px, out py);

            // The cheap box test runs first and short-circuits the polygon test; points exactly on
            // the box edge count as outside.
            return px > min.X &&
                   px < max.X &&
                   py > min.Y &&
                   py < max.Y &&
                   Utility.PointInPolygon(new Point2D(px, py), screenPolygon);
        }

        /// <summary>
        /// Verifies if profiles "see through" the cutting plane (non-pickable version)
        /// </summary>
        internal static bool AllFloatPointsInScreenPolygon(int[] viewFrame, double[] modelViewProj, Transformation transformation, IList<Point2D> screenPolygon, Point2D min, Point2D max, float[] vA, int count)
        {
            // Same test as AllVerticesInScreenPolygon on a flat float array, where count is a
            // number of floats and each point takes three, so count 9 checks three points.
            if (transformation == null || transformation.IsIdentity())
            {
                int i;

                for (i = 0; i < count; i += 3)
                {
                    double px, py;
                    Camera.ProjectOnWCSMultiThreadSafe(modelViewProj, viewFrame, vA[i], vA[i + 1], vA[i + 2], out px, out py);

                    if (!(px > min.X && px < max.X && py > min.Y && py < max.Y && Utility.PointInPolygon(new Point2D(px, py), screenPolygon)))
                        return false;
                }
            }
            else
            {
                // The matrix is fetched once as floats and applied to each point with
                // ActOnLeftOne, avoiding a Point3D per vertex.
                float[,] rot = transformation.GetFloatMatrix();
                int i;

                for (i = 0; i < count; i += 3)
                {
                    float[] p = Transformation.ActOnLeftOne(vA[i], vA[i + 1], vA[i + 2], rot);

                    double px, py;
                    Camera.ProjectOnWCSMultiThreadSafe(modelViewProj, viewFrame, p[0], p[1], p[2], out px, out py);

                    if (!(px > min.X && px < max.X && py > min.Y && py < max.Y && Utility.PointInPolygon(new Point2D(px, py), screenPolygon)))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets the vertices of the first curve and of the subsequent curves.
        /// </summary>
        internal static void RegenerateCurveProfile(ICurve firstCurve, IList<ICurve> subsequentCurves, double t, out IList<Point3D> firstCurveVertices, out IList<IList<Point3D>> subsequentCurvesVertices, bool closedProfile)
        {
            // Returns the regenerated vertices of the outer curve and of each following curve with
            // tolerance t.
            RegenerateCurveAndHoles(firstCurve, subsequentCurves, t, out firstCurveVertices, out subsequentCurvesVertices);
        }

        /// <summary>
        /// Gets the vertices of the first curve and of the subsequent curves. Convenience method - prevents the cut if it see through the plane
        /// </summary>
        internal static void RegenerateProfileAndCheckClosed(ICurve firstCurve, IList<ICurve> subsequentCurves, Vector3D normal, Point3D origin, double t, out IList<Point3D> firstCurveVertices, out IList<IList<Point3D>> subsequentCurvesVertices, out bool prevent, bool closedProfile)
        {
            // Regenerates the vertices first, since the validation works on them; prevent then
            // receives the validation result.
            RegenerateCurveAndHoles(firstCurve, subsequentCurves, t, out firstCurveVertices, out subsequentCurvesVertices);
            prevent = ValidateProfileIntersection(firstCurveVertices, normal, origin, closedProfile);
        }

        /// <summary>
        /// Returns true when the profile has an edge lying on the segment from origin to origin +
        /// normal. When no such edge exists, closedProfile is true and the vertices are not closed,
        /// it throws NotClosedProfileMessage.
        /// </summary>
        internal static bool ValidateProfileIntersection(IList<Point3D> firstCurveVertices, Vector3D normal, Point3D origin, bool closedProfile)
        {
            bool retVal;

            retVal = HasProfileAlongSegment(firstCurveVertices, normal, origin);
            // The closed-profile check runs only when no edge lies on the segment.
            if (!retVal && closedProfile && !Utility.IsClosedProfile(firstCurveVertices))
                throw new EyeshotException(NotClosedProfileMessage);

            return retVal;
        }

        internal static bool ValidatePlanarProfileIntersection(Plane projPlane, IList<Point2D> firstCurveVertices, Vector3D normal, Point3D origin, bool closedProfile)
        {
            bool retVal;

            retVal = HasPlanarProfileAlongSegment(projPlane, normal, origin, firstCurveVertices);
            if (!retVal && closedProfile && !Utility.IsClosedProfile(firstCurveVertices))
                throw new EyeshotException(NotClosedProfileMessage);

            return retVal;
        }

        /// <summary>
        /// The segment is finite, from origin to origin + normal, so vertices beyond its end are
        /// not on it. Consecutive vertex pairs are tested first, then the closing edge from the
        /// first to the last vertex; at least one vertex is expected.
        /// </summary>
        internal static bool HasProfileAlongSegment(IList<Point3D> firstCurveVertices, Vector3D normal, Point3D origin)
        {
            Segment3D yAxis = new Segment3D(origin, origin + normal);
            for (int k = 0; k < firstCurveVertices.Count - 1; k++)
            {
                if (
                    IsPointOnSegment(firstCurveVertices[k], yAxis) &&
                    IsPointOnSegment(firstCurveVertices[k + 1], yAxis))
                {
                    return true;
                }
            }

            // This covers the closing edge of a closed profile, which has no consecutive pair in
            // the list.
            return IsPointOnSegment(firstCurveVertices[0], yAxis) &&
                    IsPointOnSegment(firstCurveVertices[firstCurveVertices.Count - 1], yAxis);


        }

        /// <summary>
        /// Projecting and checking curves in 3D or 2D spaces is slightly different...
        /// </summary>
        internal static bool HasPlanarProfileAlongSegment(Plane projPlane, Vector3D normal, Point3D origin, IList<Point2D> firstCurveVertices)
        {
            // Unlike HasProfileAlongSegment, only the first and last vertices are tested, after
            // lifting them from 2D onto projPlane.
            Segment3D yAxis = new Segment3D(origin, origin + normal);

            return IsProjectedPointOnSegment(projPlane, firstCurveVertices[0], yAxis) &&
                    IsProjectedPointOnSegment(projPlane, firstCurveVertices[firstCurveVertices.Count - 1], yAxis);
        }

        /// <summary>
        /// Utility method - Get points from profiles. Handles infinite profiles (circles)
        /// </summary>
        private static void RegenerateCurveAndHoles(ICurve firstCurve, IList<ICurve> subsequentCurves, double t, out IList<Point3D> firstCurveVertices, out IList<IList<Point3D>> subsequentCurvesVertices)
        {

            // RegenNoChanges with tolerance t gives the curve's sampled points; the curve must be
            // an Entity for the cast.
            Point3D[] rgA = ((Entity)firstCurve).RegenNoChanges(t);
            firstCurveVertices = rgA;

            // A null list of following curves yields null vertex lists, not an empty list.
            if (subsequentCurves != null)
            {
                subsequentCurvesVertices = new List<IList<Point3D>>();

                for (int i = 0; i < subsequentCurves.Count; i++)
                {
                    rgA = ((Entity)subsequentCurves[i]).RegenNoChanges(t);
                    subsequentCurvesVertices.Add(rgA);
                }
            }
            else
                subsequentCurvesVertices = null;
        }

        /// <summary>
        /// Fixes sub-optimal order in triangles index when OpenGL backface optimization codepath is disabled
        /// </summary>
        internal static void FlipTriangleWinding(IList<IndexTriangle> triangles)
        {
            // Reverses each triangle's orientation by swapping V2 and V3; texture and normal
            // indices are swapped the same way so they stay matched to their corners. Null or
            // empty input does nothing.
            if (triangles == null || triangles.Count == 0)
                return;

            int j;

            for (j = 0; j < triangles.Count; j++)
            {
                IndexTriangle t = triangles[j];
                int mem = t.V2;
                t.V2 = t.V3;
                t.V3 = mem;
            }

            // Only the first triangle is type-checked, so all triangles are expected to share its
            // type.
            if (triangles[0] is ITriangleSupportsTextureCoords)
            {
                for (j = 0; j < triangles.Count; j++)
                {
                    ITriangleSupportsTextureCoords t = (ITriangleSupportsTextureCoords)triangles[j];
                    int mem = t.T2;
                    t.T2 = t.T3;
                    t.T3 = mem;
                }
            }

            if (triangles[0] is ITriangleSupportsNormals)
            {
                for (j = 0; j < triangles.Count; j++)
                {
                    ITriangleSupportsNormals t = (ITriangleSupportsNormals)triangles[j];
                    int mem = t.N2;
                    t.N2 = t.N3;
                    t.N3 = mem;
                }
            }
        }

        /// <summary>
        /// Utility method - Extract triangle arrays from isolated raw triangle point arrays, cleaning up while going
        /// </summary>
        internal static void BuildCleanTriangles(Point3D[] rawpolyA, out Point3D[] pointArray, out IndexTriangle[] triangles, devDept.Eyeshot.Entities.Mesh.natureType natureType)
        {
            // rawpolyA holds consecutive triples of points, each triple being one triangle, so
            // this count is the number of triangles.
            int vertexCount = rawpolyA.Length / 3;
            IList<IndexTriangle> tritemp = Eyeshot.Entities.Mesh.CreateTriangleArray(natureType, vertexCount);
            int j = 0;
            int k;

            // Three post-increments give triangle k the indices 3k, 3k+1 and 3k+2: (0,1,2),
            // (3,4,5) and so on.
            for (k = 0; k < vertexCount; k++)
                tritemp[k] = InstantiateTriangle(natureType, j++, j++, j++);

            List<IndexTriangle> tris;
            List<Point3D> vertices;
            // CleanTriangles produces the final triangle list and the vertex list its indices
            // refer to.
            Utility.CleanTriangles(tritemp, rawpolyA, out tris, out vertices);

            pointArray = vertices.ToArray();
            triangles = tris.ToArray();
        }

        /// <summary>
        /// Convenience method to get curve tangent
        /// </summary>
        internal static Vector3D GetCurveTangent(ICurve fcurve, bool atEnd)
        {
            // atEnd selects the tangent at the end of the domain for arcs, elliptical arcs and
            // linear paths; lines, circles and ellipses always return StartTangent.
            Vector3D result;

            if (fcurve is Eyeshot.Entities.Line)
            {
                result = ((Line)fcurve).StartTangent;
            }
            else if (fcurve is Eyeshot.Entities.Arc)
            {
                Eyeshot.Entities.Arc a = (Eyeshot.Entities.Arc)fcurve;
                result = a.TangentAt(atEnd ? a.Domain.t1 : a.Domain.t0);
            }
            else if (fcurve is Eyeshot.Entities.Circle)
            {
                result = ((Circle)fcurve).StartTangent;
            }
            else if (fcurve is Eyeshot.Entities.EllipticalArc)
            {
                EllipticalArc ea = (EllipticalArc)fcurve;
                result = ea.TangentAt(atEnd ? ea.Domain.t1 : ea.Domain.t0);
            }
            else if (fcurve is Eyeshot.Entities.Ellipse)
            {
                result = ((Ellipse)fcurve).StartTangent;
            }
            else if (fcurve is Eyeshot.Entities.LinearPath)
            {
                LinearPath lp = (LinearPath)fcurve;
                result = lp.TangentAt(atEnd ? lp.Domain.t1 : lp.Domain.t0);
            }
            else
            {
                // Any other curve type, including composite curves, throws with its type name.
                throw new EyeshotException("Unsupported curve type:" + fcurve.GetType()?.ToString());
            }

            return result;
        }

        #endregion
    }
}
