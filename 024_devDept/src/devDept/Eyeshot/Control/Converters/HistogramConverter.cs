/*
 * Converts Histogram objects for serializers and the property grid. ConvertTo collects twelve
 * values into parallel arrays in constructor order: two column sizes, a title, five colors, three
 * flags and a format string. It returns an InstanceDescriptor for the matching Histogram
 * constructor. GetCreateInstanceSupported returns true, so edits to sub-properties rebuild the
 * histogram through CreateInstance from a dictionary keyed by property name.
 */
using System;
using System.ComponentModel; 
using System.ComponentModel.Design.Serialization;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Globalization;

namespace devDept.Eyeshot.Control.Converters
{
    public class HistogramConverter : ExpandableObjectConverter
    {
        #region Constructors
        public HistogramConverter() : base() {}
        #endregion
  
        #region ConvertTo
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is Histogram && destinationType == typeof(InstanceDescriptor))
            {
                Histogram hist = (Histogram)value;
                object[] myProps = new object[12];
                // The types array starts with the full signature, and the assignments below write
                // the same type again at each index while filling the values, so both places must
                // change together when the constructor changes.
                Type[] types = { typeof(int), typeof(int), // columns width, height          
                                 typeof(string), typeof(Color), typeof(Color), typeof(Color), typeof(Color), typeof(Color),
                                 typeof(bool), typeof(bool), typeof(bool), typeof(string)

                               };
            
                // i runs from 0 to 11, ending exactly at the last of the twelve slots.
                int i = 0;

				types[i] = typeof(int);
				myProps[i++] = hist.ColumnWidth;
				types[i] = typeof(int);
				myProps[i++] = hist.ColumnHeight;
                types[i] = typeof(string);
                myProps[i++] = hist.Title;
                types[i] = typeof(Color);
                myProps[i++] = hist.ColumnColor;
                types[i] = typeof(Color);
                myProps[i++] = hist.BackgroundColor;
                types[i] = typeof(Color);
                myProps[i++] = hist.TextColor;
                types[i] = typeof(Color);
                myProps[i++] = hist.AverageLineColor;
                types[i] = typeof(Color);
                myProps[i++] = hist.HighlightColor;
                types[i] = typeof(bool);
                myProps[i++] = hist.Visible;
                types[i] = typeof(bool);
                myProps[i++] = hist.ShowAverage;
                types[i] = typeof(bool);
                myProps[i++] = hist.Lighting;
                types[i] = typeof(string);
                myProps[i++] = hist.FormatString;

                // The lookup uses typeof(Histogram), so an instance of a derived type is still
                // described by Histogram's own constructor.
                ConstructorInfo info = typeof(Histogram).GetConstructor(types);
                return new InstanceDescriptor(info, myProps, false);
            }
            else
                return base.ConvertTo(context, culture, value, destinationType);
        }
        #endregion

        /// <summary>
        /// Returning true lets a property grid replace the histogram with a new object from
        /// CreateInstance whenever one of its expanded properties changes.
        /// </summary>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Reads twelve dictionary entries in the same order as ConvertTo. A missing int, color or
        /// flag entry makes its unboxing cast throw, while a missing title or format string passes
        /// null.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            return new Histogram((int)propertyValues[nameof(Histogram.ColumnWidth)],
                                 (int)propertyValues[nameof(Histogram.ColumnHeight)],
                                 (string)propertyValues[nameof(Histogram.Title)],
                                 (Color)propertyValues[nameof(Histogram.ColumnColor)],
                                 (Color)propertyValues[nameof(Histogram.BackgroundColor)],
                                 (Color)propertyValues[nameof(Histogram.TextColor)],
                                 (Color)propertyValues[nameof(Histogram.AverageLineColor)],
                                 (Color)propertyValues[nameof(Histogram.HighlightColor)],
                                 (bool)propertyValues[nameof(Histogram.Visible)],
                                 (bool)propertyValues[nameof(Histogram.ShowAverage)],
                                 (bool)propertyValues[nameof(Histogram.Lighting)],
                                 (string)propertyValues[nameof(Histogram.FormatString)]);
        }
    }
}
