/*
 * Lets designer code serialization describe a MultiTouchSettings as a constructor call taking four
 * bools, in the order Enabled, Zoom, Pan, Rotate. Only the InstanceDescriptor conversion is
 * specialized; every other conversion and property editing use the ExpandableObjectConverter
 * defaults.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.Reflection;
using System.Globalization;

namespace devDept.Eyeshot.Control.Converters
{
    public class MultiTouchConverter : ExpandableObjectConverter
    {
        #region Constructor

        public MultiTouchConverter()
        {

        }

        #endregion //Constructor

        #region Public Methods

        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Type destinationType)
        {
            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
        {
            // Any other value or destination is left to the base converter.
            if (value is MultiTouchSettings && destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
            {
                MultiTouchSettings t = (MultiTouchSettings)value;

                const int n = 4;
                object[] args = new object[n];
                Type[] types = new Type[n];

                int i = 0;

                types[i] = typeof(bool);
                args[i++] = t.Enabled;

                types[i] = typeof(bool);
                args[i++] = t.Zoom;

                types[i] = typeof(bool);
                args[i++] = t.Pan;

                types[i] = typeof(bool);
                args[i++] = t.Rotate;

                // This complete descriptor emits only these four flags. Because all four
                // parameters share one type, GetConstructor matches on count alone, and swapping
                // two slots would silently swap two settings.
                return new InstanceDescriptor(typeof(MultiTouchSettings).GetConstructor(types), args);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        #endregion //Public Methods
    }
}
