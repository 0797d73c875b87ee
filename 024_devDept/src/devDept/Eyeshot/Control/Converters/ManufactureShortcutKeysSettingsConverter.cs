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

        /// <summary>
        /// Parameterless constructor required for attribute-based converter creation.
        /// </summary>
        public ManufactureShortcutKeysSettingsConverter()
		{
		}

        #endregion //Constructor

        #region Public Methods

        /// <summary>
        /// InstanceDescriptor support lets the designer emit the key settings as a constructor
        /// call.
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
			if (value is ManufactureShortcutKeysSettings && destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
			{
				ManufactureShortcutKeysSettings mKeys = (ManufactureShortcutKeysSettings)value;

				// 30 slots: 26 filled by the base converter, then the four keys specific to this
				// type.
				object[] args = new object[30];
				Type[] types = new Type[30];

				// The base fills indices 0 to 25 with the shared shortcut keys and their types,
				// starting at offset 0.
				GetTypesAndProperties(mKeys, 0, types, args);

				// Starts right after the 26 shared entries; changing the base count means changing
				// this offset and the array size.
				int i = 26;

				types[i] = typeof(Keys);
				args[i++] = mKeys.Start;

				types[i] = typeof(Keys);
				args[i++] = mKeys.Pause;

				types[i] = typeof(Keys);
				args[i++] = mKeys.Next;

				types[i] = typeof(Keys);
				args[i++] = mKeys.Previous;

				// GetConstructor needs all 30 types in the exact constructor order, or the lookup
				// finds nothing.
				return new InstanceDescriptor(typeof(ManufactureShortcutKeysSettings).GetConstructor(types), args, false);
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Gets a value indicating whether changing a value on this object should require a call to 
		/// the CreateInstance method to create a new value. 
		/// </summary>
		/// <param name="context">The context</param>
        public override bool GetCreateInstanceSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
			// Returning true makes the property grid rebuild the settings through CreateInstance
			// when any key is edited.
			return true;
		}

		/// <summary>
		/// Creates an instance of this type given a set of property values for the object.
		/// </summary>
		/// <param name="context">The context</param>
		/// <param name="propertyValues">The property values</param>
		public override object CreateInstance(System.ComponentModel.ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// The four keys of this type come first, then the shared keys under their base class
			// property names; the order must match the constructor chosen here.
			return new ManufactureShortcutKeysSettings((Keys)propertyValues[nameof(ManufactureShortcutKeysSettings.Start)],
                                                        (Keys)propertyValues[nameof(ManufactureShortcutKeysSettings.Pause)],
                                                        (Keys)propertyValues[nameof(ManufactureShortcutKeysSettings.Next)],
                                                        (Keys)propertyValues[nameof(ManufactureShortcutKeysSettings.Previous)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.FrameSelected)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.FrameAll)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.FrameSelectedCurrentDirection)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.FrameAllCurrentDirection)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.DynZoom)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.Zoom)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.ZoomWindow)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.ZoomIn)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.ZoomOut)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.Pan)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.PanTarget)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.RotateCamera)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.RotateWorld)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.RotateTrackball)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.ViewFront)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.ViewBack)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.ViewTop)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.ViewBottom)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.ViewLeft)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.ViewRight)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.ViewIso1)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.ViewIso2)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.ViewIso3)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.ViewIso4)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.ViewAxonometric)],
                                                        (Keys)propertyValues[nameof(ShortcutKeysSettings.ViewHome)]);
		}

        #endregion //Public Methods
    }
}
