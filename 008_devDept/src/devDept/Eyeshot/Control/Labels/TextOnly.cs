using System.Drawing;
using System.Drawing.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Control.Labels
{
	/// <summary>
	/// A label made of a line of text only, drawn with its own font and color (the entity color).
	/// </summary>
	public partial class TextOnly : Label
	{
		public TextOnly(Point3D position, string text, Font font, Color color) : base(position)
		{
			Text = text;
			Font = font;
			Color = color;
			ColorMethod = colorMethodType.byEntity;
		}

		protected TextOnly(TextOnly another) : base(another)
		{
			Text = another.Text;
			Font = another.Font;
		}

		public string Text { get; set; }

		public Font Font { get; set; }

		/// <summary>
		/// Gets the image of the text built by the last <see cref="BuildImage"/>, transparent around the
		/// glyphs; null before the first one.
		/// </summary>
		public Bitmap Image { get; private set; }

		/// <summary>
		/// Draws the text, with the font scaled by <paramref name="scale"/>, into <see cref="Image"/>.
		/// </summary>
		internal void BuildImage(float scale)
		{
			Image?.Dispose();
			Image = null;

			if (string.IsNullOrEmpty(Text) || Font == null)
				return;

			using (Font f = new Font(Font.FontFamily, Font.Size * scale, Font.Style, Font.Unit))
			{
				Size size;
				using (Bitmap probe = new Bitmap(1, 1))
				using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(probe))
					size = Size.Ceiling(g.MeasureString(Text, f));

				Bitmap bmp = new Bitmap(System.Math.Max(size.Width, 1), System.Math.Max(size.Height, 1));
				using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
				using (Brush brush = new SolidBrush(Color))
				{
					g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
					g.DrawString(Text, f, brush, 0, 0);
				}
				Image = bmp;
			}
		}

		public override object Clone()
		{
			return new TextOnly(this);
		}
	}
}
