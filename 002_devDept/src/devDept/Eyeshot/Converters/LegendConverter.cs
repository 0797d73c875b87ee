/*
 * Turns a Legend into an InstanceDescriptor for its 18-parameter constructor, so the designer can
 * emit code that recreates it, and rebuilds a Legend from property values. ConvertTo passes only
 * the ends of the Values array, as two doubles, along with the legend's text, layout, colours,
 * fonts and colour table. CreateInstance reads the same items from a dictionary, using "Min" and
 * "Max" for the two doubles.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Legend = devDept.Eyeshot.Control.Legend;

namespace devDept.Eyeshot.Converters
{
	public class LegendConverter : ExpandableObjectConverter
	{
		public LegendConverter() : base()
		{
		}

		public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
		{
			if (destinationType == typeof(InstanceDescriptor))
				return true;

			return base.CanConvertTo( context, destinationType );
		}

		public override object ConvertTo(ITypeDescriptorContext context,	CultureInfo culture, object value, Type destinationType)
		{
			if (value is Legend && destinationType == typeof(InstanceDescriptor))
			{
				Legend l = (Legend)value;

				int argsLength = 18;
				object[] argsVal = new object[argsLength];
				System.Type[] argsType = new Type[argsLength];
				int i = 0;

				argsType[i] = typeof(double);
				// Values[0] and Values[Length-1] become the first two arguments, and the entries
				// in between are not passed. For Values {0, 2.5, 5} the arguments are 0 and 5. An
				// empty Values array throws IndexOutOfRangeException here.
				argsVal[i++] = l.Values[0];
				argsType[i] = typeof(double);
				argsVal[i++] = l.Values[l.Values.Length-1];
				argsType[i] = typeof(string);
				argsVal[i++] = l.Title;
				argsType[i] = typeof(string);
				argsVal[i++] = l.Subtitle;
				argsType[i] = typeof(Point);
				argsVal[i++] = l.Position;
				argsType[i] = typeof(Size);
				argsVal[i++] = l.ItemSize;
				argsType[i] = typeof(bool);
				argsVal[i++] = l.IsSlave;
				argsType[i] = typeof(bool);
				argsVal[i++] = l.Visible;
				argsType[i] = typeof(bool);
				argsVal[i++] = l.AlignValuesRight;
				argsType[i] = typeof(string);
				argsVal[i++] = l.FormatString;
				argsType[i] = typeof(Color); 
				argsVal[i++] = l.TextBackgroundColor;
				argsType[i] = typeof(Color);
				argsVal[i++] = l.TitleColor;
				argsType[i] = typeof(Color);
				argsVal[i++] = l.TextColor;
				argsType[i] = typeof(Font); 
				argsVal[i++] = l.TitleFont;
				argsType[i] = typeof(Font); 
				argsVal[i++] = l.TextFont;
				// The colour table is typed as a WPF ObservableCollection of Brush. The type must
				// match the constructor parameter exactly for the lookup to succeed.
				argsType[i] = typeof(System.Collections.ObjectModel.ObservableCollection<System.Windows.Media.Brush>); 
				argsVal[i++] = l.ColorTable;
				argsType[i] = typeof(bool); 
				argsVal[i++] = l.Lighting;
				argsType[i] = typeof(bool); 
				argsVal[i++] = l.AlignValuesVerticalMiddle;

				// With isComplete set to false, the serializer can add property assignments after
				// the constructor call.
				return new InstanceDescriptor(typeof(Legend).GetConstructor(argsType), argsVal, false);
			}

			return base.ConvertTo( context, culture, value, destinationType );
		}

		public override object CreateInstance( ITypeDescriptorContext context, IDictionary propertyValues )
		{
			Legend s = (Legend)propertyValues["IGridPlaneSettings.Visible"];

			// When the entry read above is null, a new Legend is built from 18 named entries. Each
			// entry must be boxed as its exact parameter type.
			if (s == null)
				s = new Legend( (double)propertyValues["Min"],
					(double)propertyValues["Max"],
					(string)propertyValues["Title"],
					(string)propertyValues["SubTitle"],
					(Point)propertyValues["Position"],
					(Size)propertyValues["ItemSize"],
					(bool)propertyValues["IsSlave"],
					(bool)propertyValues["Visible"],
					(bool)propertyValues["AlignValuesRight"],
					(string)propertyValues["FormatString"],
					(Color)propertyValues["TextBackgroundColor"],
					(Color)propertyValues["TitleColor"],
					(Color)propertyValues["TextColor"],
					(Font)propertyValues["TitleFont"],
					(Font)propertyValues["TextFont"],
					(System.Collections.ObjectModel.ObservableCollection<System.Windows.Media.Brush>)propertyValues["ColorTable"],
					(bool)propertyValues["Lighting"],
					(bool)propertyValues["AlignValuesVerticalMiddle"]);

			return s;
		}
	}
}
