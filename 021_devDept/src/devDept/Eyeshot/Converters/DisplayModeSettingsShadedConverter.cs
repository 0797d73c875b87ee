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
    public class DisplayModeSettingsShadedConverter : DisplayModeSettingsConverter
    {
        /// <summary>
        /// Constructor of the class 
        /// </summary>
        public DisplayModeSettingsShadedConverter()
        {
        }


        /// <summary>
        /// Determines if this converter can convert an object in the given source type to the native type of the converter.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A System.Type that represents the type you wish to convert to.</param>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Enables code generation of shaded settings as a constructor call.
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
            if (value is DisplayModeSettingsShaded && destinationType == typeof(InstanceDescriptor))
            {
                DisplayModeSettingsShaded displatyMode = (DisplayModeSettingsShaded)value;
                // Eight slots: seven common members plus ShadowMode at index 7, written by the
                // override below.
                object[] arguments = new object[8];
                Type[] types = new Type[8];

                GetDisplayModeSettingsProperties(types, arguments, displatyMode);

                // The constructor is looked up on the runtime type, which lets the rendered
                // converter reuse this path through the base call.
                return new InstanceDescriptor(value.GetType().GetConstructor(types), arguments, false);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Fills 0–6 through the base, then ShadowMode at 7. The cast requires displayMode to be
        /// DisplayModeSettingsShaded or a subtype.
        /// </summary>
        protected override void GetDisplayModeSettingsProperties(Type[] types, object[] properties, DisplayModeSettings displayMode)
        {
            base.GetDisplayModeSettingsProperties(types, properties, displayMode);
            int index = 7;
            types[index] = typeof(shadowType);
            // index is not incremented, because nothing more is written here. Subclasses continue
            // from 8 themselves.
            properties[index] = ((DisplayModeSettingsShaded)displayMode).ShadowMode;
        }


        /// <summary>
        /// Recreates the object value from the intermediate serialized data
        /// </summary>
        /// <param name="context">Type context used to build the string representation</param>
        /// <param name="propertyValues">Intermediate values. The objects must be serializable</param>
        /// <returns>A new instance of the object based on the intermediate values</returns>
        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            // Eight entries are unboxed by property name, with ShadowMode last. A missing entry
            // throws.
            return new DisplayModeSettingsShaded((bool)propertyValues[nameof(DisplayModeSettings.ShowEdges)], (edgeColorMethodType)propertyValues[nameof(DisplayModeSettings.EdgeColorMethod)],
                (Color)propertyValues[nameof(DisplayModeSettings.EdgeColor)], (float)propertyValues[nameof(DisplayModeSettings.EdgeThickness)], (float)propertyValues[nameof(DisplayModeSettings.SilhouetteThickness)],
                (silhouettesDrawingType)propertyValues[nameof(DisplayModeSettings.SilhouettesDrawingMode)], (bool)propertyValues[nameof(DisplayModeSettings.ShowInternalWires)],
                (shadowType)propertyValues[nameof(DisplayModeSettingsShaded.ShadowMode)]);
        }


    }
}
