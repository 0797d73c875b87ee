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
    /// Defines a TypeConverter to convert <see cref="T:devDept.Eyeshot.Control.ToolBar" /> objects.
    /// </summary>
    public class ToolBarConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An  System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A  System.Type that represents the type you want to convert to.</param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext? context, Type destinationType)
        {
            // Declares InstanceDescriptor support so the toolbar is written as a constructor call.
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
            // Only a ToolBar bound for InstanceDescriptor is handled; other values go to the base
            // converter.
            if (value is ToolBar bar && destinationType == typeof(InstanceDescriptor))
            {
                // Buttons is passed as an array to match the ToolBarButton[] constructor
                // parameter; the value order must match the types array.
                object[] properties =
                {
                    bar.Position,
                    bar.Visible,
                    bar.Buttons.ToArray(),
                    bar.Margin,
                    bar.Padding,
                    bar.BackgroundColor,
                    bar.BackgroundCornerRadius,
                    bar.BackgroundBorderColor,
                    bar.BackgroundBorderWidth,
                };

                // The lookup needs a ToolBar constructor with exactly this parameter sequence.
                Type[] types =
                {
                    typeof(ToolBar.positionType),
                    typeof(bool),
                    typeof(ToolBarButton[]),
                    typeof(int),
                    typeof(int),
                    typeof(Color),
                    typeof(double),
                    typeof(Color),
                    typeof(double),
                };

                // A null result here happens when the types stop matching a ToolBar constructor.
                ConstructorInfo? constructor = typeof(ToolBar).GetConstructor(types);

                return new InstanceDescriptor(constructor, properties, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Creates an instance of the type that this  System.ComponentModel.TypeConverter is associated with, using the specified context, given a set of property values for the object.
        /// </summary>
        /// <param name="context">A type descriptor through which additional context can be provided.</param>
        /// <param name="propertyValues">A dictionary of new property values. The dictionary contains a series of name-value pairs, one for each property returned from the  System.ComponentModel.TypeConverter.GetProperties(System.Object) method.</param>
        /// <returns></returns>
        public override object? CreateInstance(ITypeDescriptorContext? context, IDictionary? propertyValues)
        {
            // We are expecting getting the same instance...
            ToolBar bar = (ToolBar)propertyValues![nameof(ToolBar.Owner)]!;

            // A new ToolBar is built only when Owner is null; otherwise the Owner instance is
            // returned unchanged.
            if (bar == null)
            {
                // The button list is converted to an array to match the constructor's
                // ToolBarButton[] parameter.
                ToolBarButtonList buttons = (ToolBarButtonList)propertyValues[nameof(ToolBar.Buttons)]!;

                return new ToolBar
                ((ToolBar.positionType)propertyValues[nameof(ToolBar.Position)]!,
                      (bool)propertyValues[nameof(ToolBar.Visible)]!,
                      buttons.ToArray(),
                      (int)propertyValues[nameof(ToolBar.Margin)]!,
                      (int)propertyValues[nameof(ToolBar.Padding)]!,
                      (Color)propertyValues[nameof(ToolBar.BackgroundColor)]!,
                      (double)propertyValues[nameof(ToolBar.BackgroundCornerRadius)]!,
                      (Color)propertyValues[nameof(ToolBar.BackgroundBorderColor)]!,
                      (double)propertyValues[nameof(ToolBar.BackgroundBorderWidth)]!);
            }
            else
                return bar;
        }
    }
}
