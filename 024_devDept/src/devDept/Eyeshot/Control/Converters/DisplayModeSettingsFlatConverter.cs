/*
 * Extends the DisplayModeSettings converter for DisplayModeSettingsFlat, which adds a flat color
 * method after the seven shared settings. ConvertTo reuses the inherited property gathering for
 * slots 0 to 6. It then writes the color method into the final slot before looking up an
 * eight-parameter constructor. CreateInstance rebuilds the object from the same eight dictionary
 * entries.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Globalization;

namespace devDept.Eyeshot.Control.Converters
{
    /// <summary>
    /// Represents a type converter for a <see cref="DisplayModeSettingsFlat">DisplayModeSettingsFlat</see>.
    /// </summary>
    public class DisplayModeSettingsFlatConverter : DisplayModeSettingsConverter
    {
        #region Constructors
        public DisplayModeSettingsFlatConverter() : base() {}
        #endregion

        #region ConvertTo
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is DisplayModeSettingsFlat && destinationType == typeof(InstanceDescriptor))
            {
                DisplayModeSettingsFlat gocs = (DisplayModeSettingsFlat)value;

                // Eight slots; the inherited method fills 0 to 6 because this class does not
                // override it.
                object[] myProps = new object[8];
                Type[] types = new Type[8];
                
                GetDisplayModeSettingsProperties(types, myProps, gocs);

                // With both arrays of length 8, i is 7, the one slot left after the shared seven.
                int i = Math.Min(types.Length, myProps.Length) - 1;

                types[i] = typeof(flatColorMethodType);
                myProps[i++] = gocs.ColorMethod;

                ConstructorInfo info = value.GetType().GetConstructor(types);
                return new InstanceDescriptor(info, myProps, false);
            }
            else
                return base.ConvertTo(context, culture, value, destinationType);
        } 
	    #endregion

        /// <summary>
        /// GetCreateInstanceSupported is inherited and returns true, so a property grid rebuilds
        /// the object here. The argument order matches the eight types used in ConvertTo.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            return new DisplayModeSettingsFlat( (bool)propertyValues[nameof(DisplayModeSettings.ShowEdges)],
                                                (edgeColorMethodType)propertyValues[nameof(DisplayModeSettings.EdgeColorMethod)],
                                                (System.Drawing.Color)propertyValues[nameof(DisplayModeSettings.EdgeColor)],
                                                (float)propertyValues[nameof(DisplayModeSettings.EdgeThickness)],
                                                (float)propertyValues[nameof(DisplayModeSettings.SilhouetteThickness)],
                                                (silhouettesDrawingType)propertyValues[nameof(DisplayModeSettings.SilhouettesDrawingMode)],
                                                (bool)propertyValues[nameof(DisplayModeSettings.ShowInternalWires)],
                                                (flatColorMethodType)propertyValues[nameof(DisplayModeSettingsFlat.ColorMethod)]);
        } 
    }
}
