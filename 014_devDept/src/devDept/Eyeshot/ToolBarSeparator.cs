/*
 * A toolbar separator built on DefaultToolBarButton, converted by a type converter specialised for
 * it. The static constructor changes the dependency property defaults for this type. The
 * parameterless constructor chains to the public one with the separator style and the base
 * defaults for visible and enabled. The public one fixes the control name and passes null as the
 * base's first argument.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel;
using devDept.Eyeshot.Converters;

namespace devDept.Eyeshot
{
	/// <summary>
	/// Derives from System.Windows.Control.
	/// </summary>
	[TypeConverter(typeof(DefaultToolBarButtonConverter<ToolBarSeparator>))]
	public sealed class ToolBarSeparator : DefaultToolBarButton
	{
		#region Constructors

		/// <summary>Default Constructor</summary>
		public ToolBarSeparator() : this("ToolBarSeparatorControl", ToolBarButton.styleType.Separator, DefaultVisible, DefaultEnabled) {}

		/// <summary>
		/// Runs once before the type is first used, so the default overrides are set before any
		/// instance exists.
		/// </summary>
		static ToolBarSeparator()
		{
			// OverrideMetadata with typeof(ToolBarSeparator) changes the defaults only for this
			// type, so other DefaultToolBarButton types keep theirs.
			StyleModeProperty.OverrideMetadata(typeof(ToolBarSeparator), new FrameworkPropertyMetadata(ToolBarButton.styleType.Separator));
			NameProperty.OverrideMetadata(typeof(ToolBarSeparator), new FrameworkPropertyMetadata("ToolBarSeparatorControl"));
			// The default tooltip is the same string that the parameterless constructor passes as
			// toolTipText.
			ToolTipTextProperty.OverrideMetadata(typeof(ToolBarSeparator), new FrameworkPropertyMetadata("ToolBarSeparatorControl"));
		}

		#region ### PUBLIC ###

		/// <summary>Public Constructor</summary>
		public ToolBarSeparator(string toolTipText, ToolBarButton.styleType style, bool visible, bool enabled)
			: base(null, "ToolBarSeparatorControl", toolTipText, style, visible, enabled) { }

		#endregion ### PUBLIC ###

		#endregion

	}
}
