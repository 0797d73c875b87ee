using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;

namespace devDept.Eyeshot.Control.Converters
{
    /// <summary>
    /// Defines a TypeConverter to convert <see cref="T:devDept.Eyeshot.Control.ToolBarButton" /> objects.
    /// </summary>
    public class ToolBarButtonConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An  System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A  System.Type that represents the type you want to convert to.</param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext? context, Type destinationType)
        {
            // Declares InstanceDescriptor support so a button is written as a constructor call.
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
            // Only a ToolBarButton bound for InstanceDescriptor is handled; other values go to the
            // base converter.
            if (value is ToolBarButton button && destinationType == typeof(InstanceDescriptor))
            {
                // Eight slots: image and name, four common values, then the down and hover images.
                object[] properties = new object[8];
                Type[] types = new Type[8];

                int i = 0;
                types[i] = typeof(Image);
                properties[i++] = button.Image;
                types[i] = typeof(string);
                properties[i++] = button.Name;

                // Fills slots 2 to 5 and advances i to 6 through the ref parameter.
                GetCommonProperties(types, properties, button, ref i);

                types[i] = typeof(Image);
                properties[i++] = button.DownImage;
                types[i] = typeof(Image);
                properties[i++] = button.HoverImage;

                // The lookup needs a constructor matching Image, string, string, style, bool,
                // bool, Image, Image.
                System.Reflection.ConstructorInfo? constructor = typeof(ToolBarButton).GetConstructor(types);

                return new InstanceDescriptor(constructor, properties, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Writes four entries at count and advances count by 4, so the arrays need room from count
        /// to count + 3.
        /// </summary>
        protected static void GetCommonProperties(Type[] types, object[] properties, ToolBarButton button, ref int count)
        {
            types[count] = typeof(string);
            properties[count++] = button.ToolTipText;
            types[count] = typeof(ToolBarButton.styleType);
            properties[count++] = button.StyleMode;
            types[count] = typeof(bool);
            properties[count++] = button.Visible;
            types[count] = typeof(bool);
            properties[count++] = button.Enabled;
        }

        /// <summary>
        /// Returns whether changing a value on this object requires a call to  System.ComponentModel.TypeConverter.CreateInstance(System.Collections.IDictionary) to create a new value.
        /// </summary>
        /// <param name="context">A type descriptor through which additional context can be provided.</param>
        /// <returns></returns>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext? context)
        {
            // Rebuilding through CreateInstance is enabled only when the button is edited as a
            // property of a ProgressBar; elsewhere the base decision applies.
            if (context is not null && context.Instance is ProgressBar) return true;

            // Other contexts, including a null context, fall back to the base behaviour.
            return base.GetCreateInstanceSupported(context);
        }

        /// <summary>
        /// Creates an instance of the type that this  System.ComponentModel.TypeConverter is associated with, using the specified context, given a set of property values for the object.
        /// </summary>
        /// <param name="context">A type descriptor through which additional context can be provided.</param>
        /// <param name="propertyValues">A dictionary of new property values. The dictionary contains a series of name-value pairs, one for each property returned from the <see cref="M:System.ComponentModel.TypeConverter.GetProperties(System.Object)" /> method.</param>
        /// <returns></returns>
        public override object? CreateInstance(ITypeDescriptorContext? context, IDictionary? propertyValues)
        {
            // The argument order matches the slots written in ConvertTo.
            return new ToolBarButton
            ((Image)propertyValues![nameof(ToolBarButton.Image)]!,
                  (string)propertyValues[nameof(ToolBarButton.Name)]!,
                  (string)propertyValues[nameof(ToolBarButton.ToolTipText)]!,
                  (ToolBarButton.styleType)propertyValues[nameof(ToolBarButton.StyleMode)]!,
                  (bool)propertyValues[nameof(ToolBarButton.Visible)]!,
                  (bool)propertyValues[nameof(ToolBarButton.Enabled)]!,
                  (Image)propertyValues[nameof(ToolBarButton.DownImage)]!,
                  (Image)propertyValues[nameof(ToolBarButton.HoverImage)]!);
        }
    }
}
