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
    /// Defines a TypeConverter to convert <see cref="T:devDept.Eyeshot.Control.SimulationShortcutKeysSettings" /> objects.
    /// </summary>
    public class SimulationShortcutKeysSettingsConverter : ShortcutKeysSettingsConverter
    {
        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An  System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A  System.Type that represents the type you want to convert to.</param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext? context, Type destinationType)
        {
            // Declares InstanceDescriptor support for the simulation variant.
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
            // The type tested here is SimulationShortcutKeysSettings, so only those values take
            // this path; all others go to the base shortcut converter.
            if (value is SimulationShortcutKeysSettings shortcuts && destinationType == typeof(InstanceDescriptor))
            {
                // Twenty-eight slots: 26 inherited keys plus Start and Pause.
                object[] properties = new object[28];
                Type[] types = new Type[28];

                // The inherited helper fills slots 0 to 25.
                GetTypesAndProperties(shortcuts, 0, types, properties);

                // Start and Pause go in slots 26 and 27, right after the inherited keys.
                int i = 26;
                types[i] = typeof(Keys);
                properties[i++] = shortcuts.Start;
                types[i] = typeof(Keys);
                properties[i++] = shortcuts.Pause;

                // The lookup needs a constructor taking 28 Keys values.
                ConstructorInfo? constructor = typeof(SimulationShortcutKeysSettings).GetConstructor(types);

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
            // Editing any key rebuilds the object through CreateInstance.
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
            // Builds a SimulationShortcutKeysSettings from the 26 shared keys followed by Start
            // and Pause, in the same order ConvertTo writes them.
            return new SimulationShortcutKeysSettings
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
                (Keys)propertyValues[nameof(ShortcutKeysSettings.NavigationBackward)]!,
                (Keys)propertyValues[nameof(ManufactureShortcutKeysSettings.Start)]!,
                (Keys)propertyValues[nameof(ManufactureShortcutKeysSettings.Pause)]!
            );
        }
    }
}
