using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using devDept.Eyeshot.Converters;

namespace devDept.Eyeshot.Control.Converters
{
    /// <summary>
    /// Defines a TypeConverter to convert <see cref="T:devDept.Eyeshot.Control.RotateSettings" /> objects.
    /// </summary>
    public class RotateConverter : MovementConverterBase
    {
        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An  System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A  System.Type that represents the type you want to convert to.</param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext? context, Type destinationType)
        {
            // Declares InstanceDescriptor support so the designer serializes rotation settings as
            // a constructor call.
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
            // Only RotateSettings headed for InstanceDescriptor are handled here; other values go
            // to the base converter.
            if (value is RotateSettings rotate && destinationType == typeof(InstanceDescriptor))
            {
                // Eight slots match the eight-parameter RotateSettings constructor; the base
                // helper fills the shared movement slots first.
                object[] properties = new object[8];
                Type[] types = new Type[8];

                GetTypesAndProperties(rotate, types, properties);

                // Slot 1 is overwritten here with KeysStep as a double, so whatever the base
                // helper put there is replaced.
                types[1] = typeof(double);
                properties[1] = rotate.KeysStep;

                // Slots 3 to 7 hold the rotation-specific values; slots 0 and 2 are left as the
                // base helper filled them.
                int i = 3;
                types[i] = typeof(double);
                properties[i++] = rotate.Speed;
                types[i] = typeof(rotationType);
                properties[i++] = rotate.RotationMode;
                types[i] = typeof(rotationCenterType);
                properties[i++] = rotate.RotationCenter;
                types[i] = typeof(Geometry.Point3D);
                properties[i++] = rotate.Center;
                types[i] = typeof(bool);
                properties[i] = rotate.ShowCenter;

                // This lookup succeeds only if the eight types match a RotateSettings constructor
                // exactly.
                System.Reflection.ConstructorInfo? constructor = typeof(RotateSettings).GetConstructor(types);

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
            // Editing any child property rebuilds the settings through CreateInstance.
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
            // Argument order mirrors the slot layout used in ConvertTo: mouse button, keys step,
            // visibility, then the rotation values.
            return new RotateSettings
            (
                (MouseButton)propertyValues![nameof(MovementSettingsBase.MouseButton)]!,
                (double)propertyValues[nameof(MovementSettingsBase.KeysStep)]!,
                (bool)propertyValues[nameof(MovementSettingsBase.Enabled)]!,
                (double)propertyValues[nameof(RotateSettings.Speed)]!,
                (rotationType)propertyValues[nameof(RotateSettings.RotationMode)]!,
                (rotationCenterType)propertyValues[nameof(RotateSettings.RotationCenter)]!,
                (Geometry.Point3D)propertyValues[nameof(RotateSettings.Center)]!,
                (bool)propertyValues[nameof(RotateSettings.ShowCenter)]!
            );
        }
    }
}
