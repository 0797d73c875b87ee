/*
 * Lets designer code serialization write a Mouse3DSettings as one six-argument constructor call.
 * The arguments are the enabled flag, the speed factor, three behavior flags and the
 * center-of-rotation visibility mode, filled into type and value arrays in step. Their order must
 * match a public Mouse3DSettings constructor exactly. No CreateInstance override is present, so
 * property-grid editing follows the ExpandableObjectConverter defaults.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.Reflection;
using System.Globalization;

namespace devDept.Eyeshot.Control.Converters
{
    /// <summary>
    /// Summary description for Mouse3DConverter
    /// </summary>
    public class Mouse3DConverter : ExpandableObjectConverter
    {
        #region Constructor

        public Mouse3DConverter()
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

		/// <summary>
		/// Converts the given value object to the specified destination type
		/// </summary>
		/// <param name="context">The context</param>
		/// <param name="culture">The culture</param>
		/// <param name="value">The value to convert</param>
		/// <param name="destinationType">The destination type</param>
		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
        {
            // Any other value or destination falls through to the base conversion at the end.
            if (value is Mouse3DSettings && destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
            {
                Mouse3DSettings m = (Mouse3DSettings)value;
                const int n = 6;
                object[] args = new object[n];
                Type[] types = new Type[n];

                int i = 0;
                types[i] = typeof(bool);
                args[i++] = m.Enabled;

                types[i] = typeof(double);
                args[i++] = m.SpeedFactor;

                types[i] = typeof(bool);
                // Three bool parameters follow in a row, so only their position keeps LockHorizon,
                // SingleAxisFilter and AutoCenterOfRotation apart.
                args[i++] = m.LockHorizon;

                types[i] = typeof(bool);
                args[i++] = m.SingleAxisFilter;

                types[i] = typeof(bool);
                args[i++] = m.AutoCenterOfRotation;

                types[i] = typeof(devDept.Eyeshot.centerOfRotationVisibilityType);
                // The last slot is written without incrementing i, which stays at 5, the final
                // index of the six-element arrays.
                args[i] = m.CenterOfRotationVisibilityMode;

                // The two-argument InstanceDescriptor is complete, so the serializer writes only
                // this constructor call and no separate property assignments.
                return new InstanceDescriptor(typeof(Mouse3DSettings).GetConstructor(types), args);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        #endregion //Public Methods
    }
}
