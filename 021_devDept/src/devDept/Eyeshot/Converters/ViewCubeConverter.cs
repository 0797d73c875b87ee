/*
 * Serializes a ViewCubeIcon to designer code as a call to its 33-parameter constructor, and
 * rebuilds one from the property grid's values. ConvertTo collects the values in one array
 * literal, then lists each slot's parameter type in a separate run of assignments, so the two
 * lists stay aligned only by position. CreateInstance reads the same 33 names in the same order.
 * The Color alias picks System.Drawing.Color, because System.Windows.Media, imported for
 * ImageSource, also defines a Color type.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using devDept.Geometry;
using System.Windows.Media;
using Color = System.Drawing.Color;

namespace devDept.Eyeshot.Converters
{
    public class ViewCubeConverter : System.ComponentModel.ExpandableObjectConverter
    {
        public ViewCubeConverter() : base() { }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor)) return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is ViewCubeIcon && destinationType == typeof(InstanceDescriptor))
            {
                ViewCubeIcon viewCube = (ViewCubeIcon)value;

                // The order is position, visibility, highlight colour, camera animation, six face
                // texts, six face colours, four ring labels, ShowRing, text and edge colours,
                // Size, FitAfterViewChange, Enabled, six face images and Lighting: 33 values in
                // all.
                object[] properties = { viewCube.Position, viewCube.Visible, viewCube.HighlightColor, viewCube.AnimateCamera, viewCube.FrontText,
                                    viewCube.BackText, viewCube.LeftText, viewCube.RightText, viewCube.TopText, viewCube.BottomText,
                                    viewCube.FrontColor, viewCube.BackColor, viewCube.LeftColor, viewCube.RightColor, viewCube.TopColor,
                                    viewCube.BottomColor, viewCube.FrontRingLabel, viewCube.BackRingLabel, viewCube.LeftRingLabel,
                                    viewCube.RightRingLabel, viewCube.ShowRing, viewCube.TextColor, viewCube.EdgeColor, viewCube.Size,
                                    viewCube.FitAfterViewChange, viewCube.Enabled, viewCube.FrontImage, viewCube.BackImage,
                                    viewCube.LeftImage, viewCube.RightImage, viewCube.TopImage, viewCube.BottomImage, viewCube.Lighting };
                // The array is sized from the value array, so both have 33 entries. A value added
                // to the literal without a matching type assignment leaves a null type slot, and
                // GetConstructor rejects an array that contains a null element.
                Type[] types = new Type[properties.Length];

                int i = 0;
                // Slots 0 to 3: coordinateSystemPositionType for Position, then bool, Color and
                // bool.
                types[i++] = typeof(coordinateSystemPositionType);
                types[i++] = typeof(bool);
                types[i++] = typeof(Color);
                types[i++] = typeof(bool);
                // Slots 4 to 9 are the six face texts in the order Front, Back, Left, Right, Top,
                // Bottom, the same face order the colours and images use.
                types[i++] = typeof(string);
                types[i++] = typeof(string);
                types[i++] = typeof(string);
                types[i++] = typeof(string);
                types[i++] = typeof(string);
                types[i++] = typeof(string);
                // Slots 10 to 15 are the face colours, in the same face order.
                types[i++] = typeof(Color);
                types[i++] = typeof(Color);
                types[i++] = typeof(Color);
                types[i++] = typeof(Color);
                types[i++] = typeof(Color);
                types[i++] = typeof(Color);
                // Slots 16 to 19 are char ring labels, for the four side faces only: Front, Back,
                // Left and Right.
                types[i++] = typeof(char);
                types[i++] = typeof(char);
                types[i++] = typeof(char);
                types[i++] = typeof(char);
                // Slot 20 is ShowRing, slots 21 and 22 are TextColor and EdgeColor, slot 23 is
                // Size as an int, and slots 24 and 25 are FitAfterViewChange and Enabled.
                types[i++] = typeof(bool);
                types[i++] = typeof(Color);
                types[i++] = typeof(Color);
                types[i++] = typeof(int);
                types[i++] = typeof(bool);
                types[i++] = typeof(bool);
                // Slots 26 to 31 are the face images as ImageSource, and slot 32, the last, is
                // Lighting, so i ends at 33.
                types[i++] = typeof(ImageSource);
                types[i++] = typeof(ImageSource);
                types[i++] = typeof(ImageSource);
                types[i++] = typeof(ImageSource);
                types[i++] = typeof(ImageSource);
                types[i++] = typeof(ImageSource);
                types[i++] = typeof(bool);

                // GetConstructor needs all 33 parameter types to match exactly; false lets the
                // serializer append any remaining property assignments.
                return new InstanceDescriptor(typeof(ViewCubeIcon).GetConstructor(types), properties, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // Values are read by name in the same 33-slot order; value-type entries such as Size
            // or the ring labels must be present, or unboxing throws.
            return new ViewCubeIcon(
                    (coordinateSystemPositionType)propertyValues["Position"],
                    (bool)propertyValues["Visible"],
                    (Color)propertyValues["HighlightColor"],
                    (bool)propertyValues["AnimateCamera"],
                    (string)propertyValues["FrontText"],
                    (string)propertyValues["BackText"],
                    (string)propertyValues["LeftText"],
                    (string)propertyValues["RightText"],
                    (string)propertyValues["TopText"],
                    (string)propertyValues["BottomText"],
                    (Color)propertyValues["FrontColor"],
                    (Color)propertyValues["BackColor"],
                    (Color)propertyValues["LeftColor"],
                    (Color)propertyValues["RightColor"],
                    (Color)propertyValues["TopColor"],
                    (Color)propertyValues["BottomColor"],
                    (char)propertyValues["FrontRingLabel"],
                    (char)propertyValues["BackRingLabel"],
                    (char)propertyValues["LeftRingLabel"],
                    (char)propertyValues["RightRingLabel"],
                    (bool)propertyValues["ShowRing"],
                    (Color)propertyValues["TextColor"],
                    (Color)propertyValues["EdgeColor"],
                    (int)propertyValues["Size"],
                    (bool)propertyValues["FitAfterViewChange"],
                    (bool)propertyValues["Enabled"],
                    (ImageSource)propertyValues["FrontImage"],
                    (ImageSource)propertyValues["BackImage"],
                    (ImageSource)propertyValues["LeftImage"],
                    (ImageSource)propertyValues["RightImage"],
                    (ImageSource)propertyValues["TopImage"],
                    (ImageSource)propertyValues["BottomImage"],
                    (bool)propertyValues["Lighting"]
                    );
        }
    }
}
