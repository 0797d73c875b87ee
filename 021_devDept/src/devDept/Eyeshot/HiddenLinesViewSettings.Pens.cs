using System.Drawing;
using System.Drawing.Drawing2D;

namespace devDept.Eyeshot
{
	public partial class HiddenLinesViewSettings
	{
		/// <summary>Gets or sets the pen the visible edges are drawn with.</summary>
		public Pen PenEdge { get; set; } = new Pen(Color.Black, 1);

		/// <summary>Gets or sets the pen the visible silhouettes are drawn with.</summary>
		public Pen PenSilhouette { get; set; } = new Pen(Color.Black, 1);

		/// <summary>Gets or sets the pen the visible wires are drawn with.</summary>
		public Pen PenWire { get; set; } = new Pen(Color.Black, 1);

		/// <summary>Gets or sets the pen the hidden parts of the edges are drawn with.</summary>
		public Pen PenHiddenEdge { get; set; } = new Pen(Color.Black, 1) { DashStyle = DashStyle.Dash };

		/// <summary>Gets or sets the pen the hidden parts of the silhouettes are drawn with.</summary>
		public Pen PenHiddenSilhouette { get; set; } = new Pen(Color.Black, 1) { DashStyle = DashStyle.Dash };

		/// <summary>Gets or sets the pen the hidden parts of the wires are drawn with.</summary>
		public Pen PenHiddenWire { get; set; } = new Pen(Color.Black, 1) { DashStyle = DashStyle.Dash };
	}
}
