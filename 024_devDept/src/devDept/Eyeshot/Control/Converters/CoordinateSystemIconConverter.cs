/*
 * Lets design-time serialization and the property grid handle a CoordinateSystemIcon. ConvertTo
 * answers requests for an InstanceDescriptor by collecting seventeen constructor arguments into
 * parallel type and value arrays. The label font comes first. Next come the twelve colors, labels
 * and visibility flag written by the shared helper GetTypesAndProperties. Last come position,
 * size, transformation and lighting. Those types locate the matching CoordinateSystemIcon
 * constructor by reflection, so the array order must follow that constructor's parameter order
 * exactly. CreateInstance goes the other way and rebuilds an icon from a dictionary of property
 * values keyed by property name.
 */
using devDept.Eyeshot;
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Globalization;
using System.ComponentModel.Design.Serialization;
using devDept.Geometry;

namespace devDept.Eyeshot.Control.Converters
{
    /// <summary>
    /// Derives from ExpandableObjectConverter, so the icon's properties also show as expandable
    /// sub-items in a property grid besides the conversions added here.
    /// </summary>
    public class CoordinateSystemIconConverter : ExpandableObjectConverter
    {
        #region Constructors
        public CoordinateSystemIconConverter() : base() {}
        #endregion

        #region Methods
        /// <summary>
        /// Advertises InstanceDescriptor as a target, which lets a code serializer ask ConvertTo
        /// for constructor-based code; every other target is left to the base converter.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is CoordinateSystemIcon && destinationType == typeof(InstanceDescriptor))
            {
                CoordinateSystemIcon cs = (CoordinateSystemIcon)value;

                // Seventeen slots: index 0 holds the font, indices 1 to 12 come from the helper,
                // and indices 13 to 16 are filled below.
                object[] myProps = new object[17];
                Type[] types = { typeof(Font),
                                 typeof(Color), typeof(Color), typeof(Color), typeof(Color), // labelsColor
                                 typeof(Color), typeof(Color), typeof(Color), // arrowsColor
                                 typeof(string), typeof(string), typeof(string), typeof(string), // labels   
                                 typeof(bool), 
                                 typeof(coordinateSystemPositionType), typeof(int), typeof(Transformation), typeof(bool)
                                };

                myProps[0] = cs.LabelFont;

                // Starting at index 1 keeps slot 0 for the font; the helper writes twelve entries,
                // reaching index 12.
                GetTypesAndProperties(cs, 1, types, myProps);

                // GetUpperBound(0) of the 17-element array is 16, so i starts at 13 and the four
                // writes below fill 13, 14, 15 and 16, ending exactly at the last slot.
                int i = types.GetUpperBound(0) - 3;

                types[i] = typeof(coordinateSystemPositionType);
                myProps[i++] = cs.Position;
                types[i] = typeof(int);
                myProps[i++] = cs.Size;
                types[i] = typeof(Transformation);
                myProps[i++] = cs.Transformation;
                types[i] = typeof(bool);
                myProps[i++] = cs.Lighting;

                // GetConstructor needs an exact, in-order parameter type match and returns null
                // when no public constructor has this signature.
                ConstructorInfo info = typeof(CoordinateSystemIcon).GetConstructor(types);
                // Passing false for isComplete tells the serializer that the constructor call does
                // not capture the whole object, so remaining properties are still serialized as
                // assignments.
                return new InstanceDescriptor(info, myProps, false);
            }
            else
                return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Writes twelve entries into both arrays from startIndex on: four label colors, three
        /// arrow colors, four label strings and Visible. Callers must size the arrays for
        /// startIndex plus twelve. The sequence must match the constructor they look up. It is
        /// static and takes CoordinateSystemBase, so it depends only on the base type's properties.
        /// </summary>
        protected static void GetTypesAndProperties(CoordinateSystemBase originSymbol, int startIndex, Type[] types, object[] properties)
        {
            int i = startIndex;
            types[i] = typeof(Color);
            properties[i++] = originSymbol.LabelColorName;
            types[i] = typeof(Color);
            properties[i++] = originSymbol.LabelColorX;
            types[i] = typeof(Color);
            properties[i++] = originSymbol.LabelColorY;
            types[i] = typeof(Color);
            properties[i++] = originSymbol.LabelColorZ;
            types[i] = typeof(Color);
            properties[i++] = originSymbol.ArrowColorX;
            types[i] = typeof(Color);
            properties[i++] = originSymbol.ArrowColorY;
            types[i] = typeof(Color);
            properties[i++] = originSymbol.ArrowColorZ;
            types[i] = typeof(string);
            properties[i++] = originSymbol.LabelOrigin;
            types[i] = typeof(string);
            properties[i++] = originSymbol.LabelAxisX;
            types[i] = typeof(string);
            properties[i++] = originSymbol.LabelAxisY;
            types[i] = typeof(string);
            properties[i++] = originSymbol.LabelAxisZ;
            types[i] = typeof(bool);
            properties[i++] = originSymbol.Visible;
        }

        /// <summary>
        /// Each entry is read by property name and cast to its parameter type. A missing entry for
        /// a value-type parameter makes the unboxing cast throw, while a missing font or label
        /// string passes null. The transformation argument is given as null rather than read from
        /// the dictionary.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            return new CoordinateSystemIcon((Font)    propertyValues[nameof(CoordinateSystemIcon.LabelFont)],
                                            (Color)   propertyValues[nameof(CoordinateSystemIcon.LabelColorName)],
                                            (Color)   propertyValues[nameof(CoordinateSystemIcon.LabelColorX)],
                                            (Color)   propertyValues[nameof(CoordinateSystemIcon.LabelColorY)],
                                            (Color)   propertyValues[nameof(CoordinateSystemIcon.LabelColorZ)],
                                            (Color)   propertyValues[nameof(CoordinateSystemIcon.ArrowColorX)],
                                            (Color)   propertyValues[nameof(CoordinateSystemIcon.ArrowColorY)],
                                            (Color)   propertyValues[nameof(CoordinateSystemIcon.ArrowColorZ)],
                                            (string)  propertyValues[nameof(CoordinateSystemIcon.LabelOrigin)],
                                            (string)  propertyValues[nameof(CoordinateSystemIcon.LabelAxisX)],
                                            (string)  propertyValues[nameof(CoordinateSystemIcon.LabelAxisY)],
                                            (string)  propertyValues[nameof(CoordinateSystemIcon.LabelAxisZ)],
                                            (bool)    propertyValues[nameof(CoordinateSystemIcon.Visible)],
                                            (coordinateSystemPositionType)propertyValues[nameof(CoordinateSystemIcon.Position)],
                                            (int)     propertyValues[nameof(CoordinateSystemIcon.Size)],
                                            null,
                                            (bool)    propertyValues[nameof(CoordinateSystemIcon.Lighting)]) 
            {
                // The font is assigned again through the property setter after construction, from
                // the same dictionary entry.
                LabelFont = (Font)propertyValues[nameof(CoordinateSystemIcon.LabelFont)]
            };
        }
        #endregion
    }
}
