using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Reflection;

namespace devDept.Eyeshot.Control.Converters
{
    /// <summary>
    /// Defines a TypeConverter to convert <see cref="T:devDept.Eyeshot.Control.ScaleBar" /> objects.
    /// </summary>
    public class ScaleBarConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An  System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A  System.Type that represents the type you want to convert to.</param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext? context, Type destinationType)
        {
            // Declares InstanceDescriptor support so the scale bar is written as a constructor
            // call.
            if (destinationType == typeof(InstanceDescriptor)) return true;

            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An  System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
        /// <param name="culture">A CultureInfo.</param>
        /// <param name="value">The  System.Object to convert.</param>
        /// <param name="destinationType">The  System.Type to convert the value parameter to.</param>
        /// <returns>A  System.Object that represents the converted value.</returns>
        public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
        {
            // Only a ScaleBar bound for InstanceDescriptor is handled; other values go to the base
            // converter.
            if (value is ScaleBar scaleBar && destinationType == typeof(InstanceDescriptor))
            {
                // Seven slots match the seven-parameter ScaleBar constructor located below.
                int count = 7;

                object[] properties = new object[count];
                Type[] types = new Type[count];

                int i = 0;
                types[i] = typeof(bool);
                properties[i++] = scaleBar.Visible;
                types[i] = typeof(Color);
                properties[i++] = scaleBar.BackgroundColor1;
                types[i] = typeof(Color);
                properties[i++] = scaleBar.BackgroundColor2;
                types[i] = typeof(Color);
                properties[i++] = scaleBar.TextColor;
                types[i] = typeof(string);
                properties[i++] = scaleBar.FormatString;
                types[i] = typeof(bool);
                properties[i++] = scaleBar.Lighting;
                types[i] = typeof(ScaleBar.styleType);
                properties[i++] = scaleBar.StyleMode;

                // The types filled above must line up with a ScaleBar constructor, or the lookup
                // returns null.
                ConstructorInfo? constructor = typeof(ScaleBar).GetConstructor(types);

                return new InstanceDescriptor(constructor, properties, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Creates an instance of the type that this  System.ComponentModel.TypeConverter is associated with, using the specified context, given a set of property values for the object.
        /// </summary>
        /// <param name="context">A type descriptor through which additional context can be provided.</param>
        /// <param name="propertyValues">A dictionary of new property values. The dictionary contains a series of name-value pairs, one for each property returned from the <see cref="M:System.ComponentModel.TypeConverter.GetProperties(System.Object)" /> method.</param>
        /// <returns></returns>
        public override object? CreateInstance(ITypeDescriptorContext? context, IDictionary? propertyValues)
        {
            // An Owner entry in the dictionary, if set, is returned as-is, and no new ScaleBar is
            // built.
            ScaleBar scaleBar = (ScaleBar)propertyValues![nameof(ScaleBar.Owner)]!;

            // A new ScaleBar is built only when Owner is null, with the arguments in the order
            // ConvertTo writes them.
            if (scaleBar == null)
                scaleBar = new ScaleBar
                ((bool)propertyValues[nameof(ScaleBar.Visible)]!,
                      (Color)propertyValues[nameof(ScaleBar.BackgroundColor1)]!,
                      (Color)propertyValues[nameof(ScaleBar.BackgroundColor2)]!,
                      (Color)propertyValues[nameof(ScaleBar.TextColor)]!,
                      (string)propertyValues[nameof(ScaleBar.FormatString)]!,
                      (bool)propertyValues[nameof(ScaleBar.Lighting)]!,
                      (ScaleBar.styleType)propertyValues[nameof(ScaleBar.StyleMode)]!);

            return scaleBar!;
        }
    }
}
