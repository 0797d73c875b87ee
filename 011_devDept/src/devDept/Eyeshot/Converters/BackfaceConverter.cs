/*
 * Lets a property grid expand BackfaceSettings into sub-properties, describes it to generated code
 * as a constructor call, and rebuilds it from edited values.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using devDept.Graphics;
using System.Collections;
using System.Globalization;

namespace devDept.Eyeshot.Converters
{
    /// <exclude/>	
    public class BackfaceConverter : ExpandableObjectConverter
    {
        public BackfaceConverter() : base()
        {
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Accepting InstanceDescriptor for any value lets the code serializer ask ConvertTo
            // for constructor-based output.
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is BackfaceSettings && destinationType == typeof(InstanceDescriptor))
            {
                BackfaceSettings v = (BackfaceSettings)value;

                // GetConstructor must find a public constructor taking exactly a
                // backfaceColorMethodType and a Color. The two-argument InstanceDescriptor marks
                // the description complete, so only ColorMethod and Color are carried into the
                // generated call.
                return new InstanceDescriptor(typeof(BackfaceSettings).GetConstructor(new System.Type[]{
                      typeof(backfaceColorMethodType),
                      typeof(System.Drawing.Color)}), new object[]{
                      v.ColorMethod,
                      v.Color});
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // The grid calls this after an edit because GetCreateInstanceSupported returns true.
            // Both entries are unboxed, so each must be present and of its exact type.
            return new BackfaceSettings(
                  (backfaceColorMethodType)propertyValues["ColorMethod"],
                  (System.Drawing.Color)propertyValues["Color"]);
        }
    }
}
