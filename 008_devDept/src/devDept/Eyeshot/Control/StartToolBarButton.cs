using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using devDept.Eyeshot.Control.Converters;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Represents a button on the workspace default sketch toolbar.
	/// </summary>
	[TypeConverter(typeof(DefaultToolBarButtonConverter<StartToolBarButton>))]
	public sealed class StartToolBarButton : DefaultToolBarButton
	{
		/// <summary>
		/// Builds the button from the default tooltip, style, visibility and enabled state; the
		/// name always comes from DefaultName.
		/// </summary>
		public StartToolBarButton() : this(DefaultToolTipText, DefaultStyleMode, DefaultToolBarButton.DefaultVisible(), DefaultToolBarButton.DefaultEnabled()) { }

		/// <summary>
		/// Overriding the metadata makes Name and ToolTipText report these defaults when they are
		/// not set locally.
		/// </summary>
		static StartToolBarButton()
		{
			NameProperty.OverrideMetadata(typeof(StartToolBarButton), new FrameworkPropertyMetadata(DefaultName));
			ToolTipTextProperty.OverrideMetadata(typeof(StartToolBarButton), new FrameworkPropertyMetadata(DefaultToolTipText));
		}

		public StartToolBarButton(string toolTipText, styleType style, bool visible, bool enabled) : base(DefaultImage, DefaultName, toolTipText, style, visible, enabled) { }

		/// <summary>
		/// There is no stored default image, so DrawImage picks the icon at draw time from the
		/// viewport background.
		/// </summary>
		private static ImageSource DefaultImage => null;

		private static String DefaultName => ResourceStrings.GetString(984666584);

		private static String DefaultToolTipText => ResourceStrings.GetString(984985061);

		private static styleType DefaultStyleMode => styleType.PushButton;

		internal override bool SupportsHoverState()
		{
			return true;
		}

		internal override bool SupportsPressedState()
		{
			return true;
		}

		/// <summary>
		/// It draws the image on the Graphics provided in input.
		/// </summary>
		/// <param name="g">The System.Drawing.Graphics to draw the image with.</param>
		/// <param name="workspace">The workspace where the item is drawn.</param>
		/// <param name="x">The x coordinate of the item.</param>
		/// <param name="y">The y coordinate of the item.</param>
		/// <param name="width">The width of the image to be drawn.</param>
		/// <param name="height">The height of the image to be drawn.</param>
		protected override void DrawImage(System.Drawing.Graphics g, Workspace workspace, int x, int y, int width, int height)
		{
			Viewport viewport = workspace.GetActiveViewport();
			bool backgroundIsDark = viewport.Background.IsDark;

			// Flat themes always use the black icon and Plain themes the ghost-white one. Every
			// other theme chooses by the background brightness: dark backgrounds get the
			// ghost-white icon and light ones the black one.
			switch (viewport.Background.ColorTheme)
			{
				case colorThemeType.Flat:
					DrawImage(g, ConstraintImageLoader.StartSketchBlackFlat(), x, y, width, height);
					break;
				case colorThemeType.Plain:
					DrawImage(g, ConstraintImageLoader.StartSketchGhostWhite(), x, y, width, height);
					break;
				default:
					if (backgroundIsDark)
					{
						DrawImage(g, ConstraintImageLoader.StartSketchGhostWhite(), x, y, width, height);
					}
					else
					{
						DrawImage(g, ConstraintImageLoader.StartSketchBlackFlat(), x, y, width, height);
					}
					break;
			}
		}

		/// <summary>
		/// True when any property differs from its default. A button with a non-null Image
		/// therefore always reports custom values.
		/// </summary>
		internal bool HasCustomValues()
		{
			return Image != DefaultImage || Name != DefaultName || ToolTipText != DefaultToolTipText || StyleMode != DefaultStyleMode || Visible != DefaultToolBarButton.DefaultVisible() || Enabled != DefaultToolBarButton.DefaultEnabled();
		}
	}
}
