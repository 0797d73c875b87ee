using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Reflection;

namespace devDept.Eyeshot.Control.Converters
{
    /// <summary>
    /// Defines a TypeConverter to convert <see cref="SelectionBoxColorsSettings" /> objects.
    /// </summary>
    public class SelectionBoxColorsConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An  System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A  System.Type that represents the type you want to convert to.</param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext? context, Type destinationType)
        {
            // Declares InstanceDescriptor support so selection box colours are written as a
            // constructor call.
            if (destinationType == typeof(InstanceDescriptor)) return true;

            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An  System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
        /// <param name="culture">A  System.Globalization.CultureInfo object. If null is passed, the current culture is assumed.</param>
        /// <param name="value">The  System.Object to convert.</param>
        /// <param name="destinationType">The  System.Type to convert the value parameter to.</param>
        /// <returns>A  System.Object that represents the converted value.</returns>
        public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
        {
            // Only SelectionBoxColorsSettings bound for InstanceDescriptor are handled; other
            // values go to the base converter.
            if (value is SelectionBoxColorsSettings box && destinationType == typeof(InstanceDescriptor))
            {
                // Four slots match the four-parameter constructor; the same variable is reset and
                // reused as the fill index.
                int count = 4;

                object[] properties = new object[count];
                Type[] types = new Type[count];

                count = 0;

                types[count] = typeof(Color);
                properties[count++] = box.Crossing;
                types[count] = typeof(Color);
                properties[count++] = box.Enclosed;
                types[count] = typeof(Color);
                properties[count++] = box.Visible;
                types[count] = typeof(bool);
                properties[count++] = box.BorderXOR;

                // The lookup needs a constructor taking three Colors and a bool in this order.
                ConstructorInfo? constructor = typeof(SelectionBoxColorsSettings).GetConstructor(types);

                // This overload marks the constructor call as complete, unlike the other
                // converters here, which pass false.
                return new InstanceDescriptor(constructor, properties);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Returns whether changing a value on this object requires a call to  System.ComponentModel.TypeConverter.CreateInstance(System.Collections.IDictionary) to create a new value.
        /// </summary>
        /// <param name="context">A type descriptor through which additional context can be provided.</param>
        /// <returns></returns>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext? context)
        {
            // Editing any colour rebuilds the settings through CreateInstance.
            return true;
        }

        /// <summary>
        /// Creates an instance of the type that this  System.ComponentModel.TypeConverter is associated with, using the specified context, given a set of property values for the object.
        /// </summary>
        /// <param name="context">A type descriptor through which additional context can be provided.</param>
        /// <param name="propertyValues">A dictionary of new property values. The dictionary contains a series of name-value pairs, one for each property returned from the  System.ComponentModel.TypeConverter.GetProperties(System.Object) method.</param>
        /// <returns></returns>
        public override object? CreateInstance(ITypeDescriptorContext? context, IDictionary? propertyValues)
        {
            // The argument order matches the types array in ConvertTo: Crossing, Enclosed,
            // Visible, then BorderXOR.
            return new SelectionBoxColorsSettings
            (
                (Color)propertyValues![nameof(SelectionBoxColorsSettings.Crossing)]!,
                (Color)propertyValues[nameof(SelectionBoxColorsSettings.Enclosed)]!,
                (Color)propertyValues[nameof(SelectionBoxColorsSettings.Visible)]!,
                (bool)propertyValues[nameof(SelectionBoxColorsSettings.BorderXOR)]!
            );
        }
    }
}
