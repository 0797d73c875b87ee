/*
 * Describes an OriginSymbol as a thirteen-argument constructor call for designer code
 * serialization, and builds one from a property dictionary. ConvertTo fills slots 0 and 1 itself,
 * lets the inherited GetTypesAndProperties fill a block starting at slot 2, then writes the last
 * two slots from index 11. CreateInstance returns a symbol stored under "Zero" when there is one,
 * and otherwise calls the constructor with the dictionary values.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Globalization;
using System.Collections;

namespace devDept.Eyeshot.Converters
{
    public class OriginSymbolConverter : CoordinateSystemIconConverter
    {
        public OriginSymbolConverter() { }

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
            if (value is OriginSymbol && destinationType == typeof(InstanceDescriptor))
            {
                var originSymbol = (OriginSymbol)value;

                // pos marks where this method resumes after the inherited block, so that block has
                // to end by slot 10. Anything written at 11 or 12 would be overwritten here.
                int pos = 11;
              
                var parameters = new object[13];
                var types = new Type[13];              
                types[0] = typeof (int);
                parameters[0] = originSymbol.Size;
                types[1] = typeof (originSymbolStyleType);
                parameters[1] = originSymbol.StyleMode;

                GetTypesAndProperties(originSymbol, 2, types, parameters);

                types[pos] = typeof (devDept.Geometry.Transformation);
                // The transformation argument is always serialized as null, whatever the symbol
                // holds. Its type is still recorded so that GetConstructor can match the
                // constructor.
                parameters[pos++] = null;

                types[pos] = typeof (bool);
                parameters[pos++] = originSymbol.Lighting;

                var ci = typeof(OriginSymbol).GetConstructor(types);                
                return new InstanceDescriptor(ci, parameters, false);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            var zero = (OriginSymbol)propertyValues["Zero"];

            if (zero == null)
            {
            // The transformation argument is null here as well, matching ConvertTo. The value-type
            // entries are unboxed, so a missing Size, StyleMode, color, Visible or Lighting entry
            // throws.
            return new OriginSymbol(
                (int)propertyValues["Size"],
                (originSymbolStyleType)propertyValues["StyleMode"],
                (System.Drawing.Color)propertyValues["YzPlaneColor"],
                (System.Drawing.Color)propertyValues["XzPlaneColor"],
                (System.Drawing.Color)propertyValues["XyPlaneColor"],
                (System.Drawing.Color)propertyValues["NegativeSidesColor"],
                (string)propertyValues["MyXText"],
                (string)propertyValues["MyYText"],
                (string)propertyValues["MyZText"],                
                (string)propertyValues["TranslationMode"],
                (bool)propertyValues["Visible"],                
                null,
                (bool)propertyValues["Lighting"]
                );
            }
            // Reached only when "Zero" held a non-null OriginSymbol; the other entries are then
            // ignored.
            return zero;
        }        
    } 
}
