namespace devDept.Eyeshot
{
	using System.ComponentModel;
	using devDept.Eyeshot.Control;

	/// <summary>
	/// Represents standard Previous button of toolbar.
	/// </summary>
	[TypeConverter(typeof(Control.Converters.DefaultToolBarButtonConverter<PreviousToolBarButton>))]
	public sealed class PreviousToolBarButton : DefaultToolBarButton
	{
		/// <summary>
		/// Initializes a new instance of the PreviousToolBarButton class.
		/// </summary>
		public PreviousToolBarButton()
			: this(DefaultToolTipText(), DefaultStyle(), GetDefaultVisible(), GetDefaultEnabled())
		{
		}

		/// <summary>
		/// Initializes a new instance of the PreviousToolBarButton class using the specified parameters.
		/// </summary>
		/// <param name="toolTipText">The text to display when the mouse hovers over the <see cref="DefaultToolBarButton.Image">Image</see> property.</param>
		/// <param name="style">Type of style applied to the new instance of the <see cref="PreviousToolBarButton" />.</param>
		/// <param name="visible">Whether the new instance of the <see cref="PreviousToolBarButton" /> is visible.</param>
		/// <param name="enabled">Whether the new instance of the <see cref="PreviousToolBarButton" /> is enabled.</param>
		public PreviousToolBarButton(string toolTipText, styleType style, bool visible, bool enabled)
			: base(DefaultImage(), DefaultName(), toolTipText, style, visible, enabled)
		{
			// The button is hidden from property editors whichever constructor is used.
			this.excludeFromPropertyGrid = true;
		}

		/// <summary>
		/// No stored image is needed because the arrow is painted by the DrawImage override from
		/// the active viewport's theme.
		/// </summary>
		private static System.Drawing.Image DefaultImage()
		{
			return null;
		}

		private static string DefaultName()
		{
			return StringTable.plg(-909106235);
		}

		private static string DefaultToolTipText()
		{
			return Properties.Resources.PreviousToolBarButton_ToolTipText;
		}

		private static styleType DefaultStyle()
		{
			return styleType.PushButton;
		}

		internal override bool IsNavigationButton()
		{
			return true;
		}

		/// <summary>
		/// Draws this instance into a Graphics class object overriding the method in the base class.
		/// </summary>
		/// <param name="g">Drawing surface used to draw this instance.</param>
		protected override void DrawImage(System.Drawing.Graphics g, Environment environment, int x, int y, int width, int height)
		{
			var vp = environment.GetActiveViewport();

			switch (vp.Background.ColorTheme)
			{
				// The dark-theme bitmap is the one also used for dark backgrounds in the fallback
				// below, so both paths stay consistent.
				case devDept.Graphics.colorThemeType.Dark: DrawImage(g, ImageResources2.GetBitmap10(), x, y, width, height); break;
				case devDept.Graphics.colorThemeType.Light: DrawImage(g, ImageResources2.GetBitmap11(), x, y, width, height); break;
				default:
					// Themes other than Dark and Light fall back to the background's own darkness
					// test, so the light arrow is drawn only when the background is not dark.
					if (vp.Background.IsDark)
						DrawImage(g, ImageResources2.GetBitmap10(), x, y, width, height);
					else
						DrawImage(g, ImageResources2.GetBitmap11(), x, y, width, height);
					break;
			}

		}

		/// <summary>
		/// Indicates whether this property value should be persisted.
		/// </summary>
		internal bool IsDefaultState()
		{
			// The result is true as soon as any one setting differs from what the parameterless
			// constructor applies. Image is compared by reference against null, so any assigned
			// image counts as a difference.
			if (Image != DefaultImage() ||
				Name != DefaultName() ||
				ToolTipText != DefaultToolTipText() ||
				StyleMode != DefaultStyle() ||
				Visible != GetDefaultVisible() ||
				Enabled != GetDefaultEnabled())
				return true;

			return false;
		}
	}
}
