using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry.Utilities.OrientedBoundingBox;
using devDept.Graphics;

namespace devDept.Geometry
{
	/// <summary>
	/// Provides some utility functions.
	/// </summary>
	public partial class UtilityEx : Utility
	{
		/// <summary>
		/// Evaluates the overlap status of two intersecting curves, determining whether they are nearly identical, 
		/// partially overlap (same direction or opposite direction), or do not significantly overlap.
		/// </summary>
		/// <param name="testPoly">Polyline representing the curve to test for overlaps with the base curve</param>
		/// <param name="basePoly">Polyline representing the base curve</param>
		/// <param name="limitDist">Absolute distance to extend the interval around basePoly for overlap candidates</param>
		/// <param name="isOpposite">Output: indicates if the overlap candidates are in opposite directions</param>
		/// <param name="userFree">Output parameter to store the t parameter of the start of testPoly on basePoly.</param>
		/// <param name="mid2Free">Output parameter to store the t parameter of the end of testPoly on basePoly. Set to -1 if not computed.</param>
		/// <param name="userFree2">Output parameter to store the t parameter of the middle of testPoly on basePoly. Set to -1 if not computed.</param>
		/// <returns>Integer indicating the overlap status:
		/// 0: Curves are nearly identical
		/// 1: Curves partially overlap (same or opposite direction)
		/// -1: No significant overlap</returns>
		internal static int CompareCoincidentCurves(ICurve testPoly, ICurve basePoly, double limitDist, ref bool isOpposite, out double userFree, out double mid2Free, out double userFree2)
		{
			isOpposite = false;

			mid2Free = userFree2 = -1;

			basePoly.ClosestPointTo(testPoly.StartPoint, out userFree);

			// The start point's tangent must match the base tangent at its projection; a mismatch
			// means the curves only cross, unless the projection landed on a closed curve's seam.
			if (!Vector3D.AreParallel(testPoly.StartTangent, basePoly.TangentAt(userFree), 0.001))
			{
				// On a closed base curve the start point may project onto either end of the
				// domain, where the tangent at the projected parameter can belong to the other
				// side of the seam, so both ends are checked before rejecting.
				if (basePoly.IsClosed)
				{
					// Projection clamped to the domain start: the start tangent is compared with
					// the base end tangent as well, since the same point also closes the curve.
					if (basePoly.Domain.Low >= userFree && !Vector3D.AreParallel(testPoly.StartTangent, basePoly.EndTangent, 0.001))
					{
						return -1;// not overlapping
					}

					// Projection clamped to the domain end: the start tangent is compared with the
					// base start tangent as well, for the same seam reason.
					if (basePoly.Domain.High <= userFree && !Vector3D.AreParallel(testPoly.StartTangent, basePoly.StartTangent, 0.001))
					{
						return -1;// not overlapping
					}
				}
				else
				{
					// An open base curve has no seam, so a tangent mismatch is final.
					return -1;// not overlapping
				}
			}

            // The end and midpoint projections are computed only once the start check has passed;
            // until then both stay at -1.
            basePoly.ClosestPointTo(testPoly.EndPoint, out mid2Free);
            basePoly.ClosestPointTo(testPoly.PointAt(testPoly.Domain.Mid), out userFree2);

            double distSquared1 = Point3D.DistanceSquared(basePoly.PointAt(userFree), testPoly.StartPoint);
            double distSquared2 = Point3D.DistanceSquared(basePoly.PointAt(mid2Free), testPoly.EndPoint);
            Point3D closestPoly3 = basePoly.PointAt(userFree2);
            double distSquared3 = Point3D.DistanceSquared(closestPoly3, testPoly.PointAt(testPoly.Domain.Mid));

            // Distances are compared squared to avoid square roots, so the limit is squared too,
            // e.g. limitDist 0.01 gives 1e-4.
            double testDist = limitDist * limitDist;
            // Floor of 1e-12 (a distance of 1e-6) keeps a zero or tiny limitDist from rejecting
            // curves that coincide within rounding.
            if (testDist < 1e-12)
                testDist = 1e-12;

            // All three sample points (start, end, middle) must lie near the base curve; checking
            // the ends alone would accept a curve that bows away between them.
            if (distSquared1 < testDist && distSquared2 < testDist && distSquared3 < testDist)
            {
                // the closestPoly3 is an actual candidate
                Vector3D direction2 = basePoly.TangentAt(userFree2);
                // Direction is taken at the midpoint rather than at the start, because the start
                // may sit on a closed curve's seam where the base tangent is ambiguous.
                Vector3D direction3 = testPoly.TangentAt(testPoly.Domain.Mid);

                // Opposite tangents mean the test curve runs backwards along the base, so its
                // start is compared with the base end and vice versa.
                if (Vector3D.AreOpposite(direction2, direction3, 0.001))
                {
                    isOpposite = true;

                    // Identical only when the reversed extremes both match; otherwise the curves
                    // just overlap in reverse.
                    if (Point3D.DistanceSquared(testPoly.StartPoint, basePoly.EndPoint) < testDist &&
                        Point3D.DistanceSquared(testPoly.EndPoint, basePoly.StartPoint) < testDist)
                        return 0; // they are the same (by testing the extremes)
                }
                else
                {

                    // Same direction: identical when start matches start and end matches end.
                    if (Point3D.DistanceSquared(testPoly.StartPoint, basePoly.StartPoint) < testDist &&
                        Point3D.DistanceSquared(testPoly.EndPoint, basePoly.EndPoint) < testDist)
                        return 0; // they are the same (by testing the extremes)
                }


				// On a closed base curve the start and end points coincide, so an extreme of the
				// test curve may match either base extreme; any such pairing of both test extremes
				// counts as identical.
				if (basePoly.IsClosed)
				{
					if (Point3D.DistanceSquared(testPoly.StartPoint, basePoly.EndPoint) < testDist ||
						Point3D.DistanceSquared(testPoly.StartPoint, basePoly.StartPoint) < testDist)
					{
						if (Point3D.DistanceSquared(testPoly.EndPoint, basePoly.EndPoint) < testDist||
							Point3D.DistanceSquared(testPoly.EndPoint, basePoly.StartPoint) < testDist)
						{
							return 0; // they are the same (by testing the extremes moving along the closed curve)
						}
					}

				}

				// All samples lie on the base curve but the extremes differ, so the test curve
				// covers only part of it; isOpposite reports the direction.
				return 1; // test line overlapping (same/opposite direction)
			}

			// At least one sample point is farther than limitDist from the base curve.
			return -1; // test line not overlapping
		}

