/*
 * Supports designer serialization of CoordinateSystemIcon as a seventeen-argument constructor
 * call, and lets the property grid rebuild one from named values. ConvertTo puts the font at index
 * 0 and lets GetTypesAndProperties fill twelve label, arrow and visibility entries at 1..12. It
 * then adds position, size, transformation and lighting at 13..16. The helper takes a
 * CoordinateSystemBase and a start index, so it can write at any offset of a caller's arrays.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;

namespace devDept.Eyeshot.Control.Converters
{
	/// <summary>
	/// CoordinateSystem type converter.
	/// </summary>
	public class CoordinateSystemIconConverter : ExpandableObjectConverter
	{
		public CoordinateSystemIconConverter() : base()
		{
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (value is CoordinateSystemIcon && destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
			{
				CoordinateSystemIcon val = (CoordinateSystemIcon)value;

				// Seventeen slots: 1 font, 12 from the helper and 4 icon-specific values.
				object[] properties = new object[17];
				Type[] types = new Type[17];

				types[0] = typeof(Font);
				properties[0] = val.Font;

				GetTypesAndProperties(val, 1, types, properties);

				// Starts at 13 because the helper wrote exactly twelve entries from index 1 (1 +
				// 12 = 13). Four more values reach the last slot, 16.
				int i = 13;
				types[i] = typeof(coordinateSystemPositionType);
				properties[i++] = val.Position;
				types[i] = typeof(int);
				properties[i++] = val.Size;
				types[i] = typeof(devDept.Geometry.Transformation);
				properties[i++] = val.Transformation;
				types[i] = typeof(bool);
				properties[i++] = val.Lighting;

				return new System.ComponentModel.Design.Serialization.InstanceDescriptor(typeof(CoordinateSystemIcon).GetConstructor(types), properties, false);
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Writes twelve type/value pairs from startIndex: four label colors, three arrow colors,
		/// four label strings and Visible. The arrays need at least startIndex + 12 slots, or
		/// indexing throws.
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
		/// Arguments follow the ConvertTo order, but the transformation argument is given as null
		/// instead of a value from propertyValues. Every other key is cast directly, so a missing
		/// one throws.
		/// </summary>
		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			return new CoordinateSystemIcon((Font)propertyValues["Font"],
				(Color)propertyValues["LabelColorName"],
				(Color)propertyValues["LabelColorX"],
				(Color)propertyValues["LabelColorY"],
				(Color)propertyValues["LabelColorZ"],
				(Color)propertyValues["ArrowColorX"],
				(Color)propertyValues["ArrowColorY"],
				(Color)propertyValues["ArrowColorZ"],
				(string)propertyValues["LabelOrigin"],
				(string)propertyValues["LabelAxisX"],
				(string)propertyValues["LabelAxisY"],
				(string)propertyValues["LabelAxisZ"],				
				(bool)propertyValues["Visible"],
				(coordinateSystemPositionType)propertyValues["Position"],
				(int)propertyValues["Size"], 
				null,
				(bool)propertyValues["Lighting"]);
		}
	}
}
