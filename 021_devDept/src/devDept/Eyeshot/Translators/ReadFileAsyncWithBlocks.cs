/*
 * Reader base that keeps the blocks parsed from a file and merges them into an Environment before
 * the base reader adds its entities. Every AddToScene and AddToSceneAsSingleObject override first
 * calls FillBlocks and then defers to ReadFileAsync. The AddToScene overloads ask FillBlocks to
 * replace the environment's root block; the single-object overloads leave it in place. When a
 * RegenOptions is passed and the environment is busy, async regeneration is switched off before
 * the base call. Blocks and Units are read by FillBlocks and set by derived readers through their
 * protected setters.
 */
using System;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Graphics;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// ReadFileAsync supporting Blocks.
    /// </summary>
    public abstract class ReadFileAsyncWithBlocks : ReadFileAsync
    {
        /// <summary>
        /// Holds every block read from the file, including the root block whose entities form the
        /// model itself; both constructors create it empty.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BlockKeyedCollection blocks;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private linearUnitsType units;
        /// <summary>
        /// Text that can be shown while blocks are parsed; it starts from a resource lookup and
        /// callers may overwrite it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string parsingBlocksText = StringResolver.Lookup(965896640);

        public ReadFileAsyncWithBlocks(Stream stream) : base(stream)
        {
            // Block names are compared ignoring case under the current culture, so two blocks
            // named "Frame" and "FRAME" share one key.
            Blocks = new BlockKeyedCollection(StringComparer.CurrentCultureIgnoreCase);
        }

        protected ReadFileAsyncWithBlocks(string fileName) : base(fileName)
        {
            Blocks = new BlockKeyedCollection(StringComparer.CurrentCultureIgnoreCase);
        }

        public BlockKeyedCollection Blocks
        {
            get { return blocks; }
            protected set { blocks = value; }
        }

        public string ParsingBlocksText
        {
            get { return parsingBlocksText; }
            set { parsingBlocksText = value; }
        }

        public linearUnitsType Units
        {
            get { return units; }
            protected set { units = value; }
        }

        /// <summary>
        /// When the file has a root block, only the entities in that root block are turned about
        /// the X axis; definitions in the other blocks stay unrotated. Without a root block, the
        /// base reader rotates its own entity list instead.
        /// </summary>
        public override void RotateEverythingAroundX(double angleInRadians = Math.PI / 2)
        {
            if (Blocks.HasRootBlock())
            {
                foreach (Entity entity in Blocks.RootBlock.Entities)
                {
                    entity.Rotate(angleInRadians, Vector3D.AxisX);
                }
            }
            else
            {
                base.RotateEverythingAroundX(angleInRadians);
            }
        }

        /// <summary>
        /// Copies the file's blocks into the environment and then either swaps in the file's root
        /// block or places a reference to it. Blocks whose names already exist in the environment
        /// are skipped, so the environment's existing definitions win.
        /// </summary>
        public void FillBlocks(Environment environment, bool replaceRootBlock = false, RegenOptions ro = null)
        {
            // Adds are made while the collection is offline, and it is brought back online only
            // once the whole batch is in.
            environment.Blocks.TakeOffline();

            foreach (Block block in Blocks)
            {
                // The file's root block is skipped here only when it is about to replace the
                // environment's root. For example, with root name "Model" and replaceRootBlock
                // true, "Model" is not added, while "Bolt" is added if the environment has no
                // "Bolt".
                if (!(block.Name.Equals(Blocks.RootBlockName) & replaceRootBlock) && !environment.Blocks.Contains(block.Name))
                    environment.Blocks.Add(block);
            }

            environment.Blocks.BringOnline(false);

            if (Blocks.HasRootBlock())
            {
                // Replacing puts the file's root block at the same index the environment's root
                // block held. With RegenOptions given, the Replace call receives them; otherwise
                // the indexer assignment is used.
                if (replaceRootBlock)
                {
                    if (ro != null)
                    {
                        environment.Blocks.Replace(environment.Blocks.IndexOf(environment.RootBlock), Blocks.RootBlock, ro);
                        return;
                    }

                    environment.Blocks[environment.Blocks.IndexOf(environment.RootBlock)] = Blocks.RootBlock;
                    return;
                }

                // When not replacing and the root names differ, the file's root block was added
                // above under its own name. It is then made visible through one BlockReference at
                // the origin, with rotation 0, placed in the current block. When the names match,
                // no reference is added.
                if (!EyeshotKeyedCollection<Block>.AreEqualStrings(Blocks.RootBlockName, environment.Blocks.RootBlockName))
                {
                    if (ro != null)
                    {
                        environment.CurrentBlock.Entities.Add((Entity)new BlockReference(0, 0, 0, Blocks.RootBlockName, 0), ro);
                        return;
                    }

                    environment.CurrentBlock.Entities.Add(new BlockReference(0, 0, 0, Blocks.RootBlockName, 0));
                }
            }
            else if (replaceRootBlock && Units != linearUnitsType.Unitless)
            {
                environment.RootBlock.Units = Units;
            }
        }

        public override void AddToScene(Environment environment, RegenOptions ro = null, bool removeJittering = false, string blockName = null)
        {
            // This overload always replaces the environment's root block with the file's root
            // block.
            FillBlocks(environment, true, ro);

            // Async regeneration is turned off on the caller's RegenOptions object itself when the
            // environment is already busy. As a result, the base call regenerates synchronously.
            if (ro != null && ro.Async && environment.IsBusy)
                ro.Async = false;

            base.AddToScene(environment, ro, removeJittering, blockName);
        }

        /// <summary>
        /// Same as the overload above, except the caller chooses whether the root block is
        /// replaced. The base call passes removeJittering false and no block name.
        /// </summary>
        public virtual void AddToScene(Environment environment, bool replaceRootBlock, RegenOptions ro = null)
        {
            FillBlocks(environment, replaceRootBlock, ro);

            if (ro != null && ro.Async && environment.IsBusy)
                ro.Async = false;

            base.AddToScene(environment, ro, false, null);
        }

        /// <summary>
        /// Single-object imports keep the environment's root block and pass no RegenOptions to
        /// FillBlocks.
        /// </summary>
        public override void AddToSceneAsSingleObject(Environment environment, string blockName, int layerIndex)
        {
            FillBlocks(environment, false, null);
            base.AddToSceneAsSingleObject(environment, blockName, layerIndex);
        }

        public override void AddToSceneAsSingleObject(Environment environment, string blockName, int layerIndex, Color color)
        {
            FillBlocks(environment, false, null);
            base.AddToSceneAsSingleObject(environment, blockName, layerIndex, color);
        }

        public override void AddToSceneAsSingleObject(Environment environment, string blockName, string layerName)
        {
            FillBlocks(environment, false, null);
            base.AddToSceneAsSingleObject(environment, blockName, layerName);
        }

        public override void AddToSceneAsSingleObject(Environment environment, string blockName, string layerName, Color color)
        {
            FillBlocks(environment, false, null);
            base.AddToSceneAsSingleObject(environment, blockName, layerName, color);
        }

        public override void AddToSceneAsSingleObject(Environment environment, string blockName, Color color)
        {
            FillBlocks(environment, false, null);
            base.AddToSceneAsSingleObject(environment, blockName, color);
        }

        /// <summary>
        /// The layer and color overloads of AddToScene replace the root block just as the
        /// RegenOptions overload does.
        /// </summary>
        public override void AddToScene(Environment environment, int layerIndex)
        {
            FillBlocks(environment, true, null);
            base.AddToScene(environment, layerIndex);
        }

        public override void AddToScene(Environment environment, int layerIndex, Color color)
        {
            FillBlocks(environment, true, null);
            base.AddToScene(environment, layerIndex, color);
        }

        public override void AddToScene(Environment environment, string layerName)
        {
            FillBlocks(environment, true, null);
            base.AddToScene(environment, layerName);
        }

        public override void AddToScene(Environment environment, string layerName, Color color)
        {
            FillBlocks(environment, true, null);
            base.AddToScene(environment, layerName, color);
        }

        public override void AddToScene(Environment environment, Color color)
        {
            FillBlocks(environment, true, null);
            base.AddToScene(environment, color);
        }
    }
}
