/*
 * Converts DisplayModeSettings objects for designers and the property grid. ConvertTo gathers
 * seven edge and silhouette values through the virtual GetDisplayModeSettingsProperties. Derived
 * converters override or extend that method to add slots after index 6. The gathered types are
 * used to find the matching constructor of the value's runtime type. GetCreateInstanceSupported
 * returns true, so edited sub-properties rebuild the object through CreateInstance from a
 * dictionary keyed by property name.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Collections.Generic;
using System.Reflection;
using System.Drawing;
using System.Globalization;

namespace devDept.Eyeshot.Control.Converters
{
    /// <summary>
    /// Represents a type converter for a <see cref="DisplayModeSettings">DisplayModeSettings</see> object.
    /// </summary>
    public class DisplayModeSettingsConverter : ExpandableObjectConverter
    {
        #region Constructors
        public DisplayModeSettingsConverter() : base() {}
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
        /// <summary>
        /// value.GetType() is used instead of typeof(DisplayModeSettings), so a derived settings
        /// object is looked up on its own type with these seven parameter types.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is DisplayModeSettings && destinationType == typeof(InstanceDescriptor))
            {
                DisplayModeSettings gocs = (DisplayModeSettings)value;

                object[] myProps = new object[7];
                Type[] types = new Type[7];     

                GetDisplayModeSettingsProperties(types, myProps, gocs);

                ConstructorInfo info = value.GetType().GetConstructor(types);
                return new InstanceDescriptor(info, myProps, false);
            }
            else
                return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Fills indices 0 to 6 in constructor parameter order, and the passed arrays must have at
        /// least seven slots. Overrides in derived converters call this first and then write from
        /// index 7.
        /// </summary>
        protected virtual void GetDisplayModeSettingsProperties(Type[] types, object[] properties, DisplayModeSettings displayMode)
        {
            int i = 0;
            types[i] = typeof(bool);
            properties[i++] = displayMode.ShowEdges;

            types[i] = typeof(edgeColorMethodType);
            properties[i++] = displayMode.EdgeColorMethod;

            types[i] = typeof(Color);  
            properties[i++] = displayMode.EdgeColor;   

            types[i] = typeof(float);
            properties[i++] = displayMode.EdgeThickness;

            types[i] = typeof(float);
            properties[i++] = displayMode.SilhouetteThickness;

            types[i] = typeof(silhouettesDrawingType);
            properties[i++] = displayMode.SilhouettesDrawingMode;

            types[i] = typeof(bool);  
            properties[i++] = displayMode.ShowInternalWires;
        } 
	    #endregion
 
        #region CreateInstance
        /// <summary>
        /// Returning true makes a property grid create a new settings object through CreateInstance
        /// whenever one of the expanded sub-properties changes, instead of setting it on the
        /// existing object.
        /// </summary>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Reads the same seven entries in the same order as GetDisplayModeSettingsProperties; a
        /// missing entry makes its unboxing cast throw.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            return new DisplayModeSettings( (bool)                   propertyValues[nameof(DisplayModeSettings.ShowEdges)],
                                            (edgeColorMethodType)    propertyValues[nameof(DisplayModeSettings.EdgeColorMethod)],
                                            (Color)                  propertyValues[nameof(DisplayModeSettings.EdgeColor)],
                                            (float)                  propertyValues[nameof(DisplayModeSettings.EdgeThickness)],
                                            (float)                  propertyValues[nameof(DisplayModeSettings.SilhouetteThickness)],
                                            (silhouettesDrawingType) propertyValues[nameof(DisplayModeSettings.SilhouettesDrawingMode)],
                                            (bool)                   propertyValues[nameof(DisplayModeSettings.ShowInternalWires)]);
        } 
	    #endregion
    }
}
