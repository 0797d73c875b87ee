/*
 * Describes a Mouse3DSettings object as a call to its constructor that takes pan, zoom and rotate
 * speeds and an enabled flag, so designer code serialization can recreate it. Only the
 * InstanceDescriptor direction is added here. Every other conversion, and any value of another
 * type, is left to ExpandableObjectConverter.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Globalization;

namespace devDept.Eyeshot.Converters
{
    public class Mouse3DConverter : ExpandableObjectConverter
    {
        public Mouse3DConverter() { }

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
            if (value is Mouse3DSettings && destinationType == typeof(InstanceDescriptor))
            {
                var mouse3D = (Mouse3DSettings)value;

                // numOfProps must equal both the number of writes below and the constructor's
                // parameter count.
                const int numOfProps = 4;

                var parameters = new object[numOfProps];
                var types = new Type[numOfProps];
                int i = 0;
                // The three speeds are all double, so only this order keeps pan, zoom and rotate
                // on their own constructor parameters.
                types[i] = typeof (System.Double);
                parameters[i++] = mouse3D.PanSpeed;
                types[i] = typeof (System.Double);
                parameters[i++] = mouse3D.ZoomSpeed;
                types[i] = typeof (System.Double);
                parameters[i++] = mouse3D.RotateSpeed;                                
                types[i] = typeof (System.Boolean);
                parameters[i++] = mouse3D.Enabled;                                

                var ci = typeof(Mouse3DSettings).GetConstructor(types);
                // The two-argument form marks the description complete, so these four values alone
                // are expected to restore the settings.
                return new InstanceDescriptor(ci, parameters);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }        
    }
}