		/// <summary>
		/// Gets the set of blocks name referenced by the blocks' hierarchy of the specified list of entities.
		/// </summary>
		/// <param name="entities">List of entities from which to move down the blocks hierarchy.</param>
		/// <param name="blocks">The blocks indexed by their name.</param>
		/// <param name="parentBlocks">Parent blocks (the ones being blocknewed, if any). This parameter is used only for block-newing.</param>
		/// <returns>Set of blocks name referenced by the blocks' hierarchy of the specified entity.</returns>
		public static HashSet<string> GetReferencedBlocksNames(IList<Entity> entities, Dictionary<string, Block> blocks, Dictionary<string, Block> parentBlocks = null)
		{
			// Names are matched ignoring case, so references differing only in case are collected
			// once.
			HashSet<string> nameList = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
			CollectBlockNames(blocks, nameList, entities, parentBlocks);
			return nameList;
		}

		/// <summary>
		/// Inner routine called by <see cref="GetReferencedBlocksNames"/>.
		/// </summary>
		/// <param name="blocks">The blocks indexed by their name.</param>
		/// <param name="nameList">Block names set.</param>
		/// <param name="entList">List of entities from which to move down the blocks hierarchy.</param>
		/// <param name="parentBlocks">Parent blocks (the ones being blocknewed, if any). This parameter is used only for block-newing.</param>
		private static void CollectBlockNames(Dictionary<string, Block> blocks, HashSet<string> nameList, IList<Entity> entList, Dictionary<string, Block> parentBlocks)
		{
			foreach (Entity ent in entList)
			{
				if (ent is BlockReference blockRef)
				{
					// The name is added before descending, so a block referenced several times is
					// still listed once, though its contents are walked again each time.
					nameList.Add(blockRef.BlockName);
					ResolveAndCollectBlocks(blocks, blockRef, nameList, parentBlocks);
				}
			}
		}

