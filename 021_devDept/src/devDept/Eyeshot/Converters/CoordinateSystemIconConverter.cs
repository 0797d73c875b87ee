using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Drawing;
using devDept.Geometry;
using System.Collections;

namespace devDept.Eyeshot.Converters
{
    /// <summary>
    /// Class for CoordinateSystemIcon converter.
    /// </summary>
    public class CoordinateSystemIconConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Constructor of the converter class
        /// </summary>
        public CoordinateSystemIconConverter()
        {
        }


        /// <summary>
        /// Determines if this converter can convert an object in the given source type to the native type of the converter.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A System.Type that represents the type you wish to convert to.</param>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Enables code generation of the icon as a constructor call.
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
            if (value is CoordinateSystemIcon && destinationType == typeof(InstanceDescriptor))
            {
                CoordinateSystemIcon originSymbol = (CoordinateSystemIcon)value;

                // There are twelve slots. GetTypesAndProperties fills 0–8 with the members shared
                // with CoordinateSystemBase, and Position, Size and Lighting take 9–11.
                object[] arguments = new object[12];
                Type[] types = new Type[12];
                GetTypesAndProperties(originSymbol, 0, types, arguments);

                // Starts at 9 because the shared helper writes nine entries starting from 0.
                int index = 9;
                types[index] = typeof(coordinateSystemPositionType);
                arguments[index++] = originSymbol.Position;
                types[index] = typeof(int);
                arguments[index++] = originSymbol.Size;
                types[index] = typeof(bool);
                arguments[index++] = originSymbol.Lighting;

                // False makes this an incomplete descriptor, so changed properties beyond these
                // twelve are still serialized afterwards.
                return new InstanceDescriptor(typeof(CoordinateSystemIcon).GetConstructor(types), arguments, false);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Writes nine consecutive entries from startIndex: four colors, four labels, then Visible.
        /// Both arrays need at least startIndex + 9 elements.
        /// </summary>
        protected static void GetTypesAndProperties(CoordinateSystemBase originSymbol, int startIndex, Type[] types, object[] properties)
        {
            int index = startIndex;
            types[index] = typeof(System.Drawing.Color);
            properties[index++] = originSymbol.LabelColor;
            types[index] = typeof(System.Drawing.Color);
            properties[index++] = originSymbol.ArrowColorX;
            types[index] = typeof(System.Drawing.Color);
            properties[index++] = originSymbol.ArrowColorY;
            types[index] = typeof(System.Drawing.Color);
            properties[index++] = originSymbol.ArrowColorZ;
            types[index] = typeof(String);
            properties[index++] = originSymbol.LabelOrigin;
            types[index] = typeof(String);
            properties[index++] = originSymbol.LabelAxisX;
            types[index] = typeof(String);
            properties[index++] = originSymbol.LabelAxisY;
            types[index] = typeof(String);
            properties[index++] = originSymbol.LabelAxisZ;
            types[index] = typeof(bool);
            properties[index++] = originSymbol.Visible;

        }


        /// <summary>
        /// Recreates the object value from the intermediate serialized data
        /// </summary>
        /// <param name="context">Type context used to build the string representation</param>
        /// <param name="propertyValues">Intermediate values. The objects must be serializable</param>
        /// <returns>A new instance of the object based on the intermediate values</returns>
        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {

            // The Transformation argument is always null, so no transformation is carried through
            // a property-grid rebuild. Every other entry is unboxed directly and must be present.
            return new CoordinateSystemIcon((Color)propertyValues[nameof(CoordinateSystemIcon.LabelColor)], (Color)propertyValues[nameof(CoordinateSystemIcon.ArrowColorX)],
                (Color)propertyValues[nameof(CoordinateSystemIcon.ArrowColorY)], (Color)propertyValues[nameof(CoordinateSystemIcon.ArrowColorZ)],
                (string)propertyValues[nameof(CoordinateSystemIcon.LabelOrigin)], (string)propertyValues[nameof(CoordinateSystemIcon.LabelAxisX)],
                (string)propertyValues[nameof(CoordinateSystemIcon.LabelAxisY)], (string)propertyValues[nameof(CoordinateSystemIcon.LabelAxisZ)],
                (bool)propertyValues[nameof(CoordinateSystemIcon.Visible)], (coordinateSystemPositionType)propertyValues[nameof(CoordinateSystemIcon.Position)],
                (int)propertyValues[nameof(CoordinateSystemIcon.Size)], (Transformation)null, (bool)propertyValues[nameof(CoordinateSystemIcon.Lighting)]);
        }


    }
}
