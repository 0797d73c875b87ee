using System;
using System.Collections.Generic;

namespace devDept.Eyeshot.Translators {
	/// <summary>
	/// Parameters for writing with units.
	/// </summary>
	public class WriteParamsWithUnits : WriteParams {

		#region WriteParams

		/// <summary>
		/// Parameters for writing with units.
		/// </summary>
		/// <param name="workspace">Workspace to be written.</param>
		/// <param name="selectedOnly">If true, writes only selected entities.</param>
		/// <param name="openBlockOnly">If true, writes only the open block entities instead of the document main entities.</param>
		public WriteParamsWithUnits(IWorkspace workspace, bool selectedOnly = false, bool openBlockOnly = false) : this(workspace.Document, selectedOnly, openBlockOnly) { }

		/// <summary>
		/// Parameters for writing with units.
		/// </summary>
		/// <param name="environment">Environment to be written.</param>
		/// <param name="selectedOnly">If true, writes only selected entities.</param>
		public WriteParamsWithUnits(Environment environment, bool selectedOnly = false) : base(environment, selectedOnly) {
			Units = environment.GetLinearUnits();
		}

		/// <summary>
		/// Parameters for writing with units.
		/// </summary>
		/// <param name="document">Document to be written.</param>
		/// <param name="selectedOnly">If true, writes only selected entities.</param>
		/// <param name="openBlockOnly">If true, writes only the open block entities instead of the document main entities.</param>
		public WriteParamsWithUnits(Document document, bool selectedOnly = false, bool openBlockOnly = false) : base(document, selectedOnly, openBlockOnly) {
			Units = document.Units;
		}

		/// <summary>
		/// Parameters for writing with units.
		/// </summary>
		/// <param name="entities">Entities to be written.</param>
		/// <param name="layers">Layers to be written.</param>
		/// <param name="blocks">Blocks to be written.</param>
		/// <param name="units">[Optional] Units of the entities being written.</param>
		/// <param name="selectedOnly">If true, writes only selected entities.</param>
		public WriteParamsWithUnits(IList<devDept.Eyeshot.Entities.Entity> entities = null, LayerKeyedCollection layers = null, BlockKeyedCollection blocks = null, Geometry.linearUnitsType units = Geometry.linearUnitsType.Meters, bool selectedOnly = false) : base(entities, layers, blocks, selectedOnly) {
			Units = units;
		}

		#endregion

		#region Units

		Geometry.linearUnitsType units;

		/// <summary>
		/// Gets or sets a the units.
		/// </summary>
		public Geometry.linearUnitsType Units {
			get { return units; }
			set { units = value; }
		}

		#endregion

		#region Author

		string author = String.Empty;

		/// <summary>
		/// Gets or sets the author.
		/// </summary>
		public string Author {
			get { return author; }
			set { author = value; }
		}

		#endregion

		#region Organization

		string organization = String.Empty;

		/// <summary>
		/// Gets or sets the organization.
		/// </summary>
		public string Organization {
			get { return organization; }
			set { organization = value; }
		}

		#endregion

		#region OriginatingSystem

		string originatingSystem = String.Empty;

		/// <summary>
		/// Gets or sets the originating system.
		/// </summary>
		public string OriginatingSystem {
			get { return originatingSystem; }
			set { originatingSystem = value; }
		}

		#endregion

	}
}
