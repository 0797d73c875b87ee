namespace devDept.Eyeshot {
    [System.Serializable]
    public class BlockKeyedCollection : BlockKeyedCollection<Block> {
        public BlockKeyedCollection() {
        }

        public BlockKeyedCollection(System.Collections.Generic.IEnumerable<Block> collection) : base(collection) {
        }

        internal BlockKeyedCollection(System.Collections.Generic.IEnumerable<Block> a, System.StringComparer b) : base(a, b) {
        }

        internal BlockKeyedCollection(System.StringComparer a) : base(a) {
        }

        // Summary:
        //     Throws when blockName is taken by one of the blocks the workspace keeps beside its
        //     document (its own block store and its extra blocks), whose names share the
        //     document's namespace.
        internal static void CheckBlockName(string blockName, devDept.Eyeshot.Control.Workspace workspace)
        {
            BlockKeyedCollection store = workspace.GetBlockCollection();
            if (store != null && store.Contains(blockName))
                throw new EyeshotException("The block name \"" + blockName + "\" cannot be added because the block names and layer names must be unique.");

            if (workspace.ExtraBlocks != null && workspace.ExtraBlocks.Contains(blockName))
                throw new EyeshotException("The block name \"" + blockName + "\" cannot be added because the block names and textstyle names must be unique.");
        }

        // Summary:
        //     Set while a reader moves many blocks in at once (TakeOffline .. BringOnline); a
        //     reader that finds it set leaves bringing the collection back to the one that set it.
        internal bool isOffline;

        // Summary:
        //     Whether block is the root block, the one that holds the document's top-level
        //     entities: a writer composes it from the top-level entities it exports (already
        //     filtered) rather than from the block's own list.
        internal bool IsVisibleAdded(Block block)
        {
            return HasRootBlock() && AreEqualStrings(block.Name, RootBlockName);
        }

        internal void TakeOffline()
        {
            isOffline = true;
        }

        // Summary:
        //     Ends a bulk load; with regen set, the entities of every block are regenerated now.
        internal void BringOnline(bool regen)
        {
            isOffline = false;
            if (regen)
                foreach (Block block in this.Items)
                    block.Entities.Regen();
        }

        // Summary:
        //     Puts block at index, its entities regenerated at once.
        internal void Replace(int index, Block block, RegenOptions ro)
        {
            this[index] = block;
            block.Entities.Regen();
        }

        // Summary:
        //     Removes all blocks and resets the root block name used for assembling.
        public override sealed void Clear()
        {
            ClearCollection(this.Environment != null);
        }

        // Summary:
        //     Removes all blocks and resets the root block name used for assembling. Add a
        //     root block if indicated.
        // 
        // Parameters:
        //   addRootBlock:
        //     Indicates if a root block should be added or not.
        public void Clear(bool addRootBlock)
        {
            // Once an environment is attached, a root block is always re-added, even when
            // addRootBlock is false.
            ClearCollection(this.Environment != null | addRootBlock);
        }

        internal void ClearCollection(bool a)
        {
            // Removes all blocks and resets the root block name used for assembling. Add a
            // root block if indicated.
            base.Clear();
            // The root name is reset before any root block is re-added, so a cleared collection
            // never keeps the old name.
            SetRootBlockName(string.Empty);
            if (a)
            {
                AddRootBlock();
                Environment?.ResetToRootBlock();
            }
        }

        internal override void AssignEnvironment(Environment a)
        {
            if (a == null)
            {
                // On detach, each block is disposed and its shapes lose the environment before the
                // collection itself does.
                foreach (Block item in this.Items)
                {
                    item.Dispose();
                    item.Entities.AssignEnvironment(a);
                }
                base.AssignEnvironment(a);
            }
            else
            {
                // With no blocks yet, attaching creates the root block; a non-empty collection
                // must already hold a defined root block, otherwise an exception is thrown.
                if (this.Count == 0)
                    AddRootBlock();
                else if (!HasRootBlockName() || !Contains(RootBlockName)) // RootBlockName is not defined or is not added to the collection
                    throw new EyeshotException(StringTable.plg(-909061157));

                base.AssignEnvironment(a);
                foreach (Block item in this.Items)
                    item.Entities.AssignEnvironment(a);

                Environment.ResetToRootBlock();
            }
        }

        /// <summary>
        /// Gets the root block, the one holding the entities of the model.
        /// </summary>
        internal Block GetInnerRootBlock()
        {
            return RootBlock;
        }

        internal void AddRootBlock()
        {
            Block root = new Block(Block.DefaultRootBlockName);
            this.Add(root);
            // The root name is set only after the block is in the collection, so the name always
            // refers to a contained block.
            SetRootBlockName(Block.DefaultRootBlockName);
        }

        /// <summary>
        /// Frees the graphics resources of the entities of the blocks; the root block keeps its
        /// own unless <paramref name="freeAll"/> is set.
        /// </summary>
        internal void FreeGraphicsResources(bool freeAll)
        {
            Block root = RootBlock;
            foreach (Block block in this)
            {
                if (freeAll || block != root)
                    block.Dispose();
            }
        }

        /// <summary>
        /// Releases the drawing resources of the entities of every block.
        /// </summary>
        internal void FinalizeSymbolResources()
        {
            FreeGraphicsResources(true);
        }
    }
}
