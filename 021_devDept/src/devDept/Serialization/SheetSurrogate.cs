using devDept.Eyeshot;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="Sheet"/>: the block's data with the paper size and angle
	/// projection.
	/// </summary>
	public class SheetSurrogate : BlockSurrogate
	{
		public SheetSurrogate(Sheet sheet) : base(sheet)
		{
		}

		public double Width { get; set; }

		public double Height { get; set; }

		public angleProjectionType AngleProjection { get; set; }

		protected override Block ConvertToObject()
		{
			Sheet sheet = new Sheet(Units, Width, Height, Name, AngleProjection);
			CopyDataTo(sheet);
			return sheet;
		}

		protected override void CopyDataToObject(Block block)
		{
			base.CopyDataToObject(block);
			Sheet sheet = (Sheet)block;
			sheet.Width = Width;
			sheet.Height = Height;
			sheet.AngleProjection = AngleProjection;
		}

		protected override void CopyDataFromObject(Block block)
		{
			base.CopyDataFromObject(block);
			Sheet sheet = (Sheet)block;
			Width = sheet.Width;
			Height = sheet.Height;
			AngleProjection = sheet.AngleProjection;
		}
	}
}
