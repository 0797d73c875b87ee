/*
 * Extends the material-aware export settings with line types and text styles, and each starts as
 * an empty collection. The Environment overload runs through the base chain for entities, layers,
 * blocks, materials and units. It then takes the environment's line types and text styles when
 * they are present.
 */
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators.Interop;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators {
    public class WriteParamsWithTextStyles : WriteParamsWithMaterials {

        public WriteParamsWithTextStyles(Environment env, bool selectedOnly = false)
             : base(env, selectedOnly) {

            // When the environment's collections are null, the empty defaults stay in place, so
            // both properties start out non-null.
            if (env.LineTypes != null)
                LineTypes = env.LineTypes;
            if (env.TextStyles != null)
                TextStyles = env.TextStyles;

        }

        #region Properties

        /// <summary>
        /// Contains LineType collection
        /// </summary>
        LineTypeKeyedCollection lineTypes = new LineTypeKeyedCollection();
        /// <summary>
        /// Gets or sets LineType collection
        /// </summary>
        public LineTypeKeyedCollection LineTypes { get { return lineTypes; } set { lineTypes = value; } }

        /// <summary>
        /// Contains TextStyles collection
        /// </summary>
        TextStyleKeyedCollection textStyles = new TextStyleKeyedCollection();
        /// <summary>
        /// Gets or sets TextStyles collection
        /// </summary>
        public TextStyleKeyedCollection TextStyles { get { return textStyles; } set { textStyles = value; } }

        #endregion

        public WriteParamsWithTextStyles(IList<Entity> entities = null, LayerKeyedCollection layers = null, BlockKeyedCollection blocks = null, MaterialKeyedCollection materials = null, TextStyleKeyedCollection textStyles = null, LineTypeKeyedCollection lineTypes = null, linearUnitsType units = linearUnitsType.Meters, bool selectedOnly = false)
            : base(entities, layers, blocks, materials, units, selectedOnly) {
            // Null arguments keep the empty defaults. Everything else has already gone to the base
            // constructor chain.
            if (lineTypes != null) LineTypes = lineTypes;
            if (textStyles != null) TextStyles = textStyles;
        }

    }
}
