/*
 * Holds options for writing a multi-file archive, built either from a model or from a clustered
 * block collection. The block-based constructor passes no entities to the base, checks the
 * collection, then takes its units from the root block. BlockName checks each non-null name
 * against the blocks held in the base's data, so those blocks must be in place before it is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;

namespace devDept.Eyeshot.Translators
{
    /// <summary>Parameters for writing a multi-file archive.</summary>
    public class WriteMultiFileParams : WriteFileParams
    {
        public WriteMultiFileParams(Model model, contentType contentType = contentType.GeometryAndTessellation, serializationType serializationType = serializationType.Binary, bool selectedOnly = false, bool saveThumbnail = true) : base(model, contentType, serializationType, selectedOnly, saveThumbnail) { }

        public WriteMultiFileParams(BlockKeyedCollection blocks, LayerKeyedCollection layers = null, MaterialKeyedCollection materials = null, TextStyleKeyedCollection textStyles = null, LineTypeKeyedCollection lineTypes = null, HatchPatternKeyedCollection hatchPatterns = null, contentType contentType = contentType.GeometryAndTessellation, serializationType serializationType = serializationType.Binary)
            : base((IList<Entity>)null, layers, blocks, materials, textStyles, lineTypes, contentType, serializationType, linearUnitsType.Meters, false, (Drawings)null, hatchPatterns)
        {
            if (blocks == null) throw new EyeshotException("Blocks cannot be null on WriteMultiFileParams construction.");
            // Both conditions must hold: an unclustered collection throws even if it contains the
            // root block.
            if (!blocks.Clustered || !blocks.Contains(blocks.RootBlockName))
                throw new EyeshotException("Block keyed collection must be clustered and contain 'RootBlockName' block.");

            // This replaces the Meters passed to the base, and runs only once the checks have
            // passed.
            Units = blocks.RootBlock.Units;
        }

        private bool updateThumbnails;
        /// <summary>Gets or sets whether thumbnails are updated.</summary>
        public bool UpdateThumbnails { get { return updateThumbnails; } set { updateThumbnails = value; } }

        /// <summary>
        /// Parallel work is on by default, while thumbnail updates start off.
        /// </summary>
        private bool parallel = true;
        /// <summary>Gets or sets whether the work runs in parallel.</summary>
        public bool Parallel
        {
            get { return parallel; }
            set { parallel = value; }
        }

        private string blockName;
        /// <summary>Name of the block to serialize.</summary>
        public string BlockName
        {
            get { return blockName; }
            set
            {
                // Null clears the name without any lookup.
                if (value != null)
                {
                    // The lookup uses the blocks given at construction, so a name from any other
                    // collection throws.
                    if (!data.Blocks.Contains(value))
                        throw new EyeshotException("Block name " + value + " not found.");
                }

                blockName = value;
            }
        }
    }
}