		/// <summary>
		/// Inner routine called by <see cref="CollectBlockNames"/>.
		/// </summary>
		/// <param name="blocks">The blocks indexed by their name.</param>
		/// <param name="blockRef"><see cref="BlockReference"/> for which the referenced block's entities are inspected.</param>
		/// <param name="nameList">Block names set.</param>
		/// <param name="parentBlocks">Parent blocks (the ones being blocknewed, if any). This parameter is used only for block-newing.</param>
		private static void ResolveAndCollectBlocks(Dictionary<string, Block> blocks, BlockReference blockRef, HashSet<string> nameList, Dictionary<string, Block> parentBlocks)
		{
			Block i;

			// A name missing from blocks is looked up in parentBlocks only when that dictionary
			// holds entries; otherwise the indexer on blocks throws for an unknown name.
			if (!blocks.ContainsKey(blockRef.BlockName) && parentBlocks != null && parentBlocks.Count > 0)
				i = parentBlocks[blockRef.BlockName];
			else
				i = blocks[blockRef.BlockName];

			// Recursion ends only when a block holds no block references; a block that refers back
			// to itself is never stopped here.
			CollectBlockNames(blocks, nameList, i.Entities, parentBlocks);
		}

		/// <summary>
		/// Flattens the block hierarchy, only entities are returned in 'entities_noBlocks'.
		/// </summary>
		/// <param name="entList">List of entities from which to move down the blocks hierarchy.</param>
		/// <param name="blocks">The blocks indexed by their name.</param>
		/// <param name="entities_noBlocks">Hash list with all the entities from the various layers (i.e. no block references).</param>
		internal static void FlattenEntities(IList<Entity> entList, BlockKeyedCollection blocks, HashSet<Entity> entities_noBlocks)
		{
			// Also the recursion end: each level passes on only the contents of the blocks met at
			// that level.
			if (entList == null || entList.Count == 0)
				return;

			// A set created here is local and discarded, so callers must pass their own set to
			// receive results.
			if (entities_noBlocks == null)
				entities_noBlocks = new HashSet<Entity>(entList.Count);

			List<Entity> newEnts = new List<Entity>();

			foreach (Entity e in entList)
			{
				if (e is BlockReference b)
				{
					// With no blocks, references are dropped rather than expanded.
					if (blocks != null)
						newEnts.AddRange(blocks[b.BlockName].Entities);
				}
				else
				{
					// A HashSet keeps each entity once, even when a block is inserted several
					// times.
					entities_noBlocks.Add(e);
				}
			}

			// Block contents are expanded one nesting level per call, breadth first.
			FlattenEntities(newEnts, blocks, entities_noBlocks);
		}

