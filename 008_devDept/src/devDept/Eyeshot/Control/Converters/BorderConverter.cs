/*
 * Makes BorderSettings expandable in a property grid and serializable by designers through its
 * (Color, int, bool) constructor. CreateInstance rebuilds a BorderSettings from the edited Color,
 * CornerRadius and Visible values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;

namespace devDept.Eyeshot.Control.Converters
{
	using Windows = System.Windows;

	/// <summary>
	/// Border type converter.
	/// </summary>
	public class BorderConverter : ExpandableObjectConverter
	{
		public BorderConverter() : base()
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
			if (value is BorderSettings && destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
			{
				BorderSettings val = (BorderSettings)value;

				// Three slots in constructor order: color, corner radius, visibility. Reordering
				// them breaks the GetConstructor lookup.
				object[] properties = new object[3];
				Type[] types = new Type[3];
					
				types[0] = typeof(Color);
				properties[0] = val.Color;
					
				types[1] = typeof(int);
				properties[1] = val.CornerRadius;
				
				types[2] = typeof(bool);
				properties[2] = val.Visible;

				// This overload leaves isComplete at its default of true, so the constructor call
				// alone is taken as the whole object, unlike the converters here that pass false.
				return new System.ComponentModel.Design.Serialization.InstanceDescriptor(typeof(BorderSettings).GetConstructor(types), properties);
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Returning true lets the grid call CreateInstance after a sub-property edit, so a new
		/// BorderSettings replaces the old one.
		/// </summary>
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			return new BorderSettings((Color)propertyValues["Color"], (int)propertyValues["CornerRadius"], (bool)propertyValues["Visible"]);
		}
	}
}
