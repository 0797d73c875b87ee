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
    /// Class for BoundingBox converter.
    /// </summary>
    public class BoundingBoxConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Constructor of the BoundingBox converther class
        /// </summary>
        public BoundingBoxConverter()
        {
        }


        /// <summary>
        /// Determines if this converter can convert an object in the given source type to the native type of the converter.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A System.Type that represents the type you wish to convert to.</param>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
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
            // Designer serialization goes through a constructor with six parameters. The order
            // must match the types array below.
            if (value is BoundingBox && destinationType == typeof(InstanceDescriptor))
            {
                BoundingBox boundingBox = (BoundingBox)value;
                object[] arguments = new object[] { boundingBox.LinePattern, boundingBox.Visible, boundingBox.OverrideSceneExtents,
                    boundingBox.Min, boundingBox.Max, boundingBox.NotApplicableText };
                // LinePattern is written as a ushort, so the constructor overload found here must
                // take ushort in first position.
                Type[] types = new Type[] { typeof(ushort), typeof(bool), typeof(bool), typeof(Point3D), typeof(Point3D), typeof(String) };

                // False marks the descriptor as incomplete, so the serializer also writes the
                // remaining changed properties after the constructor call.
                return new InstanceDescriptor(typeof(BoundingBox).GetConstructor(types), arguments, false);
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
            // True makes the property grid rebuild the object through CreateInstance after a
            // sub-property edit.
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
            // Reads seven entries by property name, including LabelsFont as a string. Value-typed
            // entries are unboxed directly, so a missing one throws.
            return new BoundingBox((ushort)propertyValues[nameof(BoundingBox.LinePattern)], (bool)propertyValues[nameof(BoundingBox.Visible)], (bool)propertyValues[nameof(BoundingBox.OverrideSceneExtents)],
                (Point3D)propertyValues[nameof(BoundingBox.Min)], (Point3D)propertyValues[nameof(BoundingBox.Max)], (string)propertyValues[nameof(BoundingBox.NotApplicableText)],
                (string)propertyValues[nameof(BoundingBox.LabelsFont)]);
        }


    }
}
