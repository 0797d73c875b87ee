/*
 * Lets designer code serialization write a Legend as one 18-argument constructor call, and
 * rebuilds a Legend from a dictionary of property values. CanConvertTo reports InstanceDescriptor
 * support, and ConvertTo then fills parallel type and value arrays in the order of a public Legend
 * constructor. The arrays carry the ends of Values, the texts, layout, flags, three colors, two
 * fonts, the color table and two trailing flags. CreateInstance reads the same eighteen values
 * back by key, turning brushes back into colors through RenderContextUtility.ConvertColor. It
 * skips all of this when the dictionary already holds a Legend under its first key.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Globalization;

namespace devDept.Eyeshot.Control.Converters
{
	/// <summary>
	/// Summary description for LegendConverter.
	/// </summary>
	public class LegendConverter : System.ComponentModel.ExpandableObjectConverter
	{
		#region Constructor

		public LegendConverter()
		{
		}

		#endregion //Constructor

		#region Public Methods

        /// <summary>
        /// Code serializers call this before ConvertTo to learn whether a constructor description
        /// is available.
        /// </summary>
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Type destinationType)
		{
			// Only InstanceDescriptor is added here; string and other targets stay with
			// ExpandableObjectConverter.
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
		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
		{
			// Any other value or destination falls through to the base conversion at the end.
			if (value is Legend && destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
			{
				Legend le = (Legend)value;

				// n must equal the parameter count of the Legend constructor being described; the
				// last write lands at index 17.
				const int n = 18;
				object[] args = new object[n];
				Type[] types = new Type[n];

				// i advances after each slot, so types[k] and args[k] always describe the same
				// constructor parameter k.
				int i = 0;

				types[i] = typeof(double);
				// Only the first and last entries of Values go into the call; with a single entry,
				// both arguments carry the same number.
				args[i++] = le.Values[0];

				types[i] = typeof(double);
				args[i++] = le.Values[le.Values.Length-1];

				types[i] = typeof(string);
				args[i++] = le.Title;

				// -----

				types[i] = typeof(string);
				args[i++] = le.Subtitle;

				types[i] = typeof(Point);
				args[i++] = le.Position;

				types[i] = typeof(Size);
				args[i++] = le.ItemSize;

				// -----

				types[i] = typeof(bool);
				args[i++] = le.IsSlave;


				types[i] = typeof(bool);
				args[i++] = le.Visible;

				types[i] = typeof(bool);
				args[i++] = le.AlignValuesRight;

				types[i] = typeof(string);
				args[i++] = le.FormatString;

				// -----

				types[i] = typeof(Color);
				// The call stores the three colors typed as Color, so each passes through
				// ConvertColor here; CreateInstance makes the reverse trip from Brush.
				args[i++] = devDept.Graphics.RenderContextUtility.ConvertColor(le.TextBackgroundColor);

				types[i] = typeof(Color);
				args[i++] = devDept.Graphics.RenderContextUtility.ConvertColor(le.TitleColor);

				types[i] = typeof(Color);
				args[i++] = devDept.Graphics.RenderContextUtility.ConvertColor(le.TextColor);

				// -----

				types[i] = typeof(Font);
				args[i++] = le.TitleFont;

				types[i] = typeof(Font);
				args[i++] = le.TextFont;

				// The color table is passed as the collection object itself, typed as an
				// ObservableCollection of WPF brushes so GetConstructor matches that parameter.
				types[i] = typeof(System.Collections.ObjectModel.ObservableCollection<System.Windows.Media.Brush>);
				args[i++] = le.ColorTable;

				// -----

				types[i] = typeof(bool);
				args[i++] = le.Lighting;

                types[i] = typeof(bool);
                args[i++] = le.AlignValuesVerticalMiddle;

                // GetConstructor needs an exact type match in this order, otherwise it returns
                // null. The false argument marks the description incomplete, so the serializer may
                // also write properties the constructor does not cover.
                return new InstanceDescriptor(typeof(Legend).GetConstructor(types), args, false);

			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Creates an instance of this type given a set of property values for the object.
		/// </summary>
		/// <param name="context">The context</param>
		/// <param name="propertyValues">The property values</param>
		public override object CreateInstance(System.ComponentModel.ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// When the dictionary holds an existing Legend under this key, it is returned
			// unchanged and the other entries are not read.
			Legend le = (Legend)propertyValues[StringTable.lha(873863283)];

			if (le == null)
			{
				// Otherwise every entry is cast directly, so a missing entry of a value type
				// unboxes null and throws; the argument order mirrors ConvertTo.
				le = new Legend((double)propertyValues[StringTable.lha(873984393)],
                                (double)propertyValues[StringTable.lha(873984503)],
                                (string)propertyValues[StringTable.lha(873907796)],
                                (string)propertyValues[StringTable.lha(873982680)],
                                (Point)propertyValues[StringTable.lha(873985759)],
                                (Size)propertyValues[StringTable.lha(873982667)],
                                (bool)propertyValues[StringTable.lha(873982778)],
                                (bool)propertyValues[StringTable.lha(873984434)],
                                (bool)propertyValues[StringTable.lha(873982756)],
                                (string)propertyValues[StringTable.lha(873982693)],
                                devDept.Graphics.RenderContextUtility.ConvertColor((System.Windows.Media.Brush)propertyValues[StringTable.lha(873982751)]),
                                devDept.Graphics.RenderContextUtility.ConvertColor((System.Windows.Media.Brush)propertyValues[StringTable.lha(873982837)]),
                                devDept.Graphics.RenderContextUtility.ConvertColor((System.Windows.Media.Brush)propertyValues[StringTable.lha(873982636)]),
                                (Font)propertyValues[StringTable.lha(873982826)],
                                (Font)propertyValues[StringTable.lha(873982810)],
                                (System.Collections.ObjectModel.ObservableCollection<System.Windows.Media.Brush>)propertyValues[StringTable.lha(873982789)],
                                (bool)propertyValues[StringTable.lha(873985742)],
                                (bool)propertyValues[StringTable.lha(873982906)]);
			}

			return le;
		}

        #endregion //Public Methods
    }
}
