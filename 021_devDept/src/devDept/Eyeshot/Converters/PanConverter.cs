/*
 * Lets designer code serialization and the property grid handle PanSettings: ConvertTo describes
 * an instance as a call to its three-argument constructor, and CreateInstance rebuilds one from
 * the grid's edited sub-property values. Filling the slots is left to GetTypesAndProperties from
 * MovementConverterBase, which RotateConverter also calls.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

namespace devDept.Eyeshot.Converters
{
    public class PanConverter : MovementConverterBase
    {
        public PanConverter() : base() { }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor)) return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is PanSettings && destinationType == typeof(InstanceDescriptor))
            {
                // Both arrays are sized for the three constructor parameters that CreateInstance
                // passes: MouseButton, an int KeysStep and Enabled.
                Type[] types = new Type[3];
                object[] properties = new object[3];

                GetTypesAndProperties((PanSettings)value, types, properties);

                // False marks the description as incomplete, so the serializer also writes the
                // remaining properties after the constructor call.
                return new InstanceDescriptor(typeof(PanSettings).GetConstructor(types), properties, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            return new PanSettings(
                (MouseButton)propertyValues["MouseButton"],
                (int)propertyValues["KeysStep"],
                (bool)propertyValues["Enabled"]
            );
        }
    }
}
