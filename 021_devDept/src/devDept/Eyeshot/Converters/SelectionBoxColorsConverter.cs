/*
 * Serializes SelectionBoxColorsSettings as a call to its constructor taking three Colors and a
 * bool, and rebuilds one from grid values. Unlike most converters here, it builds a complete
 * InstanceDescriptor, so the constructor call is the whole serialized form.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Reflection;

namespace devDept.Eyeshot.Converters
{
    public class SelectionBoxColorsConverter : System.ComponentModel.ExpandableObjectConverter
    {
        public SelectionBoxColorsConverter() : base() { }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor)) return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is SelectionBoxColorsSettings && destinationType == typeof(InstanceDescriptor))
            {
                SelectionBoxColorsSettings sbs = (SelectionBoxColorsSettings)value;

                // count first sizes the arrays at four. It is then reset to zero and reused as the
                // write index, and after BorderXOR it is back at four.
                int count = 4;
                object[] properties = new object[count];
                Type[] types = new Type[count];

                count = 0;
                // The order is Crossing, Enclosed, Visible, BorderXOR. The three colours share one
                // type, so swapping two of them would still find the constructor but would pass
                // the values to the wrong parameters.
                types[count] = typeof(Color);
                properties[count++] = sbs.Crossing;
                types[count] = typeof(Color);
                properties[count++] = sbs.Enclosed;
                types[count] = typeof(Color);
                properties[count++] = sbs.Visible;
                types[count] = typeof(bool);
                properties[count++] = sbs.BorderXOR;

                // The two-argument overload marks the description complete, so no property
                // assignments follow the constructor call in generated code.
                return new InstanceDescriptor(typeof(SelectionBoxColorsSettings).GetConstructor(types), properties);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            return new SelectionBoxColorsSettings(
                    (Color)propertyValues["Crossing"],
                     (Color)propertyValues["Enclosed"],
                     (Color)propertyValues["Visible"],
                     (bool)propertyValues["BorderXOR"]
                    );
        }
    }
}
