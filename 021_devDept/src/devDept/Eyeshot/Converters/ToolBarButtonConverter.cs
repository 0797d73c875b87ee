/*
 * Serializes a ToolBarButton as a call to its eight-parameter constructor and rebuilds one from
 * grid values. ConvertTo hands slot filling to GetProperties. That method writes Image and Name,
 * passes the running index to GetCommonProperties for four shared slots, then adds DownImage and
 * HoverImage. CreateInstance reads the same eight names in that order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Media;

namespace devDept.Eyeshot.Converters
{
    public class ToolBarButtonConverter : System.ComponentModel.ExpandableObjectConverter
    {
        public ToolBarButtonConverter() : base() { }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor)) return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is ToolBarButton && destinationType == typeof(InstanceDescriptor))
            {
                ToolBarButton tbb = (ToolBarButton)value;

                // Eight slots: two written before GetCommonProperties, its four, and two after.
                object[] properties = new object[8];
                Type[] types = new Type[8];

                GetProperties(types, properties, tbb);

                return new InstanceDescriptor(typeof(ToolBarButton).GetConstructor(types), properties, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Returns the index after the last write, which is 8 here. Two slots are written first,
        /// GetCommonProperties then moves count from 2 to 6, and the two image slots follow.
        /// </summary>
        private static int GetProperties(Type[] types, object[] properties, ToolBarButton tbb)
        {
            int count = 0;
            types[count] = typeof(ImageSource);
            properties[count++] = tbb.Image;
            types[count] = typeof(string);
            properties[count++] = tbb.Name;
            GetCommonProperties(types, properties, tbb, ref count);
            types[count] = typeof(ImageSource);
            properties[count++] = tbb.DownImage;
            types[count] = typeof(ImageSource);
            properties[count++] = tbb.HoverImage;
            return count;
        }

        /// <summary>
        /// Writes ToolTipText, StyleMode, Visible and Enabled starting at count and advances it by
        /// four through the ref parameter. The arrays need room for slots count to count+3, and
        /// because the method is protected, derived converters can call it.
        /// </summary>
        protected static void GetCommonProperties(Type[] types, object[] properties, ToolBarButton button, ref int count)
        {
            types[count] = typeof(string);
            properties[count++] = button.ToolTipText;
            types[count] = typeof(ToolBarButton.styleType);
            properties[count++] = button.StyleMode;
            types[count] = typeof(bool);
            properties[count++] = button.Visible;
            types[count] = typeof(bool);
            properties[count++] = button.Enabled;
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            // Instance creation is offered only when the object being edited is a ProgressBar,
            // whose CancelButton is a ToolBarButton; for any other context, or a null one, the
            // base converter decides.
            if (context != null && context.Instance is ProgressBar)
                return true;

            return base.GetCreateInstanceSupported(context);
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            return new ToolBarButton(
                    (ImageSource)propertyValues["Image"],
                    (string)propertyValues["Name"],
                    (string)propertyValues["ToolTipText"],
                    (ToolBarButton.styleType)propertyValues["StyleMode"],
                    (bool)propertyValues["Visible"],
                    (bool)propertyValues["Enabled"],
                    (ImageSource)propertyValues["DownImage"],
                    (ImageSource)propertyValues["HoverImage"]
                    );
        }
    }
}
