/*
 * Lets the designer serialize a HiddenLinesSettings as a call to its 18-parameter constructor, and
 * rebuild one from named property values. ConvertTo writes parameter types and values in matching
 * order and selects the constructor by that type sequence. CreateInstance reads the same
 * properties from a dictionary in the same order. Conversions other than InstanceDescriptor go to
 * DisplayModeSettingsConverter.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;

namespace devDept.Eyeshot.Converters
{
	public class HiddenLinesConverter : DisplayModeSettingsConverter
	{
		public HiddenLinesConverter() :
			base()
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
			if (value is HiddenLinesSettings && destinationType == typeof(InstanceDescriptor))
			{
				HiddenLinesSettings a = (HiddenLinesSettings)value;

				// The 18 slots match the 18 assignments below. The types in argsType alone pick
				// the constructor overload, so each entry must name the declared parameter type
				// exactly.
				int argsLength = 18;
				object[] argsVal = new object[argsLength];
				System.Type[] argsType = new Type[argsLength];
				int i = 0;

				argsType[i] = typeof(bool);
				argsVal[i++] = a.Lighting;
				argsType[i] = typeof(hiddenLinesColorMethodType);
				argsVal[i++] = a.ColorMethod;
				argsType[i] = typeof(bool);
				argsVal[i++] = a.ShowEdges;
				argsType[i] = typeof(edgeColorMethodType);
				argsVal[i++] = a.EdgeColorMethod;
				// The four thickness values are typed as float. Listing any of them as double
				// would make GetConstructor miss the overload.
				argsType[i] = typeof(float);
				argsVal[i++] = a.SilhouetteThickness;
				argsType[i] = typeof(float);
				argsVal[i++] = a.EdgeThickness;
				argsType[i] = typeof(float);
				argsVal[i++] = a.WireThickness;
				argsType[i] = typeof(float);
				argsVal[i++] = a.DashedHiddenLinesThickness;
				argsType[i] = typeof(bool);
				argsVal[i++] = a.DashedHiddenLines;
				argsType[i] = typeof(silhouettesDrawingType);
				argsVal[i++] = a.SilhouettesDrawingMode;
				argsType[i] = typeof(bool);
				argsVal[i++] = a.ShowInternalWires;
				argsType[i] = typeof(Color);
				argsVal[i++] = a.SilhouetteColor;
				argsType[i] = typeof(Color);
				argsVal[i++] = a.EdgeColor;
				argsType[i] = typeof(Color);
				argsVal[i++] = a.WireColor;
				argsType[i] = typeof(Color);
				argsVal[i++] = a.DashedHiddenLinesColor;
				argsType[i] = typeof(ushort);
				argsVal[i++] = a.DashedHiddenLinesPattern;
				// edgeColorMethodType appears twice, at positions 3 and 16. Only the position
				// tells EdgeColorMethod apart from WireColorMethod in the generated call.
				argsType[i] = typeof(edgeColorMethodType);
				argsVal[i++] = a.WireColorMethod;
				argsType[i] = typeof(Color);
				argsVal[i++] = a.PolygonColor;

				// The constructor is looked up on the value's runtime type. For a derived settings
				// instance, that derived type must itself declare a constructor with these 18
				// parameter types.
				return new InstanceDescriptor(value.GetType().GetConstructor(argsType), argsVal, false);
			}

			return base.ConvertTo( context, culture, value, destinationType );
		}

		public override object CreateInstance( ITypeDescriptorContext context, IDictionary propertyValues )
		{
			// The result is always a plain HiddenLinesSettings. The arguments follow the same
			// order as ConvertTo, and each value is unboxed to the exact parameter type.
			return new HiddenLinesSettings((bool)propertyValues["Lighting"],
				(hiddenLinesColorMethodType)propertyValues["ColorMethod"],
				(bool)propertyValues["ShowEdges"],
				(edgeColorMethodType)propertyValues["EdgeColorMethod"],
				(float)propertyValues["SilhouetteThickness"],
				(float)propertyValues["EdgeThickness"],
				(float)propertyValues["WireThickness"],
				(float)propertyValues["DashedHiddenLinesThickness"],
				(bool)propertyValues["DashedHiddenLines"],
				(silhouettesDrawingType)propertyValues["SilhouettesDrawingMode"],
				(bool)propertyValues["ShowInternalWires"],
				(Color)propertyValues["SilhouetteColor"],
				(Color)propertyValues["EdgeColor"],
				(Color)propertyValues["WireColor"],
				(Color)propertyValues["DashedHiddenLinesColor"],
				(ushort)propertyValues["DashedHiddenLinesPattern"],
				(edgeColorMethodType)propertyValues["WireColorMethod"],
				(Color)propertyValues["PolygonColor"]);
		}
	}
}
