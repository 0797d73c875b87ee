using System;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Globalization;

namespace devDept.Eyeshot.Control.Converters
{
	/// <summary>
	/// Summary description for ObjectManipulatorPartPropertiesConverter.
	/// </summary>
    public class ObjectManipulatorPartPropertiesConverter : ExpandableObjectConverter
    {
        #region Constructor

        /// <summary>
        /// Parameterless constructor required for attribute-based converter creation.
        /// </summary>
        public ObjectManipulatorPartPropertiesConverter()
        {

        }

        #endregion //Constructor

        #region Public Methods

        /// <summary>
        /// InstanceDescriptor support lets each handle be written as a nested constructor call
        /// inside the manipulator's.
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
            if (value is ObjectManipulatorPartProperties && destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
            {
                ObjectManipulatorPartProperties objManPro = (ObjectManipulatorPartProperties)value;

                // Three entries: Color, then the Visible and Selectable booleans.
                const int n = 3;
                object[] args = new object[n];
                Type[] types = new Type[n];

                int i = 0;

                types[i] = typeof(Color);
                args[i++] = objManPro.Color;

                types[i] = typeof(bool);
                // Visible and Selectable are both bool, so swapping them still finds the
                // constructor but swaps the values.
                args[i++] = objManPro.Visible;

                types[i] = typeof(bool);
                // Last slot, so the index is not advanced.
                args[i] = objManPro.Selectable;

                return new InstanceDescriptor(typeof(ObjectManipulatorPartProperties).GetConstructor(types), args, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// This is not a value type, so returning true is a change from the default ExpandableTypeConverter..
        /// </summary>
        /// <param name="context">The context</param>
        public override bool GetCreateInstanceSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Returning true makes the property grid rebuild the part through CreateInstance when
            // Color, Visible or Selectable is edited.
            return true;
        }


        /// <summary>
        /// Create instance of this type given a set of property values for the object.
        /// </summary>
        /// <param name="context">Binds to this</param>
        /// <param name="propertyValues">An IDictionary that contains a new value for each property of this object. The dictionary is keyed along the object's property names</param>
        public override object CreateInstance(System.ComponentModel.ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            // The order Color, Visible, Selectable matches the ConvertTo types list.
            return new ObjectManipulatorPartProperties((Color)propertyValues[nameof(ObjectManipulatorPartProperties.Color)],
                                                        (bool)propertyValues[nameof(ObjectManipulatorPartProperties.Visible)],
                                                        (bool)propertyValues[nameof(ObjectManipulatorPartProperties.Selectable)]);
        }

        #endregion //Public Methods
    }
}
