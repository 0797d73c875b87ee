/*
 * Serializes NavigationSettings as a call to its seven-parameter constructor and rebuilds the
 * settings from named property values. ConvertTo lists the mode, mouse button, Min and Max points
 * and three speed values, in parallel arrays of types and values. CreateInstance reads the same
 * seven properties in the same order. GetCreateInstanceSupported returns true so that edited
 * settings are rebuilt through CreateInstance.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Windows.Forms;
using devDept.Geometry;

namespace devDept.Eyeshot.Converters
{
	public class NavigationSettingsConverter : ExpandableObjectConverter
	{
		public NavigationSettingsConverter() : base()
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
			if (value is NavigationSettings && destinationType == typeof(InstanceDescriptor))
			{
				NavigationSettings a = (NavigationSettings)value;

				object[] argsVal = new object[7];
				System.Type[] argsType = new Type[7];

				int i = 0;
				
				// The nested Camera.navigationType enum must be named exactly as the constructor's
				// first parameter type.
				argsType[i] = typeof(Camera.navigationType);
				argsVal[i++] = a.Mode;
				argsType[i] = typeof(MouseButton);
				argsVal[i++] = a.MouseButton;
				argsType[i] = typeof(Point3D);
				argsVal[i++] = a.Min;
				argsType[i] = typeof(Point3D);
				argsVal[i++] = a.Max;
				argsType[i] = typeof(double);
				argsVal[i++] = a.Acceleration;
				argsType[i] = typeof(double);
				argsVal[i++] = a.Speed;
				argsType[i] = typeof(double);
				// The last slot is written without advancing i, which leaves i at 6.
				argsVal[i] = a.RotationSpeed;
				
				// With isComplete set to false, the serializer may emit property assignments after
				// the constructor call.
				return new InstanceDescriptor(typeof(NavigationSettings).GetConstructor(argsType), argsVal, false);
			}

			return base.ConvertTo( context, culture, value, destinationType );
		}

		public override bool GetCreateInstanceSupported( ITypeDescriptorContext context )
		{
			return true;
		}

		public override object CreateInstance( ITypeDescriptorContext context, IDictionary propertyValues )
		{
			// Min and Max must be boxed Point3D values, and the three speeds boxed doubles, for
			// the unboxing casts to succeed.
			return new NavigationSettings(
				(Camera.navigationType)propertyValues["Mode"],
				(MouseButton)propertyValues["MouseButton"],
				(Point3D)propertyValues["Min"],
				(Point3D)propertyValues["Max"],
				(double)propertyValues["Acceleration"],
				(double)propertyValues["Speed"],
				(double)propertyValues["RotationSpeed"]);
		}
	}
}
