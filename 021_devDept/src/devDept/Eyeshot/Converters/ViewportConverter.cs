/*
 * Describes a Viewport for designer code serialization as a call to its 19-parameter constructor,
 * passing layout, background, camera, toolbar, display, label, grid, navigation-setting and
 * saved-view values. It only overrides the conversion to InstanceDescriptor, and creation from
 * property grid values is left to the base converter.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using devDept.Graphics;

namespace devDept.Eyeshot.Converters
{
    public class ViewportConverter : System.ComponentModel.ExpandableObjectConverter
    {
        public ViewportConverter() : base() { }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor)) return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is Viewport && destinationType == typeof(InstanceDescriptor))
            {
                Viewport eye = (Viewport)value;

                // count sizes both arrays at 19, then resets to zero as the write index, and it is
                // back at 19 after InitialView.
                int count = 19;
                object[] properties = new object[count];
                Type[] types = new Type[count];

                count = 0;
                // Slots 0 to 3 hold Location, Size, Background and Camera.
                types[count] = typeof(Point);
                properties[count++] = eye.Location;
                types[count] = typeof(Size);
                properties[count++] = eye.Size;
                types[count] = typeof(BackgroundSettings);
                properties[count++] = eye.Background;
                types[count] = typeof(Camera);
                properties[count++] = eye.Camera;
                // ToolBars, Grids and OriginSymbols are declared as arrays, so the constructor
                // lookup needs array parameters in slots 4, 10 and 11.
                types[count] = typeof(ToolBar[]);
                properties[count++] = eye.ToolBars;
                types[count] = typeof(displayType);
                properties[count++] = eye.DisplayMode;
                // Slots 6 to 9 are four bool switches; because they share a type, their order
                // alone ties each one to its parameter.
                types[count] = typeof(bool);
                properties[count++] = eye.ShowLabels;
                types[count] = typeof(bool);
                properties[count++] = eye.AutoHideLabels;
                types[count] = typeof(bool);
                properties[count++] = eye.ShowVertices;
                types[count] = typeof(bool);
                properties[count++] = eye.ShowVertexIndices;
                types[count] = typeof(Grid[]);
                properties[count++] = eye.Grids;
                types[count] = typeof(OriginSymbol[]);
                properties[count++] = eye.OriginSymbols;
                types[count] = typeof(bool);
                properties[count++] = eye.SortLabels;
                // Slots 13 to 16 carry the rotate, zoom, pan and navigation settings objects, slot
                // 17 the saved views manager, and slot 18 the initial view.
                types[count] = typeof(RotateSettings);
                properties[count++] = eye.Rotate;
                types[count] = typeof(ZoomSettings);
                properties[count++] = eye.Zoom;
                types[count] = typeof(PanSettings);
                properties[count++] = eye.Pan;
                types[count] = typeof(NavigationSettings);
                properties[count++] = eye.Navigation;
                types[count] = typeof(Viewport.SavedViewsManager);
                properties[count++] = eye.SavedViews;
                types[count] = typeof(viewType);
                properties[count++] = eye.InitialView;

                // False asks the serializer to emit the Viewport's remaining properties after the
                // constructor call.
                return new InstanceDescriptor(typeof(Viewport).GetConstructor(types), properties, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
