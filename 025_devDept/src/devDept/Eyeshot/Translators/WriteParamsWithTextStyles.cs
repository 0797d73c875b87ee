using System.Collections.Generic;

namespace devDept.Eyeshot.Translators {
	/// <summary>
	/// Parameters for writing with support for materials and text styles.
	/// </summary>
	public class WriteParamsWithTextStyles : WriteParamsWithMaterials {
		#region WriteParams

		/// <summary>
		/// Parameters for writing operations on documents with a Workspace.
		/// </summary>
		/// <param name="workspace">Workspace to be written.</param>
		/// <param name="selectedOnly">If true, writes only selected entities.</param>
		/// <param name="openBlockOnly">If true, writes only the open block entities instead of the document main entities.</param>
		public WriteParamsWithTextStyles(IWorkspace workspace, bool selectedOnly = false, bool openBlockOnly = false) : this(workspace.Document, selectedOnly, openBlockOnly) { }

		/// <summary>
		/// Parameters for writing operations on documents.
		/// </summary>
		/// <param name="document">Document to be written.</param>
		/// <param name="selectedOnly">If true, writes only selected entities.</param>
		/// <param name="openBlockOnly">If true, writes only the open block entities instead of the document main entities.</param>
		public WriteParamsWithTextStyles(Document document, bool selectedOnly = false, bool openBlockOnly = false) : base(document, selectedOnly, openBlockOnly) {

			if (document.LineTypes != null)
				LineTypes = document.LineTypes;

			if (document.HatchPatterns != null)
				HatchPatterns = document.HatchPatterns;

			if (document.TextStyles != null)
				TextStyles = document.TextStyles;
		}

		/// <summary>
		/// Parameters for writing operations on entities, layers and blocks.
		/// </summary>
		/// <param name="entities">Entities to be written.</param>
		/// <param name="layers">Layers to be written.</param>
		/// <param name="blocks">Blocks to be written.</param>
		/// <param name="materials">[Optional] Materials to be written.</param>
		/// <param name="textStyles">[Optional] Text styles to be written.</param>
		/// <param name="lineTypes">[Optional] LineTypes to be written.</param>
		/// <param name="units">[Optional] Units of the entities being written.</param>
		/// <param name="selectedOnly">If true, writes only selected entities.</param>
		/// <param name="hatchPatterns">[Optional] Hatch patterns to be written.</param>
		public WriteParamsWithTextStyles(IList<devDept.Eyeshot.Entities.Entity> entities = null, LayerKeyedCollection layers = null, BlockKeyedCollection blocks = null, MaterialKeyedCollection materials = null, TextStyleKeyedCollection textStyles = null, LineTypeKeyedCollection lineTypes = null, Geometry.linearUnitsType units = Geometry.linearUnitsType.Meters, bool selectedOnly = false, HatchPatternKeyedCollection hatchPatterns = null) : base(entities, layers, blocks, materials, units, selectedOnly) {
			if (lineTypes != null)
				LineTypes = lineTypes;

			if (hatchPatterns != null)
				HatchPatterns = hatchPatterns;

			if (textStyles != null)
				TextStyles = textStyles;
		}

		#endregion

		#region Line Types

		LineTypeKeyedCollection lineTypes = new LineTypeKeyedCollection();

		/// <summary>
		/// Gets or sets a collection of line types.
		/// </summary>
		public LineTypeKeyedCollection LineTypes {
			get { return lineTypes; }
			set { lineTypes = value; }
		}

		#endregion

		#region Hatch Patterns

		HatchPatternKeyedCollection hatchPatterns = new HatchPatternKeyedCollection();

		/// <summary>
		/// Gets or sets a collection of hatch patterns.
		/// </summary>
		public HatchPatternKeyedCollection HatchPatterns {
			get { return hatchPatterns; }
			set { hatchPatterns = value; }
		}

		#endregion


		#region Text Styles

		TextStyleKeyedCollection textStyles = new TextStyleKeyedCollection();

		/// <summary>
		/// Gets or sets a collection of text styles.
		/// </summary>
		public TextStyleKeyedCollection TextStyles {
			get { return textStyles; }
			set { textStyles = value; }
		}

		#endregion


	}


}
