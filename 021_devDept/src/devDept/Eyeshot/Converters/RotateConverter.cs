/*
 * Serializes RotateSettings as a call to its eight-parameter constructor, and rebuilds it from
 * edited grid values. The first three slots come from MovementConverterBase.GetTypesAndProperties,
 * the helper PanConverter also uses. This converter then rewrites slot 1 and adds five
 * rotate-specific slots. CreateInstance uses the same eight values in the same order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

namespace devDept.Eyeshot.Converters
{
    public class RotateConverter : MovementConverterBase
    {
        public RotateConverter() : base() { }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor)) return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is RotateSettings && destinationType == typeof(InstanceDescriptor))
            {
                RotateSettings rs = (RotateSettings)value;

                // There are eight slots: MouseButton, KeysStep and Enabled, then Speed,
                // RotationMode, RotationCenter, Center and ShowCenter, in the same order as
                // CreateInstance.
                object[] properties = new object[8];
                Type[] types = new Type[8];

                GetTypesAndProperties((RotateSettings)value, types, properties);

                // KeysStep is a double here, unlike the int that PanConverter passes, so slot 1 is
                // rewritten after the shared helper to match the RotateSettings constructor.
                types[1] = typeof(double);
                properties[1] = rs.KeysStep;

                // Filling resumes at slot 3 and leaves slot 2 as the helper set it; i ends at 8
                // after ShowCenter.
                int i = 3;
                types[i] = typeof(double);
                properties[i++] = rs.Speed;
                types[i] = typeof(rotationType);
                properties[i++] = rs.RotationMode;
                types[i] = typeof(rotationCenterType);
                properties[i++] = rs.RotationCenter;
                types[i] = typeof(devDept.Geometry.Point3D);
                properties[i++] = rs.Center;
                types[i] = typeof(bool);
                properties[i++] = rs.ShowCenter;

                return new InstanceDescriptor(typeof(RotateSettings).GetConstructor(types), properties, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // KeysStep is unboxed as a double, matching slot 1 above.
            return new RotateSettings(
                (MouseButton)propertyValues["MouseButton"],
                (double)propertyValues["KeysStep"],
                (bool)propertyValues["Enabled"],
                (double)propertyValues["Speed"],
                (rotationType)propertyValues["RotationMode"],
                (rotationCenterType)propertyValues["RotationCenter"],
                (devDept.Geometry.Point3D)propertyValues["Center"],
                (bool)propertyValues["ShowCenter"]
                );
        }
    }
}
