using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Geometry
{
	public partial class UtilityEx : Utility
	{
		#region Internal & Private Methods

		/// <summary>
		/// Checks if two curves are coincident.
		/// </summary>
		/// <param name="c1">First curve</param>
		/// <param name="c2">Second curve</param>
		/// <param name="toler">Tolerance</param>
		/// <param name="bothMatch">Set to true when the curves run in opposite directions</param>
		/// <param name="startParam">Parameter on c2 of the point closest to the start of c1</param>
		/// <param name="endParam">Parameter on c2 of the point closest to the end of c1</param>
		/// <param name="midParam">Parameter on c2 of the point closest to the middle of c1</param>
		/// <returns>-1 if not coincident, 0 if completely coincident, 1 if partially coincident</returns>
		internal static int GetCurveOverlapState( ICurve c1, ICurve c2, double toler, ref bool bothMatch, out double startParam, out double endParam, out double midParam)
		{
			// Initialize
			bothMatch = false;
			// Only end and mid are reset here; startParam is written by the first ClosestPointTo
			// call before any early return, so every out parameter is set on every path.
			endParam = midParam = -1;

			// Closest point to the start of c1
			c2.ClosestPointTo(c1.StartPoint, out startParam);

			// checking if tangents at the two points are parallel
			if (!Vector3D.AreParallel(c1.StartTangent, c2.TangentAt(startParam), 0.001 ))
				return -1;

			// Closest point to the end of c1
			c2.ClosestPointTo(c1.EndPoint, out endParam);

			// Closest point to middle point of c1
			c2.ClosestPointTo( c1.PointAt(c1.Domain.Mid), out midParam);

			// Checking if curves are coincident and overlapping
			double dStart = Point3D.DistanceSquared(c2.PointAt(startParam), c1.StartPoint);
			double dEnd = Point3D.DistanceSquared(c2.PointAt(endParam), c1.EndPoint);
			Point3D middlePointC2 = c2.PointAt(midParam);
			double dCenter = Point3D.DistanceSquared(middlePointC2, c1.PointAt(c1.Domain.Mid));
			double toler2 = toler * toler;

			// All three sampled points of c1 (start, middle, end) must lie on c2 within toler;
			// distances are compared squared, so toler = 0.01 gives a threshold of 0.0001.
			if (dStart < toler2 && dEnd < toler2 && dCenter < toler2)
			{
				// checking if the curves are concordant
				Vector3D tangCenter1 = c2.TangentAt(midParam);
				Vector3D tangCenter = c1.TangentAt(c1.Domain.Mid);

                // The tangents are compared at the middle of c1 and its projection on c2, because
                // the start tangents were only checked for parallelism, which holds for both same
                // and opposite directions.
                bool oppositeDirection = Vector3D.AreOpposite(tangCenter1, tangCenter, 0.001);


				if (oppositeDirection)
				{
					// bothMatch is set as soon as the directions are opposite, even when the
					// method then returns 1 for a partial overlap.
					bothMatch = true;
					// Checking if curves are perfectly coincident
					if (Point3D.DistanceSquared(c1.StartPoint, c2.EndPoint) < toler2 && Point3D.DistanceSquared(c1.EndPoint, c2.StartPoint) < toler2)
						return 0;
				}
				else
				{
					// Checking if curves are perfectly coincident
					if (Point3D.DistanceSquared(c1.StartPoint, c2.StartPoint) < toler2 && Point3D.DistanceSquared(c1.EndPoint, c2.EndPoint) < toler2)
						return 0;
				}

				// For a closed c2, start and end coincide, so c1 counts as fully coincident when
				// both of its ends touch either end of c2, whatever the direction.
				if (c2.IsClosed)
				{
					if (Point3D.DistanceSquared(c1.StartPoint, c2.EndPoint) < toler2 || Point3D.DistanceSquared(c1.StartPoint, c2.StartPoint) < toler2)
					{
						if (Point3D.DistanceSquared(c1.EndPoint, c2.EndPoint) < toler2 || Point3D.DistanceSquared(c1.EndPoint, c2.StartPoint) < toler2)
							return 0;
					}
				}

				// Curves are partially coincident and overlapping
				return 1;
			}

			// Reached when any of the three sampled points of c1 is farther than toler from c2.
			return -1;
		}

		/// <summary>
		/// Returns the names of all blocks referenced directly or through nested references,
		/// matched ignoring case; an empty entity list gives an empty set.
		/// </summary>
		public static HashSet<string> GetReferencedBlocksNames(IList<Entity> entities, IDictionary<string, Block> blocks, Dictionary<string, Block> parentBlocks = null)
		{
			var blockNames = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
			CollectBlockNames(blocks, blockNames, entities, parentBlocks);

			return blockNames;
		}

		private static void CollectBlockNames(IDictionary<string, Block> blocks, HashSet<string> blockNames, IList<Entity> entList, Dictionary<string, Block> parentBlocks)
		{
			foreach (var ent in entList)
			{
				if (ent is BlockReference)
				{
					var br = (BlockReference)ent;

					blockNames.Add(br.BlockName);
					CollectNestedBlockNames(blocks, br, blockNames, parentBlocks);
				}
			}
		}

		private static void CollectNestedBlockNames(IDictionary<string, Block> blocks, BlockReference br, HashSet<string> blockNames, Dictionary<string, Block> parentBlocks)
		{
			Block brActiveBlock;
            // A name missing from blocks is looked up in parentBlocks only when that dictionary is
            // non-empty; otherwise the indexer on blocks throws KeyNotFoundException for an
            // unknown name.
            if (!blocks.ContainsKey(br.BlockName) && parentBlocks != null && parentBlocks.Count > 0)
				brActiveBlock = parentBlocks[br.BlockName];
			else
				brActiveBlock = blocks[br.BlockName];


			// Recursion has no visited check, so a block that references itself, directly or
			// through others, recurses until the stack overflows.
			CollectBlockNames(blocks, blockNames, brActiveBlock.Entities, parentBlocks);
		}
		#endregion

		/// <summary>
		/// Works level by level: non-block entities of this level go to ret, then the contents of
		/// all referenced blocks are flattened in one recursive call, so output order is
		/// breadth-first by nesting depth.
		/// </summary>
		internal static void FlattenBlockEntities(IList<Entity> entities, BlockKeyedCollection blocks, ref List<Entity> ret)
		{
			if (entities == null || entities.Count == 0)
				return;

			if (ret == null)
				ret = new List<Entity>(entities.Count);

			List<Entity> childEnts = new List<Entity>();
			foreach (Entity ent in entities)
			{
				if (ent is BlockReference)
				{
					BlockReference br = (BlockReference)ent;

					// With no block collection, block references are dropped without being
					// expanded.
					if (blocks != null)
						childEnts.AddRange(blocks[br.BlockName].Entities);
				}
				else
				{
					ret.Add(ent);
				}
			}

			// Recursion stops when a level holds no block references, because the next call sees
			// an empty list.
			FlattenBlockEntities(childEnts, blocks, ref ret);
		}

		internal static void ExtractReferencedCollections(IList<Entity> entities, LayerKeyedCollection activeLayers, BlockKeyedCollection activeBlocks, MaterialKeyedCollection activeMaterials,
			TextStyleKeyedCollection activeTextStyles, LineTypeKeyedCollection activeLineTypes,
			out LayerKeyedCollection newActiveLayers, out BlockKeyedCollection newActiveBlocks, out MaterialKeyedCollection newActiveMaterials,
			out TextStyleKeyedCollection newActiveTextStyles, out LineTypeKeyedCollection newActiveLineTypes,
			bool keepUnused, bool disposeRejected)
		{
			HashSet<string> usedLayers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			HashSet<string> usedBlocks = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			HashSet<string> usedMaterials = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			HashSet<string> usedTextStyles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			HashSet<string> usedLineTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			newActiveLayers = new LayerKeyedCollection();
			newActiveBlocks = new BlockKeyedCollection();
			newActiveMaterials = new MaterialKeyedCollection();
			newActiveTextStyles = new TextStyleKeyedCollection();
			newActiveLineTypes = new LineTypeKeyedCollection();

			// Root block is always used
			if (activeBlocks.HasRootBlock())
			{
				usedBlocks.Add(activeBlocks.RootBlockName);
				newActiveBlocks.SetRootBlock(activeBlocks.RootBlockName);
			}

			// true makes only the outermost call add the materials and line types of every
			// collected layer, after layers from all nesting levels are gathered.
			CollectReferencedNames(entities, activeLayers, activeBlocks, usedLayers, usedBlocks, usedMaterials, usedTextStyles, usedLineTypes, true);

			CopyKeyedItems<Layer>(activeLayers, newActiveLayers, usedLayers, keepUnused, disposeRejected);
			CopyKeyedItems<Block>(activeBlocks, newActiveBlocks, usedBlocks, keepUnused, disposeRejected);
			CopyKeyedItems<Material>(activeMaterials, newActiveMaterials, usedMaterials, keepUnused, disposeRejected);
			CopyKeyedItems<TextStyle>(activeTextStyles, newActiveTextStyles, usedTextStyles, keepUnused, disposeRejected);
			CopyKeyedItems<LinePattern>(activeLineTypes, newActiveLineTypes, usedLineTypes, keepUnused, disposeRejected);
		}

        private static void CollectReferencedNames(IList<Entity> entities, LayerKeyedCollection activeLayers, BlockKeyedCollection activeBlocks,
            HashSet<string> usedLayers, HashSet<string> usedBlocks, HashSet<string> usedMaterials,
            HashSet<string> usedTextStyles, HashSet<string> usedLineTypes,
            bool computeUsedLayerMaterialsLineTypes)
        {
            foreach (Entity ent in entities)
            {
                usedLayers.Add(ent.LayerName);

                // A material name counts as used only when the colour method is byEntity;
                // otherwise the layer supplies it and is covered by the layer pass.
                if (ent.ColorMethod == colorMethodType.byEntity)
                    usedMaterials.Add(ent.MaterialName);

                if (ent.LineTypeMethod == colorMethodType.byEntity)
                    usedLineTypes.Add(ent.LineTypeName);

                Text asText = ent as Text;
                if (asText != null)
                    usedTextStyles.Add(asText.StyleName);

                BlockReference asBlockReference = ent as BlockReference;
                if (asBlockReference != null)
                {
                    usedBlocks.Add(asBlockReference.BlockName);

                    // Looked up before the attributes are read, so an unknown block name makes the
                    // indexer fail before nested names are collected.
                    Block activeBlock = activeBlocks[asBlockReference.BlockName];

                    if (asBlockReference.Attributes != null)
                    {
                        foreach (KeyValuePair<string, AttributeReference> attRef in asBlockReference.Attributes)
                        {
                            usedTextStyles.Add(attRef.Value.StyleName);
                            usedLayers.Add(attRef.Value.LayerName);
                        }
                    }

                    CollectReferencedNames(activeBlock.Entities, activeLayers, activeBlocks,
                        usedLayers, usedBlocks, usedMaterials, usedTextStyles, usedLineTypes,
                        false);
                }
            }

            if (computeUsedLayerMaterialsLineTypes)
            {
                foreach (string usedLayer in usedLayers)
                {
                    // Every collected layer name, including attribute layers, is looked up here,
                    // so each must exist in activeLayers.
                    Layer l = activeLayers[usedLayer];
                    usedMaterials.Add(l.MaterialName);
                    usedLineTypes.Add(l.LineTypeName);
                }
            }
        }

		private static void CopyKeyedItems<T>(EyeshotKeyedCollection<T> activeItems, EyeshotKeyedCollection<T> newActiveItems, HashSet<string> usedItems, bool keepUnused, bool disposeRejected)
			where T: IKeyedCollectionItem<T>
		{
			// Empty and null names are taken out so they never become lookup keys; usedKeys is a
			// lazy query and is evaluated again on every Contains call in the loop below.
			IEnumerable<string> usedKeys = usedItems.Except(new List<string>() { String.Empty }).Except(new List<string>() { null });
			// keepUnused keeps the existing collection order and silently skips names that have no
			// item; the other branch follows set order and requires every used name to exist.
			if (keepUnused)
			{
				foreach (T item in activeItems)
				{
					if (usedKeys.Contains(item.GetKey()))
						newActiveItems.Add(item);
					else if (disposeRejected && item is IDisposable)
						((IDisposable)item).Dispose();
				}
			}
			else
			{
				foreach (string itemId in usedKeys)
				{
					newActiveItems.Add(activeItems[itemId]);
				}

				if (disposeRejected)
				{
					// Except is evaluated fully by ToList before disposal starts, so disposing
					// does not change the sequence being enumerated.
					var rejected = activeItems.Except(newActiveItems).Where(item => item is IDisposable).Cast<IDisposable>().ToList();
					foreach (var item in rejected)
						item.Dispose();
				}
			}

		}

		/// <summary>
		/// Remaps a float into a byte
		/// </summary>
		internal static byte ToByteScale(float value, float newRangeMin, float newRangeMax)
		{
			float newRange = newRangeMax - newRangeMin;

			// Linear map from [newRangeMin, newRangeMax] to 0..255; for range 0..1 a value of 0.5
			// gives 127.5, truncated to 127. Equal bounds divide by zero.
			return (byte)(((value - newRangeMin) * Byte.MaxValue) / newRange);
		}

		/// <summary>
		/// Remaps a byte into a ushort
		/// </summary>
		internal static ushort ToUShortScale(byte value, byte newRangeMin, byte newRangeMax)
		{
			int newRange = newRangeMax - newRangeMin;

			// Same mapping onto 0..65535 in integer arithmetic; for range 0..255 a value of 128
			// gives 128*65535/255 = 32896. Equal bounds throw DivideByZeroException.
			return (ushort)(((value - newRangeMin) * ushort.MaxValue) / newRange);
		}

		#region API

		/// <summary>
		/// Compute items count. Blocks count is decomposed to items count
		/// </summary>
		public static int ComputeItemsCount(IEnumerable<Entity> entList, BlockKeyedCollection blocks)
		{
			int cnt = 0;
			foreach (Entity ent in entList)
			{
				if (ent is BlockReference)
				{
					// References to blocks not found in the collection add nothing, and an empty
					// block contributes 0.
					if (blocks.TryGetValue(((BlockReference)ent).BlockName, out Block blk))
						cnt += ComputeItemsCount(blk.Entities, blocks);
				}
				else
					cnt++;
			}

			return cnt;
		}

		public static int ComputeVisibleItemsCount(IEnumerable<Entity> entList, BlockKeyedCollection blocks, LayerKeyedCollection layers)
		{
			int cnt = 0;
			foreach (Entity ent in entList)
			{
				// Visibility is checked only for top-level entities; entities inside a visible
				// block reference are all counted, whatever their own or their layer's visibility.
				if (ent.Visible && layers.GetLayerOrDefault(ent.LayerName).Visible)
				{
					if (ent is BlockReference)
					{
						if (blocks.TryGetValue(((BlockReference)ent).BlockName, out Block blk))
							cnt += ComputeItemsCount(blk.Entities, blocks);
					}
					else
						cnt++;
				}
			}

			return cnt;
		}

		/// <summary>
		/// Counts the nodes holding entities, the nodes holding only block references and the total number of items
		/// </summary>
		public static void CountNodes(IList<Entity> entList, BlockKeyedCollection blocks, out int fullNodeCount, out int emptyNodeCount, out int totalObjectCount)
		{
			fullNodeCount = 0;
			emptyNodeCount = 0;
			// Each entity list, the top list and every referenced block's contents per reference,
			// counts as one node: empty when it holds only block references or nothing, full
			// otherwise.
			CountNodesRecursive(entList, blocks, ref fullNodeCount, ref emptyNodeCount);
			totalObjectCount = ComputeItemsCount(entList, blocks);
		}

		private static void CountNodesRecursive(IEnumerable<Entity> entList, BlockKeyedCollection blocks, ref int fullNodeCount, ref int emptyNodeCount)
		{
			bool hasOnlyChilds = true;
			foreach (Entity ent in entList)
			{
				if (ent is BlockReference)
				{
					if (blocks.TryGetValue(((BlockReference)ent).BlockName, out Block blk))
						CountNodesRecursive(blk.Entities, blocks, ref fullNodeCount, ref emptyNodeCount);
				}
				else
					hasOnlyChilds = false;
			}

			// An empty list also counts as an empty node, because hasOnlyChilds starts true.
			if (hasOnlyChilds)
				emptyNodeCount++;
			else
				fullNodeCount++;
		}

		/// <summary>
		/// Gets Lines tangent to two input Circles in plane.
		/// Both inputs can be devDept.Eyeshot.Entities.Circle or devDept.Eyeshot.Entities.Arc.
		/// </summary>
		/// <param name="c1">First circle/arc</param>
		/// <param name="c2">Second circle/arc</param>
		/// <exception cref="EyeshotException">Thrown when the input circles are not in the same plane</exception>
		/// <returns>Array of devDept.Eyeshot.Entities.Line</returns>
		/// <see cref="GetCirclesTangentToTwoCircles"/>
		public static Line[] GetLinesTangentToTwoCircles(Circle c1, Circle c2)
		{
			// The plane check uses a fixed absolute tolerance of 0.1, not the scale-relative
			// tolerance used below.
			if (!c1.IsInPlane(c2.Plane, 0.1))
				throw new EyeshotException(geometry.circles_not_on_same_plane);

			List<Line> tangentLines = new List<Line>();

			Line[] preliminaryTangent; // fills preliminaryTangent
			double scaleLength;
			int size = ComputeTangentLines(c1, c2, out preliminaryTangent, out scaleLength);

			// Tolerance relative to the larger of the big radius and centre distance; scaleLength
			// = 50 gives 0.00005.
			double toler = scaleLength * 0.000001;

			bool c1IsArc = c1 is Arc;
			bool c2IsArc = c2 is Arc;

			switch (size)
			{
				case 0:
					return new Line[0];
				// With a single tangent line ComputeTangentLines stores it in slot 3, and the arc
				// check uses its midpoint because its ends are not on the circles.
				case 1:
					AddValidTangentLine(c1, c2, preliminaryTangent[3], tangentLines, false, c1IsArc, c2IsArc, toler);
					break;
				case 2:
					AddValidTangentLine(c1, c2, preliminaryTangent[0], tangentLines, true, c1IsArc, c2IsArc, toler);
					AddValidTangentLine(c1, c2, preliminaryTangent[1], tangentLines, true, c1IsArc, c2IsArc, toler);
					break;
				case 3:
					AddValidTangentLine(c1, c2, preliminaryTangent[0], tangentLines, true, c1IsArc, c2IsArc, toler);
					AddValidTangentLine(c1, c2, preliminaryTangent[1], tangentLines, true, c1IsArc, c2IsArc, toler);
					// Slot 2 is the line through the touching point of externally tangent circles;
					// its ends lie off the circles, so its midpoint is tested instead.
					AddValidTangentLine(c1, c2, preliminaryTangent[2], tangentLines, false, c1IsArc, c2IsArc, toler);
					break;
				case 4:
					AddValidTangentLine(c1, c2, preliminaryTangent[0], tangentLines, true, c1IsArc, c2IsArc, toler);
					AddValidTangentLine(c1, c2, preliminaryTangent[1], tangentLines, true, c1IsArc, c2IsArc, toler);
					AddValidTangentLine(c1, c2, preliminaryTangent[2], tangentLines, true, c1IsArc, c2IsArc, toler);
					AddValidTangentLine(c1, c2, preliminaryTangent[3], tangentLines, true, c1IsArc, c2IsArc, toler);
					break;
			}

			return tangentLines.ToArray();
		}

		private static void AddValidTangentLine(Circle c1, Circle c2, Line preliminaryTangent, List<Line> tangentLines, bool checkEndPoints, bool c1IsArc, bool c2IsArc, double toler)
		{
			if (checkEndPoints)
			{
				// For arcs, a line is kept only when its tangent point lies on the arc part; full
				// circles accept every line.
				if ((!c1IsArc || preliminaryTangent.StartPoint.IsOnCurve(c1, toler)) && (!c2IsArc || preliminaryTangent.EndPoint.IsOnCurve(c2, toler)))
					tangentLines.Add(preliminaryTangent);
			}
			else if ((!c1IsArc || preliminaryTangent.MidPoint.IsOnCurve(c1, toler)) && (!c2IsArc || preliminaryTangent.MidPoint.IsOnCurve(c2, toler)))
				tangentLines.Add(preliminaryTangent);
		}

		/// <summary>
		/// Gets the Lines tangent to two input circles and returns their number.
		/// </summary>
		/// <param name="c1">First circle</param>
		/// <param name="c2">Second circle</param>
		/// <param name="tangentArray">Output lines tangent to the two circles</param>
		/// <returns>The number of tangent lines found</returns>
		public static int GetLinesTangentToTwoCircles(Circle c1, Circle c2, out Line[] tangentArray)
		{
			if (!c1.IsInPlane(c2.Plane, 0.1))
				throw new EyeshotException(geometry.circles_not_on_same_plane);

			// the number of lines tangent to two circles
			double scaleLength;
			// Unlike the overload above, lines are not filtered against arc extents, and unused
			// slots of the four-element array stay null.
			return ComputeTangentLines(c1, c2, out tangentArray, out scaleLength);
		}

		private static int ComputeTangentLines(Circle c1, Circle c2, out Line[] tangentArray, out double scaleLength)
		{
			tangentArray = new Line[4];

			// find the larger and the smaller circles
			bool biggerC1 = (c1.Radius > c2.Radius);
			Circle bigC = biggerC1 ? c1 : c2;
			Circle smallC = biggerC1 ? c2 : c1;
			double bigR = bigC.Radius;
			double smallR = smallC.Radius;
			double distCenters = smallC.Center.DistanceTo(bigC.Center);

			// Using the larger of radius and centre distance keeps the tolerance meaningful both
			// for large circles close together and for small circles far apart.
			scaleLength = Math.Max(bigR, distCenters);
			double toler = scaleLength * 0.000001;

			// if the circles are not distincted and with different radius 
			if (Compare(toler, bigR - smallR, distCenters) > 0 || Compare(toler, 0, distCenters) == 0)
				return 0;

			Line l = new Line(bigC.Center.Clone() as Point3D, smallC.Center.Clone() as Point3D);
			Vector3D v;
			// circ3 has the segment between the centres as diameter, so any point on it sees both
			// centres at a right angle, which is the tangency condition.
			Circle circ3 = new Circle(bigC.Plane, l.MidPoint, distCenters / 2);

			// Disjoint circles give four lines: two outer ones from ComputeTangentLinePair and two
			// crossing ones through the intersections of circ3 with a circle of radius bigR +
			// smallR.
			if (Compare(toler, c1.Radius + c2.Radius, distCenters) == -1)
			{
                Line[] lineSmallR;
                ComputeTangentLinePair(bigC, smallC, circ3, toler, biggerC1, out lineSmallR);
				// calculate the point of intersection between circ3 and the other circle
				Circle circ4 = new Circle(bigC.Plane, bigC.Center.Clone() as Point3D, bigR + smallR);
				Point3D intPoint1;
				Point3D intPoint2;
				CompositeCurve.IntersectionCircleCircle(circ3, circ4, circ3.Plane, out intPoint1, out intPoint2);

				Line tang1 = new Line(smallC.Center.Clone() as Point3D, intPoint1);
				Line tang2 = new Line(smallC.Center.Clone() as Point3D, intPoint2);
				Vector3D v1 = new Vector3D(intPoint1, bigC.Center);
				Vector3D v2 = new Vector3D(intPoint2, bigC.Center);
				v1.Normalize();
				v2.Normalize();
				// Each crossing line is shifted by smallR toward the big centre so that it moves
				// off the centre of the small circle onto its boundary.
				tang1.Translate(smallR * v1);
				tang2.Translate(smallR * v2);

				// Reversal makes every line run from c1 to c2, whichever circle is larger.
				if (biggerC1)
				{
					tang1.Reverse();
					tang2.Reverse();
				}

				tangentArray[0] = lineSmallR[0];
				tangentArray[1] = lineSmallR[1];
				tangentArray[2] = tang2;
				tangentArray[3] = tang1;

				return 4;
			}
			else if (Compare(toler, distCenters, c1.Radius + c2.Radius) == 0)
			{
                Line[] lineSmallR;
				// calculate the point of tangency between the two circles
                ComputeTangentLinePair(bigC, smallC, circ3, toler, biggerC1, out lineSmallR);
				v = l.StartTangent;
				// For externally touching circles the touching point lies bigR along the centre
				// line from the big centre; the third tangent is perpendicular there, with
				// half-length bigR.
				Point3D tP = (bigC.Center.Clone() as Point3D) + bigR * v;

				Vector3D xVersor = Vector3D.Cross(v, smallC.Plane.AxisZ);
				xVersor.Normalize();

				Line tang3 = new Line(tP + bigR * xVersor, tP - bigR * xVersor);

				tangentArray[0] = lineSmallR[0];
				tangentArray[1] = lineSmallR[1];
				tangentArray[2] = tang3;

				return 3;
			}
			else if (Compare(toler, bigR - smallR, distCenters) == -1)
			{
                Line[] lineSmallR;
                ComputeTangentLinePair(bigC, smallC, circ3, toler, biggerC1, out lineSmallR);

				tangentArray[0] = lineSmallR[0];
				tangentArray[1] = lineSmallR[1];

				return 2;
			}
			else
			{
				// Remaining case: internally touching circles, one shared tangent through the
				// touching point, stored in slot 3.
				v = l.StartTangent;

				Vector3D xVersor = Vector3D.Cross(l.StartTangent, smallC.Plane.AxisZ);
				xVersor.Normalize();

				Point3D tP = bigC.Center + bigR * v;
				Line tang4 = new Line(tP + bigR * xVersor, tP - bigR * xVersor);

				tangentArray[3] = tang4;

				return 1;
			}
		}

        private static void ComputeTangentLinePair(Circle circle1, Circle circle2, Circle circle3, double tolerance, bool reverse, out Line[] lineArray)
        {
            lineArray = new Line[2];

            Line l1, l2;
            Vector3D direct1;
            Vector3D direct2;

            // Equal radii leave no circle to intersect with, since the offset circle would have
            // radius 0; the outer tangents are the centre line shifted by the radius to each side.
            if (Compare(tolerance, circle1.Radius, circle2.Radius) == 0)
            {
                l1 = new Line(circle2.Center.Clone() as Point3D, circle1.Center.Clone() as Point3D);
                l2 = l1.Clone() as Line;
                direct2 = Vector3D.Cross(new Vector3D(circle2.Center.Clone() as Point3D, circle1.Center.Clone() as Point3D), circle2.Plane.AxisZ);
                direct2.Normalize();
                direct1 = -1 * direct2;
            }
            else
            {
                // Tangent points of the outer lines come from intersecting circ3 with a circle of
                // radius r1 - r2 around circle1's centre, then shifting by circle2's radius.
                Circle circEq = new Circle(circle1.Plane, circle1.Center.Clone() as Point3D, circle1.Radius - circle2.Radius);

                Point3D intPoint1;
                Point3D intPoint2;
                CompositeCurve.IntersectionCircleCircle(circle3, circEq, circle3.Plane, out intPoint1, out intPoint2);

                l1 = new Line(circle2.Center.Clone() as Point3D, intPoint1);
                l2 = new Line(circle2.Center.Clone() as Point3D, intPoint2);

                direct1 = new Vector3D(circle1.Center.Clone() as Point3D, intPoint1.Clone() as Point3D);
                direct2 = new Vector3D(circle1.Center.Clone() as Point3D, intPoint2.Clone() as Point3D);
                direct1.Normalize();
                direct2.Normalize();
            }

            l1.Translate(circle2.Radius * direct1);
            l2.Translate(circle2.Radius * direct2);

            if (reverse)
            {
                l1.Reverse();
                l2.Reverse();

                // When reversed, the two lines also swap places so their order stays consistent
                // with the non-reversed case.
                lineArray[0] = l2;
                lineArray[1] = l1;
            }
            else
            {
                lineArray[0] = l1;
                lineArray[1] = l2;
            }
        }

        /// <summary>
        /// Gets Circles tangent to two input Circles in plane.
        /// Both inputs can be devDept.Eyeshot.Entities.Circle or devDept.Eyeshot.Entities.Arc. 
        /// </summary>
        /// <param name="c1">First circle/Arc</param>
        /// <param name="c2">Second circle/Arc</param>
        /// <param name="radius">The radius of the circles to find</param>
        /// <param name="trim">Set true to trim end curves to the two input circles</param>
        /// <returns>Array of devDept.Eyeshot.Entities.Circle</returns>
        /// <see cref="GetLinesTangentToTwoCircles"/>
        public static Circle[] GetCirclesTangentToTwoCircles(Circle c1, Circle c2, double radius, bool trim, bool flip = false)
        {
            List<Circle> ciTangentus;

            double scaleLength;

            Circle[] ciTangentusInternal;
            // Both calls write scaleLength; the value from the second call sets the tolerance.
            int numInternalCircles = CalculateTangentCircles(c1, c2, radius, true, out ciTangentusInternal, out scaleLength);

            Circle[] ciTangentusExternal;
            int numExternalCircles = CalculateTangentCircles(c1, c2, radius, false, out ciTangentusExternal, out scaleLength);

            double toler = scaleLength * 0.000001;

            ciTangentus = new List<Circle>(numInternalCircles + numExternalCircles);

            for (int i = 0; i < (ciTangentusInternal.Length + ciTangentusExternal.Length); i++)
            {
                Circle ciTangentusCurrent = i < ciTangentusInternal.Length
                    ? ciTangentusInternal[i]
                    : ciTangentusExternal[i - ciTangentusInternal.Length];

                // Unused array slots may be null and are skipped.
                if (ciTangentusCurrent == null)
                    continue;

                bool areTangentusValid = AreTangentPointsOnCurves(c1, c2, ciTangentusCurrent, c1 is Arc, c2 is Arc, toler);
                if (areTangentusValid)
                    ciTangentus.Add(ciTangentusCurrent);
            }

            if (trim)
            {
                for(int i=0; i<ciTangentus.Count; i++)
                {
                    Circle ciTangentusCurrent = ciTangentus[i];
                    Vector3D rVersor = new Vector3D(ciTangentusCurrent.Center.Clone() as Point3D, c2.Center.Clone() as Point3D);
                    rVersor.Normalize();

                    // When c2 contains the tangent circle's centre and is larger, the contact
                    // point is on the far side, so the direction toward c2's centre is flipped.
                    if (c2.Radius > ciTangentusCurrent.Radius && c2.Radius > ciTangentusCurrent.Center.DistanceTo(c2.Center))
                        rVersor.Negate();

                    Point3D ciTangentusPoint = ciTangentusCurrent.Center + ciTangentusCurrent.Radius * rVersor;
                    Arc ciTangentusPointArc;
                    CreateTrimmedArc(ciTangentusPoint, ciTangentus[i], out ciTangentusPointArc, flip);

                    // With trim, each circle is replaced by an arc built from the contact point
                    // with c2 and the circle; flip is passed through to CreateTrimmedArc.
                    ciTangentus[i] = ciTangentusPointArc;
                }
            }

            return ciTangentus.ToArray();

            // The arc of the tangent circle from its contact point with c1 (found as the one with
            // c2 above) to the given contact point with c2; flip runs it the other way round.
            void CreateTrimmedArc(Point3D secondPoint, Circle circle, out Arc arc, bool reverse)
            {
                Vector3D dir = new Vector3D(circle.Center.Clone() as Point3D, c1.Center.Clone() as Point3D);
                dir.Normalize();

                if (c1.Radius > circle.Radius && c1.Radius > circle.Center.DistanceTo(c1.Center))
                    dir.Negate();

                Point3D firstPoint = circle.Center + circle.Radius * dir;
                arc = new Arc(circle.Plane, circle.Center, circle.Radius, firstPoint, secondPoint, reverse);
            }
        }

        /// <summary>
        /// Circles of the given radius, in the plane of c1, tangent to both circles: from outside
        /// of both when enclosing is false, enclosing both when it is true. Returns how many were
        /// found (0 to 2); scaleLength is the largest of the radii and the distance of the centres.
        /// </summary>
        private static int CalculateTangentCircles(Circle c1, Circle c2, double radius, bool enclosing, out Circle[] circles, out double scaleLength)
        {
            circles = new Circle[2];

            Vector3D u = new Vector3D(c1.Center, c2.Center);
            double d = u.Length;
            scaleLength = Math.Max(Math.Max(radius, d), Math.Max(c1.Radius, c2.Radius));
            double toler = scaleLength * 0.000001;

            if (d <= toler)
                return 0;

            // The wanted centre is at d1 from c1's centre and at d2 from c2's.
            double d1 = enclosing ? radius - c1.Radius : radius + c1.Radius;
            double d2 = enclosing ? radius - c2.Radius : radius + c2.Radius;
            if (d1 < 0 || d2 < 0)
                return 0;

            u.Normalize();
            Vector3D v = Vector3D.Cross(c1.Plane.AxisZ, u);
            v.Normalize();

            double a = (d1 * d1 - d2 * d2 + d * d) / (2 * d);
            double h2 = d1 * d1 - a * a;
            if (h2 < -toler * scaleLength)
                return 0;

            double h = h2 > 0 ? Math.Sqrt(h2) : 0;
            Point3D foot = c1.Center + a * u;

            circles[0] = new Circle(c1.Plane, foot + h * v, radius);
            if (h <= toler)
                return 1;

            circles[1] = new Circle(c1.Plane, foot - h * v, radius);
            return 2;
        }

        /// <summary>
        /// Tells if the points where the tangent circle touches c1 and c2 lie on them; only the
        /// arcs among them are checked, a full circle is touched anywhere.
        /// </summary>
        private static bool AreTangentPointsOnCurves(Circle c1, Circle c2, Circle tangent, bool c1IsArc, bool c2IsArc, double toler)
        {
            return (!c1IsArc || TouchPoint(c1, tangent).IsOnCurve(c1, toler)) && (!c2IsArc || TouchPoint(c2, tangent).IsOnCurve(c2, toler));
        }

        /// <summary>
        /// The point where the tangent circle touches the circle: on the line of their centres, on
        /// the side of the circle that lies at the tangent circle's radius from its centre.
        /// </summary>
        private static Point3D TouchPoint(Circle circle, Circle tangent)
        {
            Vector3D dir = new Vector3D(circle.Center, tangent.Center);
            dir.Normalize();

            Point3D near = circle.Center + circle.Radius * dir;
            Point3D far = circle.Center - circle.Radius * dir;

            return Math.Abs(near.DistanceTo(tangent.Center) - tangent.Radius) <= Math.Abs(far.DistanceTo(tangent.Center) - tangent.Radius) ? near : far;
        }
    }

    #endregion
}
