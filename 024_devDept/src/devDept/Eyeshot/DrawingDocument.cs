namespace devDept.Eyeshot
{
	/// <summary>
	/// The document of a drawing: besides the blocks, the sheets the drawing is laid out on and
	/// the one being shown.
	/// </summary>
	public class DrawingDocument : Document
	{
		private SheetKeyedCollection sheets;

		public DrawingDocument()
		{
			Sheets = new SheetKeyedCollection();
		}

		/// <summary>
		/// Gets or sets the sheets.
		/// </summary>
		public SheetKeyedCollection Sheets
		{
			get { return sheets; }
			set
			{
				sheets?.SetDocument(null);
				sheets = value;
				sheets?.SetDocument(this);
			}
		}

		/// <summary>
		/// Gets or sets the sheet being shown; null when there is none.
		/// </summary>
		public Sheet ActiveSheet { get; set; }
	}
}
