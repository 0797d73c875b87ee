/*
 * Extends the shortcut-key settings serialization with four more keys: Start, Pause, Next and
 * Previous. ConvertTo lets the inherited GetTypesAndProperties fill the leading argument slots of
 * shared parallel arrays, then appends its own four Keys. It selects the 30-parameter constructor
 * by the full type list. CreateInstance passes 30 Keys values read by name, in that same
 * constructor order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Windows.Forms;

namespace devDept.Eyeshot.Converters
{
	public class ManufactureShortcutKeysSettingsConverter : ShortcutKeysSettingsConverter
	{
		public ManufactureShortcutKeysSettingsConverter() :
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
			if (value is ManufactureShortcutKeysSettings && destinationType == typeof(InstanceDescriptor)) 
			{
				ManufactureShortcutKeysSettings a = (ManufactureShortcutKeysSettings)value;

				// The 30 slots are the 26 written through GetTypesAndProperties plus the four
				// written below.
				object[] args= new object[30];
				Type[] argTypes = new Type[30];
				int index= 0;
				// The index passed to the helper is an int passed by value, so it cannot move
				// forward here. The position where this class's keys start is therefore fixed at
				// 26.
				int lastIndex = 26;

				// The arrays are passed by reference, so the helper writes straight into them.
				// Slots 0 to 25 must end up set, because GetConstructor does not accept a null
				// entry in its type array.
				GetTypesAndProperties(a, index, argTypes, args);

				argTypes[lastIndex] = typeof(Keys);
				args[lastIndex++] = a.Start;
				argTypes[lastIndex] = typeof(Keys);
				args[lastIndex++] = a.Pause;
				argTypes[lastIndex] = typeof(Keys);
				args[lastIndex++] = a.Next;
				argTypes[lastIndex] = typeof(Keys);
				args[lastIndex++] = a.Previous;

				return new InstanceDescriptor( typeof(ManufactureShortcutKeysSettings).GetConstructor(argTypes), args, false);
			}

			return base.ConvertTo( context, culture, value, destinationType );
		}

		public override bool GetCreateInstanceSupported( ITypeDescriptorContext context )
		{
			return true;
		}

		public override object CreateInstance( ITypeDescriptorContext context, IDictionary propertyValues )
		{
			// The first 26 values follow the order the base portion uses. Start, Pause, Next and
			// Previous take slots 26 to 29, as in ConvertTo.
			return new ManufactureShortcutKeysSettings(
				(Keys)propertyValues["KeyHidden"],
				(Keys)propertyValues["KeyIsolate"],
				(Keys)propertyValues["KeyColdWork"],
				(Keys)propertyValues["KeyStarthole"],
				(Keys)propertyValues["KeyHoleGroup"],
				(Keys)propertyValues["KeyTube"],
				(Keys)propertyValues["KeyClearance"],
				(Keys)propertyValues["KeyRdtCorner"],
				(Keys)propertyValues["KeyRdtTop"],
				(Keys)propertyValues["KeyRdtCross"],
				(Keys)propertyValues["KeyRdtBottom"],
				(Keys)propertyValues["KeyCamfer"],
				(Keys)propertyValues["KeyMirror"],
				(Keys)propertyValues["KeyMaterial"],
				(Keys)propertyValues["KeyMetalHoldDowns"],
				(Keys)propertyValues["ApplyToSearchedOperations"],
				(Keys)propertyValues["AutoCheckOperations"],
				(Keys)propertyValues["AutoGroupMillProfilesDrillingTurning"],
				(Keys)propertyValues["AutoValidate"],
				(Keys)propertyValues["PartComplexity"],
				(Keys)propertyValues["PartOptimize"],
				(Keys)propertyValues["PartUnfold"],
				(Keys)propertyValues["PartBoxet"],
				(Keys)propertyValues["PartSpecialTool"],
				(Keys)propertyValues["PartLeftRight"],
				(Keys)propertyValues["PartControlPanel"],
				(Keys)propertyValues["Start"],
				(Keys)propertyValues["Pause"],
				(Keys)propertyValues["Next"],
				(Keys)propertyValues["Previous"]);
		}
	}
}
