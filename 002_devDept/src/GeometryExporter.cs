/*
 * Writes geometry held in root items, body items and entity lists to a text stream as numbered
 * records, where later records refer to earlier ones by id. Callers supply inputs through the
 * setters and then call TryExport. TryExport checks preconditions, writes a header through
 * ExportSession, writes root items as blocks, then writes the loose entities, and always clears
 * the ExportSession cache at the end. Ids come from a per-thread counter kept in a static
 * dictionary keyed by managed thread id, and the writer is ThreadStatic, so exports on different
 * threads number and write independently. Block writing makes three passes over the root items,
 * and the passes share hashtables that map keys, units indices, transforms and report ids to each
 * other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using devDept.Geometry;

internal sealed class GeometryExporter : ExporterBase
	{
		/// <summary>
		/// mo_write_blocks passes this list by ref to ListDeduplicator, so the field may hold a
		/// different list after a block export.
		/// </summary>
		private List<RootItem> rootItems;
		/// <summary>
		/// Read only by mfs_check_preconditions in this class.
		/// </summary>
		private List<List<ConstraintContext>> constraintLists;
		private List<BodyItem> bodyItems;
		private List<Entity2> entityList;
		private string sBaseFilename;
		/// <summary>
		/// Maps a root key to its units index, only for roots without configurations; each key is
		/// registered the first time it is seen.
		/// </summary>
		private Hashtable hsEntityHash;
		/// <summary>
		/// Maps a units index to the face and loop ids written for it; pass two reads it to build
		/// item mappings for configuration targets.
		/// </summary>
		private Hashtable hsQueueHash;
		/// <summary>
		/// Handed to UnitsReportWriter2.WriteUnitsAndRegister, which fills it.
		/// </summary>
		private Hashtable hsMILBHash;
		/// <summary>
		/// Maps a transform id to the units index of the unconfigured child it places; entries are
		/// removed as relations consume them.
		/// </summary>
		private Hashtable hsMIS_1DHash;
		/// <summary>
		/// Maps a line id to its report id; ReportWriter.WriteReport fills it by ref, and
		/// WriteRelationReport reads it.
		/// </summary>
		private Hashtable hsMIS_2DHash;
		/// <summary>
		/// Maps a transform id to a "parent key, label, transform id" string for links between two
		/// configured roots; pass three consumes it.
		/// </summary>
		private Hashtable hsLineTypeTable;
		/// <summary>
		/// Maps a configured root key to its context id; Hashtable.Add throws if the same key is
		/// added twice.
		/// </summary>
		private Hashtable hsTriangleHash;
		/// <summary>
		/// Maps a configured root key to the units index of its first written face and loop list.
		/// </summary>
		private Hashtable hsFaceListHash;
		private int reportIndex;
		/// <summary>
		/// Overwritten by every units write, so it holds only the most recent value.
		/// </summary>
		private int unitsIndex;
		/// <summary>
		/// Stays null until MarkFirstUse first records a label.
		/// </summary>
		private List<string> usedLabels;
		/// <summary>
		/// Keys of roots that have configurations, in pass-one order; all comparisons against it
		/// use ordinal string equality.
		/// </summary>
		private List<string> configuredKeys;
		/// <summary>
		/// Replaced by mfs_check_preconditions when a precondition fails.
		/// </summary>
		private string sExportFault = StringTable.Get(-908858259);
		private StreamWriter swOwnStreamWriter;
		/// <summary>
		/// Each thread sees its own copy, and GetWriter and the static writers use it, so any
		/// export on a thread writes to that thread's last assigned writer.
		/// </summary>
		[ThreadStatic]
		private static StreamWriter mo_vis_export_stream_writer = null;

        //Multithread, ThreadId is stored for each thread to allow multiple threads exporting in parallel 
        private static Dictionary<int, int> miNumbObjctName = new Dictionary<int, int>();
        /// <summary>
        /// Guards every read and write of miNumbObjctName.
        /// </summary>
        private static readonly object miNumbObjctNameLock = new object();
		/// <summary>
		/// Static and shared by all instances and threads; read through TryGetFirstIndex, and the
		/// same applies to secondIndexMap.
		/// </summary>
		internal static Dictionary<int, int> firstIndexMap = new Dictionary<int, int>();
		internal static Dictionary<int, int> secondIndexMap = new Dictionary<int, int>();

		public GeometryExporter(string sFullPathFilename, StreamWriter swCurStreamWriter)
		{
			this.sBaseFilename = sFullPathFilename;
			// The writer is kept per thread, and each export sets it again from this instance
			// before writing.
			swOwnStreamWriter = swCurStreamWriter;
			mo_vis_export_stream_writer = swCurStreamWriter;
			// Block keys are matched case-insensitively here, but configuredKeys uses exact string
			// comparison.
			hsEntityHash = new Hashtable(StringComparer.InvariantCultureIgnoreCase); //Case-insensitive
			hsQueueHash = new Hashtable();
			hsMILBHash = new Hashtable();
			hsMIS_1DHash = new Hashtable();
			hsMIS_2DHash = new Hashtable();
			hsLineTypeTable = new Hashtable();
			hsTriangleHash = new Hashtable();
			hsFaceListHash = new Hashtable();
			configuredKeys = new List<string>();
			usedLabels = null;
			entityList = new List<Entity2>();
            // Resets this thread's counter so the first id handed out is 1. This also restarts
            // numbering for any other export running on the same thread.
            SetThreadLevel(1);
        }

        /// <summary>
        /// Stores the next id this thread will hand out. A thread seen for the first time gets a
        /// new entry, and later calls overwrite it. The dictionary is static and is accessed under
        /// a lock.
        /// </summary>
        internal static void SetThreadLevel(int objNumbNameval)
        {
            int threadId = Thread.CurrentThread.ManagedThreadId;
            lock (miNumbObjctNameLock)
            {
                if (miNumbObjctName.ContainsKey(threadId))
                {
                    miNumbObjctName[threadId] = objNumbNameval;
                    return;
                }
                miNumbObjctName.Add(threadId, objNumbNameval);
            }
        }

        /// <summary>
        /// Returns 1 when the thread has no entry, for example before any SetThreadLevel call or
        /// after ClearThreadLevel.
        /// </summary>
        internal static int GetThreadLevel()
        {
            int nObj;
            lock (miNumbObjctNameLock)
            {
                if(miNumbObjctName.TryGetValue(Thread.CurrentThread.ManagedThreadId, out nObj))
                {
                    return nObj;
                }
            }
            return 1;
        }

        /// <summary>
        /// Removes only the calling thread's entry, so the next NextId on this thread starts again
        /// from 1.
        /// </summary>
        internal static void ClearThreadLevel()
        {
            int threadId = Thread.CurrentThread.ManagedThreadId;
            lock (miNumbObjctNameLock)
            {
                if (miNumbObjctName.ContainsKey(threadId))
                {
                    miNumbObjctName.Remove(threadId);
                }
            }
        }

        /// <summary>
        /// The setters store the caller's list references without copying, so later changes the
        /// caller makes to those lists are seen by the export.
        /// </summary>
        public void SetRootItems(List<RootItem> cRootItems)
		{
			rootItems = cRootItems;
		}

		public void SetBodyItems(List<BodyItem> cBodyItems)
		{
			bodyItems = cBodyItems;
		}

		public void SetEntityList(List<Entity2> cEntities)
		{
			entityList = cEntities;
		}

		public void SetConstraintLists(List<List<ConstraintContext>> cConstraintLists)
		{
			constraintLists = cConstraintLists;
		}

		public bool TryExport(string sPath, string sUuid, string sExportName, string sName, linearUnitsType eLinUnits, angularUnitsType eAngUnits)
		{
			return mo_vis_export_entire_db_xml(sPath, sUuid, sExportName, sName, eLinUnits, eAngUnits);
		}

		/// <summary>
		/// Returns false only when a precondition fails. It still returns true when UpdateProgress
		/// cuts writing short, and exceptions from writing propagate after the finally block runs.
		/// </summary>
		private bool mo_vis_export_entire_db_xml(string sPath, string sUuid, string sExportName, string sName, linearUnitsType eLinUnits, angularUnitsType eAngUnits)
		{
			mo_vis_export_stream_writer = swOwnStreamWriter;
			// Runs after the writer is restored, because the check reads the thread-static writer.
			if (!mfs_check_preconditions())
			{ return false; }
			// The finally block clears ExportSession's cache even when writing throws, so nothing
			// cached carries into the next export.
			try
			{
				//Basic information
				mo_write_basic(sPath, sUuid, sExportName, sName);

				//Entities
				MO_write_entities(eLinUnits, eAngUnits);
			}
			finally
			{
                ExportSession.ClearCache();
            }
			return true;
		}

		/// <summary>
		/// Blocks are written only for a non-empty rootItems list, and they come before loose
		/// entities; loose entities are always attempted.
		/// </summary>
		private void MO_write_entities(linearUnitsType eLinUnits, angularUnitsType eAngUnits)
		{
            if (rootItems != null && rootItems.Count > 0)
            {
                mo_write_blocks(eLinUnits, eAngUnits);
            }
            MO_write_loose_entities(eLinUnits, eAngUnits);
		}

        /// <summary>
        /// Makes two passes over entityList. The first pass writes item and body nodes and records
        /// their ids. Body ids are then wrapped in one shape and context, and item ids are put in a
        /// group with an identity placement. The second pass writes root nodes. When UpdateProgress
        /// returns false, the method returns at once and keeps whatever was already written.
        /// </summary>
        private void MO_write_loose_entities(linearUnitsType eLinUnits, angularUnitsType eAngUnits)
        {
            if (entityList.Count > 0)
            {
                List<int> itemIndices = new List<int>();
                List<int> bodyIndices = new List<int>();
                // For each entity that has item or body nodes, a labelled line naming the entity
                // and its id lists the node ids written for it.
                foreach (Entity2 cEntity in entityList)
                {
                    if (cEntity.ItemNodes != null)
                    {
                        List<int> indices = WriteItemIndices(cEntity.ItemNodes);
                        if (indices.Count > 0)
                        {
                            for (int k = 0; k < indices.Count; k++)
                            {
                                itemIndices.Add(indices[k]);
                                // Progress is reported per collected index, as k out of the list
                                // count.
                                if (!UpdateProgress(k, indices.Count))
                                { return; }
                            }

                            // Each per-entity line references only that entity's ids, while
                            // itemIndices and bodyIndices keep gathering ids across all entities.
                            string sRefs = string.Empty;
                            ArgumentText.AppendPrefixedInts(indices, ref sRefs);

                            string sLine = string.Empty;
                            WriteLabel(StringTable.Get(-908879298), ref sLine);
                            sLine += string.Format(StringTable.Get(-908860696), cEntity.Name, cEntity.Id, sRefs);
                            sLine += StringTable.Get(-908979082);
                            GetWriter().WriteLine(sLine);

                            UpdateProgress(100, 100);
                        }
                    }
                    if (cEntity.BodyNodes != null)
                    {
                        List<int> indices = WriteBodyIndices(cEntity.BodyNodes);
                        if (indices.Count > 0)
                        {
                            for (int k = 0; k < indices.Count; k++)
                            {
                                bodyIndices.Add(indices[k]);
                                if (!UpdateProgress(k, indices.Count))
                                { return; }
                            }

                            string sRefs = string.Empty;
                            ArgumentText.AppendPrefixedInts(indices, ref sRefs);

                            string sLine = string.Empty;
                            WriteLabel(StringTable.Get(-908879298), ref sLine);
                            sLine += string.Format(StringTable.Get(-908860696), cEntity.Name, cEntity.Id, sRefs);
                            sLine += StringTable.Get(-908979082);
                            GetWriter().WriteLine(sLine);

                            UpdateProgress(100, 100);
                        }
                    }
                }

                // One shape line references every body id from all entities. A context line then
                // references that single shape id, and both lines use the same units header.
                if (bodyIndices.Count > 0)
                {
                    int unitsId = UnitsReportWriter2.WriteUnitHeader(eLinUnits, eAngUnits);
                    string sRefs = string.Empty;
                    string sLine = string.Empty;
                    ArgumentText.AppendPrefixedInts(bodyIndices, ref sRefs);
                    int shapeId = WriteLabel(StringTable.Get(-908881574), ref sLine);
                    sLine = sLine + sRefs + StringTable.Get(-908930337);
                    sLine += StringTable.Get(-908949856) + Convert.ToString(unitsId);
                    sLine += StringTable.Get(-908979082);
                    GetWriter().WriteLine(sLine);
                    // Writes a report for the shape id; ReportWriter records the report id in
                    // hsMIS_2DHash.
                    WriteReportFor(shapeId, StringTable.Get(-908981362));

                    List<int> shapeIds = new List<int>();
                    shapeIds.Add(shapeId);
                    string sContext = string.Empty;
                    WriteLabel(StringTable.Get(-908881198), ref sContext);
                    string sShapeRefs = string.Empty;
                    ArgumentText.AppendPrefixedInts(shapeIds, ref sShapeRefs);
                    sContext = sContext + sShapeRefs + StringTable.Get(-908930337);
                    sContext += StringTable.Get(-908949856) + Convert.ToString(unitsId);
                    sContext += StringTable.Get(-908979082);
                    GetWriter().WriteLine(sContext);
                }

                // The group covers every item id. Its placement matrix has origin (0,0,0), axis
                // (0,0,1) and direction (1,0,0), which is an identity placement.
                if (itemIndices.Count > 0)
                {
                    string sRefs = string.Empty;
                    string sLine = string.Empty;
                    ArgumentText.AppendPrefixedInts(itemIndices, ref sRefs);
                    int groupId = WriteLabel(StringTable.Get(-908860714), ref sLine);
                    sLine += sRefs;
                    sLine += StringTable.Get(-908979082);
                    GetWriter().WriteLine(sLine);

                    MatrixRecord cMatrix = new MatrixRecord(new double[3], new double[] { 0d, 0d, 1d }, new double[] { 1d, 0d, 0d });
                    int matrixId = cMatrix.Emit();
                    WritePlacementRecord(groupId, matrixId, eLinUnits, eAngUnits);
                }

                // Root nodes are written in a later loop, so their records follow the group and
                // shape records.
                foreach (Entity2 cEntity in entityList)
                {
                    if (cEntity.RootNodes != null)
                    {
                        List<int> indices = CollectRootIndices(cEntity.RootNodes, eLinUnits, eAngUnits);
                        if (indices.Count > 0)
                        {
                            string sRefs = string.Empty;
                            ArgumentText.AppendPrefixedInts(indices, ref sRefs);

                            string sLine = string.Empty;
                            WriteLabel(StringTable.Get(-908879298), ref sLine);
                            sLine += string.Format(StringTable.Get(-908860696), cEntity.Name, cEntity.Id, sRefs);
                            sLine += StringTable.Get(-908979082);
                            GetWriter().WriteLine(sLine);

                            UpdateProgress(100, 100);
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Writes root and loop nodes and returns every record id in node order. A RootItem with
		/// configurations writes nothing here, and node types other than RootItem and LoopItem are
		/// skipped. currentIndices and scratchIndices are cleared for each node, so units apply to
		/// one node's ids only.
		/// </summary>
		public List<int> CollectRootIndices(List<CachedNode> nodes, linearUnitsType eLinUnits, angularUnitsType eAngUnits)
		{
			List<int> currentIndices = new List<int>();
			List<int> scratchIndices = new List<int>();
			List<int> resultIndices = new List<int>();
			foreach (CachedNode cNode in nodes)
			{
				currentIndices.Clear();
				scratchIndices.Clear();
				if (cNode is RootItem)
				{
					RootItem cRoot = (RootItem)cNode;
					// Root items with configurations are skipped; only mo_write_blocks handles
					// them.
					if (cRoot.Configs.Count == 0)
					{
						int index = -1;
						if (cRoot.Faces.Count > 0)
						{
							foreach (FaceItem cFace in cRoot.Faces)
							{
								// FaceItem.Write sets index by ref to the id of the record it
								// wrote. For example, if two faces get ids 12 and 15,
								// currentIndices becomes [12, 15] and index ends at 15.
								cFace.Write(cRoot.GetKey(), scratchIndices, ref index, eLinUnits, eAngUnits);
								currentIndices.Add(index);
								resultIndices.Add(index);
							}
							// The hasConfigs argument is false because this path only handles
							// roots without configurations.
							unitsIndex = UnitsReportWriter2.WriteUnitsAndRegister(currentIndices, hsMILBHash, false, cRoot.LinearUnits, cRoot.AngularUnits);
						}
						// The coordinate link points at the last written face id, or at -1 when
						// the root has no faces. A first coordinate of exactly -1 skips the link.
						if (cRoot.Coordinates[0] != -1d)
						{
							int key = NumberRounder.GetKey(cRoot.Coordinates);
							WriteCoordinateLink(key, index);
						}
					}
				}
				else if (cNode is LoopItem)
				{
					LoopItem cLoop = (LoopItem)cNode;
					int index = -1;
					// Loops here are written with an empty key, unlike block loops, which use
					// their root's key.
					cLoop.Write(string.Empty, scratchIndices, ref index);
					currentIndices.Add(index);
					resultIndices.Add(index);
					unitsIndex = UnitsReportWriter2.WriteUnitsCode(currentIndices, eLinUnits, eAngUnits);
					if (cLoop.Coordinates[0] != -1d)
					{
						int key = NumberRounder.GetKey(cLoop.Coordinates);
						WriteCoordinateLink(key, index);
					}
				}
			}
			return resultIndices;
		}

		/// <summary>
		/// The foreach casts every node to BodyItem, so a node of any other type throws
		/// InvalidCastException. For each body the geometry and shape are written first, and then
		/// the body label takes the next id, so the body id is always greater than its shape id.
		/// </summary>
		public List<int> WriteBodyIndices(IList<CachedNode> nodes)
		{
			StreamWriter swCurStreamWriter = GetWriter();
			List<int> indices = new List<int>();
			foreach (BodyItem cBody in nodes)
			{
				int shapeId = 0;
				WriteShape(ref shapeId, cBody);
				string sLine = string.Empty;
				int bodyId = WriteLabel(StringTable.Get(-908861132), ref sLine);
				string sShapeName = StringTable.Get(-908861163) + Convert.ToString(shapeId);
				string sArgs = string.Format(StringTable.Get(-908861174), sShapeName, shapeId);
				if (cBody.Coordinates[0] != -1d)
				{
					int key = NumberRounder.GetKey(cBody.Coordinates);
					// The link is written before the body line, using the id that WriteLabel
					// already reserved.
					WriteCoordinateLink(key, bodyId);
				}
				sLine += sArgs;
				swCurStreamWriter.WriteLine(sLine);
				indices.Add(bodyId);
			}
			return indices;
		}

		/// <summary>
		/// Dispatches each node by its runtime type to a writer that returns a record id. It then
		/// writes a coordinate link from the node's rounded position to that id. Unrecognised node
		/// types write nothing, not even a link.
		/// </summary>
		public List<int> WriteItemIndices(List<CachedNode> nodes)
		{
			int z = 0;
			List<int> indices_list_3d = new List<int>();

			foreach (CachedNode cNode in nodes)
			{
				// The key is computed from the coordinates rounded at 0.5 before the type test, so
				// it is computed for skipped nodes as well.
				int key = NumberRounder.GetRoundedKey(cNode.Coordinates, 0.5);
				if (cNode is CoordinateSet cCoords)
				{
					z = CoordinateSet.Write(cCoords.GetCoordinates());
				}
				else if (cNode is DimensionConstraint cDimension)
				{
					z = cDimension.Emit();
				}
				else if (cNode is ProfileModel cProfile)
				{
					z = cProfile.RunSolver(true);
				}
				else if (cNode is ShortNode cShort)
				{
					z = cShort.Write();
				}
				else if (cNode is ConstraintGroup cGroup)
				{
					// The group's constraints are wrapped in a one-element list of lists, so the
					// loop runs once and z takes that single result.
					List<ConstraintContext> constraints = new List<ConstraintContext>();
					cGroup.AppendTo(ref constraints);
					List<List<ConstraintContext>> constraintGroups = new List<List<ConstraintContext>>();
					constraintGroups.Add(constraints);
					foreach (List<ConstraintContext> cConstraints in constraintGroups)
					{
						z = ConstraintGroup.LogSegments(cConstraints);
					}
				}
				else if (cNode is ParsedEntry cEntry)
				{
					z = cEntry.WriteTrace();
				}
				else if (cNode is ByteNode cByte)
				{
					z = cByte.Write();
				}
				else if (cNode is IntegerNode cInteger)
				{
					z = cInteger.Write();
				}
				else if (cNode is ItemSet cItemSet)
				{
					z = cItemSet.WriteReport();
				}
				else if (cNode is LongNode cLong)
				{
					z = cLong.Write();
				}
				else if (cNode is ProfilePlacement cPlacement)
				{
					z = cPlacement.WriteSummary();
				}
				else if (cNode is NurbsCurve2 cCurve)
				{
					z = cCurve.WriteSection();
				}
				else
				{
					continue;
				}
				WriteCoordinateLink(key, z);
				indices_list_3d.Add(z);
			}
			return indices_list_3d;
		}

		/// <summary>
		/// Makes three passes over the deduplicated root items. Pass one writes faces and loops and
		/// registers units. Pass two writes configuration placements, transforms, contexts and
		/// relations to roots without configurations. Pass three writes relations between two
		/// configured roots. Each pass depends on the hashtables filled by the earlier passes.
		/// </summary>
		private void mo_write_blocks(linearUnitsType linear_unit, angularUnitsType angle_unit)
		{
			Hashtable itemsByKey = new Hashtable();
			foreach (RootItem cItem in rootItems)
			{
				// Hashtable.Add throws ArgumentException if two root items share a key.
				itemsByKey.Add(cItem.GetKey(), cItem);
			}
			ListDeduplicator.Deduplicate(ref rootItems, itemsByKey);
			// Deduplication can leave the list empty or null, and then nothing is written.
			if (rootItems == null || rootItems.Count < 1)
			{
				return;
			}

			List<int> scratchIndices = new List<int>();
			int index = -1;
			int current = -1;
			// hasConfigs becomes true if any root has a configuration. It then changes units
			// registration and turns on reports for unconfigured roots.
			bool hasConfigs = false;
			foreach (RootItem cItem in rootItems)
			{
				if (cItem.Configs.Count > 0)
				{
					hasConfigs = true;
					break;
				}
			}
			int count = rootItems.Count;
			for (int l = 0; l < count; l++)
			{
				RootItem cItem = rootItems[l];
				List<int> indices = new List<int>();
				// Configured roots write every face and loop. Unconfigured roots skip faces
				// without geometry items and loops without edges.
				if (cItem.Configs.Count > 0)
				{
					configuredKeys.Add(cItem.GetKey());
					if (cItem.Faces.Count > 0)
					{
						foreach (FaceItem cFace in cItem.Faces)
						{
							cFace.Write(cItem.GetKey(), scratchIndices, ref index, linear_unit, angle_unit);
							current = index;
							indices.Add(current);
							if (cFace.Coordinates[0] != -1d)
							{
								int key = NumberRounder.GetKey(cFace.Coordinates);
								WriteCoordinateLink(key, current);
							}
						}
					}
					if (cItem.Loops.Count > 0)
					{
						foreach (LoopItem cLoop in cItem.Loops)
						{
							cLoop.Write(cItem.GetKey(), scratchIndices, ref index);
							current = index;
							indices.Add(current);
							if (cLoop.Coordinates[0] != -1d)
							{
								int key = NumberRounder.GetKey(cLoop.Coordinates);
								WriteCoordinateLink(key, current);
							}
						}
					}
					if (indices.Count > 0)
					{
						unitsIndex = UnitsReportWriter2.WriteUnitsAndRegister(indices, hsMILBHash, hasConfigs, cItem.LinearUnits, cItem.AngularUnits);
						// Target 0 is used because the configured root's own list is not placed by
						// any configuration.
						WriteItemMapping(unitsIndex, 0, indices, linear_unit, angle_unit);
						// Only the first units index written for a key is kept.
						if (!hsFaceListHash.Contains(cItem.GetKey()))
						{
							hsFaceListHash.Add(cItem.GetKey(), unitsIndex);
						}
					}
				}
				else
				{
					if (cItem.Faces.Count > 0)
					{
						foreach (FaceItem cFace in cItem.Faces)
						{
							if (cFace.Geometry.GetItems().Count > 0)
							{
								cFace.Write(cItem.GetKey(), scratchIndices, ref index, linear_unit, angle_unit);
								current = index;
								indices.Add(current);
								if (cFace.Coordinates[0] != -1d)
								{
									int key = NumberRounder.GetKey(cFace.Coordinates);
									WriteCoordinateLink(key, current);
								}
							}
						}
					}
					if (cItem.Loops.Count > 0)
					{
						foreach (LoopItem cLoop in cItem.Loops)
						{
							if (cLoop.Edges.Count > 0)
							{
								cLoop.Write(cItem.GetKey(), scratchIndices, ref index);
								current = index;
								indices.Add(current);
								if (cLoop.Coordinates[0] != -1d)
								{
									int key = NumberRounder.GetKey(cLoop.Coordinates);
									WriteCoordinateLink(key, current);
								}
							}
						}
					}
					if (indices.Count > 0)
					{
						// Placeholder roots only reserve an id and write no units record.
						if (!cItem.IsPlaceholder())
						{
							unitsIndex = UnitsReportWriter2.WriteUnitsAndRegister(indices, hsMILBHash, hasConfigs, cItem.LinearUnits, cItem.AngularUnits);
						}
						else if (cItem.IsPlaceholder())
						{
							unitsIndex = NextId();
						}
						// The first root with a given key wins. Its units index goes into
						// hsEntityHash, and the face and loop ids go into hsQueueHash under that
						// index.
						if (!hsEntityHash.Contains(cItem.GetKey()))
						{
							hsEntityHash.Add(cItem.GetKey(), unitsIndex);
							if (!hsQueueHash.Contains(unitsIndex))
							{
								hsQueueHash.Add(unitsIndex, indices);
								if (hasConfigs)
								{
									WriteReportFor(unitsIndex, cItem.GetKey());
								}
							}
						}
					}
					foreach (FaceItem cFace in cItem.Faces)
					{
						// Each face with openings is written again and tied to a new context that
						// has an identity placement. The line carries the root key, the context id
						// and the face id.
						if (cFace.Openings.Count > 0)
						{
							cFace.Write(cItem.GetKey(), scratchIndices, ref index, linear_unit, angle_unit);
							double[] origin = new double[3];
							double[] axis = new double[] { 0d, 0d, 1d };
							double[] direction = new double[] { 1d, 0d, 0d };
							List<int> placements = new List<int>();
							int placementId = WriteAxisPlacement(origin, axis, direction);
							placements.Add(placementId);
							unitsIndex = WriteContext(ref placements, linear_unit, angle_unit);
							int lineId = NextId();
							string sLine = StringTable.Get(-908949856) + Convert.ToString(lineId) + StringTable.Get(-908975465);
							sLine += string.Format(StringTable.Get(-908861065), cItem.GetKey(), unitsIndex, index);
							GetWriter().WriteLine(sLine);
						}
					}
					// Progress is checked only for unconfigured roots. A false result ends the
					// whole method, so the later passes are skipped.
					if (!UpdateProgress(l, count))
					{
						return;
					}
				}
			}

			// Pass two needs pass one to be complete, because it looks up child roots by label in
			// hsEntityHash and hsQueueHash.
			for (int m = 0; m < count; m++)
			{
				RootItem cItem = rootItems[m];
				if (cItem.Configs.Count > 0)
				{
					List<int> placements = new List<int>();
					foreach (PartConfiguration cConfig in cItem.Configs)
					{
						string sLabel = string.Empty;
						double[] targetOrigin = new double[3];
						double[] targetAxis = new double[3];
						double[] targetDirection = new double[3];
						double[] sourceOrigin = new double[3];
						double[] sourceAxis = new double[3];
						double[] sourceDirection = new double[3];
						cConfig.TryGetArrays(ref sLabel, ref sourceOrigin, ref sourceAxis, ref sourceDirection, ref targetOrigin, ref targetAxis, ref targetDirection);
						// The label returned through TryGetArrays is replaced by the
						// configuration's own Label.
						sLabel = cConfig.Label;
						// Every source placement is added to placements, and these later form this
						// root's context. The target placement goes only into the transform.
						int sourceId = WriteAxisPlacement(sourceOrigin, sourceAxis, sourceDirection);
						placements.Add(sourceId);
						int targetId = WriteAxisPlacement(targetOrigin, targetAxis, targetDirection);
						int transformId = WriteTransform(sourceId, targetId);
						bool isConfigured = false;
						// A label matching a configured root is saved as a link string under its
						// transform id for pass three.
						foreach (string sKey in configuredKeys)
						{
							if (sKey == sLabel)
							{
								string sLink = cItem.GetKey() + StringTable.Get(-908975449) + sLabel + StringTable.Get(-908975449) + transformId.ToString();
								hsLineTypeTable.Add(transformId, sLink);
								isConfigured = true;
								break;
							}
						}
						if (!isConfigured)
						{
							// Otherwise the label must name an unconfigured root registered in
							// pass one; a missing key unboxes null and throws
							// NullReferenceException.
							int units = (int)hsEntityHash[sLabel];
							hsMIS_1DHash.Add(transformId, units);
							// The child's item mapping is written once per label and placed at the
							// target of the first configuration that names it.
							if (MarkFirstUse(sLabel))
							{
								List<int> unitIndices = (List<int>)hsQueueHash[units];
								WriteItemMapping(units, targetId, unitIndices, cConfig.LinearUnits, cConfig.AngularUnits);
							}
						}
					}
					// Matches when this root's key appears in configuredKeys, which holds for each
					// root that reached this branch unless pass one returned early.
					foreach (string sKey in configuredKeys)
					{
						if (sKey == cItem.GetKey())
						{
							string sItemKey = cItem.GetKey();
							int contextId = WriteContext(ref placements, cItem.LinearUnits, cItem.AngularUnits);
							if (hsFaceListHash.Contains(cItem.GetKey()))
							{
								int units = (int)hsFaceListHash[cItem.GetKey()];
								int lineId = NextId();
								string sLine = StringTable.Get(-908949856) + Convert.ToString(lineId) + StringTable.Get(-908975465);
								sLine += string.Format(StringTable.Get(-908861065), cItem.GetKey(), contextId, units);
								GetWriter().WriteLine(sLine);
							}
							// Adding the same key twice throws, and pass three reads this context
							// id for both parent and child.
							hsTriangleHash.Add(cItem.GetKey(), contextId);
							WriteReportFor(contextId, sItemKey);
							for (int p = 0; p < cItem.Configs.Count; p++)
							{
								string sLabel = cItem.Configs[p].Label;
								bool isConfigured = false;
								foreach (string sOther in configuredKeys)
								{
									if (sOther == sLabel)
									{
										isConfigured = true;
										break;
									}
								}
								if (!isConfigured)
								{
									int units = (int)hsEntityHash[sLabel];
									// FindTransform returns the first transform whose child units
									// match. Removing it lets the next configuration with the same
									// child get a different transform. For example, with {t1: 40,
									// t2: 40}, the two lookups return both transforms, though the
									// order is not defined.
									int transformId = FindTransform(units);
									hsMIS_1DHash.Remove(transformId);
									int relationId = WriteRelation(contextId, units, transformId);
									WriteRelationReport(relationId, contextId, units, cItem.Configs[p].GetDescription());
								}
							}
						}
					}
				}
				if (!UpdateProgress(m, count))
				{
					return;
				}
			}
			UpdateProgress(100, 100);

			// Pass three links configured roots to each other using the contexts and link strings
			// recorded in pass two.
			foreach (RootItem cItem in rootItems)
			{
				if (cItem.Configs.Count > 0)
				{
					for (int q = 0; q < cItem.Configs.Count; q++)
					{
						string sLabel = cItem.Configs[q].Label;
						foreach (string sKey in configuredKeys)
						{
							if (sKey == sLabel)
							{
								int transformId = -1;
								// The matching link is removed once used, so repeated
								// configurations between the same pair each take a distinct
								// transform. transformId stays -1 if no string matches.
								foreach (int candidate in hsLineTypeTable.Keys)
								{
									string sLink = (string)hsLineTypeTable[candidate];
									string sExpected = cItem.GetKey() + StringTable.Get(-908975449) + sKey + StringTable.Get(-908975449) + candidate.ToString();
									if (sLink == sExpected)
									{
										transformId = candidate;
										hsLineTypeTable.Remove(candidate);
										break;
									}
								}
								// Both roots must have contexts in hsTriangleHash, so the child
								// label has to be a configured root's key.
								int parentId = (int)hsTriangleHash[cItem.GetKey()];
								int childId = (int)hsTriangleHash[sKey];
								int relationId = WriteRelation(parentId, childId, transformId);
								WriteRelationReport(relationId, parentId, childId, cItem.Configs[q].GetDescription());
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Scans in Hashtable order and returns -1 when no transform maps to units.
		/// </summary>
		private int FindTransform(int units)
		{
			foreach (int key in hsMIS_1DHash.Keys)
			{
				if ((int)hsMIS_1DHash[key] == units)
				{
					return key;
				}
			}
			return -1;
		}

		/// <summary>
		/// Both ids must already have reports in hsMIS_2DHash, or the unboxing throws. It writes
		/// the usage and its shape, then a line joining the relation to that shape, and always
		/// returns true.
		/// </summary>
		private bool WriteRelationReport(int relationId, int parentId, int childId, string sDescription)
		{
			int parentReport = (int)hsMIS_2DHash[parentId];
			int childReport = (int)hsMIS_2DHash[childId];
			int usageId = WriteUsage(parentReport, childReport, sDescription);
			int usageShapeId = WriteUsageShape(usageId);
			int lineId = NextId();
			string sLine = StringTable.Get(-908949856) + Convert.ToString(lineId) + StringTable.Get(-908975465);
			sLine += string.Format(StringTable.Get(-908860956), relationId, usageShapeId);
			GetWriter().WriteLine(sLine);
			return true;
		}

		private int WriteUsageShape(int usageId)
		{
			int lineId = NextId();
			string sLine = StringTable.Get(-908949856) + Convert.ToString(lineId) + StringTable.Get(-908975465);
			sLine += string.Format(StringTable.Get(-908861395), usageId);
			GetWriter().WriteLine(sLine);
			return lineId;
		}

		private int WriteUsage(int parentReport, int childReport, string sDescription)
		{
			int lineId = NextId();
			string sLine = StringTable.Get(-908949856) + Convert.ToString(lineId) + StringTable.Get(-908975465);
			sLine += string.Format(StringTable.Get(-908861439), sDescription, parentReport, childReport);
			GetWriter().WriteLine(sLine);
			return lineId;
		}

		/// <summary>
		/// The format receives the child id before the parent id, followed by the transform id.
		/// </summary>
		private int WriteRelation(int parentId, int childId, int transformId)
		{
			int lineId = NextId();
			string sLine = StringTable.Get(-908949856) + Convert.ToString(lineId) + StringTable.Get(-908975465);
			sLine += string.Format(StringTable.Get(-908861270), childId, parentId, transformId);
			GetWriter().WriteLine(sLine);
			return lineId;
		}

		/// <summary>
		/// Returns false for labels of configured roots. For any other label it returns true only
		/// the first time; for example, "A" then "A" gives true, then false.
		/// </summary>
		private bool MarkFirstUse(string sLabel)
		{
			bool found = false;
			foreach (string sKey in configuredKeys)
			{
				if (sKey == sLabel)
				{
					return false;
				}
			}
			if (usedLabels == null)
			{
				usedLabels = new List<string>();
				usedLabels.Add(sLabel);
				return true;
			}
			foreach (string sUsed in usedLabels)
			{
				if (sUsed == sLabel)
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				usedLabels.Add(sLabel);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The units header is requested before the context label, and the context references every
		/// id in placements; the list itself is not changed.
		/// </summary>
		private int WriteContext(ref List<int> placements, linearUnitsType eLinUnits, angularUnitsType eAngUnits)
		{
			string sLine = string.Empty;
			int unitsId = UnitsReportWriter2.WriteUnitHeader(eLinUnits, eAngUnits);
			int contextId = WriteLabel(StringTable.Get(-908881198), ref sLine);
			string sRefs = string.Empty;
			ArgumentText.AppendPrefixedInts(placements, ref sRefs);
			sLine = sLine + sRefs + StringTable.Get(-908930337);
			sLine += StringTable.Get(-908949856) + Convert.ToString(unitsId);
			sLine += StringTable.Get(-908979082);
			GetWriter().WriteLine(sLine);
			return contextId;
		}

		private int WritePlacementRecord(int groupId, int matrixId, linearUnitsType eLinUnits, angularUnitsType eAngUnits)
		{
			string sLine = string.Empty;
			int placementId = WriteLabel(StringTable.Get(-908859624), ref sLine);
			int unitsId = UnitsReportWriter2.WriteUnitHeader(eLinUnits, eAngUnits);
			sLine = sLine + StringTable.Get(-908953103) + matrixId.ToString() + StringTable.Get(-908959223) + groupId.ToString() + StringTable.Get(-908965384) + Convert.ToString(unitsId);
			sLine += StringTable.Get(-908979082);
			GetWriter().WriteLine(sLine);
			return placementId;
		}

		/// <summary>
		/// lineId comes from the caller and is not reserved here. Each index gets the id prefix,
		/// and every index except the last is followed by the separator. For example, [4, 9] gives
		/// prefix 4, separator, prefix 9, and an empty list gives empty references.
		/// </summary>
		private void WriteItemMapping(int lineId, int targetId, List<int> indices, linearUnitsType eLinUnits, angularUnitsType eAngUnits)
		{
			string sRefs = string.Empty;
			for (int g = 0; g < indices.Count; g++)
			{
				string sPart;
				if (indices.Count == 1 || g == indices.Count - 1)
				{
					sPart = StringTable.Get(-908949856) + Convert.ToString(indices[g]);
				}
				else
				{
					sPart = StringTable.Get(-908949856) + Convert.ToString(indices[g]) + StringTable.Get(-908930337);
				}
				sRefs += sPart;
			}
			string sLine = StringTable.Get(-908949856) + Convert.ToString(lineId) + StringTable.Get(-908975465);
			int unitsId = UnitsReportWriter2.WriteUnitHeader(eLinUnits, eAngUnits);
			sLine += string.Format(StringTable.Get(-908859490), targetId, sRefs, unitsId);
			GetWriter().WriteLine(sLine);
		}

		/// <summary>
		/// Writes origin, axis and direction in that order, then the placement label, so the
		/// placement id is greater than its three part ids.
		/// </summary>
		private int WriteAxisPlacement(double[] origin, double[] axis, double[] direction)
		{
			int originId = CoordinateSet.Write(origin);
			int axisId = 0;
			WriteDirection(axis, ref axisId);
			int directionId = 0;
			WriteDirection(direction, ref directionId);
			string sLine = string.Empty;
			int placementId = WriteLabel(StringTable.Get(-908858787), ref sLine);
			List<int> ids = new List<int>();
			ids.Add(originId);
			ids.Add(axisId);
			ids.Add(directionId);
			string sRefs = string.Empty;
			ArgumentText.AppendPrefixedInts(ids, ref sRefs);
			// Removes the first and last characters of the joined reference text before appending
			// it.
			sRefs = sRefs.Remove(0, 1);
			sRefs = sRefs.Remove(sRefs.Length - 1, 1);
			sLine += sRefs;
			sLine += StringTable.Get(-908979082);
			GetWriter().WriteLine(sLine);
			return placementId;
		}

		/// <summary>
		/// Reads exactly three components, so a shorter array throws IndexOutOfRangeException.
		/// </summary>
		private void WriteDirection(double[] vector, ref int directionId)
		{
			double x = vector[0];
			double y = vector[1];
			double z = vector[2];
			directionId = NextId();
			// The invariant culture keeps '.' as the decimal separator whatever the thread's
			// culture is.
			NumberFormatInfo format = CultureInfo.InvariantCulture.NumberFormat;
			string sLine = string.Format(StringTable.Get(-908858428), directionId, x.ToString(StringTable.Get(-908884892), format), y.ToString(StringTable.Get(-908884892), format), z.ToString(StringTable.Get(-908884892), format));
			GetWriter().WriteLine(sLine);
		}

		private int WriteTransform(int sourceId, int targetId)
		{
			StreamWriter swCurStreamWriter = GetWriter();
			int transformId = NextId();
			// The format receives the target placement before the source placement.
			string sLine = string.Format(StringTable.Get(-908859428), transformId, targetId, sourceId);
			swCurStreamWriter.WriteLine(sLine);
			return transformId;
		}

		/// <summary>
		/// Without a writer it returns 0 before reserving an id, so no id is used up.
		/// </summary>
		private int WriteCoordinateLink(int key, int targetId)
		{
			StreamWriter swCurStreamWriter = GetWriter();
			if (swCurStreamWriter == null)
			{
				return 0;
			}
			string sLine = string.Empty;
			int linkId = WriteLabel(StringTable.Get(-908883993), ref sLine);
			sLine += string.Format(StringTable.Get(-908884019), key, targetId);
			sLine += StringTable.Get(-908979082);
			swCurStreamWriter.WriteLine(sLine);
			return linkId;
		}

		/// <summary>
		/// The body writes its geometry first, and the shape line references only that one geometry
		/// id.
		/// </summary>
		private void WriteShape(ref int shapeId, BodyItem cBody)
		{
			List<int> ids = new List<int>();
			int geometryId = 0;
			cBody.WriteGeometry(ref geometryId);
			ids.Add(geometryId);
			string sLine = string.Empty;
			shapeId = WriteLabel(StringTable.Get(-908859787), ref sLine);
			string sRefs = string.Empty;
			ArgumentText.AppendPrefixedInts(ids, ref sRefs);
			sLine += sRefs;
			sLine += StringTable.Get(-908979082);
			GetWriter().WriteLine(sLine);
		}

		/// <summary>
		/// Reserves the next id on this thread and starts the line with the prefix, id, separator
		/// and keyword. The caller appends the arguments and terminator and writes the line.
		/// </summary>
		internal static int WriteLabel(string sKeyword, ref string sLine)
		{
			int lineId = NextId();
			string sPrefix = StringTable.Get(-908949856) + Convert.ToString(lineId) + StringTable.Get(-908975465);
			sLine = sPrefix + sKeyword;
			return lineId;
		}

		/// <summary>
		/// Returns the current value and stores value + 1; for example, 1 is returned and 2 is
		/// stored. The read and the write take the lock separately, but the entry belongs to the
		/// calling thread, so only this thread changes it.
		/// </summary>
		internal static int NextId()
		{
			int id = GetThreadLevel();
			SetThreadLevel(id + 1);
			return id;
		}

		/// <summary>
		/// Fails when this thread has no writer, or when all four input lists are null. In either
		/// case it records the reason in sExportFault.
		/// </summary>
		private bool mfs_check_preconditions()
		{
			if (mo_vis_export_stream_writer == null)
			{
				sExportFault = StringTable.Get(-908859806);
				return false;
			}

			if (rootItems == null && constraintLists == null && bodyItems == null && entityList == null)
			{
				sExportFault = StringTable.Get(-908859822);
				return false;
			}
			return true;
		}

		private void mo_write_basic(string sPath, string sUuid, string sExportName, string sName)
		{
			ExportSession.WriteHeader(sBaseFilename, sPath, sUuid, sExportName, sName);
		}

		private void WriteReportFor(int lineId, string sKey)
		{
			// ReportWriter records the report id for lineId in hsMIS_2DHash, and
			// WriteRelationReport later reads it.
			reportIndex = ReportWriter.WriteReport(sKey, lineId, ref hsMIS_2DHash);
			ReportWriter.WriteSummary(reportIndex, lineId);
		}

		internal static StreamWriter GetWriter()
		{
			return mo_vis_export_stream_writer;
		}

		/// <summary>
		/// TryGetValue sets value to 0 when the key is missing, so the caller's ref variable is
		/// overwritten in either case.
		/// </summary>
		internal static bool TryGetFirstIndex(int key, ref int value)
		{
			if (firstIndexMap.TryGetValue(key, out value))
			{
				return true;
			}
			return false;
		}

		internal static bool TryGetSecondIndex(int key, ref int value)
		{
			if (secondIndexMap.TryGetValue(key, out value))
			{
				return true;
			}
			return false;
		}
	}
