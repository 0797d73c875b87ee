using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
	/// <summary>
	/// How a hidden-lines view is made for a file, the clipboard or paper.
	/// </summary>
	public enum hiddenLinesViewType
	{
		/// <summary>The drawing is fitted to the size of the viewport.</summary>
		Shading,

		/// <summary>The drawing keeps the scale the viewport shows the design at.</summary>
		WireFrame,

		/// <summary>The lines hidden by the meshes are removed.</summary>
		RealHiddenLines,

		/// <summary>Every line is drawn, none is hidden.</summary>
		ExplodedLines
	}

	/// <summary>
	/// The settings of a hidden-lines view made for a file, the clipboard or paper: how it is made and the size of the viewport.
	/// </summary>
	public class HiddenLinesViewSettingsEx : HiddenLinesViewSettings
	{
		/// <summary>
		/// Takes the visible entities of the workspace, seen from the camera of the viewport.
		/// </summary>
		public HiddenLinesViewSettingsEx(Viewport viewport, Workspace workspace, hiddenLinesViewType viewMode)
			: this(viewport, workspace, viewMode, null)
		{
		}

		/// <summary>
		/// Takes <paramref name="entities"/> (the entities of the workspace when null), seen from the
		/// camera of the viewport.
		/// </summary>
		public HiddenLinesViewSettingsEx(Viewport viewport, Workspace workspace, hiddenLinesViewType viewMode, IList<Entity> entities)
			: base(viewport, workspace, entities ?? workspace.Entities, new RectangleF(0, 0, viewport.Size.Width, viewport.Size.Height))
		{
			hdlViewMode = viewMode;
			ViewportSize = viewport.Size;
		}

		/// <summary>
		/// How the view is made.
		/// </summary>
		internal hiddenLinesViewType hdlViewMode;

		/// <summary>
		/// Gets the size of the viewport when the settings were made, in pixels.
		/// </summary>
		public Size ViewportSize { get; private set; }
	}
}
