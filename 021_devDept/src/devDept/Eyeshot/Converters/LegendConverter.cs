/*
 * Builds an InstanceDescriptor for a Legend from sixteen of its values, so designer code
 * serialization can write a constructor call, and creates a Legend from a property dictionary. The
 * two directions use different constructors. ConvertTo passes a Color array as the color table.
 * CreateInstance passes two fonts and a brush collection and has eighteen arguments. When the
 * dictionary holds a Legend under "Zero", CreateInstance returns that object instead.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Globalization;
using System.Collections;

namespace devDept.Eyeshot.Converters
{
    public class LegendConverter : ExpandableObjectConverter
    {
        public LegendConverter() { }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof (InstanceDescriptor))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is Legend && destinationType == typeof(InstanceDescriptor))
            {
                var legend = (Legend)value;
                
                const int numOfProps = 16;

                var parameters = new object[numOfProps];
                var types = new Type[numOfProps];
                int i = 0;
                types[i] = typeof(Double);
                // The range comes from the ends of Values: the first element fills the slot that
                // CreateInstance reads from "Min", and the last fills the one read from "Max".
                // With Values {0, 2.5, 5}, the constructor receives 0 and 5. A one-element array
                // passes the same number twice, and an empty one throws IndexOutOfRangeException.
                parameters[i++] = legend.Values[0];
                types[i] = typeof(Double);
                parameters[i++] = legend.Values[legend.Values.Length - 1];
                types[i] = typeof(string);
                parameters[i++] = legend.Title;
                types[i] = typeof(string);
                parameters[i++] = legend.Subtitle ;
                types[i] = typeof(System.Drawing.Point);
                parameters[i++] = legend.Position;
                types[i] = typeof(System.Drawing.Size);
                parameters[i++] = legend.ItemSize;
                types[i] = typeof(bool);
                parameters[i++] = legend.IsSlave;
                types[i] = typeof(bool);
                parameters[i++] = legend.Visible;
                types[i] = typeof(bool);
                parameters[i++] = legend.AlignValuesRight;                
                types[i] = typeof(string);
                parameters[i++] = legend.FormatString;
                types[i] = typeof(System.Drawing.Color);
                parameters[i++] = legend.TextBackgroundColor;
                types[i] = typeof(System.Drawing.Color);
                parameters[i++] = legend.TitleColor;
                types[i] = typeof(System.Drawing.Color);
                parameters[i++] = legend.TextColor;
                // The color table goes in as a Color array, the only array argument in this list.
                types[i] = typeof(System.Drawing.Color[]);
                parameters[i++] = legend.ColorTable;
                types[i] = typeof(bool);
                parameters[i++] = legend.Lighting;
                types[i] = typeof(bool);
                parameters[i++] = legend.AlignValuesVerticalMiddle;

                // The lookup uses the exact sixteen types, so a changed order or type finds no
                // constructor.
                var ci = typeof(Legend).GetConstructor(types);
                // Passing false marks the description incomplete, so remaining properties may
                // still be serialized after construction.
                return new InstanceDescriptor(ci, parameters, false);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // A non-null Legend under "Zero" is returned as is, and the constructor is skipped.
            var zero = (Legend)propertyValues["Zero"];

            if (zero == null)
            {
                // Each value is cast to its parameter type. Missing entries for value-type
                // parameters throw, while string, font and collection entries can pass through as
                // null.
                return new Legend(
                    (double)propertyValues["Min"], (double)propertyValues["Max"],(string)propertyValues["Title"],(string)propertyValues["Subtitle"],(System.Drawing.Point)propertyValues["Position"],
                    (System.Drawing.Size)propertyValues["ItemSize"],
                    (bool)propertyValues["IsSlave"],(bool)propertyValues["Visible"],(bool)propertyValues["AlwaysCompareSmallest"],
                    (string)propertyValues["FormatString"],
                    (System.Drawing.Color)propertyValues["TextBackgroundColor"],
                    (System.Drawing.Color)propertyValues["TitleColor"],
                    (System.Drawing.Color)propertyValues["TextColor"],                    
                    (System.Drawing.Font)propertyValues["TitleDefaultFont"],
                    (System.Drawing.Font)propertyValues["TextDefaultFont"],
                    (System.Collections.ObjectModel.ObservableCollection<System.Windows.Media.Brush>)propertyValues["BrushTable"],                     
                    (bool)propertyValues["Lighting"],
                    (bool)propertyValues["AlignValuesVerticalMiddle"]
                    );
            }
            else
            {
                return zero;
            }
        }
    }
}
