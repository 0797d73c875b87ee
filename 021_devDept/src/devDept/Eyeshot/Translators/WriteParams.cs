/*
 * Holds the inputs shared by the file writers: the entities to export, their layers and blocks,
 * and whether only selected entities count. Each collection starts as an empty instance. The
 * list-based constructor, which the environment and document constructors chain to, replaces a
 * default only when given a non-null argument. So the properties are null only if a caller assigns
 * null through a setter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
    public class WriteParams
    {
        /// <summary>
        /// Chains with named arguments so each environment collection lands in the matching
        /// parameter.
        /// </summary>
        public WriteParams(Environment environment, bool selectedOnly = false) : this(entities: environment.Entities, layers: environment.Layers, blocks: environment.Blocks, selectedOnly: selectedOnly)
        {
            
        }

        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IList<Entity> __entities = new List<Entity>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BlockKeyedCollection __blocks = new BlockKeyedCollection();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool __selectedOnly;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LayerKeyedCollection __layers = new LayerKeyedCollection();

        /// <summary>
        /// Parameters for writing the document's entities or, with openBlockOnly, those of the
        /// block its workspace has open (the root block's when none is open or there is no
        /// workspace).
        /// </summary>
        public WriteParams(Document document, bool selectedOnly = false, bool openBlockOnly = false)
            : this(openBlockOnly ? OpenBlockEntities(document) : document.Entities, document.Layers, document.Blocks, selectedOnly)
        {
        }

        /// <summary>
        /// Falls back to the document's own entities when there is no workspace or no block
        /// reference is open. Otherwise it returns the entities of the block named by the open
        /// reference, looked up in the document's blocks.
        /// </summary>
        private static IList<Entity> OpenBlockEntities(Document document)
        {
            BlockReference current = document.workspace == null ? null : document.workspace.CurrentBlockReference;
            return current == null ? document.Entities : document.Blocks[current.BlockName].Entities;
        }

        /// <summary>
        /// Null arguments leave the empty defaults in place, so new WriteParams() exports nothing
        /// but still yields non-null collections.
        /// </summary>
        public WriteParams(IList<Entity> entities = null, LayerKeyedCollection layers = null, BlockKeyedCollection blocks = null,
            bool selectedOnly = false)
        {
	        if (entities != null)
                Entities = entities;
            
            if (blocks != null)
                Blocks = blocks;
	        
            if (layers != null)
                Layers = layers;

            SelectedOnly = selectedOnly;
        }

        public IList<Entity> Entities
        {
            set => __entities = value;
            get => __entities;
        }

        public BlockKeyedCollection Blocks
        {
            set => __blocks = value;
            get => __blocks;
        }

        public LayerKeyedCollection Layers
        {
            set => __layers = value;
            get => __layers;
        }

        public bool SelectedOnly
        {
	        set => __selectedOnly = value;
            get => __selectedOnly;
        }
    }
}
