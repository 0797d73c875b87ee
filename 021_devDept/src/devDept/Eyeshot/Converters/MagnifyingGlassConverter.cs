/*
 * Lets designer code write MagnifyingGlassSettings as a four-argument constructor call, and lets a
 * property grid rebuild the settings from edited sub-properties. ConvertTo and CreateInstance use
 * the same four values in the same order: size, factor, line-weight flag and offset. Returning
 * true from GetCreateInstanceSupported tells the grid that a changed sub-property should produce a
 * new object through CreateInstance.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Globalization;
using System.Collections;

namespace devDept.Eyeshot.Converters
{
    public class MagnifyingGlassConverter : ExpandableObjectConverter
    {
        public MagnifyingGlassConverter() { }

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
            if (value is MagnifyingGlassSettings && destinationType == typeof(InstanceDescriptor))
            {
                var magnifyingGlassSettings = (MagnifyingGlassSettings)value;

                const int numOfProps = 4;

                var parameters = new object[numOfProps];
                var types = new Type[numOfProps];
                int i = 0;
                types[i] = typeof (System.Drawing.Size);
                parameters[i++] = magnifyingGlassSettings.Size;
                types[i] = typeof (System.Double);
                parameters[i++] = magnifyingGlassSettings.Factor;
                types[i] = typeof (System.Boolean);
                parameters[i++] = magnifyingGlassSettings.ScaleLineWeight;                
                types[i] = typeof (System.Drawing.Point);
                parameters[i++] = magnifyingGlassSettings.Offset;                                                

                var ci = typeof(MagnifyingGlassSettings).GetConstructor(types);

                // The two-argument InstanceDescriptor counts as complete. The constructor call
                // alone is therefore expected to restore the object, with no extra property
                // assignments.
                return new InstanceDescriptor(ci, parameters);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {            
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // A new object is made on each call. The keys must match the property names, and a
            // missing entry makes its unboxing cast throw.
            return new MagnifyingGlassSettings(
                (System.Drawing.Size)propertyValues["Size"],
                (System.Double)propertyValues["Factor"],
                (System.Boolean)propertyValues["ScaleLineWeight"],
                (System.Drawing.Point)propertyValues["Offset"]
                );
            
        }        
    }
}
