/*
 * Lets the designer serialize MultiTouchSettings as one constructor call taking four bools:
 * Enabled, Zoom, Pan and Rotate. Any other conversion is handled by the base converter.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Windows.Forms;

namespace devDept.Eyeshot.Converters
{
	public class MultiTouchConverter : ExpandableObjectConverter
	{
		public MultiTouchConverter() 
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
			if (value is MultiTouchSettings && destinationType == typeof(InstanceDescriptor))
			{
				MultiTouchSettings m = (MultiTouchSettings)value;

				// All four parameters are bool, so the type lookup cannot tell them apart. Only
				// their order here matches each value to its constructor parameter.
				int argsLength = 4;
				object[] argsVal = new object[argsLength];
				System.Type[] argsType = new Type[argsLength];

				int i = 0;
				argsType[i] = typeof(bool);
				argsVal[i++] = m.Enabled;
				argsType[i] = typeof(bool);
				argsVal[i++] = m.Zoom;
				argsType[i] = typeof(bool);
				argsVal[i++] = m.Pan;
				argsType[i] = typeof(bool);
				argsVal[i++] = m.Rotate;
				
				// The descriptor is complete, so the generated code is the constructor call alone.
				return new InstanceDescriptor(typeof(MultiTouchSettings).GetConstructor(argsType), argsVal);
			}

			return base.ConvertTo( context, culture, value, destinationType );
		}
	}
}
