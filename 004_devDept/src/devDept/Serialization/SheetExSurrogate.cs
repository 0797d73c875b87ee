using devDept.Eyeshot;
using devDept.Eyeshot.Translators;

namespace devDept.Serialization
{
	/// <summary>
	/// Surrogate of the sheets the DWG/DXF reader makes, read back as a <see cref="SheetEx"/> so the
	/// type and its plot settings are kept.
	/// </summary>
	public class SheetExSurrogate : SheetSurrogate
	{
		public SheetExSurrogate(Sheet sheet) : base(sheet)
		{
		}

		public global::Teigha.TD.OdDbPlotSettings.PlotRotation PlotRotation { get; set; }

		public string PlotStyleName { get; set; }

		protected override Block ConvertToObject()
		{
			SheetEx sheet = new SheetEx(Units, Width, Height, Name, PlotRotation, PlotStyleName);
			CopyDataTo(sheet);
			return sheet;
		}

		protected override void CopyDataFromObject(Block block)
		{
			base.CopyDataFromObject(block);
			SheetEx sheet = block as SheetEx;
			if (sheet != null)
			{
				PlotRotation = sheet.GetPlotRotation();
				PlotStyleName = sheet.GetPlotStyleName();
			}
		}
	}
}
