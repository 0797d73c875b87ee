using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

namespace devDept.Eyeshot.Control.Converters
{
    /// <summary>
    /// Defines a TypeConverter to convert <see cref="T:devDept.Eyeshot.Control.ShortcutKeysSettings" /> objects.
    /// </summary>
    public class ShortcutKeysSettingsConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An  System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A  System.Type that represents the type you want to convert to.</param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext? context, Type destinationType)
        {
            // Declares InstanceDescriptor support so the shortcut keys are written as a
            // constructor call.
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
            // Only ShortcutKeysSettings bound for InstanceDescriptor are handled; other values go
            // to the base converter.
            if (value is ShortcutKeysSettings shortcuts && destinationType == typeof(InstanceDescriptor))
            {
                // 26 slots correspond to the 26 Keys values filled by GetTypesAndProperties.
                object[] properties = new object[26];
                Type[] types = new Type[26];

                // Filling from index 0 uses slots 0 to 25 exactly.
                GetTypesAndProperties(shortcuts, 0, types, properties);

                ConstructorInfo? constructor = typeof(ShortcutKeysSettings).GetConstructor(types);

                return new InstanceDescriptor(constructor, properties, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Writes 26 Keys values starting at startIndex, so both arrays need at least startIndex +
        /// 26 slots. Derived converters append their own keys after these.
        /// </summary>
        protected static void GetTypesAndProperties(ShortcutKeysSettings obj, int startIndex, Type[] types, object[] properties)
        {
            // Index 25 is the last slot filled when starting from 0.
            int i = startIndex;

            types[i] = typeof(Keys);
            properties[i++] = obj.SelectAll;
            types[i] = typeof(Keys);
            properties[i++] = obj.InvertSelection;
            types[i] = typeof(Keys);
            properties[i++] = obj.DeleteSelection;

            types[i] = typeof(Keys);
            properties[i++] = obj.ZoomFit;
            types[i] = typeof(Keys);
            properties[i++] = obj.ZoomIn;
            types[i] = typeof(Keys);
            properties[i++] = obj.ZoomOut;

            types[i] = typeof(Keys);
            properties[i++] = obj.CopySelection;
            types[i] = typeof(Keys);
            properties[i++] = obj.PasteSelection;
            types[i] = typeof(Keys);
            properties[i++] = obj.CutSelection;

            types[i] = typeof(Keys);
            properties[i++] = obj.GroupSelection;
            types[i] = typeof(Keys);
            properties[i++] = obj.UngroupSelection;

            types[i] = typeof(Keys);
            properties[i++] = obj.RotateRight;
            types[i] = typeof(Keys);
            properties[i++] = obj.RotateUp;
            types[i] = typeof(Keys);
            properties[i++] = obj.RotateLeft;
            types[i] = typeof(Keys);
            properties[i++] = obj.RotateDown;

            types[i] = typeof(Keys);
            properties[i++] = obj.PanRight;
            types[i] = typeof(Keys);
            properties[i++] = obj.PanUp;
            types[i] = typeof(Keys);
            properties[i++] = obj.PanLeft;
            types[i] = typeof(Keys);
            properties[i++] = obj.PanDown;

            types[i] = typeof(Keys);
            properties[i++] = obj.CancelBackgroundWork;

            types[i] = typeof(Keys);
            properties[i++] = obj.NavigationRight;
            types[i] = typeof(Keys);
            properties[i++] = obj.NavigationLeft;
            types[i] = typeof(Keys);
            properties[i++] = obj.NavigationUp;
            types[i] = typeof(Keys);
            properties[i++] = obj.NavigationDown;

            types[i] = typeof(Keys);
            properties[i++] = obj.NavigationForward;
            types[i] = typeof(Keys);
            properties[i++] = obj.NavigationBackward;
        }

        /// <summary>
        /// Returns whether changing a value on this object requires a call to  System.ComponentModel.TypeConverter.CreateInstance(System.Collections.IDictionary) to create a new value.
        /// </summary>
        /// <param name="context">A type descriptor through which additional context can be provided.</param>
        /// <returns></returns>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext? context)
        {
            // Editing any key rebuilds the settings through CreateInstance.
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
            // The 26 arguments follow the same order as GetTypesAndProperties; reordering one list
            // without the other mismatches the keys.
            return new ShortcutKeysSettings
            (
                (Keys)propertyValues![nameof(ShortcutKeysSettings.SelectAll)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.InvertSelection)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.DeleteSelection)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.ZoomFit)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.ZoomIn)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.ZoomOut)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.CopySelection)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.PasteSelection)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.CutSelection)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.GroupSelection)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.UngroupSelection)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.RotateRight)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.RotateUp)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.RotateLeft)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.RotateDown)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.PanRight)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.PanUp)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.PanLeft)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.PanDown)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.CancelBackgroundWork)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.NavigationRight)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.NavigationLeft)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.NavigationUp)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.NavigationDown)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.NavigationForward)]!,
                (Keys)propertyValues[nameof(ShortcutKeysSettings.NavigationBackward)]!
            );
        }
    }
}
