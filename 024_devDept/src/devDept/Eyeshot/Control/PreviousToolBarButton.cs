using System.Drawing;
using devDept.Eyeshot.Control.Converters;

namespace devDept.Eyeshot.Control
{
    /// <summary>Represents a push button toolbar button with previous icon that can be used to restore the previous view in the workspace Viewport.</summary>
    [System.ComponentModel.TypeConverter(typeof(DefaultToolBarButtonConverter<PreviousToolBarButton>))]
    public sealed class PreviousToolBarButton : DefaultToolBarButton
    {
		#region Ctors
		/// <summary>Initializes a new instance of the <see cref="PreviousToolBarButton"/> class.</summary>
		/// <remarks>
		/// Default tooltiptext is <b>Undo</b>. Default style is <b>PushButton</b>.
		/// </remarks>
		public PreviousToolBarButton()
            : this("Undo", styleType.PushButton, DefaultToolBarButton.GetDefaultVisible(), DefaultToolBarButton.GetDefaultEnabled())
        {
        }

        /// <summary>Initializes a new instance of the <see cref="PreviousToolBarButton"/> class.</summary>
        /// <param name="toolTipText">The text to display when the mouse hovers over the button.</param>
        /// <param name="style">The style of the button.</param>
        /// <param name="visible">Value indicating whether the button is visible or not. </param>
        /// <param name="enabled">Value indicating whether the button is enabled or not.</param>
        public PreviousToolBarButton(string toolTipText, styleType style, bool visible, bool enabled) : base(null, @"Viewport.Previous", toolTipText, style, visible, enabled) {}
		#endregion

		///<inheritdoc/>
		internal override bool IsSupported() {
			return true;
		}

		///<inheritdoc cref="DefaultToolBarButton.DrawImage(Graphics, Workspace, int, int, int, int)"/>
		protected override void DrawImage(Graphics g, Workspace workspace, int x, int y, int width, int height) {
			// The icon follows the active viewport only, so with several viewports it changes when
			// another one becomes active.
			Viewport viewport = workspace.GetActiveViewport();
            bool isDarkBackground = viewport.Background.IsDark;
            // The explicit Dark and White themes pick the icon regardless of the background's own
            // darkness; only other themes fall back to IsDark.
            switch (viewport.Background.ColorTheme) {
                case colorThemeType.Dark:
					// The W image goes on dark backgrounds and the B image on light ones, so the
					// icon contrasts with the viewport.
					DrawImage(g, Resources.PreviousToolBarButtonW, x, y, width, height);
                    break;
                case colorThemeType.White:
					DrawImage(g, Resources.PreviousToolBarButtonB, x, y, width, height);
                    break;
                default:
                    if (isDarkBackground) { DrawImage(g, Resources.PreviousToolBarButtonW, x, y, width, height); }
					else {DrawImage(g, Resources.PreviousToolBarButtonB, x, y, width, height); }
                    break;
            }            
		}

		#region Util
		/// <summary>
		/// Each value compared here must match the ones the parameterless constructor passes, or a
		/// default button would report customizations.
		/// </summary>
		internal bool HasCustomizations() {
			// A non-null Image counts as a customization because the default button has none and
			// draws its icon from resources.
			return Image != null ||
				Name != @"Viewport.Previous" ||
				ToolTipText != "Undo" ||
				StyleMode != styleType.PushButton ||
				Visible != DefaultToolBarButton.GetDefaultVisible() ||
				Enabled != DefaultToolBarButton.GetDefaultEnabled();
		}
		#endregion
	}
}
