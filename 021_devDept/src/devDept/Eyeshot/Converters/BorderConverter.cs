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
    /// Class for BorderSettings converter.
    /// </summary>
    public class BorderConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Constructor of the Border converter class
        /// </summary>
        public BorderConverter()
        {
        }


        /// <summary>
        /// Determines if this converter can convert an object in the given source type to the native type of the converter.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A System.Type that represents the type you wish to convert to.</param>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // InstanceDescriptor is what the designer serializer asks for when it emits the value
            // as a constructor call in generated code.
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
            if (value is BorderSettings && destinationType == typeof(InstanceDescriptor))
            {
                BorderSettings borderSettings = (BorderSettings)value;

                // The argument order must match the types array and a public BorderSettings(Color,
                // int, bool) constructor. GetConstructor returns null if no such signature exists.
                object[] arguments = new object[] { borderSettings.Color, borderSettings.CornerRadius, borderSettings.Visible };
                Type[] types = new Type[] { typeof(Color), typeof(int), typeof(bool) };

                // The two-argument form marks the descriptor as complete, so no further property
                // assignments are emitted.
                return new InstanceDescriptor(typeof(BorderSettings).GetConstructor(types), arguments);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }


        /// <summary>
        /// Declare this object supports being created            
        /// </summary>
        /// <param name="context">Type context used to build the string representation</param>
        /// <returns>Always return true</returns>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            // True tells the property grid to rebuild the object through CreateInstance whenever a
            // sub-property is edited.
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
            // Entries are looked up by property name. Each one is unboxed directly, so a missing
            // entry or one of another type throws instead of falling back to a default.
            return new BorderSettings((Color)propertyValues[nameof(BorderSettings.Color)], (int)propertyValues[nameof(BorderSettings.CornerRadius)], (bool)propertyValues[nameof(BorderSettings.Visible)]);
        }


    }
}
