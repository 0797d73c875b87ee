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
    /// Defines a TypeConverter to convert <see cref="SimulationTimeLine" /> objects.
    /// </summary>
    public class SimulationTimeLineConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An  System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A  System.Type that represents the type you want to convert to.</param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext? context, Type destinationType)
        {
            // Declares InstanceDescriptor support so the timeline is written as a constructor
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
            // Only a SimulationTimeLine bound for InstanceDescriptor is handled; other values go
            // to the base converter.
            if (value is SimulationTimeLine timeLine && destinationType == typeof(InstanceDescriptor))
            {
                // Eight slots: five colours, draw scale, visibility and thickness factor.
                object[] properties = new object[8];
                Type[] types = new Type[8];

                int i = 0;
                types[i] = typeof(Color);
                properties[i++] = timeLine.ThumbColor;
                types[i] = typeof(Color);
                properties[i++] = timeLine.HoveringColor;
                types[i] = typeof(Color);
                properties[i++] = timeLine.Color;
                types[i] = typeof(Color);
                properties[i++] = timeLine.CollisionColor;
                types[i] = typeof(Color);
                properties[i++] = timeLine.RapidColor;
                types[i] = typeof(double);
                properties[i++] = timeLine.DrawScale;
                types[i] = typeof(bool);
                properties[i++] = timeLine.Visible;
                types[i] = typeof(double);
                properties[i++] = timeLine.ThicknessFactor;

                // The lookup requires a constructor with exactly this parameter sequence.
                ConstructorInfo? constructor = typeof(SimulationTimeLine).GetConstructor(types);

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
            // Editing any property rebuilds the timeline through CreateInstance.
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
            // The argument order mirrors the types array in ConvertTo.
            return new SimulationTimeLine
            ((Color)propertyValues![nameof(SimulationTimeLine.ThumbColor)]!,
                  (Color)propertyValues[nameof(SimulationTimeLine.HoveringColor)]!,
                  (Color)propertyValues[nameof(SimulationTimeLine.Color)]!,
                  (Color)propertyValues[nameof(SimulationTimeLine.CollisionColor)]!,
                  (Color)propertyValues[nameof(SimulationTimeLine.RapidColor)]!,
                  (double)propertyValues[nameof(SimulationTimeLine.DrawScale)]!,
                  (bool)propertyValues[nameof(SimulationTimeLine.Visible)]!,
                  (double)propertyValues[nameof(SimulationTimeLine.ThicknessFactor)]!);
        }
    }
}
