/*
 * Defines a push-style toolbar button for going back to the previous parameter value of an
 * animation, built on WPF dependency properties. The static constructor overrides the metadata of
 * the inherited Name and ToolTipText properties, so their defaults for this type equal DefaultName
 * and DefaultToolTipText. The instance constructors pass those same values, plus the base class's
 * default visibility and enabled state, to the base. DrawImage chooses an icon from the active
 * viewport's background, and IsModified compares every property against the defaults.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Represents a Previous ToolBarButton.
	/// </summary>
	[TypeConverter(typeof(Converters.DefaultToolBarButtonConverter<PreviousToolBarButton>))]
	public sealed class PreviousToolBarButton : DefaultToolBarButton
	{

		public PreviousToolBarButton() : this(DefaultToolTipText, DefaultStyleMode, DefaultToolBarButton.DefaultVisible(), DefaultToolBarButton.DefaultEnabled())
		{
		}

		/// <summary>
		/// Runs once before the type is first used. OverrideMetadata affects only
		/// PreviousToolBarButton, so other buttons keep their own Name and ToolTipText defaults,
		/// and an unset property here reads back the value IsModified expects.
		/// </summary>
		static PreviousToolBarButton()
		{
			NameProperty.OverrideMetadata(typeof(PreviousToolBarButton), new FrameworkPropertyMetadata(DefaultName));
			ToolTipTextProperty.OverrideMetadata(typeof(PreviousToolBarButton), new FrameworkPropertyMetadata(DefaultToolTipText));
		}

		public PreviousToolBarButton(string toolTipText, styleType style, bool visible, bool enabled) : base(DefaultImage, DefaultName, toolTipText, style, visible, enabled)
		{
		}

		/// <summary>
		/// With no stored image, the icon comes from DrawImage, and any non-null Image makes
		/// IsModified true.
		/// </summary>
		private static ImageSource DefaultImage
		{
			get { return null; }
		}

		private static string DefaultName
		{
			[SuppressMessage("System.Diagnostics.CodeAnalysis", "CA1505:AvoidUnmaintainableCodeRule", Justification = "Generated automatically.")]
			get { return "PreviousToolBarButton"; }
		}

		private static string DefaultToolTipText
		{
			[SuppressMessage("System.Diagnostics.CodeAnalysis", "CA1505:AvoidUnmaintainableCodeRule", Justification = "Generated automatically.")]
			get { return "Go back to previous parameter value of animation"; }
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

			// Theme Dark draws PreviousIconBlack and theme Light draws PreviousIconWhite. Any
			// other theme falls back to IsDark, so IsDark true gives PreviousIconBlack.
			switch (vp.Background.ColorTheme)
			{
				case colorThemeType.Dark:
					DrawImage(g, ConstraintImageLoader.PreviousIconBlack(), x, y, width, height);
					break;
				case colorThemeType.Light:
					DrawImage(g, ConstraintImageLoader.PreviousIconWhite(), x, y, width, height);
					break;
				default:
					if (isDarkBackground)
					{
						DrawImage(g, ConstraintImageLoader.PreviousIconBlack(), x, y, width, height);
					}
					else
					{
						DrawImage(g, ConstraintImageLoader.PreviousIconWhite(), x, y, width, height);
					}
					break;
			}
		}

		[SuppressMessage("System.Diagnostics.CodeAnalysis", "CA1505:AvoidUnmaintainableCodeRule", Justification = "Generated automatically.")]
		internal override bool IsVisibleInToolBar()
		{
			return true;
		}
		[SuppressMessage("System.Diagnostics.CodeAnalysis", "CA1505:AvoidUnmaintainableCodeRule", Justification = "Generated automatically.")]
		internal bool IsModified()
		{
			// Image is compared by reference through the object casts, while Name and ToolTipText
			// are compared as string values. Visible and Enabled follow the base class defaults.
			return ((object)Image != (object)DefaultImage) || (Name != DefaultName) || (ToolTipText != DefaultToolTipText) || (StyleMode != DefaultStyleMode) || (Visible != DefaultToolBarButton.DefaultVisible()) || (Enabled != DefaultToolBarButton.DefaultEnabled());
		}

	}
}
