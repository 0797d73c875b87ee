/*
 * Base converter for display-mode settings in property grids and designer code. ConvertTo sizes
 * its arrays for seven entries, lets the virtual GetDisplayModeSettingsProperties fill them, and
 * then finds the constructor on the value's runtime type. Subclasses that override the helper and
 * enlarge the arrays can therefore reuse the same path. CreateInstance rebuilds a plain
 * DisplayModeSettings from seven named values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;

namespace devDept.Eyeshot.Control.Converters
{
	using Graphics = devDept.Graphics;
	using Windows = System.Windows;

	/// <summary>
	/// DisplayModeSettingsConverter type converter.
	/// </summary>
	public class DisplayModeSettingsConverter : ExpandableObjectConverter
	{
		public DisplayModeSettingsConverter() : base()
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
			if (value is DisplayModeSettings && destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
			{
				DisplayModeSettings val = (DisplayModeSettings)value;

				object[] properties = new object[7];
				Type[] types = new Type[7];

				GetDisplayModeSettingsProperties(types, properties, val);

				// val.GetType() is used rather than typeof(DisplayModeSettings), so for a derived
				// value the constructor is looked up on the derived class with these parameter
				// types.
				return new System.ComponentModel.Design.Serialization.InstanceDescriptor(((Type)val.GetType()).GetConstructor(types), properties, false);

			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Fills indices 0..6 with the edge, silhouette and internal-wire settings. Derived
		/// converters append from index 7, so these seven positions are fixed.
		/// </summary>
		protected virtual void GetDisplayModeSettingsProperties(Type[] types, object[] properties, DisplayModeSettings displayMode)
		{
			int i = 0;
			types[i] = typeof(bool);
			properties[i++] = displayMode.ShowEdges;
			types[i] = typeof(edgeColorMethodType);
			properties[i++] = displayMode.EdgeColorMethod;
			types[i] = typeof(Color);
			properties[i++] = displayMode.EdgeColor;
			types[i] = typeof(float);
			properties[i++] = displayMode.EdgeThickness;
			types[i] = typeof(float);
			properties[i++] = displayMode.SilhouetteThickness;
			types[i] = typeof(silhouettesDrawingType);
			properties[i++] = displayMode.SilhouettesDrawingMode;
			types[i] = typeof(bool);
			properties[i++] = displayMode.ShowInternalWires;
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Always produces DisplayModeSettings itself. The converters for derived settings override
		/// this to construct their own type.
		/// </summary>
		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			return new DisplayModeSettings((bool)propertyValues["ShowEdges"],
									(edgeColorMethodType)propertyValues["EdgeColorMethod"],
									(Color)propertyValues["EdgeColor"],
									(float)propertyValues["EdgeThickness"],
									(float)propertyValues["SilhouetteThickness"],
									(silhouettesDrawingType)propertyValues["SilhouettesDrawingMode"],
									(bool)propertyValues["ShowInternalWires"]);
		}
	}
}
