using System.Drawing;
using devDept.Eyeshot.Control.Labels;
using devDept.Geometry;
using Xunit;

namespace Library.Tests
{
	public class LabelTests
	{
		[Fact]
		public void LabelsCopiedToAnotherViewportStayApart()
		{
			// Copying a workspace adds a clone of every label of the source viewport to the destination's.
			LabelList source = new LabelList();
			source.Add(new TextOnly(new Point3D(1, 2, 3), "A", SystemFonts.DefaultFont, Color.Red));
			LabelList destination = new LabelList();
			foreach (Label label in source)
				destination.Add((Label)label.Clone());

			TextOnly original = (TextOnly)source[0];
			original.Position.X = 10;
			original.Selected = true;
			original.Text = "B";

			TextOnly copy = Assert.IsType<TextOnly>(destination[0]);
			Assert.Equal(1, copy.Position.X);
			Assert.False(copy.Selected);
			Assert.Equal("A", copy.Text);
			Assert.Equal(Color.Red, copy.Color);
		}
	}
}
