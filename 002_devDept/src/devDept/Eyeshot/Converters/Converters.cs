/*
 * Type converters that let the Windows Forms designer and property grid work with Eyeshot settings
 * objects. Each one shows its value's sub-properties as expandable child rows. For designer code,
 * it turns an instance into an InstanceDescriptor that names a public constructor and its
 * arguments. It also rebuilds an instance from a dictionary of edited child values. Every
 * ConvertTo fills a Type array and a value array in constructor parameter order and finds the
 * constructor with Type.GetConstructor on that exact signature. The CreateInstance overrides call
 * those same constructors with values looked up by property name, so each converter's two methods
 * and its target constructor must change together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ToolBarButton = devDept.Eyeshot.Control.ToolBarButton;
using devDept.Eyeshot;
using devDept.Eyeshot.Converters;
using devDept.Eyeshot.Control.Converters;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Converters
{
    /// <summary>
    /// Being an ExpandableObjectConverter, this shows the manipulator's settings as child rows in
    /// the property grid. The overrides add designer construction code and re-creation of the
    /// manipulator from edited child values.
    /// </summary>
    public class ObjectManipulatorConverter : ExpandableObjectConverter
    {
        #region Constructors
        public ObjectManipulatorConverter() { }
        #endregion

        #region Public Methods

        /// <summary>
        /// Reporting InstanceDescriptor as a supported target makes the designer serializer ask
        /// ConvertTo for a constructor description. Other targets, such as string, keep the base
        /// converter's answer.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Builds a descriptor from the 22 values the ObjectManipulator constructor takes; any
        /// other value or target type is handed to the base converter unchanged.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
           // Both tests are needed: a value of another type would fail the cast below, and other
           // target types belong to the base class.
           if (value is ObjectManipulator && destinationType == typeof(InstanceDescriptor))
          {
                ObjectManipulator om = (ObjectManipulator)value;

                // Both arrays hold exactly 22 slots, one per line below. Adding a constructor
                // parameter means growing both sizes and adding a line here and an argument in
                // CreateInstance, all at the same position.
                object[] properties = new object[22];
                Type[] types = new Type[22];

                int ix = 0;

                // ix is post-incremented, so each line writes its type and value into the same
                // slot. Size lands in slot 0, StyleMode in slot 3, and Lighting, the twenty-second
                // line, in slot 21.
                types[ix] = typeof(int); properties[ix++] = om.Size;
                types[ix] = typeof(bool); properties[ix++] = om.Visible;
                types[ix] = typeof(bool); properties[ix++] = om.ShowOriginalWhileEditing;
                types[ix] = typeof(ObjectManipulator.styleType); properties[ix++] = om.StyleMode;
                types[ix] = typeof(ObjectManipulator.ballActionType); properties[ix++] = om.BallActionMode;
                // The nine part entries share one type, so the constructor lookup cannot catch a
                // reordering among them. Swapping two lines would still find the constructor but
                // hand each part to the wrong parameter.
                types[ix] = typeof(ObjectManipulatorPartProperties); properties[ix++] = om.Ball;
                types[ix] = typeof(ObjectManipulatorPartProperties); properties[ix++] = om.TranslateX;
                types[ix] = typeof(ObjectManipulatorPartProperties); properties[ix++] = om.TranslateY;
                types[ix] = typeof(ObjectManipulatorPartProperties); properties[ix++] = om.TranslateZ;
                types[ix] = typeof(ObjectManipulatorPartProperties); properties[ix++] = om.RotateX;
                types[ix] = typeof(ObjectManipulatorPartProperties); properties[ix++] = om.RotateY;
                types[ix] = typeof(ObjectManipulatorPartProperties); properties[ix++] = om.RotateZ;
                types[ix] = typeof(ObjectManipulatorPartProperties); properties[ix++] = om.ScaleX;
                types[ix] = typeof(ObjectManipulatorPartProperties); properties[ix++] = om.ScaleY;
                types[ix] = typeof(ObjectManipulatorPartProperties); properties[ix++] = om.ScaleZ;
                // The three step values are all double, so, as with the parts, only the written
                // order keeps RotationStep, TranslationStep and ScalingStep in their own
                // parameters.
                types[ix] = typeof(double); properties[ix++] = om.RotationStep;
                types[ix] = typeof(double); properties[ix++] = om.TranslationStep;
                types[ix] = typeof(double); properties[ix++] = om.ScalingStep;
                types[ix] = typeof(System.Drawing.Color); properties[ix++] = om.TransformationLabelFillColor;
                types[ix] = typeof(System.Drawing.Color); properties[ix++] = om.TransformationLabelTextColor;
                types[ix] = typeof(System.Drawing.Font); properties[ix++] = om.LabelFont;
                types[ix] = typeof(bool); properties[ix++] = om.Lighting;

                // GetConstructor needs the parameter types in exactly this order. Passing false as
                // isComplete tells the serializer the constructor call may not capture the whole
                // object, so it can still emit assignments for properties not listed here.
                return new InstanceDescriptor(typeof(ObjectManipulator).GetConstructor(types), properties, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Returning true makes the property grid rebuild the manipulator through CreateInstance
        /// after a child property is edited, instead of changing that child on the existing object.
        /// </summary>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Each value is fetched by property name and cast to its parameter type. A missing or null
        /// entry for an int, bool, double, Color or enum parameter makes its cast throw, so the
        /// dictionary must carry every name used here.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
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
                (System.Drawing.Color)propertyValues["TransformationLabelFillColor"],
                (System.Drawing.Color)propertyValues["TransformationLabelTextColor"],
                (Font)propertyValues["LabelFont"],
                (bool)propertyValues["Lighting"]);
        }
        #endregion
    }

    /// <summary>
    /// Converter for one manipulator part's settings (color, visibility, selectability), following
    /// the same descriptor and re-creation pattern as the manipulator converter.
    /// </summary>
    public class ObjectManipulatorPartPropertiesConverter : ExpandableObjectConverter
    {

        #region Constructors
        public ObjectManipulatorPartPropertiesConverter() { }
        #endregion

        #region Public Methods

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only an ObjectManipulatorPartProperties value with an InstanceDescriptor target is
            // handled here; everything else goes to the base converter.
            if (value is ObjectManipulatorPartProperties && destinationType == typeof(InstanceDescriptor))
            {
                ObjectManipulatorPartProperties omPart = (ObjectManipulatorPartProperties)value;

                // Three slots in the order Color, Visible, Selectable. The two bools share a type,
                // so swapping their lines would still match the constructor but exchange the
                // flags.
                object[] properties = new object[3];
                Type[] types = new Type[3];

                int ix = 0;

                types[ix] = typeof(System.Drawing.Color); properties[ix++] = omPart.Color;
                types[ix] = typeof(bool); properties[ix++] = omPart.Visible;
                types[ix] = typeof(bool); properties[ix++] = omPart.Selectable;

                // The descriptor names the constructor taking (Color, bool, bool) and is marked
                // incomplete, so further property assignments may follow in generated code.
                return new InstanceDescriptor(typeof(ObjectManipulatorPartProperties).GetConstructor(types), properties, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Rebuilds the part from the three edited values. Every cast here is to a value type, so
        /// each key must be present and non-null.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            return new ObjectManipulatorPartProperties(
                (Color)propertyValues["Color"],
                (bool)propertyValues["Visible"],
                (bool)propertyValues["Selectable"]);
        }
        #endregion
    }

    /// <summary>
    /// Converter for OriginSymbol. It inherits from CoordinateSystemIconConverter but writes its
    /// own fourteen-slot descriptor instead of using the inherited layout.
    /// </summary>
    public class OriginSymbolConverter : CoordinateSystemIconConverter
    {
        public OriginSymbolConverter() { }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // The as-cast yields null for any other type, which sends the call to the base
            // converter, as does any target other than InstanceDescriptor.
            var originSymbol = value as OriginSymbol; 
            if (originSymbol != null && destinationType == typeof(InstanceDescriptor)) 
            {
                // Fourteen slots in the order of the OriginSymbol constructor; the base helper's
                // twelve shared entries (seven colors) do not fit it.
                object[] properties = new object[14];
                Type[] types = new Type[14];

                // Slots 0 to 11 are written by fixed index rather than a running counter, so each
                // index must match the constructor's parameter position directly.
                types[0] = typeof(int); properties[0] = originSymbol.Size;
                types[1] = typeof(originSymbolStyleType); properties[1] = originSymbol.StyleMode;
                types[2] = typeof(Font); properties[2] = originSymbol.LabelFont;
                types[3] = typeof(Color); properties[3] = originSymbol.LabelFillColor;
                types[4] = typeof(Color); properties[4] = originSymbol.XAxisLabelTextColor;
                types[5] = typeof(Color); properties[5] = originSymbol.YAxisLabelTextColor;
                types[6] = typeof(Color); properties[6] = originSymbol.ZAxisLabelTextColor;
                types[7] = typeof(string); properties[7] = originSymbol.XText;
                types[8] = typeof(string); properties[8] = originSymbol.YText;
                types[9] = typeof(string); properties[9] = originSymbol.ZText;
                types[10] = typeof(string); properties[10] = originSymbol.JustifyText;
                types[11] = typeof(bool); properties[11] = originSymbol.Visible;

                // ix resumes at 12 after the fixed indices, and the two lines below fill slots 12
                // and 13, the last two of the fourteen.
                int ix = 12;
                // The Transformation argument is written as null, so the generated constructor
                // call always passes null there whatever the symbol holds.
                types[ix] = typeof(Transformation); properties[ix++] = null;
                types[ix] = typeof(bool); properties[ix++] = originSymbol.Lighting;

                // The lookup succeeds only if OriginSymbol has a public constructor with these
                // fourteen types in this order.
                return new InstanceDescriptor(typeof(OriginSymbol).GetConstructor(types), properties, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// This class does not override GetCreateInstanceSupported, so whether the grid calls this
        /// method is decided by CoordinateSystemIconConverter. If the Value entry holds a symbol,
        /// that object is returned as is and edited child values are ignored. Only when it is null
        /// is a new symbol built, with a null Transformation as in ConvertTo.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // An entry that is neither null nor an OriginSymbol makes this cast throw.
            var obj = (OriginSymbol)propertyValues["Value"];

            if (obj == null)
            {
                // The keys read here (ColorX to ColorOrigin, TEXTX to TEXTORIGIN) are passed
                // purely by position. The int, bool, enum and Color casts throw if their entry is
                // missing or null.
                return new OriginSymbol(
                    (int)propertyValues["Size"],
                    (originSymbolStyleType)propertyValues["StyleMode"],
                    (Font)propertyValues["LabelFont"],
                    (Color)propertyValues["ColorX"],
                    (Color)propertyValues["ColorY"],
                    (Color)propertyValues["ColorZ"],
                    (Color)propertyValues["ColorOrigin"],
                    (string)propertyValues["TEXTX"],
                    (string)propertyValues["TEXTY"],
                    (string)propertyValues["TEXTZ"],
                    (string)propertyValues["TEXTORIGIN"],
                    (bool)propertyValues["Visible"],
                    (Transformation)null,
                    (bool)propertyValues["Lighting"]);
            }
            else
            {
                return obj;
            }
        }
    }

    /// <summary>
    /// Converter for PanSettings. Its leading descriptor slots are written by the
    /// GetTypesAndProperties helper inherited from MovementConverterBase.
    /// </summary>
    public class PanConverter : MovementConverterBase
    {
        public PanConverter() { }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // The as-cast returns null for other types, so those values and other targets fall
            // through to the base converter.
            var pan = value as PanSettings;
            if (pan != null && destinationType == typeof(InstanceDescriptor))             
            {
                // Three slots, all filled by the helper. The lookup succeeds only if the helper's
                // types match a PanSettings constructor, and the one CreateInstance calls takes
                // MouseButton, int and bool.
                Type[] types = new Type[3];
                object[] properties = new object[3];

                GetTypesAndProperties(pan, types, properties);

                // Marked incomplete, like the other descriptors, so the serializer may add
                // property assignments after the constructor call.
                return new InstanceDescriptor(typeof(PanSettings).GetConstructor(types), properties, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Speed is read as an int here, the second argument, between MouseButton and Enabled. Each
        /// cast throws if its key is missing or null.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            return new PanSettings(
                    (MouseButton)propertyValues["MouseButton"],
                    (int)propertyValues["Speed"],
                    (bool)propertyValues["Enabled"]);
        }
    }

    /// <summary>
    /// Converter for the viewport ProgressBar settings, exposing child rows and producing a
    /// thirteen-argument constructor description.
    /// </summary>
    public class ProgressBarConverter : ExpandableObjectConverter
    {
        #region Constructors
        public ProgressBarConverter() { }
        #endregion

        #region Public Methods

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is ProgressBar && destinationType == typeof(InstanceDescriptor))
            {
                ProgressBar pb = (ProgressBar)value;

                // Thirteen slots: StyleMode, Value, Text, the three colors, DrawScale, Visible,
                // CancelButton, Lighting, ThicknessFactor, LengthFactor and ShowPercentText, in
                // that order.
                object[] properties = new object[13];
                Type[] types = new Type[13];

                int ix = 0;

                // ix is post-incremented, so StyleMode is slot 0, Value slot 1 and ShowPercentText
                // slot 12.
                types[ix] = typeof(ProgressBar.styleType); properties[ix++] = pb.StyleMode;
                types[ix] = typeof(int); properties[ix++] = pb.Value;
                types[ix] = typeof(string); properties[ix++] = pb.Text;
                // The three colors share one type, so their order (text, text background, bar) is
                // kept only by the lines themselves, not by the constructor lookup.
                types[ix] = typeof(Color); properties[ix++] = pb.TextColor;
                types[ix] = typeof(Color); properties[ix++] = pb.TextBackgroundColor;
                types[ix] = typeof(Color); properties[ix++] = pb.Color;
                types[ix] = typeof(double); properties[ix++] = pb.DrawScale;
                types[ix] = typeof(bool); properties[ix++] = pb.Visible;
                // The using alias at the top maps ToolBarButton to
                // devDept.Eyeshot.Control.ToolBarButton. Both this lookup and the cast in
                // CreateInstance therefore mean that type, not the Windows Forms one.
                types[ix] = typeof(ToolBarButton); properties[ix++] = pb.CancelButton;
                types[ix] = typeof(bool); properties[ix++] = pb.Lighting;
                // ThicknessFactor and LengthFactor are adjacent doubles, so swapping them would
                // still find the constructor but exchange the values.
                types[ix] = typeof(double); properties[ix++] = pb.ThicknessFactor;
                types[ix] = typeof(double); properties[ix++] = pb.LengthFactor;
                types[ix] = typeof(bool); properties[ix++] = pb.ShowPercentText;

                return new InstanceDescriptor(typeof(ProgressBar).GetConstructor(types), properties, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // Value is the only entry treated as optional. If the dictionary has no Value key, the
            // bar is rebuilt with 0 rather than the cast throwing; every other entry is cast
            // directly.
            var value = propertyValues.Contains("Value") ? (int)propertyValues["Value"] : 0;
            return new ProgressBar(
                    (ProgressBar.styleType)propertyValues["StyleMode"],
                    value,
                    (string)propertyValues["Text"],
                    (Color)propertyValues["TextColor"],
                    (Color)propertyValues["TextBackgroundColor"],
                    (Color)propertyValues["Color"],
                    (double)propertyValues["DrawScale"],
                    (bool)propertyValues["Visible"],
                    (ToolBarButton)propertyValues["CancelButton"],
                    (bool)propertyValues["Lighting"],
                    (double)propertyValues["ThicknessFactor"],
                    (double)propertyValues["LengthFactor"],
                    (bool)propertyValues["ShowPercentText"]);

        }
        #endregion
    }

    /// <summary>
    /// Converter for RotateSettings. It starts from the movement helper's three slots and appends
    /// five rotation-specific ones, for eight constructor arguments.
    /// </summary>
    public class RotateConverter : MovementConverterBase
    {
        public RotateConverter() { }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Other value types get null from the as-cast and, like other targets, go to the base
            // converter.
            var rot = value as RotateSettings;
            if (rot != null && destinationType == typeof(InstanceDescriptor))
            {
                // Eight slots: three written by the helper, with slot 1 then overwritten, and five
                // appended from index 3.
                Type[] types = new Type[8];
                object[] properties = new object[8];

                GetTypesAndProperties(rot, types, properties);

                // This must run after GetTypesAndProperties, which also writes slot 1. Moving it
                // before the call would let the helper's entry stand and the lookup would target a
                // different signature.
                types[1] = typeof(double);
                properties[1] = rot.KeysStep;

                // Slots 0 to 2 come from the base helper with slot 1 replaced, so the
                // rotate-specific values start at 3; the order here must follow the RotateSettings
                // constructor, which is also the order CreateInstance passes its arguments
                // in.
                int ix = 3;
                types[ix] = typeof(double); properties[ix++] = rot.Speed;
                types[ix] = typeof(rotationType); properties[ix++] = rot.RotationMode;
                types[ix] = typeof(rotationCenterType); properties[ix++] = rot.RotationCenter;
                // Center is stored as the Point3D object itself, so the designer must be able to
                // describe that value too for the generated code to compile.
                types[ix] = typeof(Point3D); properties[ix++] = rot.Center;
                types[ix] = typeof(bool); properties[ix++] = rot.ShowCenter;

                // The constructor must take these eight types in this order; marked incomplete so
                // later property assignments can still be emitted.
                return new InstanceDescriptor(typeof(RotateSettings).GetConstructor(types), properties, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // Arguments are passed as MouseButton, KeysStep, Enabled, Speed, which is the
            // order written by ConvertTo; both must agree with a RotateSettings constructor
            // of matching types, since Speed and KeysStep are both double and a swap would compile
            // but exchange the values.
            return new RotateSettings(
                    (MouseButton)propertyValues["MouseButton"],
                    (double)propertyValues["KeysStep"],
                    (bool)propertyValues["Enabled"],
                    (double)propertyValues["Speed"],
                    (rotationType)propertyValues["RotationMode"],
                    (rotationCenterType)propertyValues["RotationCenter"],
                    (Point3D)propertyValues["Center"],
                    (bool)propertyValues["ShowCenter"]);
        }
    }

    /// <summary>
    /// Converter for the nested Viewport.SavedViewsManager. Only MaximumNumber is passed through
    /// the constructor.
    /// </summary>
    public class SavedViewsConverter : ExpandableObjectConverter
    {
        public SavedViewsConverter() { }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is Viewport.SavedViewsManager && destinationType == typeof(InstanceDescriptor))
            {
                Viewport.SavedViewsManager sv = (Viewport.SavedViewsManager)value;

                // A single slot, so the generated constructor call carries only MaximumNumber.
                // Because the descriptor is incomplete, any other state can only come from
                // separate property assignments.
                object[] properties = new object[1];
                Type[] types = new Type[1];

                int ix = 0;
                types[ix] = typeof(int); properties[ix++] = sv.MaximumNumber;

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
            // Rebuilds the manager from MaximumNumber alone. The int cast throws if that entry is
            // missing or null.
            return new Viewport.SavedViewsManager((int)propertyValues["MaximumNumber"]);
        }
    }

    /// <summary>
    /// Converter for the selection box colors, a four-argument settings object.
    /// </summary>
    public class SelectionBoxColorsConverter : ExpandableObjectConverter
    {
        #region Constructors
        public SelectionBoxColorsConverter() { }
        #endregion

        #region Public Methods

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is SelectionBoxColorsSettings && destinationType == typeof(InstanceDescriptor))
            {
                SelectionBoxColorsSettings r = (SelectionBoxColorsSettings)value;

                // Four slots: three colors then one bool. The colors share a type, so only the
                // line order keeps Crossing, Enclosed and Visible in their own parameters.
                object[] properties = new object[4];
                Type[] types = new Type[4];

                int ix = 0;
                types[ix] = typeof(System.Drawing.Color); properties[ix++] = r.Crossing;
                types[ix] = typeof(System.Drawing.Color); properties[ix++] = r.Enclosed;
                // Visible here is a Color, not a flag, which is why its slot type is Color.
                types[ix] = typeof(System.Drawing.Color); properties[ix++] = r.Visible;
                types[ix] = typeof(bool); properties[ix++] = r.BorderXOR;

                // Unlike the other converters here, this uses the two-argument InstanceDescriptor
                // constructor, which marks the description complete. The serializer then treats
                // the constructor call as the whole object and emits no further property
                // assignments for it.
                return new InstanceDescriptor(typeof(SelectionBoxColorsSettings).GetConstructor(types), properties);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }


        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
                // The three Color casts and the bool cast each throw if their key is missing or
                // null.
                return new SelectionBoxColorsSettings(
                        (Color)propertyValues["Crossing"],
                        (Color)propertyValues["Enclosed"],
                        (Color)propertyValues["Visible"],
                        (bool)propertyValues["BorderXOR"]);
        }
        #endregion
    }

    /// <summary>
    /// Converter for the shortcut key table. The constructor description is produced by a reusable
    /// helper that writes every key binding in order.
    /// </summary>
    public class ShortcutKeysSettingsConverter : ExpandableObjectConverter
    {
        #region Constructors
        public ShortcutKeysSettingsConverter() { }
        #endregion

        #region Public Methods

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is ShortcutKeysSettings && destinationType == typeof(InstanceDescriptor))
            {
                ShortcutKeysSettings sk = (ShortcutKeysSettings)value;

                // 26 slots, the exact count the helper writes: 3 selection, 3 zoom, 5 clipboard
                // and grouping, 4 rotate, 4 pan, 1 cancel and 6 navigation keys.
                object[] properties = new object[26];
                Type[] types = new Type[26];

                // Starting at 0 makes the helper fill the whole array, slots 0 to 25.
                const int startIndex = 0;

                GetTypesAndProperties(sk, startIndex, types, properties);

                return new InstanceDescriptor(typeof(ShortcutKeysSettings).GetConstructor(types), properties, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Writes 26 consecutive Keys entries from startIndex, so both arrays need at least
        /// startIndex + 26 slots or an IndexOutOfRangeException is thrown. With startIndex 4 it
        /// writes slots 4 to 29 and needs 30. Being protected and static, derived converters can
        /// place these entries after their own slots.
        /// </summary>
        protected static void GetTypesAndProperties(ShortcutKeysSettings obj, int startIndex, Type[] types, object[] properties)
        {
            int ix = startIndex;

            // Every entry has type Keys, so the constructor lookup cannot catch a reordering. This
            // order must match the ShortcutKeysSettings constructor and the argument order in
            // CreateInstance line for line.
            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.SelectAll;
            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.InvertSelection;
            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.DeleteSelection;

            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.ZoomFit;
            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.ZoomIn;
            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.ZoomOut;

            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.CopySelection;
            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.PasteSelection;
            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.CutSelection;
            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.GroupSelection;
            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.UngroupSelection;

            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.RotateRight;
            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.RotateUp;
            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.RotateLeft;
            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.RotateDown;

            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.PanRight;
            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.PanUp;
            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.PanLeft;
            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.PanDown;

            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.CancelBackgroundWork;

            // navigation
            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.NavigationRight;
            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.NavigationLeft;
            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.NavigationUp;
            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.NavigationDown;
            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.NavigationForward;
            types[ix] = typeof(System.Windows.Forms.Keys); properties[ix++] = obj.NavigationBackward;
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Passes the 26 keys in the same order as the helper writes them. Each entry is unboxed to
        /// Keys, so a missing or null entry makes that cast throw.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            return new ShortcutKeysSettings(
                (System.Windows.Forms.Keys)propertyValues["SelectAll"],
                (System.Windows.Forms.Keys)propertyValues["InvertSelection"],
                (System.Windows.Forms.Keys)propertyValues["DeleteSelection"],

                (System.Windows.Forms.Keys)propertyValues["ZoomFit"],
                (System.Windows.Forms.Keys)propertyValues["ZoomIn"],
                (System.Windows.Forms.Keys)propertyValues["ZoomOut"],

                (System.Windows.Forms.Keys)propertyValues["CopySelection"],
                (System.Windows.Forms.Keys)propertyValues["PasteSelection"],
                (System.Windows.Forms.Keys)propertyValues["CutSelection"],
                (System.Windows.Forms.Keys)propertyValues["GroupSelection"],
                (System.Windows.Forms.Keys)propertyValues["UngroupSelection"],

                (System.Windows.Forms.Keys)propertyValues["RotateRight"],
                (System.Windows.Forms.Keys)propertyValues["RotateUp"],
                (System.Windows.Forms.Keys)propertyValues["RotateLeft"],
                (System.Windows.Forms.Keys)propertyValues["RotateDown"],

                (System.Windows.Forms.Keys)propertyValues["PanRight"],
                (System.Windows.Forms.Keys)propertyValues["PanUp"],
                (System.Windows.Forms.Keys)propertyValues["PanLeft"],
                (System.Windows.Forms.Keys)propertyValues["PanDown"],

                (System.Windows.Forms.Keys)propertyValues["CancelBackgroundWork"],

                (System.Windows.Forms.Keys)propertyValues["NavigationRight"],
                (System.Windows.Forms.Keys)propertyValues["NavigationLeft"],
                (System.Windows.Forms.Keys)propertyValues["NavigationUp"],
                (System.Windows.Forms.Keys)propertyValues["NavigationDown"],
                (System.Windows.Forms.Keys)propertyValues["NavigationForward"],
                (System.Windows.Forms.Keys)propertyValues["NavigationBackward"]);
        }
        #endregion
    }

    /// <summary>
    /// Converter for the simulation timeline settings, producing an eight-argument constructor
    /// description.
    /// </summary>
    public class SimulationTimeLineConverter : ExpandableObjectConverter
    {
        #region Constructors
        public SimulationTimeLineConverter() { }
        #endregion

        #region Public Methods

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is SimulationTimeLine && destinationType == typeof(InstanceDescriptor))
            {
                SimulationTimeLine sm = (SimulationTimeLine)value;

                // Eight slots: five colors, DrawScale, Visible, ThicknessFactor.
                object[] properties = new object[8];
                Type[] types = new Type[8];

                int ix = 0;

                // The five colors share one type, so thumb, hovering, base, collision and rapid
                // colors stay in their parameters only through this line order.
                types[ix] = typeof(System.Drawing.Color); properties[ix++] = sm.ThumbColor;
                types[ix] = typeof(System.Drawing.Color); properties[ix++] = sm.HoveringColor;
                types[ix] = typeof(System.Drawing.Color); properties[ix++] = sm.Color;
                types[ix] = typeof(System.Drawing.Color); properties[ix++] = sm.CollisionColor;
                types[ix] = typeof(System.Drawing.Color); properties[ix++] = sm.RapidColor;
                // DrawScale and ThicknessFactor are both double with a bool between them. Swapping
                // those two lines keeps the type sequence (double, bool, double), so the
                // constructor would still be found but the values would be exchanged.
                types[ix] = typeof(double); properties[ix++] = sm.DrawScale;
                types[ix] = typeof(bool); properties[ix++] = sm.Visible;
                types[ix] = typeof(double); properties[ix++] = sm.ThicknessFactor;

                return new InstanceDescriptor(typeof(SimulationTimeLine).GetConstructor(types), properties, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // Arguments follow the same eight-slot order as ConvertTo. Every cast is to a value
            // type and throws on a missing or null entry.
            return new SimulationTimeLine(
                    (Color)propertyValues["ThumbColor"],
                    (Color)propertyValues["HoveringColor"],
                    (Color)propertyValues["Color"],
                    (Color)propertyValues["CollisionColor"],
                    (Color)propertyValues["RapidColor"],
                    (double)propertyValues["DrawScale"],
                    (bool)propertyValues["Visible"],
                    (double)propertyValues["ThicknessFactor"]);
        }
        #endregion
    }
}
