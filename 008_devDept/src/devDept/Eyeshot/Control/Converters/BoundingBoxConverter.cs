/*
 * Exposes BoundingBoxSettings as an expandable grid property and as designer code built from a
 * six-parameter constructor. ConvertTo fills types and values with a running index so the entries
 * stay in constructor order. CreateInstance rebuilds the settings from the grid's named values.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using devDept.Geometry;

namespace devDept.Eyeshot.Control.Converters
{
	/// <summary>
	/// Represents a class that can be used to convert BoundingBoxSettings between different data types.
	/// </summary>
	public class BoundingBoxConverter : ExpandableObjectConverter
	{
		public BoundingBoxConverter() : base()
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
			if (value is BoundingBoxSettings && destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
			{
				BoundingBoxSettings val = (BoundingBoxSettings)value;

				object[] properties = new object[6];
				Type[] types = new Type[6];

				// i advances after each value, so the six pairs land at 0..5 in the order ushort,
				// bool, bool, Point3D, Point3D, string, which GetConstructor must match.
				int i = 0;
				types[i] = typeof(ushort);
				properties[i++] = val.LinePattern;
				types[i] = typeof(bool);
				properties[i++] = val.Visible;
				types[i] = typeof(bool);
				properties[i++] = val.OverrideSceneExtents;
				types[i] = typeof(Point3D);
				properties[i++] = val.Min;
				types[i] = typeof(Point3D);
				properties[i++] = val.Max;
				types[i] = typeof(string);
				properties[i++] = val.NotApplicableText;

				// false lets the serializer emit property setters after the constructor call.
				return new System.ComponentModel.Design.Serialization.InstanceDescriptor(typeof(BoundingBoxSettings).GetConstructor(types), properties, false);
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Builds through a seven-argument constructor that also takes NotAContour3DText. Each
		/// value is unboxed with a direct cast, so a missing key throws.
		/// </summary>
		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			return new BoundingBoxSettings((ushort)propertyValues["LinePattern"],
				(bool)propertyValues["Visible"],
				(bool)propertyValues["OverrideSceneExtents"],
				(Point3D)propertyValues["Min"],
				(Point3D)propertyValues["Max"],
				(string)propertyValues["NotApplicableText"],
				(string)propertyValues["NotAContour3DText"]);
		}
	}
}
