/*
 * Converts DisplayModeSettingsRendered for designers and property grids, building on the shaded
 * converter. GetDisplayModeSettingsProperties is virtual and the shaded converter overrides it, so
 * ConvertTo gets the seven base entries plus the shadow mode at 0..7. It then appends environment
 * mapping, planar reflection and shadow quality at 8..12, for thirteen constructor arguments in
 * all.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.ComponentModel;

namespace devDept.Eyeshot.Control.Converters
{
	using Graphics = devDept.Graphics;
	using Windows = System.Windows;

	/// <summary>
	/// DisplayModeSettingsRendered type converter.
	/// </summary>
	public class DisplayModeSettingsRenderedConverter : DisplayModeSettingsShadedConverter
	{
		public DisplayModeSettingsRenderedConverter() : base()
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
			if (value is DisplayModeSettingsRendered && destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
			{
				DisplayModeSettingsRendered val = (DisplayModeSettingsRendered)value;

				// Thirteen slots: 7 base values, 1 shadow mode and 5 rendered-only values.
				object[] properties = new object[13];
				Type[] types = new Type[13];

				GetDisplayModeSettingsProperties(types, properties, val);

				// Starts at 8 because the shaded override already wrote index 7. Starting at 7
				// would overwrite the shadow mode.
				int i = 8;
				types[i] = typeof(System.Windows.Media.ImageSource);
				properties[i++] = val.EnvironmentMappingImage;
				types[i] = typeof(bool);
				properties[i++] = val.EnvironmentMapping;
				types[i] = typeof(bool);
				properties[i++] = val.PlanarReflections;
				types[i] = typeof(float);
				properties[i++] = val.PlanarReflectionsIntensity;
				types[i] = typeof(Graphics.realisticShadowQualityType);
				properties[i++] = val.RealisticShadowQuality;

				return new System.ComponentModel.Design.Serialization.InstanceDescriptor(((Type)val.GetType()).GetConstructor(types), properties, false);
			}

			// Anything else goes to the shaded converter, which handles DisplayModeSettingsShaded
			// values itself.
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// Reads thirteen named values in the same order as ConvertTo, including the ShadowMode
			// inherited from the shaded settings. The environment image is read under the key
			// EnvironmentMappingWmp.
			return new DisplayModeSettingsRendered((bool)propertyValues["ShowEdges"],
									(edgeColorMethodType)propertyValues["EdgeColorMethod"],
									(Color)propertyValues["EdgeColor"],
									(float)propertyValues["EdgeThickness"],
									(float)propertyValues["SilhouetteThickness"],
									(silhouettesDrawingType)propertyValues["SilhouettesDrawingMode"],
									(bool)propertyValues["ShowInternalWires"],
									(Graphics.shadowType)propertyValues["ShadowMode"],
									(Windows.Media.ImageSource)propertyValues["EnvironmentMappingWmp"],
									(bool)propertyValues["EnvironmentMapping"],
									(bool)propertyValues["PlanarReflections"],									
									(float)propertyValues["PlanarReflectionsIntensity"],
									(Graphics.realisticShadowQualityType)propertyValues["RealisticShadowQuality"]);
		}
	}
}
