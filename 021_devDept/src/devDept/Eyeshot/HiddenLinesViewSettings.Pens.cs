using System.Drawing;
using System.Drawing.Drawing2D;

namespace devDept.Eyeshot
{
	public partial class HiddenLinesViewSettings
	{
		/// <summary>
		/// Takes the entities of <paramref name="environment"/>, seen from the camera of the viewport,
		/// drawn with the given pens for the visible edges, silhouettes and wires; with
		/// <paramref name="keepHiddenSegments"/> the hidden parts are kept too.
		/// </summary>
		public HiddenLinesViewSettings(Viewport viewport, Environment environment, double sceneScale, bool fit, Pen penEdge, Pen penSilhouette, Pen penWire, bool keepHiddenSegments)
			: this(viewport, null, environment.Entities, new RectangleF(0, 0, viewport.Size.Width, viewport.Size.Height))
		{
			PenEdge = penEdge;
			PenSilhouette = penSilhouette;
			PenWire = penWire;
			KeepHiddenSegments = keepHiddenSegments;
		}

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
