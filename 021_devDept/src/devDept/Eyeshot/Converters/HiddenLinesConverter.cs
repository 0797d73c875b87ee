/*
 * Describes a HiddenLinesSettings object as a call to an eighteen-argument constructor for
 * designer code serialization, and rebuilds one from named property values. ConvertTo fills
 * parallel type and value arrays in constructor order, then resolves the constructor on the
 * runtime type of the value. CreateInstance passes the same argument list to HiddenLinesSettings
 * directly. Values that are not HiddenLinesSettings, and other target types, go to
 * DisplayModeSettingsConverter.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Globalization;
using System.Collections;

namespace devDept.Eyeshot.Converters
{
    public class HiddenLinesConverter : DisplayModeSettingsConverter
    {
        public HiddenLinesConverter() { }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof (InstanceDescriptor))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is HiddenLinesSettings && destinationType == typeof(InstanceDescriptor))
            {
                var hidden = (HiddenLinesSettings)value;

                // numOfProps sizes both arrays and equals the number of writes below. Adding a
                // constructor argument means raising it; otherwise the extra write overruns the
                // arrays with IndexOutOfRangeException.
                const int numOfProps = 18;

                var parameters = new object[numOfProps];
                var types = new Type[numOfProps];
                int i = 0;
                // Slot order mirrors the constructor: lighting and color method first, then the
                // thicknesses and flags, four colors, the dash pattern, the wire color method and
                // finally the polygon color. EdgeColorMethod and WireColorMethod share the type
                // edgeColorMethodType, so GetConstructor cannot tell them apart; only their
                // positions keep them on the right parameters.
                types[i] = typeof(bool);
                parameters[i++] = hidden.Lighting;
                types[i] = typeof(hiddenLinesColorMethodType);
                parameters[i++] = hidden.ColorMethod;
                types[i] = typeof(bool);
                parameters[i++] = hidden.ShowEdges;
                types[i] = typeof(edgeColorMethodType);
                parameters[i++] = hidden.EdgeColorMethod;
                types[i] = typeof(float);
                parameters[i++] = hidden.SilhouetteThickness;
                types[i] = typeof(float);
                parameters[i++] = hidden.EdgeThickness;
                types[i] = typeof(float);
                parameters[i++] = hidden.WireThickness;
                types[i] = typeof(float);
                parameters[i++] = hidden.DashedHiddenLinesThickness;
                types[i] = typeof(bool);
                parameters[i++] = hidden.DashedHiddenLines;
                types[i] = typeof(silhouettesDrawingType);
                parameters[i++] = hidden.SilhouettesDrawingMode;
                types[i] = typeof(bool);
                parameters[i++] = hidden.ShowInternalWires;                
                types[i] = typeof(System.Drawing.Color);
                parameters[i++] = hidden.SilhouetteColor;                
                types[i] = typeof(System.Drawing.Color);
                parameters[i++] = hidden.EdgeColor;
                types[i] = typeof(System.Drawing.Color);
                parameters[i++] = hidden.WireColor;                                
                types[i] = typeof(System.Drawing.Color);
                parameters[i++] = hidden.DashedHiddenLinesColor;                
                types[i] = typeof(ushort);
                parameters[i++] = hidden.DashedHiddenLinesPattern;
                types[i] = typeof(edgeColorMethodType);
                parameters[i++] = hidden.WireColorMethod;
                types[i] = typeof(System.Drawing.Color);
                parameters[i++] = hidden.PolygonColor;

                // Using value.GetType() rather than typeof(HiddenLinesSettings) means a derived
                // settings object is looked up on its own type. Such a type therefore needs a
                // public constructor with this same type list, or no constructor is found.
                var ci = value.GetType().GetConstructor(types);
                // Passing false leaves the description incomplete, so properties the constructor
                // does not cover can still be written as separate assignments.
                return new InstanceDescriptor(ci, parameters, false);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {            
            // Always builds a plain HiddenLinesSettings, whatever type was described. Every entry
            // is unboxed to a value type or enum, so a missing key throws NullReferenceException
            // and a value of another type throws InvalidCastException.
            return new HiddenLinesSettings(
                    (bool)propertyValues["Lighting"],
                    (hiddenLinesColorMethodType)propertyValues["ColorMethod"],
                    (bool)propertyValues["ShowEdges"],
                    (edgeColorMethodType)propertyValues["EdgeColorMethod"],
                    (float)propertyValues["SilhouetteThickness"],
                    (float)propertyValues["EdgeThickness"],
                    (float)propertyValues["WireThickness"],
                    (float)propertyValues["DashedHiddenLinesThickness"],
                    (bool)propertyValues["DashedHiddenLines"],
                    (silhouettesDrawingType)propertyValues["SilhouettesDrawingMode"],
                    (bool)propertyValues["ShowInternalWires"],
                    (System.Drawing.Color)propertyValues["SilhouetteColor"],                                        
                    (System.Drawing.Color)propertyValues["EdgeColor"],
                    (System.Drawing.Color)propertyValues["WireColor"],                                        
                    (System.Drawing.Color)propertyValues["DashedHiddenLinesColor"],
                    (ushort)propertyValues["DashedHiddenLinesPattern"],
                    (edgeColorMethodType)propertyValues["WireColorMethod"],
                    (System.Drawing.Color)propertyValues["PolygonColor"]                       
                    );
        }        
    }
}