		/// <summary>
		/// Gets a duplicate of specified entities, layers and blocks. Note: attached blocks won't be copied.
		/// </summary>
		/// <param name="sourceEntities">Entities to be duplicated.</param>
		/// <param name="sourceLayers">Layers to be duplicated.</param>
		/// <param name="sourceBlocks">Blocks to be duplicated.</param>
		/// <param name="sourceMaterials">Materials to be duplicated.</param>
		/// <param name="sourceTextStyles">Text styles to be duplicated.</param>
		/// <param name="sourceLineTypes">Line types to be duplicated.</param>
		/// <param name="sourceHatchPatterns">Hatch patterns to be duplicated.</param>
		/// <param name="newLayers">Duplicated layers.</param>
		/// <param name="newBlocks">Duplicated blocks.</param>
		/// <param name="newMaterials">Duplicated materials.</param>
		/// <param name="newTextStyles">Duplicated text styles.</param>
		/// <param name="newLineTypes">Duplicated line types.</param>
		/// <param name="newHatchPatterns">Duplicated hatch patterns.</param>
		/// <param name="referencedBlocksOnly">If set to <see langword="true"/>, the source collections are scanned keeping the referenced items in their original order; otherwise the referenced items are looked up by name.</param>
		/// <param name="disposeUnreferenced">Indicates whether to dispose the source items that aren't referenced by the specified entities.</param>
		internal static void CopyUsedResources(IList<Entity> sourceEntities, LayerKeyedCollection sourceLayers, BlockKeyedCollection sourceBlocks, MaterialKeyedCollection sourceMaterials, TextStyleKeyedCollection sourceTextStyles, LineTypeKeyedCollection sourceLineTypes, HatchPatternKeyedCollection sourceHatchPatterns, out LayerKeyedCollection newLayers, out BlockKeyedCollection newBlocks, out MaterialKeyedCollection newMaterials, out TextStyleKeyedCollection newTextStyles, out LineTypeKeyedCollection newLineTypes, out HatchPatternKeyedCollection newHatchPatterns, bool referencedBlocksOnly, bool disposeUnreferenced)
		{
			HashSet<string> entityLayerNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			HashSet<string> referencedBlockNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			HashSet<string> entityMaterialNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			HashSet<string> entityTextStyleNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			HashSet<string> entityLineTypeNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			HashSet<string> entityHatchPatternNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			newLayers = new LayerKeyedCollection();
			newBlocks = new BlockKeyedCollection();
			newMaterials = new MaterialKeyedCollection();
			newTextStyles = new TextStyleKeyedCollection();
			newLineTypes = new LineTypeKeyedCollection();
			newHatchPatterns = new HatchPatternKeyedCollection();

			// setting root block name if defined
			if (sourceBlocks.IsRootDefined())
			{
				// The root block is always kept, even when no entity refers to it.
				referencedBlockNames.Add(sourceBlocks.RootBlockName);
				newBlocks.SetRootBlock(sourceBlocks.RootBlockName);
			}

			// Layer components are added only at the top call; nested calls pass false so the
			// layer pass runs once after every name is gathered.
			CollectUsedNames(sourceEntities, sourceLayers, sourceBlocks, entityLayerNames, referencedBlockNames, entityMaterialNames, entityTextStyleNames, entityLineTypeNames, entityHatchPatternNames, true);

			// Duplicate only the components referenced by the source entities
			CopyUsedItems(sourceLayers, newLayers, entityLayerNames, referencedBlocksOnly, disposeUnreferenced);
			// Blocks are copied with the names collected from nested blocks as well, so inner
			// blocks survive the copy.
			CopyUsedItems(sourceBlocks, newBlocks, referencedBlockNames, referencedBlocksOnly, disposeUnreferenced);
			CopyUsedItems(sourceMaterials, newMaterials, entityMaterialNames, referencedBlocksOnly, disposeUnreferenced);
			CopyUsedItems(sourceTextStyles, newTextStyles, entityTextStyleNames, referencedBlocksOnly, disposeUnreferenced);
			CopyUsedItems(sourceLineTypes, newLineTypes, entityLineTypeNames, referencedBlocksOnly, disposeUnreferenced);
			CopyUsedItems(sourceHatchPatterns, newHatchPatterns, entityHatchPatternNames, referencedBlocksOnly, disposeUnreferenced);
		}

