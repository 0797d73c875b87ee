using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
	/// <summary>
	/// What a <see cref="HiddenLinesView"/> computes: the viewport whose camera looks at the scene,
	/// the workspace that owns it and the entities to draw.
	/// </summary>
	public partial class HiddenLinesViewSettings
	{
		/// <summary>
		/// Kind of a computed line.
		/// </summary>
		public enum lineType
		{
			Edge,
			Silho,
			Wire
		}

		/// <summary>
		/// Takes the visible entities of the workspace, seen from the camera of the viewport.
		/// </summary>
		public HiddenLinesViewSettings(Viewport viewport, Workspace workspace)
			: this(viewport, workspace, workspace.Entities, new RectangleF(0, 0, viewport.Size.Width, viewport.Size.Height))
		{
		}

		/// <summary>
		/// Takes the given entities, seen from the camera of the viewport inside the given bounds.
		/// </summary>
		public HiddenLinesViewSettings(Viewport viewport, Workspace workspace, IList<Entity> entities, RectangleF viewBounds)
		{
			Viewport = viewport;
			Workspace = workspace;
			Entities = entities;
			ViewBounds = new float[] { viewBounds.X, viewBounds.Y, viewBounds.Width, viewBounds.Height };
		}

		/// <summary>
		/// Gets the viewport whose camera is used.
		/// </summary>
		public Viewport Viewport { get; private set; }

		/// <summary>
		/// Gets the workspace the entities belong to.
		/// </summary>
		public Workspace Workspace { get; private set; }

		/// <summary>
		/// Gets the entities whose lines are computed; invisible ones are skipped.
		/// </summary>
		public IList<Entity> Entities { get; private set; }

		/// <summary>
		/// Gets the view bounds: x, y, width, height.
		/// </summary>
		public float[] ViewBounds { get; private set; }

		/// <summary>
		/// Gets or sets whether the hidden parts of the lines are kept too (in the Hidden* arrays).
		/// </summary>
		public bool KeepHiddenSegments { get; set; }

		/// <summary>
		/// Gets or sets whether regions are given as filled areas (<see cref="HiddenLinesView.GetFilledAreas"/>).
		/// </summary>
		public bool FillRegions { get; set; }

		/// <summary>
		/// Gets or sets whether texts are given as filled areas.
		/// </summary>
		public bool FillTexts { get; set; }

		/// <summary>
		/// Gets or sets the accuracy filled texts are drawn with.
		/// </summary>
		public double FontAccuracy { get; set; }

		/// <summary>
		/// Gets or sets whether transparent meshes hide the lines behind them as opaque ones do.
		/// </summary>
		public bool IgnoreTransparency { get; set; }

		/// <summary>Gets or sets the pen of the visible mesh edges.</summary>
		public Pen PenEdge { get; set; } = new Pen(Color.Black, 1);

		/// <summary>Gets or sets the pen of the visible silhouettes.</summary>
		public Pen PenSilhouette { get; set; } = new Pen(Color.Black, 2);

		/// <summary>Gets or sets the pen of the visible curves.</summary>
		public Pen PenWire { get; set; } = new Pen(Color.Black, 1);

		/// <summary>Gets or sets the pen of the hidden mesh edges.</summary>
		public Pen PenHiddenEdge { get; set; } = new Pen(Color.Gray, 1) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash };

		/// <summary>Gets or sets the pen of the hidden silhouettes.</summary>
		public Pen PenHiddenSilhouette { get; set; } = new Pen(Color.Gray, 1) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash };

		/// <summary>Gets or sets the pen of the hidden curves.</summary>
		public Pen PenHiddenWire { get; set; } = new Pen(Color.Gray, 1) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash };
	}
}
