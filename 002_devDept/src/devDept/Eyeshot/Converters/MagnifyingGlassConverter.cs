/*
 * Serializes MagnifyingGlassSettings as a call to its four-argument constructor (size, factor,
 * line-weight scaling and offset), and rebuilds the settings from those same four named property
 * values.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace devDept.Eyeshot.Converters
{
	public class MagnifyingGlassConverter : ExpandableObjectConverter
	{
		public MagnifyingGlassConverter() : base()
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
			if (value is MagnifyingGlassSettings && destinationType == typeof(InstanceDescriptor))
			{
				MagnifyingGlassSettings a = (MagnifyingGlassSettings)value;

				int argsLength = 4;
				object[] argsVal = new object[argsLength];
				System.Type[] argsType = new Type[argsLength];
				int i = 0;

				argsType[i] = typeof(Size);
				argsVal[i++] = a.Size;
				argsType[i] = typeof(double);
				argsVal[i++] = a.Factor;
				argsType[i] = typeof(bool);
				argsVal[i++] = a.ScaleLineWeight;
				argsType[i] = typeof(Point);
				argsVal[i++] = a.Offset;

				// The two-argument InstanceDescriptor constructor marks the description as
				// complete. No property assignments follow the generated constructor call.
				return new InstanceDescriptor(typeof(MagnifyingGlassSettings).GetConstructor(argsType), argsVal);
			}

			return base.ConvertTo( context, culture, value, destinationType );
		}

		/// <summary>
		/// Returning true lets a property grid rebuild the whole object through CreateInstance
		/// after one of its sub-properties is edited.
		/// </summary>
		public override bool GetCreateInstanceSupported( ITypeDescriptorContext context )
		{
			return true;
		}

		public override object CreateInstance( ITypeDescriptorContext context, IDictionary propertyValues )
		{
			// Each dictionary value must be boxed as its exact type, for example a
			// System.Drawing.Size under "Size".
			return new MagnifyingGlassSettings(
				(Size)propertyValues["Size"],
				(double)propertyValues["Factor"],
				(bool)propertyValues["ScaleLineWeight"],
				(Point)propertyValues["Offset"]);
		}
	}
}
