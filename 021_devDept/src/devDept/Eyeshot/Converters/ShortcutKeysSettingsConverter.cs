/*
 * Serializes ShortcutKeysSettings to designer code as a call to its 26-parameter constructor, one
 * Windows Forms Keys value per shortcut, and rebuilds an instance from the property grid's values.
 * ConvertTo writes each shortcut into the next slot of a value array and records Keys as its
 * parameter type. CreateInstance reads the same 26 names in the same order. Because every
 * parameter has the same type, the type list only fixes the count, and the order of the values
 * alone decides which shortcut lands in which parameter.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

namespace devDept.Eyeshot.Converters
{
    public class ShortcutKeysSettingsConverter : System.ComponentModel.ExpandableObjectConverter
    {
        public ShortcutKeysSettingsConverter() : base() { }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor)) return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is ShortcutKeysSettings && destinationType == typeof(InstanceDescriptor))
            {
                ShortcutKeysSettings sk = (ShortcutKeysSettings)value;

                // count starts at 26 only to size both arrays; it is then reset to zero and reused
                // as the running write index.
                int count = 26;
                object[] properties = new object[count];
                Type[] types = new Type[count];

                count = 0;
                // Each pair writes Keys into types and the shortcut into the same slot before
                // count advances: SelectAll lands in slot 0, InvertSelection in slot 1, and so on.
                types[count] = typeof(Keys);
                properties[count++] = sk.SelectAll;
                types[count] = typeof(Keys);
                properties[count++] = sk.InvertSelection;
                types[count] = typeof(Keys);
                properties[count++] = sk.DeleteSelection;
                types[count] = typeof(Keys);
                // Slots 3 to 5 hold the zoom shortcuts and slots 6 to 10 the clipboard and
                // grouping ones, in the order CreateInstance passes them.
                properties[count++] = sk.ZoomFit;
                types[count] = typeof(Keys);
                properties[count++] = sk.ZoomIn;
                types[count] = typeof(Keys);
                properties[count++] = sk.ZoomOut;
                types[count] = typeof(Keys);
                properties[count++] = sk.CopySelection;
                types[count] = typeof(Keys);
                properties[count++] = sk.PasteSelection;
                types[count] = typeof(Keys);
                properties[count++] = sk.CutSelection;
                types[count] = typeof(Keys);
                properties[count++] = sk.GroupSelection;
                types[count] = typeof(Keys);
                properties[count++] = sk.UngroupSelection;
                types[count] = typeof(Keys);
                // Rotate slots 11 to 14 run Right, Up, Left, Down, and pan slots 15 to 18 repeat
                // that order. Swapping two of them would still match the all-Keys constructor but
                // would exchange the bindings.
                properties[count++] = sk.RotateRight;
                types[count] = typeof(Keys);
                properties[count++] = sk.RotateUp;
                types[count] = typeof(Keys);
                properties[count++] = sk.RotateLeft;
                types[count] = typeof(Keys);
                properties[count++] = sk.RotateDown;
                types[count] = typeof(Keys);
                properties[count++] = sk.PanRight;
                types[count] = typeof(Keys);
                properties[count++] = sk.PanUp;
                types[count] = typeof(Keys);
                properties[count++] = sk.PanLeft;
                types[count] = typeof(Keys);
                properties[count++] = sk.PanDown;
                types[count] = typeof(Keys);
                // CancelBackgroundWork sits at slot 19, between the pan and navigation groups.
                properties[count++] = sk.CancelBackgroundWork;
                types[count] = typeof(Keys);
                // Navigation slots 20 to 25 finish the list; after NavigationBackward, count
                // equals 26, the array length.
                properties[count++] = sk.NavigationRight;
                types[count] = typeof(Keys);
                properties[count++] = sk.NavigationLeft;
                types[count] = typeof(Keys);
                properties[count++] = sk.NavigationUp;
                types[count] = typeof(Keys);
                properties[count++] = sk.NavigationDown;
                types[count] = typeof(Keys);
                properties[count++] = sk.NavigationForward;
                types[count] = typeof(Keys);
                properties[count++] = sk.NavigationBackward;

                // With 26 Keys parameters, GetConstructor succeeds only for the constructor of
                // exactly that length; false lets the serializer add the remaining property
                // assignments.
                return new InstanceDescriptor(typeof(ShortcutKeysSettings).GetConstructor(types), properties, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // Arguments are read by property name in the same order as the slots above; a missing
            // name unboxes null and throws.
            return new ShortcutKeysSettings(
                    (Keys)propertyValues["SelectAll"],
                (Keys)propertyValues["InvertSelection"],
                (Keys)propertyValues["DeleteSelection"],
                (Keys)propertyValues["ZoomFit"],
                (Keys)propertyValues["ZoomIn"],
                (Keys)propertyValues["ZoomOut"],
                (Keys)propertyValues["CopySelection"],
                (Keys)propertyValues["PasteSelection"],
                (Keys)propertyValues["CutSelection"],
                (Keys)propertyValues["GroupSelection"],
                (Keys)propertyValues["UngroupSelection"],
                (Keys)propertyValues["RotateRight"],
                (Keys)propertyValues["RotateUp"],
                (Keys)propertyValues["RotateLeft"],
                (Keys)propertyValues["RotateDown"],
                (Keys)propertyValues["PanRight"],
                (Keys)propertyValues["PanUp"],
                (Keys)propertyValues["PanLeft"],
                (Keys)propertyValues["PanDown"],
                (Keys)propertyValues["CancelBackgroundWork"],
                (Keys)propertyValues["NavigationRight"],
                (Keys)propertyValues["NavigationLeft"],
                (Keys)propertyValues["NavigationUp"],
                (Keys)propertyValues["NavigationDown"],
                (Keys)propertyValues["NavigationForward"],
                 (Keys)propertyValues["NavigationBackward"]
                    );
        }
    }
}
