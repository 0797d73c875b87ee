/*
 * Turns a ViewCubeIcon into an InstanceDescriptor that names one of its public constructors plus
 * the argument values, so a designer serializer can write code that rebuilds the icon. ConvertTo
 * reads 36 properties into two parallel arrays, one of types and one of values, and uses the type
 * array to find the constructor. CreateInstance goes the other way: it rebuilds the icon from a
 * dictionary of property values keyed by property name, passing the same 36 values in the same
 * order.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.ComponentModel.Design.Serialization;
using System.Reflection;

namespace devDept.Eyeshot.Control.Converters
{
   	/// <summary>
   	/// Being an ExpandableObjectConverter, this shows the icon's properties as expandable child
   	/// rows in a property grid.
   	/// </summary>
   	public class ViewCubeConverter : ExpandableObjectConverter
   	{
		public ViewCubeConverter(): base() {}

		/// <summary>
		/// Reports InstanceDescriptor support for every context, so designer serialization always
		/// asks ConvertTo for a constructor description instead of falling back to the base
		/// converter.
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor)) 
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// The constructor path is used only when both the value and the target type match; any
			// other pair drops through to the base converter at the end.
			if (value is ViewCubeIcon && destinationType == typeof(InstanceDescriptor))
			{
				ViewCubeIcon v = (ViewCubeIcon)value;

				// Both arrays hold exactly one slot per constructor argument, and there are 36
				// assignments below. Adding a property means raising this size, adding a pair in
				// the constructor's parameter order and extending CreateInstance to match.
				object[] constructorValues = new object[36];
				Type[] constructorTypes = new Type[36];

				// The index advances after each value is stored, so slot k of the type array
				// always describes slot k of the value array.
				int i = 0;

				constructorTypes[i] = typeof(coordinateSystemPositionType);
				constructorValues[i++] = v.Position;

				constructorTypes[i] = typeof(bool);
				constructorValues[i++] = v.Visible;

				constructorTypes[i] = typeof(Color);
				constructorValues[i++] = v.HighlightColor;

				constructorTypes[i] = typeof(bool);
				constructorValues[i++] = v.AnimateCamera;


				constructorTypes[i] = typeof(string);
				constructorValues[i++] = v.FrontText;

				constructorTypes[i] = typeof(string);
				constructorValues[i++] = v.BackText;

				constructorTypes[i] = typeof(string);
				constructorValues[i++] = v.LeftText;

				constructorTypes[i] = typeof(string);
				constructorValues[i++] = v.RightText;

				constructorTypes[i] = typeof(string);
				constructorValues[i++] = v.TopText;

				constructorTypes[i] = typeof(string);
				constructorValues[i++] = v.BottomText;

				constructorTypes[i] = typeof(Color);
				constructorValues[i++] = v.FrontColor;

				constructorTypes[i] = typeof(Color);
				constructorValues[i++] = v.BackColor;

				constructorTypes[i] = typeof(Color);
				constructorValues[i++] = v.LeftColor;

				constructorTypes[i] = typeof(Color);
				constructorValues[i++] = v.RightColor;

				constructorTypes[i] = typeof(Color);
				constructorValues[i++] = v.TopColor;

				constructorTypes[i] = typeof(Color);
				constructorValues[i++] = v.BottomColor;



				// Ring labels are declared as char, so the constructor lookup needs a char
				// parameter at these four positions and not a string.
				constructorTypes[i] = typeof(char);
				constructorValues[i++] = v.FrontRingLabel;

				constructorTypes[i] = typeof(char);
				constructorValues[i++] = v.BackRingLabel;

				constructorTypes[i] = typeof(char);
				constructorValues[i++] = v.LeftRingLabel;

				constructorTypes[i] = typeof(char);
				constructorValues[i++] = v.RightRingLabel;

				constructorTypes[i] = typeof(bool);
				constructorValues[i++] = v.ShowRing;


				constructorTypes[i] = typeof(Font);
				constructorValues[i++] = v.Font;

				constructorTypes[i] = typeof(Color);
				constructorValues[i++] = v.TextColor;

				constructorTypes[i] = typeof(Color);
				constructorValues[i++] = v.EdgeColor;

				
				// Size is matched as an int parameter here, and CreateInstance unboxes it as int
				// as well.
				constructorTypes[i] = typeof(int);
				constructorValues[i++] = v.Size;

				constructorTypes[i] = typeof(bool);
				constructorValues[i++] = v.FitAfterViewChange;

				constructorTypes[i] = typeof(bool);
				constructorValues[i++] = v.Enabled;

				constructorTypes[i] = typeof(Image);
				constructorValues[i++] = v.FrontImage;

				constructorTypes[i] = typeof(Image);
				constructorValues[i++] = v.BackImage;

				constructorTypes[i] = typeof(Image);
				constructorValues[i++] = v.LeftImage;

				constructorTypes[i] = typeof(Image);
				constructorValues[i++] = v.RightImage;

				constructorTypes[i] = typeof(Image);
				constructorValues[i++] = v.TopImage;

				constructorTypes[i] = typeof(Image);
				constructorValues[i++] = v.BottomImage;

				constructorTypes[i] = typeof(bool);
				constructorValues[i++] = v.Lighting;

				// InitialRotation is matched against the fully qualified Quaternion type, which is
				// the last entry but one, just before ShowShadow.
				constructorTypes[i] = typeof(devDept.Geometry.Quaternion);
				constructorValues[i++] = v.InitialRotation;

				constructorTypes[i] = typeof(bool);
				constructorValues[i++] = v.ShowShadow;


				// Type.GetConstructor matches public constructors by the exact sequence of
				// parameter types, so one misplaced or mistyped entry above means no constructor
				// is found and null is returned.
				ConstructorInfo ci = typeof(ViewCubeIcon).GetConstructor(constructorTypes);
				// Passing false marks the description as incomplete, so the serializer may also
				// write property assignments after the constructor call.
				return new InstanceDescriptor(ci, constructorValues, false);
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Returning true tells a property grid that editing a child property should rebuild the
		/// whole icon through CreateInstance rather than set the property on the existing object.
		/// </summary>
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// A missing key yields null. Casting null to a value-type parameter such as bool, Color,
		/// char or int throws, while the string, Font and Image parameters accept null.
		/// </summary>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			return new ViewCubeIcon((coordinateSystemPositionType)propertyValues["Position"],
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

									(Font)propertyValues["Font"],
									(Color)propertyValues["TextColor"],
									(Color)propertyValues["EdgeColor"],
									
									(int)propertyValues["Size"],
									(bool)propertyValues["FitAfterViewChange"],
									(bool)propertyValues["Enabled"],
									(Image)propertyValues["FrontImage"],
									(Image)propertyValues["BackImage"],
									(Image)propertyValues["LeftImage"],
									(Image)propertyValues["RightImage"],
									(Image)propertyValues["TopImage"],
									(Image)propertyValues["BottomImage"],
									(bool)propertyValues["Lighting"],
									(devDept.Geometry.Quaternion) propertyValues["InitialRotation"],
									(bool)propertyValues["ShowShadow"]);
		}
	}
}
