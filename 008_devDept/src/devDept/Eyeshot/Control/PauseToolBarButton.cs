/*
 * Defines a push-style toolbar button whose defaults are a null image, a fixed name and a tooltip
 * about pausing animation. The parameterless constructor feeds these defaults, plus the base
 * class's default visibility and enabled state, into the full constructor, which hands them to the
 * base. DrawImage picks one of two pause icons from the active viewport's background. IsModified
 * reports whether any property has left those same defaults.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using devDept.Graphics;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Represents a Pause ToolBarButton.
	/// </summary>
	[TypeConverter(typeof(Converters.DefaultToolBarButtonConverter<PauseToolBarButton>))]

	public sealed class PauseToolBarButton : DefaultToolBarButton
	{


		/// <summary>
		/// Chains to the full constructor so the defaults are defined once, in the getters that
		/// IsModified also compares against.
		/// </summary>
		public PauseToolBarButton() : this(DefaultToolTipText, DefaultStyleMode, DefaultToolBarButton.GetDefaultVisible(), DefaultToolBarButton.GetDefaultEnabled())
		{
		}


		public PauseToolBarButton(string toolTipText, styleType style, bool visible, bool enabled) : base(DefaultImage, DefaultName, toolTipText, style, visible, enabled)
		{
		}

		/// <summary>
		/// With no stored image, the icon comes from DrawImage, and any non-null Image makes
		/// IsModified true.
		/// </summary>
		private static System.Drawing.Image DefaultImage
		{
			get { return null; }
		}

		private static string DefaultName
		{
			[SuppressMessage("System.Diagnostics.CodeAnalysis", "CA1505:AvoidUnmaintainableCodeRule", Justification = "Generated automatically.")]
			get { return "PauseToolBarButton"; }
		}

		private static string DefaultToolTipText
		{
			[SuppressMessage("System.Diagnostics.CodeAnalysis", "CA1505:AvoidUnmaintainableCodeRule", Justification = "Generated automatically.")]
			get { return "Pause playing of animation"; }
		}

		private static ToolBarButton.styleType DefaultStyleMode
		{
			get { return styleType.PushButton; }
		}

		[SuppressMessage("System.Diagnostics.CodeAnalysis", "CA1505:AvoidUnmaintainableCodeRule", Justification = "Generated automatically.")]
		protected override void DrawImage(System.Drawing.Graphics g, Workspace workspace, int x, int y, int width, int height)
		{
			var vp = workspace.GetActiveViewport();
			var isDarkBackground = vp.Background.IsDark;

			// An explicit Dark or Light theme decides first, and only other theme values fall back
			// to IsDark. For example, theme Light on a dark background still draws Pause(), not
			// Pause2().
			switch (vp.Background.ColorTheme)
			{
				case colorThemeType.Dark:
					DrawImage(g, ConstraintImageLoader.Pause2(), x, y, width, height);
					break;
				case colorThemeType.Light:
					DrawImage(g, ConstraintImageLoader.Pause(), x, y, width, height);
					break;
				default:
					if (isDarkBackground)
					{
						DrawImage(g, ConstraintImageLoader.Pause2(), x, y, width, height);
					}
					else
					{
						DrawImage(g, ConstraintImageLoader.Pause(), x, y, width, height);
					}
					break;
			}
		}

		[SuppressMessage("System.Diagnostics.CodeAnalysis", "CA1505:AvoidUnmaintainableCodeRule", Justification = "Generated automatically.")]
		internal override bool IsSupported()
		{
			// Returns true unconditionally, as IsSelectable below also does.
			return true;
		}

		[SuppressMessage("System.Diagnostics.CodeAnalysis", "CA1505:AvoidUnmaintainableCodeRule", Justification = "Generated automatically.")]
		internal override bool IsSelectable()
		{
			return true;
		}

		[SuppressMessage("System.Diagnostics.CodeAnalysis", "CA1505:AvoidUnmaintainableCodeRule", Justification = "Generated automatically.")]
		internal bool IsModified()
		{
			// The object casts force a reference comparison, so a distinct image that looks the
			// same still counts as modified. Visible and Enabled are checked against the base
			// class defaults, so changing those defaults there changes this result.
			return ((object)Image != (object)DefaultImage) || (Name != DefaultName) || (ToolTipText != DefaultToolTipText) || (StyleMode != DefaultStyleMode) || (Visible != DefaultToolBarButton.GetDefaultVisible()) || (Enabled != DefaultToolBarButton.GetDefaultEnabled());
		}

	}
}
