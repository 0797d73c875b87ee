/*
 * Lets designer code write NavigationSettings as a seven-argument constructor call, and rebuilds
 * the settings from a property dictionary when a sub-property is edited. ConvertTo and
 * CreateInstance pass the same values in the same order: navigation mode, mouse button, the Min
 * and Max points, acceleration, speed and rotation speed. GetCreateInstanceSupported returns true,
 * so a property grid sends edits through CreateInstance.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Globalization;
using System.Collections;

namespace devDept.Eyeshot.Converters
{
    public class NavigationSettingsConverter : ExpandableObjectConverter
    {
        public NavigationSettingsConverter() { }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof (InstanceDescriptor))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is NavigationSettings && destinationType == typeof(InstanceDescriptor))
            {
                var navigationSettings = (NavigationSettings)value;

                const int numOfProps = 7;

                var parameters = new object[numOfProps];
                var types = new Type[numOfProps];
                int i = 0;
                types[i] = typeof(Camera.navigationType);
                parameters[i++] = navigationSettings.Mode;
                types[i] = typeof(MouseButton);
                // The MouseButton argument is itself an object, and MouseButtonConverter can
                // describe it as its own constructor call.
                parameters[i++] = navigationSettings.MouseButton;                                
                types[i] = typeof(devDept.Geometry.Point3D);
                parameters[i++] = navigationSettings.Min;                                
                types[i] = typeof(devDept.Geometry.Point3D);
                parameters[i++] = navigationSettings.Max;                
                // The three doubles share a type, so only their order keeps acceleration, speed
                // and rotation speed on the right parameters.
                types[i] = typeof (System.Double);
                parameters[i++] = navigationSettings.Acceleration;
                types[i] = typeof (System.Double);
                parameters[i++] = navigationSettings.Speed;
                types[i] = typeof (System.Double);
                parameters[i++] = navigationSettings.RotationSpeed;                

                var ci = typeof(NavigationSettings).GetConstructor(types);

                // Passing false leaves the description incomplete, so other properties may be
                // serialized after the constructor call.
                return new InstanceDescriptor(ci, parameters, false);

            }

            return base.ConvertTo(context, culture, value, destinationType);

        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // Every call creates new settings. A missing or wrongly typed entry makes the matching
            // cast fail.
            return new NavigationSettings(
                (Camera.navigationType)propertyValues["Mode"],
                (MouseButton)propertyValues["MouseButton"],
                (devDept.Geometry.Point3D)propertyValues["Min"],
                (devDept.Geometry.Point3D)propertyValues["Max"],
                (double)propertyValues["Acceleration"],
                (double)propertyValues["Speed"],
                (double)propertyValues["RotationSpeed"]
                );
        }
    }
}