		/// <summary>
		/// Inner routine called by <see cref="CopyUsedResources"/>.
		/// </summary>
		/// <param name="sourceEntities">Entities to be duplicated.</param>
		/// <param name="sourceLayers">Layers to be duplicated.</param>
		/// <param name="sourceBlocks">Blocks to be duplicated.</param>
		/// <param name="entityLayerNames">Set of referenced layer names.</param>
		/// <param name="referencedBlockNames">Set of referenced block names.</param>
		/// <param name="entityMaterialNames">Set of referenced material names.</param>
		/// <param name="entityTextStyleNames">Set of referenced text style names.</param>
		/// <param name="entityLineTypeNames">Set of referenced line type names.</param>
		/// <param name="entityHatchPatternNames">Set of referenced hatch pattern names.</param>
		/// <param name="addLayerComponents">Indicates whether to add the materials and line types of the referenced layers.</param>
		private static void CollectUsedNames(IList<Entity> sourceEntities, LayerKeyedCollection sourceLayers, BlockKeyedCollection sourceBlocks, HashSet<string> entityLayerNames, HashSet<string> referencedBlockNames, HashSet<string> entityMaterialNames, HashSet<string> entityTextStyleNames, HashSet<string> entityLineTypeNames, HashSet<string> entityHatchPatternNames, bool addLayerComponents)
		{
			foreach (Entity e in sourceEntities)
			{
				entityLayerNames.Add(e.LayerName);

				// The entity's own material counts only when its color comes from the entity;
				// otherwise the layer's material applies.
				if (e.ColorMethod == colorMethodType.byEntity)
					entityMaterialNames.Add(e.MaterialName);
				// Same rule for line type: only an entity-defined line type is recorded.
				if (e.LineTypeMethod == colorMethodType.byEntity)
					entityLineTypeNames.Add(e.LineTypeName);

				if (e is Hatch hatch)
				{
					entityHatchPatternNames.Add(hatch.PatternName);
				}
				else if (e is Text text)
				{
					entityTextStyleNames.Add(text.StyleName);
				}
				else if (e is Table table)
				{
					// Every cell may carry its own style, so all rows by all columns are scanned.
					for (int i = 0; i < table.RowsNum; ++i)
						for (int j = 0; j < table.ColumnsNum; ++j)
							entityTextStyleNames.Add(table.GetStyleName(i, j));
				}
				else if (e is BlockReference br)
				{
					// Handling block attributes
					if (br.Attributes != null)
					{
						foreach (KeyValuePair<string, AttributeReference> attributePair in br.Attributes)
						{
							entityTextStyleNames.Add(attributePair.Value.StyleName);
							// Attribute layers are recorded too, so their layers are copied along
							// with the reference.
							entityLayerNames.Add(attributePair.Value.LayerName);
						}
					}

					referencedBlockNames.Add(br.BlockName);

					// Unknown block names are skipped here rather than failing.
					if (sourceBlocks.TryGetValue(br.BlockName, out Block block))
						CollectUsedNames(block.Entities, sourceLayers, sourceBlocks, entityLayerNames, referencedBlockNames, entityMaterialNames, entityTextStyleNames, entityLineTypeNames, entityHatchPatternNames, false);
				}

				// An entity stored in EntityData is scanned like a child, so its layer, styles and
				// blocks are kept too.
				if (e.EntityData is Entity l)
					CollectUsedNames(new List<Entity>() { l }, sourceLayers, sourceBlocks, entityLayerNames, referencedBlockNames, entityMaterialNames, entityTextStyleNames, entityLineTypeNames, entityHatchPatternNames, false);
			}

			// Materials, Line Types belonging to the layers referenced by entities
			if (addLayerComponents && sourceLayers.Count > 0)
			{
				// This covers layers found in nested blocks and attributes as well, because it
				// runs after the whole walk; a name absent from sourceLayers makes the indexer
				// throw.
				foreach (string layerName in entityLayerNames)
				{
					Layer l = sourceLayers[layerName];
					entityMaterialNames.Add(l.MaterialName);
					entityLineTypeNames.Add(l.LineTypeName);
				}
			}
		}

