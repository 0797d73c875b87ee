namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// The dimension style values a dimension keeps, as the DWG/DXF translators read and write
	/// them.
	/// </summary>
	public abstract partial class Dimension
	{
		/// <summary>Number of decimal places of the value.</summary>
		public int Precision { get; set; } = 2;

		/// <summary>Scale factor of the measured lengths.</summary>
		public double LinearScale { get; set; } = 1;

		/// <summary>Gap between the measured point and the start of an extension line.</summary>
		public double ExtLineOffset { get; set; }

		/// <summary>Length the extension lines run past the dimension line.</summary>
		public double ExtLineExt { get; set; }

		/// <summary>Whether the first extension line is drawn.</summary>
		public bool ShowExtLine1 { get; set; } = true;

		/// <summary>Whether the second extension line is drawn.</summary>
		public bool ShowExtLine2 { get; set; } = true;

		/// <summary>The arrowhead at the first end of the dimension line.</summary>
		public arrowheadType LeftArrowhead { get; set; }

		/// <summary>The arrowhead at the second end of the dimension line.</summary>
		public arrowheadType RightArrowhead { get; set; }

		/// <summary>The arrowhead of a dimension drawn with one (a radius).</summary>
		public arrowheadType Arrowhead { get; set; }

		/// <summary>Whether the center mark of a radius or diameter is drawn.</summary>
		public bool ShowCenterMark { get; set; }

		/// <summary>Size of the center mark.</summary>
		public double CenterMarkSize { get; set; }

		/// <summary>Whether the leader of a radius stops at the text.</summary>
		public bool TrimLeader { get; set; }

		/// <summary>Text written before the measured value.</summary>
		public string TextPrefix { get; set; }

		/// <summary>Text written after the measured value.</summary>
		public string TextSuffix { get; set; }

		private void CopyStyle(Dimension another)
		{
			TextPrefix = another.TextPrefix;
			TextSuffix = another.TextSuffix;
			Precision = another.Precision;
			LinearScale = another.LinearScale;
			ExtLineOffset = another.ExtLineOffset;
			ExtLineExt = another.ExtLineExt;
			ShowExtLine1 = another.ShowExtLine1;
			ShowExtLine2 = another.ShowExtLine2;
			LeftArrowhead = another.LeftArrowhead;
			RightArrowhead = another.RightArrowhead;
			Arrowhead = another.Arrowhead;
			ShowCenterMark = another.ShowCenterMark;
			CenterMarkSize = another.CenterMarkSize;
			TrimLeader = another.TrimLeader;
		}
	}
}
