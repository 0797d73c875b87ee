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
    /// Defines a TypeConverter to convert <see cref="T:devDept.Eyeshot.Control.ProgressBar" /> objects.
    /// </summary>
    public class ProgressBarConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An  System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A  System.Type that represents the type you want to convert to.</param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Reporting InstanceDescriptor support is what lets the designer emit this object as a
            // single constructor call in generated code.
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
            // Only ProgressBar values bound for InstanceDescriptor take this path; every other
            // pair falls through to the base converter.
            if (value is ProgressBar bar && destinationType == typeof(InstanceDescriptor))
            {
                // The order of these values must match the types array below and the constructor's
                // parameter order, since the descriptor passes them positionally.
                object[] properties =
                {
                    bar.StyleMode,
                    bar.Value,
                    bar.Text,
                    bar.TextColor,
                    bar.TextBackgroundColor,
                    bar.Color,
                    bar.DrawScale,
                    bar.Visible,
                    bar.CancelButton,
                    bar.Lighting,
                    bar.ThicknessFactor,
                    bar.LengthFactor,
                    bar.ShowPercentText,
                };

                // GetConstructor matches this exact sequence; reordering or changing any entry
                // without a matching constructor yields null and the descriptor cannot describe a
                // call.
                Type[] types =
                {
                    typeof(ProgressBar.styleType),
                    typeof(int),
                    typeof(string),
                    typeof(Color),
                    typeof(Color),
                    typeof(Color),
                    typeof(double),
                    typeof(bool),
                    typeof(ToolBarButton),
                    typeof(bool),
                    typeof(double),
                    typeof(double),
                    typeof(bool),
                };

                ConstructorInfo? constructor = typeof(ProgressBar).GetConstructor(types);

                // Passing false marks the constructor call as not fully describing the object, so
                // the designer may also serialize remaining properties individually.
                return new InstanceDescriptor(constructor, properties, false);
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
            // Returning true makes the property grid rebuild the whole object through
            // CreateInstance whenever a child property is edited.
            return true;
        }

        /// <summary>
        /// Creates an instance of the type that this  System.ComponentModel.TypeConverter is associated with, using the specified context, given a set of property values for the object.
        /// </summary>
        /// <param name="context">A type descriptor through which additional context can be provided.</param>
        /// <param name="propertyValues">A dictionary of new property values. The dictionary contains a series of name-value pairs, one for each property returned from the <see cref="M:System.ComponentModel.TypeConverter.GetProperties(System.Object)" /> method.</param>
        /// <returns></returns>
        public override object? CreateInstance(ITypeDescriptorContext? context, IDictionary? propertyValues)
        {
            // Value is read only if present and defaults to 0 otherwise; every other key is cast
            // directly, so a missing one throws.
            int value = propertyValues!.Contains(nameof(ProgressBar.Value))
                ? (int)propertyValues[nameof(ProgressBar.Value)]!
                : 0;

            // Arguments follow the same order as the types array used for serialization, so both
            // lists must change together.
            return new ProgressBar
            (
                (ProgressBar.styleType)propertyValues![nameof(ProgressBar.StyleMode)]!,
                value,
                (string)propertyValues[nameof(ProgressBar.Text)]!,
                (Color)propertyValues[nameof(ProgressBar.TextColor)]!,
                (Color)propertyValues[nameof(ProgressBar.TextBackgroundColor)]!,
                (Color)propertyValues[nameof(ProgressBar.Color)]!,
                (double)propertyValues[nameof(ProgressBar.DrawScale)]!,
                (bool)propertyValues[nameof(ProgressBar.Visible)]!,
                (ToolBarButton)propertyValues[nameof(ProgressBar.CancelButton)]!,
                (bool)propertyValues[nameof(ProgressBar.Lighting)]!,
                (double)propertyValues[nameof(ProgressBar.ThicknessFactor)]!,
                (double)propertyValues[nameof(ProgressBar.LengthFactor)]!,
                (bool)propertyValues[nameof(ProgressBar.ShowPercentText)]!
            );
        }
    }
}