		/// <summary>
		/// Inner routine for copying collection-type components.
		/// </summary>
		/// <typeparam name="T">Type of elements in the source collection.</typeparam>
		/// <param name="sourceCollection">Source collection.</param>
		/// <param name="newCollection">Duplicated collection.</param>
		/// <param name="referencedSet">Set of item names which should be duplicated</param>
		/// <param name="referencedOnly">If set to <see langword="true"/>, the source collection is scanned keeping the items specified in <c>referencedSet</c>; otherwise these items are looked up by name.</param>
		/// <param name="cloneReferenced">Indicates whether to dispose the items not specified in <c>referencedSet</c>.</param>
		private static void CopyUsedItems<T>(EyeshotKeyedCollection<T> sourceCollection, EyeshotKeyedCollection<T> newCollection, HashSet<string> referencedSet, bool referencedOnly, bool cloneReferenced) where T : IKeyedCollectionItem<T>
		{
			// Duplicate only the components referenced in the entity names list
			HashSet<string> entityNamesNotNull = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			// Null or empty names, e.g. from entities with no style set, are dropped so they are
			// never looked up.
			foreach (string item in referencedSet)
			{
				if (!string.IsNullOrEmpty(item))
				{
					entityNamesNotNull.Add(item);
				}
			}

			if (referencedOnly)
			{
				// Scanning the source keeps the original order of items in the copy.
				foreach (T item in sourceCollection)
				{
					if (entityNamesNotNull.Contains(item.GetKey()))
						newCollection.Add(item);
					else
					{
						// Unreferenced items are disposed only when cloneReferenced is true;
						// referenced ones are shared, not cloned.
						if (cloneReferenced && item is System.IDisposable sourceDisposable)
							sourceDisposable.Dispose();
					}
				}
			}
			else
			{
				// Lookup by name puts items in set order, and a referenced name missing from the
				// source makes the indexer throw.
				foreach (string entityName in entityNamesNotNull)
				{
					newCollection.Add(sourceCollection[entityName]);
				}

				// Free the unreferenced components
				if (cloneReferenced)
					foreach (System.IDisposable unReferencedComponent in sourceCollection.Except(newCollection).Where(c => c is System.IDisposable).Cast<System.IDisposable>().ToList())
					{
						unReferencedComponent.Dispose();
					}
			}
		}

		/// <summary>
		/// Normalizes the specified <c>value</c>. For example, if <c>value</c>=5, <c>low</c>=0 and <c>high</c>=10, the result is 127.
		/// </summary>
		/// <param name="value">Value to convert.</param>
		/// <param name="low">Lowest value.</param>
		/// <param name="high">Highest value.</param>
		/// <returns>The normalized value in the byte range</returns>
		internal static byte NormalizeToByte(float value, float low, float high)
		{
			float warpedSpan = high - low;
			// The float result is cut toward zero, e.g. (5-0)*255/10 = 127.5 gives 127; equal low
			// and high divide by zero.
			return (byte)((value - low) * 255 / warpedSpan);
		}

		/// <summary>
		/// Normalizes the specified <c>value</c>. For example, if <c>value</c>=5, <c>low</c>=0 and <c>high</c>=10, the result is 32767.
		/// </summary>
		/// <param name="value">Value to convert.</param>
		/// <param name="low">Lowest value.</param>
		/// <param name="high">Highest value.</param>
		/// <returns>The normalized value in the ushort range</returns>
		internal static ushort NormalizeToUShort(byte value, byte low, byte high)
		{
			int span = high - low;
			// Integer arithmetic: (5-0)*65535/10 = 32767 after truncation; equal low and high
			// throw a divide by zero.
			return (ushort)((value - low) * 65535 / span);
		}

