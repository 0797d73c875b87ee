/*
 * Gives Camera design-time support. A property grid shows its sub-properties, ConvertTo describes
 * a camera as a call to its eight-argument constructor, and CreateInstance rebuilds one from
 * edited values keyed by property name.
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
    public class CameraConverter : ExpandableObjectConverter
    {
        public CameraConverter() : base()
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
            if (value is Camera && destinationType == typeof(InstanceDescriptor))
            {
                Camera v = (Camera)value;

                // The Type array and the value array are matched by position and must follow the
                // constructor's parameter order. The final false marks the description incomplete,
                // so the serializer may also write further properties after the constructor call.
                return new InstanceDescriptor(typeof(Camera).GetConstructor(new System.Type[]{
                      typeof(Point3D),
                      typeof(double),
                      typeof(Quaternion),
                      typeof(projectionType),
                      typeof(double),
                      typeof(double),
                      typeof(bool),
                      typeof(double)
                      }), new object[]{
                      v.Target,
                      v.Distance,
                      v.Rotation,
                      v.ProjectionMode,
                      v.FocalLength,
                      v.ZoomFactor,
                      v.Anaglyph3D,
                      v.NearPlaneDistanceFactor},false);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            // True tells the grid to replace the whole camera through CreateInstance whenever one
            // sub-property is edited.
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // Each entry is unboxed to its exact declared type. A missing key or a value of
            // another type throws instead of falling back to a default.
            return new Camera(
                  (Point3D)propertyValues["Target"],
                  (double)propertyValues["Distance"],
                  (Quaternion)propertyValues["Rotation"],
                  (projectionType)propertyValues["ProjectionMode"],
                  (double)propertyValues["FocalLength"],
                  (double)propertyValues["ZoomFactor"],
                  (bool)propertyValues["Anaglyph3D"],
                  (double)propertyValues["NearPlaneDistanceFactor"]);
        }
    }
}
