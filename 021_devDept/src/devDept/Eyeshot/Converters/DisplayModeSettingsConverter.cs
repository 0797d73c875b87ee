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
    public class DisplayModeSettingsConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Constructor of the class 
        /// </summary>
        public DisplayModeSettingsConverter()
        {
        }


        /// <summary>
        /// Determines if this converter can convert an object in the given source type to the native type of the converter.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A System.Type that represents the type you wish to convert to.</param>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Enables code generation of display-mode settings as a constructor call.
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
            if (value is DisplayModeSettings && destinationType == typeof(InstanceDescriptor))
            {
                DisplayModeSettings displatyMode = (DisplayModeSettings)value;
                // Seven slots, filled by GetDisplayModeSettingsProperties. Derived converters
                // allocate larger arrays and append after index 6.
                object[] arguments = new object[7];
                Type[] types = new Type[7];

                GetDisplayModeSettingsProperties(types, arguments, displatyMode);

                // value.GetType() is used so that the constructor is found on the runtime type
                // rather than always on DisplayModeSettings.
                return new InstanceDescriptor(value.GetType().GetConstructor(types), arguments, false);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Virtual fill of slots 0–6 in constructor order. Overrides call this first and then write
        /// from index 7.
        /// </summary>
        protected virtual void GetDisplayModeSettingsProperties(Type[] types, object[] properties, DisplayModeSettings displayMode)
        {
            int index = 0;
            types[index] = typeof(bool);
            properties[index++] = displayMode.ShowEdges;
            types[index] = typeof(edgeColorMethodType);
            properties[index++] = displayMode.EdgeColorMethod;
            types[index] = typeof(Color);
            properties[index++] = displayMode.EdgeColor;
            types[index] = typeof(float);
            properties[index++] = displayMode.EdgeThickness;
            types[index] = typeof(float);
            properties[index++] = displayMode.SilhouetteThickness;
            types[index] = typeof(silhouettesDrawingType);
            properties[index++] = displayMode.SilhouettesDrawingMode;
            types[index] = typeof(bool);
            properties[index++] = displayMode.ShowInternalWires;
        }


        /// <summary>
        /// Declare this object supports being created            
        /// </summary>
        /// <param name="context">Type context used to build the string representation</param>
        /// <returns>Always return true</returns>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            // True lets the property grid rebuild the settings through CreateInstance after
            // sub-property edits.
            return true;
        }


        /// <summary>
        /// Recreates the object value from the intermediate serialized data
        /// </summary>
        /// <param name="context">Type context used to build the string representation</param>
        /// <param name="propertyValues">Intermediate values. The objects must be serializable</param>
        /// <returns>A new instance of the object based on the intermediate values</returns>
        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            // Seven entries are unboxed by property name. EdgeThickness and SilhouetteThickness
            // must be stored as float.
            return new DisplayModeSettings((bool)propertyValues[nameof(DisplayModeSettings.ShowEdges)], (edgeColorMethodType)propertyValues[nameof(DisplayModeSettings.EdgeColorMethod)],
                (Color)propertyValues[nameof(DisplayModeSettings.EdgeColor)], (float)propertyValues[nameof(DisplayModeSettings.EdgeThickness)], (float)propertyValues[nameof(DisplayModeSettings.SilhouetteThickness)],
                (silhouettesDrawingType)propertyValues[nameof(DisplayModeSettings.SilhouettesDrawingMode)], (bool)propertyValues[nameof(DisplayModeSettings.ShowInternalWires)]);
        }


    }
}
