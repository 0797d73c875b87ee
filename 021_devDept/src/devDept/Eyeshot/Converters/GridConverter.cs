/*
 * Turns a Grid into an InstanceDescriptor that names an eighteen-argument Grid constructor, so
 * designer code serialization can write a constructor call. It also rebuilds a Grid from a
 * dictionary of property values. ConvertTo reads the grid's properties into two parallel arrays,
 * one of argument types and one of values, and then looks up the matching constructor by that type
 * list. CreateInstance passes the same property names to that constructor, or returns a ready Grid
 * found under the "Zero" key. Any other target type or value falls through to
 * ExpandableObjectConverter.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Globalization;
using System.Collections;
using devDept.Geometry;

namespace devDept.Eyeshot.Converters
{
    public class GridConverter : ExpandableObjectConverter
    {
        public GridConverter() { }

        /// <summary>
        /// Reporting InstanceDescriptor as a supported target is what lets a code serializer ask
        /// ConvertTo for one; other targets keep the base behaviour.
        /// </summary>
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
            if (value is Grid && destinationType == typeof(InstanceDescriptor))
            {
                var grid = (Grid)value;

                // Index i advances after each value, so entry k of types always describes entry k
                // of parameters. The order must follow the constructor's parameter order exactly.
                // Eighteen writes leave i at 18, which fills both arrays.
                var parameters = new object[18];
                var types = new Type[18];
                int i = 0;
                types[i] = typeof(Point2D);
                parameters[i++] = grid.Min;
                types[i] = typeof(Point2D);
                parameters[i++] = grid.Max;
                types[i] = typeof(double);
                parameters[i++] = grid.Step;
                types[i] = typeof(Plane);
                parameters[i++] = grid.Plane;
                types[i] = typeof(System.Drawing.Color);
                parameters[i++] = grid.LineColor;
                types[i] = typeof(System.Drawing.Color);
                parameters[i++] = grid.ColorAxisX;
                types[i] = typeof(System.Drawing.Color);
                parameters[i++] = grid.ColorAxisY;
                types[i] = typeof(bool);
                parameters[i++] = grid.AutoSize;
                types[i] = typeof(bool);
                parameters[i++] = grid.Visible;
                types[i] = typeof(bool);
                parameters[i++] = grid.AlwaysBehind;
                types[i] = typeof(bool);
                parameters[i++] = grid.AutoStep;                
                types[i] = typeof(int);
                parameters[i++] = grid.MinNumberOfLines;
                types[i] = typeof(int);
                parameters[i++] = grid.MaxNumberOfLines;
                types[i] = typeof(int);
                parameters[i++] = grid.MajorLinesEvery;
                types[i] = typeof(System.Drawing.Color);
                parameters[i++] = grid.MajorLineColor;
                types[i] = typeof(System.Drawing.Color);
                parameters[i++] = grid.FillColor;
                types[i] = typeof(bool);
                parameters[i++] = grid.Lighting;
                types[i] = typeof(System.Drawing.Color);
                parameters[i++] = grid.BorderColor;                

                // GetConstructor matches public constructors by this exact type list. Reordering a
                // slot or changing its type finds no constructor, and the call then returns null.
                var ci = typeof(Grid).GetConstructor(types);
                // Passing false marks the description as incomplete, so the serializer may still
                // write property assignments after the constructor call.
                return new InstanceDescriptor(ci, parameters, false);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // A non-null Grid under "Zero" is handed back unchanged, and the rest of the
            // dictionary is ignored.
            var zero = (Grid)propertyValues["Zero"];

            if (zero == null)
            {
                // Each entry is cast to the constructor's parameter type, so a missing key or a
                // value of another type makes the cast fail here instead of yielding a default.
                return new Grid(
                    (Point2D)propertyValues["Min"], (Point2D)propertyValues["Max"], (double)propertyValues["Step"], (Plane)propertyValues["Plane"], 
                    (System.Drawing.Color)propertyValues["LineColor"],
                    (System.Drawing.Color)propertyValues["ColorAxisX"],
                    (System.Drawing.Color)propertyValues["ColorAxisY"],
                    (bool)propertyValues["AutoSize"],
                    (bool)propertyValues["Visible"],
                    (bool)propertyValues["AlwaysBehind"],
                    (bool)propertyValues["AutoStep"], 
                    (int)propertyValues["MinNumberOfLines"], (int)propertyValues["MaxNumberOfLines"], (int)propertyValues["MajorLinesEvery"],
                    (System.Drawing.Color)propertyValues["MajorLineColor"],
                    (System.Drawing.Color)propertyValues["FillColor"],
                    (bool)propertyValues["Lighting"],
                    (System.Drawing.Color)propertyValues["BorderColor"]                    
                    );
            }
            else
            {
                return zero;
            }
        }
    }
}
