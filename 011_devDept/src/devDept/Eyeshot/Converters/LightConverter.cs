/*
 * Provides design-time support for LightSettings. Sub-properties expand in a property grid,
 * ConvertTo describes a light as a call to its thirteen-argument constructor for generated code,
 * and CreateInstance rebuilds a light from the grid's edited values. Both paths list the same
 * thirteen properties in the same order, from Direction through QuadraticAttenuation.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using devDept.Geometry;
using System.Collections;
using System.Globalization;
using devDept.Graphics;
using System.Drawing;

namespace devDept.Eyeshot.Converters
{
    /// <exclude/>	
    public class LightConverter : ExpandableObjectConverter
    {
        public LightConverter() : base()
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
            if (value is LightSettings && destinationType == typeof(InstanceDescriptor))
            {
                LightSettings v = (LightSettings)value;

                // This count sizes both parallel arrays. Adding a constructor parameter without
                // raising it throws IndexOutOfRangeException, and raising it without filling the
                // slot leaves a null Type, which GetConstructor rejects.
                int numArgsToPass = 13;
                object[] argsToPass = new object[numArgsToPass];

                Type[] constructorType = new Type[numArgsToPass];

                // argCnt advances only on the value assignment, so each Type and its value land in
                // the same slot. For example, Direction goes to index 0 in both arrays and Color
                // to index 1.
                int argCnt = 0;
                constructorType[argCnt] = typeof(Vector3D);
                argsToPass[argCnt++] = v.Direction;

                constructorType[argCnt] = typeof(System.Drawing.Color);
                argsToPass[argCnt++] = v.Color;

                constructorType[argCnt] = typeof(System.Drawing.Color);
                argsToPass[argCnt++] = v.Specular;

                constructorType[argCnt] = typeof(System.Boolean);
                argsToPass[argCnt++] = v.Stationary;

                constructorType[argCnt] = typeof(System.Boolean);
                argsToPass[argCnt++] = v.Active;

                constructorType[argCnt] = typeof(System.Boolean);
                argsToPass[argCnt++] = v.YieldShadow;

                constructorType[argCnt] = typeof(devDept.Graphics.lightType);
                argsToPass[argCnt++] = v.Type;

                constructorType[argCnt] = typeof(Point3D);
                argsToPass[argCnt++] = v.Position;

                constructorType[argCnt] = typeof(double);
                argsToPass[argCnt++] = v.SpotHalfAngle;

                constructorType[argCnt] = typeof(double);
                argsToPass[argCnt++] = v.SpotExponent;

                constructorType[argCnt] = typeof(double);
                argsToPass[argCnt++] = v.ConstantAttenuation;

                constructorType[argCnt] = typeof(double);
                argsToPass[argCnt++] = v.LinearAttenuation;

                constructorType[argCnt] = typeof(double);
                argsToPass[argCnt++] = v.QuadraticAttenuation;

                // False marks the description incomplete, so the serializer may still write
                // properties not covered by these thirteen arguments.
                return new InstanceDescriptor(typeof(LightSettings).GetConstructor(constructorType), argsToPass, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            // True makes the grid rebuild the light through CreateInstance whenever one
            // sub-property changes.
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // Each value is fetched by property name and unboxed to its exact type, so every entry
            // must be present and typed as the constructor expects.
            return new LightSettings(
                  (Vector3D)propertyValues["Direction"],
                  (System.Drawing.Color)propertyValues["Color"],
                  (System.Drawing.Color)propertyValues["Specular"],
                  (System.Boolean)propertyValues["Stationary"],
                  (System.Boolean)propertyValues["Active"],
                  (System.Boolean)propertyValues["YieldShadow"],
                  (lightType)propertyValues["Type"],
                  (Point3D)propertyValues["Position"],
                  (System.Double)propertyValues["SpotHalfAngle"],
                  (System.Double)propertyValues["SpotExponent"],
                  (System.Double)propertyValues["ConstantAttenuation"],
                  (System.Double)propertyValues["LinearAttenuation"],
                  (System.Double)propertyValues["QuadraticAttenuation"]);
        }
    }
}
