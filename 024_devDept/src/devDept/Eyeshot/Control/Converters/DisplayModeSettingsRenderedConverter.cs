/*
 * Converts DisplayModeSettingsRendered objects, the deepest level of the display mode converter
 * chain. In ConvertTo, the shaded converter's override of GetDisplayModeSettingsProperties fills
 * slots 0 to 7 with the seven shared settings plus the shadow mode. ConvertTo then appends five
 * environment mapping, reflection and shadow quality values in slots 8 to 12. The combined
 * thirteen types pick the constructor on the value's runtime type. CreateInstance reads the same
 * thirteen values back from a dictionary keyed by property name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Globalization;
using System.Drawing;
using devDept.Graphics;

namespace devDept.Eyeshot.Control.Converters
{
    /// <summary>
    /// Represents a type converter for a <see cref="DisplayModeSettingsRendered">DisplayModeSettingsRendered</see>.
    /// </summary>
    public class DisplayModeSettingsRenderedConverter : DisplayModeSettingsShadedConverter
    {
        #region Constructors
        public DisplayModeSettingsRenderedConverter() : base() {}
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
            if (value is DisplayModeSettingsRendered && destinationType == typeof(InstanceDescriptor))
            {
                DisplayModeSettingsRendered gocs = (DisplayModeSettingsRendered)value;

                // Thirteen slots: eight from the inherited chain plus the five written below.
                int controlParameters = 13;
                object[] myProps = new object[controlParameters];
                Type[] types = new Type[controlParameters];
                // Virtual dispatch reaches DisplayModeSettingsShadedConverter's override, which
                // calls the seven-slot base version and adds ShadowMode at index 7. The cast in
                // that override succeeds only if the rendered settings object is a
                // DisplayModeSettingsShaded.
                GetDisplayModeSettingsProperties(types, myProps, gocs);

                // Starts at 8 because the shaded override writes index 7 but does not report how
                // far it went; adding slots in the shaded converter would require moving this
                // start.
                int i = 8;
                types[i] = typeof(Image);
                myProps[i++] = gocs.EnvironmentMappingImage;
                types[i] = typeof(bool);
                myProps[i++] = gocs.EnvironmentMapping;
                types[i] = typeof(bool);
                myProps[i++] = gocs.PlanarReflections;
                types[i] = typeof(float);
                myProps[i++] = gocs.PlanarReflectionsIntensity;
                types[i] = typeof(realisticShadowQualityType);
                myProps[i++] = gocs.RealisticShadowQuality;

                // The five extra types in slots 8 to 12 must match the tail of the rendered
                // constructor's parameter list in order.
                ConstructorInfo info = value.GetType().GetConstructor(types);
                return new InstanceDescriptor(info, myProps, false);
            }
            else
                return base.ConvertTo(context, culture, value, destinationType);
        } 
	    #endregion

        #region CreateInstance
        /// <summary>
        /// Arguments follow the same order as the descriptor arrays: the seven shared settings,
        /// then ShadowMode, then the five rendered values.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            return new DisplayModeSettingsRendered( (bool)                    propertyValues[  nameof(DisplayModeSettings.ShowEdges)],
                                                    (edgeColorMethodType)     propertyValues[  nameof(DisplayModeSettings.EdgeColorMethod)],
                                                    (Color)                   propertyValues[  nameof(DisplayModeSettings.EdgeColor)],
                                                    (float)                   propertyValues[  nameof(DisplayModeSettings.EdgeThickness)],
                                                    (float)                   propertyValues[  nameof(DisplayModeSettings.SilhouetteThickness)],
                                                    (silhouettesDrawingType)  propertyValues[  nameof(DisplayModeSettings.SilhouettesDrawingMode)],
                                                    (bool)                    propertyValues[  nameof(DisplayModeSettings.ShowInternalWires)],
                                                    (shadowType)              propertyValues[  nameof(DisplayModeSettingsShaded.ShadowMode)],
                                                    (Image)                   propertyValues[  nameof(DisplayModeSettingsRendered.EnvironmentMappingImage)],
                                                    (bool)                    propertyValues[  nameof(DisplayModeSettingsRendered.EnvironmentMapping)],
                                                    (bool)                    propertyValues[  nameof(DisplayModeSettingsRendered.PlanarReflections)],
                                                    (float)                   propertyValues[  nameof(DisplayModeSettingsRendered.PlanarReflectionsIntensity)],
                                                    (realisticShadowQualityType)propertyValues[nameof(DisplayModeSettingsRendered.RealisticShadowQuality)]);
                                                                              
        }
        #endregion
    }
}
