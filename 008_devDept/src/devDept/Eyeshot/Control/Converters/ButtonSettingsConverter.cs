/*
 * Converts ButtonSettings for property grids and designer serialization. ConvertTo describes it as
 * a call to its (int, int, int, Color) constructor, and CreateInstance builds a new one from the
 * edited Size, CornerRadius, Gap and HighlightColor values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;

namespace devDept.Eyeshot.Control.Converters
{
	/// <summary>
	/// Button settigs converter.
	/// </summary>
	public class ButtonSettingsConverter : ExpandableObjectConverter
	{
		public ButtonSettingsConverter() : base()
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
			if (value is ButtonSettings && destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
			{
				ButtonSettings val = (ButtonSettings)value;

				object[] properties = new object[4];
				Type[] types = new Type[4];

				// The order is size, corner radius, gap, highlight color. The three int slots
				// share a type, so swapping two of them still finds the constructor but passes the
				// values to the wrong parameters.
				int i = 0;
				types[i] = typeof(int);
				properties[i++] = val.Size;
				types[i] = typeof(int);
				properties[i++] = val.CornerRadius;
				types[i] = typeof(int);
				properties[i++] = val.Gap;
				types[i] = typeof(Color);
				properties[i++] = val.HighlightColor;

				return new System.ComponentModel.Design.Serialization.InstanceDescriptor(typeof(ButtonSettings).GetConstructor(types), properties, false);
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Returning true makes the grid rebuild the whole object through CreateInstance after a
		/// sub-property edit.
		/// </summary>
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			return new ButtonSettings((int)propertyValues["Size"],
				(int)propertyValues["CornerRadius"],
				(int)propertyValues["Gap"],
				(Color)propertyValues["HighlightColor"]);
		}
	}
}
