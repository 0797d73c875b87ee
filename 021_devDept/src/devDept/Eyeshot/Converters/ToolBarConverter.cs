/*
 * Serializes a ToolBar as a call to a constructor taking its position, its visibility and an array
 * of its buttons, and builds a ToolBar from a dictionary of values. The class does not override
 * GetCreateInstanceSupported, so the base converter's answer applies.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace devDept.Eyeshot.Converters
{
    public class ToolBarConverter : System.ComponentModel.ExpandableObjectConverter
    {
        public ToolBarConverter() : base() { }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor)) return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is ToolBar && destinationType == typeof(InstanceDescriptor))
            {
                ToolBar tb = (ToolBar)value;

                object[] properties = new object[3];
                Type[] types = new Type[3];

                int i = 0;
                types[i] = typeof(ToolBar.positionType);
                properties[i++] = tb.Position;
                types[i] = typeof(bool);
                properties[i++] = tb.Visible;
                // Buttons is turned into a new array with Linq ToArray, so the descriptor passes a
                // ToolBarButton[] that matches the constructor parameter type.
                types[i] = typeof(ToolBarButton[]);
                properties[i++] = tb.Buttons.ToArray();

                return new InstanceDescriptor(typeof(ToolBar).GetConstructor(types), properties, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // A ToolBar stored under the key Value is returned unchanged; a new one is built from
            // the other entries only when that entry is missing or null.
            ToolBar tb = (ToolBar)propertyValues["Value"];
            if (tb == null)
            {
                // The buttons come from the ToolBarButtonArrayInt entry as a ToolBarButtonList and
                // are passed to the constructor as an ObservableCollection.
                ToolBarButtonList buttonArray = (ToolBarButtonList)propertyValues["ToolBarButtonArrayInt"];
                return new ToolBar(
                        (ToolBar.positionType)propertyValues["Position"],
                        (bool)propertyValues["Visible"],
                        (ObservableCollection<ToolBarButton>)buttonArray
                        );
            }

            return tb;
        }
    }
}
