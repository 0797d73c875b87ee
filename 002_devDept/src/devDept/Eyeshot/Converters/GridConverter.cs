/*
 * Produces the design-time code that rebuilds a Grid, and rebuilds a Grid from a set of property
 * values. ConvertTo fills two parallel arrays, one of parameter types and one of values, in Grid's
 * 18-parameter constructor order. It then looks that constructor up by its exact type sequence and
 * wraps it in an InstanceDescriptor. CreateInstance takes the reverse path and reads the same 18
 * values from a dictionary keyed by property name.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using devDept.Geometry;


namespace devDept.Eyeshot.Converters
{
	public class GridConverter : ExpandableObjectConverter
	{
		public GridConverter() 
		{ 
		}

		/// <summary>
		/// Returning true for InstanceDescriptor tells the code serializer that ConvertTo can
		/// express a Grid as a constructor call. Every other destination type is left to the
		/// expandable base converter.
		/// </summary>
		public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
		{
			if (destinationType == typeof(InstanceDescriptor))
				return true;

			return base.CanConvertTo( context, destinationType );
		}

		public override object ConvertTo(ITypeDescriptorContext context,	CultureInfo culture, object value, Type destinationType)
		{
			if(value is Grid && destinationType == typeof(InstanceDescriptor))
			{
				Grid g = (Grid)value;

				// Slot k of argsType is the type of constructor parameter k, and slot k of argsVal
				// is its value. Both arrays hold exactly the 18 entries written below. The order
				// must follow Grid's constructor, because swapping LineColor and ColorAxisX would
				// still match (both are Color) but would swap the colours in the generated code.
				object[] argsVal = new object[18];
				System.Type[] argsType = new Type[18];
				int i = 0;

				argsType[i] = typeof(Point2D);
				argsVal[i++] = g.Min;
				argsType[i] = typeof(Point2D);
				argsVal[i++] = g.Max;
				argsType[i] = typeof(double);
				argsVal[i++] = g.Step;
				argsType[i] = typeof(Plane);
				argsVal[i++] = g.Plane;
				argsType[i] = typeof(Color);
				argsVal[i++] = g.LineColor;
				argsType[i] = typeof(Color);
				argsVal[i++] = g.ColorAxisX;
				argsType[i] = typeof(Color);
				argsVal[i++] = g.ColorAxisY;
				argsType[i] = typeof(bool);
				argsVal[i++] = g.AutoSize;
				argsType[i] = typeof(bool);
				argsVal[i++] = g.Visible;
				argsType[i] = typeof(bool);
				argsVal[i++] = g.AlwaysBehind;
				argsType[i] = typeof(bool);
				argsVal[i++] = g.AutoStep;
				argsType[i] = typeof(int);
				argsVal[i++] = g.MinNumberOfLines;
				argsType[i] = typeof(int);
				argsVal[i++] = g.MaxNumberOfLines;
				argsType[i] = typeof(int);
				argsVal[i++] = g.MajorLinesEvery;
				argsType[i] = typeof(Color);
				argsVal[i++] = g.MajorLineColor;
				argsType[i] = typeof(Color);
				argsVal[i++] = g.FillColor;
				argsType[i] = typeof(bool);
				argsVal[i++] = g.Lighting;
				argsType[i] = typeof(Color);
				argsVal[i++] = g.BorderColor;

				// Passing false as isComplete lets the serializer add property assignments after
				// the constructor call for state the 18 arguments don't carry.
				return new InstanceDescriptor(typeof(Grid).GetConstructor(argsType), argsVal, false);
			}

			return base.ConvertTo( context, culture, value, destinationType );
		}

		public override object CreateInstance( ITypeDescriptorContext context, IDictionary propertyValues )
		{
			Grid grid = (Grid)propertyValues["IGridPlaneSettings.Visible"];

			// When the entry read above is null, a new Grid is built from the named entries. Each
			// entry must be boxed as its exact type, so a float under "Step" would fail the double
			// unbox.
			if (grid == null)
				return new Grid( (Point2D)propertyValues["Min"],
					(Point2D)propertyValues["Max"],
					(double)propertyValues["Step"],
					(Plane)propertyValues["Plane"],
					(Color)propertyValues["LineColor"],
					(Color)propertyValues["ColorAxisX"],
					(Color)propertyValues["ColorAxisY"],
					(bool)propertyValues["AutoSize"],
					(bool)propertyValues["Visible"],
					(bool)propertyValues["AlwaysBehind"],
					(bool)propertyValues["AutoStep"],
					(int)propertyValues["MinNumberOfLines"],
					(int)propertyValues["MaxNumberOfLines"],
					(int)propertyValues["MajorLinesEvery"],
					(Color)propertyValues["MajorLineColor"],
					(Color)propertyValues["FillColor"],
					(bool)propertyValues["Lighting"],
					(Color)propertyValues["BorderColor"]);

			return grid;
		}
	}
}
