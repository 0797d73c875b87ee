using devDept.Eyeshot.Control.Converters;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace devDept.Eyeshot.Control
{
	using Drawing = System.Drawing;
	using Windows = System.Windows;

	/// <summary>
	/// Cancel button representing a 'cancel' command.
	/// </summary>
	[TypeConverter(typeof(DefaultToolBarButtonConverter<CancelToolBarButton>))]
	public sealed class CancelToolBarButton : DefaultToolBarButton
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CancelToolBarButton"/> class.
		/// </summary>
		public CancelToolBarButton() : this(DefaultToolTipText, DefaultStyleMode, DefaultVisible, DefaultEnabled) { }

		/// <summary>
		/// Registers this type's own defaults for Name and ToolTipText, so a new instance reads
		/// "btnCancel" for both before any constructor code runs.
		/// </summary>
		static CancelToolBarButton()
		{
			FrameworkElement.NameProperty.OverrideMetadata(typeof(CancelToolBarButton), new FrameworkPropertyMetadata(DefaultName));
			ToolBarButton.ToolTipTextProperty.OverrideMetadata(typeof(CancelToolBarButton), new FrameworkPropertyMetadata(DefaultToolTipText));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CancelToolBarButton"/> class.
		/// </summary>
		/// <param name="toolTipText">The text displayed when the mouse pointer hovers over the button.</param>
		/// <param name="style">The button style.</param>
		/// <param name="visible">Specifies whether the button is visible.</param>
		/// <param name="enabled">Specifies whether the button is enabled.</param>
		public CancelToolBarButton(string toolTipText, ToolBarButton.styleType style, bool visible, bool enabled) : base(DefaultImageSource, DefaultName, toolTipText, style, visible, enabled)
		{
			// Every constructor path goes through here, so no instance is checkable, including those
			// the designer rebuilds.
			IsCheckable = false;
		}
		
		/// <summary>
		/// There is no static image. The icon is chosen per theme and drawn in DrawImage, so the
		/// base always receives null.
		/// </summary>
		private static ImageSource DefaultImageSource
		{
			get { return null; }
		}

		private static string DefaultName
		{
			get { return "btnCancel"; }
		}

		private static string DefaultToolTipText
		{
			get { return "btnCancel"; }
		}

		/// <summary>
		/// High-contrast themes pick the icon directly. HighContrastBlack gets the same bitmap as a
		/// dark background, and HighContrastWhite the same as a light one. Every other theme falls
		/// back to Background.IsDark.
		/// </summary>
		protected override void DrawImage(Drawing.Graphics g, Workspace workspace, int x, int y, int width, int height)
		{
			Viewport vp = workspace.GetActiveViewport();

			bool backgroundIsDark = vp.Background.IsDark;
			switch (vp.Background.ColorTheme)
			{
				case colorThemeType.HighContrastBlack:
					DrawImage(g, ConstraintImageLoader.BitmapResource01(), x, y, width, height);
					break;
				case colorThemeType.HighContrastWhite:
					DrawImage(g, ConstraintImageLoader.BitmapResource02(), x, y, width, height);
					break;
				default:
					if (backgroundIsDark)
						DrawImage(g, ConstraintImageLoader.BitmapResource01(), x, y, width, height);
					else
						DrawImage(g, ConstraintImageLoader.BitmapResource02(), x, y, width, height);
					break;
			}
		}

		/// <summary>
		/// Returns true as soon as any one of the six values differs from its default. Image is
		/// compared by reference with null, so any assigned image counts as a change.
		/// </summary>
		internal bool HasChangedFromDefaults()
		{
			return Image != DefaultImageSource ||
					Name != DefaultName ||
					ToolTipText != DefaultToolTipText ||
					StyleMode != DefaultStyleMode ||
					Visible != DefaultVisible ||
					Enabled != DefaultEnabled;
		}
	}
}
