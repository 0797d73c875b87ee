using devDept.Eyeshot;
using devDept.Geometry;
using Xunit;

namespace Library.Tests
{
	public class LinePatternTests
	{
		[Fact]
		public void PenDownsCarryThePatternAcrossSegments()
		{
			// dash 2, gap 1, dot, gap 1: period 4 (scale 0.5 halves it)
			float[] pattern = { 2, -1, 0, -1 };
			int ipen = 0;
			double pos = 0;

			// 1.5 long: the first dash (0..1), the gap, the dot at 1.5 belongs to the next call
			LinePattern.GetPenDowns(new Segment3D(0, 0, 0, 1.5, 0, 0), pattern, 0.5, out Segment3D[] first, ref ipen, ref pos);
			Assert.Single(first);
			Assert.Equal(0, first[0].P0.X, 12);
			Assert.Equal(1, first[0].P1.X, 12);
			Assert.Equal(2, ipen);

			// the next segment starts with the dot, then the gap, then a new dash cut at the end
			LinePattern.GetPenDowns(new Segment3D(1.5, 0, 0, 2.5, 0, 0), pattern, 0.5, out Segment3D[] second, ref ipen, ref pos);
			Assert.Equal(2, second.Length);
			Assert.Equal(0, second[0].Length, 12);
			Assert.Equal(1.5, second[0].P0.X, 12);
			Assert.Equal(2.0, second[1].P0.X, 12);
			Assert.Equal(2.5, second[1].P1.X, 12);
			Assert.Equal(0, ipen);
			Assert.Equal(0.5, pos, 12);
		}

		[Fact]
		public void CheckPatternRejectsWhatCannotBeWalked()
		{
			Assert.True(LinePattern.CheckPattern(new float[] { 1, -0.5f, 0 }, false, out float length));
			Assert.Equal(1.5f, length);
			Assert.True(LinePattern.CheckPattern(new float[0], true, out length));
			Assert.False(LinePattern.CheckPattern(new float[0], false, out length));
			Assert.False(LinePattern.CheckPattern(new float[] { 0, 0 }, true, out length));
			Assert.False(LinePattern.CheckPattern(new[] { 1, float.NaN }, true, out length));
		}
	}
}
