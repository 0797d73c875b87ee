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
    public class DisplayModeSettingsFlatConverter : DisplayModeSettingsConverter
    {
        /// <summary>
        /// Constructor of the class 
        /// </summary>
        public DisplayModeSettingsFlatConverter()
        {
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
            // Checked before falling back to the base, which would otherwise describe only the
            // seven common members.
            if (value is DisplayModeSettingsFlat && destinationType == typeof(InstanceDescriptor))
            {
                DisplayModeSettingsFlat displatyMode = (DisplayModeSettingsFlat)value;
                // Eight slots: the base fills 0–6, and ColorMethod goes in 7.
                object[] arguments = new object[8];
                Type[] types = new Type[8];

                GetDisplayModeSettingsProperties(types, arguments, displatyMode);


                // Index 7 is the first slot after the seven written by the base helper.
                int index = 7;
                types[index] = typeof(flatColorMethodType);
                arguments[index++] = displatyMode.ColorMethod;

                // The constructor is looked up on the runtime type with all eight parameter types.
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
            // The first seven keys use DisplayModeSettings names. This matches because they name
            // the same inherited properties.
            return new DisplayModeSettingsFlat((bool)propertyValues[nameof(DisplayModeSettings.ShowEdges)], (edgeColorMethodType)propertyValues[nameof(DisplayModeSettings.EdgeColorMethod)],
                (Color)propertyValues[nameof(DisplayModeSettings.EdgeColor)], (float)propertyValues[nameof(DisplayModeSettings.EdgeThickness)], (float)propertyValues[nameof(DisplayModeSettings.SilhouetteThickness)],
                (silhouettesDrawingType)propertyValues[nameof(DisplayModeSettings.SilhouettesDrawingMode)], (bool)propertyValues[nameof(DisplayModeSettings.ShowInternalWires)],
                (flatColorMethodType)propertyValues[nameof(DisplayModeSettingsFlat.ColorMethod)]);
        }


    }
}
