/*
 * Describes an ObjectManipulatorPartProperties as a call to its constructor taking a color and the
 * Visible and Selectable flags, and rebuilds one from those three named values.
 * GetCreateInstanceSupported returns true, so a property grid creates a new part object through
 * CreateInstance whenever one of the three sub-properties is edited.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Globalization;
using System.Collections;

namespace devDept.Eyeshot.Converters
{
    public class ObjectManipulatorPartPropertiesConverter : ExpandableObjectConverter
    {
        public ObjectManipulatorPartPropertiesConverter() { }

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
            if (value is ObjectManipulatorPartProperties && destinationType == typeof(InstanceDescriptor))
            {
                var objectManipulatorPartProperties = (ObjectManipulatorPartProperties)value;

                const int numOfProps = 3;

                var parameters = new object[numOfProps];
                var types = new Type[numOfProps];
                int i = 0;
                types[i] = typeof(System.Drawing.Color);
                parameters[i++] = objectManipulatorPartProperties.Color;
                // Visible and Selectable are both bool, so only this order keeps them on the right
                // constructor parameters.
                types[i] = typeof(bool);
                parameters[i++] = objectManipulatorPartProperties.Visible;
                types[i] = typeof(bool);
                parameters[i++] = objectManipulatorPartProperties.Selectable;
                
                var ci = typeof(ObjectManipulatorPartProperties).GetConstructor(types);                
                // Passing false marks the description incomplete, so other properties may follow
                // as assignments.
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
            // The keys must match the property names, and a missing entry makes its unboxing cast
            // throw.
            return new ObjectManipulatorPartProperties(
                (System.Drawing.Color)propertyValues["Color"],
                (bool)propertyValues["Visible"],
                (bool)propertyValues["Selectable"]
                );
        }        
    }
}
