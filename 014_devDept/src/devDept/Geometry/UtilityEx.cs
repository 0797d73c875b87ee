/*
 * Static helpers for geometry and rendering. They save and restore the Active flags of clipping
 * planes around render-context updates, and measure gaps between curves in a chain. They look for
 * objects held by reference in more than one environment listed in OpenEnvironments, test
 * projected vertices against screen polygons, and sample profile curves. They also flip triangle
 * winding, split index ranges across processors, and scale sizes and fonts by the desktop scaling
 * level. OpenEnvironments is the only shared state that the methods read, and only the integrity
 * report reads it. IsolateClippingPlane returns the prior plane states in the index order
 * ApplyClippingPlaneStates takes, so passing one's result to the other restores them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Markup;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using Environment = devDept.Eyeshot.Environment;
using Point3D = devDept.Geometry.Point3D;
using Vector3D = devDept.Geometry.Vector3D;
using Point = System.Drawing.Point;

namespace devDept.Geometry
{
	public partial class UtilityEx : Utility
	{
		/// <summary>
		/// Every member declared in this part of the class is static, so an instance adds no state
		/// of its own.
		/// </summary>
		public UtilityEx()
		{
		}

        /// <summary>
        /// The environments that the integrity report compares pairwise; with fewer than two
        /// entries the report returns clean without comparing anything.
        /// </summary>
        internal static ConcurrentBag<Environment> OpenEnvironments = new ConcurrentBag<Environment>();

		#region Clipping planes visibility

		/// <summary>
		/// Message text for the exception thrown by ValidateProfileDirection and
		/// ValidatePlanarProfileDirection when the axis check fails on a profile that is not
		/// closed.
		/// </summary>
		private static string ClosedProfileMessage = StringTable.cyu(1542422152);
		private static bool PendingFlag = false;
		private static int ActiveCount = 0;
		private static bool IsEnabled = true;

		/// <summary>
		/// Writes visibilityValue[i] into the Active flag of plane i, so the array must be at least
		/// as long as clippingPlanes. The render context is notified once, after all flags are set.
		/// </summary>
		internal static void ApplyClippingPlaneStates(ClippingPlaneBase[] clippingPlanes, RenderContextBase renderContext, bool[] visibilityValue)
		{
			for (int i = 0; i < clippingPlanes.Length; i++)
				clippingPlanes[i].Active = visibilityValue[i];
			renderContext.ProcessClippingPlanesVisibility(clippingPlanes, false);
		}

		/// <summary>
		/// Snapshots every plane's Active flag before changing it, then turns off every plane
		/// except indexToMantain, which keeps its current state and is not forced on. For example,
		/// states [true, false, true] with index 2 leave the planes as [false, false, true] and
		/// return [true, false, true]. An index outside the array turns every plane off.
		/// </summary>
		internal static bool[] IsolateClippingPlane(ClippingPlaneBase[] clippingPlanes, RenderContextBase renderContext, int indexToMantain)
		{
			bool[] visibilityValue = new bool[clippingPlanes.Length];
			for (int i = 0; i < clippingPlanes.Length; i++)
			{
				visibilityValue[i] = clippingPlanes[i].Active;
				if (i != indexToMantain)
					clippingPlanes[i].Active = false;
			}
            renderContext.ProcessClippingPlanesVisibility(clippingPlanes, false);
            return visibilityValue;
		}
        
        /// <summary>
        /// Computes the maximum gap between consecutive curves.
        /// </summary>
        /// <param name="sorted">List of Curves representing a possibly open profile.</param>
        /// <returns>This method returns the maximum gap between consecutive curves.</returns>
        public static double GetMaxGap(IList<ICurve> sorted, bool closed)
        {
            // A single curve gives 0 without comparing its own ends, even when closed is true.
            if (sorted.Count == 1) return 0;

            // Squared distances are compared so the square root is taken only once at the end.
            // Starting from MinValue lets the first distance always replace it.
            double maxGapSquared = double.MinValue;

            // considering also closing piece in maxGap
            if (closed)
            {
                ICurve last = sorted.Last();
                ICurve first = sorted.First();

                // The closing gap runs from the end of the last curve back to the start of the
                // first. Gaps of 0.1 and 0.3 between neighbours plus a closing gap of 0.2 return
                // 0.3.
                double dsq = Point3D.DistanceSquared(first.StartPoint, last.EndPoint);
                if (dsq > maxGapSquared) maxGapSquared = dsq;
            }

            for (int i = 0; i < (sorted.Count - 1); i++)
            {
                ICurve a = sorted[i];
                ICurve b = sorted[i + 1];

                double dsq = Point3D.DistanceSquared(a.EndPoint, b.StartPoint);
                if (dsq > maxGapSquared) maxGapSquared = dsq;
            }
            return Math.Sqrt(maxGapSquared);
        }

        /// <summary>
        /// Reads each plane's Active flag into a new array in plane order without changing any
        /// plane.
        /// </summary>
        internal static bool[] GetClippingPlaneStates(ClippingPlaneBase[] clippingPlanes, RenderContextBase renderContext) {
            bool[] visibilityValue = new bool[clippingPlanes.Length];
            for (int i = 0; i < clippingPlanes.Length; i++)
                visibilityValue[i] = clippingPlanes[i].Active;
            return visibilityValue;
        }
        #endregion

        #region Smart add
        /// <summary>
        /// An empty list gives null, and a single curve is returned as the same instance, with
        /// sortAndOrient ignored. Only two or more curves are wrapped in a new CompositeCurve built
        /// with the flag.
        /// </summary>
        public static ICurve SmartAdd(IList<ICurve> curveList, bool sortAndOrient = false)
		{
			if (curveList.Count == 0) return null;
			else if (curveList.Count > 1) return new CompositeCurve(curveList, sortAndOrient);
			else return curveList[0];
		}

        #endregion

        #region Check if ring made of curves is closed

        /// <summary>
        /// Returns true only when the list holds at least one Circle and the second tangent
        /// reversal between neighbours falls on the same end point as the first reversal. The
        /// points are compared with Point3D's == operator. Every other case returns false,
        /// including a third or later reversal.
        /// </summary>
        internal static bool IsClosedCircleChain(IList<ICurve> list)
        {
            int i;
            int count = list.Count();
            if (count == 1) return false;

            // Count the circles
            int countCircles = 0;
            foreach (ICurve curve in list)
                if (curve is Circle) countCircles++;

            int zeroCounter = 0;
            Point3D lastArcVert = null;
            if (countCircles > 0)
            {
                // Investigate for wrong orientation only if there is at least one circle
                for (i = 0; i < count - 1; i++)
                {
                    ICurve c0 = list[i];
                    ICurve c1 = list[i + 1];

                    // A reversal means the end tangent of one curve is opposite to the start
                    // tangent of the next, so the chain doubles back at that vertex.
                    if (Vector3D.AreOpposite(c0.EndTangent, c1.StartTangent))
                    {
                        // bump
                        ++zeroCounter;

                        Point3D definingVertex = c0.EndPoint;

                        if (zeroCounter == 2 && definingVertex == lastArcVert) // Two zeroes don't really make it unclosed if defining vertex is the same. (It's simply a very sharp turn)
                            return true;

                        lastArcVert = definingVertex;
                    }
                }
            }
            return false;
        }

		#endregion

		#region PointCloud stuff

		/// <summary>
		/// Reads the floats as x, y, z triples, so the length is expected to be a multiple of
		/// three. Six floats give two points, and each float is widened to a double coordinate.
		/// </summary>
		internal static void ToPoints(float[] vertices, out Point3D[] arrayOut)
		{
			var list = new Point3D[vertices.Length / 3];
			int count = 0;
			int i = 0;
			while (i < vertices.Length)
			{
				float xVal = vertices[i++];
				float yVal = vertices[i++];
				float zVal = vertices[i++];
                
                list[count++] = new Point3D(xVal, yVal, zVal);
			}
			arrayOut = list;
		}

        #endregion

        #region Original Misc

        /// <summary>
        /// Builds the box from the extents between the two corners, then translates it by p0's
        /// coordinates.
        /// </summary>
        internal static Mesh CreateBoxMesh(Point3D p0, Point3D p1)
        {
            var box = new Size3D(p0, p1);
            var mesh = Mesh.CreateBox(box.X, box.Y, box.Z);
            mesh.Translate(p0.X, p0.Y, p0.Z);
            return mesh;
        }

		#endregion

		#region DataIntegritycheck

		/// <summary>
		/// Public entry point that returns exactly what BuildIntegrityReport produces.
		/// </summary>
		public static bool CheckDataIntegrity(out string log, out Dictionary<string, Dictionary<object, HashSet<string>>> sharedItems)
		{
			return BuildIntegrityReport(out log, out sharedItems);
		}

		/// <summary>
		/// Compares each unordered pair of environments once: three environments give pairs (0,1),
		/// (0,2) and (1,2). The &amp;= operator does not short-circuit, so every pair is still
		/// compared after the first failure, and sharedItems collects all matches.
		/// </summary>
		internal static bool BuildIntegrityReport(out string log, out Dictionary<string, Dictionary<object, HashSet<string>>> sharedItems)
		{
			log = string.Empty;
            sharedItems = new Dictionary<string, Dictionary<object, HashSet<string>>>();

            if (OpenEnvironments.Count < 2) 
                return true;

            var sb = new StringBuilder();
            bool isClean = true;

			for (int i = 0; i < OpenEnvironments.Count - 1; i++)
            {
                Environment instance1 = OpenEnvironments.ElementAt(i);
				for (int j = i + 1; j < OpenEnvironments.Count; j++)
                {
                    Environment instance2 = OpenEnvironments.ElementAt(j);
                    isClean &= CompareEnvironments(instance1, instance2, sharedItems);
                }
            }

            // remove Category that contains 0 matches
            sharedItems = sharedItems.Where(p => p.Value.Count > 0).ToDictionary(p => p.Key, q => q.Value);
            // Each category is written as its key, a fixed header line, one line per shared object
            // with the environment ids that hold it, and a blank line.
            foreach (KeyValuePair<string, Dictionary<object, HashSet<string>>> category in sharedItems)
            {
                string key = category.Key;
                sb.AppendLine(key);
                sb.AppendLine(StringTable.cyu(1541986589));
                foreach (KeyValuePair<object, HashSet<string>> match in category.Value)
                {
                    string description = StringTable.cyu(1542190468);
                    object matchKey = match.Key;
                    // These keys must be the same StringTable codes that CompareEnvironments
                    // passes, because each match key is cast to the type of that category.
                    if (key == StringTable.cyu(1541974492))
                        description = ((Layer)matchKey).Name;
                    else if (key == StringTable.cyu(1542082502))
                        description = ((Block)matchKey).Name;
                    else if (key == StringTable.cyu(1542174567))
                        description = ((Material)matchKey).Name;
                    else if (key == StringTable.cyu(1542422283))
                        description = ((TextStyle)matchKey).Name;
                    else if (key == StringTable.cyu(1542081804))
                        description = ((LinePattern)matchKey).Name;
                    else
                    {
                        // Entity categories fall back to the runtime type name. Block references
                        // and regions also get a separator and their ToString text.
                        description = matchKey.GetType().Name ?? String.Empty;
                        if (matchKey is BlockReference || matchKey is devDept.Eyeshot.Entities.Region)
                            description += StringTable.cyu(1542142306) + matchKey.ToString();
                    }
                    sb.AppendLine(description + StringTable.cyu(1542422331) + String.Join(StringTable.cyu(1542133841), match.Value));
                }
                sb.AppendLine();
            }
            log = sb.ToString();
			return isClean;
		}

        // Returns true if items of 2 different instances of Environment are not shared by mistake
        private static bool CompareEnvironments(Environment e1, Environment e2, Dictionary<string, Dictionary<object, HashSet<string>>> sharedItems)
        {

            bool isClean = true;
            // Start with the one with most Blocks, as usually the lookup on Blocks is unique.
            string shorterId;
            string longerId;
            Environment longer;
            Environment shorter;
            // The environment with more blocks becomes "longer"; on a tie e1 is used.
            if (e1.Blocks.Count >= e2.Blocks.Count)
            {
                longer = e1; 
                shorter = e2; 
            } else
            {
                longer = e2;
                shorter = e1;
            }
            longerId = longer.InstanceId;
			int i, j;
			BlockKeyedCollection longerBlocks = longer.Blocks;
            EntityList longerEntities = longer.Entities;
            shorterId = shorter.InstanceId;
            BlockKeyedCollection shorterBlocks = shorter.Blocks;
            EntityList shorterEntities = shorter.Entities;

            // Checking if shorter object contains items of the longer.
            isClean &= CollectSharedItems(sharedItems, StringTable.cyu(1541974492), longer.Layers, shorter.Layers, longerId, shorterId);
            isClean &= CollectSharedItems(sharedItems, StringTable.cyu(1542082502), longer.Blocks, shorter.Blocks, longerId, shorterId);
            isClean &= CollectSharedItems<Material>(sharedItems, StringTable.cyu(1542174567), longer.GetMaterials(), shorter.GetMaterials(), longerId, shorterId);
            isClean &= CollectSharedItems(sharedItems, StringTable.cyu(1542422283), longer.TextStyles, shorter.TextStyles, longerId, shorterId);
            isClean &= CollectSharedItems(sharedItems, StringTable.cyu(1542081804), longer.LineTypes, shorter.LineTypes, longerId, shorterId);
            isClean &= CollectSharedItems(sharedItems, StringTable.cyu(1541963958), longer.Entities, shorter.Entities, longerId, shorterId);

            // Checks the entity lists nested in blocks. Each longer block is compared with both
            // top-level entity lists and with later longer blocks (j > i, so each pair is compared
            // once). Each shorter block is compared with both entity lists and with later shorter
            // blocks. The shorter-block checks repeat for every longer block. Repeats add nothing
            // new, because the dictionary and the HashSet ignore duplicate entries.
            for (i = 0; i < longerBlocks.Count; i++)
            {
                Block blockLonger = longerBlocks[i];
                // longer - longer
                isClean &= CollectSharedItems(sharedItems, StringTable.cyu(1542422306), blockLonger.Entities, longerEntities, longerId, longerId);
				isClean &= CollectSharedItems(sharedItems, StringTable.cyu(1542422306), blockLonger.Entities, shorterEntities, longerId, shorterId);
                for (j = i + 1; j < longerBlocks.Count; j++)
                {
                    Block blockLonger2 = longerBlocks[j];
                    isClean &= CollectSharedItems(sharedItems, StringTable.cyu(1542422475), blockLonger.Entities, blockLonger2.Entities, longerId, longerId);
                }
                for (j = 0; j < shorterBlocks.Count; j++)
                {
                    var blockShorter = shorterBlocks[j];
                    isClean &= CollectSharedItems(sharedItems, StringTable.cyu(1542422475), blockLonger.Entities, blockShorter.Entities, longerId, shorterId);
                    isClean &= CollectSharedItems(sharedItems, StringTable.cyu(1542422306), blockShorter.Entities, longerEntities, shorterId, longerId);
                    isClean &= CollectSharedItems(sharedItems, StringTable.cyu(1542422306), blockShorter.Entities, shorterEntities, shorterId, shorterId);
                    for (int z = j+1; z < shorterBlocks.Count; z++)
                    {
                        var blockShorter2 = shorterBlocks[z];
                        isClean &= CollectSharedItems(sharedItems, StringTable.cyu(1542422475), blockShorter.Entities, blockShorter2.Entities, shorterId, shorterId);
                    }
                }
            }
            return isClean;
        }

        /// <summary>
        /// Compares every pair from the two sequences, so the cost is n times m. Casting to object
        /// forces reference equality even if T overloads ==. A match stores both labels under the
        /// shared object, so one Layer instance in both environments records both ids. The
        /// dictionary keys use the object's own Equals and GetHashCode. Returns false as soon as
        /// any match has been recorded.
        /// </summary>
        private static bool CollectSharedItems<T>(Dictionary<string, Dictionary<object, HashSet<string>>> sharedItems, string key, IEnumerable<T> list1, IEnumerable<T> list2, string list1Label, string list2Label)
        {
            bool isClean = true;
            Dictionary<object, HashSet<string>> dict;
            if (!sharedItems.TryGetValue(key, out dict))
            {
                dict = new Dictionary<object, HashSet<string>>();
                sharedItems.Add(key, dict);
            }

            foreach (T item1 in list1)
            {
                foreach (T item2 in list2)
                {
                    // shared items are the same object (reference value)
                    if ((object)item1 == (object)item2)
                    {
                        HashSet<string> shareList;
                        if (!dict.TryGetValue(item1, out shareList))
                        {
                            shareList = new HashSet<string>();
                            dict.Add(item1, shareList);
                        }
                        shareList.Add(list1Label);
                        shareList.Add(list2Label);
                        isClean = false; // we have a shared item
                    }
                }
            }
            return isClean;
        }

        #endregion DataIntegrityCheck

        #region TriangleMesh "Table" from curve entity.
        /// <summary>
        /// Adds p only when no stored point lies within a relative distance of 1e-6 of avgRadius.
        /// With avgRadius 10, points closer than 1e-5 count as duplicates. Returns whether p was
        /// added, and the scan is linear in the list size.
        /// </summary>
        internal static bool AddUniquePoint(Point3D p, List<Point3D> list, double avgRadius)
        {
            if (list.Count == 0)
            {
                list.Add(p);
                return true;
            }

            int f = 0;
            foreach (Point3D t in list)
            {
                if ((Point3D.Distance(t, p) / avgRadius) < 0.000001)
                {
                    f++;
                }
            }

            if (f == 0)
            {
                list.Add(p);
                return true;
            }

            return false;
        }

        #endregion

        #region Various equalities

        /// <summary>
        /// Relative comparison: the difference is divided by the scale d. With a = 100, b = 100.05
        /// and d = 100 the ratio is 0.0005, which passes here but fails IsWithinTolerance1e4.
        /// </summary>
        internal static bool IsWithinTolerance1e3(double a, double b, double d) // (distance)
        {
            return Math.Abs(b - a) / d < 0.001;
        }


        /// <summary>
        /// Same relative test as above with a threshold of 1e-4.
        /// </summary>
        internal static bool IsWithinTolerance1e4(double a, double b, double d) // (distance)
        {
            return Math.Abs(b - a) / d < 0.0001;
        }

        internal static bool IsWithinTolerance1e5(double a, double b, double d) // (distance)
        {
            return Math.Abs(b - a) / d < 0.00001;
        }

        internal static bool IsWithinTolerance1e6(double a, double b, double d) // (distance)
        {
            return Math.Abs(b - a) / d < 0.000001;
        }
        #endregion

        /// <summary>
        /// Uses a fixed absolute tolerance of 1e-9 that does not scale with model size.
        /// </summary>
        internal static bool IsPointOnSegment(Point3D pt, Segment3D pln)
        {
            return (Math.Abs(pt.DistanceTo(pln)) < 1e-9);
        }
        /// <summary>
        /// Maps the 2D coordinates into 3D with plane.PointAt before testing them against the
        /// segment.
        /// </summary>
        private static bool IsPlanePointOnSegment(Plane pln, Point2D pt, Segment3D segment)
        {
            return IsPointOnSegment(pln.PointAt(pt), segment);
        }
        #region 3D to 2D conversion

        /// <summary>
        /// Checks if a 3D point, projected on screen, lies inside the screen polygon.
        /// </summary>
        /// <param name="renderContext">The current RenderContext</param>
        /// <param name="pt">The point to check.</param>
        /// <param name="screenPolygon">The screenPolygon.</param>
        /// <param name="mvp">The current ModelViewProjection matrix</param>
        /// <param name="viewFrame">The current ViewFrame</param>
        /// <returns>True if the projected point is inside the screen polygon.</returns>
        internal static bool IsPointInScreenPolygon(RenderContextBase renderContext, Point3D pt, IList<Point2D> screenPolygon, double[] mvp, int[] viewFrame)
        {
            // Forwards the coordinates so both overloads share one projection path.
            return IsScreenCoordInPolygon(renderContext, pt.X, pt.Y, pt.Z, screenPolygon, mvp, viewFrame);
        }
		/// <summary>
		/// Checks if a 3D point, projected on screen, lies inside the screen polygon.
		/// </summary>
		/// <param name="renderContext">The current RenderContext</param>
		/// <param name="x">the x coordinate of the point</param>
		/// <param name="y">the y coordinate of the point</param>
		/// <param name="z">the z coordinate of the point</param>
		/// <param name="screenPolygon">The screenPolygon.</param>
		/// <param name="mvp">The current ModelViewProjection matrix</param>
		/// <param name="viewFrame">The current ViewFrame</param>
		/// <returns>True if the projected point is inside the screen polygon.</returns>
		internal static bool IsScreenCoordInPolygon(RenderContextBase renderContext, double x, double y, double z, IList<Point2D> screenPolygon, double[] mvp, int[] viewFrame)
		{
			double msX, msY, msZ;
			// Only the first two outputs of Camera.jbf reach the polygon test; msZ is discarded.
			Camera.jbf(renderContext, mvp, viewFrame, x, y, z, out msX, out msY, out msZ);
            return Utility.PointInPolygon(new Point2D(msX, msY), screenPolygon);
        }

        /// <summary>
        /// Checks if a closed curve is oriented clockwise once rotated from the given plane to the XY plane.
        /// </summary>
        /// <param name="plane">The plane of the curve.</param>
        /// <param name="curve">The closed curve.</param>
        /// <returns>True if the curve is oriented clockwise.</returns>
        internal static bool IsCurveClockwiseOnPlane(Plane plane, ICurve curve)
        {
            // Rotates the curve's plane onto XY, so the winding is judged as seen in that plane's
            // own frame.
            Plane xy = Plane.XY;
            Transformation trans = new Transformation();
            trans.Rotation(plane, xy);
            return IsCurveClockwise(trans, curve);
        }
        #endregion

        #region Smart number of threads

        /// <summary>
        /// Splits len items across min(processor count, len) chunks. Each chunk gets len / num
        /// items and the last also takes the remainder, with end indices exclusive. With len 10 and
        /// 4 processors the chunks are [0,2), [2,4), [4,6) and [6,10). len is expected to be
        /// positive.
        /// </summary>
        public static int GetCpuCount(int len, out int[] startIndex, out int[] endIndex)
        {
            int num = System.Environment.ProcessorCount;

            if (num > len) num = len;

            int segmentLen = len / num;

            int modulusDividend = len % num; // last to be added cut

            startIndex = new int[num];
            endIndex = new int[num];

            for (int i = 0; i < num; i++)
            {
                startIndex[i] = segmentLen * i;
                endIndex[i] = segmentLen * (i + 1);
                if (i == num - 1 && modulusDividend > 0)
                    endIndex[i] += modulusDividend;
            }
            return num;
        }
        #endregion


        /// <summary>
        /// Lazy split, items are yielded on demand.
        /// </summary>
        internal static IEnumerable<string> EnumerateRegexSegments(string text, string seperatorMarkRegularExpression, string containsMarkRegularExpression, RegexOptions options)
        {
            // As an iterator, this body runs only when enumeration starts. A piece with no '_',
            // '-' or space that matches the contains pattern is replaced by each non-empty match;
            // any other piece, including an empty one from Regex.Split, is yielded whole.
            if (string.IsNullOrEmpty(text)) yield break;
            string[] pieces = Regex.Split(text, seperatorMarkRegularExpression, options);
            foreach (string piece in pieces)
            {
                if (piece.IndexOfAny(new char[] { '_', '-', ' ' }) == -1
                    && Regex.IsMatch(piece, containsMarkRegularExpression))
                {
                    foreach (Match match in Regex.Matches(piece, containsMarkRegularExpression))
                        if (!string.IsNullOrEmpty(match.Value))
                            yield return match.Value;
                }
                else
                {
                    yield return piece;
                }
            }
        }

        /// <summary>
        /// Non-overlapping replacement using the given StringComparison. A null or empty oldValue
        /// returns str unchanged, and the scan resumes after each replaced match, so newValue is
        /// never rescanned. Replacing "a" with "b" in "aAa" under OrdinalIgnoreCase gives "bbb".
        /// </summary>
        internal static string ReplaceAll(string str, string oldValue, string newValue, StringComparison comparison)
        {
            if (string.IsNullOrEmpty(oldValue)) return str;

            StringBuilder sb = new StringBuilder();

            int previousIndex = 0;
            int index = str.IndexOf(oldValue, comparison);
            while (index != -1)
            {
                sb.Append(str, previousIndex, index - previousIndex);
                sb.Append(newValue);
                index += oldValue.Length;

                previousIndex = index;
                index = str.IndexOf(oldValue, index, comparison);
            }
            sb.Append(str, previousIndex, str.Length - previousIndex);

            return sb.ToString();
        } // end Function Replace 

        /// <summary>
        /// The new bitmap keeps the original's pixel format, and the caller owns and disposes both
        /// bitmaps. Any failure, including GDI+ refusing a Graphics for an indexed pixel format, is
        /// rethrown as a library exception with a fixed message.
        /// </summary>
        internal static Bitmap ResizeBitmapHighQuality(Bitmap originalScreenShot, Size newScreenShotSize)
        {
            try
            {
                Bitmap result = new Bitmap(newScreenShotSize.Width, newScreenShotSize.Height, originalScreenShot.PixelFormat);
                using (System.Drawing.Graphics gfxResult = System.Drawing.Graphics.FromImage(result))
                {
                    gfxResult.CompositingQuality = CompositingQuality.HighQuality;
                    gfxResult.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    gfxResult.SmoothingMode = SmoothingMode.HighQuality;

                    gfxResult.DrawImage(originalScreenShot, 0, 0, newScreenShotSize.Width, newScreenShotSize.Height);
                }
                return result;
            }
            catch
            {
                throw new EyeshotException(StringTable.cyu(1542422521));
            }

        }
        // get the scaling level from the user's desktop settings
        internal static Size ScaleSize(Size size)
        {
            SizeF scalingFactor = Utility.GetScalingLevel();
            // Each dimension is multiplied by its own factor and truncated: 100 x 50 at 1.25 gives
            // 125 x 62.
            return new Size((int)(size.Width * scalingFactor.Width), (int)(size.Height * scalingFactor.Height));
        }

        internal static Point ScalePoint(Point location)
        {
            SizeF scalingFactor = Utility.GetScalingLevel();

            // Truncates like ScaleSize, with X using the width factor and Y the height factor.
            return new Point((int)(location.X * scalingFactor.Width), (int)(location.Y * scalingFactor.Height));
        }

        /// <summary>
        /// Only the horizontal factor is used, and the result is truncated.
        /// </summary>
        internal static int ScaleInt(int value)
        {
            SizeF scalingFactor = Utility.GetScalingLevel();
            return (int)(value * scalingFactor.Width);
        }

        /// <summary>
        /// Uses the horizontal factor without rounding.
        /// </summary>
        internal static float ScaleFloat(float value)
        {
            SizeF scalingFactor = Utility.GetScalingLevel();
            return value * scalingFactor.Width;
        }

        /// <summary>
        /// A null font gives null. Otherwise the font is rebuilt with the same family name, style
        /// and unit and its size scaled, so 9 at 1.5 becomes 13.5. When disposeOldFont is set the
        /// input is disposed and must not be used again, and the caller owns the returned font.
        /// </summary>
        internal static Font ScaleFont(Font font, bool disposeOldFont)
        {
            Font rescaledFont = null;
            if (font != null)
            {
                // Backup the existing font styles
                string fontFamilyName = font.FontFamily.Name;
                float fontSize = ScaleFloat(font.Size);
                FontStyle fontStyle = font.Style;
                GraphicsUnit fontUnit = font.Unit;

                // Create a new Font with greater font.Size
                rescaledFont = new Font(fontFamilyName, fontSize, fontStyle, fontUnit);

                // Verify if it's necessary to dispose the old Font
                if (disposeOldFont)
                {
                    // Dispose the Font to avoid GDI+ Exceptions
                    font.Dispose();
                }
            }
            return rescaledFont;
        }

        /// <summary>
        /// Converts a WPF font description to a GDI+ font. The WPF size in 1/96-inch units becomes
        /// points by multiplying by 72/96, so 16 becomes 12. A null family falls back to the system
        /// caption font, and the first entry of FamilyNames supplies the name.
        /// </summary>
        public static Font GetFont(System.Windows.Media.FontFamily fontFamily, System.Windows.FontStyle fontStyle, System.Windows.FontWeight fontWeight, double fontSize)
        {
            float sizeInPoints = Convert.ToSingle(fontSize * 72 / 96);

            if (fontFamily == null)
                fontFamily = System.Windows.SystemFonts.CaptionFontFamily;

            KeyValuePair<XmlLanguage, string> englishStringKVP = fontFamily.FamilyNames.ToList().FirstOrDefault();
            string englishString = englishStringKVP.Value;

            // translate fontStyle to GDI+ styles
            System.Drawing.FontStyle styles = System.Drawing.FontStyle.Regular;
            // Italic and Oblique both map to GDI+ Italic, because GDI+ has no oblique style.
            if (fontStyle == System.Windows.FontStyles.Italic || fontStyle == System.Windows.FontStyles.Oblique)
            {
                styles = System.Drawing.FontStyle.Italic;
            }
            // ... and fontWeight
            System.Drawing.FontStyle fontWeightStyle = System.Drawing.FontStyle.Regular;
            // Only the listed heavy weights become Bold; Normal, Medium, Light and the other
            // weights stay Regular.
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
                fontWeightStyle = System.Drawing.FontStyle.Bold;
            }
            if (fontWeightStyle != System.Drawing.FontStyle.Regular)
            {
                styles = styles | fontWeightStyle;
            }
            return new Font(englishString, sizeInPoints, styles);
        }

        internal static bool IsCurveClockwise(Transformation tr, ICurve curve)
        {
            // Check if closed
            if (!curve.IsClosed) throw new EyeshotException(StringTable.cyu(1542422424));

            // The curve must also be an Entity, because its Vertices are read. Each vertex is
            // transformed by tr into a 2D point before the orientation test.
            Point3D[] bf = ((Entity)curve).Vertices;
            Point2D[] pts = new Point2D[bf.Length];

            for (int i = 0; i < bf.Length; i++)
                pts[i] = tr * bf[i];

            return IsOrientedClockwise(pts);
        }

        /// <summary>
        /// Projects each point onto the plane and applies the same 2D orientation test.
        /// </summary>
        internal static bool IsPointListClockwise(IList<Point3D> curvePoints, Plane plane)
        {
            var pts = new Point2D[curvePoints.Count];

            for (int i = 0; i < curvePoints.Count; i++)
                pts[i] = plane.Project(curvePoints[i]);

            return IsOrientedClockwise(pts);
        }

        #region VertexIsInArea and AllVerticesInScreenPolygon
        /// <summary>
        /// Checks only the first count vertices and stops at the first one outside. A null or
        /// identity transformation skips the per-vertex multiplication.
        /// </summary>
        public static bool AllVerticesInScreenPolygon(ScreenPolygonParams data, IList<Point3D> vertices, int count)
        {
            if (data.Transformation == null || data.Transformation.IsIdentity())
            {
                for (int i = 0; i < count; i++)
                    if (!VertexInScreenPolygon(vertices[i], data.ScreenPolygon, data.Min, data.Max, data.ModelViewProj, data.ViewFrame))
                        return false;
            }
            else
            {
                for (int i = 0; i < count; i++)
                    if (!VertexInScreenPolygon(data.Transformation * vertices[i], data.ScreenPolygon, data.Min, data.Max, data.ModelViewProj, data.ViewFrame))
                        return false;
            }
            return true;
        }

        /// <summary>
        /// The strict bounding-box test runs before the costlier polygon test. A point exactly on
        /// the min or max edge is rejected.
        /// </summary>
        public static bool VertexInScreenPolygon(Point3D pt, IList<Point2D> screenPolygon, Point2D min, Point2D max, double[] modelViewProj, int[] viewFrame)
        {
            double mX, mY;
            Camera.jbe(modelViewProj, viewFrame, pt.X, pt.Y, pt.Z, out mX, out mY);
            return mX > min.X && mX < max.X && mY > min.Y && mY < max.Y && PointInPolygon(new Point2D(mX, mY), screenPolygon);
        }

        /// <summary>
        /// vertices holds packed x, y, z floats, so verticesLength counts floats rather than
        /// points. The float matrix is fetched once, before the loop.
        /// </summary>
        internal static bool AllVerticesInScreenPolygon2(int[] viewFrame, double[] modelViewProj, Transformation transformation, IList<Point2D> screenPolygon, Point2D min, Point2D max, float[] vertices, int verticesLength)
        {
            int i;
            double mX, mY;
            if (transformation == null || transformation.IsIdentity())
            {
                for (i = 0; i < verticesLength; i += 3)
                {
                    Camera.jbe(modelViewProj, viewFrame, vertices[i], vertices[i + 1], vertices[i + 2], out mX, out mY);
                    if (!(mX > min.X && mX < max.X && mY > min.Y && mY < max.Y && PointInPolygon(new Point2D(mX, mY), screenPolygon)))
                        return false;
                }
            }
            else
            {
                float[] res;
                var k = transformation.GetFloatMatrix();
                for (i = 0; i < verticesLength; i += 3)
                {
                    // Applies the transformation to one packed vertex before projecting it.
                    res = Transformation.ActOnLeftOne(vertices[i], vertices[i + 1], vertices[i + 2], k);
                    Camera.jbe(modelViewProj, viewFrame, res[0], res[1], res[2], out mX, out mY);
                    if (!(mX > min.X && mX < max.X && mY > min.Y && mY < max.Y && PointInPolygon(new Point2D(mX, mY), screenPolygon)))
                        return false;
                }
            }
            return true;
        }

        #endregion

        #region Sphere Profile surround
        /// <summary>
        /// Samples the outer and inner profiles at approxStep through RegenProfiles.
        /// </summary>
        internal static void GetCurveProfile(ICurve profile, IList<ICurve> innerProfiles, double approxStep, out IList<Point3D> outerPoints, out IList<IList<Point3D>> innerPoints, bool regenNoChanges)
        {
            RegenProfiles(profile, innerProfiles, approxStep, out outerPoints, out innerPoints);
        }

        /// <summary>
        /// Samples the profiles, then reports whether the axis through pt along dir lies on an edge
        /// of the outer samples.
        /// </summary>
        internal static void GetProfileWithPlaneCheck(ICurve profile, IList<ICurve> innerProfiles, Vector3D dir, Point3D pt, double approxStep, out IList<Point3D> outerPoints, out IList<IList<Point3D>> innerPoints, out bool tangentVectorAtMaximalAxialDistance, bool allowProfilesDirectOrientation)
        {
            RegenProfiles(profile, innerProfiles, approxStep, out outerPoints, out innerPoints);
            tangentVectorAtMaximalAxialDistance = ValidateProfileDirection(outerPoints, dir, pt, allowProfilesDirectOrientation);
        }

        /// <summary>
        /// Throws only when the axis is not on the profile, the orientation flag is set and the
        /// sampled points do not form a closed profile; otherwise it returns the axis test.
        /// </summary>
        internal static bool ValidateProfileDirection(IList<Point3D> outerPoints, Vector3D dir, Point3D pt, bool allowProfilesDirectOrientation)
        {
            bool tva = IsDirectionInProfile(outerPoints, dir, pt);
            if (!tva && allowProfilesDirectOrientation && !IsClosedProfile(outerPoints))
                throw new EyeshotException(ClosedProfileMessage);
            return tva;
        }

        internal static bool ValidatePlanarProfileDirection(Plane plane, IList<Point2D> outerPoints, Vector3D dir, Point3D pt, bool allowProfilesDirectOrientation)
        {
            bool tva = IsDirectionInPlanarProfile(plane, dir, pt, outerPoints);
            if (!tva && allowProfilesDirectOrientation && !IsClosedProfile(outerPoints))
                throw new EyeshotException(ClosedProfileMessage);
            return tva;
        }

        /// <summary>
        /// The axis is the segment from pt to pt + dir. True when both ends of any sampled edge, or
        /// of the closing edge from the last point back to the first, lie within 1e-9 of it. The
        /// list must not be empty.
        /// </summary>
        internal static bool IsDirectionInProfile(IList<Point3D> outerPoints, Vector3D dir, Point3D pt)
        {
            Segment3D axis = new Segment3D(pt, pt + dir);
            for (int i = 0; i < outerPoints.Count - 1; ++i)
                if (IsPointOnSegment(outerPoints[i], axis) && IsPointOnSegment(outerPoints[i + 1], axis)) return true;

            // considering also closing piece
            return IsPointOnSegment(outerPoints[0], axis) && IsPointOnSegment(outerPoints[outerPoints.Count - 1], axis);
        }

        /// <summary>
        /// Tests only the closing edge: the first and last 2D points are lifted to 3D through the
        /// plane and checked against the axis.
        /// </summary>
        internal static bool IsDirectionInPlanarProfile(Plane plane, Vector3D dir, Point3D pt, IList<Point2D> outerPoints)
        {
            // converting points to 3d and comparing to axis
            Segment3D axis = new Segment3D(pt, pt + dir);

            // considering also closing piece
            return IsPlanePointOnSegment(plane, outerPoints[0], axis) && IsPlanePointOnSegment(plane, outerPoints[outerPoints.Count - 1], axis);
        }

        /// <summary>
        /// Inner point lists follow the order of innerProfiles. A null innerProfiles gives a null
        /// innerPoints rather than an empty list, so callers must check for null.
        /// </summary>
        private static void RegenProfiles(ICurve profile, IList<ICurve> innerProfiles, double approxStep, out IList<Point3D> outerPoints, out IList<IList<Point3D>> innerPoints)
        {
            Point3D[] p0 = ((Entity)profile).RegenNoChanges(approxStep);
            outerPoints = p0;
            if (innerProfiles != null)
            {
                innerPoints = new List<IList<Point3D>>();
                for (int i = 0; i < innerProfiles.Count; i++)
                {
                    p0 = ((Entity)innerProfiles[i]).RegenNoChanges(approxStep);
                    innerPoints.Add(p0);
                }
            }
            else
                innerPoints = null;
        }

        #endregion

        #region Triangles

        /// <summary>
        /// Swapping the second and third indices reverses each triangle while keeping its first
        /// vertex, so (0,1,2) becomes (0,2,1). Texture and normal indices are swapped the same way
        /// so they stay with their vertices. Only the first element's type is checked, so the list
        /// is expected to hold one triangle kind.
        /// </summary>
        internal static void FlipTriangleWinding(IList<IndexTriangle> value)
        {
            if (value == null || value.Count == 0) return;

            // change orientation
            for (int i = 0; i < value.Count; i++)
            {
                IndexTriangle item = value[i];
                int tmp = item.V2;
                item.V2 = item.V3;
                item.V3 = tmp;
            }

            if (value[0] is ITriangleSupportsTextureCoords)
                for (int i = 0; i < value.Count; i++)
                {
                    var item = (ITriangleSupportsTextureCoords)value[i];
                    int tmp = item.T2;
                    item.T2 = item.T3;
                    item.T3 = tmp;
                }

            if (value[0] is ITriangleSupportsNormals)
                for (int i = 0; i < value.Count; i++)
                {
                    ITriangleSupportsNormals item = (ITriangleSupportsNormals)value[i];
                    int tmp = item.N2;
                    item.N2 = item.N3;
                    item.N3 = tmp;
                }

        }

        /// <summary>
        /// Treats the points as a triangle soup, with each run of three consecutive points forming
        /// one triangle. Any leftover one or two points are ignored. CleanTriangles then produces
        /// the final vertex and triangle lists.
        /// </summary>
        internal static void BuildCleanTriangles(Point3D[] vertices, out Point3D[] outVertices, out IndexTriangle[] outTriangles, Mesh.natureType natureType)
        {
            // receive vertex and index arrays
            int triCount = vertices.Length / 3; // 3 vertices for a triangle
            IList<IndexTriangle> triList = Mesh.CreateTriangleArray(natureType, triCount);
            int vertexIndex = 0;
            for (int i = 0; i < triCount; i++) // triangle even if not used is computed
            {
                // C# evaluates arguments left to right, so the three increments give ascending
                // indices: triangle 1 gets 3, 4 and 5.
                triList[i] = qkp(natureType, vertexIndex++, vertexIndex++, vertexIndex++);
            }
            List<IndexTriangle> newTris;
            List<Point3D> newVerts;
			CleanTriangles(triList, vertices, out newTris, out newVerts);
			outVertices = newVerts.ToArray(); // avoid linq, faster ToArray method is already available.
            outTriangles = newTris.ToArray();
        }
        #endregion

        #region Misc (most are in Eyeshot)
        /// <summary>
        /// Lines return their single Tangent whatever end is. Arcs, elliptical arcs and linear
        /// paths are evaluated at the start or end of their domain. Circles and ellipses always
        /// return StartTangent. Any other curve type throws with its type name appended to the
        /// message.
        /// </summary>
        internal static Vector3D GetCurveTangent(ICurve curve, bool end) // computes the Tangent vectors of curves
        {

            if (curve is Line)
                return ((Line)curve).Tangent;
            if (curve is Arc)
            {
                return ((Arc)curve).TangentAt(end ? ((Arc)curve).Domain.t1 : ((Arc)curve).Domain.t0);
            }
            if (curve is Circle)
            {
                return ((Circle)curve).StartTangent;
            }
            if (curve is EllipticalArc)
            {
                return ((EllipticalArc)curve).TangentAt(end ? ((EllipticalArc)curve).Domain.t1 : ((EllipticalArc)curve).Domain.t0);
            }
            if (curve is Ellipse)
            {
                return ((Ellipse)curve).StartTangent;
            }
            if (curve is LinearPath)
            {
                return ((LinearPath)curve).TangentAt(end ? ((LinearPath)curve).Domain.t1 : ((LinearPath)curve).Domain.t0);
            }
            else
                throw new EyeshotException(StringTable.cyu(1542422459) + curve.GetType());
        }
        #endregion
    }
}
