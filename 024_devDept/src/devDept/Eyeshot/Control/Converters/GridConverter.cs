/*
 * Converts Grid objects for serializers and the property grid. ConvertTo writes eighteen grid
 * settings into parallel type and value arrays in the order of a Grid constructor and returns an
 * InstanceDescriptor pointing at that constructor. CreateInstance either returns a Grid stored
 * directly in the property dictionary or builds a new one from eighteen entries keyed by property
 * name.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Globalization;
using devDept.Geometry;
using devDept.Eyeshot;

namespace devDept.Eyeshot.Control.Converters
{
    /// <summary>
    /// Represents a type converter for a <see cref="Grid">Grid</see> object.
    /// </summary>
    public class GridConverter : ExpandableObjectConverter
    {
        #region Constructor
        public GridConverter() : base() {}
        #endregion
  
        #region ConvertTo
        /// <summary>
        /// Reports InstanceDescriptor support so code serializers call ConvertTo; other targets
        /// follow the base converter.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only Grid values headed for an InstanceDescriptor take this branch; any other pair
            // goes to ExpandableObjectConverter.
            if (value is Grid && destinationType == typeof(InstanceDescriptor))
            {
                Grid grid = (Grid)value;
                // Eighteen slots, filled through the running index i in the exact order of the
                // Grid constructor's parameters, from Min at index 0 to BorderColor at index 17.
                object[] myProps = new object[18];
                Type[] types = new Type[18];

                int i = 0;
                types[i] = typeof(Point2D);
                myProps[i++] = grid.Min;
                types[i] = typeof(Point2D);
                myProps[i++] = grid.Max;
                types[i] = typeof(double);
                myProps[i++] = grid.Step;
                types[i] = typeof(Plane);
                myProps[i++] = grid.Plane;
                types[i] = typeof(System.Drawing.Color);
                myProps[i++] = grid.LineColor;
                types[i] = typeof(System.Drawing.Color);
                myProps[i++] = grid.ColorAxisX;
                types[i] = typeof(System.Drawing.Color);
                myProps[i++] = grid.ColorAxisY;
                types[i] = typeof(bool);
                myProps[i++] = grid.AutoSize;
                types[i] = typeof(bool);
                myProps[i++] = grid.Visible;
                types[i] = typeof(bool);
                myProps[i++] = grid.AlwaysBehind;
                types[i] = typeof(bool);
                myProps[i++] = grid.AutoStep;
                types[i] = typeof(int);
                myProps[i++] = grid.MinNumberOfLines;
                types[i] = typeof(int);
                myProps[i++] = grid.MaxNumberOfLines;
                types[i] = typeof(int);
                myProps[i++] = grid.MajorLinesEvery;
                types[i] = typeof(System.Drawing.Color);
                myProps[i++] = grid.MajorLineColor;
                types[i] = typeof(System.Drawing.Color);
                myProps[i++] = grid.FillColor;
                types[i] = typeof(bool);
                myProps[i++] = grid.Lighting;
                types[i] = typeof(System.Drawing.Color);
                myProps[i++] = grid.BorderColor;

                // typeof(Grid) is used rather than the value's runtime type, so a subclass
                // instance is still described by a Grid constructor.
                ConstructorInfo info = typeof(Grid).GetConstructor(types);
                return new InstanceDescriptor(info, myProps, false);
            }
            else
                return base.ConvertTo(context, culture, value, destinationType);
        }
        #endregion

        #region CreateInstance
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // The dictionary is first checked for an entry under the key returned by
            // StringTable.GetString. The cast throws if that entry exists but is not a Grid. A
            // missing key yields null from a standard IDictionary indexer.
            Grid grid = (Grid)propertyValues[StringTable.GetString(873863283)];
            // When no Grid is stored under that key, the grid is built from individual entries; a
            // missing value-type entry then makes its unboxing cast throw.
            if (grid == null)
            {
                return new Grid((Point2D)propertyValues[nameof(Grid.Min)],
                                (Point2D)propertyValues[nameof(Grid.Max)],
                                (double)propertyValues[nameof(Grid.Step)],
                                (Plane)propertyValues[nameof(Grid.Plane)],
                                (System.Drawing.Color)propertyValues[nameof(Grid.LineColor)],
                                (System.Drawing.Color)propertyValues[nameof(Grid.ColorAxisX)],
                                (System.Drawing.Color)propertyValues[nameof(Grid.ColorAxisY)],
                                (bool)propertyValues[nameof(Grid.AutoSize)],
                                (bool)propertyValues[nameof(Grid.Visible)],
                                (bool)propertyValues[nameof(Grid.AlwaysBehind)],
                                (bool)propertyValues[nameof(Grid.AutoStep)],
                                (int)propertyValues[nameof(Grid.MinNumberOfLines)],
                                (int)propertyValues[nameof(Grid.MaxNumberOfLines)],
                                (int)propertyValues[nameof(Grid.MajorLinesEvery)],
                                (System.Drawing.Color)propertyValues[nameof(Grid.MajorLineColor)],
                                (System.Drawing.Color)propertyValues[nameof(Grid.FillColor)],
                                (bool)propertyValues[nameof(Grid.Lighting)],
                                (System.Drawing.Color)propertyValues[nameof(Grid.BorderColor)]);
            }
            else
                return grid;
        }
        #endregion
    }
}
