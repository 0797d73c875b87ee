using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace devDept.Eyeshot.Control.Converters
{
    /// <summary>
    /// Defines a TypeConverter to convert <see cref="Viewport.SavedViewsManager" /> objects.
    /// </summary>
    public class SavedViewsConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An  System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A  System.Type that represents the type you want to convert to.</param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext? context, Type destinationType)
        {
            // Declares InstanceDescriptor support so the manager is written as a constructor call.
            if (destinationType == typeof(InstanceDescriptor)) return true;

            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An  System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
        /// <param name="culture">A  System.Globalization.CultureInfo. If null is passed, the current culture is assumed.</param>
        /// <param name="value">The  System.Object to convert.</param>
        /// <param name="destinationType">The  System.Type to convert the value parameter to.</param>
        /// <returns>A  System.Object that represents the converted value.</returns>
        public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
        {
            // Only a SavedViewsManager bound for InstanceDescriptor is handled; anything else goes
            // to the base converter.
            if (value is Viewport.SavedViewsManager manager && destinationType == typeof(InstanceDescriptor))
            {
                // MaximumNumber is the only state written, so any other state of the manager is
                // not part of the generated constructor call.
                object[] properties = { manager.MaximumNumber };

                Type[] types = { typeof(int) };

                // Requires a public constructor taking a single int.
                System.Reflection.ConstructorInfo? constructor = typeof(Viewport.SavedViewsManager).GetConstructor(types);

                return new InstanceDescriptor(constructor, properties, false);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Returns whether changing a value on this object requires a call to <see cref="M:System.ComponentModel.TypeConverter.CreateInstance(System.Collections.IDictionary)" /> to create a new value.
        /// </summary>
        /// <param name="context">A type descriptor through which additional context can be provided.</param>
        /// <returns></returns>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext? context)
        {
            // Editing MaximumNumber in the grid makes the designer rebuild the manager through
            // CreateInstance.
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
            // Builds a fresh manager from MaximumNumber alone; the cast throws if the key is
            // missing.
            return new Viewport.SavedViewsManager((int)propertyValues![nameof(Viewport.SavedViewsManager.MaximumNumber)]!);
        }
    }
}
