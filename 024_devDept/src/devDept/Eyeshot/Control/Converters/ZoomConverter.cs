/*
 * Serializes ZoomSettings as an InstanceDescriptor for designer code and rebuilds it from edited
 * property values. GetTypesAndProperties from MovementConverterBase fills the leading constructor
 * slots, and this class appends the eight zoom-specific parameters. CreateInstance calls the same
 * 11-argument constructor, taking MouseButton, MouseWheelSteps and Enabled first and the
 * zoom-specific values after them.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using devDept.Eyeshot.Converters;


namespace devDept.Eyeshot.Control.Converters
{
	public class ZoomConverter : MovementConverterBase
	{
		public ZoomConverter(): base() {}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor)) 
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value is ZoomSettings && destinationType == typeof(InstanceDescriptor))
			{
				ZoomSettings v = (ZoomSettings)value;

				// 11 slots means the 3 leading entries left to GetTypesAndProperties plus the 8
				// assigned below.
				const int constructorValuesCount = 11;
				object[] constructorValues = new object[constructorValuesCount];
				Type[] constructorTypes = new Type[constructorValuesCount];

				// base properties
				GetTypesAndProperties(v, constructorTypes, constructorValues);
				

				// Starting at 3 assumes the base call filled exactly slots 0 to 2. If it filled a
				// different number, entries would overwrite its slots or leave gaps, and the
				// constructor lookup would fail.
				int i = 3;
				
				constructorTypes[i] = typeof(zoomStyleType);
				constructorValues[i++] = v.ZoomStyle;

				constructorTypes[i] = typeof(bool);
				constructorValues[i++] = v.ReverseMouseWheel;
				
				constructorTypes[i] = typeof(double);
				constructorValues[i++] = v.Speed;

				constructorTypes[i] = typeof(Color);
				constructorValues[i++] = v.BoxColor;

				// The fit mode is a type nested in Camera, and the parameter must be that exact
				// type for the lookup to match.
				constructorTypes[i] = typeof(Camera.perspectiveFitType);
				constructorValues[i++] = v.PerspectiveFitMode;

				constructorTypes[i] = typeof(bool);
				constructorValues[i++] = v.FitLabels;

				constructorTypes[i] = typeof(int);
				constructorValues[i++] = v.FitMargin;

				constructorTypes[i] = typeof(bool);
				constructorValues[i++] = v.BorderXOR;
				
				// Returns null when no public ZoomSettings constructor has exactly these 11
				// parameter types in this order.
				ConstructorInfo ci = typeof(ZoomSettings).GetConstructor(constructorTypes);
				return new InstanceDescriptor(ci, constructorValues, false);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Returning true makes a property grid rebuild the settings through CreateInstance after
		/// each child-property edit.
		/// </summary>
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Each key must be present with a value of the cast type. A missing key gives null, and
		/// casting that to a value type such as int, bool or double throws.
		/// </summary>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			return new ZoomSettings((MouseButton)propertyValues["MouseButton"], 
											   (int)propertyValues["MouseWheelSteps"],
											   (bool)propertyValues["Enabled"],
											   (zoomStyleType)propertyValues["ZoomStyle"],
											   (bool)propertyValues["ReverseMouseWheel"],
											   (double)propertyValues["Speed"],
											   (Color)propertyValues["BoxColor"],
											   (Camera.perspectiveFitType)propertyValues["PerspectiveFitMode"],
											   (bool)propertyValues["FitLabels"],
											   (int)propertyValues["FitMargin"],
											   (bool)propertyValues["BorderXOR"]);
		}
	}
}
