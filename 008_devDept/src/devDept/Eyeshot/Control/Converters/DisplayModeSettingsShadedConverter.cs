/*
 * Adds the shadow mode to display-mode conversion. The override of
 * GetDisplayModeSettingsProperties writes the seven base entries and then the shadow mode at index
 * 7. That override also runs when the derived rendered converter calls the helper. CreateInstance
 * builds a DisplayModeSettingsShaded from eight named values.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.ComponentModel;

namespace devDept.Eyeshot.Control.Converters
{
	using Graphics = devDept.Graphics;

	/// <summary>
	/// DisplayModeSettingsShaded type converter.
	/// </summary>
	public class DisplayModeSettingsShadedConverter : DisplayModeSettingsConverter
	{
		public DisplayModeSettingsShadedConverter() : base()
		{
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (value is DisplayModeSettingsShaded && destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
			{
				DisplayModeSettingsShaded val = (DisplayModeSettingsShaded)value;

				// Eight slots: seven from the base helper plus ShadowMode.
				object[] properties = new object[8];
				Type[] types = new Type[8];

				GetDisplayModeSettingsProperties(types, properties, val);

				return new System.ComponentModel.Design.Serialization.InstanceDescriptor(((Type)val.GetType()).GetConstructor(types), properties, false);
			}

			// Other values go to DisplayModeSettingsConverter, which still handles a plain
			// DisplayModeSettings.
			return base.ConvertTo(context, culture, value, destinationType);
		}

		protected override void GetDisplayModeSettingsProperties(Type[] types, object[] properties, DisplayModeSettings displayMode)
		{
			base.GetDisplayModeSettingsProperties(types, properties, displayMode);

			// Index 7 is the first slot after the base helper's 0..6. The cast requires
			// displayMode to be a DisplayModeSettingsShaded or a subclass, or it throws
			// InvalidCastException.
			int i = 7;
			types[i] = typeof(Graphics.shadowType);
			properties[i] = ((DisplayModeSettingsShaded)displayMode).ShadowMode;
		}

		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// Argument order matches the eight types written by ConvertTo.
			return new DisplayModeSettingsShaded((bool)propertyValues["ShowEdges"],
									(edgeColorMethodType)propertyValues["EdgeColorMethod"],
									(Color)propertyValues["EdgeColor"],
									(float)propertyValues["EdgeThickness"],
									(float)propertyValues["SilhouetteThickness"],
									(silhouettesDrawingType)propertyValues["SilhouettesDrawingMode"],
									(bool)propertyValues["ShowInternalWires"],
									(Graphics.shadowType)propertyValues["ShadowMode"]);
		}
	}
}
