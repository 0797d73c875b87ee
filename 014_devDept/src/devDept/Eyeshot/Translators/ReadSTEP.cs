/*
 * Turns a STEP model into Eyeshot blocks, block references, Brep solids, surfaces, curves and
 * layers. DoWork checks the licence and then runs ReadFileStep. ReadFileStep has ShapeParser parse
 * the input and then takes one of three paths: an assembly tree of Block_ADP items, a flat list of
 * Block_ADP items, or loose faces. Each shell with vertices becomes a Brep through BuildBrep,
 * which converts edges with ToCurve, builds loops with CreateFaces, attaches ToSurface results and
 * renumbers edges and vertices into compact zero-based arrays. Blocks and faces are converted in
 * parallel, and every worker writes either its own result slot or a ConcurrentDictionary. All
 * converters share the simplify flag and errorLog, and ReadFileStep fills Blocks, Layers, Entities
 * and Result.
 */
using devDept.Geometry;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using devDept.Eyeshot.Entities;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Color = System.Drawing.Color;

namespace devDept.Eyeshot.Translators
{
    /// <summary>Reads STEP files.</summary>
	public class ReadSTEP : ReadFileAsyncWithBlocksAndLayers
	{
        /// <summary>
        /// Fixed at construction. When true, ReadFileStep also converts the parser's presentation
        /// sets (GPS_GCS and GPS_ANN) into curves and points after the solids are built.
        /// </summary>
        private readonly bool includeWires;
        /// <summary>
        /// Passed into every curve and surface conversion. When true, spline surfaces may be
        /// replaced by Promote results and circular ellipses by circles. It defaults to true and
        /// can be changed through Simplify before DoWork runs.
        /// </summary>
        private bool simplify = true;

        /// <summary>
        /// Both constructors only hand the source to the base reader and store includeWires.
        /// Nothing is parsed until DoWork runs.
        /// </summary>
        public ReadSTEP(Stream stream, bool includeWires = false)
            : base(stream)
        {
            this.includeWires = includeWires;
        }

        public ReadSTEP(string fileName, bool includeWires = false)
            : base(fileName)
        {
            this.includeWires = includeWires;
        }

        /// <summary>Design Units.</summary>
        public override supportedLinearUnitsType SupportedLinearUnitsType { get { return supportedLinearUnitsType.Any; } }

        /// <summary>If true, tries to convert spline surfaces and circular ellipses to simpler native geometry.</summary>
        public bool Simplify { get { return simplify; } set { simplify = value; } }

        /// <summary>
        /// Runs on the background worker. The licence check sits outside ReadFileStep's try block,
        /// so any exception it throws leaves DoWork instead of being written to errorLog.
        /// </summary>
        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            Licensing.GetManager().Check(Licensing.GetProduct(), "JPXUDKnP59", null);

            ReadFileStep(worker, doWorkEventArgs);
        }

