/*
 * Serializes an ObjectManipulator for designer code as a 22-argument constructor call, and
 * rebuilds one from edited values in a property grid. ConvertTo fills parallel type and value
 * arrays in this order: size, two visibility flags, style and ball action modes, and ten
 * ObjectManipulatorPartProperties. The ten parts are for the ball and the translate, rotate and
 * scale handles on each axis. Three step sizes, two label colors, the label font and the lighting
 * flag follow. CreateInstance reads the same 22 values from the dictionary by property name and
 * passes them in the identical order to the same constructor. GetCreateInstanceSupported makes the
 * grid take that path after a sub-property changes.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Globalization;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Control.Converters
{
    /// <summary>
    /// Summary description for ObjectManipulatorConverter.
    /// </summary>
    public class ObjectManipulatorConverter : ExpandableObjectConverter
    {
        #region Constructor

        public ObjectManipulatorConverter()
        {

        }

        #endregion //Constructor

        #region Public Methods

        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Type destinationType)
        {
            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

		/// <summary>
		/// Converts the given value object to the specified destination type
		/// </summary>
		/// <param name="context">The context</param>
		/// <param name="culture">The culture</param>
		/// <param name="value">The value to convert</param>
		/// <param name="destinationType">The destination type</param>
		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
        {
            // Any other value or destination falls through to the base conversion at the end.
            if (value is ObjectManipulator && destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
            {
                ObjectManipulator objMan = (ObjectManipulator)value;

                // The 22 slots are 5 scalars and modes, 10 parts, 3 steps, 2 colors, 1 font and 1
                // flag.
                const int n = 22;
                object[] args = new object[n];
                Type[] types = new Type[n];

                int i = 0;

                // Size is typed int here and unboxed as int in CreateInstance; both must agree
                // with the constructor parameter.
                types[i] = typeof(int);
                args[i++] = objMan.Size;

                types[i] = typeof(bool);
                args[i++] = objMan.Visible;

                types[i] = typeof(bool);
                args[i++] = objMan.ShowOriginalWhileEditing;

                types[i] = typeof(ObjectManipulator.styleType);
                args[i++] = objMan.StyleMode;

                types[i] = typeof(ObjectManipulator.ballActionType);
                args[i++] = objMan.BallActionMode;

                types[i] = typeof(ObjectManipulatorPartProperties);
                // Each handle's settings are passed as the part object the manipulator holds,
                // typed explicitly so GetConstructor matches the ten part parameters.
                args[i++] = objMan.Ball;

                types[i] = typeof(ObjectManipulatorPartProperties);
                args[i++] = objMan.TranslateX;

                types[i] = typeof(ObjectManipulatorPartProperties);
                args[i++] = objMan.TranslateY;

                types[i] = typeof(ObjectManipulatorPartProperties);
                args[i++] = objMan.TranslateZ;

                types[i] = typeof(ObjectManipulatorPartProperties);
                args[i++] = objMan.RotateX;

                types[i] = typeof(ObjectManipulatorPartProperties);
                args[i++] = objMan.RotateY;

                types[i] = typeof(ObjectManipulatorPartProperties);
                args[i++] = objMan.RotateZ;

                types[i] = typeof(ObjectManipulatorPartProperties);
                args[i++] = objMan.ScaleX;

                types[i] = typeof(ObjectManipulatorPartProperties);
                args[i++] = objMan.ScaleY;

                types[i] = typeof(ObjectManipulatorPartProperties);
                args[i++] = objMan.ScaleZ;

                // The rotation, translation and scaling steps are three consecutive doubles, so
                // only their position keeps them from being swapped.
                types[i] = typeof(double);
                args[i++] = objMan.RotationStep;

                types[i] = typeof(double);
                args[i++] = objMan.TranslationStep;

                types[i] = typeof(double);
                args[i++] = objMan.ScalingStep;

                // -----

                types[i] = typeof(Color);
                // The label colors are passed as Color directly, with no conversion step.
                args[i++] = objMan.TransformationLabelFillColor;

                types[i] = typeof(Color);
                args[i++] = objMan.TransformationLabelTextColor;

                types[i] = typeof(Font);
                args[i++] = objMan.LabelFont;

                // -----

                types[i] = typeof(bool);
                // The last write does not increment i, which stops at 21, the final index.
                args[i] = objMan.Lighting;

                // false leaves the descriptor incomplete, so the serializer may still emit
                // assignments for properties these 22 arguments leave out.
                return new InstanceDescriptor(typeof(ObjectManipulator).GetConstructor(types), args, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Gets a value indicating whether changing a value on this object should require a call to 
        /// the CreateInstance method to create a new value. 
        /// </summary>
        /// <param name="context">The context</param>
        public override bool GetCreateInstanceSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Tells the property grid that editing any sub-property rebuilds the manipulator
            // through CreateInstance instead of changing the existing one.
            return true;
        }


        /// <summary>
        /// Create instance of this type given a set of property values for the object.
        /// </summary>
        /// <param name="context">Binds to this</param>
        /// <param name="propertyValues">An IDctionary that contains a new value for each property of this object. The dictionary is keyed along the object's property names</param>
        public override object CreateInstance(System.ComponentModel.ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            // Each entry is fetched by property name and cast directly. A missing value-type entry
            // unboxes null and throws, while a missing part or font passes null. For example, with
            // Size edited from 10 to 20, the new object gets 20 and the dictionary's current
            // values for everything else.
            return new ObjectManipulator((int)propertyValues[nameof(ObjectManipulator.Size)],
                                        (bool)propertyValues[nameof(ObjectManipulator.Visible)],
                                        (bool)propertyValues[nameof(ObjectManipulator.ShowOriginalWhileEditing)],
                                        (ObjectManipulator.styleType)propertyValues[nameof(ObjectManipulator.StyleMode)],
                                        (ObjectManipulator.ballActionType)propertyValues[nameof(ObjectManipulator.BallActionMode)],
                                        (ObjectManipulatorPartProperties)propertyValues[nameof(ObjectManipulator.Ball)],
                                        (ObjectManipulatorPartProperties)propertyValues[nameof(ObjectManipulator.TranslateX)],
                                        (ObjectManipulatorPartProperties)propertyValues[nameof(ObjectManipulator.TranslateY)],
                                        (ObjectManipulatorPartProperties)propertyValues[nameof(ObjectManipulator.TranslateZ)],
                                        (ObjectManipulatorPartProperties)propertyValues[nameof(ObjectManipulator.RotateX)],
                                        (ObjectManipulatorPartProperties)propertyValues[nameof(ObjectManipulator.RotateY)],
                                        (ObjectManipulatorPartProperties)propertyValues[nameof(ObjectManipulator.RotateZ)],
                                        (ObjectManipulatorPartProperties)propertyValues[nameof(ObjectManipulator.ScaleX)],
                                        (ObjectManipulatorPartProperties)propertyValues[nameof(ObjectManipulator.ScaleY)],
                                        (ObjectManipulatorPartProperties)propertyValues[nameof(ObjectManipulator.ScaleZ)],
                                        (double)propertyValues[nameof(ObjectManipulator.RotationStep)],
                                        (double)propertyValues[nameof(ObjectManipulator.TranslationStep)],
                                        (double)propertyValues[nameof(ObjectManipulator.ScalingStep)],
                                        (Color)propertyValues[nameof(ObjectManipulator.TransformationLabelFillColor)],
                                        (Color)propertyValues[nameof(ObjectManipulator.TransformationLabelTextColor)],
                                        (Font)propertyValues[nameof(ObjectManipulator.LabelFont)],
                                        (bool)propertyValues[nameof(ObjectManipulator.Lighting)]);
        }

        #endregion //Public Methods
    }
}
