using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.MultiTouch.Manipulation;
using Xunit;

namespace Library.Tests
{
	public class ManipulationProcessorTests
	{
		private static List<ManipulationDeltaEventArgs> Record(ManipulationProcessor mp)
		{
			var deltas = new List<ManipulationDeltaEventArgs>();
			mp.ManipulationDelta += (s, e) => deltas.Add(e);
			return deltas;
		}

		[Fact]
		public void TwoContactsGiveTranslationRotationAndScaleAboutTheirCentre()
		{
			var mp = new ManipulationProcessor(ProcessorManipulations.ALL) { PivotRadius = 2 };
			var deltas = Record(mp);
			mp.ProcessDown(1, new Point(0, 0));
			mp.ProcessDown(2, new Point(100, 0));

			// Contact 2 swings to straight below contact 1: the pair turns a quarter (clockwise on
			// screen), the centre moves by (-50, 50) and the spread stays 50.
			mp.ProcessMove(2, new Point(0, 100));

			var d = Assert.Single(deltas);
			Assert.Equal(-50, d.TranslationDelta.Width, 3);
			Assert.Equal(50, d.TranslationDelta.Height, 3);
			Assert.Equal(Math.PI / 2, d.RotationDelta, 3);
			Assert.Equal(1, d.ScaleDelta, 3);

			// Spreading the pair apart along the same line only scales.
			deltas.Clear();
			mp.ProcessMove(2, new Point(0, 200));
			mp.ProcessMove(1, new Point(0, -100));
			Assert.Equal(2, deltas.Count);
			Assert.Equal(0, deltas[0].RotationDelta, 3);
			Assert.Equal(2, deltas[0].ScaleDelta, 3);
			Assert.Equal(1.5, deltas[1].ScaleDelta, 3);
		}

		[Fact]
		public void RotationAcrossTheNegativeAxisIsNotAFullTurn()
		{
			var mp = new ManipulationProcessor(ProcessorManipulations.ROTATE) { PivotRadius = 2 };
			var deltas = Record(mp);
			mp.ProcessDown(1, new Point(100, 1));
			mp.ProcessDown(2, new Point(-100, -1));

			// A small turn that carries each contact across the -x axis.
			mp.ProcessMove(1, new Point(100, -1));
			mp.ProcessMove(2, new Point(-100, 1));

			Assert.Equal(2, deltas.Count);
			foreach (var d in deltas)
			{
				Assert.True(Math.Abs(d.RotationDelta) < 0.05, "rotation " + d.RotationDelta);
				Assert.Equal(SizeF.Empty, d.TranslationDelta);
			}
		}

		[Fact]
		public void ContactsInsideThePivotRadiusOrUnknownGiveNoRotation()
		{
			var mp = new ManipulationProcessor(ProcessorManipulations.ALL) { PivotRadius = 10 };
			var deltas = Record(mp);
			mp.ProcessMove(7, new Point(5, 5));
			Assert.Empty(deltas);

			mp.ProcessDown(1, new Point(0, 0));
			mp.ProcessDown(2, new Point(4, 0));
			mp.ProcessMove(2, new Point(0, 4));
			var d = Assert.Single(deltas);
			Assert.Equal(0, d.RotationDelta);
			Assert.Equal(1, d.ScaleDelta);

			mp.ProcessUp(2, new Point(0, 4));
			deltas.Clear();
			mp.ProcessMove(2, new Point(50, 50));
			Assert.Empty(deltas);
		}
	}
}
