using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Parameters for writing a design document together with the drawing document made from it,
	/// and the hatch patterns they use.
	/// </summary>
	public class WriteParamsWithDrawing : WriteParamsWithTextStyles
	{
		/// <summary>
		/// Parameters for writing the design document (its entities, or with openBlockOnly those of
		/// the block its workspace has open) and the drawing document.
		/// </summary>
		public WriteParamsWithDrawing(DesignDocument designDocument, DrawingDocument drawing, bool selectedOnly = false, bool openBlockOnly = false)
			: base(designDocument, selectedOnly, openBlockOnly)
		{
			Drawing = drawing;
			HatchPatterns = designDocument.HatchPatterns;
		}

		/// <summary>
		/// Parameters for writing the given collections and drawing document.
		/// </summary>
		public WriteParamsWithDrawing(IList<Entity> entities = null, LayerKeyedCollection layers = null, BlockKeyedCollection blocks = null, MaterialKeyedCollection materials = null, TextStyleKeyedCollection textStyles = null, LineTypeKeyedCollection lineTypes = null, linearUnitsType units = linearUnitsType.Millimeters, bool selectedOnly = false, DrawingDocument drawing = null, HatchPatternKeyedCollection hatchPatterns = null)
			: base(entities, layers, blocks, materials, textStyles, lineTypes, units, selectedOnly)
		{
			Drawing = drawing;
			if (hatchPatterns != null)
				HatchPatterns = hatchPatterns;
		}

		/// <summary>
		/// The drawing document written with the design; null when there is none.
		/// </summary>
		public DrawingDocument Drawing { get; set; }

		/// <summary>
		/// The hatch patterns written.
		/// </summary>
		public HatchPatternKeyedCollection HatchPatterns { get; set; } = new HatchPatternKeyedCollection();
	}
}
