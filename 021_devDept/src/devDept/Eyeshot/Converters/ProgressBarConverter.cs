/*
 * Serializes a ProgressBar to designer code as a call to its twelve-parameter constructor, and
 * rebuilds one from property grid values. ConvertTo reads the twelve values into an array and
 * pairs each slot with a parameter type. CreateInstance looks up the same values by property name
 * and passes them in the same order. A new constructor parameter must be added at the same
 * position in the value array, in the type list and in CreateInstance.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

namespace devDept.Eyeshot.Converters
{
    public class ProgressBarConverter : System.ComponentModel.ExpandableObjectConverter
    {
        public ProgressBarConverter() : base() { }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor)) return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is ProgressBar && destinationType == typeof(InstanceDescriptor))
            {
                ProgressBar pb = (ProgressBar)value;

                // A value's position in this array is its parameter position: StyleMode is slot 0
                // and ShowPercentText is slot 11, and the types filled below must line up index by
                // index.
                object[] properties = { pb.StyleMode, pb.Value, pb.Text, pb.TextColor, pb.TextBackgroundColor, pb.Color, pb.DrawScale, pb.Visible, pb.CancelButton, pb.Lighting, pb.ThicknessFactor, pb.ShowPercentText };
                Type[] types = new Type[properties.Length];

                int i = 0;
                // i walks from 0 to 12. Slot 8 is typed ToolBarButton for CancelButton, so
                // reflection only finds a constructor that takes exactly that type at that
                // position.
                types[i++] = typeof(ProgressBar.styleType);
                types[i++] = typeof(int);
                types[i++] = typeof(string);
                types[i++] = typeof(System.Drawing.Color);
                types[i++] = typeof(System.Drawing.Color);
                types[i++] = typeof(System.Drawing.Color);
                types[i++] = typeof(double);
                types[i++] = typeof(bool);
                types[i++] = typeof(ToolBarButton);
                types[i++] = typeof(bool);
                types[i++] = typeof(double);
                types[i++] = typeof(bool);

                // GetConstructor needs an exact match for all twelve parameter types; false asks
                // the serializer to emit the remaining properties after construction.
                return new InstanceDescriptor(typeof(ProgressBar).GetConstructor(types), properties, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // Each value is unboxed by name, so a missing value-type entry throws instead of
            // falling back to a default.
            return new ProgressBar(
                    (ProgressBar.styleType)propertyValues["StyleMode"],
                    (int)propertyValues["Value"],
                    (string)propertyValues["Text"],
                    (System.Drawing.Color)propertyValues["TextColor"],
                    (System.Drawing.Color)propertyValues["TextBackgroundColor"],
                    (System.Drawing.Color)propertyValues["Color"],
                    (double)propertyValues["DrawScale"],
                    (bool)propertyValues["Visible"],
                    (ToolBarButton)propertyValues["CancelButton"],
                    (bool)propertyValues["Lighting"],
                    (double)propertyValues["ThicknessFactor"],
                    (bool)propertyValues["ShowPercentText"]
                    );
        }
    }
}
