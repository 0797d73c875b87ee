using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;

namespace devDept.Eyeshot.Translators
{
	/// <summary>Entity collection container used by translators.</summary>
    public class WriteParams
	{
        /// <summary>List of entities.</summary>
        public IList<Entity> Entities { get; set; } = new List<Entity>();

        /// <summary>Collection of blocks.</summary>
        public BlockKeyedCollection Blocks { get; set; } = new BlockKeyedCollection();

        /// <summary>Collection of layers.</summary>
        public LayerKeyedCollection Layers { get; set; } = new LayerKeyedCollection();

        /// <summary>Specifies whether to ignore the to ignore the current selection and export all entities to be exported are selected.</summary>
        public bool SelectedOnly { get; set; }

        /// <summary>Initializes instance of WriteParams class.</summary>
        public WriteParams(Environment environment, bool selectedOnly = false) : this(null, environment.Layers, environment.Blocks, selectedOnly)
        {
        }

        /// <summary>Initializes instance of WriteParams class.</summary>
        public WriteParams(IList<Entity> entities = null, LayerKeyedCollection layers = null, BlockKeyedCollection blocks = null, bool selectedOnly = false)
        {
            if(entities != null) Entities = entities;

            if(blocks != null) Blocks = blocks;

            if(layers != null) Layers = layers;

            SelectedOnly = selectedOnly;
        }
    }
}
