/*
 * Adds line types and text styles to the material write parameters. Both start as empty
 * collections, and each constructor replaces one only when its source is non-null. So the
 * properties stay usable when an environment, document or caller has none.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using System.Diagnostics;

namespace devDept.Eyeshot.Translators
{
	public class WriteParamsWithTextStyles : WriteParamsWithMaterials
	{
        /// <summary>
        /// The base environment constructor sets entities, layers, blocks, materials and units
        /// before the two collections are copied here.
        /// </summary>
        public WriteParamsWithTextStyles(Environment env, bool selectedOnly = false) : base(env, selectedOnly)
        {
	        if (env.LineTypes != null)
		        LineTypes = env.LineTypes;

	        if (env.TextStyles != null)
				TextStyles = env.TextStyles;
		}

        /// <summary>
        /// Parameters for writing the document, with its text styles and line types.
        /// </summary>
        public WriteParamsWithTextStyles(Document document, bool selectedOnly = false, bool openBlockOnly = false) : base(document, selectedOnly, openBlockOnly)
        {
            if (document.LineTypes != null)
                LineTypes = document.LineTypes;

            if (document.TextStyles != null)
                TextStyles = document.TextStyles;
        }

        /// <summary>
        /// Units default to millimeters, and the remaining arguments pass through to the material
        /// constructor.
        /// </summary>
        public WriteParamsWithTextStyles(IList<Entity> entities = null, LayerKeyedCollection layers = null, BlockKeyedCollection blocks = null, MaterialKeyedCollection materials = null, TextStyleKeyedCollection textStyles = null, LineTypeKeyedCollection lineTypes = null, linearUnitsType units = linearUnitsType.Millimeters, bool selectedOnly = false) : base(entities,
            layers, blocks, materials, units, selectedOnly)
        {
	        if (lineTypes != null)
		        LineTypes = lineTypes;

	        if (textStyles != null)
                TextStyles = textStyles;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        LineTypeKeyedCollection __lineTypes = new LineTypeKeyedCollection();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        TextStyleKeyedCollection __textStyles = new TextStyleKeyedCollection();


        public LineTypeKeyedCollection LineTypes
        {
            get { return __lineTypes; }
            set { __lineTypes = value; }
        }

        public TextStyleKeyedCollection TextStyles
        {
            get { return __textStyles; }
            set { __textStyles = value; }
        }



    }		//Class
}		//Namespace
