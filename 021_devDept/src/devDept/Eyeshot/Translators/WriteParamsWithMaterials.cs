/*
 * Extends the unit-aware write parameters with a material collection, which starts empty and is
 * replaced only by a non-null source.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using System.Diagnostics;

namespace devDept.Eyeshot.Translators
{
	public class WriteParamsWithMaterials : WriteParamsWithUnits
	{
        /// <summary>
        /// Chains to the list constructor, so units come from the current block's Units, not from
        /// GetLinearUnits as in the base environment constructor.
        /// </summary>
        public WriteParamsWithMaterials(Environment env, bool selectedOnly = false) : this(entities: env.Entities, layers: env.Layers, blocks: env.Blocks, materials: env.Materials, units: env.CurrentBlock.Units, selectedOnly: selectedOnly)
        { }

        /// <summary>
        /// Only a DesignDocument supplies materials; for any other document the collection stays
        /// empty.
        /// </summary>
        public WriteParamsWithMaterials(Document document, bool selectedOnly = false, bool openBlockOnly = false) : base(document, selectedOnly, openBlockOnly)
        {
            if (document is DesignDocument designDocument)
                Materials = designDocument.Materials;
        }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        MaterialKeyedCollection __materials = new MaterialKeyedCollection();

		/// <summary>
		/// A null materials argument keeps the empty default.
		/// </summary>
		public WriteParamsWithMaterials(IList<Entity> entities = null, LayerKeyedCollection layers = null, BlockKeyedCollection blocks = null, MaterialKeyedCollection materials = null, linearUnitsType units = linearUnitsType.Millimeters, bool selectedOnly = false) : base(entities, layers, blocks, units, selectedOnly)
		{
            if (materials != null)
                Materials = materials;
        }

        public MaterialKeyedCollection Materials
        {
            get { return __materials; }
            set { __materials = value; }
        }


    }		//Class
}		//Namespace
