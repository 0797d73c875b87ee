/*
 * Holds workspace properties and the design-mode refresh helpers. Changing Font, calling
 * RefreshDesignMode, or setting the design scene dirty rebuilds the design-mode scene bitmap and
 * repaints. While IsPickPending is set, OnPaint shows that cached bitmap instead of rendering.
 */
using System.ComponentModel;


#region NAMESPACES
using devDept.Eyeshot.Control.Labels;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
#endregion

namespace devDept.Eyeshot.Control
{
#pragma warning disable 1591
	public abstract partial class Workspace
	{
		/// <inheritdoc cref="devDept.Graphics.RenderContextProperties.Font" />
		[Description("Affects the font of the fps string.")]
		public override System.Drawing.Font Font
		{
			get => base.Font;
			set
			{
				// The design-mode scene is rebuilt, so the new font shows on the design surface.
				base.Font = value;
				RefreshDesignMode(this);
			}
		}

		/// <summary>
		/// Gets whether an error occurred while painting the control.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ErrorInPaint => ControlData.errorInPaint;

		#region Methods for internal use
		internal
			static void RefreshDesignMode(Workspace workspace)
		{
			// Has no effect outside design mode.
			if (workspace.IsDesignMode())
			{
				workspace.UpdateDesignModeScene();
				workspace.Invalidate();
			}
		}

		#endregion

		/// <summary>
		/// Reads IsPickPending, the same flag SetDesignSceneDirty writes.
		/// </summary>
		internal
			bool IsDesignSceneDirty() => IsPickPending;

		internal
			void SetDesignSceneDirty(bool value)
		{
			// Setting true rebuilds the design scene and repaints at once through Refresh; setting
			// false only clears the flag.
			IsPickPending = value;

			if (IsPickPending)
			{
				UpdateDesignModeScene();
				Refresh();
			}
		}
	}
#pragma warning restore 1591
}
