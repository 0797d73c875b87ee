/*
 * Describes a MultiTouchSettings object as a call to its constructor taking four flags, in the
 * order enabled, zoom, pan and rotate, so designer code serialization can recreate it. All other
 * conversions go to ExpandableObjectConverter.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Globalization;

namespace devDept.Eyeshot.Converters
{
    public class MultiTouchConverter : ExpandableObjectConverter
    {
        public MultiTouchConverter() { }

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
            if (value is MultiTouchSettings && destinationType == typeof(InstanceDescriptor))
            {
                var multiTouch = (MultiTouchSettings)value;

                const int numOfProps = 4;

                var parameters = new object[numOfProps];
                var types = new Type[numOfProps];
                int i = 0;
                // All four slots share the type bool, so GetConstructor cannot tell them apart.
                // Only this order lines each value up with the right constructor parameter.
                types[i] = typeof (System.Boolean);
                parameters[i++] = multiTouch.Enabled;
                types[i] = typeof (System.Boolean);
                parameters[i++] = multiTouch.Zoom;
                types[i] = typeof (System.Boolean);
                parameters[i++] = multiTouch.Pan;
                types[i] = typeof (System.Boolean);
                parameters[i++] = multiTouch.Rotate;                                                

                var ci = typeof(MultiTouchSettings).GetConstructor(types);
                // The two-argument form marks the description complete.
                return new InstanceDescriptor(ci, parameters);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }                
    }
}
