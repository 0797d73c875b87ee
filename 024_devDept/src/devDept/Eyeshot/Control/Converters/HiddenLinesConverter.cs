/*
 * Converts HiddenLinesSettings objects. It derives from DisplayModeSettingsConverter, but its
 * ConvertTo does not use the shared GetDisplayModeSettingsProperties. Instead it lays out its own
 * eighteen values, starting with Lighting and the hidden-lines color method. The shared edge and
 * silhouette settings are mixed with wire, dashed-line and polygon settings in the order of the
 * HiddenLinesSettings constructor. Values of other types fall through to the base ConvertTo.
 * CreateInstance, enabled by the inherited GetCreateInstanceSupported, rebuilds the object from
 * the same eighteen dictionary entries.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Collections.Generic;
using System.Globalization;

namespace devDept.Eyeshot.Control.Converters
{
    public class HiddenLinesConverter : DisplayModeSettingsConverter
    {
        #region Constructors
        public HiddenLinesConverter() : base() {}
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
        /// For an InstanceDescriptor request on HiddenLinesSettings the hidden-lines layout below
        /// is used; any other value or destination goes to the base ConvertTo, which handles
        /// DisplayModeSettings instances.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is HiddenLinesSettings && destinationType == typeof(InstanceDescriptor))
            {
                HiddenLinesSettings hls = (HiddenLinesSettings)value;

                // Both arrays are sized from this count. Adding a constructor parameter means
                // raising it and inserting the type and value at the matching position.
                int numberOfProperties = 18;

                object[] myProps = new object[numberOfProperties];
                Type[] types = new Type[numberOfProperties];

                // The running index puts each type and value pair at the same position, so
                // types[k] describes myProps[k]; the order here, not the property names, decides
                // which constructor is found.
                int i = 0;
                types[i] = typeof(bool);
                myProps[i++] = hls.Lighting;

                types[i] = typeof(hiddenLinesColorMethodType);
                myProps[i++] = hls.ColorMethod;
                types[i] = typeof(bool);
                myProps[i++] = hls.ShowEdges;
                types[i] = typeof(edgeColorMethodType);
                myProps[i++] = hls.EdgeColorMethod;
                types[i] = typeof(float);
                myProps[i++] = hls.SilhouetteThickness;
                types[i] = typeof(float);
                myProps[i++] = hls.EdgeThickness;
                types[i] = typeof(float);
                myProps[i++] = hls.WireThickness;
                types[i] = typeof(float);
                myProps[i++] = hls.DashedHiddenLinesThickness;
                types[i] = typeof(bool);
                myProps[i++] = hls.DashedHiddenLines;
                types[i] = typeof(silhouettesDrawingType);
                myProps[i++] = hls.SilhouettesDrawingMode;
                types[i] = typeof(bool);
                myProps[i++] = hls.ShowInternalWires;
                types[i] = typeof(System.Drawing.Color);
                myProps[i++] = hls.SilhouetteColor;
                types[i] = typeof(System.Drawing.Color);
                myProps[i++] = hls.EdgeColor;
                types[i] = typeof(System.Drawing.Color);
                myProps[i++] = hls.WireColor;
                types[i] = typeof(System.Drawing.Color);
                myProps[i++] = hls.DashedHiddenLinesColor;
                // Both the declared type and the boxed value must be exactly UInt16, because
                // GetConstructor does no numeric widening and typeof(int) here would not match a
                // ushort parameter.
                types[i] = typeof(UInt16);
                myProps[i++] = hls.DashedHiddenLinesPattern;
                types[i] = typeof(edgeColorMethodType);
                myProps[i++] = hls.WireColorMethod;
                types[i] = typeof(System.Drawing.Color);
                myProps[i++] = hls.PolygonColor;
                
                // Because of the runtime type lookup, a subclass of HiddenLinesSettings needs its
                // own constructor with these eighteen parameter types.
                ConstructorInfo info = value.GetType().GetConstructor(types);
                return new InstanceDescriptor(info, myProps, false);
            }
            else
                return base.ConvertTo(context, culture, value, destinationType);
        }
        #endregion

        #region CreateInstance
        /// <summary>
        /// Arguments mirror the eighteen slots of ConvertTo in the same order. The UInt16 cast
        /// requires the stored pattern to be boxed as UInt16; a boxed int would make the unboxing
        /// throw.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            return new HiddenLinesSettings( (bool)                   propertyValues[nameof(HiddenLinesSettings.Lighting)],
                                            (hiddenLinesColorMethodType) propertyValues[nameof(HiddenLinesSettings.ColorMethod)],
                                            (bool) propertyValues[nameof(HiddenLinesSettings.ShowEdges)],
                                            (edgeColorMethodType) propertyValues[nameof(HiddenLinesSettings.EdgeColorMethod)],
                                            (float) propertyValues[nameof(HiddenLinesSettings.SilhouetteThickness)],
                                            (float) propertyValues[nameof(HiddenLinesSettings.EdgeThickness)],
                                            (float) propertyValues[nameof(HiddenLinesSettings.WireThickness)],
                                            (float) propertyValues[nameof(HiddenLinesSettings.DashedHiddenLinesThickness)],
                                            (bool) propertyValues[nameof(HiddenLinesSettings.DashedHiddenLines)],
                                            (silhouettesDrawingType) propertyValues[nameof(HiddenLinesSettings.SilhouettesDrawingMode)],
                                            (bool) propertyValues[nameof(HiddenLinesSettings.ShowInternalWires)],
                                            (System.Drawing.Color) propertyValues[nameof(HiddenLinesSettings.SilhouetteColor)],
                                            (System.Drawing.Color) propertyValues[nameof(HiddenLinesSettings.EdgeColor)],
                                            (System.Drawing.Color) propertyValues[nameof(HiddenLinesSettings.WireColor)],
                                            (System.Drawing.Color) propertyValues[nameof(HiddenLinesSettings.DashedHiddenLinesColor)],
                                            (UInt16) propertyValues[nameof(HiddenLinesSettings.DashedHiddenLinesPattern)],
                                            (edgeColorMethodType) propertyValues[nameof(HiddenLinesSettings.WireColorMethod)],
                                            (System.Drawing.Color) propertyValues[nameof(HiddenLinesSettings.PolygonColor)]);
        } 
	    #endregion
    }
}
