/*
 * Converts DisplayModeSettingsShaded objects by extending the base display mode converter with one
 * extra slot for the shadow mode. The override of GetDisplayModeSettingsProperties is shared with
 * subclasses: the rendered converter calls the same method and relies on it filling exactly
 * indices 0 to 7. ConvertTo uses the eight collected types to find the constructor on the value's
 * runtime type. CreateInstance rebuilds the object from eight dictionary entries.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Collections.Generic;
using System.Reflection;
using System.Drawing;
using System.Globalization;
using devDept.Graphics;

namespace devDept.Eyeshot.Control.Converters
{
    /// <summary>
    /// Represents a type converter for a <see cref="DisplayModeSettingsShaded">DisplayModeSettingsShaded</see>.
    /// </summary>
    public class DisplayModeSettingsShadedConverter : DisplayModeSettingsConverter
    {
        #region Constructors
        public DisplayModeSettingsShadedConverter() : base() {}
        #endregion

        #region CanConvertTo
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        } 
	    #endregion

        #region ConvertTo
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is DisplayModeSettingsShaded && destinationType == typeof(InstanceDescriptor))
            {
                DisplayModeSettingsShaded gocs = (DisplayModeSettingsShaded)value;
                // Eight slots: seven from the base method and ShadowMode at index 7.
                object[] myProps = new object[8];
                Type[] types = new Type[8]; 
   
                // Calls the override below, so derived converters that override it further change
                // what lands in these arrays.
                GetDisplayModeSettingsProperties(types, myProps, gocs);

                ConstructorInfo info = value.GetType().GetConstructor(types);

                return new InstanceDescriptor(info, myProps, false);
            }
            else
                return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Writes index 7 with a fixed index rather than a running counter, so it relies on the
        /// base method filling exactly 0 to 6. The cast throws InvalidCastException if displayMode
        /// is not a DisplayModeSettingsShaded.
        /// </summary>
        protected override void GetDisplayModeSettingsProperties(Type[] types, object[] properties, DisplayModeSettings displayMode)
        {
            base.GetDisplayModeSettingsProperties(types, properties, displayMode);
            int i = 7;
            types[i] = typeof(shadowType);
            properties[i] = ((DisplayModeSettingsShaded)displayMode).ShadowMode;
        } 
	    #endregion

        #region CreateInstance
        /// <summary>
        /// Takes the same eight arguments in the order used by ConvertTo;
        /// GetCreateInstanceSupported returning true is inherited from the base converter.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            return new DisplayModeSettingsShaded( (bool)                   propertyValues[nameof(DisplayModeSettings.ShowEdges)],
                                                  (edgeColorMethodType)    propertyValues[nameof(DisplayModeSettings.EdgeColorMethod)],
                                                  (Color)                  propertyValues[nameof(DisplayModeSettings.EdgeColor)],
                                                  (float)                  propertyValues[nameof(DisplayModeSettings.EdgeThickness)],
                                                  (float)                  propertyValues[nameof(DisplayModeSettings.SilhouetteThickness)],
                                                  (silhouettesDrawingType) propertyValues[nameof(DisplayModeSettings.SilhouettesDrawingMode)],
                                                  (bool)                   propertyValues[nameof(DisplayModeSettings.ShowInternalWires)],
                                                  (shadowType)             propertyValues[nameof(DisplayModeSettingsShaded.ShadowMode)]);
        } 
	    #endregion
    }
}
