using devDept.Eyeshot.Control;
using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Parameters used in the Eyeshot.Translators.WriteDatabase.DoWrite method.
	/// </summary>
	public class WriteDatabaseParams : WriteParamsWithDrawings
	{
		/// <summary>
		/// Constructs writing parameters for the database format.
		/// </summary>
		public WriteDatabaseParams(Environment model, Drawings drawings, bool selectedOnly = false)
			: base(model, drawings, selectedOnly)
		{
			// The model's attribute visibility mode is the starting value. Setting the property
			// afterwards overrides it.
			AttributeReferenceVisibilityMode = model.AttributeReferenceVisibilityMode;
		}

		/// <summary>
		/// Constructs writing parameters for the database format.
		/// </summary>
		public WriteDatabaseParams(Drawings drawings, bool selectedOnly = false)
			: base(drawings, null, selectedOnly)
		{
			// The drawings object must be an Environment, because it is cast to one to read its
			// visibility mode.
			AttributeReferenceVisibilityMode = ((Environment)drawings).AttributeReferenceVisibilityMode;
		}

		/// <summary>
		/// Constructs writing parameters for the database format.
		/// </summary>
		public WriteDatabaseParams(IList<Entity> entities = null, LayerKeyedCollection layers = null, BlockKeyedCollection blocks = null, MaterialKeyedCollection materials = null, TextStyleKeyedCollection textStyles = null, LineTypeKeyedCollection lineTypes = null, linearUnitsType units = linearUnitsType.Meters, bool selectedOnly = false, Drawings drawings = null)
			: base(entities, layers, blocks, materials, textStyles, lineTypes, units, selectedOnly, drawings)
		{
		}

		private bool purge;
		/// <summary>
		/// If true purge layers and blocks that are not used. Default is false.
		/// </summary>
		public bool Purge
		{
			get { return purge; }
			set { purge = value; }
		}

		private attributeReferenceVisibilityType attributeReferenceVisibilityMode;
		/// <summary>
		/// Visibility of graphical representation of Attributes and AttributeDeinitions in the drawing.
		/// </summary>
		public attributeReferenceVisibilityType AttributeReferenceVisibilityMode
		{
			get
			{
				return attributeReferenceVisibilityMode;
			}
			set
			{
				attributeReferenceVisibilityMode = value;
			}
		}

		/// <summary>
		/// Defaults to Inch. Under the unit summary below, a stored weight of 25 in Inch units
		/// means 0.25 inch.
		/// </summary>
		private lineWeightUnitsType lineWeightUnits = lineWeightUnitsType.Inches;
		/// <summary>
		/// MilliInches is 0.0254 mm  Inch is 0.01 Inch
		/// </summary>
		public lineWeightUnitsType LineWeightUnits
		{
			get { return lineWeightUnits; }
			set { lineWeightUnits = value; }
		}

		/// <summary>
		/// Null unless set by the caller.
		/// </summary>
		private Viewport viewport;
		/// <summary>
		/// Gets or sets the viewport to use for the setting of the active viewport of the model.
		/// </summary>
		public Viewport Viewport
		{
			get { return viewport; }
			set { viewport = value; }
		}
	}
}
