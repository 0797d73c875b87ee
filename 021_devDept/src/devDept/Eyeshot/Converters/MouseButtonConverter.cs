/*
 * Converts a MouseButton to and from text, and to an InstanceDescriptor. Text is read as two
 * comma-separated enum names: the button first and the modifier key second. Writing text relies on
 * MouseButton.ToString. The descriptor and CreateInstance both build the object from the same two
 * values, Button and ModifierKey.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Globalization;
using System.Collections;

namespace devDept.Eyeshot.Converters
{
    public class MouseButtonConverter : ExpandableObjectConverter
    {
        public MouseButtonConverter() { }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // String is accepted as a target in addition to InstanceDescriptor. The base check
            // runs only when neither type matches.
            if (destinationType == typeof (string))
            {
                return true;
            }

            if (destinationType == typeof (InstanceDescriptor))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo info, object value)
        {
            if (value is string)
            {
                try
                {
                    // Split breaks the text at every comma. Part 0 must name a mouseButtonsZPR
                    // value and part 1 a modifierKeys value; any parts after the second are
                    // ignored.
                    var parameters = ((string)value).Split(',');

                    var mouseButton = new MouseButton((mouseButtonsZPR)Enum.Parse(typeof(mouseButtonsZPR), parameters[0]),
                                                      (modifierKeys)Enum.Parse(typeof(modifierKeys), parameters[1]));

                    return mouseButton;
                }
                catch
                {
                    // Fewer than two parts, or a name that does not parse, ends up here. The
                    // original exception is dropped, and the message shows the rejected text.
                    throw new ArgumentException("Can not convert '" + (string)value + "'");
                }
            }

            return base.ConvertFrom(context, info, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is MouseButton)
            {
                if (destinationType == typeof (string))
                {
                    // For ConvertFrom to read this back, ToString has to produce the same
                    // comma-separated form.
                    return ((MouseButton) value).ToString();
                }

                if (destinationType == typeof(InstanceDescriptor))
                {
                    var mouseButton = (MouseButton)value;

                    var parameters = new object[2];
                    var types = new Type[2];
                    types[0] = typeof(mouseButtonsZPR);
                    parameters[0] = mouseButton.Button;
                    types[1] = typeof(modifierKeys);
                    parameters[1] = mouseButton.ModifierKey;

                    var constructor = typeof (MouseButton).GetConstructor(types);
                    // The two-argument InstanceDescriptor marks the description complete, so no
                    // property assignments are expected after the constructor call.
                    return new InstanceDescriptor(constructor, parameters);
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // Both entries are unboxed to their enum types, so a missing key throws.
            return new MouseButton((mouseButtonsZPR) propertyValues["Button"], (modifierKeys) propertyValues["ModifierKey"]);
        }

    }
}
