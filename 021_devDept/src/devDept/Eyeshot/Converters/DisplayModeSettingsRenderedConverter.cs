using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Drawing;
using devDept.Graphics;
using devDept.Geometry;
using System.Collections;

namespace devDept.Eyeshot.Converters
{
    /// <summary>
    /// Class of the display mode settings converter.
    /// </summary>
    public class DisplayModeSettingsRenderedConverter : DisplayModeSettingsShadedConverter
    {
        /// <summary>
        /// Constructor of the class 
        /// </summary>
        public DisplayModeSettingsRenderedConverter()
        {
        }


        /// <summary>
        /// Determines if this converter can convert an object in the given source type to the native type of the converter.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A System.Type that represents the type you wish to convert to.</param>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Enables code generation of rendered settings as a constructor call.
            if (destinationType == typeof(InstanceDescriptor))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }


        /// <summary>
        /// Converts the specified value into an object of the specified type.
        /// </summary>
        /// <param name="context">Provides a format context.</param>
        /// <param name="culture">A System.Globalization.CultureInfo that specifies the culture of the resulting string.</param>
        /// <param name="value">The object to convert.</param>
        /// <param name="destinationType">A System.Type that represents the type you wish to convert to.</param>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is DisplayModeSettingsRendered && destinationType == typeof(InstanceDescriptor))
            {
                DisplayModeSettingsRendered displatyMode = (DisplayModeSettingsRendered)value;
                // Thirteen slots. The inherited helper (the shaded override) fills 0–7, ending
                // with ShadowMode, and 8–12 are appended here.
                object[] arguments = new object[13];
                Type[] types = new Type[13];

                GetDisplayModeSettingsProperties(types, arguments, displatyMode);

                // Starts at 8 because the shaded override has already written index 7.
                int index = 8;
                types[index] = typeof(System.Windows.Media.ImageSource);
                arguments[index++] = displatyMode.EnvironmentMappingImage;
                types[index] = typeof(bool);
                arguments[index++] = displatyMode.EnvironmentMapping;
                types[index] = typeof(bool);
                arguments[index++] = displatyMode.PlanarReflections;
                types[index] = typeof(float);
                arguments[index++] = displatyMode.PlanarReflectionsIntensity;
                types[index] = typeof(realisticShadowQualityType);
                arguments[index++] = displatyMode.RealisticShadowQuality;

                // The constructor is found on the runtime type with all thirteen parameter types,
                // so a derived type needs a matching public constructor.
                return new InstanceDescriptor(value.GetType().GetConstructor(types), arguments, false);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }


        /// <summary>
        /// Recreates the object value from the intermediate serialized data
        /// </summary>
        /// <param name="context">Type context used to build the string representation</param>
        /// <param name="propertyValues">Intermediate values. The objects must be serializable</param>
        /// <returns>A new instance of the object based on the intermediate values</returns>
        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            // Thirteen entries are read by property name and unboxed directly. A missing
            // value-typed entry throws.
            return new DisplayModeSettingsRendered((bool)propertyValues[nameof(DisplayModeSettings.ShowEdges)], (edgeColorMethodType)propertyValues[nameof(DisplayModeSettings.EdgeColorMethod)],
                (Color)propertyValues[nameof(DisplayModeSettings.EdgeColor)], (float)propertyValues[nameof(DisplayModeSettings.EdgeThickness)], (float)propertyValues[nameof(DisplayModeSettings.SilhouetteThickness)],
                (silhouettesDrawingType)propertyValues[nameof(DisplayModeSettings.SilhouettesDrawingMode)], (bool)propertyValues[nameof(DisplayModeSettings.ShowInternalWires)],
                (shadowType)propertyValues[nameof(DisplayModeSettingsShaded.ShadowMode)], (System.Windows.Media.ImageSource)propertyValues[nameof(DisplayModeSettingsRendered.EnvironmentMappingImage)],
                (bool)propertyValues[nameof(DisplayModeSettingsRendered.EnvironmentMapping)], (bool)propertyValues[nameof(DisplayModeSettingsRendered.PlanarReflections)],
                (float)propertyValues[nameof(DisplayModeSettingsRendered.PlanarReflectionsIntensity)], (realisticShadowQualityType)propertyValues[nameof(DisplayModeSettingsRendered.RealisticShadowQuality)]);
        }


    }
}
