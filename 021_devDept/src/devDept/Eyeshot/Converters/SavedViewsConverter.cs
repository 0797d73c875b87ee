/*
 * Serializes a Viewport.SavedViewsManager to designer code as a call to its one-parameter
 * constructor, passing MaximumNumber, and rebuilds one from the property grid's value for that
 * property.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

namespace devDept.Eyeshot.Converters
{
    public class SavedViewsConverter : System.ComponentModel.ExpandableObjectConverter
    {
        public SavedViewsConverter() : base() { }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor)) return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is Viewport.SavedViewsManager && destinationType == typeof(InstanceDescriptor))
            {
                Viewport.SavedViewsManager savedViews = (Viewport.SavedViewsManager)value;

                // The single value is MaximumNumber, and the types array is sized from it, so both
                // arrays are one entry long.
                object[] properties = { savedViews.MaximumNumber };
                Type[] types = new Type[properties.Length];

                int i = 0;
                types[i++] = typeof(int);

                // Reflection looks up the constructor that takes exactly one int; false lets the
                // serializer also emit other properties after construction.
                return new InstanceDescriptor(typeof(Viewport.SavedViewsManager).GetConstructor(types), properties, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // The instance is rebuilt from MaximumNumber alone, the only value read from the
            // dictionary; that entry must be present and be an int for the unboxing to succeed.
            return new Viewport.SavedViewsManager(
                    (int)propertyValues["MaximumNumber"]
                    );
        }
    }
}
