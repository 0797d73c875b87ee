/*
 * Describes a Viewport as an InstanceDescriptor so a designer can write a constructor call that
 * recreates it. ConvertTo copies 22 properties into parallel type and value arrays in the
 * constructor's parameter order, then looks up that constructor by the type array. No
 * CreateInstance override is present, so property grid edits keep the base converter's handling.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using System.ComponentModel.Design.Serialization;
using System.Reflection;

namespace devDept.Eyeshot.Control.Converters
{
	public class ViewportConverter : ExpandableObjectConverter
	{
		public ViewportConverter(): base() {}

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
			if (value is Viewport && destinationType == typeof(InstanceDescriptor))
			{
				Viewport v = (Viewport)value;
		
				// The two arrays must have one slot per constructor parameter. This count has to
				// match the 22 assignments below.
				const int constructorValuesCount = 22;
				object[] constructorValues = new object[constructorValuesCount];
				Type[] constructorTypes = new Type[constructorValuesCount];

				int i = 0;

				constructorTypes[i] = typeof(Point);
				constructorValues[i++] = v.Location;

				constructorTypes[i] = typeof(Size);
				constructorValues[i++] = v.Size;

				constructorTypes[i] = typeof(BackgroundSettings);
				constructorValues[i++] = v.Background;

				constructorTypes[i] = typeof(devDept.Eyeshot.Camera);
				constructorValues[i++] = v.Camera;
				
				// The array properties (ToolBars, Legends, Grids, OriginSymbols) are matched as
				// array-typed parameters, so their exact element types matter for the lookup.
				constructorTypes[i] = typeof(ToolBar[]);
				constructorValues[i++] = v.ToolBars;

				constructorTypes[i] = typeof(Legend[]);
				// An empty Legends array is replaced by a one-element array holding a hidden
				// Legend. A zero-length array becomes one invisible legend, while null and
				// non-empty arrays pass through unchanged.
				constructorValues[i++] = ((v.Legends != null) && (v.Legends.Length == 0)) ? new Legend[]{ new Legend{ Visible = false } } : v.Legends;


				constructorTypes[i] = typeof(Histogram);
				constructorValues[i++] = v.Histogram;
				
				constructorTypes[i] = typeof(devDept.Eyeshot.displayType);
				constructorValues[i++] = v.DisplayMode;

				constructorTypes[i] = typeof(bool);
				constructorValues[i++] = v.ShowLabels;

				constructorTypes[i] = typeof(bool);
				constructorValues[i++] = v.ShowVertices;

				constructorTypes[i] = typeof(bool);
				constructorValues[i++] = v.ShowVertexIndices;

				constructorTypes[i] = typeof(Grid[]);
				constructorValues[i++] = v.Grids;

				constructorTypes[i] = typeof(OriginSymbol[]);
				constructorValues[i++] = v.OriginSymbols;

				constructorTypes[i] = typeof(bool);
				constructorValues[i++] = v.SortLabels;

				constructorTypes[i] = typeof(RotateSettings);
				constructorValues[i++] = v.Rotate;

				constructorTypes[i] = typeof(ZoomSettings);
				constructorValues[i++] = v.Zoom;

				constructorTypes[i] = typeof(PanSettings);
				constructorValues[i++] = v.Pan;

				constructorTypes[i] = typeof(NavigationSettings);
				constructorValues[i++] = v.Navigation;

				constructorTypes[i] = typeof(CoordinateSystemIcon);
				constructorValues[i++] = v.CoordinateSystemIcon;

				constructorTypes[i] = typeof(ViewCubeIcon);
				constructorValues[i++] = v.ViewCubeIcon;

				constructorTypes[i] = typeof(devDept.Eyeshot.viewType);
				constructorValues[i++] = v.InitialView;

				constructorTypes[i] = typeof(ScaleBar);
				constructorValues[i++] = v.ScaleBar;

				
				// GetConstructor needs the exact parameter type sequence built above. A changed
				// Viewport constructor signature must be mirrored here, or the lookup returns
				// null.
				ConstructorInfo ci = typeof(Viewport).GetConstructor(constructorTypes);
				return new InstanceDescriptor(ci, constructorValues, false);

			}
			// Values that are not a Viewport, or targets other than InstanceDescriptor, go to the
			// base converter.
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
