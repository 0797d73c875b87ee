/*
 * Turns an ObjectManipulator into an InstanceDescriptor for a nineteen-argument constructor, so
 * designer code serialization can write it, and rebuilds one from a property dictionary when a
 * sub-property changes. The argument list holds the size, visibility and editing flags, two mode
 * enums, nine ObjectManipulatorPartProperties values (the ball plus translate, rotate and scale
 * per axis), three step values and the lighting flag. ConvertTo and CreateInstance use the same
 * names in the same order. GetCreateInstanceSupported returns true, so a property grid can call
 * CreateInstance after an edit.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Globalization;
using System.Collections;

namespace devDept.Eyeshot.Converters
{
    public class ObjectManipulatorConverter : ExpandableObjectConverter
    {
        public ObjectManipulatorConverter() { }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof (InstanceDescriptor))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is ObjectManipulator && destinationType == typeof(InstanceDescriptor))
            {
                var objectManipulator = (ObjectManipulator)value;

                // numOfProps has to stay equal to the number of writes that follow. One more write
                // without raising it throws IndexOutOfRangeException.
                const int numOfProps = 19;

                var parameters = new object[numOfProps];
                var types = new Type[numOfProps];
                int i = 0;
                types[i] = typeof(int);
                parameters[i++] = objectManipulator.Size;
                types[i] = typeof(bool);
                parameters[i++] = objectManipulator.Visible;
                types[i] = typeof(bool);
                parameters[i++] = objectManipulator.ShowOriginalWhileEditing;
                types[i] = typeof(ObjectManipulator.styleType);
                parameters[i++] = objectManipulator.StyleMode;
                types[i] = typeof(ObjectManipulator.ballActionType);
                parameters[i++] = objectManipulator.BallActionMode;
                // The nine part slots all have the type ObjectManipulatorPartProperties, so
                // GetConstructor cannot check their order. Swapping TranslateX and RotateX, for
                // example, still finds the constructor but gives each handle the other's settings.
                // ObjectManipulatorPartPropertiesConverter can describe each of these part values
                // as its own constructor call.
                types[i] = typeof(ObjectManipulatorPartProperties);
                parameters[i++] = objectManipulator.Ball;
                types[i] = typeof(ObjectManipulatorPartProperties);
                parameters[i++] = objectManipulator.TranslateX;
                types[i] = typeof(ObjectManipulatorPartProperties);
                parameters[i++] = objectManipulator.TranslateY;
                types[i] = typeof(ObjectManipulatorPartProperties);
                parameters[i++] = objectManipulator.TranslateZ;
                types[i] = typeof(ObjectManipulatorPartProperties);
                parameters[i++] = objectManipulator.RotateX;
                types[i] = typeof(ObjectManipulatorPartProperties);
                parameters[i++] = objectManipulator.RotateY;
                types[i] = typeof(ObjectManipulatorPartProperties);
                parameters[i++] = objectManipulator.RotateZ;
                types[i] = typeof(ObjectManipulatorPartProperties);
                parameters[i++] = objectManipulator.ScaleX;
                types[i] = typeof(ObjectManipulatorPartProperties);
                parameters[i++] = objectManipulator.ScaleY;
                types[i] = typeof(ObjectManipulatorPartProperties);
                parameters[i++] = objectManipulator.ScaleZ;
                // Rotation, translation and scaling steps are likewise all double, so their order
                // is kept by hand alone.
                types[i] = typeof(double);
                parameters[i++] = objectManipulator.RotationStep;
                types[i] = typeof(double);
                parameters[i++] = objectManipulator.TranslationStep;
                types[i] = typeof(double);
                parameters[i++] = objectManipulator.ScalingStep;
                types[i] = typeof(bool);
                parameters[i++] = objectManipulator.Lighting;

                // The lookup uses the exact list of nineteen types. A changed type or count
                // matches no constructor, and the call returns null.
                var ci = typeof(ObjectManipulator).GetConstructor(types);                
                // Passing false marks the description incomplete, so the serializer can add
                // property assignments after construction.
                return new InstanceDescriptor(ci, parameters, false);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // The value entries are unboxed, so a missing Size, flag, enum or step throws here.
            // The part entries are only cast, so the dictionary must hold
            // ObjectManipulatorPartProperties under those keys.
            return new ObjectManipulator(                
                (int)propertyValues["Size"],
                (bool)propertyValues["Visible"],
                (bool)propertyValues["ShowOriginalWhileEditing"],
                (ObjectManipulator.styleType)propertyValues["StyleMode"],
                (ObjectManipulator.ballActionType)propertyValues["BallActionMode"],
                (ObjectManipulatorPartProperties)propertyValues["Ball"],
                (ObjectManipulatorPartProperties)propertyValues["TranslateX"],
                (ObjectManipulatorPartProperties)propertyValues["TranslateY"],
                (ObjectManipulatorPartProperties)propertyValues["TranslateZ"],
                (ObjectManipulatorPartProperties)propertyValues["RotateX"],
                (ObjectManipulatorPartProperties)propertyValues["RotateY"],
                (ObjectManipulatorPartProperties)propertyValues["RotateZ"],
                (ObjectManipulatorPartProperties)propertyValues["ScaleX"],
                (ObjectManipulatorPartProperties)propertyValues["ScaleY"],
                (ObjectManipulatorPartProperties)propertyValues["ScaleZ"],
                (double)propertyValues["RotationStep"],
                (double)propertyValues["TranslationStep"],
                (double)propertyValues["ScalingStep"],
                (bool)propertyValues["Lighting"]
                );
        }        
    }
}
