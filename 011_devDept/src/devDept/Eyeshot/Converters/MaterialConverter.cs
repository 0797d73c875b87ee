/*
 * Gives Material design-time support. A property grid shows its sub-properties, and ConvertTo
 * describes a material as a call to the constructor taking name, ambient, diffuse and specular
 * colors, shininess and environment. CreateInstance rebuilds a material from edited values in that
 * same order.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Collections;
using System.Globalization;
using System.Drawing;

namespace devDept.Eyeshot.Converters
{
    /// <exclude/>	
    public class MaterialConverter : ExpandableObjectConverter
    {
        public MaterialConverter() : base()
        {
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is Material && destinationType == typeof(InstanceDescriptor))
            {
                Material v = (Material)value;

                // There are six slots, one per constructor parameter. The count must match the
                // number of assignments below, or indexing overruns or GetConstructor receives a
                // null Type.
                int numArgsToPass = 6;
                object[] argsToPass = new object[numArgsToPass];

                Type[] constructorType = new Type[numArgsToPass];

                // Each Type is stored before argCnt advances with its value, which keeps both
                // arrays aligned. Name sits at index 0 and Environment at index 5.
                int argCnt = 0;
                constructorType[argCnt] = typeof(System.String);
                argsToPass[argCnt++] = v.Name;

                constructorType[argCnt] = typeof(System.Drawing.Color);
                argsToPass[argCnt++] = v.Ambient;

                constructorType[argCnt] = typeof(System.Drawing.Color);
                argsToPass[argCnt++] = v.Diffuse;

                constructorType[argCnt] = typeof(System.Drawing.Color);
                argsToPass[argCnt++] = v.Specular;

                constructorType[argCnt] = typeof(System.Single);
                argsToPass[argCnt++] = v.Shininess;

                constructorType[argCnt] = typeof(System.Single);
                argsToPass[argCnt++] = v.Environment;

                // False leaves the description incomplete, letting the serializer add property
                // assignments beyond the six constructor arguments.
                return new InstanceDescriptor(typeof(Material).GetConstructor(constructorType), argsToPass, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // Name is cast to string and may be null. The colors and the two Single values are
            // unboxed, so a missing or differently typed entry throws.
            return new Material(
                  (string)propertyValues["Name"],
                  (System.Drawing.Color)propertyValues["Ambient"],
                  (System.Drawing.Color)propertyValues["Diffuse"],
                  (System.Drawing.Color)propertyValues["Specular"],
                  (System.Single)propertyValues["Shininess"],
                  (System.Single)propertyValues["Environment"]);
        }
    }
}
