/*
 * Reads an IGES text stream into Eyeshot entities, blocks and layers, running as background work.
 * doWork counts the lines for progress, then walks 80-column records by the letter in column 73.
 * 'G' lines are collected and parsed once by parseGlobalSection for scale and units. Each pair of
 * 'D' lines becomes an Entity2 through createAttributes, and each 'P' record's parameters go to
 * the Entity2 its back-pointer names. Layers, Blocks from SubfigureDefinition records, and styled
 * entities (copyCommonAttributes) follow, all resolving pointers as list index = pointer / 2 into
 * the shared dataEntities list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.IO;
using System.ComponentModel;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Drawing;

namespace devDept.Eyeshot.Translators
{
    #region ReadIGES

    /// <summary>
    /// Used to import files in IGES format
    /// </summary>
	public class ReadIGES : ReadFileAsyncWithBlocksAndLayers
    {
        /// <summary>
        /// Set only by the constructors; when true and the global scale is not 1, doWork scales
        /// each top-level entity by the inverse of modelSpaceScale, while entities inside blocks
        /// are left as read.
        /// </summary>
        private bool applyScal;
        /// <summary>
        /// Reset to 1.0 at the start of every read, then overwritten from the 13th global field
        /// (index 12) when the global section has more than 13 fields.
        /// </summary>
        private double modelSpaceScale;
        /// <summary>
        /// Passed to every CreateEntity call, for block members and top-level records alike.
        /// </summary>
        private bool simplify = true;

        #region Constructors
        /// <summary>
        /// Creates a new instance of ReadIGES
        /// </summary>
        /// <param name="fileName">File path</param>
        /// <param name="applyScaling">Automatic application of the global scale factor</param>
        /// <remarks><para><b>applyScaling</b> is deprecated. Use EntityUtility.Scale after the entities have been loaded.</para></remarks>
        public ReadIGES(string fileName, bool applyScaling = false) : base(fileName) { applyScal = applyScaling; }

        /// <summary>
        /// Creates a new instance of ReadIGES
        /// </summary>
        /// <param name="stream">Stream of bytes representing the file content</param>
        /// <param name="applyScaling">Automatic application of the global scale factor</param>
        /// <remarks><para><b>applyScaling</b> is deprecated. Use EntityUtility.Scale after the entities have been loaded.</para></remarks>
        public ReadIGES(Stream stream, bool applyScaling = false) : base(stream) { applyScal = applyScaling; }
		#endregion

		#region Properties
		/// <summary>
		/// Supported units are enumerated in enum <c>devDept.Geometry.supportedLinearUnitsType</c>
        /// </summary>
        /// <remarks>
        /// Supported units are: Inches, Feet, Miles, Millimeters, Centimeters, Meters, Kilometers, Microinches, Mils, Microns.
        /// </remarks>
		public override supportedLinearUnitsType SupportedLinearUnitsType
		{
			get
			{
				// These ten flags match the ten units parseGlobalSection can assign; any other
				// unit code leaves Units Undefined.
				return supportedLinearUnitsType.Inches | supportedLinearUnitsType.Feet | supportedLinearUnitsType.Miles |
				       supportedLinearUnitsType.Millimeters | supportedLinearUnitsType.Centimeters | supportedLinearUnitsType.Meters |
				       supportedLinearUnitsType.Kilometers | supportedLinearUnitsType.Microinches | supportedLinearUnitsType.Mils |
				       supportedLinearUnitsType.Microns;
			}
		}

        /// <summary>
        /// IGES GLOBAL section intrinsic scale factor. It is no longer used internally. It will be removed in a future release.
        /// </summary>
        public double ModelSpaceScale
        {
            // Meaningful only after a read; it stays 1.0 when the global section has too few
            // fields to carry a scale.
            get { return modelSpaceScale; }
        }

        /// <summary>
        /// Simplifies the Line entities connected together: 2 or more consecutive lines having the same slope are joined in a single Line.
        /// Simplification is based on PG-Simplification. Kavouras & Theodoulidis - "Map Generalization by PG-Simplification" (1996) - pag.148
        /// </summary>
        /// <remarks>
        /// <para>Optional. True by default.</para>
        /// </remarks>
        public bool Simplify
		{
            get { return simplify; }
            // doWork reads the field at each CreateEntity call, so set it before the read starts.
            set { simplify = value;  }
		}
		#endregion

		#region Methods
		#region ReadFileAsync

        /// <summary>
        /// For internal use only. Background operations.
        /// </summary>
        /// <exclude />
        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            AssertFilePathIsSet();

            doWork(worker, doWorkEventArgs);
        }
		#endregion

        #region doWork
        /// <summary>
        /// Result ends false when the reading, block or entity stage is cancelled, or when any
        /// exception is thrown, including parse failures from toInt and short or missing lines; the
        /// exception message is appended to errorLog, and the finally block closes the stream in
        /// every case.
        /// </summary>
        private void doWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            StreamReader sr;
            int entityCounter;
            bool cancelled = false;
            bool result = true;

            try
            {
                // Records are decoded as ASCII text read from the inherited Stream.
                sr = new StreamReader(Stream, Encoding.ASCII);
                entityCounter = 0;
                modelSpaceScale = 1.0;
                List<Entity2> dataEntities = new List<Entity2>();

                // Units stays Undefined unless a 'D' record triggers parseGlobalSection and the
                // unit code is one of the mapped values.
                Units = linearUnitsType.Undefined;

                string line;

                // progress calc
                int tot = 0;
                // The first pass only counts lines so the reading stage can report progress as a
                // fraction of tot.
                while (sr.ReadLine() != null)
                {
                    tot++;
                }
                Stream.Position = 0;

                StringBuilder globalSection = new StringBuilder();
                // The global section is parsed at the first 'D' record, so every 'G' line has to
                // come before the directory entries to be included.
                bool globalSectionParsed = false;

                #region while
                while ((line = sr.ReadLine()) != null)
                {
                    // Lines shorter than 80 characters are skipped whole, including the progress
                    // update and the counter increment; only 'G', 'D' and 'P' in column 73 are
                    // handled, and other letters just report progress.
                    if (line.Length >= 80)
                    {
                        switch(line[72])
                        {
                            case 'G':
							{
								// Only columns 1-72 carry data, and the pieces are joined with
								// nothing between them, so a global field may run across lines.
								globalSection.Append(line, 0, 72);
								break;
							}
                            case 'D':
							{
								if (!globalSectionParsed)
								{
									parseGlobalSection(globalSection.ToString());
									globalSectionParsed = true;
								}

								// Columns 33-40 hold the level; a field equal to
								// IgesStrings.UndefinedField leaves levelNumber at -1.
								string levelField = line.Substring(32, 8);
								int levelNumber = -1;
								if (levelField != IgesStrings.UndefinedField)
								{
									levelNumber = toInt(levelField);
								}

								// Columns 49-56 hold the matrix pointer; either of the two
								// undefined markers leaves it at -1.
								string matrixField = line.Substring(48, 8);
								int matrixPtr = -1;
								if (matrixField != IgesStrings.UndefinedField && matrixField != IgesStrings.UndefinedMatrixField)
								{
									matrixPtr = toInt(matrixField);
								}

								int blankStatus;
								// A blank or unparsable columns 65-66 leaves blankStatus at 0, so
								// the record counts as visible.
								int.TryParse(line.Substring(64, 2), out blankStatus);
								bool visible = blankStatus == 0;

								// Columns 74-80 give the sequence number; toInt throws on anything
								// that is not an integer, which fails the whole read.
								int sequence = toInt(line.Substring(73, 7));

								// The second directory line is read directly, bypassing the
								// section switch; if it is missing or shorter than 64 characters,
								// Substring throws and the read fails.
								string secondLine = sr.ReadLine();
								entityCounter++;

								int colorNumber;
								int formNumber;
								// Color comes from columns 17-24 and form from columns 33-40;
								// values that fail to parse become 0.
								int.TryParse(secondLine.Substring(16, 8), out colorNumber);
								int.TryParse(secondLine.Substring(32, 8), out formNumber);
								// The label keeps columns 57-64 as they are, padding included.
								string label = secondLine.Substring(56, 8);

								// The entity type is read from columns 6-8 of the first directory
								// line.
								int entityType = toInt(line.Substring(5, 3));

								// Unknown types still produce a default Entity2, so one item is
								// appended per directory entry and pointer / 2 keeps matching list
								// positions.
								Entity2 attributes = createAttributes(entityType, sequence, colorNumber, levelNumber, matrixPtr, visible, formNumber);
								attributes.Label = label;
								dataEntities.Add(attributes);
								break;
							}
                            case 'P':
							{
								// Columns 65-72 of a parameter line hold the pointer back to its
								// directory entry. With odd pointers, e.g. 7 / 2 = 3, this lands
								// on the fourth Entity2 added, which holds only while every 'D'
								// entry was appended in order.
								int dePointer = toInt(line.Substring(64, 8));
								StringBuilder parameters = new StringBuilder(1000);
								// Only columns 1-64 are parameter data; each chunk is trimmed, so
								// spaces at line boundaries are dropped from the joined string.
								parameters.Append(line.Substring(0, 64).Trim());

								// A record whose first line already holds ';' is complete;
								// otherwise following lines are appended until one chunk ends with
								// ';', and running out of lines makes line null and fails the
								// read.
								int end = line.IndexOf(';');
								while (end < 0)
								{
									line = sr.ReadLine();
									entityCounter++;
									string chunk = line.Substring(0, 64).Trim();
									end = chunk.LastIndexOf(';');
									// the terminator counts only at the end of the chunk
									if (end != -1 && end != chunk.Length - 1)
									{
										end = -1;
									}
									parameters.Append(chunk);
								}

								// ProcessChildren receives the whole parameter string together
								// with the full list, which all share the same pointer / 2
								// indexing.
								dataEntities[dePointer / 2].ProcessChildren(parameters.ToString(), dataEntities);
								break;
							}

                        }
						// entityCounter counts the lines consumed, including extra directory and
						// parameter lines, measured against tot.
						if (!UpdateProgressAndCheckCancelled(entityCounter, tot, ReadingText, worker, doWorkEventArgs, false))
						{
							cancelled = true;
							break;
						}

                        entityCounter++;
                    }
                }
                #endregion
                UpdateProgressTo100(ReadingText, worker);

                if(cancelled)
                {
                    Result = false;
                    return;
                }

				// Only ValueListEntity records whose GetTag() is 3 produce layers; null results
				// and layers already contained are not added.
				for (int i = 0; i < dataEntities.Count; i++)
				{
					Entity2 de = dataEntities[i];
					if (de is ValueListEntity && de.GetTag() == 3)
					{
						Layer l = ((ValueListEntity)de).CreateLayer(dataEntities, 0);
						if (l != null && !Layers.Contains(l))
						{
							Layers.Add(l);
						}
					}
				}


				// Without any such layers, a layer is made for each GetOffset value among visible
				// geometry records that are not marked and whose offset is not -1, named by that
				// number.
				if (Layers.Count==0)
                {
                    for (int i = 0; i < dataEntities.Count; i++)
                    {
                        Entity2 a = dataEntities[i];
                        if (a.GetVisible() && !(a is ColorElement) && !(a is ValueListEntity) && !(a is TransformationRecord) && !(a is SubfigureDefinition))
                        {
                            System.Drawing.Color color;
                            // A negative GetPosition points to a color record, e.g. -15 gives
                            // index 7, and falls back to black when that item is not a
                            // ColorElement; zero or positive values go through intToColor.
                            if (a.GetPosition()<0)
                            {
                                color = System.Drawing.Color.Black;
                                if (dataEntities[-a.GetPosition() / 2] is ColorElement)
                                {
                                    color = ((ColorElement)dataEntities[-a.GetPosition() / 2]).Color;
                                }
                            }
                            else
                            {
                                color = intToColor(a.GetPosition());
                            }
                            if (!a.GetMarked() && a.GetOffset() != -1)
                            {
                                if (!Layers.Contains(new Layer(a.GetOffset().ToString())))
                                {
                                    Layer l = new Layer(a.GetOffset().ToString(), color, true);
                                    Layers.Add(l);
                                }
                            }
                        }
                    }
                }

                List<Entity> entityCollection = new List<Entity>();

                #region entity refs
                // The number of subfigure records is the total for the block-stage progress, whose
                // numerator is Blocks.Count.
                int refEntitiesCount = 0;
                foreach (Entity2 a in dataEntities)
                {
                    if (a is SubfigureDefinition)
                    {
                        refEntitiesCount++;
                    }
                }
                // Walks from last to first, so a subfigure later in the file gets its Block added
                // before earlier ones, and CreateEntity for earlier members already sees those
                // Blocks.
                for (int k = dataEntities.Count - 1; k > -1; k--)
                {
                    Entity2 entity = dataEntities[k];
                    if (entity is SubfigureDefinition)
                    {
                        SubfigureDefinition iRef = (SubfigureDefinition)entity;
                        // Blocks are first named by the record's depth in invariant culture; the
                        // figure name is kept in OriginalBlockName for checkForDuplicateBlockNames
                        // to restore.
                        Block block = new Block(iRef.GetDepth().ToString(CultureInfo.InvariantCulture));
                        block.OriginalBlockName = iRef.GetFigureName();

                        for (int j = 0; j < iRef.GetMemberPointers().Length; j++)
                        {
                            // Member pointers resolve as pointer / 2, and members whose
                            // GetMarked() is true are left out of the block.
                            Entity2 b = dataEntities[iRef.GetMemberPointers()[j] / 2];
                            if (!b.GetMarked())
                            {
                                Entity e = b.CreateEntity(dataEntities, Blocks, simplify);
                                if (e != null)
                                {
                                    copyCommonAttributes(b, e, dataEntities);
                                    // Block members store the plain depth as EntityData, unlike
                                    // top-level entities, which store a depth and label pair.
                                    e.EntityData = b.GetDepth();
                                    // Visibility is forced on after copyCommonAttributes copied it
                                    // from the record.
                                    e.Visible = true;
                                    block.Units = this.Units;
                                    block.Entities.Add(e);
                                }
                            }
                        }

                        Blocks.Add(block);

                        if (!UpdateProgressAndCheckCancelled(Blocks.Count, refEntitiesCount, ParsingBlocksText, worker, doWorkEventArgs, false))
                        {
                            cancelled = true;
                            break;
                        }
                    }
                }
                #endregion
                UpdateProgressTo100(ParsingBlocksText, worker);

                if (cancelled)
                {
                    Result = false;
                    return;
                }


                // Entities are created first and filtered afterwards: records with GetLocked() or
                // GetMarked() true are still built here but left out of entityCollection by the
                // next loop.
                List<Tuple<Entity2, Entity>> listForUpdatingEntityData = new List<Tuple<Entity2, Entity>>(dataEntities.Count);
                int dataEntityCount = dataEntities.Count;
                for (int i = 0; i < dataEntityCount; i++)
                {
                    Entity2 a = dataEntities[i];

                    // Color, value-list, transformation and subfigure records carry no geometry of
                    // their own and are not converted.
                    if (!(a is ColorElement) && !(a is ValueListEntity) && !(a is TransformationRecord) && !(a is SubfigureDefinition))
                    {
                        Entity e = a.CreateEntity(dataEntities, Blocks, simplify);

                        if (e == null)
                        {
                            continue;
                        }

                        copyCommonAttributes(a, e, dataEntities);

                        listForUpdatingEntityData.Add(new Tuple<Entity2, Entity>(a, e));
                    }

                    if (!UpdateProgressAndCheckCancelled(i, dataEntityCount, ParsingEntitiesText, worker, doWorkEventArgs, false))
                    {
                        cancelled = true;
                        break;
                    }
                }
                UpdateProgressTo100(ParsingEntitiesText, worker);
                
                // This loop still runs after a cancelled entity stage, but the cancelled flag
                // keeps its results from being assigned.
                foreach (Tuple<Entity2, Entity> tuple in listForUpdatingEntityData)
                {
                    Entity2 a = tuple.Item1;

                    if (!a.GetLocked() && !a.GetMarked())
                    {
                        Entity e = tuple.Item2;
                        e.EntityData = new KeyValuePair<int, string>(a.GetDepth(), a.Label);
                        e.Visible = true;
                        entityCollection.Add(e);
                    }
                }

                if (!cancelled)
                {
                    // Blocks get their original names back only when no two blocks share one.
                    checkForDuplicateBlockNames(entityCollection);

                    if (applyScal && modelSpaceScale != 1.0)
                    {
                        foreach (Entity e in entityCollection)
                        {
                            // For example, a scale of 25.4 scales each entity by 1 / 25.4, about
                            // 0.03937, on all three axes.
                            double invScale = 1 / modelSpaceScale;
                            e.Scale(invScale, invScale, invScale);
                        }
                    }

                    Entities = entityCollection.ToArray();

                    // Numeric layer names, such as the level numbers used above, get the
                    // IgesStrings.LayerNamePrefix here, matching the LayerName values set by
                    // copyCommonAttributes.
                    foreach(Layer l in Layers)
                        l.Name = formatLayerName(l.Name);
                }
            }
            catch(Exception e)
            {
                result = false;
                errorLog.AppendLine(e.Message);
            }
            finally
            {
                CloseStream();
            }
            
            // Reached after a caught exception too, so result false or a cancellation yields
            // Result false.
            Result = result && !cancelled;
        }
		#endregion

        #region parseGlobalSection
        /// <summary>
        /// Splits the collected global text on commas, rejoins Hollerith strings, then reads the
        /// scale from index 12 and the unit code from index 13; with 13 or fewer fields nothing is
        /// set.
        /// </summary>
        private void parseGlobalSection(string globalSection)
        {
            List<string> fields = new List<string>(globalSection.Split(new char[] { ',' }));

            // Hollerith strings may contain the separator: join the pieces back together
            for (int i = 0; i < fields.Count - 1; i++)
            {
                // The count before 'H' is the string's declared length; e.g. the piece "5HA" has
                // one character after H, fewer than 5, so the next piece is appended and the check
                // repeats.
                if (fields[i].Contains(IgesStrings.HollerithMarker))
                {
                    int hIndex = fields[i].IndexOf('H');
                    int length = toInt(fields[i].Substring(0, hIndex));
                    while (i + 1 < fields.Count && fields[i].Length - hIndex - 1 < length)
                    {
                        fields[i] = fields[i] + IgesStrings.FieldSeparator + fields[i + 1];
                        fields.RemoveAt(i + 1);
                    }
                }
            }

            if (fields.Count > 13)
            {
                // Exponents written with 'D', e.g. "1.0D0", become "1.0E0" before parsing.
                modelSpaceScale = devDept.Geometry.Utility.DoubleParse(fields[12].Replace('D', 'E'));

                // Codes not listed, such as 3, leave Units Undefined.
                switch (toInt(fields[13]))
                {
                    case 1:
                        Units = linearUnitsType.Inches;
                        break;
                    case 2:
                        Units = linearUnitsType.Millimeters;
                        break;
                    case 4:
                        Units = linearUnitsType.Feet;
                        break;
                    case 5:
                        Units = linearUnitsType.Miles;
                        break;
                    case 6:
                        Units = linearUnitsType.Meters;
                        break;
                    case 7:
                        Units = linearUnitsType.Kilometers;
                        break;
                    case 8:
                        Units = linearUnitsType.Mils;
                        break;
                    case 9:
                        Units = linearUnitsType.Microns;
                        break;
                    case 10:
                        Units = linearUnitsType.Centimeters;
                        break;
                    case 11:
                        Units = linearUnitsType.Microinches;
                        break;
                    default:
                        Units = linearUnitsType.Undefined;
                        break;
                }
            }
        }
        #endregion

        #region createAttributes
        /// <summary>
        /// Maps a directory entity type to its record class; a few types use a two-argument
        /// constructor that receives no color, level, matrix or visibility, and unlisted types get
        /// a default-named Entity2 without the sequence number.
        /// </summary>
        private static Entity2 createAttributes(int entityType, int sequence, int colorNumber, int levelNumber, int matrixPtr, bool visible, int formNumber)
        {
            switch (entityType)
            {
                case 100: return new ArcShape(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 102: return new IndexedEntity(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 104: return new Entity2(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 106: return new PolygonEntity(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 108: return new PlaneEntity(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 110: return new SegmentRecord(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 112: return new Entity2(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 114: return new NurbsSurfaceData(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 116: return new PointEntity(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 118: return new Entity2(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 120: return new Entity2(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 122: return new LocatedElement(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 124: return new TransformationRecord(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 126: return new NurbsCurveEntity(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 128: return new Entity2(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 140: return new Vector3DItem(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 141: return new BoundaryCurveGroup(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 142: return new Entity2(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 143: return new IndexListElement(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 144: return new Entity2(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 212: return new Entity2(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 308: return new SubfigureDefinition(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 314: return new ColorElement(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 402: return new ConfiguredEntry(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 406: return new ValueListEntity(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 408: return new TransformedSection(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 410: return new Entity2(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 502: return new PointCloudRecord(sequence, formNumber);
                case 504: return new Entity2(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 508: return new Entity2(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 510: return new Entity2(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 514: return new devDept.Eyeshot.v2025.ElementBlock(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 186: return new Entity2(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 190: return new PlaneSectionNode(sequence, formNumber);
                case 192: return new Entity2(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 194: return new Entity2(sequence, colorNumber, levelNumber, matrixPtr, false, visible, formNumber);
                case 196: return new SphereEntity(sequence, formNumber);
                case 198: return new TorusEntity(sequence, formNumber);
                case 123: return new AxisNode(sequence, formNumber);
                default:
                    return new Entity2(IgesStrings.DefaultEntityName, false, IgesStrings.DefaultLayerName, System.Drawing.Color.Black);
            }
        }
        #endregion

		#region formatLayerName
        /// <summary>
        /// Only names that parse as an integer change: "7" becomes IgesStrings.LayerNamePrefix
        /// followed by 7, and "007" also ends in 7, not 007.
        /// </summary>
        private string formatLayerName(string name)
        {
            string formatted = name;
            int converted;
            if (int.TryParse(name, out converted))
            {
                formatted = IgesStrings.LayerNamePrefix + converted;
            }
            return formatted;
        }

        #endregion formatLayerName

        #region checkForDuplicateBlockNames

        /// <summary>
        /// Does nothing when any two blocks share an original name, so all blocks keep their depth
        /// names. Otherwise each named block's references, at top level and inside the other
        /// blocks, are repointed to the original name before the block itself is renamed.
        /// </summary>
        private void checkForDuplicateBlockNames(IList<Entity> entityCollection)
        {
            if (!existsDuplicateBlockName())
            {
                // Lookup is case-insensitive, like the duplicate check in existsDuplicateBlockName.
                BlockKeyedCollection newCollection = new BlockKeyedCollection(StringComparer.CurrentCultureIgnoreCase);
                foreach (Block block in Blocks)
                {
                    if (!string.IsNullOrEmpty(block.OriginalBlockName))
                    {
                        // Go and replace name in existing blockreference entities.
                        foreach (Entity ent in entityCollection)
                        {
                            if (ent is BlockReference)
                            {
                                BlockReference blkRef = (BlockReference)ent;
                                if (blkRef.BlockName == block.Name)
                                {
                                    blkRef.BlockName = block.OriginalBlockName;
                                }
                            }
                        }
                        foreach (Block blk2 in Blocks)
                        {
                            if (blk2.Name != block.Name)
                            {
                                foreach (Entity ent in blk2.Entities)
                                {
                                    if (ent is BlockReference)
                                    {
                                        BlockReference blkRef = (BlockReference)ent;
                                        if (blkRef.BlockName == block.Name)
                                        {
                                            blkRef.BlockName = block.OriginalBlockName;
                                        }
                                    }
                                }
                            }
                        }

                        // Renaming and adding happen together, only when the original name is not
                        // yet a key of the new collection.
                        if (!newCollection.Contains(block.OriginalBlockName))
                        {
                            block.Name = block.OriginalBlockName;
                            newCollection.Add(block);
                        }
                    }
                    else
                    {
                        newCollection.Add(block);

                    }
                }
                Blocks = newCollection;
            }
        }

        /// <summary>
        /// Case-insensitive, so "Part" and "PART" count as duplicates, and two blocks with an empty
        /// OriginalBlockName count as duplicates too.
        /// </summary>
        private bool existsDuplicateBlockName()
        {
            HashSet<string> set = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
            foreach (Block bk in Blocks)
            {
                if (set.Contains(bk.OriginalBlockName))
                {
                    return true;
                }
                set.Add(bk.OriginalBlockName);
            }
            return false;
        }
        #endregion checkForDuplicateBlockNames

        #region copyCommonAttributes

        /// <summary>
        /// Sets visibility, color, layer and color method on a created entity. The layer is the one
        /// named by GetOffset(), or, failing that, a positive offset used as a 1-based index, e.g.
        /// offset 3 with five layers picks Layers[2].
        /// </summary>
        private void copyCommonAttributes(Entity2 iges, Entity eyeshot, List<Entity2> attribList)
        {
            // A GetPosition of zero keeps black and later forces byLayer.
            Color cl = System.Drawing.Color.Black;

            eyeshot.Visible = iges.GetVisible();

            //"Label associated with entity" is ignored.
            if (iges.GetPosition() < 0)
            {
                if(attribList[-iges.GetPosition() /2] is ColorElement)
                {
                    cl = ((ColorElement)attribList[-iges.GetPosition() /2]).Color;
                }
            }
            else if (iges.GetPosition() > 0)
            {
                cl = intToColor(iges.GetPosition());
            }

            eyeshot.Color = cl;

            string layerName = iges.GetOffset().ToString();
            int layerIndex = Layers.IndexOf(new Layer(layerName));
            if (layerIndex != -1)
            {
                eyeshot.LayerName = formatLayerName(layerName);
            }
            else if (iges.GetOffset() > 0 && Layers.Count > iges.GetOffset() - 1)
            {
                layerName = Layers[iges.GetOffset() - 1].Name;
                layerIndex = Layers.IndexOf(new Layer(layerName));
                if (layerIndex != -1)
                {
                    eyeshot.LayerName = formatLayerName(layerName);
                }
            }
            else
            {
                // With no matching layer, the first layer is used only when none is explicit.
                if (Layers.Count > 0 && !Layers.AtLeastOneExplicitLayer())
                    eyeshot.LayerName = formatLayerName(Layers[0].Name);
                eyeshot.ColorMethod = colorMethodType.byEntity;
            }

            Color lineColor = System.Drawing.Color.Black;
            if (Layers.Count > 0)
            {
                if (layerIndex != -1)
                    lineColor = Layers[layerIndex].Color;
                else if (Layers.AtLeastOneExplicitLayer())
                    lineColor = Layers[eyeshot.LayerName].Color;
            }

            // Only RGB is compared, so alpha is ignored; e.g. GetPosition 2 gives red, and a red
            // layer makes the entity byLayer.
            if (iges.GetPosition()==0 || (lineColor.R == cl.R && lineColor.G == cl.G && lineColor.B == cl.B))
            {
                eyeshot.ColorMethod = colorMethodType.byLayer;
            }
            else
            {
                eyeshot.ColorMethod = colorMethodType.byEntity;
            }
        }

		/// <summary>
		/// Values 1-8 map to fixed colors; everything else, including 0 and negatives, is black.
		/// </summary>
		private static Color intToColor(int i)
		{
            Color color;
            switch (i)
			{
				case 1:
                    color = System.Drawing.Color.Black;
                    break;
				case 2:
                    color = System.Drawing.Color.Red;
                    break;
				case 3:
                    color = System.Drawing.Color.Green;
                    break;
				case 4:
                    color = System.Drawing.Color.Blue;
                    break;
				case 5:
                    color = System.Drawing.Color.Yellow;
                    break;
				case 6:
                    color = System.Drawing.Color.Magenta;
                    break;
				case 7:
                    color = System.Drawing.Color.Cyan;
                    break;
				case 8:
                    color = System.Drawing.Color.White;
                    break;
				default:
                    color = System.Drawing.Color.Black;
                    break;
            }
            return color;
		}
        #endregion

		#region toInt
        /// <summary>
        /// Trims trailing dots, keeps text before the first ';', then calls int.Parse, which
        /// accepts the space padding of fixed fields and throws on anything else; e.g. "12." gives
        /// 12, but "5.;" keeps "5." and throws.
        /// </summary>
        internal static int toInt(string s)
        {
            s = s.TrimEnd('.');

            // 3.5960081E7;10902.5976469612
            if (s.Contains(";"))
            {
                s = s.Split(new char[1] { ';' })[0];
            }

            return int.Parse(s); 
        }
		#endregion
		#endregion
	}
    #endregion ReadIGES
}
