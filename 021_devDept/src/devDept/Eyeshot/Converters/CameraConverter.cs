using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using devDept.Graphics;
using devDept.Geometry;
using System.Collections;

namespace devDept.Eyeshot.Converters
{
    /// <summary>
    /// Class for camera converter.
    /// </summary>
    public class CameraConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Constructor of the converter class
        /// </summary>
        public CameraConverter()
        {
        }


        /// <summary>
        /// Determines if this converter can convert an object in the given source type to the native type of the converter.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A System.Type that represents the type you wish to convert to.</param>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Enables code generation of the camera as a single constructor call.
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
            if (value is Camera && destinationType == typeof(InstanceDescriptor))
            {
                Camera camera = (Camera)value;

                // Eight values in constructor order. Target, Distance and Rotation come first, and
                // NearPlaneDistanceFactor comes last.
                object[] arguments = new object[] { camera.Target, camera.Distance, camera.Rotation, camera.ProjectionMode, camera.FocalLength, camera.ZoomFactor, camera.Anaglyph3D,
                    camera.NearPlaneDistanceFactor };
                // The types must correspond one-to-one to the arguments above. If no constructor
                // matches, GetConstructor returns null.
                Type[] types = new Type[] { typeof(Point3D), typeof(double), typeof(Quaternion), typeof(projectionType), typeof(double), typeof(double), typeof(bool), typeof(double) };

                // False makes this an incomplete descriptor, so properties outside these eight
                // that differ from their defaults are still serialized afterwards.
                return new InstanceDescriptor(typeof(Camera).GetConstructor(types), arguments, false);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }


        /// <summary>
        /// Declare this object supports being created            
        /// </summary>
        /// <param name="context">Type context used to build the string representation</param>
        /// <returns>Always return true</returns>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            // True lets the property grid recreate the camera through CreateInstance whenever a
            // sub-property changes.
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
            // All eight entries are unboxed by property name, so each must be present with the
            // exact type (for example, double, not float).
            return new Camera((Point3D)propertyValues[nameof(Camera.Target)], (double)propertyValues[nameof(Camera.Distance)], (Quaternion)propertyValues[nameof(Camera.Rotation)],
                (projectionType)propertyValues[nameof(Camera.ProjectionMode)], (double)propertyValues[nameof(Camera.FocalLength)], (double)propertyValues[nameof(Camera.ZoomFactor)], (bool)propertyValues[nameof(Camera.Anaglyph3D)],
                (double)propertyValues[nameof(Camera.NearPlaneDistanceFactor)]);
        }


    }
}
