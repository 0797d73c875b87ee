using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using devDept.Graphics;
using System.Collections;

namespace devDept.Eyeshot.Converters
{
    /// <summary>
    /// Class for default toolbar button converter
    /// </summary>
    public class DefaultToolBarButtonConverter<T> : ToolBarButtonConverter where T:DefaultToolBarButton, new()
    {
        /// <summary>
        /// Constructor of the converter for default toolbar button class
        /// </summary>
        public DefaultToolBarButtonConverter()
        {
        }


        /// <summary>
        /// Determines if this converter can convert an object in the given source type to the native type of the converter.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A System.Type that represents the type you wish to convert to.</param>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Enables code generation of the button as a constructor call on T.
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
            if (value is T && destinationType == typeof(InstanceDescriptor))
            {
                T defaultToolBarButton = (T)value;

                // The four slots are filled by GetCommonProperties, which advances index by
                // reference. The constructor of T must take these four parameter types in the same
                // order.
                object[] arguments = new object[4];
                Type[] types = new Type[4];
                int index = 0;

                GetCommonProperties(types, arguments, defaultToolBarButton, ref index);

                // The constructor is looked up on T, not on DefaultToolBarButton, so each concrete
                // button type needs a matching public constructor.
                return new InstanceDescriptor(typeof(T).GetConstructor(types), arguments, false);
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
            // Unlike the other converters, this one builds the object with the parameterless
            // constructor that the new() constraint guarantees, then assigns the four properties.
            T returnObject = new T();
            returnObject.ToolTipText = (string)propertyValues[nameof(DefaultToolBarButton.ToolTipText)];
            // StyleMode is unboxed as ToolBarButton.styleType. The other three entries must
            // likewise be present with their exact types, or the cast throws.
            returnObject.StyleMode = (ToolBarButton.styleType)propertyValues[nameof(DefaultToolBarButton.StyleMode)];
            returnObject.Visible = (bool)propertyValues[nameof(DefaultToolBarButton.Visible)];
            returnObject.Enabled = (bool)propertyValues[nameof(DefaultToolBarButton.Enabled)];
            return returnObject;
        }


    }
}
