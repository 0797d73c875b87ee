/*
 * Lets a property grid expand BackgroundSettings into editable sub-properties and lets designer
 * serialization rebuild one as a constructor call. ConvertTo gathers eight values in constructor
 * order into an InstanceDescriptor. CreateInstance builds a fresh object from the grid's edited
 * values, keyed by property name. Both paths rely on the same eight-argument constructor.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Drawing;

namespace devDept.Eyeshot.Control.Converters
{
	using Media = System.Windows.Media;

	/// <summary>
	/// Background type converter.
	/// </summary>
	public class BackgroundConverter : ExpandableObjectConverter
	{
		public BackgroundConverter() : base()
		{
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			// Reporting InstanceDescriptor support is what makes the designer ask ConvertTo for
			// constructor-based code.
			if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value is BackgroundSettings && destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
			{
				BackgroundSettings val = (BackgroundSettings)value;

				// Entry i of types and properties must match parameter i of a public
				// BackgroundSettings constructor, or GetConstructor finds no match.
				object[] properties = new object[8];
				Type[] types = new Type[8];

				types[0] = typeof(devDept.Graphics.backgroundStyleType);
				properties[0] = val.StyleMode;
				types[1] = typeof(Color);
				properties[1] = val.BottomColor;
				types[2] = typeof(Color);
				properties[2] = val.IntermediateColor;
				types[3] = typeof(Color);
				properties[3] = val.TopColor;
				types[4] = typeof(double);
				properties[4] = val.IntermediateColorPosition;
				types[5] = typeof(Image);
				properties[5] = val.Image;
				types[6] = typeof(devDept.Graphics.colorThemeType);
				properties[6] = val.ColorTheme;
				types[7] = typeof(double);
				properties[7] = val.ColorThemeTransparency;

				// Passing false for isComplete tells the serializer that the constructor call
				// alone does not capture the object, so it may also write property assignments.
				return new System.ComponentModel.Design.Serialization.InstanceDescriptor(typeof(BackgroundSettings).GetConstructor(types), properties, false);
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// Each key is cast straight to its parameter type, so a missing key or a value of
			// another type throws.
			return new BackgroundSettings((devDept.Graphics.backgroundStyleType)propertyValues["StyleMode"],
				(Color)propertyValues["BottomColor"],
				(Color)propertyValues["IntermediateColor"],
				(Color)propertyValues["TopColor"],
				(double)propertyValues["IntermediateColorPosition"],
				(Image)propertyValues["Image"],
				(devDept.Graphics.colorThemeType)propertyValues["ColorTheme"],
				(double)propertyValues["ColorThemeTransparency"]);
		}
	}
}