		/// <summary>
		/// Computes the items count from the specified list of entities.
		/// </summary>
		/// <param name="entList">List of entities from which to move down the blocks hierarchy.</param>
		/// <param name="blocks">The blocks indexed by their name.</param>
		/// <returns>Entities count.</returns>
		public static int ComputeItemsCount(IEnumerable<Entity> entList, BlockKeyedCollection blocks)
		{
			int itemsCount = 0;

			// Retrieving the nodes & items count
			foreach (Entity e in entList)
			{
				if (e is BlockReference b)
				{
					// Entity represents a node
					if (blocks.TryGetValue(b.BlockName, out Block blockReferenced))
						itemsCount += ComputeItemsCount(blockReferenced.Entities, blocks);
				}
				else
				{
					itemsCount++;
				}
			}

			return itemsCount;
		}

		/// <summary>
		/// Computes the visible items count from the specified list of entities.
		/// </summary>
		/// <param name="entList">List of entities from which to move down the blocks hierarchy.</param>
		/// <param name="blocks">The blocks indexed by their name.</param>
		/// <param name="layers">The layers indexed by their name.</param>
		/// <returns>Entities count.</returns>
		public static int ComputeVisibleItemsCount(IEnumerable<Entity> entList, BlockKeyedCollection blocks, LayerKeyedCollection layers)
		{
			int itemsCount = 0;

			// Retrieving the nodes & items count
			foreach (Entity e in entList)
			{
				// Visibility of the reference and its layer decides whether a whole block counts;
				// entities inside it are counted without checking their own visibility.
				if (e.Visible && layers.GetLayer(e.LayerName).Visible)
				{
					if (e is BlockReference b)
					{
						// Entity represents a node
						if (blocks.TryGetValue(b.BlockName, out Block blockReferenced))
							itemsCount += ComputeItemsCount(blockReferenced.Entities, blocks);
					}
					else
					{
						itemsCount++;
					}
				}
			}

			return itemsCount;
		}

		/// <summary>
		/// Counts the nodes from the blocks hierarchy.
		/// </summary>
		/// <param name="entList">List of entities from which to move down the blocks hierarchy.</param>
		/// <param name="blocks">The blocks indexed by their name.</param>
		/// <param name="fullNodeCount">Count of nodes containing some entities.</param>
		/// <param name="emptyNodeCount">Count of empty nodes (nodes not containing any entities).</param>
		/// <param name="totalObjectCount">Total entity count.</param>
		public static void CountNodes(IList<Entity> entList, BlockKeyedCollection blocks, out int fullNodeCount, out int emptyNodeCount, out int totalObjectCount)
		{
			fullNodeCount = 0;
			emptyNodeCount = 0;

			CountNodeStates(entList, blocks, ref fullNodeCount, ref emptyNodeCount);

			totalObjectCount = ComputeItemsCount(entList, blocks);
		}

		/// <summary>
		/// Inner routine called by <see cref="CountNodes"/>.
		/// </summary>
		/// <param name="entList">List of entities from which to move down the blocks hierarchy.</param>
		/// <param name="blocks">The blocks indexed by their name.</param>
		/// <param name="fullNodeCount">Count of nodes containing some entities.</param>
		/// <param name="emptyNodeCount">Count of empty nodes (nodes not containing any entities).</param>
		private static void CountNodeStates(IEnumerable<Entity> entList, BlockKeyedCollection blocks, ref int fullNodeCount, ref int emptyNodeCount)
		{
			// A level with only block references, or no entities at all, counts as an empty node.
			bool isEmpty = true;

			foreach (Entity e in entList)
			{
				if (e is BlockReference b)
				{
					// Entity represents a node
					if (blocks.TryGetValue(b.BlockName, out Block blockReferenced))
						CountNodeStates(blockReferenced.Entities, blocks, ref fullNodeCount, ref emptyNodeCount);
				}
				else
				{
					isEmpty = false;
				}
			}

			// The top-level list itself also counts as one node.
			if (isEmpty)
			{
				++emptyNodeCount;
			}
			else
			{
				++fullNodeCount;
			}
		}
	}
}
