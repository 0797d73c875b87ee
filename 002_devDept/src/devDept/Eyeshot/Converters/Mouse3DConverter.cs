/*
 * Converts Mouse3DSettings into a complete InstanceDescriptor for its constructor taking pan, zoom
 * and rotate speeds plus an enabled flag. The designer can then emit that constructor call. Every
 * other conversion goes to the expandable base converter.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Windows.Forms;

namespace devDept.Eyeshot.Converters
{
	public class Mouse3DConverter : ExpandableObjectConverter
	{
		public Mouse3DConverter() 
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
			if (value is Mouse3DSettings && destinationType == typeof(InstanceDescriptor))
			{
				Mouse3DSettings m = (Mouse3DSettings)value;

				object[] argsVal = new object[4];
				System.Type[] argsType = new Type[4];

				int i = 0;
				argsType[i] = typeof(double);
				argsVal[i++] = m.PanSpeed;
				argsType[i] = typeof(double);
				argsVal[i++] = m.ZoomSpeed;
				argsType[i] = typeof(double); 
				argsVal[i++] = m.RotateSpeed;
				argsType[i] = typeof(bool);
				// The last slot is written without advancing i, because no argument follows and i
				// ends at 3.
				argsVal[i] = m.Enabled;

				// The two-argument descriptor is complete, so no property assignments follow the
				// constructor call.
				return new InstanceDescriptor(typeof(Mouse3DSettings).GetConstructor(argsType), argsVal);
			}

			return base.ConvertTo( context, culture, value, destinationType );
		}
	}
}
