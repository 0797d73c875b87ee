using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;
using System.Collections;

namespace devDept.Eyeshot.Converters
{
    /// <summary>
    /// Class for clippingPlane converter.
    /// </summary>
    public class ClippingPlaneConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Constructor of the converter class
        /// </summary>
        public ClippingPlaneConverter()
        {
        }


        /// <summary>
        /// Determines if this converter can convert an object in the given source type to the native type of the converter.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A System.Type that represents the type you wish to convert to.</param>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Enables code generation of the clipping plane as a constructor call.
            if (destinationType == typeof(InstanceDescriptor))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }


        /// <summary>
        /// Converts the specified value into an object of the specified type.
        /// </summary>
        /// <param name="context">Provides a format context.</param>
        /// <param name="culture">A System.Globalization.CultureInfo that specifies the culture of the resulting string.</param>
        /// <param name="value">The object to convert.</param>
        /// <param name="destinationType">A System.Type that represents the type you wish to convert to.</param>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is ClippingPlane && destinationType == typeof(InstanceDescriptor))
            {
                ClippingPlane clippigPlane = (ClippingPlane)value;
                // This array fixes the positional order (Normal, Distance, Active, CappingColor,
                // ShowPlane, Capping) used to find the constructor.
                object[] arguments = new object[] { clippigPlane.Normal, clippigPlane.Distance, clippigPlane.Active, clippigPlane.CappingColor, clippigPlane.ShowPlane, clippigPlane.Capping };
                 Type[] types = new Type[] { typeof(Vector3D), typeof(double), typeof(bool), typeof(Color), typeof(bool), typeof(bool) };

                // The two-argument form marks the descriptor as complete, so no further property
                // assignments follow the constructor call.
                return new InstanceDescriptor(typeof(ClippingPlane).GetConstructor(types), arguments);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }


        //Declare this object supports being created            
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            // True lets the property grid rebuild the plane through CreateInstance after
            // sub-property edits.
            return true;
        }


        /// <summary>
        /// Recreates the object value from the intermediate serialized data
        /// </summary>
        /// <param name="context">Type context used to build the string representation</param>
        /// <param name="propertyValues">Intermediate values. The objects must be serializable</param>
        /// <returns>A new instance of the object based on the intermediate values</returns>
        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            // Each entry is looked up by property name and unboxed directly. A missing value-typed
            // entry throws.
            return new ClippingPlane((Vector3D)propertyValues[nameof(ClippingPlane.Normal)], (double)propertyValues[nameof(ClippingPlane.Distance)], (bool)propertyValues[nameof(ClippingPlane.Active)],
                (bool)propertyValues[nameof(ClippingPlane.Capping)], (Color)propertyValues[nameof(ClippingPlane.CappingColor)], (bool)propertyValues[nameof(ClippingPlane.ShowPlane)]);
        }


    }
}