        /// <summary>
        /// Result ends true only when parsing returns true and the conversion step reports
        /// completion. A false parse, a cancellation or any exception (logged to errorLog) leaves
        /// Result false and Entities unset.
        /// </summary>
        private void ReadFileStep(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            ShapeParser shapeParser;
            List<Block_ADP> adp;
            List<Entity> bodies;
            bool result;
            bool done = false;

            try
            {
                // StartId is static on AdpItem, so it is reset at the start of every read rather
                // than carried over from an earlier one.
                AdpItem.StartId = 0;
                // Units stays Undefined until the chosen path sets it, from the root block for
                // assemblies or from the parser otherwise.
                Units = linearUnitsType.Undefined;

                bodies = new List<Entity>();

                shapeParser = new ShapeParser();

                bool parsingDone = false;

                try
                {
                    // A false return skips all conversion and leaves Result false without writing
                    // anything to errorLog.
                    parsingDone = shapeParser.Parsing(this, worker, doWorkEventArgs);
                }
                catch (Exception ex)
                {
                    // The parser's current line and column are appended to the message, so
                    // errorLog shows where reading stopped. The original exception type is
                    // replaced by a plain Exception.
                    throw new Exception(ex.Message + string.Format(" {0} {1}", shapeParser.GetLine(), shapeParser.GetColumn()));
                }

                if (parsingDone)
                {
                    Block_ADP root = new Block_ADP();
                    adp = new List<Block_ADP>();
                    // GetBlocks fills adp with the parser's Block_ADP list, and BuildBlocks links
                    // those items under root. Children under root are what selects the assembly
                    // path below.
                    shapeParser.GetBlocks(ref adp);

                    shapeParser.BuildBlocks(ref root, ref adp);

                    // hasBlocks also changes the key format in ConvertBlockADP. With an assembly
                    // tree a Block is keyed by reference designator alone; otherwise the label
                    // number is appended.
                    bool hasBlocks = root.GetChildren().Count > 0;

                    if (hasBlocks)
                    {
                        Units = root.LUnit;

                        ConcurrentDictionary<string, Block> blocks = new ConcurrentDictionary<string, Block>();
                        // Each Block_ADP becomes a Block in the concurrent dictionary, which is
                        // shared by the parallel workers. The returned flag is false when the user
                        // cancelled.
                        result = ParallelizeHandleMakeItemLabelType(shapeParser, adp, blocks, hasBlocks, worker, doWorkEventArgs);

                        // The root is converted into the same dictionary after the list. Because
                        // TryAdd is used, a key that is already present keeps its first Block.
                        ConvertBlockADP(root, shapeParser.GetAngularUnits(), blocks, hasBlocks);

                        // Copied into an ordinary dictionary so it can be merged into the model's
                        // Blocks one entry at a time.
                        Dictionary<string, Block> parsedBlocks = blocks.ToDictionary(k => k.Key, v => v.Value);

                        // f is a single counter shared by every rename in this read, so each
                        // generated suffix number is used at most once. For example, the first
                        // rename gets 1 and the next gets 2.
                        var f = 1;
                        Dictionary<string, string> blocksRenamedDictionary = new Dictionary<string, string>();
                        foreach (var b in parsedBlocks)
                        {
                            // A key that already exists in Blocks is resolved in one of two ways.
                            // The choice depends on the instance counts of the Block_ADP entries
                            // whose designators match the two block names, ignoring case.
                            if (Blocks.Contains(b.Key))
                            {
                                var bCompare = Blocks[b.Key];
                                var pbCompare = b.Value;

                                // Each count is taken from the first Block_ADP in adp whose
                                // reference designator equals the block's name, compared without
                                // regard to case.
                                var numPbCompare = adp.First(x => x.GetReferenceDesignator().Equals(bCompare.Name, StringComparison.InvariantCultureIgnoreCase)).Instances.Count;
                                var numPbCompare2 = adp.First(x => x.GetReferenceDesignator().Equals(pbCompare.Name, StringComparison.InvariantCultureIgnoreCase)).Instances.Count;

                                // When the counts differ and the incoming block has instances, the
                                // existing block gives up its name. The incoming block then
                                // reaches Blocks.Add at the bottom of the loop under the original
                                // key.
                                if (numPbCompare != numPbCompare2 && numPbCompare2 > 0)
                                {
                                    var key = bCompare.Name;
                                    // The new name is the old name plus a fixed separator plus f.
                                    // For example, with f at 3 the existing block is renamed to
                                    // its name, the separator and 3.
                                    var newKey = string.Concat(bCompare.Name, StringTable.Decode(41954669), f++);
                                    // Both the collection key and Block.Name are updated, so later
                                    // lookups by the new name and the stored name stay in step.
                                    Blocks.ChangeModelInternalName(bCompare, newKey);
                                    bCompare.Name = newKey;
                                    // Records old name to new name so GetBlockInstance can
                                    // redirect mapped items that still name the renamed block.
                                    blocksRenamedDictionary.Add(key, newKey);
                                }
                                else
                                {
                                    // Otherwise the incoming block is stored under a fresh key.
                                    // The while loop keeps raising f until the key is free: if the
                                    // name with suffix 1 is taken, the block goes under suffix 2.
                                    var key = b.Key;
                                    var key2 = string.Concat(key, StringTable.Decode(41954669), f++);
                                    while (Blocks.Contains(key2))
                                    {
                                        key2 = string.Concat(key, StringTable.Decode(41954669), f++);
                                    }

                                    Blocks.Add(key2, b.Value);
                                    blocksRenamedDictionary.Add(key, key2);
                                    // Skips the Blocks.Add below, which would otherwise try the
                                    // clashing key a second time.
                                    continue;
                                }
                            }

                            // Reached for keys with no clash, and after the existing block was
                            // renamed in the first branch.
                            Blocks.Add(b.Value);
                        }

                        // Run only after every Block is in Blocks, so a mapped item can reference
                        // any block regardless of list order.
                        foreach (Block_ADP b in adp)
                        {
                            // Appends one BlockReference per mapped item to the Entities of the
                            // Block found by this item's designator.
                            ReplaceBlocks(b, Blocks, blocksRenamedDictionary);
                            // Only non-anonymous items get a top-level reference, placed at the
                            // origin with zero rotation. Anonymous items appear only inside other
                            // blocks through their instances.
                            if (!b.IsAnonymous())
                            {
                                bodies.Add(new BlockReference(0, 0, 0, b.GetReferenceDesignator(), 0));
                            }
                        }
                    }
                    else
                    {
                        // In the flat path the units come from the parser, because no root block
                        // carries them.
                        Units = shapeParser.GetLinearUnits();

                        if (adp != null)
                        {
                            foreach (Block_ADP a in adp)
                            {
                                // Layers are created only for items whose layer name does not
                                // start with a fixed prefix. CheckAndAddLayer then copies the name
                                // into LayerName.
                                if (a.GetLayerName() != null && !a.GetLayerName().StartsWith(StringTable.Decode(41954391)))
                                {
                                    CheckAndAddLayer(a);
                                }
                            }

                            ConcurrentDictionary<string, Block> blocks = new ConcurrentDictionary<string, Block>();
                            result = ParallelizeHandleMakeItemLabelType(shapeParser, adp, blocks, hasBlocks, worker, doWorkEventArgs);
                            // Blocks is replaced by a new case-insensitive collection holding only
                            // the blocks converted here, so anything it held before is dropped.
                            Blocks = new BlockKeyedCollection(blocks.Values.ToList(), StringComparer.CurrentCultureIgnoreCase);

                            foreach (Block_ADP a in adp)
                            {
                                // The key joins the designator with FixedLabelNumber, in the same
                                // shape ConvertBlockADP builds when hasBlocks is false. The
                                // indexer below expects a Block to exist under that key.
                                var hashCode = string.Format(StringTable.Decode(42277635), a.GetReferenceDesignator(), a.FixedLabelNumber);
                                List<Entity> currentEntityCollection = Blocks[hashCode].Entities;
                                if (currentEntityCollection.Count > 0)
                                {
                                    // Only the first entity is tested. If it is a Brep, all
                                    // entities of the block are moved straight into the model and
                                    // the block is removed. Otherwise the block is kept, renamed
                                    // to the plain designator, and referenced once.
                                    if (currentEntityCollection[0] is Brep)
                                    {
                                        if (a.Placement != null)
                                        {
                                            // The placement gives a frame: location as the origin,
                                            // RefDirection as X, and Axis × RefDirection as Y.
                                            // Align3D maps world XY onto that frame. For example,
                                            // Axis (0,0,1) with RefDirection (1,0,0) at the origin
                                            // is the identity, so no entity is transformed.
                                            Point3D location = new Point3D(a.Placement.Location.GetPosition());
                                            Vector3D v1 = new Vector3D(a.Placement.Axis.DirectionRatios);
                                            Vector3D v2 = new Vector3D(a.Placement.RefDirection.DirectionRatios);
                                            Plane p = new Plane(location, v2, Vector3D.Cross(v1, v2));

                                            Align3D align3D = new Align3D(Plane.XY, p);
                                            // Every entity is transformed before all of them are
                                            // added.
                                            if (!align3D.IsIdentity()) { foreach (Entity ent in currentEntityCollection) { ent.TransformBy(align3D); } }
                                        }

                                        bodies.AddRange(currentEntityCollection);
                                        // Removing the block after its entities moved into bodies
                                        // leaves no block without a reference.
                                        Blocks.Remove(hashCode);
                                    }
                                    else
                                    {
                                        Block block = Blocks[hashCode];
                                        // The key changes from the designator-plus-label form to
                                        // the plain designator, so the BlockReference below can
                                        // find the block by name.
                                        Blocks.ChangeModelInternalName(block, a.GetReferenceDesignator());
                                        block.Name = a.GetReferenceDesignator();

                                        BlockReference bref = new BlockReference(0, 0, 0, a.GetReferenceDesignator(), 0);
                                        bodies.Add(bref);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With no Block_ADP list, faces are converted directly. Layers are set
                            // first, because ProcessItem copies each face's LayerName onto its
                            // surfaces.
                            List<FaceItem> faces = new List<FaceItem>();
                            shapeParser.GetFaces(ref faces);

                            foreach (FaceItem face in faces)
                            {
                                CheckAndAddLayer(face);
                            }

                            // Faces are split among workers, and the surfaces are appended to
                            // bodies in the faces' original order.
                            result = ParallelizeProcessItems(faces, bodies, shapeParser.GetAngularUnits(), worker, doWorkEventArgs);
                        }
                    }

                    // Curve sets are added after the solids, so a host block named by a set
                    // already exists in Blocks when it is looked up.
                    if (includeWires)
                    {
                        List<AdpItem> sets = new List<AdpItem>();
                        shapeParser.GetPresentationSets(ref sets);

                        foreach (AdpItem set in sets)
                        {
                            if (set is GPS_GCS)
                            {
                                GPS_GCS gcs = (GPS_GCS)set;
                                // A set whose Host names a block in Blocks goes into that block's
                                // Entities and so appears wherever the block is referenced.
                                // Otherwise its curves join the top-level bodies.
                                if (gcs.Host != null && Blocks.Contains(gcs.Host))
                                {
                                    AddGeometricCurveSet(gcs.Items, Blocks[gcs.Host].Entities, shapeParser.GetAngularUnits(), simplify, errorLog);
                                }
                                else
                                {
                                    AddGeometricCurveSet(gcs.Items, bodies, shapeParser.GetAngularUnits(), simplify, errorLog);
                                }
                            }
                            else if (set is GPS_ANN)
                            {
                                GPS_ANN ann = (GPS_ANN)set;
                                AddGeometricCurveSet(ann.Items, bodies, shapeParser.GetAngularUnits(), simplify, errorLog);
                            }
                        }
                    }

                    // A false result, meaning cancellation, leaves Entities unset, skips CleanUp
                    // and keeps Result false.
                    if (result)
                    {
                        shapeParser.CleanUp();
                        Entities = bodies.ToArray();
                        done = true;
                    }
                }
            }
            catch (Exception ex)
            {
                errorLog.AppendLine(ex.Message);
            }
            // Set outside the try, so Result is written even when an exception was logged.
            Result = done;
        }

        /// <summary>
        /// Each item is converted independently. Items that convert to null are dropped without
        /// stopping the others.
        /// </summary>
        private void AddGeometricCurveSet(List<AdpItem> items, List<Entity> entities, angularUnitsType aut, bool simplify, StringBuilder errorLog)
        {
            foreach (AdpItem item in items)
            {
                AddAndTransformGCI_Item(item, aut, simplify, errorLog, entities);
            }
        }

        /// <summary>
        /// Dispatches on the item's runtime type. A color is taken from the item only when
        /// conversion succeeded, and the converted entity is added to ell only when it is non-null.
        /// </summary>
        private void AddAndTransformGCI_Item(AdpItem item, angularUnitsType aut, bool simplify, StringBuilder errorLog, List<Entity> ell)
        {
            Entity converted = null;

            double[] color = null;

            if (item is AdpCartesianPoint)
            {
                AdpCartesianPoint pt = (AdpCartesianPoint)item;
                // A cartesian point becomes a Point entity at its position, with a size argument
                // of 4.
                converted = new Point(pt.GetPosition()[0], pt.GetPosition()[1], pt.GetPosition()[2], 4f);

                if (pt.Color != null)
                {
                    color = pt.Color;
                }
            }
            else if (item is AdpTrimmedCurve)
            {
                AdpTrimmedCurve s = (AdpTrimmedCurve)item;
                // Trimmed curves go through ToCurve so their limits are applied. Other non-point,
                // non-composite items use ToBasicCurve at the bottom and stay untrimmed.
                converted = (Entity)ToCurve(new AdpGeometry(s), aut, simplify, errorLog);

                if ((converted != null) && (s.Color != null))
                {
                    color = s.Color;
                }
            }
            else if (item is AdpCompositeCurve)
            {
                AdpCompositeCurve c = (AdpCompositeCurve)item;
                List<ICurve> curves = new List<ICurve>();
                ICurve item3d;
                bool direction;
                foreach (AdpCompositeCurveSegment it in c.Segments)
                {
                    // Each segment's parent curve is converted on its own. A segment that fails is
                    // skipped, and the composite is built from the segments that remain.
                    AdpGeometry ag = new AdpGeometry(it.ParentCurve);
                    ag.UtilizeCartesian(it.ParentCurve.Context);
                    item3d = ToCurve(ag, aut, simplify, errorLog);
                    if (item3d != null)
                    {
                        // direction is the parent's SenseAgreement for trimmed curves and true
                        // otherwise. The segment is reversed when "Sense contains the token"
                        // equals direction. For example, token present with agreement true is
                        // reversed, while token present with agreement false is kept.
                        direction = true;
                        if (it.ParentCurve is AdpTrimmedCurve)
                        {
                            direction = ((AdpTrimmedCurve)it.ParentCurve).SenseAgreement;
                        }
                        if (!(it.Sense.Contains(StringTable.Decode(42065898)) ^ direction))
                        {
                            item3d.Reverse();
                        }
                        curves.Add(item3d);
                    }
                }
                if (curves.Count > 0)
                {
                    if (c.Color != null)
                    {
                        color = c.Color;
                    }

                    // With no convertible segment, converted stays null and nothing is added for
                    // this composite.
                    converted = new CompositeCurve(curves, false);
                }
            }
            else
            {
                converted = (Entity)ToBasicCurve(new AdpGeometry(item), simplify, errorLog);
                if ((converted != null) && (item.Color != null))
                {
                    color = item.Color;
                }
            }
            if (converted != null)
            {
                if (color != null)
                {
                    // byEntity makes the item's own color show instead of its layer's color.
                    converted.ColorMethod = colorMethodType.byEntity;
                    converted.Color = Utility.DoubleArrayToColor(color);
                }

                // LayerName is copied only when a layer is assigned. CheckAndAddLayer fills
                // item.LayerName only if the assigned layer has a name.
                if (item.AssignedLayer != null)
                {
                    CheckAndAddLayer(item);
                    converted.LayerName = item.LayerName;
                }
                ell.Add(converted);
            }
        }

        /// <summary>
        /// Converts blocks one after another, reporting progress after each block. It returns false
        /// on cancellation before moving progress to 100, and true after the last block otherwise.
        /// </summary>
        private bool ConvertBlocks(ShapeParser shapeParser, IList<Block_ADP> blockADPs, ConcurrentDictionary<string, Block> blocks, bool hasBlocks, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            for (int aTimes = blockADPs.Count, i = 0; i < aTimes; i++)
            {
                Block_ADP b = blockADPs[i];
                ConvertBlockADP(b, shapeParser.GetAngularUnits(), blocks, hasBlocks);

                if (!UpdateProgressAndCheckCancelled(i, aTimes, ParsingText, worker, doWorkEventArgs, false)) { return false; }
            }

            UpdateProgressTo100(ParsingText, worker);
            return true;
        }

        /// <summary>
        /// Builds one Block from a Block_ADP: its free face items, its loop faces, and one Brep per
        /// shell that has vertices. ConvertBlockADP is called from several threads, and the shared
        /// dictionary's TryAdd keeps the first Block added under a key.
        /// </summary>
        private void ConvertBlockADP(Block_ADP a, angularUnitsType aut, ConcurrentDictionary<string, Block> blocks, bool hasBlocks)
        {
            Brep brep;
            string hashCode = a.GetReferenceDesignator();

            if (!hasBlocks)
            {
                // In the flat path the label number is appended, so two items that share a
                // designator still get distinct keys. For example, designator A with label 3 and
                // designator A with label 4 give two different keys.
                hashCode += string.Format(StringTable.Decode(42277745), a.FixedLabelNumber);
            }

            Block block = new Block(hashCode);
            block.Units = a.LUnit;

            // Beige unless the Block_ADP carries a color whose first component is not -1.
            Color blockColor = GetAdpItemColor(a);
            List<Entity> loopItems, itemsCollection;
            if (a.GetItems().Count > 0)
            {
                itemsCollection = new List<Entity>();
                GetItems(a.GetItems(), itemsCollection, aut, blockColor);
                block.Entities.AddRange(itemsCollection);
            }

            Color shellColor;
            if (a.Loops.Count > 0)
            {
                foreach (AdpLoop b in a.Loops)
                {
                    loopItems = new List<Entity>();
                    // Loop faces are first colored with the block color. ApplyLoopDataToEntity
                    // then overrides that with the loop's own color when the loop has one.
                    GetItems(b.Faces, loopItems, aut, blockColor);

                    foreach (Entity ent in loopItems) { ApplyLoopDataToEntity(ent, b.Color); }

                    block.Entities.AddRange(loopItems);
                }
            }

            if (a.Shells.Count > 0)
            {
                foreach (AdpShell shell in a.Shells)
                {
                    // Shells without vertices are skipped, so they add nothing to the block.
                    if (shell.GetVertices().Count > 0)
                    {
                        shellColor = blockColor;
                        // Components arrive in 0..1 and are scaled to 0..255 and truncated,
                        // without clamping. For example, 0.5 gives 127. A first component of -1
                        // means no shell color.
                        if (shell.Color != null && shell.Color[0] != -1)
                        {
                            shellColor = Color.FromArgb((int)(shell.Color[0] * 255d), (int)(shell.Color[1] * 255d), (int)(shell.Color[2] * 255d));
                        }

                        // shellColor is passed by reference because CreateFaces replaces it with
                        // the faces' common color when all faces share one.
                        brep = BuildBrep(a, aut, shell, ref shellColor);
                        if (brep != null)
                        {
                            brep.ColorMethod = colorMethodType.byEntity;
                            brep.Color = shellColor;
                            if (a.LayerName != null)
                            {
                                brep.LayerName = a.LayerName;
                            }
                            // The Brep's EntityData holds the Block_ADP's reference designator.
                            brep.EntityData = a.GetReferenceDesignator();
                            block.Entities.Add(brep);
                        }
                    }
                }
            }

            // Only this call touches the shared dictionary, so blocks converted on other threads
            // never overwrite one another.
            blocks.TryAdd(hashCode, block);
        }

        /// <summary>
        /// Color components in 0..1 are scaled to 0..255 and truncated. For example, {1, 0, 0.5}
        /// gives (255, 0, 127). A null array or -1 in the first slot leaves the entity's color as
        /// it was.
        /// </summary>
        private static void ApplyLoopDataToEntity(Entity a, double[] b)
        {
            if (b == null || b[0] == -1) { return; }
            a.Color = Color.FromArgb((int)(b[0] * 255), (int)(b[1] * 255), (int)(b[2] * 255));
        }

        /// <summary>
        /// Finds the model Block by this item's designator and adds one BlockReference per mapped
        /// item. Each reference is built with that Block's Units.
        /// </summary>
        private void ReplaceBlocks(Block_ADP block, BlockKeyedCollection localBlocks, Dictionary<string, string> renamedBlocks)
        {
            Block replacement = localBlocks[block.GetReferenceDesignator()];

            if (block.Instances.Count > 0)
            {
                foreach (AdpMappedItem subItem in block.Instances)
                {
                    GetBlockInstance(subItem, replacement.Entities, replacement.Units, localBlocks, renamedBlocks);
                }
            }
        }

        /// <summary>
        /// Each 0..1 component is scaled to 0..255 and clamped. For example, 1.2 gives 306, which
        /// is clamped to 255, and -0.1 clamps to 0. A -1 in the first slot keeps Beige. a.Color is
        /// indexed directly, so it must not be null.
        /// </summary>
        private static Color GetAdpItemColor(Block_ADP a)
        {
            Color blockColor = Color.Beige;
            if (a.Color[0] != -1)
            {
                int colorR = (int)(a.Color[0] * 255);
                int colorG = (int)(a.Color[1] * 255);
                int colorB = (int)(a.Color[2] * 255);

                Utility.LimitRange(0, ref colorR, 255);
                Utility.LimitRange(0, ref colorG, 255);
                Utility.LimitRange(0, ref colorB, 255);
                blockColor = Color.FromArgb(colorR, colorG, colorB);
            }
            return blockColor;
        }

        private Brep BuildBrep(Block_ADP a, angularUnitsType aut, AdpShell shell, ref Color color)
        {
            List<FaceItem> faceItems;
            // Faces come from the outer shell if it has any, otherwise from the shell itself,
            // otherwise from the block's items. CreateFaces removes items without geometry from
            // this same list, which keeps faceItems and faces index-aligned for
            // AssignFaceSurfaces.
            if (shell.Outer.GetFaces().Count > 0 || shell.GetFaces().Count > 0)
            {
                faceItems = shell.Outer.GetFaces().Count > 0 ? shell.Outer.GetFaces() : shell.GetFaces();
            }
            else
            {
                faceItems = a.GetItems();
            }

            Brep.Face[] faces = CreateFaces(faceItems, ref color);
            // Each void shell gets its own face array. Its color is collected into a local that is
            // then discarded, so void faces never change the solid's color.
            Brep.Face[][] inners = new Brep.Face[shell.Voids.Count][];

            for (int i = 0; i < shell.Voids.Count; i++)
            {
                AdpClosedShell voidShell = shell.Voids[i];
                Color voidColor = Color.Empty;
                inners[i] = CreateFaces(voidShell.GetFaces(), ref voidColor);
            }

            Brep.Edge[] edges = new Brep.Edge[shell.GetEdges().Count];
            int index = 0;

            // Edges are keyed by id in a hashtable. Sorting by id makes their order fixed, and
            // indexMap turns each id into its array position. For example, ids 17, 42 and 93
            // become 0, 1 and 2.
            SortedDictionary<int, AdpGeometry> sortedEdges = new SortedDictionary<int, AdpGeometry>();
            foreach (DictionaryEntry entry in shell.GetEdges())
            {
                sortedEdges.Add((int)entry.Key, (AdpGeometry)entry.Value);
            }

            Dictionary<int, int> indexMap = new Dictionary<int, int>();
            foreach (KeyValuePair<int, AdpGeometry> pair in sortedEdges)
            {
                ICurve curve = ToCurve(pair.Value, aut, simplify, errorLog);
                if (curve == null)
                {
                    // One edge that fails to convert abandons the whole Brep. ConvertBlockADP then
                    // adds no solid for this shell.
                    return null;
                }

                // VertexIndices still hold vertex ids at this point; they are rewritten to array
                // positions after the vertices are sorted.
                edges[index] = new Brep.Edge(curve, pair.Value.VertexIndices[0], pair.Value.VertexIndices[1]);
                indexMap.Add(pair.Key, index);
                index++;
            }

            // CreateFaces stored edge ids as CurveIndex values. They must become array positions
            // before AssignFaceSurfaces indexes edges with them.
            RemapCurveIndices(faces, indexMap);
            foreach (Brep.Face[] inner in inners)
            {
                RemapCurveIndices(inner, indexMap);
            }

            // Shell index 0 marks edges of outer faces and n + 1 marks edges of the nth void.
            // AssignFaceSurfaces writes that index onto each edge it visits.
            AssignFaceSurfaces(0, faceItems, faces, aut, edges);
            for (int n = 0; n < inners.Length; n++)
            {
                AssignFaceSurfaces(n + 1, shell.Voids[n].GetFaces(), inners[n], aut, edges);
            }

            // Runs after surfaces are assigned. It drops edges that no loop uses and renumbers the
            // loops, and it must come before the vertex remap that walks the final edge array.
            CompactEdges(faces, inners, ref edges);

            Point3D[] vertices = new Point3D[shell.GetVertices().Count];
            index = 0;

            SortedDictionary<int, AdpPoint> sortedVertices = new SortedDictionary<int, AdpPoint>();
            foreach (DictionaryEntry entry in shell.GetVertices())
            {
                sortedVertices.Add((int)entry.Key, (AdpPoint)entry.Value);
            }

            // The same map is reused for vertex ids, which are unrelated to the edge ids it held
            // before.
            indexMap.Clear();

            // Starting from the extreme values lets the first vertex set both corners of the box.
            Point3D min = Point3D.MaxValue;
            Point3D max = Point3D.MinValue;

            foreach (KeyValuePair<int, AdpPoint> pair in sortedVertices)
            {
                Brep.Vertex vertex = new Brep.Vertex(pair.Value.GetCoordinates());

                if (vertex.X < min.X) { min.X = vertex.X; }
                if (vertex.Y < min.Y) { min.Y = vertex.Y; }
                if (vertex.Z < min.Z) { min.Z = vertex.Z; }
                if (vertex.X > max.X) { max.X = vertex.X; }
                if (vertex.Y > max.Y) { max.Y = vertex.Y; }
                if (vertex.Z > max.Z) { max.Z = vertex.Z; }

                vertices[index] = vertex;
                indexMap.Add(pair.Key, index);
                index++;
            }

            foreach (Brep.Edge edge in edges)
            {
                // Edge ends switch from vertex ids to positions in vertices, matching the order of
                // sortedVertices.
                edge.StartPointIndex = indexMap[edge.StartPointIndex];
                edge.EndPointIndex = indexMap[edge.EndPointIndex];
            }

            // Needs zero-based vertex indices, because it indexes vertices with each edge's
            // endpoints.
            OrientEdges(vertices, edges);

            Brep brep = new Brep(vertices, edges, faces, false, (Brep.Face[][])null, false, 0.001) { Inners = inners };
            UtilityEx.CheckBrep(brep);
            // The healing tolerance is one thousandth of the vertex box diagonal. For example, a
            // 100 × 0 × 0 box gives 0.1.
            UtilityEx.HealBrep(brep, new Size3D(min, max).Diagonal * 0.001);
            UtilityEx.SplitEdgeOnSurfaceSeams(brep);
            return brep;
        }

        /// <summary>
        /// Keeps only the edges that some loop refers to and renumbers every loop to match. For
        /// example, with five edges and loops using 0, 2 and 4, newIndices is {0, -1, 1, -1, 2} and
        /// three edges remain. The -1 entries are never read, because no segment points at them.
        /// </summary>
        private static void CompactEdges(Brep.Face[] faces, Brep.Face[][] inners, ref Brep.Edge[] edges)
        {
            int count = edges.Length;
            int usedCount = 0;
            bool[] used = new bool[count];

            MarkUsedEdges(faces, used, ref usedCount);
            foreach (Brep.Face[] inner in inners)
            {
                MarkUsedEdges(inner, used, ref usedCount);
            }

            int[] newIndices = new int[count];
            int next = 0;
            for (int i = 0; i < count; i++)
            {
                if (used[i])
                {
                    newIndices[i] = next;
                    next++;
                }
                else
                {
                    newIndices[i] = -1;
                }
            }

            Brep.Edge[] compacted = new Brep.Edge[usedCount];
            RemapEdgeIndices(faces, newIndices);
            foreach (Brep.Face[] inner in inners)
            {
                RemapEdgeIndices(inner, newIndices);
            }

            next = 0;
            for (int i = 0; i < count; i++)
            {
                if (used[i])
                {
                    compacted[next] = edges[i];
                    next++;
                }
            }

            edges = compacted;
        }

        /// <summary>
        /// Marks every edge index used by a loop segment. usedCount rises once per distinct index,
        /// no matter how many segments share it.
        /// </summary>
        private static void MarkUsedEdges(Brep.Face[] faces, bool[] used, ref int usedCount)
        {
            foreach (Brep.Face face in faces)
            {
                foreach (Brep.Loop loop in face.Loops)
                {
                    for (int i = 0; i < loop.Segments.Length; i++)
                    {
                        int curveIndex = loop.Segments[i].CurveIndex;
                        if (!used[curveIndex])
                        {
                            used[curveIndex] = true;
                            usedCount = usedCount + 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites each segment's CurveIndex through newIndices. Every index present must be
        /// marked used, so the value read is never -1.
        /// </summary>
        private static void RemapEdgeIndices(Brep.Face[] faces, int[] newIndices)
        {
            foreach (Brep.Face face in faces)
            {
                foreach (Brep.Loop loop in face.Loops)
                {
                    for (int i = 0; i < loop.Segments.Length; i++)
                    {
                        loop.Segments[i].CurveIndex = newIndices[loop.Segments[i].CurveIndex];
                    }
                }
            }
        }

        /// <summary>
        /// Turns edge ids into array positions. Every id a loop refers to must be a key of
        /// indexMap, which means the edge must belong to the same shell.
        /// </summary>
        private static void RemapCurveIndices(Brep.Face[] faces, Dictionary<int, int> indexMap)
        {
            foreach (Brep.Face face in faces)
            {
                foreach (Brep.Loop loop in face.Loops)
                {
                    for (int i = 0; i < loop.Segments.Length; i++)
                    {
                        loop.Segments[i].CurveIndex = indexMap[loop.Segments[i].CurveIndex];
                    }
                }
            }
        }

        /// <summary>
        /// Builds one Brep.Face per item that has geometry, with loops made of oriented edge ids
        /// and the outer loop first. It also settles colors: a color shared by every face moves to
        /// the solid, and face colors equal to the solid color are cleared.
        /// </summary>
        private static Brep.Face[] CreateFaces(List<FaceItem> items, ref Color color)
        {
            int count = items.Count;
            List<Brep.Face> faces = new List<Brep.Face>(count);
            int coloredCount = 0;

            for (int d = 0; d < count; d++)
            {
                FaceItem item = items[d];
                // Items without geometry are removed from the caller's list. Lowering d and count
                // revisits the item that shifted into this slot, so later callers see faces and
                // items aligned one to one.
                if (item.Geometry == null)
                {
                    items.RemoveAt(d);
                    d--;
                    count--;
                }
                else
                {
                    Brep.Face face = new Brep.Face();
                    // A -1 first component means the face has no color of its own; only colored
                    // faces count toward coloredCount.
                    if (item.Color[0] != -1)
                    {
                        face.Color = Utility.DoubleArrayToColor(item.Color);
                        coloredCount++;
                    }

                    face.Sense = item.GetOrientation();

                    List<List<AdpGeometry>> bounds = new List<List<AdpGeometry>>();
                    // GetBounds fills bounds and returns the position of the outer bound among
                    // them.
                    int outerIndex = item.GetBounds(ref bounds);
                    int boundCount = bounds.Count;
                    List<Brep.Loop> loops = new List<Brep.Loop>(boundCount);

                    for (int c = 0; c < boundCount; c++)
                    {
                        // Empty bounds make no loop. The outer index is lowered for each one
                        // before the outer bound, so it still points at the right loop once empty
                        // bounds are skipped.
                        if (bounds[c].Count == 0)
                        {
                            if (loops.Count < outerIndex)
                                outerIndex--;
                        }
                        else
                        {
                            // Each oriented edge stores the bound item's id rather than an array
                            // index. BuildBrep converts these ids to positions later.
                            Brep.OrientedEdge[] orientedEdges = new Brep.OrientedEdge[bounds[c].Count];
                            for (int h = 0; h < bounds[c].Count; h++)
                            {
                                orientedEdges[h] = new Brep.OrientedEdge(bounds[c][h].GetId(), item.EdgeSenses[c][h]);
                            }

                            Brep.Loop loop = new Brep.Loop(orientedEdges, item.BoundSenses[c]);
                            loops.Add(loop);
                        }
                    }

                    // The outer loop is swapped to the front. For example, with loops a, b, c and
                    // outerIndex 2, the order becomes c, b, a.
                    if (outerIndex > 0)
                    {
                        Brep.Loop first = loops[0];
                        loops[0] = loops[outerIndex];
                        loops[outerIndex] = first;
                    }

                    face.Loops = loops.ToArray();
                    faces.Add(face);
                }
            }

            // This branch is skipped when the list is empty, where First would throw.
            if (count > 0 && coloredCount == count)
            {
                // When every face has a color and all are equal, the face colors are cleared and
                // the shared color goes back through color, so the Brep carries it instead.
                bool sameColor = true;
                Color firstColor = faces.First().Color.Value;

                foreach (Brep.Face face in faces)
                {
                    if (face.Color != firstColor)
                    {
                        sameColor = false;
                        break;
                    }
                }

                if (sameColor)
                {
                    foreach (Brep.Face face in faces)
                    {
                        face.Color = null;
                    }

                    color = firstColor;
                }
            }
            else if (coloredCount > 0)
            {
                // When only some faces are colored, any face whose color equals the incoming solid
                // color is cleared, since it would look the same. For example, with a red solid
                // and faces red, green and none, only the red face loses its color.
                foreach (Brep.Face face in faces)
                {
                    if (face.Color.HasValue && face.Color.Value == color)
                    {
                        face.Color = null;
                    }
                }
            }

            return faces.ToArray();
        }

        /// <summary>
        /// For each edge, the vertex order that better matches the curve's own start and end is
        /// kept. Each end vertex then gets the edge's index in its Parents list, without
        /// duplicates.
        /// </summary>
        private static void OrientEdges(Point3D[] vertices, Brep.Edge[] edges)
        {
            for (int d = 0; d < edges.Length; d++)
            {
                Brep.Edge edge = edges[d];

                double startStart = Point3D.DistanceSquared(edge.Curve.StartPoint, vertices[edge.StartPointIndex]);
                double endEnd = Point3D.DistanceSquared(edge.Curve.EndPoint, vertices[edge.EndPointIndex]);
                double endStart = Point3D.DistanceSquared(edge.Curve.EndPoint, vertices[edge.StartPointIndex]);
                double startEnd = Point3D.DistanceSquared(edge.Curve.StartPoint, vertices[edge.EndPointIndex]);

                // Compares the summed squared distances of both assignments. For example, a curve
                // from (0,0,0) to (1,0,0) with its start vertex at (1,0,0) scores 2 against 0, so
                // the indices are swapped.
                if (startStart + endEnd > endStart + startEnd)
                {
                    Utility.Swap(ref edge.StartPointIndex, ref edge.EndPointIndex);
                }

                // The cast holds because BuildBrep fills the vertices array with Brep.Vertex
                // objects.
                Brep.Vertex startVertex = (Brep.Vertex)vertices[edge.StartPointIndex];
                int[] parents = startVertex.Parents;
                if (parents == null)
                {
                    startVertex.Parents = new int[] { d };
                }
                else if (!parents.Contains(d))
                {
                    int length = parents.Length;
                    Array.Resize(ref startVertex.Parents, length + 1);
                    startVertex.Parents[length] = d;
                }

                Brep.Vertex endVertex = (Brep.Vertex)vertices[edge.EndPointIndex];
                parents = endVertex.Parents;
                if (parents == null)
                {
                    endVertex.Parents = new int[] { d };
                }
                else if (!parents.Contains(d))
                {
                    int length = parents.Length;
                    Array.Resize(ref endVertex.Parents, length + 1);
                    endVertex.Parents[length] = d;
                }
            }
        }

        /// <summary>
        /// Converts each face through ProcessItem into a one-slot array and adds every non-null
        /// surface to ell, using color as the base color.
        /// </summary>
        private void GetItems(IList<FaceItem> items, List<Entity> ell, angularUnitsType aut, Color color)
        {
            int count = items.Count;
            for (int i = 0; i < count; i++)
            {
                FaceItem piece = items[i];
                Entity[][] converted = new Entity[1][];
                ProcessItem(converted, 0, aut, piece, color);

                foreach (Entity ent in converted[0])
                {
                    if (ent != null)
                    {
                        ell.Add(ent);
                    }
                }
            }
        }

        /// <summary>
        /// Walks items and faces together by index, so CreateFaces must already have removed items
        /// without geometry. Each face's loops become boundary curves for ToSurface, and every edge
        /// is marked with its shell and its parent faces.
        /// </summary>
        private void AssignFaceSurfaces(int shellIndex, IList<FaceItem> items, IList<Brep.Face> faces, angularUnitsType aut, Brep.Edge[] edges)
        {
            int count = items.Count;
            for (int f = 0; f < count; f++)
            {
                FaceItem item = items[f];
                Brep.Face face = faces[f];
                List<ICurve> boundaries = new List<ICurve>();

                for (int j = 0; j < face.Loops.Length; j++)
                {
                    Brep.Loop loop = face.Loops[j];
                    ICurve[] curves = new ICurve[loop.Segments.Length];

                    for (int i = 0; i < loop.Segments.Length; i++)
                    {
                        Brep.OrientedEdge segment = loop.Segments[i];
                        Brep.Edge edge = edges[segment.CurveIndex];
                        edge.ShellIndex = shellIndex;
                        curves[i] = edge.Curve;

                        // Parents holds at most two face indices. The first face sets it, a later
                        // face takes slot 1, and a third face would overwrite that slot.
                        if (edge.Parents == null)
                        {
                            edge.Parents = new int[] { f };
                        }
                        else
                        {
                            Array.Resize(ref edge.Parents, 2);
                            edge.Parents[1] = f;
                        }
                    }

                    // A loop with several segments becomes one CompositeCurve, a loop with one
                    // segment gives that curve itself, and an empty loop adds no boundary.
                    if (loop.Segments.Length > 1)
                    {
                        boundaries.Add(new CompositeCurve(curves, false));
                    }
                    else if (loop.Segments.Length == 1)
                    {
                        boundaries.Add(curves[0]);
                    }
                }

                AnalyticSurf surface = ToSurface(aut, item, boundaries.ToArray());
                // A null surface, such as an unsupported type, leaves the face's existing Surface
                // unchanged.
                if (surface != null)
                {
                    face.Surface = surface;
                }
            }
        }

        /// <summary>
        /// Converts faces one by one with Beige as the base color, reporting progress after each.
        /// It returns false on cancellation before progress reaches 100.
        /// </summary>
        private bool ConvertFaces(IList<FaceItem> src, List<Entity> dest, angularUnitsType aut, BackgroundWorker worker, DoWorkEventArgs e)
        {
            for (int aTimes = src.Count, i = 0; i < aTimes; i++)
            {
                FaceItem item = src[i];
                Entity[][] converted = new Entity[1][];
                ProcessItem(converted, 0, aut, item, Color.Beige);

                foreach (Entity ent in converted[0])
                {
                    if (ent != null)
                    {
                        dest.Add(ent);
                    }
                }

                if (!UpdateProgressAndCheckCancelled(i, aTimes, ParsingText, worker, e, false)) { return false; }
            }

            UpdateProgressTo100(ParsingText, worker);
            return true;
        }

        /// <summary>
        /// UtilityEx.GetCpuCount splits 0..times into one index range per worker.
        /// operationsDonePerCPU holds each worker's current index, and Utility.GetProgress reads it
        /// to report overall progress. isCompleted only ever goes from true to false, whichever
        /// thread writes it.
        /// </summary>
        private bool ParallelizeHandleMakeItemLabelType(ShapeParser shapeParser, IList<Block_ADP> blockADPs, ConcurrentDictionary<string, Block> blocks, bool hasBlocks, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            bool isCompleted = true;
            int times = blockADPs.Count;

            // An empty list returns true at once, and progress is not moved to 100.
            if (times == 0) { return true; }

            int[] startId, endId;
            int cpus = UtilityEx.GetCpuCount(times, out startId, out endId);
            int[] operationsDonePerCPU = new int[cpus];

            Parallel.For(0, cpus, (i, loopState) =>
            {
                operationsDonePerCPU[i] = startId[i];
                while (operationsDonePerCPU[i] < endId[i])
                {
                    int index = operationsDonePerCPU[i];
                    Block_ADP a = blockADPs[index];
                    ConvertBlockADP(a, shapeParser.GetAngularUnits(), blocks, hasBlocks);

                    int progress = Utility.GetProgress(operationsDonePerCPU, startId, cpus);
                    if (!UpdateProgressAndCheckCancelled(progress, times, ParsingText, worker, doWorkEventArgs, false))
                    {
                        isCompleted = false;
                        loopState.Stop();
                    }

                    operationsDonePerCPU[i]++;
                }
            });

            // Progress is moved to 100 only when no worker saw a cancellation.
            if (isCompleted) { UpdateProgressTo100(ParsingText, worker); }

            return isCompleted;
        }

        /// <summary>
        /// Each face's surfaces go into a slot indexed by the face's position. After the parallel
        /// loop the slots are appended in index order, so the output order does not depend on
        /// thread timing.
        /// </summary>
        private bool ParallelizeProcessItems(IList<FaceItem> src, List<Entity> dest, angularUnitsType aut, BackgroundWorker worker, DoWorkEventArgs e)
        {
            bool isCompleted = true;
            int times = src.Count;

            if (times == 0) { return true; }

            int[] startId, endId;
            int cpus = UtilityEx.GetCpuCount(times, out startId, out endId);
            int[] operationsDonePerCPU = new int[cpus];
            Entity[][] entityCollectionMultiProcess = new Entity[times][];

            Parallel.For(0, cpus, (i, loopState) =>
            {
                operationsDonePerCPU[i] = startId[i];
                while (operationsDonePerCPU[i] < endId[i])
                {
                    int index = operationsDonePerCPU[i];
                    FaceItem a = src[index];
                    ProcessItem(entityCollectionMultiProcess, index, aut, a, Color.Beige);

                    int progress = Utility.GetProgress(operationsDonePerCPU, startId, cpus);
                    if (!UpdateProgressAndCheckCancelled(progress, times, ParsingText, worker, e, false))
                    {
                        isCompleted = false;
                        loopState.Stop();
                    }

                    operationsDonePerCPU[i]++;
                }
            });

            for (int i = 0; i < times; i++)
            {
                dest.AddRange(entityCollectionMultiProcess[i]);
            }

            if (isCompleted) { UpdateProgressTo100(ParsingText, worker); }

            return isCompleted;
        }

        /// <summary>
        /// For faces with a surface type, builds trimmed Surface entities in results[index], or an
        /// empty array when conversion gives nothing. Bound curves are reversed where BoundSenses
        /// is false, and the outer one is moved to the front. Faces whose type is none leave the
        /// slot untouched.
        /// </summary>
        private void ProcessItem(Entity[][] results, int index, angularUnitsType aut, FaceItem item, Color color)
        {
            if (item.GetSurfaceType() != Advanced_I.none)
            {
                Surface[] surfaces = null;
                List<List<AdpGeometry>> bounds = new List<List<AdpGeometry>>();
                int outerIndex = item.GetBounds(ref bounds);
                List<ICurve> curves = new List<ICurve>(bounds.Count);

                for (int h = 0; h < bounds.Count; h++)
                {
                    ICurve curve = CreateCurveFromItems(bounds[h], aut, item.EdgeSenses[h]);
                    if (curve != null)
                    {
                        if (item.BoundSenses != null && !item.BoundSenses[h])
                        {
                            curve.Reverse();
                        }
                        curves.Add(curve);
                    }
                }

                // Curves that failed to convert are left out, so curves can be shorter than
                // bounds. The swap runs only while outerIndex still lies inside curves.
                if (outerIndex > -1 && outerIndex < curves.Count)
                {
                    SwapOuterLoop(curves, outerIndex);
                }

                switch (item.GetSurfaceType())
                {
                    case Advanced_I.b_spline:
                        surfaces = GetBSplineSurfaces(item, curves.ToArray());
                        break;
                    case Advanced_I.rational:
                        surfaces = GetRationalBSplineSurfaces(item, curves.ToArray());
                        break;
                    case Advanced_I.uniform_b_spline:
                        surfaces = GetUniformBSplineSurfaces(item, curves.ToArray());
                        break;
                    case Advanced_I.plane:
                        surfaces = GetPlanarSurfaces(item, curves.ToArray());
                        break;
                    case Advanced_I.cylindrical_surface:
                        surfaces = GetCylindricalSurfaces(item, curves.ToArray());
                        break;
                    case Advanced_I.conical_surface:
                        surfaces = GetConicalSurfaces(item, curves.ToArray(), aut);
                        break;
                    case Advanced_I.toroidal_surface:
                        surfaces = GetToroidalSurfaces(item, curves.ToArray());
                        break;
                    case Advanced_I.degenerate_toroidal_surface:
                        surfaces = GetDegenerateToroidalSurfaces(item, curves.ToArray());
                        break;
                    case Advanced_I.spherical_surface:
                        surfaces = GetSphericalSurfaces(item, curves.ToArray());
                        break;
                    case Advanced_I.surface_of_revolution:
                        surfaces = GetRevolutionSurfaces(item, curves.ToArray(), aut);
                        break;
                    case Advanced_I.surface_of_linear_extrusion:
                        surfaces = GetExtrusionSurfaces(item, curves.ToArray(), aut);
                        break;
                    case Advanced_I.offset_surface:
                        surfaces = GetOffsetSurfaces(item, curves.ToArray(), aut);
                        break;
                    // Unknown surface types are written to errorLog with the face id, and the face
                    // yields an empty array.
                    default:
                        errorLog.AppendLine(StringTable.Decode(42277738) + item.GetId());
                        surfaces = null;
                        break;
                }

                if (surfaces != null)
                {
                    foreach (Surface s in surfaces)
                    {
                        if (s != null)
                        {
                            // The base color is applied first. ApplyLoopDataToEntity then
                            // overrides it with the face's own color when the face has one.
                            s.ColorMethod = colorMethodType.byEntity;
                            s.Color = color;
                            ApplyLoopDataToEntity(s, item.Color);
                            s.EntityData = item.GetId();
                            s.LayerName = item.LayerName;
                            s.FreeCache();
                        }
                    }

                    results[index] = new Entity[surfaces.Length];
                    for (int k = 0; k < surfaces.Length; k++)
                    {
                        results[index][k] = surfaces[k];
                    }
                    return;
                }

                results[index] = new Entity[0];
            }
        }

        /// <summary>
        /// Moves the outer loop to position 0 by swapping it with whatever was first; an empty list
        /// is left alone.
        /// </summary>
        private static void SwapOuterLoop(List<ICurve> curves, int outerIndex)
        {
            if (curves.Count > 0)
            {
                ICurve first = curves[0];
                curves[0] = curves[outerIndex];
                curves[outerIndex] = first;
            }
        }

        /// <summary>
        /// Sets LayerName only when a layer with a name is assigned, creating the model layer if it
        /// is missing.
        /// </summary>
        private void CheckAndAddLayer(AdpItem item)
        {
            if (item.AssignedLayer != null && item.AssignedLayer.LayerName != null)
            {
                item.LayerName = AddLayer(item.AssignedLayer.LayerName);
            }
        }

        private void CheckAndAddLayer(Block_ADP block)
        {
            // Block_ADP items without a layer name keep whatever LayerName they had.
            if (block.GetLayerName() == null) { return; }

            block.LayerName = AddLayer(block.GetLayerName());
        }

        private void CheckAndAddLayer(FaceItem face)
        {
            // Only the assigned layer is tested for null, so an assigned layer must carry a name.
            if (face.Geometry.AssignedLayer == null) { return; }

            face.LayerName = AddLayer(face.Geometry.AssignedLayer.LayerName);
        }

        /// <summary>
        /// Adds a Layer only when Layers has none by that name. It returns the name either way, so
        /// callers can assign it directly.
        /// </summary>
        private string AddLayer(string name)
        {
            if (!Layers.Contains(name))
            {
                Layer layer = new Layer(name);
                Layers.Add(layer);
            }
            return name;
        }

        /// <summary>
        /// Processes advanced surfaces
        /// </summary>
        private AnalyticSurf ToSurface(angularUnitsType lengthUnit, FaceItem b, ICurve[] c)
        {
            AnalyticSurf s = null;

            // Each case returns the surface without trimming, to be used as a Brep face surface.
            // Only some builders use the boundary curves in c.
            switch (b.GetSurfaceType())
            {
                case Advanced_I.b_spline:
                    s = GetBSplineSurf(b);
                    break;
                case Advanced_I.rational:
                    s = GetRationalBSplineSurf(b, c);
                    break;
                case Advanced_I.uniform_b_spline:
                    s = GetUniformBSplineSurf(b, c);
                    break;
                case Advanced_I.plane:
                    s = GetPlanarSurf(b, c);
                    break;
                case Advanced_I.cylindrical_surface:
                    s = GetCylindricalSurf(b, c);
                    break;
                case Advanced_I.conical_surface:
                    s = GetConicalSurf(b, c, lengthUnit);
                    break;
                case Advanced_I.toroidal_surface:
                    s = GetToroidalSurf(b, c);
                    break;
                case Advanced_I.degenerate_toroidal_surface:
                    s = GetDegenerateToroidalSurf(b, c);
                    break;
                case Advanced_I.spherical_surface:
                    s = GetSphericalSurf(b, c);
                    break;
                case Advanced_I.surface_of_revolution:
                    s = GetRevolvedSurf(b, lengthUnit, c);
                    break;
                case Advanced_I.surface_of_linear_extrusion:
                    s = GetExtrusionSurf(b, c, lengthUnit);
                    break;
                case Advanced_I.offset_surface:
                    s = GetOffsetSurf(b, c, lengthUnit);
                    break;
                default:
                    // The face then receives no surface, because AssignFaceSurfaces ignores a null
                    // result.
                    errorLog.AppendLine(@"Unsupported surface type = " + b.GetId());
                    break;
            }
            return s;
        }

        /// <summary>
        /// The trimmed counterpart of GetSphericalSurf. The same sphere is trimmed by the boundary
        /// curves, with the orientation flag inverted before it is passed on.
        /// </summary>
        private Surface[] GetSphericalSurfaces(FaceItem b, ICurve[] c)
        {
            double[] center = new double[3];
            double[] axis = new double[3], refDir = new double[3];
            double radius = 0;

            b.GetSphereData(ref center, ref radius, ref axis, ref refDir);

            return new SphericalSurf(new Point3D(center), new Vector3D(axis), new Vector3D(refDir), radius, b.GetId()).GetSurface(c, !b.GetOrientation());
        }

        private SphericalSurf GetSphericalSurf(FaceItem b, ICurve[] c)
        {
            double[] center = new double[3];
            double[] axis = new double[3], refDir = new double[3];
            double radius = 0;

            b.GetSphereData(ref center, ref radius, ref axis, ref refDir);

            return new SphericalSurf(new Point3D(center), new Vector3D(axis), new Vector3D(refDir), radius, b.GetId());
        }

        private Surface[] GetToroidalSurfaces(FaceItem b, ICurve[] c)
        {
            double[] center = new double[3];
            double[] axis = new double[3], refDir = new double[3];
            double majorRadius = 0, minorRadius = 0;

            b.GetTorusData(ref center, ref majorRadius, ref minorRadius, ref axis, ref refDir);

            return new ToroidalSurf(new Point3D(center), new Vector3D(axis), new Vector3D(refDir), majorRadius, minorRadius, b.GetId()).GetSurface(c, !b.GetOrientation());
        }

        /// <summary>
        /// Searches the subcurves of the first boundary for a planar one whose plane contains the
        /// axis from location along zAxis. It returns a rotation about refDir at location by the
        /// angle between zAxis and the direction from the axis to that curve's start. It returns
        /// null when no such curve exists, and the tolerance is a millionth of the subcurves' box
        /// diagonal.
        /// </summary>
        private static Rotation CreateRotation(ICurve[] edgeList, Point3D location, Vector3D zAxis, Vector3D refDir)
        {
            if (edgeList.Length != 0)
            {
                ICurve[] subcurves = edgeList[0].GetIndividualCurves();
                double diag = Surface.CalculateBoundingBox(subcurves).Diagonal;
                double tol = diag * 1e-6;

                foreach (ICurve crv in subcurves)
                {
                    Plane plane;
                    if (crv.IsPlanar(tol, out plane))
                    {
                        Segment3D segment = new Segment3D(location, location + zAxis * diag);
                        if (segment.IsInPlane(plane, tol))
                        {
                            Vector3D v = new Vector3D(crv.StartPoint.ProjectTo(segment), crv.StartPoint);
                            if (!v.IsZero)
                            {
                                v.Normalize();
                                Rotation rot = new Rotation(Vector3D.AngleBetween(zAxis, v), refDir, location);
                                return rot;
                            }
                        }
                    }
                }
            }
            return null;
        }

        private ToroidalSurf GetToroidalSurf(FaceItem b, ICurve[] c)
        {
            double[] center = new double[3];
            double[] axis = new double[3], refDir = new double[3];
            double majorRadius = 0, minorRadius = 0;

            b.GetTorusData(ref center, ref majorRadius, ref minorRadius, ref axis, ref refDir);

            ToroidalSurf ts = new ToroidalSurf(new Point3D(center), new Vector3D(axis), new Vector3D(refDir), majorRadius, minorRadius, b.GetId());
            return ts;
        }

        /// <summary>
        /// The degenerate torus reuses ToroidalSurf; when selectOuter is false, the major radius is
        /// passed negated.
        /// </summary>
        private Surface[] GetDegenerateToroidalSurfaces(FaceItem b, ICurve[] c)
        {
            double[] center = new double[3];
            double[] axis = new double[3], refDir = new double[3];
            double majorRadius = 0;
            bool selectOuter = false;
            double minorRadius = 0;

            b.GetDegenerateTorusData(ref center, ref majorRadius, ref minorRadius, ref axis, ref refDir, ref selectOuter);

            return new ToroidalSurf(new Point3D(center), new Vector3D(axis), new Vector3D(refDir), selectOuter ? majorRadius : -majorRadius, minorRadius, b.GetId()).GetSurface(c, !b.GetOrientation());
        }

        private ToroidalSurf GetDegenerateToroidalSurf(FaceItem b, ICurve[] c)
        {
            double[] center = new double[3];
            double[] axis = new double[3], refDir = new double[3];
            double majorRadius = 0;
            bool selectOuter = false;
            double minorRadius = 0;

            b.GetDegenerateTorusData(ref center, ref majorRadius, ref minorRadius, ref axis, ref refDir, ref selectOuter);

            ToroidalSurf ts = new ToroidalSurf(new Point3D(center), new Vector3D(axis), new Vector3D(refDir), selectOuter ? majorRadius : -majorRadius, minorRadius, b.GetId());
            return ts;
        }

        /// <summary>
        /// The STEP axis is passed as the third argument and axis × ref direction as the second.
        /// For example, axis Z with ref direction X gives Y as the second argument.
        /// </summary>
        private Surface[] GetCylindricalSurfaces(FaceItem b, ICurve[] c)
        {
            Vector3D refDir;
            double[] center = new double[3];
            double[] axis = new double[3], refDirO = new double[3];
            double radius = 0;

            b.GetCylinderData(ref center, ref radius, ref axis, ref refDirO);
            refDir = new Vector3D(axis);

            return new CylindricalSurf(new Point3D(center), Vector3D.Cross(refDir, new Vector3D(refDirO)), refDir, radius, b.GetId()).GetSurface(c, !b.GetOrientation());
        }

        private CylindricalSurf GetCylindricalSurf(FaceItem b, ICurve[] c)
        {
            Vector3D refDir;
            double[] center = new double[3];
            double[] axis = new double[3], refDirO = new double[3];
            double radius = 0;

            b.GetCylinderData(ref center, ref radius, ref axis, ref refDirO);
            refDir = new Vector3D(axis);

            CylindricalSurf ss = new CylindricalSurf(new Point3D(center), Vector3D.Cross(refDir, new Vector3D(refDirO)), refDir, radius, b.GetId());
            return ss;
        }

        /// <summary>
        /// A semi-angle in degrees is converted to radians. A zero radius is replaced by one
        /// measured from a circular boundary, which also moves the origin.
        /// </summary>
        private Surface[] GetConicalSurfaces(FaceItem b, ICurve[] c, angularUnitsType aut)
        {
            double semiAngle, radius;
            Vector3D refDir, axisZ;

            double[] center = new double[3];
            double[] axisO = new double[3], refDirO = new double[3];

            radius = 0; semiAngle = 0;

            b.GetConeData(ref center, ref radius, ref axisO, ref refDirO, ref semiAngle);
            Point3D origin = new Point3D(center);
            refDir = new Vector3D(axisO);
            axisZ = Vector3D.Cross(refDir, new Vector3D(refDirO));
            // angle feeds only CalculateApexAngle; the ConicalSurf below converts semiAngle again
            // in the same way.
            double angle = (aut == angularUnitsType.Degrees) ? Utility.DegToRad(semiAngle) : semiAngle;

            if (radius == 0)
            {
                radius = CalculateApexAngle(c, axisZ, angle, ref origin);
            }

            return new ConicalSurf(origin, axisZ, refDir, radius, (aut == angularUnitsType.Degrees) ? Utility.DegToRad(semiAngle) : semiAngle, b.GetId()).GetSurface(c, !b.GetOrientation());
        }

        private ConicalSurf GetConicalSurf(FaceItem b, ICurve[] c, angularUnitsType aut)
        {
            double semiAngle, radius;
            Vector3D refDir, axisZ;

            double[] center = new double[3];
            double[] axisO = new double[3], refDirO = new double[3];

            radius = 0; semiAngle = 0;

            b.GetConeData(ref center, ref radius, ref axisO, ref refDirO, ref semiAngle);
            Point3D origin = new Point3D(center);
            refDir = new Vector3D(axisO);
            axisZ = Vector3D.Cross(refDir, new Vector3D(refDirO));
            double angle = (aut == angularUnitsType.Degrees) ? Utility.DegToRad(semiAngle) : semiAngle;

            if (radius == 0)
            {
                radius = CalculateApexAngle(c, axisZ, angle, ref origin);
            }

            ConicalSurf ss = new ConicalSurf(origin, axisZ, refDir, radius, angle, b.GetId());
            return ss;
        }

        /// <summary>
        /// Uses the first Circle among the boundary subcurves. t is the parameter Segment3D.Project
        /// returns for the circle's centre on the segment from origin to origin + axisZ. The radius
        /// is x = r + tan(angle) · t, and origin moves by axisZ · (x / tan(angle)). For example, r
        /// = 2, angle 45° and t = 3 give x = 5. With no circle it returns 0 and origin is left
        /// unchanged.
        /// </summary>
        private static double CalculateApexAngle(ICurve[] edgeList, Vector3D axisZ, double angle, ref Point3D origin)
        {
            int aTimes;
            int j;

            for (int i = 0; i < edgeList.Length; i++)
            {
                ICurve[] subcurves = edgeList[i].GetIndividualCurves();
                aTimes = subcurves.Length;

                for (j = 0; j < aTimes; j++)
                {
                    ICurve curve = subcurves[j];
                    if (curve is Circle)
                    {
                        Segment3D segment = new Segment3D(origin, origin + axisZ);

                        Point3D circleCenter = ((Circle)curve).Center;
                        double t = segment.Project(circleCenter);
                        double tana = Math.Tan(angle);
                        double x = ((Circle)curve).Radius + (tana * t);

                        origin = origin + axisZ * (x / tana);

                        return x;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Poly loops win over edge curves. Each loop is closed by repeating a copy of its first
        /// point, so four points become a five-point LinearPath.
        /// </summary>
        private Surface[] GetPlanarSurfaces(FaceItem a, ICurve[] c)
        {
            double[] location = new double[3];
            double[] axis = new double[3];
            double[] refDir = new double[3];

            a.GetPlaneData(ref location, ref axis, ref refDir);

            List<ICurve> boundaries = new List<ICurve>();

            if (a.PolyLoops != null && a.PolyLoops.Count > 0 && a.PolyLoops[0].Count > 0)
            {
                for (int i = 0; i < a.PolyLoops.Count; i++)
                {
                    int count = a.PolyLoops[i].Count;
                    Point3D[] points = new Point3D[count + 1];
                    for (int j = 0; j < count; j++)
                    {
                        points[j] = new Point3D(a.PolyLoops[i][j].GetPosition());
                    }
                    points[count] = (Point3D)points[0].Clone();

                    LinearPath path = new LinearPath(points);
                    boundaries.Add(path);
                }
            }
            else
            {
                boundaries.AddRange(c);
            }

            return new PlanarSurf(new Point3D(location), new Vector3D(refDir), new Vector3D(axis), a.GetId()).GetSurface(boundaries.ToArray(), !a.GetOrientation());
        }

        private PlanarSurf GetPlanarSurf(FaceItem a, ICurve[] c)
        {
            double[] location = new double[3];
            double[] axis = new double[3];
            double[] refDir = new double[3];

            a.GetPlaneData(ref location, ref axis, ref refDir);

            return new PlanarSurf(new Point3D(location), new Vector3D(refDir), new Vector3D(axis), a.GetId());
        }

        /// <summary>
        /// Extrudes the basis curve only as far as the boundaries need, then trims it. For example,
        /// with a unit direction, range 2..12 and margin 0.1, the curve is extruded 11 and shifted
        /// by 1.5, covering 1.5 to 12.5. It returns null when the curve or the interval cannot be
        /// found.
        /// </summary>
        private Surface[] GetExtrusionSurfaces(FaceItem a, ICurve[] c, angularUnitsType aut)
        {
            AdpGeometry sweptCurve = null;
            double depth = -1;
            double[] direction = new double[3];

            a.GetExtrusionData(ref sweptCurve, ref depth, ref direction);

            ICurve curve = GetBasisCurve(sweptCurve, aut);
            Surface[] result = null;

            if (curve != null)
            {
                Vector3D extrusionDir = new Vector3D(direction);
                Interval range;
                Vector3D projectionDir;
                double margin;

                if (!PlanarSurf.GetExtrusionInterval(c, curve.GetNurbsForm(), extrusionDir, out range, out projectionDir, out margin))
                {
                    return null;
                }

                Surface surface = curve.ExtrudeAsSurface((1 + margin) * extrusionDir * range.Length)[0];
                surface.Translate(extrusionDir * (range.t0 - margin * range.Length / 2));
                surface.EntityData = a.GetId();
                result = Surface.DropLoops(surface, c);
            }

            return result;
        }

        /// <summary>
        /// Trimmed basis curves keep their limits through ToCurve; any other basis is converted
        /// untrimmed.
        /// </summary>
        private ICurve GetBasisCurve(AdpGeometry a, angularUnitsType aut)
        {
            ICurve curve;

            if (a.Item is AdpTrimmedCurve)
            {
                curve = ToCurve(a, aut, simplify, errorLog);
            }
            else
            {
                curve = ToBasicCurve(a, simplify, errorLog);
            }

            return curve;
        }

        private AnalyticSurf GetExtrusionSurf(FaceItem a, ICurve[] c, angularUnitsType aut)
        {
            AdpGeometry sweptCurve = null;
            double depth = -1;
            double[] direction = new double[3];

            a.GetExtrusionData(ref sweptCurve, ref depth, ref direction);

            ICurve curve = GetBasisCurve(sweptCurve, aut);

            if (curve != null)
            {
                Vector3D extrusionDir = new Vector3D(direction);
                return new TabulatedSurf(curve, extrusionDir, a.GetId());
            }

            return null;
        }

        /// <summary>
        /// Revolves the basis curve a full turn about the axis and trims the result with the
        /// boundaries. The U direction is reversed when the face orientation is false. It returns
        /// null when the profile cannot be converted.
        /// </summary>
        private Surface[] GetRevolutionSurfaces(FaceItem a, ICurve[] c, angularUnitsType aut)
        {
            AdpGeometry profile = null;
            double[] location = new double[3];
            double[] axis = new double[3];

            a.GetRevolutionData(ref profile, ref location, ref axis);

            ICurve curve = GetBasisCurve(profile, aut);
            Surface[] result = null;

            if (curve != null)
            {
                Point3D origin = new Point3D(location);
                Vector3D axisDir = new Vector3D(axis);
                Vector3D xAxis;
                Segment3D axisSegment;

                // GetRevolutionAxes may replace curve and supplies the x axis of the revolution
                // frame used by AdjustRevolvedCircle.
                UtilityEx.GetRevolutionAxes(origin, axisDir, ref curve, out xAxis, out axisSegment);
                AdjustRevolvedCircle(new Plane(origin, xAxis, axisDir), ref curve);

                Surface surface = curve.RevolveAsSurface(0, 2 * Math.PI, axisDir, origin)[0];
                surface.EntityData = a.GetId();

                if (!a.GetOrientation())
                {
                    surface.ReverseU();
                }

                result = Surface.DropLoops(surface, c);
            }

            return result;
        }

        /// <summary>
        /// Builds an untrimmed RevolvedSurf. A line profile parallel to the frame's Z axis is first
        /// cut to the span the boundaries need, since the surface is built from the profile as
        /// given.
        /// </summary>
        private RevolvedSurf GetRevolvedSurf(FaceItem a, angularUnitsType aut, ICurve[] c)
        {
            AdpGeometry profile = null;
            double[] location = new double[3];
            double[] axis = new double[3];

            a.GetRevolutionData(ref profile, ref location, ref axis);

            ICurve curve = GetBasisCurve(profile, aut);

            if (curve != null)
            {
                Point3D origin = new Point3D(location);
                Vector3D axisDir = new Vector3D(axis);
                Vector3D xAxis;
                Segment3D axisSegment;

                UtilityEx.GetRevolutionAxes(origin, axisDir, ref curve, out xAxis, out axisSegment);

                ICurve original = (ICurve)((Entity)curve).Clone();
                Plane plane;

                // With no x axis the plane is built from the axis as its normal; otherwise x is
                // xAxis and y is axis × xAxis.
                if (xAxis.IsZero)
                {
                    plane = new Plane(origin, axisDir);
                }
                else
                {
                    plane = new Plane(origin, xAxis, Vector3D.Cross(axisDir, xAxis));
                }

                // The line is rebuilt from the projections onto the original line of two axis
                // points 10% beyond the boundary range on each side. For example, range 0..10
                // gives points at -1 and 11. The original direction is kept.
                if (UtilityEx.IsLine(curve) && Vector3D.AreParallel(curve.StartTangent, plane.AxisZ))
                {
                    Interval range;
                    PlanarSurf.GetProjectionInterval(plane, c, out range);

                    double margin = range.Length * 0.1;
                    Point3D p0 = axisSegment.PointAt(range.t0 - margin);
                    Point3D p1 = axisSegment.PointAt(range.t1 + margin);

                    double t0;
                    original.Project(p0, out t0);
                    double t1;
                    original.Project(p1, out t1);

                    curve = new Line(original.PointAt(t0), original.PointAt(t1));

                    if (Vector3D.AreOpposite(original.StartTangent, curve.StartTangent))
                    {
                        curve.Reverse();
                    }
                }

                AdjustRevolvedCircle(new Plane(origin, xAxis, axisDir), ref curve);

                return new RevolvedSurf(origin, axisDir, xAxis, curve, 0) { Index = a.GetId() };
            }

            return null;
        }

        /// <summary>
        /// Handles a circle or arc centred on the revolution axis that spans more than half a turn.
        /// It is replaced by a half arc from 1.5π to 2.5π in the plane, running through the +X
        /// side. The direction of that arc depends on whether the circle's normal matches the
        /// plane's Z axis.
        /// </summary>
        private static void AdjustRevolvedCircle(Plane plane, ref ICurve curve)
        {
            Circle circle = curve as Circle;

            if (circle != null && Math.Abs(plane.Project(circle.Center).X) < 1e-12)
            {
                Interval domain = circle.Domain;

                Arc arc = circle as Arc;
                if (arc != null)
                {
                    domain = arc.Domain;
                }

                if (domain.Length > 3.141592653590793)
                {
                    if (Vector3D.AreCoincident(plane.AxisZ, circle.Plane.AxisZ))
                    {
                        curve = new Arc(plane, Point2D.Origin, circle.Radius, 1.5 * Math.PI, 2.5 * Math.PI);
                        return;
                    }

                    curve = new Arc(plane, Point2D.Origin, circle.Radius, 2.5 * Math.PI, 1.5 * Math.PI);
                }
            }
        }

        /// <summary>
        /// Control points are indexed [u][v] and keep all four stored coordinates. With simplify,
        /// Promote may return a simpler surface. The surface is reversed in U for a false
        /// orientation and then trimmed by the boundaries. cP must hold at least one row.
        /// </summary>
        private Surface[] GetBSplineSurfaces(FaceItem b, ICurve[] c)
        {
            Surface first;
            Point4D[,] controlPoints;
            int i, j;

            int degreeU = 0, degreeV = 0;
            List<double> knotU = new List<double>(), knotV = new List<double>();
            List<List<AdpPoint>> cP = new List<List<AdpPoint>>();
            b.GetBSplineData(ref degreeU, ref degreeV, ref knotU, ref knotV, ref cP);

            controlPoints = new Point4D[cP.Count, cP[0].Count];
            for (j = 0; j < controlPoints.GetLength(1); j++)
            {
                for (i = 0; i < controlPoints.GetLength(0); i++)
                {
                    AdpPoint cPoint = cP[i][j];
                    controlPoints[i, j] = new Point4D(cPoint.GetCoordinates()[0], cPoint.GetCoordinates()[1], cPoint.GetCoordinates()[2], cPoint.GetCoordinates()[3]);
                }
            }

            first = new Surface(degreeU, knotU.ToArray(), degreeV, knotV.ToArray(), controlPoints);
            if (simplify)
            {
                Surface second4 = first.Promote();
                if (second4 != null)
                {
                    first = second4;
                }
            }

            if (!b.GetOrientation())
            {
                first.ReverseU();
            }

            first.EntityData = b.GetId();
            return Surface.DropLoops(first, c);
        }

        /// <summary>
        /// Builds the untrimmed NurbsSurf from the same data. With simplify, the promoted form is
        /// converted back to a NurbsSurf.
        /// </summary>
        private AnalyticSurf GetBSplineSurf(FaceItem b)
        {
            Point4D[,] p;
            int i, j;

            int degreeU = 0, degreeV = 0;
            List<double> knotU = new List<double>(), knotV = new List<double>();
            List<List<AdpPoint>> cP = new List<List<AdpPoint>>();
            b.GetBSplineData(ref degreeU, ref degreeV, ref knotU, ref knotV, ref cP);

            p = new Point4D[cP.Count, cP[0].Count];
            for (j = 0; j < p.GetLength(1); j++)
            {
                for (i = 0; i < p.GetLength(0); i++)
                {
                    AdpPoint cPoint = cP[i][j];
                    p[i, j] = new Point4D(cPoint.GetCoordinates()[0], cPoint.GetCoordinates()[1], cPoint.GetCoordinates()[2], cPoint.GetCoordinates()[3]);
                }
            }

            Surface first = new Surface(degreeU, knotU.ToArray(), degreeV, knotV.ToArray(), p);
            AnalyticSurf ns = new NurbsSurf(first.DegreeU, first.KnotVectorU, first.DegreeV, first.KnotVectorV, first.ControlPoints, 0);
            if (simplify)
            {
                Surface second4 = ns.GetUntrimmed(null, true, true).Promote();
                if (second4 != null)
                {
                    ns = second4.ToNurbsSurf();
                }
            }
            ns.Index = b.GetId();
            return ns;
        }

        /// <summary>
        /// The knot vectors are generated from each degree and the control-point counts, since
        /// uniform splines carry none.
        /// </summary>
        private Surface[] GetUniformBSplineSurfaces(FaceItem b, ICurve[] curves)
        {
            Point4D[,] controlPoints;
            Surface first;

            int degreeU = 0, degreeV = 0;
            List<List<AdpPoint>> cP = new List<List<AdpPoint>>();
            b.GetUniformBSplineData(ref degreeU, ref degreeV, ref cP);

            controlPoints = new Point4D[cP.Count, cP[0].Count];
            for (int j = 0; j < controlPoints.GetLength(1); j++)
            {
                for (int i = 0; i < controlPoints.GetLength(0); i++)
                {
                    AdpPoint cPoint = cP[i][j];
                    controlPoints[i, j] = new Point4D(cPoint.GetCoordinates()[0], cPoint.GetCoordinates()[1], cPoint.GetCoordinates()[2], cPoint.GetCoordinates()[3]);
                }
            }

            first = new Surface(degreeU, NurbsBase.UniformKnotVector(degreeU, controlPoints.GetLength(0)), degreeV, NurbsBase.UniformKnotVector(degreeV, controlPoints.GetLength(1)), controlPoints);

            if (simplify)
            {
                Surface second4 = first.Promote();
                if (second4 != null)
                {
                    first = second4;
                }
            }

            if (!b.GetOrientation())
            {
                first.ReverseU();
            }

            first.EntityData = b.GetId();

            return Surface.DropLoops(first, curves);
        }

        private AnalyticSurf GetUniformBSplineSurf(FaceItem b, ICurve[] curves)
        {
            Point4D[,] controlPoints;

            int degreeU = 0, degreeV = 0;
            List<List<AdpPoint>> cP = new List<List<AdpPoint>>();
            b.GetUniformBSplineData(ref degreeU, ref degreeV, ref cP);

            controlPoints = new Point4D[cP.Count, cP[0].Count];
            for (int j = 0; j < controlPoints.GetLength(1); j++)
            {
                for (int i = 0; i < controlPoints.GetLength(0); i++)
                {
                    AdpPoint cPoint = cP[i][j];
                    controlPoints[i, j] = new Point4D(cPoint.GetCoordinates()[0], cPoint.GetCoordinates()[1], cPoint.GetCoordinates()[2], cPoint.GetCoordinates()[3]);
                }
            }

            AnalyticSurf nurbsSurf = new NurbsSurf(degreeU, NurbsBase.UniformKnotVector(degreeU, controlPoints.GetLength(0)), degreeV, NurbsBase.UniformKnotVector(degreeV, controlPoints.GetLength(1)), controlPoints, 0);

            if (simplify)
            {
                Surface second4 = nurbsSurf.GetUntrimmed(null, true, false).Promote();
                if (second4 != null)
                {
                    nurbsSurf = second4.ToNurbsSurf();
                }
            }

            nurbsSurf.Index = b.GetId();

            return nurbsSurf;
        }

        /// <summary>
        /// Rational points are turned into weighted form by multiplying x, y and z by w. For
        /// example, (1, 2, 3) with w 0.5 becomes (0.5, 1, 1.5, 0.5). An empty U knot list makes
        /// both directions use uniform knot vectors.
        /// </summary>
        private Surface[] GetRationalBSplineSurfaces(FaceItem b, ICurve[] c)
        {
            Surface first;
            Point4D[,] controlPoints;
            int i, j;
            double w;
            int degreeU = 0, degreeV = 0;
            List<double> knotU = new List<double>(), knotV = new List<double>();
            var cP = new List<List<AdpPoint>>();
            b.GetBSplineData(ref degreeU, ref degreeV, ref knotU, ref knotV, ref cP);
            controlPoints = new Point4D[cP.Count, cP[0].Count];
            var aTimes = controlPoints.GetLength(0);
            var bTimes = controlPoints.GetLength(1);

            for (j = 0; j < bTimes; j++)
            {
                for (i = 0; i < aTimes; i++)
                {
                    var cPoint2 = cP[i][j];
                    w = cPoint2.GetCoordinates()[3];
                    controlPoints[i, j] = new Point4D(cPoint2.GetCoordinates()[0] * w, cPoint2.GetCoordinates()[1] * w, cPoint2.GetCoordinates()[2] * w, w);
                }
            }

            if (knotU.Count == 0)
            {
                first = new Surface(degreeU, NurbsBase.UniformKnotVector(degreeU, aTimes), degreeV, NurbsBase.UniformKnotVector(degreeV, bTimes), controlPoints);
            }
            else
            {
                first = new Surface(degreeU, knotU.ToArray(), degreeV, knotV.ToArray(), controlPoints);
            }

            if (simplify)
            {
                Surface second4 = first.Promote();
                if (second4 != null)
                {
                    first = second4;
                }
            }

            if (!b.GetOrientation())
            {
                first.ReverseU();
            }

            first.EntityData = b.GetId();
            return Surface.DropLoops(first, c);
        }

        private AnalyticSurf GetRationalBSplineSurf(FaceItem b, ICurve[] edgeList)
        {
            AnalyticSurf ns;
            Point4D[,] p;
            int i, j;
            double w;
            int degreeU = 0, degreeV = 0;
            List<double> knotU = new List<double>(), knotV = new List<double>();
            var cP = new List<List<AdpPoint>>();
            b.GetBSplineData(ref degreeU, ref degreeV, ref knotU, ref knotV, ref cP);
            p = new Point4D[cP.Count, cP[0].Count];
            var aTimes = p.GetLength(0);
            var bTimes = p.GetLength(1);

            for (j = 0; j < bTimes; j++)
            {
                for (i = 0; i < aTimes; i++)
                {
                    var cPoint2 = cP[i][j];
                    w = cPoint2.GetCoordinates()[3];
                    p[i, j] = new Point4D(cPoint2.GetCoordinates()[0] * w, cPoint2.GetCoordinates()[1] * w, cPoint2.GetCoordinates()[2] * w, w);
                }
            }

            if (knotU.Count == 0)
            {
                ns = new NurbsSurf(degreeU, NurbsBase.UniformKnotVector(degreeU, aTimes), degreeV, NurbsBase.UniformKnotVector(degreeV, bTimes), p, 0);
            }
            else
            {
                Surface first = new Surface(degreeU, knotU.ToArray(), degreeV, knotV.ToArray(), p);
                ns = new NurbsSurf(first.DegreeU, first.KnotVectorU, first.DegreeV, first.KnotVectorV, first.ControlPoints, 0);
            }

            if (simplify)
            {
                Surface second4 = ns.GetUntrimmed(null, true, true).Promote();
                if (second4 != null)
                {
                    ns = second4.ToNurbsSurf();
                }
            }

            ns.Index = b.GetId();
            return ns;
        }

        /// <summary>
        /// The parent surface is built through ProcessItem and its first surface is offset. The
        /// distance is negated for a false orientation, and the tolerance is a thousandth of the
        /// control-box diagonal.
        /// </summary>
        private Surface[] GetOffsetSurfaces(FaceItem b, ICurve[] c, angularUnitsType aut)
        {
            double distance;
            Entity[][] processedSurface;
            Surface result;

            FaceItem parentSurface = new FaceItem();
            distance = 0.0;
            b.GetOffsetData(ref parentSurface, ref distance);

            processedSurface = new Entity[1][];
            ProcessItem(processedSurface, 0, aut, parentSurface, Color.Beige);
            Surface primitiveSurface = (Surface)processedSurface[0][0];

            double tol = primitiveSurface.ControlBoundingBox().Diagonal * 1e-3;
            primitiveSurface.Offset(b.GetOrientation() ? distance : -distance, tol, out result);
            if (!b.GetOrientation())
            {
                result.ReverseU();
            }

            result.EntityData = b.GetId();
            return Surface.DropLoops(result, c);
        }

        /// <summary>
        /// The parent comes from ToSurface and is untrimmed against the boundaries before
        /// offsetting. The absolute distance is used, and the positive-distance flag is passed into
        /// GetUntrimmed.
        /// </summary>
        private NurbsSurf GetOffsetSurf(FaceItem b, ICurve[] edgeList, angularUnitsType aut)
        {
            FaceItem parentSurface = new FaceItem();
            double distance = 0.0;
            b.GetOffsetData(ref parentSurface, ref distance);

            Surface trimletSurface = ToSurface(aut, parentSurface, edgeList).GetUntrimmed(edgeList, distance > 0, true);

            double tol = trimletSurface.ControlBoundingBox().Diagonal * 1e-3;
            Surface k = trimletSurface.Offset(Math.Abs(distance), tol);

            return new NurbsSurf(k.DegreeU, k.KnotVectorU, k.DegreeV, k.KnotVectorV, k.ControlPoints, 0) { Index = b.GetId() };
        }

        /// <summary>
        /// Each bound edge is converted and reversed where its sense is false; edges that fail are
        /// dropped. UtilityEx.SmartAdd joins what is left.
        /// </summary>
        private ICurve CreateCurveFromItems(List<AdpGeometry> a, angularUnitsType aut, IList<bool> senses)
        {
            List<ICurve> l = new List<ICurve>();
            for (int i = 0; i < a.Count; i++)
            {
                ICurve item3d = ToCurve(a[i], aut, simplify, errorLog);
                if (item3d != null)
                {
                    if (!senses[i])
                    {
                        item3d.Reverse();
                    }

                    l.Add(item3d);
                }
            }

            return UtilityEx.SmartAdd(l, false);
        }

        /// <summary>
        /// Converts a curve item, trimming it to its limits when they are defined.
        /// </summary>
        /// <returns>Null when not supported or on error</returns>
        private static ICurve ToCurve(AdpGeometry a, angularUnitsType aut, bool simplify, StringBuilder errorLog)
        {
            ICurve retVal = null;
            ICurve auxCurve;
            Point3D l, l2;

            switch (a.GetCurveType())
            {
                case ItemsEntityType.TrimmedCurve:
                    {
                        double[] start = new double[3];
                        double[] end = new double[3];
                        double t1 = 0, t0 = 0;
                        bool untrimmed = false;
                        AdpGeometry basis = new AdpGeometry();

                        // Trims come either as two cartesian points or as two parameter values,
                        // and each form takes its own branch.
                        if (a.HasCartesianTrim())
                        {
                            a.GetTrimData(ref basis, ref start, ref end, ref untrimmed);
                            retVal = ToBasicCurve(basis, simplify, errorLog);
                            l = new Point3D(start);
                            l2 = new Point3D(end);

                            // Lines are rebuilt between the projections of the trim points, so
                            // points lying off the line land on it. EntityData is carried over to
                            // the new line.
                            if (retVal is Line)
                            {
                                double s, e;
                                retVal.Project(l, out s);
                                retVal.Project(l2, out e);

                                object data = ((Entity)retVal).EntityData;
                                retVal = new Line(retVal.PointAt(s), retVal.PointAt(e));
                                ((Entity)retVal).EntityData = data;
                            }
                            else if (retVal != null && retVal.SubCurve(l, l2, out auxCurve))
                            {
                                ((Entity)auxCurve).EntityData = ((Entity)retVal).EntityData;
                                retVal = auxCurve;
                            }
                        }
                        else
                        {
                            a.GetTrimData(ref basis, ref t0, ref t1, ref untrimmed);
                            retVal = ToBasicCurve(basis, simplify, errorLog);

                            if (retVal != null)
                            {
                                // A parabola is rebuilt as a Curve through the points at t0, the
                                // midpoint and t1, using (f t², 2 f t) in a local frame that is
                                // then aligned to the parabola plane. For example, f = 1, t0 = -1
                                // and t1 = 1 give (1,-2), (0,0) and (1,2) with slopes -1, 0 and 1.
                                if (basis.Item is AdpParabola)
                                {
                                    AdpParabola parabola = (AdpParabola)basis.Item;
                                    double[] location = parabola.Position.Location.GetPosition();
                                    Vector3D refDir = new Vector3D(parabola.Position.RefDirection.DirectionRatios);
                                    Vector3D yAxis = Vector3D.Cross(new Vector3D(parabola.Position.Axis.DirectionRatios), refDir);
                                    double focalDistance = parabola.FocalDistance;

                                    Plane plane = new Plane(new Point3D(location[0], location[1], location[2]), new Vector3D(yAxis.X, yAxis.Y, yAxis.Z), new Vector3D(refDir.X, refDir.Y, refDir.Z));
                                    Align3D align = new Align3D(Plane.YX, plane);

                                    double shift = 0;
                                    double[] parameters = new double[] { t0 + shift, (t0 + t1) / 2 + shift, t1 + shift };
                                    Point3D[] pts3D = new Point3D[3];
                                    Vector3D[] tangents = new Vector3D[3];

                                    for (int i = 0; i < 3; i++)
                                    {
                                        double t = parameters[i];
                                        pts3D[i] = new Point3D(focalDistance * t * t, 2 * focalDistance * t);
                                        double slope = 1 / (2 * focalDistance) * pts3D[i].Y;
                                        tangents[i] = new Vector3D(slope, 1);
                                    }

                                    retVal = new Curve(pts3D[0], tangents[0], pts3D[2], tangents[2], pts3D[1]);
                                    ((Entity)retVal).TransformBy(align);
                                }

                                // Conic parameters in degrees become radians, and an end parameter
                                // at zero becomes 2π. For example, 90..0 becomes π/2..2π.
                                bool isConic = retVal is Circle || retVal is Ellipse;

                                if (isConic && aut == angularUnitsType.Degrees)
                                {
                                    t0 = Utility.DegToRad(t0);
                                    t1 = Utility.DegToRad(t1);

                                    if (Math.Abs(t1) < 1e-9)
                                    {
                                        t1 = 2 * Math.PI;
                                    }
                                }
                                else if (!isConic && !(retVal is Curve))
                                {
                                    t0 *= retVal.Length();
                                    t1 *= retVal.Length();
                                }

                                if (!untrimmed)
                                {
                                    if (retVal is Ellipse)
                                    {
                                        Ellipse first = (Ellipse)retVal;
                                        retVal = new EllipticalArc(first.Plane, first.Plane.Origin, first.RadiusX, first.RadiusY, t0, t1, true);
                                        ((Entity)retVal).EntityData = first.EntityData;
                                    }
                                    else if (retVal is Circle)
                                    {
                                        Circle first = (Circle)retVal;
                                        Vector3D axisZ = first.Plane.AxisZ;

                                        // A circle trim that crosses zero is built as an arc from
                                        // 0 to t1 + (2π − t0) and then rotated back by that
                                        // amount. For example, t0 = 3π/2 and t1 = π/2 give an arc
                                        // 0..π rotated by −π/2.
                                        if (t0 > t1)
                                        {
                                            double size = (2 * Math.PI) - t0;

                                            Arc auxArc = new Arc(first.Plane, Point2D.Origin, first.Radius, 0, t1 + size);
                                            auxArc.Rotate(-size, axisZ, first.Center);
                                            auxArc.EntityData = ((Entity)retVal).EntityData;

                                            retVal = auxArc;
                                        }
                                        else if (retVal.SubCurve(t0, t1, out auxCurve))
                                        {
                                            ((Entity)auxCurve).EntityData = ((Entity)retVal).EntityData;
                                            retVal = auxCurve;
                                        }
                                    }
                                    else if (retVal.SubCurve(t0, t1, out auxCurve))
                                    {
                                        ((Entity)auxCurve).EntityData = ((Entity)retVal).EntityData;
                                        retVal = auxCurve;
                                    }
                                }
                            }
                        }
                        break;
                    }
                // B-spline edges that carry start points are cut between their limits; when
                // SubCurve fails, the whole curve is kept.
                case ItemsEntityType.RationalBSpline:
                    retVal = ToBasicCurve(a, simplify, errorLog);
                    if (a.GetStartPoint() != null)
                    {
                        GetLimits(a, out l, out l2);

                        if (retVal.SubCurve(l, l2, out auxCurve))
                        {
                            ((Entity)auxCurve).EntityData = ((Entity)retVal).EntityData;
                            retVal = auxCurve;
                        }
                    }
                    break;
                case ItemsEntityType.BSpline:
                    retVal = ToBasicCurve(a, simplify, errorLog);
                    if (a.GetStartPoint() != null)
                    {
                        GetLimits(a, out l, out l2);

                        if (retVal.SubCurve(l, l2, out auxCurve))
                        {
                            ((Entity)auxCurve).EntityData = ((Entity)retVal).EntityData;
                            retVal = auxCurve;
                        }
                    }
                    break;
                // Only the basis curve is converted, without any trimming.
                case ItemsEntityType.PCurve:
                    {
                        AdpGeometry basis = new AdpGeometry();
                        a.GetBasisCurve(basis);
                        retVal = ToBasicCurve(basis, simplify, errorLog);
                        break;
                    }
                // The 3D curve is used and the associated geometry is ignored. Hyperbolas and
                // ellipses get their own trimming paths.
                case ItemsEntityType.SurfaceCurve:
                    {
                        AdpGeometry curve3d = new AdpGeometry();
                        List<AdpItem> associatedGeometry = new List<AdpItem>();
                        a.GetSurfaceCurveData(ref curve3d, ref associatedGeometry);
                        retVal = ToBasicCurve(curve3d, simplify, errorLog);

                        if (a.GetStartPoint() != null && retVal != null)
                        {
                            GetLimits(a, out l, out l2);

                            if (curve3d.Item is AdpHyperbola)
                            {
                                retVal = TrimHyperbola(curve3d, l, l2, retVal);
                            }
                            else if (retVal is Ellipse)
                            {
                                if (ProcessParabola((Ellipse)retVal, l, l2, out auxCurve))
                                {
                                    ((Entity)auxCurve).EntityData = ((Entity)retVal).EntityData;
                                    retVal = auxCurve;
                                }
                            }
                            else if (retVal.SubCurve(l, l2, out auxCurve))
                            {
                                ((Entity)auxCurve).EntityData = ((Entity)retVal).EntityData;
                                retVal = auxCurve;
                            }
                        }
                        break;
                    }
                case ItemsEntityType.SeamCurve:
                    {
                        AdpGeometry curve3d = new AdpGeometry();
                        List<AdpItem> associatedGeometry = new List<AdpItem>();
                        a.GetSeamCurveData(ref curve3d, ref associatedGeometry);
                        retVal = ToBasicCurve(curve3d, simplify, errorLog);

                        if (a.GetStartPoint() != null && retVal != null)
                        {
                            GetLimits(a, out l, out l2);

                            if (retVal.SubCurve(l, l2, out auxCurve))
                            {
                                ((Entity)auxCurve).EntityData = ((Entity)retVal).EntityData;
                                retVal = auxCurve;
                            }
                        }
                        break;
                    }
                case ItemsEntityType.Undefined:
                    // An undefined item that is a cartesian point becomes a Point. Anything else
                    // is written to errorLog with its id and yields null.
                    if (a.Item is AdpCartesianPoint)
                    {
                        retVal = new Point(new Point3D(((AdpCartesianPoint)a.Item).GetPosition()));
                    }
                    else
                    {
                        errorLog.AppendLine(StringTable.Decode(42276019) + a.GetId());
                    }
                    break;
                default:
                    retVal = ToBasicCurve(a, simplify, errorLog);
                    if (retVal != null && a.GetStartPoint() != null)
                    {
                        if (a.Item is AdpHyperbola)
                        {
                            GetLimits(a, out l, out l2);
                            retVal = TrimHyperbola(a, l, l2, retVal);
                        }

                        if (a.Item is AdpParabola)
                        {
                            GetLimits(a, out l, out l2);

                            // The parabola trim is accepted only when both ends land within a
                            // tolerance of the limits, measured in squared distance. For example,
                            // limits 10 apart give 1e-4, which is a distance of 0.01. Otherwise
                            // the curve is dropped as null.
                            double low = Point3D.DistanceSquared(l, l2) * 1e-6;

                            if (retVal.SubCurve(l, l2, out auxCurve) && Point3D.DistanceSquared(auxCurve.StartPoint, l) < low && Point3D.DistanceSquared(auxCurve.EndPoint, l2) < low)
                            {
                                ((Entity)auxCurve).EntityData = ((Entity)retVal).EntityData;
                                retVal = auxCurve;
                            }
                            else
                            {
                                retVal = null;
                            }
                        }
                        else if (retVal is Circle)
                        {
                            GetLimits(a, out l, out l2);

                            double min, max;
                            Circle circle3 = (Circle)retVal;
                            GetMinMax(retVal, l, l2, out min, out max);

                            // Parameters that coincide, directly or a full turn apart, describe a
                            // whole circle, which is kept as a circle rotated to start at min.
                            // Otherwise an arc from min to max is built. Both results take the
                            // item's id as EntityData.
                            if (!Utility.AreEqual(min, max, 2 * Math.PI) && !Utility.AreEqual(min + (2 * Math.PI), max, 2 * Math.PI))
                            {
                                retVal = new Arc(circle3.Plane, circle3.Center, circle3.Radius, min, max) { EntityData = a.GetId() };
                            }
                            else
                            {
                                Circle circle5 = new Circle(circle3.Plane, circle3.Center, circle3.Radius);
                                circle5.Rotate(min, circle5.Plane.AxisZ, circle5.Plane.Origin);
                                circle5.EntityData = a.GetId();
                                retVal = circle5;
                            }
                        }
                        else if (retVal is Ellipse)
                        {
                            GetLimits(a, out l, out l2);

                            double min, max;
                            Ellipse ellipse3 = (Ellipse)retVal;
                            GetMinMax(retVal, l, l2, out min, out max);

                            // An ellipse whose limits form a full turn stays a full Ellipse; any
                            // other span becomes an EllipticalArc.
                            if (!Utility.AreEqual(min, max, 2 * Math.PI) && !Utility.AreEqual(min + (2 * Math.PI), max, 2 * Math.PI))
                            {
                                retVal = new EllipticalArc(ellipse3.Plane, ellipse3.Center, ellipse3.RadiusX, ellipse3.RadiusY, min, max) { EntityData = a.GetId() };
                            }
                        }
                    }
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Tries the ordinary SubCurve first and checks both ends as the parabola case does. If
        /// that fails, a hyperbola curve is rebuilt around the limits, and if that also cannot be
        /// cut, a straight Line joins the two points.
        /// </summary>
        private static ICurve TrimHyperbola(AdpGeometry a, Point3D start, Point3D end, ICurve retVal)
        {
            double low = Point3D.DistanceSquared(start, end) * 1e-6;
            ICurve auxCurve;

            if (retVal.SubCurve(start, end, out auxCurve) && Point3D.DistanceSquared(auxCurve.StartPoint, start) < low && Point3D.DistanceSquared(auxCurve.EndPoint, end) < low)
            {
                ((Entity)auxCurve).EntityData = ((Entity)retVal).EntityData;
                retVal = auxCurve;
            }
            else
            {
                retVal = CreateHyperbolaCurve(a, start, end);
                if (retVal.SubCurve(start, end, out auxCurve))
                {
                    ((Entity)auxCurve).EntityData = ((Entity)retVal).EntityData;
                    retVal = auxCurve;
                }
                else
                {
                    retVal = new Line(start, end);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Samples the hyperbola c − a·cosh(t)·X − b·sinh(t)·Z, where X is the negated reference
        /// direction and Z is axis × X. Starting from t = -2π and t = 2π, each loop steps t by π/4,
        /// at most 8 times, until the point's projection brackets the start or end point. A Curve
        /// is then fitted through the two parameters and their midpoint.
        /// </summary>
        private static ICurve CreateHyperbolaCurve(AdpGeometry a, Point3D start, Point3D end)
        {
            AdpHyperbola hyperbola = (AdpHyperbola)a.Item;

            double[] location = hyperbola.Position.Location.GetPosition();
            Vector3D initialDirX = new Vector3D(hyperbola.Position.RefDirection.DirectionRatios);
            initialDirX.Negate();
            Vector3D refDirZ = Vector3D.Cross(new Vector3D(hyperbola.Position.Axis.DirectionRatios), initialDirX);

            double semiAxis = hyperbola.SemiAxis;
            double semiImagAxis = hyperbola.SemiImagAxis;

            Point3D center = new Point3D(location[0], location[1], location[2]);
            Segment3D subSegment = new Segment3D(center, center + refDirZ);

            double startProjection = subSegment.Project(start);
            double endProjection = subSegment.Project(end);

            double tempU = -(Math.PI * 2);
            double tempV = (Math.PI * 2);
            int maxSteps = 8;

            bool startAbove = false;
            bool startBelow = false;
            bool endAbove = false;
            bool endBelow = false;

            for (int ind = 0; ind < maxSteps; ind++)
            {
                Point3D extraSP = center - semiAxis * Math.Cosh(tempU) * initialDirX - semiImagAxis * Math.Sinh(tempU) * refDirZ;
                double distancePointS = subSegment.Project(extraSP);

                if (distancePointS < startProjection)
                {
                    if (startAbove)
                    {
                        tempU -= (Math.PI / 4);
                        break;
                    }
                    startBelow = true;
                    tempU -= (Math.PI / 4);
                }
                else if (distancePointS > startProjection)
                {
                    if (startBelow)
                    {
                        break;
                    }
                    startAbove = true;
                    tempU += (Math.PI / 4);
                }
            }

            for (int ind = 0; ind < maxSteps; ind++)
            {
                Point3D extraEP = center - semiAxis * Math.Cosh(tempV) * initialDirX - semiImagAxis * Math.Sinh(tempV) * refDirZ;
                double distancePointE = subSegment.Project(extraEP);

                if (distancePointE < endProjection)
                {
                    if (endAbove)
                    {
                        break;
                    }
                    endBelow = true;
                    tempV -= (Math.PI / 4);
                }
                else if (distancePointE > endProjection)
                {
                    if (endBelow)
                    {
                        tempV += (Math.PI / 4);
                        break;
                    }
                    endAbove = true;
                    tempV += (Math.PI / 4);
                }
            }

            double[] parts = new double[] { tempU, (tempU + tempV) / 2.0, tempV };
            Point3D[] pts3D = new Point3D[3];
            Vector3D[] unitdir = new Vector3D[3];

            for (int i = 0; i < 3; i++)
            {
                double t = parts[i];
                pts3D[i] = center - semiAxis * Math.Cosh(t) * initialDirX - semiImagAxis * Math.Sinh(t) * refDirZ;
                // These are the derivatives of the sampled point with respect to t, used as end
                // tangents of the fitted Curve.
                unitdir[i] = -semiAxis * Math.Sinh(t) * initialDirX - semiImagAxis * Math.Cosh(t) * refDirZ;
            }

            return new Curve(pts3D[0], unitdir[0], pts3D[2], unitdir[2], pts3D[1]);
        }

        /// <summary>
        /// Finds the ellipse parameters of both points. When both lie strictly inside the turn and
        /// t0 &gt; t1, a copy rotated by π is used instead, which shifts both by π. For example, 5
        /// and 1 become about 1.86 and 4.14, so the subcurve runs forward. It returns true in every
        /// case.
        /// </summary>
        private static bool ProcessParabola(Ellipse parabola, Point3D start, Point3D end, out ICurve curve)
        {
            parabola.ClosestPointTo(start, out var t0);
            parabola.ClosestPointTo(end, out var t1);
            
            if ((Utility.Compare(t0, 0) != 0) && (Utility.Compare(t0, 2 * Math.PI) != 0) && (Utility.Compare(t1, 0) != 0) && (Utility.Compare(t1, 2 * Math.PI) != 0)
                && (t0 > t1))
            {
                //we need to rotate 180 degrees
                Ellipse clone = (Ellipse)parabola.Clone();
                clone.Rotate(Math.PI, parabola.Plane.AxisZ, parabola.Plane.Origin);

                clone.ClosestPointTo(start, out t0);
                clone.ClosestPointTo(end, out t1);
                clone.SubCurve(t0, t1, out curve);
            }
            else
            {
                parabola.SubCurve(t0, t1, out curve);
            }

            return true;
        }

        private static void GetLimits(AdpGeometry a, out Point3D start, out Point3D end)
        {
            // When SameSense is false the stored end points swap roles, so start is always where
            // the trimmed curve should begin.
            if (a.SameSense)
            {
                start = new Point3D(a.GetStartPoint().GetCoordinates());
                end = new Point3D(a.GetEndPoint().GetCoordinates());
                return;
            }

            end = new Point3D(a.GetStartPoint().GetCoordinates());
            start = new Point3D(a.GetEndPoint().GetCoordinates());
        }

        private static ICurve ToBasicCurve(AdpGeometry a, bool simplify, StringBuilder errorLog)
        {
            double[] location = new double[3];
            double[] xAxis = new double[3];
            double[] yAxis = new double[3];
            double[] normal = new double[3];
            double radius = 0;
            double radius2 = 0;
            int degree = 0;
            List<double> knots = new List<double>();
            List<AdpPoint> points = new List<AdpPoint>();
            Point4D[] controlPoints;
            Point3D center;
            Plane plane;
            ICurve retVal = null;

            switch (a.GetCurveType())
            {
                case ItemsEntityType.Circle:
                    a.GetCircleData(ref location, ref radius, ref xAxis, ref yAxis, ref normal);
                    center = new Point3D(location);
                    plane = CreatePlane(center, xAxis, yAxis, normal);

                    // A circle with a radius below 1e-12 converts to null instead of a degenerate
                    // circle.
                    if (radius < 1e-12)
                    {
                        retVal = null;
                    }
                    else
                    {
                        retVal = new Circle(plane, center, radius);
                    }
                    break;
                case ItemsEntityType.Ellipse:
                    {
                        a.GetEllipseData(ref location, ref radius, ref radius2, ref xAxis, ref yAxis, ref normal);
                        center = new Point3D(location);
                        plane = CreatePlane(center, xAxis, yAxis, normal);

                        Ellipse ellipse = new Ellipse(plane, center, radius, radius2);
                        retVal = ellipse;

                        // With simplify, an ellipse with equal radii becomes a Circle built from
                        // its plane and RadiusX.
                        if (simplify && ellipse.IsCircle)
                        {
                            retVal = new Circle(ellipse.Plane, Point2D.Origin, ellipse.RadiusX);
                        }
                        break;
                    }
                case ItemsEntityType.Line:
                    {
                        double[] stpAxis = new double[3];
                        Line line;

                        // A line comes either from two stored points or from a start point, a
                        // direction and a length.
                        if (a.GetStartPoint() != null && a.GetEndPoint() != null)
                        {
                            double[] end3d = new double[3];
                            a.GetLineData(ref stpAxis, ref end3d);

                            line = new Line(new Point3D(stpAxis), new Point3D(end3d));
                        }
                        else
                        {
                            double length = 0;
                            double[] direction = new double[3];
                            a.GetLineData(ref stpAxis, ref length, ref direction);

                            Point3D location3d = new Point3D(stpAxis);
                            line = new Line(location3d, location3d + new Vector3D(direction) * length);
                        }

                        retVal = line;
                        break;
                    }
                case ItemsEntityType.PolyLine:
                    {
                        List<AdpCartesianPoint> polyPoints = new List<AdpCartesianPoint>();
                        a.GetPolylinePoints(ref polyPoints);

                        Point3D[] pts3D = new Point3D[polyPoints.Count];
                        for (int i = 0; i < polyPoints.Count; i++)
                        {
                            pts3D[i] = new Point3D(polyPoints[i].GetPosition());
                        }

                        retVal = new LinearPath(pts3D);
                        break;
                    }
                case ItemsEntityType.BSpline:
                    a.GetBSplineData(ref degree, ref knots, ref points);

                    controlPoints = new Point4D[points.Count];
                    for (int i = 0; i < points.Count; i++)
                    {
                        controlPoints[i] = new Point4D(points[i].GetCoordinates()[0], points[i].GetCoordinates()[1], points[i].GetCoordinates()[2], points[i].GetCoordinates()[3]);
                    }

                    // A knot list of length 2(degree + 1) whose first entry equals the entry at
                    // degree + 1 is replaced by a uniform vector. For example, degree 2 with six
                    // zeros qualifies.
                    if (knots.Count == 2 * (degree + 1) && knots[degree + 1] == knots[0])
                    {
                        retVal = new Curve(degree, NurbsBase.UniformKnotVector(degree, points.Count), controlPoints, true);
                    }
                    else
                    {
                        retVal = new Curve(degree, knots.ToArray(), controlPoints, true);
                    }
                    break;
                case ItemsEntityType.RationalBSpline:
                    a.GetBSplineData(ref degree, ref knots, ref points);

                    controlPoints = new Point4D[points.Count];
                    for (int i = 0; i < points.Count; i++)
                    {
                        double w = points[i].GetCoordinates()[3];
                        controlPoints[i] = new Point4D(points[i].GetCoordinates()[0] * w, points[i].GetCoordinates()[1] * w, points[i].GetCoordinates()[2] * w, w);
                    }

                    if (knots.Count > 0)
                    {
                        retVal = new Curve(degree, knots.ToArray(), controlPoints, true);
                    }
                    else
                    {
                        // knots can be optional
                        retVal = new Curve(degree, NurbsBase.UniformKnotVector(degree, points.Count), controlPoints, true);
                    }
                    break;
                case ItemsEntityType.UniformBSpline:
                    a.GetUniformBSplineData(ref degree, ref points);

                    controlPoints = new Point4D[points.Count];
                    for (int i = 0; i < points.Count; i++)
                    {
                        // Uniform spline points use only x, y and z, with no fourth coordinate.
                        controlPoints[i] = new Point4D(points[i].GetCoordinates()[0], points[i].GetCoordinates()[1], points[i].GetCoordinates()[2]);
                    }

                    retVal = new Curve(degree, NurbsBase.UniformKnotVector(degree, points.Count), controlPoints, true);
                    break;
                case ItemsEntityType.Parabola:
                    {
                        double focalDistance = 0;
                        a.GetParabolaData(ref location, ref xAxis, ref yAxis, ref focalDistance);

                        Plane parabolaPlane = new Plane(new Point3D(location[0], location[1], location[2]), new Vector3D(yAxis[0], yAxis[1], yAxis[2]), new Vector3D(xAxis[0], xAxis[1], xAxis[2]));
                        Align3D align = new Align3D(Plane.YX, parabolaPlane);

                        Point3D[] pts3D = new Point3D[3];
                        Vector3D[] tangents = new Vector3D[3];
                        // A full parabola is approximated between t = -100 and t = 100 by points
                        // (t²/4f, t). For example, f = 1 gives (2500,-100), (0,0) and (2500,100)
                        // with slopes -50, 0 and 50.
                        double[] parameters = new double[] { -100, 0, 100 };

                        for (int i = 0; i < 3; i++)
                        {
                            double t = parameters[i];
                            pts3D[i] = new Point3D(1 / (4 * focalDistance) * t * t, t);
                            double slope = 1 / (2 * focalDistance) * pts3D[i].Y;
                            tangents[i] = new Vector3D(slope, 1);
                        }

                        retVal = new Curve(pts3D[0], tangents[0], pts3D[2], tangents[2], pts3D[1]);
                        ((Entity)retVal).TransformBy(align);
                        break;
                    }
                case ItemsEntityType.Hyperbola:
                    {
                        double semiAxis = 0;
                        double semiImagAxis = 0;
                        a.GetHyperbolaData(ref location, ref xAxis, ref yAxis, ref semiAxis, ref semiImagAxis);

                        Point3D hyperbolaCenter = new Point3D(location[0], location[1], location[2]);
                        Vector3D dirY = new Vector3D(yAxis[0], yAxis[1], yAxis[2]);
                        Vector3D dirX = new Vector3D(xAxis[0], xAxis[1], xAxis[2]);

                        Point3D[] pts3D = new Point3D[3];
                        Vector3D[] tangents = new Vector3D[3];
                        // A full hyperbola is approximated by one Curve through the points at t =
                        // -π, 0 and π, with their derivatives as tangents.
                        double[] parameters = new double[] { -Math.PI, 0, Math.PI };

                        for (int i = 0; i < 3; i++)
                        {
                            double t = parameters[i];
                            pts3D[i] = hyperbolaCenter - semiAxis * Math.Cosh(t) * dirX - semiImagAxis * Math.Sinh(t) * dirY;
                            tangents[i] = -semiAxis * Math.Sinh(t) * dirX - semiImagAxis * Math.Cosh(t) * dirY;
                        }

                        retVal = new Curve(pts3D[0], tangents[0], pts3D[2], tangents[2], pts3D[1]);
                        break;
                    }
                case ItemsEntityType.Undefined:
                    errorLog.AppendLine(StringTable.Decode(42276019) + a.GetId());
                    break;
            }

            // Every converted curve carries its item id as EntityData, and later trimming steps
            // copy it across.
            if (retVal != null)
            {
                ((Entity)retVal).EntityData = a.GetId();
            }

            return retVal;
        }

        /// <summary>
        /// Parameters of the closest points to start and end. A min near 2π becomes 0, a max near 0
        /// becomes 2π, and max gains 2π when it is smaller than min. For example, 5 and 1 become 5
        /// and about 7.28.
        /// </summary>
        private static void GetMinMax(ICurve retVal, Point3D start, Point3D end, out double min, out double max)
        {
            retVal.ClosestPointTo(start, out min);
            retVal.ClosestPointTo(end, out max);

            if (Utility.AreEqual(min, 2 * Math.PI, 2 * Math.PI))
            {
                min = 0;
            }

            if (Utility.AreEqual(max, 0, 2 * Math.PI))
            {
                max = 2 * Math.PI;
            }

            if (min > max)
            {
                max = max + 2 * Math.PI;
            }
        }

        private static Plane CreatePlane(Point3D origin, double[] xAxis, double[] yAxis, double[] normal)
        {
            Vector3D xDir = new Vector3D(xAxis);
            Plane plane;

            // A zero x axis means only the normal is known, so the plane is built from the normal
            // alone.
            if (xDir.IsZero)
            {
                Vector3D zDir = new Vector3D(normal);
                plane = new Plane(origin, zDir);
            }
            else
            {
                plane = new Plane(origin, xDir, new Vector3D(yAxis));
            }

            return plane;
        }

        /// <summary>
        /// Builds a BlockReference that maps the source frame (origin, refDirX, axis × refDirX,
        /// axis) onto the target frame (location, normalized tf, sf × tf, normalized sf). It uses
        /// the identity when no origin is given. Renamed blocks are redirected through
        /// blocksRenamed.
        /// </summary>
        private void GetBlockInstance(AdpMappedItem si, IList<Entity> bref, linearUnitsType lut, BlockKeyedCollection blocks, Dictionary<string, string> blocksRenamed)
        {
            string cp = null;
            double[] origin = new double[3];
            double[] axis = new double[3];
            double[] refDirX = new double[3];
            double[] locations = new double[3];
            double[] sf = new double[3];
            double[] tf = new double[3];

            si.GetTransformData(ref cp, ref locations, ref sf, ref tf, ref origin, ref axis, ref refDirX);

            Transformation t = new Identity();
            if (origin != null)
            {
                Point3D p = new Point3D(origin);
                Vector3D v = new Vector3D(axis);
                Vector3D v2 = new Vector3D(refDirX);
                Point3D l = new Point3D(locations);
                Vector3D sfv = new Vector3D(sf);
                sfv.Normalize();
                Vector3D tfv = new Vector3D(tf);
                tfv.Normalize();
                t = new Transformation();
                t.Rotation(p, v2, Vector3D.Cross(v, v2), v, l, tfv, Vector3D.Cross(sfv, tfv), sfv);
            }

            string blockNameId = si.BlockName;

            if (blocksRenamed.ContainsKey(si.BlockName))
            {
                blockNameId = blocksRenamed[si.BlockName]; 
            }

            BlockReference blockReference = new BlockReference(t, blockNameId, lut, blocks);
            // The layer data is stored as EntityData, or null when it is an empty string.
            blockReference.EntityData = si.GetLayerData() != string.Empty ? si.GetLayerData() : null;
            bref.Add(blockReference);
        }
    }
}
