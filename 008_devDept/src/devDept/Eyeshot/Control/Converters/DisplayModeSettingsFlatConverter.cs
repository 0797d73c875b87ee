/*
 * Extends the display-mode converter for DisplayModeSettingsFlat by appending the flat color
 * method as an eighth constructor argument. This applies both when writing designer code and when
 * rebuilding from grid values.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.ComponentModel;

namespace devDept.Eyeshot.Control.Converters
{
	/// <summary>
	/// DisplayModeSettingsFlat type converter.
	/// </summary>
	public class DisplayModeSettingsFlatConverter : DisplayModeSettingsConverter
	{
		public DisplayModeSettingsFlatConverter() : base()
		{
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (value is DisplayModeSettingsFlat && destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
			{
				DisplayModeSettingsFlat val = (DisplayModeSettingsFlat)value;

				object[] properties = new object[8];
				Type[] types = new Type[8];

				// This class does not override the helper, so it fills 0..6 and leaves index 7 for
				// the color method.
				GetDisplayModeSettingsProperties(types, properties, val);

				int i = 7;
				types[i] = typeof(flatColorMethodType);
				properties[i++] = val.ColorMethod;

				return new System.ComponentModel.Design.Serialization.InstanceDescriptor(((Type)val.GetType()).GetConstructor(types), properties, false);
			}

			// Values that are not DisplayModeSettingsFlat, and other destination types, fall
			// through to the base converter.
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// Takes the same seven base values as the parent, with ColorMethod last.
			return new DisplayModeSettingsFlat((bool)propertyValues["ShowEdges"],
									(edgeColorMethodType)propertyValues["EdgeColorMethod"],
									(Color)propertyValues["EdgeColor"],
									(float)propertyValues["EdgeThickness"],
									(float)propertyValues["SilhouetteThickness"],
									(silhouettesDrawingType)propertyValues["SilhouettesDrawingMode"],
									(bool)propertyValues["ShowInternalWires"],
									(flatColorMethodType)propertyValues["ColorMethod"]);
		}
	}
}
