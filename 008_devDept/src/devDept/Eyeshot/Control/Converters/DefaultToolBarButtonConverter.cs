/*
 * Handles designer serialization and grid rebuilding for any DefaultToolBarButton subtype T that
 * has a parameterless constructor. ConvertTo asks the inherited GetCommonProperties to fill four
 * type/value pairs and looks up T's matching constructor. CreateInstance instead creates T with
 * new() and then assigns the tooltip, style, visibility and enabled state.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace devDept.Eyeshot.Control.Converters
{
	/// <summary>
	/// ToolBar button type converter.
	/// </summary>
	/// <typeparam name="T">Generic type that represents a crosstype ToolBar button.</typeparam>
	public class DefaultToolBarButtonConverter<T> : ToolBarButtonConverter where T : DefaultToolBarButton, new()
	{
		public DefaultToolBarButtonConverter() : base()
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
			if (value is T && destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
			{
				T val = (T)value;

				object[] properties = new object[4];
				Type[] types = new Type[4];

				int i = 0;
				// i is passed by ref so the helper can advance it. The arrays are sized for
				// exactly four entries.
				GetCommonProperties(types, properties, val, ref i);

				return new System.ComponentModel.Design.Serialization.InstanceDescriptor(typeof(T).GetConstructor(types), properties, false);
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// Properties are set after construction, so only these four overwrite the defaults
			// that T's constructor applied.
			T val = new T();
			val.ToolTipText = (string)propertyValues["ToolTipText"];
			val.StyleMode = (ToolBarButton.styleType)propertyValues["StyleMode"];
			val.Visible = (bool)propertyValues["Visible"];
			val.Enabled = (bool)propertyValues["Enabled"];
			return val;
		}
	}
}
