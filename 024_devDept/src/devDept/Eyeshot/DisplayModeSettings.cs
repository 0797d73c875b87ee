using System;
using System.Drawing;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	/// <summary>
	/// How a display mode (wireframe, flat, shaded, rendered) draws edges, silhouettes and internal wires.
	/// </summary>
	[Serializable]
	public class DisplayModeSettings : IDisplayModeSettings
	{
		public DisplayModeSettings() : this(true, edgeColorMethodType.SingleColor, Color.Black, 1f, 2f, silhouettesDrawingType.Never, false)
		{
		}

		public DisplayModeSettings(bool showEdges, edgeColorMethodType edgeColorMethod, Color edgeColor, float edgeThickness, float silhouetteThickness, silhouettesDrawingType silhouettesDrawingMode, bool showInternalWires)
		{
			ShowEdges = showEdges;
			EdgeColorMethod = edgeColorMethod;
			EdgeColor = edgeColor;
			EdgeThickness = edgeThickness;
			SilhouetteThickness = silhouetteThickness;
			SilhouettesDrawingMode = silhouettesDrawingMode;
			ShowInternalWires = showInternalWires;
		}

		/// <summary>
		/// Gets or sets whether the edges of faces are drawn.
		/// </summary>
		public bool ShowEdges { get; set; }

		/// <summary>
		/// Gets or sets whether edges take <see cref="EdgeColor"/> or the color of their entity.
		/// </summary>
		public edgeColorMethodType EdgeColorMethod { get; set; }

		public Color EdgeColor { get; set; }

		public float EdgeThickness { get; set; }

		public float SilhouetteThickness { get; set; }

		/// <summary>
		/// Gets or sets when silhouettes are drawn.
		/// </summary>
		public silhouettesDrawingType SilhouettesDrawingMode { get; set; }

		/// <summary>
		/// Gets or sets whether the wires inside faces (isolines, triangulation edges) are drawn.
		/// </summary>
		public bool ShowInternalWires { get; set; }

		/// <summary>
		/// Gets or sets the kind of shadows drawn; only shaded modes draw any.
		/// </summary>
		public shadowType ShadowMode { get; set; }
	}
}
