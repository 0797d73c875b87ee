/*
 * Describes an OriginSymbol for designer code as a 14-argument constructor call, and rebuilds one
 * from property values. It passes every other value and destination to
 * CoordinateSystemIconConverter. The slots carry the size, style, label font, four label colors,
 * three axis texts, the justify text, visibility, a Transformation slot and the lighting flag. The
 * Transformation slot is always null. CreateInstance returns an OriginSymbol found under the Self
 * key unchanged; otherwise it calls the same constructor with the same null Transformation.
 * ConvertTo, CreateInstance and the constructor therefore share one argument order.
 */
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
    /// Summary description for OriginSymbolConverter.
    /// </summary>
    public class OriginSymbolConverter : CoordinateSystemIconConverter
    {
        #region Constructor

        public OriginSymbolConverter()
        {
        }

        #endregion //Constructor

        #region Public Methods

        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Type destinationType)
        {
            // The InstanceDescriptor answer is given here before reaching
            // CoordinateSystemIconConverter.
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
            // Checked first, so an OriginSymbol gets this 14-argument layout instead of falling
            // through to CoordinateSystemIconConverter.
            if (value is OriginSymbol && destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
            {
                OriginSymbol orSym = (OriginSymbol)value;

                // 14 entries in the order of the OriginSymbol constructor, the one CreateInstance
                // calls; the base converter's shared entries (seven colors) do not fit it.
                const int n = 14;
                object[] args = new object[n];
                Type[] types = new Type[n];


                int i = 0;


                types[i] = typeof(int);
                args[i++] = orSym.Size;

                types[i] = typeof(originSymbolStyleType);
                args[i++] = orSym.StyleMode;

                types[i] = typeof(Font);
                args[i++] = orSym.LabelFont;

                // Four consecutive Color parameters follow: label fill, then the X, Y and Z text
                // colors. Position alone tells them apart.
                types[i] = typeof(Color);
                args[i++] = orSym.LabelFillColor;

                types[i] = typeof(Color);
                args[i++] = orSym.XAxisLabelTextColor;

                types[i] = typeof(Color);
                args[i++] = orSym.YAxisLabelTextColor;

                types[i] = typeof(Color);
                args[i++] = orSym.ZAxisLabelTextColor;

                // The four string slots are likewise told apart only by position: X, Y and Z text,
                // then the justify text.
                types[i] = typeof(string);
                args[i++] = orSym.XText;

                types[i] = typeof(string);
                args[i++] = orSym.YText;

                types[i] = typeof(string);
                args[i++] = orSym.ZText;

                types[i] = typeof(string);
                args[i++] = orSym.JustifyText;

                types[i] = typeof(bool);
                args[i++] = orSym.Visible;

                // The Transformation argument is written as null, so generated code passes null
                // whatever transformation the symbol has. The slot still needs its type so
                // GetConstructor can select the overload.
                types[i] = typeof(devDept.Geometry.Transformation);
                args[i++] = null;

                types[i] = typeof(bool);
                // There is no increment here; i is 13, the last index.
                args[i] = orSym.Lighting;

                // false leaves the descriptor incomplete, so properties outside these 14 may still
                // be serialized separately.
                return new InstanceDescriptor(typeof(OriginSymbol).GetConstructor(types), args, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object CreateInstance(System.ComponentModel.ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            // A symbol stored under Self skips the rebuild. If the key is absent, the cast of null
            // yields null and a new symbol is built.
            OriginSymbol os = (OriginSymbol)propertyValues["Self"];

            if (os == null)
            {
                // Value-type entries are unboxed directly, so each must be present. The null
                // argument matches the Transformation slot that ConvertTo writes.
                return new OriginSymbol((int)propertyValues[nameof(OriginSymbol.Size)],
                                        (originSymbolStyleType)propertyValues[nameof(OriginSymbol.StyleMode)],
                                        (Font)propertyValues[nameof(OriginSymbol.LabelFont)],
                                        (Color)propertyValues[nameof(OriginSymbol.LabelFillColor)],
                                        (Color)propertyValues[nameof(OriginSymbol.XAxisLabelTextColor)],
                                        (Color)propertyValues[nameof(OriginSymbol.YAxisLabelTextColor)],
                                        (Color)propertyValues[nameof(OriginSymbol.ZAxisLabelTextColor)],
                                        (string)propertyValues[nameof(OriginSymbol.XText)],
                                        (string)propertyValues[nameof(OriginSymbol.YText)],
                                        (string)propertyValues[nameof(OriginSymbol.ZText)],
                                        (string)propertyValues[nameof(OriginSymbol.JustifyText)],
                                        (bool)propertyValues[nameof(OriginSymbol.Visible)],
                                        null,
                                        (bool)propertyValues[nameof(OriginSymbol.Lighting)]);
            }
            return os;

        }

        #endregion //Public Methods
    }
}
