namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// The workspace for 2D drawings: the model is laid out on sheets, one of them shown at a
	/// time.
	/// </summary>
	public partial class Drawing : Workspace
	{
		public Drawing()
		{
			SetDocument2(new DrawingDocument());
		}

		private DrawingDocument DrawingDocument => (DrawingDocument)Document;

		/// <summary>
		/// Gets or sets the sheets of the drawing.
		/// </summary>
		public SheetKeyedCollection Sheets
		{
			get { return DrawingDocument.Sheets; }
			set { DrawingDocument.Sheets = value; }
		}

		/// <summary>
		/// Gets or sets the sheet being shown; null when there is none.
		/// </summary>
		public Sheet ActiveSheet
		{
			get { return DrawingDocument.ActiveSheet; }
			set { DrawingDocument.ActiveSheet = value; }
		}

		/// <summary>
		/// Gets or sets the index of the sheet being shown in <see cref="Sheets"/>; -1 when none
		/// is.
		/// </summary>
		public int ActiveSheetIndex
		{
			get { return ActiveSheet == null ? -1 : Sheets.IndexOf(ActiveSheet); }
			set { ActiveSheet = value < 0 ? null : Sheets[value]; }
		}

		/// <summary>
		/// Gets or sets the progress text shown while the views of the sheets are built.
		/// </summary>
		public string ViewBuilderText { get; set; } = "Building view";

		/// <summary>
		/// Gets or sets the text put after the name of the view being built in the progress text.
		/// </summary>
		public string ViewBuilderSuffix { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets the names of the layers the built vector views put their visible and hidden silhouettes, edges and wires on.
		/// </summary>
		public string SilhouettesLayerName { get; set; } = "Silhouettes";

		/// <inheritdoc cref="SilhouettesLayerName"/>
		public string EdgesLayerName { get; set; } = "Edges";

		/// <inheritdoc cref="SilhouettesLayerName"/>
		public string WiresLayerName { get; set; } = "Wires";

		/// <inheritdoc cref="SilhouettesLayerName"/>
		public string HiddenSilhouettesLayerName { get; set; } = "HiddenSilhouettes";

		/// <inheritdoc cref="SilhouettesLayerName"/>
		public string HiddenEdgesLayerName { get; set; } = "HiddenEdges";

		/// <inheritdoc cref="SilhouettesLayerName"/>
		public string HiddenWiresLayerName { get; set; } = "HiddenWires";

		/// <summary>
		/// Asks the licence manager for a licence of this workspace type under the serial number
		/// the application unlocked with; the licence runtime throws when there is none.
		/// </summary>
		private protected override void ValidateRenderState()
		{
			devDept.LicenseManager.Unlock(typeof(Drawing), null);
		}
	}
}
