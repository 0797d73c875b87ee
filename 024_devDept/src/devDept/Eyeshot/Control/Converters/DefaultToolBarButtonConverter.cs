/*
 * Lets serializers and the property grid handle the generic toolbar button type T. ConvertTo
 * builds an InstanceDescriptor from four common button values gathered by the inherited
 * GetCommonProperties and finds T's constructor with those types. CreateInstance builds a T with
 * its parameterless constructor and copies four properties from a dictionary keyed by property
 * name.
 */
using devDept.Eyeshot;
using System;
using System.ComponentModel;  
using System.ComponentModel.Design.Serialization;
using System.Collections;
using System.Globalization;

namespace devDept.Eyeshot.Control.Converters
{
    #region DefaultToolBarButtonConverter<T>
    /// <summary>
    /// Provides a type converter to convert objects of type <see cref="DefaultToolBarButton">DefaultToolBarButton</see> 
    /// to a different representation.
    /// </summary>      
    public class DefaultToolBarButtonConverter<T> : ToolBarButtonConverter where T : DefaultToolBarButton, new() 
    { 
        #region Constructors
        public DefaultToolBarButtonConverter() : base() {}
        #endregion

        #region CanConvertTo
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        } 
        #endregion

        #region ConvertTo
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is T && destinationType == typeof(InstanceDescriptor))
            {
                T toolBarButton = (T)value;

                // Four slots are filled by GetCommonProperties; i is passed by reference so the
                // helper can advance it past each entry written.
                object[] myProps = new object[4];
                Type[] types = new Type[4];
                int i = 0;
                GetCommonProperties(types, myProps, toolBarButton as ToolBarButton, ref i);

                // The lookup runs on T itself, so each T needs a public constructor taking those
                // four types in that order.
                System.Reflection.ConstructorInfo info = typeof(T).GetConstructor(types);
                return new InstanceDescriptor(info, myProps, false);
            }
            else
                return base.ConvertTo(context, culture, value, destinationType);
        } 
        #endregion

        #region CreateInstance

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // The new() constraint guarantees this parameterless call for every T. The four
            // properties are then set one by one, and a missing boolean or style entry makes its
            // unboxing cast throw.
            T toolBarButton = new T();

            toolBarButton.ToolTipText = (string)propertyValues[nameof(ToolBarButton.ToolTipText)];
            toolBarButton.StyleMode = (ToolBarButton.styleType)propertyValues[nameof(ToolBarButton.StyleMode)];
            toolBarButton.Visible = (bool)propertyValues[nameof(ToolBarButton.Visible)];
            toolBarButton.Enabled = (bool)propertyValues[nameof(ToolBarButton.Enabled)];

            return toolBarButton;
        } 
        #endregion
    }
    #endregion DefaultToolBarButtonConverter<T>
}
