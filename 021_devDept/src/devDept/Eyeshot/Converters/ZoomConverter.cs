using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using devDept.Eyeshot;

namespace devDept.Eyeshot.Converters
{
    /// <summary>
    /// ZoomConverter Class definition
    /// </summary>
    public class ZoomConverter : MovementConverterBase
    {
        #region Constructors

        /// <summary>
        /// ZoomConverter Class constructor.
        /// </summary>
        public ZoomConverter()
        {
        }

        #endregion

        #region Methods

         /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Claiming InstanceDescriptor lets the form designer write a constructor call into
            // generated code.
            if (destinationType == typeof(InstanceDescriptor))
            {
                return true;
            }
            
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is ZoomSettings && destinationType == typeof(InstanceDescriptor)) 
            {
                //create instance descriptor
                ZoomSettings z = (ZoomSettings)value;

                // The array holds 11 slots: the base helper fills slots 0 to 2 and this class
                // fills slots 3 to 10, so the size must match both parts.
                object[] types = new object[11];
                Type[] memberInfos = new Type[11];
                
                #region Base properties

                GetTypesAndProperties(z, memberInfos, types);

                #endregion

                #region Own properties

                // Starts at 3 because slots 0 to 2 belong to the base properties; the order of
                // types below must match the ZoomSettings constructor parameter list exactly, or
                // GetConstructor finds nothing.
                int j = 3;

                memberInfos[j] = typeof(zoomStyleType);
                types[j++] = z.ZoomStyle;

                memberInfos[j] = typeof(bool);
                types[j++] = z.ReverseMouseWheel;

                memberInfos[j] = typeof(double);
                types[j++] = z.Speed;

                memberInfos[j] = typeof(Color);
                types[j++] = z.BoxColor;

                memberInfos[j] = typeof(Camera.perspectiveFitType);
                types[j++] = z.PerspectiveFitMode;

                memberInfos[j] = typeof(bool);
                types[j++] = z.FitLabels;

                memberInfos[j] = typeof(int);
                types[j++] = z.FitMargin;

                memberInfos[j] = typeof(bool);
                types[j++] = z.BorderXOR;

                #endregion

                // GetConstructor returns null when no public constructor has exactly these 11
                // parameter types in this order.
                ConstructorInfo constructor = typeof(ZoomSettings).GetConstructor(memberInfos);
                // Passing false marks the descriptor as incomplete, so the designer serializer may
                // also emit property assignments after the constructor call.
                InstanceDescriptor instanceDescr = new InstanceDescriptor(constructor, types, false);

                return instanceDescr;
            }           

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        ///  Returns whether changing a value on this object requires a call to CreateInstance to create a new value
        /// </summary>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            // Returning true makes the property grid rebuild the whole settings object through
            // CreateInstance whenever one sub-property is edited.
            return true;
        }

        /// <summary>
        /// Creates an instance of the type that this TypeConverter is associated with, using the specified context, given a set of property values for the object
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // Argument order and casts must mirror the same constructor used in ConvertTo; a
            // missing key yields null and the value-type cast then throws.
            return new ZoomSettings(
                (MouseButton)propertyValues[StringResolver.Lookup(966231359)],
                (int)propertyValues[StringResolver.Lookup(966232003)],
                (bool)propertyValues[StringResolver.Lookup(966232508)],
                (zoomStyleType)propertyValues[StringResolver.Lookup(966230847)],
                (bool)propertyValues[StringResolver.Lookup(966230799)],
                (double)propertyValues[StringResolver.Lookup(966231316)],
                (Color)propertyValues[StringResolver.Lookup(966230807)],
                (Camera.perspectiveFitType)propertyValues[StringResolver.Lookup(966230758)],
                (bool)propertyValues[StringResolver.Lookup(966230735)],
                (int)propertyValues[StringResolver.Lookup(966230751)],
                (bool)propertyValues[StringResolver.Lookup(966231785)]
                );
        }

        #endregion
    }
}
