/*
 * Lets a property grid expand ClippingPlane into its sub-properties. It emits a plane as a
 * constructor call over its normal, distance, flags and capping color, and rebuilds it from edited
 * values.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using devDept.Geometry;
using System.Collections;
using System.Globalization;

namespace devDept.Eyeshot.Converters
{
    /// <exclude/>	
    public class ClippingPlaneConverter : ExpandableObjectConverter
    {
        public ClippingPlaneConverter() : base()
        {
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is ClippingPlane && destinationType == typeof(InstanceDescriptor))
            {
                ClippingPlane v = (ClippingPlane)value;

                // Types and values are matched by position in the order Normal, Distance, Active,
                // CappingColor, ShowPlane, Capping, so a new constructor parameter needs an entry
                // in both arrays. The two-argument form marks the description complete.
                return new InstanceDescriptor(typeof(ClippingPlane).GetConstructor(new System.Type[]{
                      typeof(Vector3D),
                      typeof(double),
                      typeof(System.Boolean),
                      typeof(System.Drawing.Color),
                      typeof(System.Boolean),
                      typeof(System.Boolean)}), new object[]{
                      v.Normal,
                      v.Distance,
                      v.Active,
                      v.CappingColor,
                      v.ShowPlane,
                      v.Capping});
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            // True makes the grid create a new plane through CreateInstance on each sub-property
            // edit.
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // Values are read by property name and unboxed, so a missing or differently typed
            // entry throws. The argument order here puts the Capping flag before CappingColor.
            return new ClippingPlane(
                  (Vector3D)propertyValues["Normal"],
                  (double)propertyValues["Distance"],
                  (Boolean)propertyValues["Active"],
                  (Boolean)propertyValues["Capping"],
                  (System.Drawing.Color)propertyValues["CappingColor"],
                  (Boolean)propertyValues["ShowPlane"]);
        }
    }
}
