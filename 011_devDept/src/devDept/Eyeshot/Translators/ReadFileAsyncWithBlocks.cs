/*
 * Base for file readers that produce a block table. After parsing, the blocks in Blocks are copied
 * into a target document, and the file's root block either takes the place of the document's root
 * block or is placed in it as a block reference at the origin. FillAllCollectionsDataInternal is a
 * chain that each subclass overrides: it fills its own tables and then calls its base, so blocks
 * are copied after the derived tables and before the ReadFileAsync step. AddTo runs that chain and
 * then ApplyChangesAfterLoad.
 */
using System;
using System.Diagnostics;
using System.IO;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
    public abstract class ReadFileAsyncWithBlocks : ReadFileAsync
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BlockKeyedCollection blocks = new BlockKeyedCollection(StringComparer.CurrentCultureIgnoreCase);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string parsingBlocksText = StringResources.GetString(923216490);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private linearUnitsType units;

        protected ReadFileAsyncWithBlocks(Stream stream) : base(stream)
        {
        }

        protected ReadFileAsyncWithBlocks(string filePath) : base(filePath)
        {
        }

        private protected ReadFileAsyncWithBlocks()
        {
        }

        public BlockKeyedCollection Blocks
        {
            get
            {
                return blocks;
            }

            protected set
            {
                blocks = value;
            }
        }

        public string ParsingBlocksText
        {
            get
            {
                return parsingBlocksText;
            }

            set
            {
                parsingBlocksText = value;
            }
        }

        public linearUnitsType Units
        {
            get
            {
                return units;
            }

            protected set
            {
                units = value;
            }
        }

        public override void RotateEverythingAroundX(double angleInRadians = Math.PI / 2)
        {
            // When the file has a root block, only that block's entities are rotated, because they
            // are what reaches the document; otherwise the base rotation applies.
            if (Blocks.hasRootBlock)
                foreach (devDept.Eyeshot.Entities.Entity e in Blocks.RootBlock.Entities)
                    e.Rotate(angleInRadians, Vector3D.AxisX);
            else
                base.RotateEverythingAroundX(angleInRadians);
        }

        public void FillBlocks(IWorkspace workspace, bool replaceRootBlock = false, RegenOptions ro = null, bool addBlockReference = true)
        {
            FillBlocks(workspace.Document, replaceRootBlock, ro, addBlockReference);
        }

        public void FillBlocks(Document document, bool replaceRootBlock = false, RegenOptions ro = null, bool addBlockReference = true)
        {
            // The document's block collection is taken offline for the bulk add. It is recovered
            // only if this method took it offline, so a caller that already held it offline finds
            // it still offline.
            bool was_blocks_collection_offline = document.Blocks.isOffline;
            if (!was_blocks_collection_offline)
                document.Blocks.TakeOffline();

            // Blocks whose name the document already has are skipped. With replaceRootBlock, the
            // file's root block is also skipped here because it is swapped in below.
            foreach (Block b in Blocks)
                if (!(b.Name.Equals(Blocks.RootBlockName) && replaceRootBlock) && !document.Blocks.Contains(b.Name))
                    document.Blocks.Add(b);

            if (!was_blocks_collection_offline)
                document.Blocks.RecoverFromOffline(false);

            // With no root block there is nothing to swap or reference. The file's units are then
            // copied to the document's root block only when replacing and only when they are not
            // Unitless.
            if (Blocks.hasRootBlock)
            {
                // The file's root block takes the slot of the document's root block: through
                // Replace when RegenOptions are given, and through the indexer otherwise.
                if (replaceRootBlock)
                {
                    if (ro != null)
                        document.Blocks.Replace(document.Blocks.IndexOf(document.RootBlock), Blocks.RootBlock, ro);
                    else
                        document.Blocks[document.Blocks.IndexOf(document.RootBlock)] = Blocks.RootBlock;
                }
                else if (addBlockReference && !EyeshotKeyedCollection<Block>.AreEqualStrings(Blocks.RootBlockName, document.Blocks.RootBlockName))
                {
                    // When the root block names differ, the root block is added as a reference at
                    // the origin with zero rotation. For example, a file root named A going into a
                    // document whose root is B adds one BlockReference to A.
                    if (ro != null)
                        document.AsEntities().Entities.Add(new devDept.Eyeshot.Entities.BlockReference(0, 0, 0, Blocks.RootBlockName, 0), ro);
                    else
                        document.AsEntities().Entities.Add(new devDept.Eyeshot.Entities.BlockReference(0, 0, 0, Blocks.RootBlockName, 0));
                }
            }
            else if (replaceRootBlock && Units != linearUnitsType.Unitless)
                document.RootBlock.Units = Units;
        }

        internal override void FillAllCollectionsDataInternal(Document a, bool b = false, RegenOptions c = null, bool d = false)
        {
            FillBlocks(a, b, c, d);
            base.FillAllCollectionsDataInternal(a, b, c, d);
        }

        public override void AddTo(DesignDocument designDoc, RegenOptions ro = null)
        {
            // A file may not supply both a root block and separate entities; this throws before
            // the document is changed.
            if (Blocks.hasRootBlock && Entities != null && Entities.Length > 0)
                throw new EyeshotException(StringResources.GetString(923216466));

            // Both flags are true, so the document's root block is replaced rather than
            // referenced.
            FillAllCollectionsDataInternal(designDoc, true, ro, true);

            ApplyChangesAfterLoad(designDoc, ro);

        }

        public void AddTo(IDesign design, bool replaceRootBlock, RegenOptions ro = null)
        {
            AddTo(design.Document, replaceRootBlock, ro);
        }

        public virtual void AddTo(DesignDocument designDoc, bool replaceRootBlock, RegenOptions ro = null)
        {
            if (Blocks.hasRootBlock && Entities != null && Entities.Length > 0)
                throw new EyeshotException(StringResources.GetString(923216466));

            FillAllCollectionsDataInternal(designDoc, replaceRootBlock, ro, true);

            ApplyChangesAfterLoad(designDoc, ro);

        }
    }
}
