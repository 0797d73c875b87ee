/*
 * Adds a Drawings object to the text-style write parameters. Unlike the inherited collections,
 * Drawings has no default instance and stays null unless a constructor or the setter supplies one.
 */
using devDept.Eyeshot.Control;
using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using System.Diagnostics;

namespace devDept.Eyeshot.Translators
{
	public class WriteParamsWithDrawings : WriteParamsWithTextStyles
	{
		/// <summary>
		/// Chains to the text-style environment constructor, so entities, layers, blocks,
		/// materials, units, line types and text styles all come from model.
		/// </summary>
		public WriteParamsWithDrawings(Environment model, Drawings drawings, bool selectedOnly = false) : base(model, selectedOnly)
		{
			Drawings = drawings;
		}

		/// <summary>
		/// Every other argument passes down the constructor chain; units default to millimeters.
		/// </summary>
		public WriteParamsWithDrawings(IList<Entity> entities = null, LayerKeyedCollection layers = null, BlockKeyedCollection blocks = null, MaterialKeyedCollection materials = null, TextStyleKeyedCollection textStyles = null, LineTypeKeyedCollection lineTypes = null, linearUnitsType units = linearUnitsType.Millimeters, bool selectedOnly = false, Drawings drawings = null) : base(entities,
			layers, blocks, materials, textStyles, lineTypes, units, selectedOnly)
		{
			Drawings = drawings;
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Drawings __drawings;

		public Drawings Drawings
        {
            get { return __drawings; }
            set { __drawings = value; }
        }



    }		//Class
}		//Namespace
