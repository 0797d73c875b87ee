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
	}
}
