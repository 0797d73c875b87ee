/*
 * A push-button toolbar button whose name, tooltip and style come from static default helpers, and
 * which paints one of two bitmaps depending on the active viewport's background theme. The static
 * constructor makes the Name and ToolTipText dependency properties default to the same values the
 * constructors pass. IsCustomized compares the current state against those defaults, and Clone
 * copies through the private copy constructor.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Control.Converters;

namespace devDept.Eyeshot.Control
{
	[TypeConverter(typeof(DefaultToolBarButtonConverter<StartToolBarButton>))]
	public sealed class StartToolBarButton : DefaultToolBarButton
	{
		/// <summary>
		/// Overriding the metadata makes a button whose Name and ToolTipText were never set read
		/// the same defaults as one built by the parameterless constructor, so IsCustomized still
		/// reports false for it.
		/// </summary>
		static StartToolBarButton()
		{
			NameProperty.OverrideMetadata(typeof(StartToolBarButton),
				new FrameworkPropertyMetadata(DefaultName()));

			ToolTipTextProperty.OverrideMetadata(typeof(StartToolBarButton),
				new FrameworkPropertyMetadata(DefaultToolTipText()));
		}

		public StartToolBarButton()
			: this(DefaultToolTipText(), DefaultStyleMode(), DefaultVisibility(), DefaultEnabled())
		{
		}

		public StartToolBarButton(string toolTipText, styleType style, bool visible, bool enabled)
			: base(DefaultImage(), DefaultName(), toolTipText, style, visible, enabled)
		{
		}

		/// <summary>
		/// Used only by Clone; the base constructor copies the state from b.
		/// </summary>
		StartToolBarButton(StartToolBarButton b)
			: base(b)
		{
		}

		#region Default Values

		/// <summary>
		/// Null because the DrawImage override below picks a themed bitmap at paint time instead of
		/// using a stored image.
		/// </summary>
		static ImageSource DefaultImage()
		{
			return null;
		}

		static string DefaultName()
		{
			return ResourceStrings.GetString(-559127);
		}

		static string DefaultToolTipText()
		{
			return ResourceStrings.GetString(-586350);
		}

		static styleType DefaultStyleMode()
		{
			return styleType.PushButton;
		}

		#endregion

		internal override bool IsSelectable()
		{
			return true;
		}

		internal override bool IsHighlightable()
		{
			return true;
		}

		/// <summary>
		/// Returns true as soon as any one of the six properties differs from its default; strings
		/// compare by value and the image compares against null.
		/// </summary>
		internal bool IsCustomized()
		{
			return Image != DefaultImage() ||
				   Name != DefaultName() ||
				   ToolTipText != DefaultToolTipText() ||
				   StyleMode != DefaultStyleMode() ||
				   Visible != DefaultVisibility() ||
				   Enabled != DefaultEnabled();
		}

		#region ICloneable

		public override object Clone()
		{
			return new StartToolBarButton(this);
		}

		#endregion

		protected override void DrawImage(System.Drawing.Graphics g, Workspace workspace, int x, int y, int width, int height)
		{
			Viewport vp = workspace.ActiveViewport();

			bool darkTheme = vp.Background.IsDark;

			// An explicit Dark or Light theme wins over the actual background: Light on a dark
			// background still draws GetBitmap53. IsDark decides only for any other theme value.
			switch (vp.Background.ColorTheme)
			{
				case colorThemeType.Dark:
					DrawImage(g, ControlResources.GetBitmap52(), x, y, width, height);
					break;
				case colorThemeType.Light:
					DrawImage(g, ControlResources.GetBitmap53(), x, y, width, height);
					break;
				default:
					if (darkTheme)
						DrawImage(g, ControlResources.GetBitmap52(), x, y, width, height);
					else
						DrawImage(g, ControlResources.GetBitmap53(), x, y, width, height);
					break;
			}
		}
	}
}
