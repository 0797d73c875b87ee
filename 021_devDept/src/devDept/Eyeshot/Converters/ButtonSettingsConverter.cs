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
    /// Class for ButtonSettings converter.
    /// </summary>
    public class ButtonSettingsConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Constructor of the class 
        /// </summary>
        public ButtonSettingsConverter()
        {
        }


        /// <summary>
        /// Determines if this converter can convert an object in the given source type to the native type of the converter.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A System.Type that represents the type you wish to convert to.</param>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Enables code generation of ButtonSettings as a constructor call.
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
            if (value is ButtonSettings && destinationType == typeof(InstanceDescriptor))
            {
                ButtonSettings buttonSettings = (ButtonSettings)value;

                // Order: Size, CornerRadius, Gap, HighlightColor. It must stay aligned with the
                // types array and with a public constructor of exactly that signature.
                object[] arguments = new object[] { buttonSettings.Size, buttonSettings.CornerRadius, buttonSettings.Gap, buttonSettings.HighlightColor };
                 Type[] types = new Type[] { typeof(int), typeof(int), typeof(int), typeof(Color) };

                // False makes this an incomplete descriptor, so other changed properties are
                // serialized as assignments after construction.
                return new InstanceDescriptor(typeof(ButtonSettings).GetConstructor(types), arguments, false);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }


        //Declare this object supports being created            
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            // True lets the property grid rebuild the object through CreateInstance after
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
            // Each of the four entries is unboxed by property name. A missing int or Color entry
            // throws.
            return new ButtonSettings((int)propertyValues[nameof(ButtonSettings.Size)], (int)propertyValues[nameof(ButtonSettings.CornerRadius)],
                (int)propertyValues[nameof(ButtonSettings.Gap)], (Color)propertyValues[nameof(ButtonSettings.HighlightColor)]);
        }


    }
}
