using System;
using System.Collections.Generic;
using System.Drawing;

namespace devDept.Eyeshot.MultiTouch.Manipulation
{
	/// <summary>
	/// Turns the contacts fed through ProcessDown, ProcessMove and ProcessUp into manipulation
	/// deltas: the translation of the contacts' centre, the mean rotation of the contacts about
	/// that centre and the ratio of their mean distance from it.
	/// </summary>
	public class ManipulationProcessor : IDisposable
	{
		private readonly Dictionary<uint, PointF> contacts = new Dictionary<uint, PointF>();
		private readonly ProcessorManipulations supported;

		public ManipulationProcessor(ProcessorManipulations supportedManipulations)
		{
			supported = supportedManipulations;
		}

		/// <summary>
		/// Rotation and scale are only measured while the contacts lie at least this far (in
		/// pixels) from their centre on average; closer contacts give no reliable angle.
		/// </summary>
		public float PivotRadius { get; set; }

		public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;

		public void ProcessDown(uint manipulatorId, Point location)
		{
			contacts[manipulatorId] = location;
		}

		/// <summary>
		/// Moves a contact and raises ManipulationDelta with the change it makes. Moves of
		/// contacts that never went down are ignored.
		/// </summary>
		public void ProcessMove(uint manipulatorId, Point location)
		{
			if (!contacts.ContainsKey(manipulatorId))
				return;

			Dictionary<uint, PointF> before = new Dictionary<uint, PointF>(contacts);
			contacts[manipulatorId] = location;

			PointF c0 = Centre(before.Values);
			PointF c1 = Centre(contacts.Values);

			float dx = (supported & ProcessorManipulations.TRANSLATE_X) != 0 ? c1.X - c0.X : 0;
			float dy = (supported & ProcessorManipulations.TRANSLATE_Y) != 0 ? c1.Y - c0.Y : 0;
			float rotation = 0;
			float scale = 1;

			if (contacts.Count > 1)
			{
				double angleSum = 0, spread0 = 0, spread1 = 0;
				foreach (KeyValuePair<uint, PointF> contact in contacts)
				{
					PointF p0 = before[contact.Key];
					PointF p1 = contact.Value;
					double a0 = Math.Atan2(p0.Y - c0.Y, p0.X - c0.X);
					double a1 = Math.Atan2(p1.Y - c1.Y, p1.X - c1.X);
					double da = a1 - a0;
					// Keep each contact's turn in (-pi, pi] so crossing the negative axis does
					// not count as a full turn.
					if (da > Math.PI) da -= 2 * Math.PI;
					else if (da <= -Math.PI) da += 2 * Math.PI;
					angleSum += da;
					spread0 += Distance(p0, c0);
					spread1 += Distance(p1, c1);
				}
				spread0 /= contacts.Count;
				spread1 /= contacts.Count;

				if (spread0 >= PivotRadius && spread1 >= PivotRadius && spread0 > 0)
				{
					if ((supported & ProcessorManipulations.ROTATE) != 0)
						rotation = (float)(angleSum / contacts.Count);
					if ((supported & ProcessorManipulations.SCALE) != 0)
						scale = (float)(spread1 / spread0);
				}
			}

			if (dx == 0 && dy == 0 && rotation == 0 && scale == 1)
				return;

			ManipulationDelta?.Invoke(this, new ManipulationDeltaEventArgs(new SizeF(dx, dy), rotation, scale));
		}

		public void ProcessUp(uint manipulatorId, Point location)
		{
			contacts.Remove(manipulatorId);
		}

		public void Dispose()
		{
			contacts.Clear();
			ManipulationDelta = null;
		}

		private static PointF Centre(IEnumerable<PointF> points)
		{
			float x = 0, y = 0;
			int n = 0;
			foreach (PointF p in points)
			{
				x += p.X;
				y += p.Y;
				n++;
			}
			return n == 0 ? PointF.Empty : new PointF(x / n, y / n);
		}

		private static double Distance(PointF a, PointF b)
		{
			double dx = a.X - b.X, dy = a.Y - b.Y;
			return Math.Sqrt(dx * dx + dy * dy);
		}
	}
}
