using System;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.Reflection;
using System.Globalization;
using System.Drawing;

namespace devDept.Eyeshot.Control.Converters
{
	/// <summary>
	/// Summary description for MagnifyingGlass.Converter.
	/// </summary>
	public class MagnifyingGlassConverter : ExpandableObjectConverter
	{
        #region Constructor

        /// <summary>
        /// Parameterless constructor required for attribute-based converter creation.
        /// </summary>
        public MagnifyingGlassConverter()
        {
        }

        #endregion //Constructor

        #region Public Methods

        /// <summary>
        /// InstanceDescriptor support lets the designer emit the settings as a constructor call.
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
			if (value is MagnifyingGlassSettings && destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
			{
				MagnifyingGlassSettings mg = (MagnifyingGlassSettings)value;

				// Four entries, matching the constructor (Size, double, bool, Point) in this
				// order.
				const int n = 4;
				object[] args = new object[n];
				Type[] types = new Type[n];

				int i = 0;

				types[i] = typeof(Size);
				args[i++] = mg.Size;

				types[i] = typeof(double);
				args[i++] = mg.Factor;

				types[i] = typeof(bool);
				args[i++] = mg.ScaleLineWeight;

				types[i] = typeof(Point);
				args[i++] = mg.Offset;

				// The two-argument InstanceDescriptor counts as complete, so no extra property
				// assignments are generated after the constructor call.
				return new InstanceDescriptor(typeof(MagnifyingGlassSettings).GetConstructor(types), args);
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

        /// <summary>
		/// Gets a value indicating whether changing a value on this object should require a call to 
		/// the CreateInstance method to create a new value. 
		/// </summary>
		/// <param name="context">The context</param>
        public override bool GetCreateInstanceSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Returning true makes the property grid rebuild the object through CreateInstance
            // whenever a sub-property is edited.
            return true;
        }

		/// <summary>
		/// Creates an instance of this type given a set of property values for the object.
		/// </summary>
		/// <param name="context">The context</param>
		/// <param name="propertyValues">The property values</param>
		public override object CreateInstance(System.ComponentModel.ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// The dictionary is keyed by property name; nameof keeps the keys in step if a
			// property is renamed.
			return new MagnifyingGlassSettings((Size)propertyValues[nameof(MagnifyingGlassSettings.Size)],
                                                (double)propertyValues[nameof(MagnifyingGlassSettings.Factor)],
                                                (bool)propertyValues[nameof(MagnifyingGlassSettings.ScaleLineWeight)],
                                                (Point)propertyValues[nameof(MagnifyingGlassSettings.Offset)]);
		}

        #endregion //Public Methods
    }
}
