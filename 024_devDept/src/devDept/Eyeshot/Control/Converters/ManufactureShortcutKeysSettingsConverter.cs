/*
 * Describes a ManufactureShortcutKeysSettings as a 30-argument constructor call for designer code,
 * and rebuilds one from edited property values. The first 26 slots hold the shortcut keys shared
 * with ShortcutKeysSettings; the arrays are handed to the inherited GetTypesAndProperties starting
 * at index 0. This class then appends its own Start, Pause, Next and Previous keys at indices 26
 * to 29. CreateInstance, enabled by GetCreateInstanceSupported, reads thirty keys from the
 * dictionary by property name in that same order. The slot layout, the constructor signature and
 * the dictionary reads must therefore change together.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.Reflection;
using System.Globalization;
using System.Windows.Forms;

namespace devDept.Eyeshot.Control.Converters
{
	/// <summary>
	/// Summary description for ManufactureShortcutKeysSettingsConverter.
	/// </summary>
	public class ManufactureShortcutKeysSettingsConverter : ShortcutKeysSettingsConverter
	{
        #region Constructor

        public ManufactureShortcutKeysSettingsConverter()
		{
		}

        #endregion //Constructor

        #region Public Methods

        /// <summary>
        /// Overridden so the InstanceDescriptor answer is given here before
        /// ShortcutKeysSettingsConverter is consulted for any other target.
        /// </summary>
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Type destinationType)
        {
            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

		/// <summary>
		/// Converts the given value object to the specified destination type
		/// </summary>
		/// <param name="context">The context</param>
		/// <param name="culture">The culture</param>
		/// <param name="value">The value to convert</param>
		/// <param name="destinationType">The destination type</param>
		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
		{
			// The check is for the derived type; a plain ShortcutKeysSettings value goes to the
			// parent converter at the end.
			if (value is ManufactureShortcutKeysSettings && destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
			{
				ManufactureShortcutKeysSettings mKeys = (ManufactureShortcutKeysSettings)value;

				// 30 is the 26 shared keys plus the 4 keys of this type. Both arrays need the same
				// length so GetConstructor sees exactly one type per argument.
				object[] args = new object[30];
				Type[] types = new Type[30];

				// The helper receives the start index 0 and the two arrays to write into; every
				// slot from index 26 on is written below.
				GetTypesAndProperties(mKeys, 0, types, args);

				// Starting at 26 places the four keys after the shared ones. If the shared key
				// count changes, this index, the array size and the reads in CreateInstance must
				// all change with it.
				int i = 26;

				types[i] = typeof(Keys);
				// Each key is stored as a Keys value, the Windows Forms enum that can combine a
				// key code with modifier flags such as Control.
				args[i++] = mKeys.Start;

				types[i] = typeof(Keys);
				args[i++] = mKeys.Pause;

				types[i] = typeof(Keys);
				// All thirty parameters share the Keys type, so GetConstructor cannot tell them
				// apart; only position keeps Next and Previous from being swapped.
				args[i++] = mKeys.Next;

				types[i] = typeof(Keys);
				args[i++] = mKeys.Previous;

				// false leaves the description incomplete, so properties outside the constructor
				// can still be serialized as assignments. A null from GetConstructor means no
				// public constructor takes exactly these 30 Keys parameters.
				return new InstanceDescriptor(typeof(ManufactureShortcutKeysSettings).GetConstructor(types), args, false);
			}

			// Other values and destinations go to ShortcutKeysSettingsConverter, which handles the
			// shared settings type.
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Gets a value indicating whether changing a value on this object should require a call to 
		/// the CreateInstance method to create a new value. 
		/// </summary>
		/// <param name="context">The context</param>
        public override bool GetCreateInstanceSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
			// Returning true tells the property grid to build a new object through CreateInstance
			// after any single key is edited, rather than setting that key on the existing
			// instance.
			return true;
		}

		/// <summary>
		/// Creates an instance of this type given a set of property values for the object.
		/// </summary>
		/// <param name="context">The context</param>
		/// <param name="propertyValues">The property values</param>
		public override object CreateInstance(System.ComponentModel.ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// The shared keys come first under their base class property names, then the four keys
			// of this type; the order is the one ConvertTo writes and the constructor takes.
			return new ManufactureShortcutKeysSettings((Keys)propertyValues[nameof(ShortcutKeysSettings.SelectAll)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.InvertSelection)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.DeleteSelection)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.ZoomFit)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.ZoomIn)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.ZoomOut)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.CopySelection)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.PasteSelection)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.CutSelection)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.GroupSelection)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.UngroupSelection)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.RotateRight)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.RotateUp)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.RotateLeft)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.RotateDown)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.PanRight)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.PanUp)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.PanLeft)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.PanDown)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.CancelBackgroundWork)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.NavigationRight)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.NavigationLeft)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.NavigationUp)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.NavigationDown)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.NavigationForward)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.NavigationBackward)],
                                                        (Keys)propertyValues[nameof(ManufactureShortcutKeysSettings.Start)],
                                                        (Keys)propertyValues[nameof(ManufactureShortcutKeysSettings.Pause)],
                                                        (Keys)propertyValues[nameof(ManufactureShortcutKeysSettings.Next)],
                                                        (Keys)propertyValues[nameof(ManufactureShortcutKeysSettings.Previous)]);
		}

        #endregion //Public Methods
    }
}
