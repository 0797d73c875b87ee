using System;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.Collections;
using System.Globalization;
using System.Reflection;


namespace devDept.Eyeshot.Control.Converters
{
	/// <summary>
	/// Summary description for NavigationSettingsConverter.
	/// </summary>
	public class NavigationSettingsConverter : ExpandableObjectConverter
	{
        #region Constructor

        /// <summary>
        /// Parameterless constructor required for attribute-based converter creation.
        /// </summary>
        public NavigationSettingsConverter()
        {

        }

        #endregion //Constructor

        #region Public Methods

        /// <summary>
        /// InstanceDescriptor support lets the designer emit navigation settings as a constructor
        /// call.
        /// </summary>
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
			if (value is NavigationSettings && destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
			{
				NavigationSettings n = (NavigationSettings)value;

				// Seven entries, matching the constructor signature in order; named nargs because
				// n holds the settings.
				const int nargs = 7;
				object[] args = new object[nargs];
				Type[] types = new Type[nargs];

				int i = 0;
				types[i] = typeof(devDept.Eyeshot.Camera.navigationType);
				args[i++] = n.Mode;

				types[i] = typeof(MouseButton);
				args[i++] = n.MouseButton;

				// Min and Max are both Point3D, so their relative order only shows in the
				// constructor; swapping them still finds a constructor but exchanges the values.
				types[i] = typeof(devDept.Geometry.Point3D);
				args[i++] = n.Min;

				types[i] = typeof(devDept.Geometry.Point3D);
				args[i++] = n.Max;

				// The three doubles likewise rely on position alone: Acceleration, Speed,
				// RotationSpeed.
				types[i] = typeof(double);
				args[i++] = n.Acceleration;

				types[i] = typeof(double);
				args[i++] = n.Speed;
					
				types[i] = typeof(double);
				args[i++] = n.RotationSpeed;

				// isComplete is false, so properties outside the constructor are also written as
				// assignments.
				return new InstanceDescriptor(typeof(NavigationSettings).GetConstructor(types), args, false);
			}
		
			return base.ConvertTo(context, culture, value, destinationType);
		}

        /// <summary>
        /// This is not a value type, so returning true is a change from the default ExpandableTypeConverter..
        /// </summary>
        /// <param name="context">The context</param>
        public override bool GetCreateInstanceSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Returning true makes the property grid rebuild the settings through CreateInstance
            // on each sub-property edit.
            return true;
        }

		/// <summary>
		/// Create instance of this type given a set of property values for the object.
		/// </summary>
		/// <param name="context">The context</param>
		/// <param name="propertyValues">The property values</param>
		public override object CreateInstance(System.ComponentModel.ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// Cast order mirrors the types list in ConvertTo; a missing key makes the unboxing
			// cast throw.
			return new NavigationSettings((devDept.Eyeshot.Camera.navigationType)propertyValues[nameof(NavigationSettings.Mode)],
                                        (MouseButton)propertyValues[nameof(NavigationSettings.MouseButton)],
                                        (devDept.Geometry.Point3D)propertyValues[nameof(NavigationSettings.Min)],
                                        (devDept.Geometry.Point3D)propertyValues[nameof(NavigationSettings.Max)],
                                        (double)propertyValues[nameof(NavigationSettings.Acceleration)],
                                        (double)propertyValues[nameof(NavigationSettings.Speed)],
                                        (double)propertyValues[nameof(NavigationSettings.RotationSpeed)]);
		}

        #endregion //Public Methods
    }
}
