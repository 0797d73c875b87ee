/*
 * Draws a vertical color-scale legend: each brush of a color table fills one band, and the bands
 * are labelled with evenly spaced values between Min and Max, under a title and an optional
 * subtitle. Most settings are WPF dependency properties whose change callbacks copy the value into
 * a private field and set the dirty flag. On the next render-context draw, DrawCore sees that flag
 * and rebuilds the cached text textures. DrawGdi uses the same DrawCore layout but paints straight
 * onto a System.Drawing Graphics, with scaling and an origin offset. Each draw also stores the
 * legend's bounds for GetBounds and GetThumbnail. Fonts come from the legend's own local values
 * or, failing that, from the environment that owns the parent viewport.
 */
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using SysMath = System.Math;
using Brush = System.Windows.Media.Brush;
using FontFamily = System.Windows.Media.FontFamily;
using FontStyle = System.Windows.FontStyle;

namespace devDept.Eyeshot
{
	/// <summary>
	/// A viewport overlay that keeps a value array with one more entry than the color table has
	/// brushes. Property changes mark it dirty so cached textures are rebuilt lazily, and both
	/// drawing paths go through DrawCore.
	/// </summary>
	[Serializable]
    [System.ComponentModel.TypeConverter(typeof(devDept.Eyeshot.Converters.LegendConverter))]
    public class Legend : UserInterfaceBase, ICloneable, IUserInterfaceElement
	{
        #region Fields

        /// <summary>
        /// GPU textures holding the rendered title, the subtitle and one label per entry of values.
        /// CreateTextures builds them and DeleteTextures disposes them; only the render-context
        /// path reads them.
        /// </summary>
        private TextureBase titleTexture;
        private TextureBase subtitleTexture;
        /// <summary>
        /// Indexed like values, so textTextures[i] holds the formatted label for values[i].
        /// </summary>
        private TextureBase[] textTextures;
        /// <summary>
        /// Mirror of the ColorTable dependency property. OnColorTableChanged keeps it so it can
        /// detach the CollectionChanged handler from the old collection when a new one is assigned.
        /// </summary>
        private ObservableCollection<Brush> _colorTable;
        /// <summary>
        /// Band boundaries from SetRange: values[0] is Min, the last entry is Max, and there is one
        /// more entry than the color table has brushes, or two entries when the table is null or
        /// empty.
        /// </summary>
        private double[] values;
        /// <summary>
        /// Plain backing field rather than a dependency property. DrawCore reads it on every draw,
        /// so changing it never marks the textures dirty.
        /// </summary>
        private System.Drawing.Point _position;
        private System.Drawing.Size _itemSize;
        private bool _visible;
        private string _formatString;
        private bool _alignValuesRight;
        private bool _alignValuesVerticalMiddle;
        private System.Drawing.Color _textBackgroundColor;
        private System.Drawing.Color _textColor;
        private System.Drawing.Color _titleColor;
        /// <summary>
        /// The internal fonts are rebuilt from the effective font settings by UpdateTextFont and
        /// UpdateTitleFont; the Effective* getters prefer the user font when one is present.
        /// </summary>
        private Font _internalTextFont;
        private Font _userTextFont;
        private Font _internalTitleFont;
        private Font _userTitleFont;
        /// <summary>
        /// Mirror of the Lighting dependency property. OnLightingChanged compares against it so
        /// that only real changes mark the legend dirty.
        /// </summary>
        private bool _lighting = true;
        /// <summary>
        /// Draggable area of the legend in viewport coordinates. DrawCore sets its location and
        /// size, GetBounds offsets it by the viewport location, and GetThumbnail moves it
        /// temporarily.
        /// </summary>
        private Rectangle boundsInViewport;
        /// <summary>
        /// Full extent of the drawn legend, bands and widest label included, computed at the end of
        /// DrawCore.
        /// </summary>
        private Rectangle fullBounds;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor for XAML.
        /// </summary>
        public Legend() : this(DefaultMin, DefaultMax, DefaultTitle, DefaultSubtitle, DefaultPosition, DefaultItemSize, DefaultIsSlave, DefaultVisible, DefaultAlignValuesRight, DefaultFormatString, DefaultTextBackgroundColor, DefaultTitleColor, DefaultTextColor, DefaultTitleFont, DefaultTextFont, DefaultColorTable, true, DefaultAlignValuesVerticalMiddle)
        {
        }

        /// <summary>
        /// Uses the given color table with Lighting off, so this legend is drawn with colors that
        /// contrast with the viewport background rather than with TitleColor and TextColor.
        /// </summary>
        public Legend(ObservableCollection<Brush> colorTable) : this(DefaultMin, DefaultMax, DefaultTitle, DefaultSubtitle, DefaultPosition, DefaultItemSize, DefaultIsSlave, DefaultVisible, DefaultAlignValuesRight, DefaultFormatString, DefaultTextBackgroundColor, DefaultTitleColor, DefaultTextColor, DefaultTitleFont, DefaultTextFont, colorTable, false, DefaultAlignValuesVerticalMiddle)
        {
        }

        /// <summary>
        /// Copy constructor. The colors are read from the System.Drawing mirror fields, and SetData
        /// converts them back into brushes.
        /// </summary>
        protected Legend(Legend another) : this(another.Min, another.Max, another.Title, another.Subtitle, another.Position, another.ItemSize, another.IsSlave, another.Visible, another.AlignValuesRight, another.FormatString, another._textBackgroundColor, another._titleColor, another._textColor, another.EffectiveTitleFont, another.EffectiveTextFont, another.ColorTable, another.Lighting, another.AlignValuesVerticalMiddle)
		{
		}

		#endregion

		#region Dependency Properties

		#region ColorTable

		/// <summary>
		/// The metadata default is the nine-color table built once at registration. Each
		/// constructor still assigns its own collection through SetData.
		/// </summary>
		public static readonly DependencyProperty ColorTableProperty = DependencyProperty.Register("ColorTable", typeof(ObservableCollection<Brush>), typeof(Legend), new FrameworkPropertyMetadata(DefaultColorTable, OnColorTableChanged));

        /// <summary>
        /// Starts true so that the first render-context draw builds the textures. Callbacks for
        /// properties baked into textures set it again, and DrawCore clears it after
        /// CreateTextures.
        /// </summary>
        internal bool dirty = true;

        /// <summary>
        /// Multiplier for the title size when TitleFontSize has no local value; with FontSize 10
        /// the title is 15.
        /// </summary>
        private double _titleSizeFactor = 1.5;

        /// <summary>
        /// The legend's color table.
        /// </summary>
        [Description("The legend's color table.")]
        public ObservableCollection<Brush> ColorTable
		{
			get
			{
                return (ObservableCollection<Brush>)GetValue(ColorTableProperty);
			}
            set
			{
                SetCurrentValue(ColorTableProperty, value);
			}
		}

		/// <summary>
		/// Event when the value of the ColorTable property changes.
		/// </summary>
		private static void OnColorTableChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			Legend legend = (Legend)obj;
			ObservableCollection<Brush> newValue = (ObservableCollection<Brush>)e.NewValue;

            // Detach from the previous collection first, or edits to a table that is no longer
            // used would keep calling SetRange on this legend.
            if (legend._colorTable != null)
            {
                legend._colorTable.CollectionChanged -= legend.colorTable_CollectionChanged;
            }

			legend._colorTable = newValue;

            if (newValue != null)
            {
                // Resizes values to the new table's Count + 1 while keeping the current first and
                // last values, so Min and Max survive the swap.
                legend.SetRange(legend.values[0], legend.values[legend.values.Length - 1]);
                // Hooked after the resize so that later additions or removals in the same
                // collection trigger SetRange again through colorTable_CollectionChanged.
                newValue.CollectionChanged += legend.colorTable_CollectionChanged;
            }

			legend.RaisePropertyChangedEvent(legend, e.Property);
		}

        internal void ResetColorTable()
        {
            ColorTable = DefaultColorTable;
        }

        /// <summary>
        /// Compares two tables item by item by the ARGB value of each converted brush. Tables of
        /// different length are never equal.
        /// </summary>
        private bool ColorTableAreEqual(ObservableCollection<Brush> first, ObservableCollection<Brush> second)
        {
            if (first.Count != second.Count)
            {
                return false;
            }

            for (int i = 0; i < first.Count; i++)
            {
                if (RenderContextUtility.ConvertColor(first[i]).ToArgb() != RenderContextUtility.ConvertColor(second[i]).ToArgb())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Read-only view of the band boundaries, returned as the live array rather than a copy.
        /// </summary>
        [Browsable(false)]
        public double[] Values
        {
            get
            {
                return values;
            }
        }

        /// <summary>
        /// Formats values[n] as argument {0} of the FormatString composite format. Texture
        /// creation, GDI drawing and right-alignment measuring all use it, so an override changes
        /// every label at once.
        /// </summary>
        protected virtual string GetStringValue(int n)
        {
            return string.Format(FormatString, values[n]);
        }

        #endregion

        #region Min / Max

        /// <summary>
        /// Updates the internal values array.
        /// </summary>
        public void SetRange(double min, double max)
        {
            int numValues;

            // The array is reused when its length already matches Count + 1; otherwise it is
            // reallocated.
            if (values == null || values.Length != ColorTable.Count + 1)
            {
                // With no brushes there are still two values, min and max.
                if (ColorTable == null || ColorTable.Count == 0)
                {
                    numValues = 2;
                }
                else
                {
                    // One boundary more than there are bands: nine brushes give 10 values.
                    numValues = ColorTable.Count + 1;
                }

                values = new double[numValues];
            }

            int numV = values.Length;
            values[0] = min;
            values[numV - 1] = max;

            // Example: min 0, max 100 and 10 values give a step of 100/9 ≈ 11.11, so the values
            // are 0, 11.11, 22.22 and so on up to 100. A min above max gives a negative step and a
            // descending scale.
            double step = (max - min) / (numV - 1);

            // Only the inner entries are accumulated; the last entry keeps max exactly, so
            // rounding in the running sum never moves it.
            for (int i = 1; i < numV - 1; i++)
            {
                values[i] = values[i - 1] + step;
            }

            // Pushes the range back into the dependency properties. OnMinChanged and OnMaxChanged
            // then find values already equal and return without recursing.
            SetCurrentValue(MinProperty, values[0]);
            SetCurrentValue(MaxProperty, values[numV - 1]);

            // The labels change with the range, so the label textures must be rebuilt.
            dirty = true;
        }

        #endregion

        #endregion

        #region Defaults

        /// <summary>
        /// Every access builds a fresh nine-color collection, because RedToBlue9 constructs a new
        /// one each time.
        /// </summary>
        private static ObservableCollection<Brush> DefaultColorTable
        {
            get { return RedToBlue9; }
        }

        /// <summary>
        /// Kept as int; ShouldSerializeMin compares it with the double Min after widening.
        /// </summary>
        private static int DefaultMin
        {
            get { return 0; }
        }

        private static int DefaultMax
        {
            get { return 100; }
        }

        private static string DefaultTitle
        {
            get { return "Title"; }
        }

        private static string DefaultSubtitle
        {
            get { return "Subtitle"; }
        }

        private static System.Drawing.Point DefaultPosition
        {
            get { return new System.Drawing.Point(24, 24); }
        }

        private static System.Drawing.Size DefaultItemSize
        {
            get { return new System.Drawing.Size(10, 30); }
        }

        private static bool DefaultIsSlave
        {
            get { return true; }
        }

        private static bool DefaultVisible
        {
            get { return true; }
        }

        private static System.Drawing.Color DefaultTextBackgroundColor
        {
            get { return System.Drawing.Color.Transparent; }
        }

        private static System.Drawing.Color DefaultTitleColor
        {
            get { return System.Drawing.Color.Black; }
        }

        private static System.Drawing.Color DefaultTextColor
        {
            get { return System.Drawing.Color.Black; }
        }

        /// <summary>
        /// Two points larger than the environment default font and bold. The font is created anew
        /// on each access.
        /// </summary>
        private static System.Drawing.Font DefaultTitleFont
        {
            get { return new System.Drawing.Font(EnvironmentBase.GetDefaultFont().FontFamily, EnvironmentBase.GetDefaultFont().Size + 2.0f, System.Drawing.FontStyle.Bold); }
        }

        private static System.Drawing.Font DefaultTextFont
        {
            get { return EnvironmentBase.GetDefaultFont(); }
        }

        private static bool DefaultAlignValuesVerticalMiddle
        {
            get { return false; }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Full constructor; all the shorter constructors funnel into it through SetData.
        /// </summary>
        public Legend(double min, double max, string title, string subtitle, System.Drawing.Point position, System.Drawing.Size itemSize, bool slave, bool visible, bool alignRight, string formatString, System.Drawing.Color textBackgroundColor, System.Drawing.Color titleColor, System.Drawing.Color textColor, System.Drawing.Font titleFont, System.Drawing.Font textFont, ObservableCollection<Brush> colorTable, bool lighting, bool alignVerticalMiddle)
        {
            SetData(min, max, title, subtitle, position, itemSize, slave, visible, alignRight, formatString, textBackgroundColor, titleColor, textColor, titleFont, textFont, colorTable, lighting, alignVerticalMiddle);
        }

        private void SetData(double min, double max, string title, string subtitle, System.Drawing.Point position, System.Drawing.Size itemSize, bool slave, bool visible, bool alignRight, string formatString, System.Drawing.Color textBackgroundColor, System.Drawing.Color titleColor, System.Drawing.Color textColor, System.Drawing.Font titleFont, System.Drawing.Font textFont, ObservableCollection<Brush> colorTable, bool lighting, bool alignVerticalMiddle)
        {
            //This way which values Array is created based on number of brush
            SetRange(min, max);

            // Position is a plain property, so assigning it only raises a change event with a null
            // property.
            Position = position;
            FormatString = formatString;
            Title = title;
            Subtitle = subtitle;
            ItemSize = itemSize;
            IsSlave = slave;
            Visible = visible;
            AlignValuesRight = alignRight;
            AlignValuesVerticalMiddle = alignVerticalMiddle;
            // The colors arrive as System.Drawing colors and are stored as WPF brushes. The change
            // callbacks convert them back into the mirror fields that drawing uses.
            TextBackgroundColor = RenderContextUtility.ConvertColor(textBackgroundColor);
            TextColor = RenderContextUtility.ConvertColor(textColor);
            TitleColor = RenderContextUtility.ConvertColor(titleColor);
            // Assigned after SetRange has created values, because OnColorTableChanged reads
            // values[0] and the last entry of values.
            ColorTable = colorTable;
            Lighting = lighting;
        }

		#endregion

		#region Properties

		/// <summary>
		/// Legend minimum value.
		/// </summary>
		[Description("Legend minimum value.")]
		public double Min
		{
			get
			{
                return (double)GetValue(MinProperty);
			}
            set
			{
                SetCurrentValue(MinProperty, value);
			}
		}

		public static readonly DependencyProperty MinProperty = DependencyProperty.Register("Min", typeof(double), typeof(Legend), new FrameworkPropertyMetadata(0.0, OnMinChanged));

		/// <summary>
		/// Event when the value of the Min property changes.
		/// </summary>
		private static void OnMinChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			Legend legend = (Legend)obj;
			double newValue = (double)e.NewValue;

			// Only a real change resizes the range. This check also stops the re-entry caused by
			// SetRange writing MinProperty back.
			if (legend.values[0] != newValue)
			{
                // The current last value is kept as Max, so changing Min redistributes only the
                // inner boundaries.
                legend.SetRange(newValue, legend.values[legend.values.Length - 1]);
                legend.RaisePropertyChangedEvent(legend, e.Property);
			}
		}

		/// <summary>
		/// Checks if the value of the Min property is the default.
		/// </summary>
		private bool ShouldSerializeMin()
		{
            return Min != DefaultMin;
        }

        /// <summary>
        /// Sets the value of the Min property to the default.
        /// </summary>
        private void ResetMin()
		{
            Min = DefaultMin;
        }
        /// <summary>
        /// Legend maximum value.
        /// </summary>
        [Description("Legend maximum value.")]
        public double Max
		{
			get
			{
                return (double)GetValue(MaxProperty);
			}
            set
			{
                SetCurrentValue(MaxProperty, value);
			}
		}

		public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Max", typeof(double), typeof(Legend), new FrameworkPropertyMetadata(0.0, OnMaxChanged));

		/// <summary>
		/// Event when the value of the Max property changes.
		/// </summary>
		private static void OnMaxChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			Legend legend = (Legend)obj;
			double newValue = (double)e.NewValue;

			// Same guard as OnMinChanged, applied to the last value; it also absorbs the
			// write-back from SetRange.
			if (legend.values[legend.values.Length - 1] != newValue)
			{
                legend.SetRange(legend.values[0], newValue);
                legend.RaisePropertyChangedEvent(legend, e.Property);
			}
		}

		/// <summary>
		/// Checks if the value of the Max property is the default.
		/// </summary>
		private bool ShouldSerializeMax()
		{
            return Max != DefaultMax;
        }

        /// <summary>
        /// Sets the value of the Max property to the default.
        /// </summary>
        private void ResetMax()
		{
            Max = DefaultMax;
        }
        /// <summary>
        /// Legend's title.
        /// </summary>
        [Description("Legend's title.")]
        public string Title
		{
			get
			{
                return (string)GetValue(TitleProperty);
			}
			set
			{
                SetCurrentValue(TitleProperty, value);
            }
		}

		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(Legend), new FrameworkPropertyMetadata(DefaultTitle, OnTitleChanged));
		
		/// <summary>
		/// Event when the value of the Title property changes.
		/// </summary>
		private static void OnTitleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			Legend legend = (Legend)obj;
			string newValue = (string)e.NewValue;

			// The title is baked into a texture, so a change sets dirty and the next
			// render-context draw rebuilds it.
			if (legend._title != newValue)
			{
                legend.dirty = true;
                legend._title = newValue;
                legend.RaisePropertyChangedEvent(legend, e.Property);
            }
		}

		/// <summary>
		/// Checks if the value of the Title property is the default.
		/// </summary>
		private bool ShouldSerializeTitle()
		{
            return Title != DefaultTitle;
        }

        /// <summary>
        /// Sets the value of the Title property to the default.
        /// </summary>
        private void ResetTitle()
		{
            Title = DefaultTitle;
        }

		private string _title = DefaultTitle;

        /// <summary>
        /// Legend's subtitle.
        /// </summary>
        [Description("Legend's subtitle.")]
        public string Subtitle
		{
			get
			{
                return (string)GetValue(SubtitleProperty);
			}
            set
			{
                SetCurrentValue(SubtitleProperty, value);
			}
		}

		public static readonly DependencyProperty SubtitleProperty = DependencyProperty.Register("Subtitle", typeof(string), typeof(Legend), new FrameworkPropertyMetadata(DefaultSubtitle, OnSubtitleChanged));
		
		/// <summary>
		/// Event when the value of the Subtitle property changes.
		/// </summary>
		private static void OnSubtitleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			Legend legend = (Legend)obj;
			string newValue = (string)e.NewValue;

			if (legend._subTitle != newValue)
			{
                legend.dirty = true;
                legend._subTitle = newValue;
                legend.RaisePropertyChangedEvent(legend, e.Property);
            }
        }

		/// <summary>
		/// Checks if the value of the Subtitle property is the default.
		/// </summary>
		private bool ShouldSerializeSubtitle()
		{
            return Subtitle != DefaultSubtitle;
        }

        /// <summary>
        /// Sets the value of the Subtitle property to the default.
        /// </summary>
        private void ResetSubtitle()
		{
            Subtitle = DefaultSubtitle;
        }

		private string _subTitle = DefaultSubtitle;

        /// <summary>
        /// If true, the legend min and max values are set automatically.
        /// </summary>
        [Description("If true, the legend min and max values are set automatically.")]
        public bool IsSlave
        {
            get
            {
                return (bool)GetValue(IsSlaveProperty);
            }
            set
            {
                SetCurrentValue(IsSlaveProperty, value);
            }
        }

        public static readonly DependencyProperty IsSlaveProperty = DependencyProperty.Register("IsSlave", typeof(bool), typeof(Legend), new FrameworkPropertyMetadata(DefaultIsSlave, OnIsSlaveChanged));
        
		/// <summary>
		/// Event when the value of the IsSlave property changes.
		/// </summary>
		private static void OnIsSlaveChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			Legend legend = (Legend)obj;
			bool newValue = (bool)e.NewValue;

			// Only flips the mirror and marks the legend dirty; nothing in this class uses
			// _isSlave when drawing.
			if (legend._isSlave != newValue)
			{
                legend.dirty = true;
                legend._isSlave = newValue;
                legend.RaisePropertyChangedEvent(legend, e.Property);
            }
        }

		/// <summary>
		/// Checks if the value of the IsSlave property is the default.
		/// </summary>
		private bool ShouldSerializeIsSlave()
		{
            return IsSlave != DefaultIsSlave;
        }

        /// <summary>
        /// Sets the value of the IsSlave property to the default.
        /// </summary>
        private void ResetIsSlave()
		{
            IsSlave = DefaultIsSlave;
        }

		private bool _isSlave = true;

        /// <summary>
        /// Sets the position without raising PropertyChanged, for callers that move the legend and
        /// must not trigger a change notification.
        /// </summary>
        internal void SetPositionField(System.Drawing.Point position)
        {
            _position = position;
        }

        /// <summary>
        /// Top left corner position.
        /// </summary>
        [Description("Top left corner position.")]
        public System.Drawing.Point Position
        {
            get
            {
                return _position;
            }
            set
            {
                SetPositionField(value);
                // The event carries a null property because Position has no dependency property to
                // report.
                RaisePropertyChangedEvent(this, null);
            }
        }

        /// <summary>
        /// Checks if the value of the Position property is the default.
        /// </summary>
        private bool ShouldSerializePosition()
        {
            return Position != DefaultPosition;
        }

        /// <summary>
        /// Sets the value of the Position property to the default.
        /// </summary>
        private void ResetPosition()
        {
            Position = DefaultPosition;
        }

        /// <summary>
        /// Size of each color rectangle.
        /// </summary>
        [Description("Size of each color rectangle.")]
        public System.Drawing.Size ItemSize
        {
            get
            {
                return (System.Drawing.Size)GetValue(ItemSizeProperty);
            }
            set
            {
                SetCurrentValue(ItemSizeProperty, value);
            }
        }

        public static readonly DependencyProperty ItemSizeProperty = DependencyProperty.Register("ItemSize", typeof(System.Drawing.Size), typeof(Legend), new FrameworkPropertyMetadata(DefaultItemSize, OnItemSizeChanged));
        
		/// <summary>
		/// Event when the value of the ItemSize property changes.
		/// </summary>
		private static void OnItemSizeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			Legend legend = (Legend)obj;
			System.Drawing.Size newValue = (System.Drawing.Size)e.NewValue;

            // ItemSize affects only layout, which DrawCore recomputes on every draw, so no texture
            // rebuild is requested.
            legend._itemSize = newValue;
            legend.RaisePropertyChangedEvent(legend, e.Property);
        }

        /// <summary>
        /// Checks if the value of the ItemSize property is the default.
        /// </summary>
        private bool ShouldSerializeItemSize()
		{
            return ItemSize != DefaultItemSize;
        }

        /// <summary>
        /// Sets the value of the ItemSize property to the default.
        /// </summary>
        private void ResetItemSize()
		{
            ItemSize = DefaultItemSize;
        }

        /// <summary>
        /// Visibility status.
        /// </summary>
        [Description("Visibility status.")]
        public bool Visible
        {
            get
            {
                return (bool)GetValue(VisibleProperty);
            }
            set
            {
                SetCurrentValue(VisibleProperty, value);
            }
        }

        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(Legend), new FrameworkPropertyMetadata(DefaultVisible, OnVisibleChanged));
        
		/// <summary>
		/// Event when the value of the Visible property changes.
		/// </summary>
		private static void OnVisibleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			Legend legend = (Legend)obj;
			bool newValue = (bool)e.NewValue;

            // Visibility does not change the legend's appearance, so dirty is left alone.
            if ((bool)e.OldValue != newValue)
            {
                legend._visible = newValue;
                legend.RaisePropertyChangedEvent(legend, e.Property);
            }
        }

        /// <summary>
        /// Checks if the value of the Visible property is the default.
        /// </summary>
        private bool ShouldSerializeVisible()
		{
            return Visible != DefaultVisible;
        }

        /// <summary>
        /// Sets the value of the Visible property to the default.
        /// </summary>
        private void ResetVisible()
		{
            Visible = DefaultVisible;
        }

        private static string DefaultFormatString
        {
            get { return Rendering.Strings.FormatString; }
        }

		/// <summary>
		/// Value's numeric format. Useful to change number format and decimal places.
		/// </summary>
		[Description("Value's numeric format. Useful to change number format and decimal places.")]
        public string FormatString
		{
			get
			{
                return (string)GetValue(FormatStringProperty);
			}
            set
			{
                SetCurrentValue(FormatStringProperty, value);
			}
		}

		public static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register("FormatString", typeof(string), typeof(Legend), new FrameworkPropertyMetadata(DefaultFormatString, OnFormatStringChanged));
		
		/// <summary>
		/// Event when the value of the FormatString property changes.
		/// </summary>
		private static void OnFormatStringChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			Legend legend = (Legend)obj;
			string newValue = (string)e.NewValue;

			// The number format changes every label texture, so dirty is set unconditionally, even
			// when the text comes out the same.
			legend.dirty = true;
            legend._formatString = newValue;
            legend.RaisePropertyChangedEvent(legend, e.Property);
        }

		/// <summary>
		/// Checks if the value of the FormatString property is the default.
		/// </summary>
		private bool ShouldSerializeFormatString()
		{
            return FormatString != DefaultFormatString;
        }

        /// <summary>
        /// Sets the value of the FormatString property to the default.
        /// </summary>
        private void ResetFormatString()
		{
            FormatString = DefaultFormatString;
        }

        private static bool DefaultAlignValuesRight
        {
            get { return false; }
        }

        /// <summary>
        /// If true, values are aligned right.
        /// </summary>
        [Description("If true, values are aligned right.")]
        public bool AlignValuesRight
        {
            get
            {
                return (bool)GetValue(AlignValuesRightProperty);
            }
            set
            {
                SetCurrentValue(AlignValuesRightProperty, value);
            }
        }

        public static readonly DependencyProperty AlignValuesRightProperty = DependencyProperty.Register("AlignValuesRight", typeof(bool), typeof(Legend), new FrameworkPropertyMetadata(DefaultAlignValuesRight, OnAlignValuesRightChanged));
        
		/// <summary>
		/// Event when the value of the AlignValuesRight property changes.
		/// </summary>
		private static void OnAlignValuesRightChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			Legend legend = (Legend)obj;
			bool newValue = (bool)e.NewValue;

			// Right alignment changes only placement, but dirty is still set, which causes a
			// texture rebuild on the next draw.
			legend.dirty = true;
            legend._alignValuesRight = newValue;
            legend.RaisePropertyChangedEvent(legend, e.Property);
        }

        /// <summary>
        /// Checks if the value of the AlignValuesRight property is the default.
        /// </summary>
        private bool ShouldSerializeAlignValuesRight()
		{
            return AlignValuesRight != DefaultAlignValuesRight;
        }

        /// <summary>
        /// Sets the value of the AlignValuesRight property to the default.
        /// </summary>
        private void ResetAlignValuesRight()
		{
            AlignValuesRight = DefaultAlignValuesRight;
        }

		/// <summary>
		/// If true, the values are vertically aligned to the middle of the color rectangles.
		/// </summary>
		[Description("If true, the values are vertically aligned to the middle of the color rectangles.")]
        public bool AlignValuesVerticalMiddle
		{
			get
			{
                return (bool)GetValue(AlignValuesVerticalMiddleProperty);
			}
			set
			{
                SetCurrentValue(AlignValuesVerticalMiddleProperty, value);
			}
		}

		public static readonly DependencyProperty AlignValuesVerticalMiddleProperty = DependencyProperty.Register("AlignValuesVerticalMiddle", typeof(bool), typeof(Legend), new FrameworkPropertyMetadata(DefaultAlignValuesVerticalMiddle, OnAlignValuesVerticalMiddleChanged));
		
		private static void OnAlignValuesVerticalMiddleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			Legend legend = (Legend)obj;
			bool newValue = (bool)e.NewValue;

			// Same handling as AlignValuesRight: the mirror is updated and the legend is marked
			// dirty.
			legend.dirty = true;
            legend._alignValuesVerticalMiddle = newValue;
            legend.RaisePropertyChangedEvent(legend, e.Property);
        }

        /// <summary>
        /// Text background color (supports semi-transparent colors).
        /// </summary>
        [Description("Text background color (supports semi-transparent colors).")]
        public Brush TextBackgroundColor
        {
            get
            {
                return (Brush)GetValue(TextBackgroundColorProperty);
            }
            set
            {
                SetCurrentValue(TextBackgroundColorProperty, value);
            }
        }

        public static readonly DependencyProperty TextBackgroundColorProperty = DependencyProperty.Register("TextBackgroundColor", typeof(Brush), typeof(Legend), new FrameworkPropertyMetadata(RenderContextUtility.ConvertColor(DefaultTextBackgroundColor), OnTextBackgroundColorChanged));

		/// <summary>
		/// Event when the value of the TextBackgroundColor property changes.
		/// </summary>
		private static void OnTextBackgroundColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			Legend legend = (Legend)obj;
			Brush newValue = (Brush)e.NewValue;

			// The brush is reduced to a System.Drawing color before comparing, so two different
			// brushes of the same color do not trigger a rebuild.
			if (legend._textBackgroundColor != RenderContextUtility.ConvertColor(newValue))
			{
                legend.dirty = true;
                legend._textBackgroundColor = RenderContextUtility.ConvertColor(newValue);
                legend.RaisePropertyChangedEvent(legend, e.Property);
            }
		}

		/// <summary>
		/// Checks if the value of the TextBackgroundColor property is the default.
		/// </summary>
		private bool ShouldSerializeTextBackgroundColor()
		{
            return !RenderContextUtility.AreEqual(TextBackgroundColor, DefaultTextBackgroundColor);
        }

        /// <summary>
        /// Sets the value of the TextBackgroundColor property to the default.
        /// </summary>
        private void ResetTextBackgroundColor()
		{
            TextBackgroundColor = RenderContextUtility.ConvertColor(DefaultTextBackgroundColor);
        }

		/// <summary>
		/// Value text color.
		/// </summary>
		[Description("Value text color.")]
        public Brush TextColor
		{
			get
			{
                return (Brush)GetValue(TextColorProperty);
			}
            set
			{
                SetCurrentValue(TextColorProperty, value);
			}
		}

		public static readonly DependencyProperty TextColorProperty = DependencyProperty.Register("TextColor", typeof(Brush), typeof(Legend), new FrameworkPropertyMetadata(RenderContextUtility.ConvertColor(DefaultTextColor), OnTextColorChanged));
		
		/// <summary>
		/// Event when the value of the TextColor property changes.
		/// </summary>
		private static void OnTextColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			Legend legend = (Legend)obj;
			Brush newValue = (Brush)e.NewValue;

			if (legend._textColor != RenderContextUtility.ConvertColor(newValue))
			{
                legend.dirty = true;
                legend._textColor = RenderContextUtility.ConvertColor(newValue);
                legend.RaisePropertyChangedEvent(legend, e.Property);
            }
		}

		/// <summary>
		/// Checks if the value of the TextColor property is the default.
		/// </summary>
		private bool ShouldSerializeTextColor()
		{
            return !RenderContextUtility.AreEqual(TextColor, DefaultTextColor);
        }

        /// <summary>
        /// Sets the value of the TextColor property to the default.
        /// </summary>
        private void ResetTextColor()
		{
            TextColor = RenderContextUtility.ConvertColor(DefaultTextColor);
        }

		#region TitleColor

		/// <summary>
		/// Title text color.
		/// </summary>
		[Description("Title text color.")]
        public Brush TitleColor
		{
			get
			{
                return (Brush)GetValue(TitleColorProperty);
			}
			set
			{
                SetCurrentValue(TitleColorProperty, value);
			}
		}

		public static readonly DependencyProperty TitleColorProperty = DependencyProperty.Register("TitleColor", typeof(Brush), typeof(Legend), new FrameworkPropertyMetadata(RenderContextUtility.ConvertColor(DefaultTitleColor), OnTitleColorChanged));
		
		/// <summary>
		/// Event when the value of the TitleColor property changes.
		/// </summary>
		private static void OnTitleColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			Legend legend = (Legend)obj;
			Brush newValue = (Brush)e.NewValue;

			if (legend._titleColor != RenderContextUtility.ConvertColor(newValue))
			{
                legend.dirty = true;
                legend._titleColor = RenderContextUtility.ConvertColor(newValue);
                legend.RaisePropertyChangedEvent(legend, e.Property);
            }
		}

		/// <summary>
		/// Checks if the value of the TitleColor property is the default.
		/// </summary>
		private bool ShouldSerializeTitleColor()
		{
            return !RenderContextUtility.AreEqual(TitleColor, DefaultTitleColor);
        }

        /// <summary>
        /// Sets the value of the TitleColor property to the default.
        /// </summary>
        private void ResetTitleColor()
		{
            TitleColor = RenderContextUtility.ConvertColor(DefaultTitleColor);
        }

		#endregion

		#region Font

		/// <summary>
		/// Value font.
		/// </summary>
		[Description("Value font.")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Font EffectiveTextFont
        {
            get
            {
                return _userTextFont ?? _internalTextFont;
            }
        }

		/// <summary>
		/// Text font family.
		/// </summary>
		[Description("Text font family.")]
        public FontFamily FontFamily
        {
            get
            {
                return (FontFamily)GetValue(FontFamilyProperty);
            }
            set
            {
                SetCurrentValue(FontFamilyProperty, value);
            }
        }

        internal FontFamily GetEffectiveFontFamily()
        {
            // When the property is data-bound, the bound value wins unless it is null; a null
            // bound value falls through to the parent environment's family.
            if (GetBindingExpression(FontFamilyProperty) != null)
            {
                if (FontFamily != null)
                    return FontFamily;
            }
            else if (ReadLocalValue(FontFamilyProperty) != DependencyProperty.UnsetValue && FontFamily != null)
            {
                return FontFamily;
            }

            // ParentViewport is assigned at the start of DrawCore, so before the first draw this
            // fallback is not reached and the registered default is used.
            if (ParentViewport != null && ParentViewport.Parent != null)
                return ParentViewport.Parent.GetEffectiveFontFamily();

            return FontFamily;
        }

        /// <summary>
        /// Text font style.
        /// </summary>
        [Description("Text font style.")]
        public FontStyle FontStyle
        {
            get
            {
                return (FontStyle)GetValue(FontStyleProperty);
            }
            set
            {
                SetCurrentValue(FontStyleProperty, value);
            }
        }

        internal FontStyle GetEffectiveFontStyle()
        {
            // Only a value that ReadLocalValue reports as local overrides the parent's style;
            // otherwise the environment's style is inherited.
            if (ReadLocalValue(FontStyleProperty) != DependencyProperty.UnsetValue)
            {
                return FontStyle;
            }

            if (ParentViewport != null && ParentViewport.Parent != null)
                return ParentViewport.Parent.GetEffectiveFontStyle();

            return FontStyle;
        }

        /// <summary>
        /// Text font weight.
        /// </summary>
        [Description("Text font weight.")]
        public FontWeight FontWeight
        {
            get
            {
                return (FontWeight)GetValue(FontWeightProperty);
            }
            set
            {
                SetCurrentValue(FontWeightProperty, value);
            }
        }

        internal FontWeight GetEffectiveFontWeight()
        {
            if (ReadLocalValue(FontWeightProperty) != DependencyProperty.UnsetValue)
            {
                return FontWeight;
            }

            if (ParentViewport != null && ParentViewport.Parent != null)
                return ParentViewport.Parent.GetEffectiveFontWeight();

            return FontWeight;
        }

        /// <summary>
        /// Text font size.
        /// </summary>
        [Description("Text font size.")]
        public double FontSize
        {
            get
            {
                return (double)GetValue(FontSizeProperty);
            }
            set
            {
                SetCurrentValue(FontSizeProperty, value);
            }
        }

        internal double GetEffectiveFontSize()
        {
            if (ReadLocalValue(FontSizeProperty) != DependencyProperty.UnsetValue)
            {
                return FontSize;
            }

            // Same fallback chain as style and weight: local value, then the parent environment,
            // then the registered default of 10.
            if (ParentViewport?.Parent != null)
                return ParentViewport.Parent.GetEffectiveFontSize();

            return FontSize;
        }

        /// <summary>
        /// The default family is the one of the environment default text font. The metadata default
        /// is created once when the class is initialized.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(Legend), new FrameworkPropertyMetadata(new FontFamily(DefaultTextFont.FontFamily.Name), OnFontChanged));
        public static readonly DependencyProperty FontStyleProperty = DependencyProperty.Register("FontStyle", typeof(FontStyle), typeof(Legend), new FrameworkPropertyMetadata(new FontStyle(), OnFontChanged));
        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(Legend), new FrameworkPropertyMetadata(new FontWeight(), OnFontChanged));
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(Legend), new FrameworkPropertyMetadata(10.0, OnFontChanged));
        
        /// <summary>
        /// Event when the value of any font property changes.
        /// </summary>
        private static void OnFontChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            Legend legend = (Legend)obj;

            // Only the text font is rebuilt here; the title font picks up family, style and weight
            // changes on the next draw, because DrawCore calls UpdateTitleFont each time.
            UpdateTextFont(legend);

            legend.RaisePropertyChangedEvent(legend, e.Property);
        }

        internal static void UpdateTextFont(Legend legend)
        {
            // Any user-supplied text font is disposed and cleared first, so the internal font
            // rebuilt below becomes the effective one.
            legend.DisposeUserTextFont();

            if (legend._userTextFont == null)
            {
                // A temporary font built from the four effective settings. It is compared with the
                // cached font and disposed at the end.
                Font newInternalFont = UtilityEx.GetFont(legend.GetEffectiveFontFamily(), legend.GetEffectiveFontStyle(), legend.GetEffectiveFontWeight(), legend.GetEffectiveFontSize());

                // Marks dirty only when the cached font really changed, which avoids rebuilding
                // textures on every draw.
                if (UpdateFont(newInternalFont, ref legend._internalTextFont))
                {
                    legend.dirty = true;
                }

                // UpdateFont keeps a clone, so the temporary font can be disposed whether or not
                // it replaced the cached one.
                newInternalFont.Dispose();
            }
        }

        private static bool UpdateFont(Font newFont, ref Font oldFont)
        {
            // A missing cache or a font that differs in family, style or height replaces the
            // cached font; an equal font leaves it untouched and returns false.
            if (oldFont == null || !FontsAreEqual(oldFont, newFont))
            {
                if (oldFont != null)
                    oldFont.Dispose();

                // A clone is stored because the caller disposes newFont right after this call.
                oldFont = (Font)newFont.Clone();
                return true;
            }

            return false;
        }

        private static bool FontsAreEqual(Font fontA, Font fontB)
        {
            // Fonts count as equal by family name, style and integer line Height. Two sizes that
            // produce the same Height do not force a texture rebuild.
            return fontA.FontFamily.Name == fontB.FontFamily.Name &&
            fontA.Style == fontB.Style &&
            fontA.Height == fontB.Height;
        }

        private bool ShouldSerializeTextFont()
		{
            // The font is serialized whenever any effective font exists, whether user-supplied or
            // internal.
            return EffectiveTextFont != null;
        }

        private void DisposeUserTextFont()
        {
            if (_userTextFont != null)
            {
                _userTextFont.Dispose();
                _userTextFont = null;
            }
        }

        /// <summary>
		/// Title font.
		/// </summary>
		[Description("Title font.")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Font EffectiveTitleFont
        {
            get
            {
                return _userTitleFont ?? _internalTitleFont;
            }
        }

        /// <summary>
        /// Text font size.
        /// </summary>
        [Description("Text font size.")]
        public double TitleFontSize
        {
            get
            {
                return (double)GetValue(TitleFontSizeProperty);
            }
            set
            {
                SetCurrentValue(TitleFontSizeProperty, value);
            }
        }

        internal double GetEffectiveTitleFontSize()
        {
            // Precedence: an explicit local TitleFontSize, then a local FontSize times 1.5, then
            // the parent environment's size times 1.5, then the own FontSize times 1.5. With no
            // settings this gives 10 × 1.5 = 15.
            if (ReadLocalValue(TitleFontSizeProperty) != DependencyProperty.UnsetValue)
            {
                return TitleFontSize;
            }

            if (ReadLocalValue(FontSizeProperty) != DependencyProperty.UnsetValue)
            {
                return FontSize * _titleSizeFactor;
            }

            if (ParentViewport?.Parent != null)
                return ParentViewport.Parent.GetEffectiveFontSize() * _titleSizeFactor;

            return FontSize * _titleSizeFactor;
        }

        /// <summary>
        /// NaN is only the registered default; the size is taken from TitleFontSize only when it
        /// has a local value.
        /// </summary>
        public static readonly DependencyProperty TitleFontSizeProperty = DependencyProperty.Register("TitleFontSize", typeof(double), typeof(Legend), new FrameworkPropertyMetadata(double.NaN, OnTitleFontChanged));

        /// <summary>
		/// Event when the value of any font property changes.
		/// </summary>
		private static void OnTitleFontChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            Legend legend = (Legend)obj;

            // Rebuilds only the title font, marking the legend dirty when the title font actually
            // changes.
            UpdateTitleFont(legend);

            legend.RaisePropertyChangedEvent(legend, e.Property);
        }

        internal static void UpdateTitleFont(Legend legend)
        {
            legend.DisposeUserTitleFont();

            if (legend._userTitleFont == null)
            {
                // Built like the text font, with family, style and weight shared, but sized by
                // GetEffectiveTitleFontSize.
                Font newInternalFont = UtilityEx.GetFont(legend.GetEffectiveFontFamily(), legend.GetEffectiveFontStyle(), legend.GetEffectiveFontWeight(), legend.GetEffectiveTitleFontSize());

                if (UpdateFont(newInternalFont, ref legend._internalTitleFont))
                {
                    legend.dirty = true;
                }

                newInternalFont.Dispose();
            }
        }

        private bool ShouldSerializeTitleFont()
		{
            return EffectiveTitleFont != null;
        }

        private void DisposeUserTitleFont()
        {
            if (_userTitleFont != null)
            {
                _userTitleFont.Dispose();
                _userTitleFont = null;
            }
        }

        #endregion

        #region Lighting

        /// <summary>
        /// When false, the UI element is drawn with a flat color.
        /// </summary>
        [Description("When false, the UI element is drawn with a flat color.")]
        public bool Lighting
        {
            get
            {
                return (bool)GetValue(LightingProperty);
            }
            set
            {
                SetCurrentValue(LightingProperty, value);
            }
        }

        public static readonly DependencyProperty LightingProperty = DependencyProperty.Register("Lighting", typeof(bool), typeof(Legend), new FrameworkPropertyMetadata(true, OnLightingChanged));
        
		/// <summary>
		/// Event when the value of the Lighting property changes.
		/// </summary>
		private static void OnLightingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            Legend legend = (Legend)obj;
            bool newValue = (bool)e.NewValue;

            if (legend._lighting != newValue)
            {
                legend._lighting = newValue;
                legend.dirty = true;
                legend.RaisePropertyChangedEvent(legend, e.Property);
            }
        }

        /// <summary>
        /// Checks if the value of the Lighting property is the default.
        /// </summary>
        private bool ShouldSerializeLighting()
        {
            // Serialized only when true, the opposite of what ResetLighting sets.
            return Lighting;
        }

        /// <summary>
        /// Turns lighting off.
        /// </summary>
        internal void ResetLighting()
        {
            // Resetting turns lighting off, so the legend falls back to colors that contrast with
            // the viewport background.
            Lighting = false;
        }

        #endregion

        #region Draw

        /// <summary>
        /// Render-context path: no Graphics, unit scale and no origin offset, so DrawCore uses the
        /// cached textures.
        /// </summary>
        protected internal void Draw(Environment control, Viewport viewport)
        {
            DrawCore(control, viewport, 1, 1, null, System.Drawing.Point.Empty);
        }

        /// <summary>
        /// GDI path: strings and rectangles are painted on g, with sizes scaled by scaleFactor and
        /// positions shifted by startPtViewport.
        /// </summary>
        protected internal void DrawGdi(float scaleFactor, float viewportScaleRatio, System.Drawing.Graphics g, Environment control, Viewport viewport, System.Drawing.Point startPtViewport)
        {
            DrawCore(control, viewport, scaleFactor, viewportScaleRatio, g, startPtViewport);
        }

        private void DrawCore(Environment control, Viewport viewport, float scaleFactor, float viewportScaleRatio, System.Drawing.Graphics g, System.Drawing.Point startPtViewport)
        {
            // Stored before the fonts are updated, because the effective font getters fall back to
            // ParentViewport.Parent.
            ParentViewport = viewport;

            // True when no Graphics is supplied, meaning the render-context path that draws
            // textures with y counted from the bottom.
            bool shouldUpdateInternalFonts = g == null;

            // Both fonts are refreshed on every draw so inherited settings from the environment
            // are picked up; a real change sets dirty before the check below.
            UpdateTitleFont(this);
            UpdateTextFont(this);

            if (shouldUpdateInternalFonts)
            {
                // CreateTextures calls DeleteTextures, which sets dirty again, so dirty must be
                // cleared after CreateTextures, not before.
                if (dirty)
                {
                    CreateTextures(control, viewport);
                    dirty = false;
                }
            }
            else
            {
                // Quality settings apply only to the Graphics; the render-context path uses the
                // textures as they were created.
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            }

            // Shader and blend state are pushed here and popped at the end, because
            // DrawColorRectangle switches to the flat shader.
            control.renderContext.PushShader();
            control.renderContext.PushBlendState();

            float y, ypos;
            int n;
            float maxWidth;

            System.Drawing.Point pt;
            float x, sx;
            int nv;
            float ystep;

            float scx = 0, scy = 0;

            if (!shouldUpdateInternalFonts)
            {
                // In the GDI path, Position is given in viewport coordinates, but g may have its
                // origin elsewhere; startPtViewport is subtracted so the legend lands inside the
                // viewport's area.
                scx = startPtViewport.X;
                scy = startPtViewport.Y;
            }

            pt = Position;

            sx = pt.X;

            pt = Position;

            y = pt.Y;

            if (!shouldUpdateInternalFonts)
            {
                sx -= scx;
                y -= scy;
            }

            // Converts viewport units to output units. Example: scaleFactor 2 with
            // viewportScaleRatio 1 doubles every x position. In the render-context path both
            // factors are 1, so ratio is 1.
            float ratio = scaleFactor / viewportScaleRatio;

            sx = sx * ratio;

            nv = ColorTable.Count;

            bool isScaled = false;

            Font newTitleFont;
            Font newTextFont;

            // When scaling, temporary fonts are made at scaleFactor times the effective size and
            // disposed at the end via isScaled. At scale 1 the cached fonts are used directly and
            // must not be disposed.
            if (scaleFactor != 1)
            {
                newTitleFont = new Font(EffectiveTitleFont.FontFamily, EffectiveTitleFont.Size * scaleFactor, EffectiveTitleFont.Style);
                newTextFont = new Font(EffectiveTextFont.FontFamily, EffectiveTextFont.Size * scaleFactor, EffectiveTextFont.Style);
                isScaled = true;
            }
            else
            {
                newTitleFont = EffectiveTitleFont;
                newTextFont = EffectiveTextFont;
            }

            SizeF titleSizeOnView = SizeF.Empty, textSizeOnView = SizeF.Empty;

            //Bottom rectangle containing Title
            this.boundsInViewport.Location = new System.Drawing.Point((int)sx, (int)y);

            // The location is set from the offset but unscaled top-left. The size is filled in
            // only after the bands are laid out.
            if (shouldUpdateInternalFonts)
            {
                System.Drawing.Size currentSize = viewport.Size;
                // The render context counts y from the bottom, so the top-based Position.Y is
                // flipped. Example: a viewport 600 high with Position.Y 24 gives 576, and a title
                // texture 20 high puts its bottom-left at ypos 556.
                float yPosLegendTitle = currentSize.Height - y;

                currentSize = titleTexture.BitmapSize;

                ypos = yPosLegendTitle - currentSize.Height;

                Rectangle controlRectangle;
                // The title texture is rendered even when Title is empty; only the subtitle is
                // skipped when empty.
                Environment.RenderTexture(control.renderContext, titleTexture, (int)sx, (int)ypos, ContentAlignment.BottomLeft, false, true, out controlRectangle);

                if (!string.IsNullOrEmpty(Subtitle))
                {
                    float yAppoggio = ypos;

                    currentSize = subtitleTexture.BitmapSize;

                    ypos = yAppoggio - currentSize.Height;

                    Environment.RenderTexture(control.renderContext, subtitleTexture, (int)sx, (int)ypos, ContentAlignment.BottomLeft, false, true, out controlRectangle);
                }
            }
            else
            {
                // The GDI path counts y from the top, so each drawn line advances ypos downward by
                // its measured height.
                ypos = y * ratio;

                titleSizeOnView = DrawString(g, Title, newTitleFont, _titleColor, sx, ypos, false, viewport);

                ypos += titleSizeOnView.Height;

                if (!string.IsNullOrEmpty(Subtitle))
                {
                    textSizeOnView = DrawString(g, Subtitle, newTextFont, _textColor, sx, (int)ypos, false, viewport);
                    ypos += titleSizeOnView.Height;
                }
            }

            if (values.Length != 0)
            {
                //Bottom rectangle starting point
                n = 0;

                //Drawing from the bottom of the Legend
                if (!string.IsNullOrEmpty(Title))
                {
                    // n collects the height taken by the title and subtitle, measured in the GDI
                    // path or read from the texture sizes in the render-context path. It is
                    // skipped for an empty Title or Subtitle.
                    if (g != null)
                    {
                        n += (int)titleSizeOnView.Height;
                    }
                    else
                    {
                        n += titleTexture.BitmapSize.Height;
                    }
                }

                if (!string.IsNullOrEmpty(Subtitle))
                {
                    if (g != null)
                    {
                        n += (int)textSizeOnView.Height;
                    }
                    else
                    {
                        n += subtitleTexture.BitmapSize.Height;
                    }
                }

                if (shouldUpdateInternalFonts)
                {
                    // In bottom-up coordinates this gives the bottom of the first, topmost band.
                    // Continuing the example with no subtitle: 556 − 30 − 20 = 506.
                    ypos = ypos - ItemSize.Height - n;

                    ystep = ItemSize.Height;

                    // Label y is the top edge of the band, 536 in the example, so the first label
                    // sits on the boundary above the first band.
                    y = ypos + ItemSize.Height;

                    // Middle alignment moves the labels down half a band, from 536 to 521 in the
                    // example, centering each label in its band.
                    if (AlignValuesVerticalMiddle)
                    {
                        y = y - (float)(ItemSize.Height / 2.0);
                    }
                }
                else
                {
                    // The height of "Gg" stands for one line of text; half of it is subtracted so
                    // each label is vertically centered on its boundary.
                    SizeF middleSizeOnViewport = g.MeasureString("Gg", newTextFont);
                    float halfTextSizeOnView = middleSizeOnViewport.Height / 2f;

                    ypos = ypos + (n * scaleFactor);
                    y = ypos - halfTextSizeOnView;

                    if (AlignValuesVerticalMiddle)
                    {
                        // In top-down coordinates the label moves down by half a band, scaled by
                        // ratio.
                        y = y + (float)(ItemSize.Height / 2.0) * ratio;
                    }

                    // Negative so that subtracting it moves downward in the top-based Graphics
                    // coordinates, matching the bottom-up subtraction of the other path.
                    ystep = -ItemSize.Height * scaleFactor;
                }

                x = sx;

                //Space for the rectangle
                x = x + (ItemSize.Width + 10) * scaleFactor;

                ContentAlignment drawingYPositioning;
                float maxTextLenght;

                // With right alignment, x is advanced by the widest label so that right-aligned
                // labels end at one common edge. With left alignment it adds nothing.
                AlignDrawingHorizontal(shouldUpdateInternalFonts, g, newTextFont, out drawingYPositioning, out maxTextLenght);

                x = x + maxTextLenght;

                //Max length of texture
                maxWidth = 0;

                int startIndex = 0;

                // With middle alignment there is one label per band instead of one per boundary,
                // so the loop stops before index 0.
                if (AlignValuesVerticalMiddle)
                {
                    startIndex++;
                }

                // Walks from the highest value down, so the top band holds the last brush and the
                // bottom band the first.
                for (int i = values.Length - 1; i >= startIndex; i--)
                {
                    if (i > 0)
                    {
                        // Maps the boundary index to a brush. With 9 brushes and 10 values, i = 9
                        // gives 8 × 9 / 8 = 9, clamped to 8; i = 5 gives 4.5, truncated to 4; i =
                        // 1 gives 0. In effect band i uses brush i − 1.
                        int currentIndex = (int)((float)(i - 1) * (float)(nv) / (float)(values.Length - 2));
                        devDept.Geometry.Utility.LimitRange(0, ref currentIndex, nv - 1);
                        System.Drawing.Color colorNow = RenderContextUtility.ConvertColor(this.ColorTable[currentIndex]);

                        // Receives the negated origin offset as x; DrawColorRectangle adds
                        // Position.X itself and scales the sum by ratio.
                        DrawColorRectangle(control, shouldUpdateInternalFonts, -scx, ypos, colorNow, scaleFactor, ratio, g);
                    }

                    int currentI = i;

                    // With middle alignment the label in band i shows its lower boundary, values[i
                    // − 1], so Max itself is not labelled.
                    if (AlignValuesVerticalMiddle)
                    {
                        currentI--;
                    }

                    if (shouldUpdateInternalFonts)
                    {
                        TextureBase textureNow = textTextures[currentI];
                        Rectangle controlRectangle;
                        // The texture is placed at (x, y) with MiddleLeft or MiddleRight, so y is
                        // the vertical center of the label.
                        Environment.RenderTexture(control.renderContext, textureNow, (int)x, (int)y, drawingYPositioning, false, true, out controlRectangle);

                        if (textureNow.BitmapSize.Width > maxWidth)
                        {
                            maxWidth = textureNow.BitmapSize.Width;
                        }
                    }
                    else
                    {
                        // DrawString places the label by its top-left corner, which is why y was
                        // moved up by half a text height earlier.
                        SizeF viewTextSize = DrawString(g, GetStringValue(currentI), newTextFont, _textColor, x, (int)y, AlignValuesRight, viewport);

                        if (viewTextSize.Width > maxWidth)
                        {
                            maxWidth = viewTextSize.Width;
                        }
                    }

                    // Both the band position and the label position move by one band height per
                    // boundary.
                    ypos = ypos - ystep;
                    y = y - ystep;
                }

                //Full bounds computing
                var sizeT = viewport.Size;
                // In the render-context path, y is now one step below the last label and counted
                // from the bottom; subtracting it from the viewport height and the top offset
                // gives the height measured from the legend's top.
                float boundsHeightFull = sizeT.Height - y - boundsInViewport.Location.Y;

                // Width runs from the legend's left edge to the label column plus the widest label
                // drawn.
                float boundsWidthFull = x + maxWidth - (boundsInViewport.Location.X);

                this.fullBounds = new Rectangle(new System.Drawing.Point(boundsInViewport.Location.X, boundsInViewport.Location.Y), new System.Drawing.Size((int)boundsWidthFull, (int)(boundsHeightFull)));

                //Viewport bounds computing (draggable rectangle)
                float limitY = y;
                sizeT = viewport.Size;

                // When the last y lies beyond the viewport height, the height of the draggable
                // bounds is recomputed as the viewport height minus the legend's top.
                if (limitY > sizeT.Height)
                {
                    this.fullBounds.Size = new System.Drawing.Size(this.fullBounds.Size.Width, (int)boundsHeightFull);

                    sizeT = viewport.Size;
                    boundsHeightFull = sizeT.Height - boundsInViewport.Location.Y;
                }

                // The draggable bounds take the full width and the height computed above.
                this.boundsInViewport.Size = new System.Drawing.Size(this.fullBounds.Size.Width, (int)boundsHeightFull);
            }

            //End
            control.renderContext.PopShader();
            control.renderContext.PopBlendState();

            // Only the temporary scaled fonts are disposed; the cached effective fonts stay alive
            // for the next draw.
            if (isScaled)
            {
                newTitleFont.Dispose();
                newTextFont.Dispose();
            }
        }

        /// <summary>
        /// Despite its name, drawingYPositioning returns the horizontal anchor: MiddleRight with
        /// the widest label width for right alignment, MiddleLeft with zero otherwise.
        /// </summary>
        private void AlignDrawingHorizontal(bool shouldUpdateInternalFonts, System.Drawing.Graphics g, Font appFont, out ContentAlignment drawingYPositioning, out float maxTextLenght)
        {
            maxTextLenght = 0;

            if (AlignValuesRight)
            {
                drawingYPositioning = ContentAlignment.MiddleRight;
                if (shouldUpdateInternalFonts)
                {
                    // Reads the width of every label texture, so the textures must already match
                    // values, which the dirty rebuild in DrawCore ensures.
                    maxTextLenght = textTextures[0].BitmapSize.Width;
                    for (int i = 1; i < values.Length; i++)
                    {
                        if (textTextures[i].BitmapSize.Width > maxTextLenght)
                        {
                            maxTextLenght = textTextures[i].BitmapSize.Width;
                        }
                    }
                }
                else
                {
                    // The GDI path has no textures, so each formatted label is measured with the
                    // possibly scaled font.
                    SizeF viewTextSize = g.MeasureString(GetStringValue(0), appFont);
                    maxTextLenght = viewTextSize.Width;
                    for (int i = 1; i < values.Length; i++)
                    {
                        viewTextSize = g.MeasureString(GetStringValue(i), appFont);
                        if (viewTextSize.Width > maxTextLenght)
                        {
                            maxTextLenght = viewTextSize.Width;
                        }
                    }
                }
            }
            else
            {
                drawingYPositioning = ContentAlignment.MiddleLeft;
            }
        }

        private void CreateTextures(Environment control, Viewport viewport)
        {
            // Old textures are disposed first; each rebuild replaces all of them.
            DeleteTextures();

            Bitmap textBitmap;

            if (!Lighting)
            {
                // With lighting off, text uses the background's contrast color with an outline in
                // the inverted contrast color, ignoring TitleColor. The bitmap is flipped
                // vertically for use as a texture.
                textBitmap = Environment.CreateTextBitmap(Title, this.EffectiveTitleFont, viewport.Background.GetContrastColor(), _textBackgroundColor, control.GetControlHandle(), RotateFlipType.Rotate180FlipX, true, true, viewport.Background.GetContrastColorInverted());
            }
            else
            {
                textBitmap = Environment.CreateTextBitmap(Title, this.EffectiveTitleFont, _titleColor, _textBackgroundColor, control.GetControlHandle(), RotateFlipType.Rotate180FlipX, true, false, System.Drawing.Color.Empty);
            }

            // Nearest filtering for all textures. The bitmap is disposed once the texture has been
            // created from it.
            titleTexture = control.renderContext.CreateTexture2D(textBitmap, textureFilteringFunctionType.Nearest, textureFilteringFunctionType.Nearest, true, true, true, true);
            textBitmap.Dispose();

            if (!Lighting)
            {
                textBitmap = Environment.CreateTextBitmap(Subtitle, this.EffectiveTextFont, viewport.Background.GetContrastColor(), _textBackgroundColor, control.GetControlHandle(), RotateFlipType.Rotate180FlipX, true, true, viewport.Background.GetContrastColorInverted());
            }
            else
            {
                textBitmap = Environment.CreateTextBitmap(Subtitle, this.EffectiveTextFont, _textColor, _textBackgroundColor, control.GetControlHandle(), RotateFlipType.Rotate180FlipX, true, false, System.Drawing.Color.Empty);
            }

            // The subtitle texture is created even for an empty Subtitle; DrawCore only skips
            // rendering it.
            subtitleTexture = control.renderContext.CreateTexture2D(textBitmap, textureFilteringFunctionType.Nearest, textureFilteringFunctionType.Nearest, true, true, true, true);
            textBitmap.Dispose();

            // One label texture per value, rebuilt together with the titles so the label indices
            // always match values.
            textTextures = CreateColorTexture(control, viewport);
        }

        private TextureBase[] CreateColorTexture(Environment control, Viewport viewport)
        {
            // Sized by values, so after a range resize these textures must be rebuilt before
            // AlignDrawingHorizontal or DrawCore index them.
            TextureBase[] textures = new TextureBase[values.Length];

            for (int i = 0; i < values.Length; i++)
            {
                Bitmap textBitmap;

                if (!Lighting)
                {
                    // Same color choice as the titles: the contrast color with an outline when
                    // lighting is off, TextColor otherwise.
                    textBitmap = Environment.CreateTextBitmap(GetStringValue(i), this.EffectiveTextFont, viewport.Background.GetContrastColor(), _textBackgroundColor, control.GetControlHandle(), RotateFlipType.Rotate180FlipX, true, true, viewport.Background.GetContrastColorInverted());
                }
                else
                {
                    textBitmap = Environment.CreateTextBitmap(GetStringValue(i), this.EffectiveTextFont, _textColor, _textBackgroundColor, control.GetControlHandle(), RotateFlipType.Rotate180FlipX, true, false, System.Drawing.Color.Empty);
                }

                TextureBase newTexture = control.renderContext.CreateTexture2D(textBitmap, textureFilteringFunctionType.Nearest, textureFilteringFunctionType.Nearest, true, true, true, true);
                textBitmap.Dispose();

                textures[i] = newTexture;
            }

            return textures;
        }

        private void DeleteTextures()
        {
            // Each texture is disposed and its reference cleared; the label array keeps its slots,
            // now null.
            if (titleTexture != null)
            {
                titleTexture.Dispose();
                titleTexture = null;
            }
            if (subtitleTexture != null)
            {
                subtitleTexture.Dispose();
                subtitleTexture = null;
            }

            if (textTextures != null)
            {
                for (int i = 0; i < textTextures.Length; i++)
                {
                    if (textTextures[i] != null)
                    {
                        textTextures[i].Dispose();
                        textTextures[i] = null;
                    }
                }
            }
            // Forces the next render-context draw to recreate what was released, including after
            // Dispose.
            dirty = true;
        }

        private System.Drawing.SizeF DrawString(System.Drawing.Graphics g, string value, System.Drawing.Font font, System.Drawing.Color color, float x, float y, bool rightAlign, Viewport viewport)
        {
            System.Drawing.Brush brush = new System.Drawing.SolidBrush(color);
            // Measured with the font actually used, so the returned size is in the Graphics'
            // output units.
            System.Drawing.SizeF res = g.MeasureString(value, font);

            if (rightAlign)
            {
                // For right alignment, x is the right edge on input and is moved to the left edge
                // here.
                x -= res.Width;
            }

            // A fully transparent background, the default, skips the fill. Any nonzero alpha fills
            // a box rounded up to whole pixels behind the text.
            if (_textBackgroundColor.A != 0)
            {
                System.Drawing.SolidBrush spriteBackColor = new System.Drawing.SolidBrush(RenderContextUtility.ConvertColor(TextBackgroundColor));
                g.FillRectangle(spriteBackColor, new Rectangle((int)x, (int)y, (int)SysMath.Ceiling(res.Width), (int)SysMath.Ceiling(res.Height)));
            }

            if (!Lighting)
            {
                // Without lighting the string is outlined in contrast colors, like the textures,
                // so it stays readable on any background.
                Environment.DrawOutlinedString(value, font, viewport.Background.GetContrastColor(), viewport.Background.GetContrastColorInverted(), 1, g, x, y);
            }
            else
            {
                g.DrawString(value, font, brush, x, y);
            }

            return res;
        }

        //handling of x value
        private void DrawColorRectangle(Environment control, bool isDown, float x, float y, System.Drawing.Color fillColor, float scale, float viewportScaleRatio, System.Drawing.Graphics g)
        {
            // Flat shading is set for the quad and lines; DrawCore restores the previous shader
            // afterward.
            control.renderContext.SetShader(shaderType.Flat, null, false);

            // Adds a two-unit margin to the left of the band. Example: Position.X 24 with ratio 1
            // gives left 26; with ratio 2 and no offset it gives 52.
            int left = (int)((Position.X + x) * viewportScaleRatio + 2.0f * viewportScaleRatio);

            int top = (int)(y);

            System.Drawing.Color colorInverted = control.GetActiveViewport().Background.GetContrastColorInverted();

            //Rectangle shape drawing
            if (isDown)
            {
                System.Drawing.Color newColor2 = fillColor;

                // With lighting on, bands are drawn at alpha 220, slightly see-through.
                if (Lighting)
                {
                    newColor2 = System.Drawing.Color.FromArgb(220, fillColor);
                }

                control.renderContext.SetColorWireframe(newColor2, false);
                control.renderContext.DrawQuad(new System.Drawing.RectangleF(new System.Drawing.PointF(left, top), new System.Drawing.SizeF(ItemSize.Width, ItemSize.Height)), 1f);

                if (!Lighting)
                {
                    control.renderContext.SetColorWireframe(colorInverted, false);
                    // Without lighting, an outline in the inverted contrast color is drawn along
                    // the top, left and bottom edges. The top and bottom lines run one third past
                    // the band's width, for instance to left + 13.33 for a width of 10, as ticks
                    // toward the labels.
                    control.renderContext.DrawLineStrip(new Point2D[] { new Point2D(left + ItemSize.Width * 1.333f, top), new Point2D(left, top), new Point2D(left, top + ItemSize.Height), new Point2D(left + ItemSize.Width * 1.333f, top + ItemSize.Height) });
                    // Closes the right edge of the band, inside the tick lines.
                    control.renderContext.DrawLine(left + ItemSize.Width, top, 0, left + ItemSize.Width, top + ItemSize.Height, 0);
                }
            }
            else
            {
                // The GDI band is one unit narrower than ItemSize before scaling, and both
                // dimensions grow with the scale factor.
                int width = (int)((ItemSize.Width - 1) * scale);
                int height = (int)(ItemSize.Height * scale);

                g.FillRectangle(new System.Drawing.SolidBrush(fillColor), left, y, width, height);
                if (!Lighting)
                {
                    System.Drawing.Pen penOutline = new System.Drawing.Pen(colorInverted);
                    g.DrawLines(penOutline, new PointF[] { new PointF(left + width * 1.333f, top), new PointF(left, top), new PointF(left, top + height), new PointF(left + width * 1.333f, top + height) });
                    g.DrawLine(penOutline, left + width, top, left + width, top + height);
                }
            }
        }

        /// <summary>
        /// Lets the owner free GPU resources without disposing the legend; the next render-context
        /// draw recreates them.
        /// </summary>
        internal void ReleaseTextures()
        {
            this.DeleteTextures();
        }

        /// <summary>
        /// Disposes of other classes and processes that need to be disposed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            // The cached internal fonts belong to this legend, so they are disposed here together
            // with the textures.
            if (_internalTextFont != null)
            {
                _internalTextFont.Dispose();
                _internalTextFont = null;
            }

            if (_internalTitleFont != null)
            {
                _internalTitleFont.Dispose();
                _internalTitleFont = null;
            }

            this.ReleaseTextures();
        }

        #endregion

        #region Gradient as a function of hue

        /// <summary>
        /// Builds a blue-to-red ramp in four segments: green rises, then blue falls, then red
        /// rises, then green falls. The first step of segments 2 to 4 is skipped so shared
        /// endpoints are not repeated, which yields 4 × hueSteps − 3 brushes.
        /// </summary>
        public static ObservableCollection<Brush> BuildGradient(int hueSteps = 9)
        {
            List<Brush> colors = new List<Brush>();

            // Blue to cyan. With hueSteps 3 the green values are 0, 127 and 255, since 255 × 0.5
            // truncates to 127.
            for (int n = 0; n < hueSteps; n++)
            {
                colors.Add(RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, (int)(255 * (n / (double)(hueSteps - 1))), 255)));
            }

            // Cyan to green: blue falls from 255 toward 0, starting one step in.
            for (int n = 1; n < hueSteps; n++)
            {
                colors.Add(RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, (int)(255 - (255 * (n / (double)(hueSteps - 1)))))));
            }

            // Green to yellow: red rises while green stays 255.
            for (int n = 1; n < hueSteps; n++)
            {
                colors.Add(RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb((int)(255 * (n / (double)(hueSteps - 1))), 255, 0)));
            }

            // Yellow to red: green falls to 0, ending at pure red.
            for (int n = 1; n < hueSteps; n++)
            {
                colors.Add(RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, (int)(255 - (255 * (n / (double)(hueSteps - 1)))), 0)));
            }

            // A fresh collection each call, so the caller owns it and can edit it.
            return new ObservableCollection<Brush>(colors);
        }

        #endregion

        #region Predefined gradients

        /// <summary>
        /// Predefined gradient from Red to Blue. 17 Colors.
        /// </summary>
        public static ObservableCollection<Brush> RedToBlue17
        {
            get
            {
                // Matches BuildGradient(5) entry for entry: 255 × 0.25 = 63.75 truncates to 63,
                // and 0.75 gives 191. A new collection is built on each access.
                return new ObservableCollection<Brush>()
                {
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 0, 255)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 63, 255)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 127, 255)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 191, 255)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 255)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 191)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 127)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 63)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(63, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(127, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(191, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 191, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 127, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 63, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 0, 0))
               };
            }
        }

        /// <summary>
        /// Predefined gradient from Red to Blue. 9 Colors.
        /// </summary>
        public static ObservableCollection<Brush> RedToBlue9
        {
            get
            {
                // Matches BuildGradient(3), 9 brushes. This is the table used by
                // DefaultColorTable.
                return new ObservableCollection<Brush>()
                {
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 0, 255)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 127, 255)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 255)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 127)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(127, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 127, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 0, 0))
                };
            }
        }

/// <summary>
/// Predefined gradient from Red to Blue. 33 Colors.
/// </summary>
        public static ObservableCollection<Brush> RedToBlue33
        {
            get
            {
                // Matches BuildGradient(9), 33 brushes, in steps of 255/8 truncated: 31, 63, 95
                // and so on.
                return new ObservableCollection<Brush>()
                {
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 0, 255)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 31, 255)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 63, 255)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 95, 255)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 127, 255)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 159, 255)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 191, 255)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 223, 255)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 255)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 223)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 191)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 159)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 127)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 95)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 63)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 31)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(31, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(63, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(95, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(127, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(159, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(191, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(223, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 223, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 191, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 159, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 127, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 95, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 63, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 31, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 0, 0))
               };
            }
        }

        /// <summary>
        /// Predefined gradient where red represents a factor of safety of 1, orange 1.2, and blue 1.3. 15 Colors.
        /// </summary>
        public static ObservableCollection<Brush> FactorOfSafety15
        {
            get
            {
                // Fifteen bands: one red, four orange, five green and five blue. Each band spans
                // (Max − Min) / 15 of the range, so the colors change at fixed fractions of the
                // range.
                return new ObservableCollection<Brush>()
                {
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 0, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 180, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 180, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 180, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, 180, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, 0)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 0, 255)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 0, 255)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 0, 255)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 0, 255)),
                     RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 0, 255))
               };
            }
        }

        #endregion

        #region Disposing events

        /// <summary>
        /// Event is raised when the object is disposed.
        /// </summary>
        public event EventHandler Disposed;

		#endregion

		#region Misc

		/// <summary>
		/// True when any visible setting differs. Brushes are compared with !=, fonts with
		/// Font.Equals, and color tables through ColorTablesMatch.
		/// </summary>
		internal bool IsDifferentFrom(Legend compare)
        {
            return (
                (this.Min != compare.Min) ||
                (this.Max != compare.Max) ||
                (this.Title != compare.Title) ||
                (this.Subtitle != compare.Subtitle) ||
                (this.Position != compare.Position) ||
                (this.ItemSize != compare.ItemSize) ||
                (this.IsSlave != compare.IsSlave) ||
                (this.Visible != compare.Visible) ||
                (this.AlignValuesRight != compare.AlignValuesRight) ||
                (this.FormatString != compare.FormatString) ||
                TextBackgroundColor != compare.TextBackgroundColor ||
                TitleColor != compare.TitleColor ||
                TextColor != compare.TextColor ||
                !EffectiveTitleFont.Equals(compare.EffectiveTitleFont) ||
                !EffectiveTextFont.Equals(compare.EffectiveTextFont) ||
                !ColorTablesMatch(ColorTable, compare.ColorTable) ||
                AlignValuesVerticalMiddle != compare.AlignValuesVerticalMiddle ||
                Lighting != compare.Lighting
            );
        }

        private bool ColorTablesMatch(ObservableCollection<Brush> first, ObservableCollection<Brush> second)
        {
            if (first.Count != second.Count)
            {
                return false;
            }

            for (int i = 0; i < first.Count; i++)
            {
                // Compares the converted System.Drawing colors one by one; tables of different
                // length never match.
                if (RenderContextUtility.ConvertColor(first[i]) != RenderContextUtility.ConvertColor(second[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public override Rectangle GetBounds(Viewport viewport)
        {
            Rectangle newBounds = this.boundsInViewport;
            // boundsInViewport is relative to the viewport, so the viewport's location is added to
            // express the bounds in the coordinates of the whole control.
            newBounds.Location = new System.Drawing.Point(boundsInViewport.X + viewport.Location.X, boundsInViewport.Y + viewport.Location.Y);
            return newBounds;
        }

        public override System.Drawing.Image GetThumbnail(Viewport viewport, System.Drawing.Size size, System.Drawing.Color backgroundColor)
        {
            // With a background color, the render target is cleared and the thumbnail takes the
            // legend's own bounds size, ignoring the requested size.
            if (!backgroundColor.IsEmpty)
            {
                RenderContextBase rc = viewport.Parent.renderContext;
                rc.ClearColor(backgroundColor);
                rc.ClearDepthStencil(true, false, 0);

                size = this.boundsInViewport.Size;
            }

            var tempBounds = this.boundsInViewport;
            // The base thumbnail renders at the bounds location, so it is moved to Position for
            // the call and restored afterward so that hit testing is unaffected.
            this.boundsInViewport.Location = this.Position;
            System.Drawing.Image image = base.GetThumbnail(viewport, size, backgroundColor);
            this.boundsInViewport = tempBounds;

            return image;
        }

        protected override void DrawForBitmap(object drawSceneParams)
        {
        }

        public override void Update(IUserInterfaceElement another)
        {
            // The cast throws InvalidCastException if another is not a Legend.
            Legend another2 = (Legend)another;

            // Reads the mirror fields for the title, subtitle, colors and lighting. Passes go
            // through SetData in the same order as construction, so values exists before the
            // callbacks read it.
            SetData(another2.Min, another2.Max, another2._title, another2._subTitle, another2.Position, another2.ItemSize, another2.IsSlave, another2.Visible, another2.AlignValuesRight, another2.FormatString, another2._textBackgroundColor, another2._titleColor, another2._textColor, another2.EffectiveTitleFont, another2.EffectiveTextFont, another2.ColorTable, another2._lighting, another2.AlignValuesVerticalMiddle);
        }

        public virtual object Clone()
        {
            // The copy constructor does not carry the font dependency properties, so they are
            // copied here through the initializer.
            return new Legend(this)
            {
                FontFamily = FontFamily,
                FontStyle = FontStyle,
                FontWeight = FontWeight,
                FontSize = FontSize,
                TitleFontSize = TitleFontSize
            };
        }

        /// <summary>
        /// Event raised when the items in the collection change (when an item is added/removed/modified)
        /// </summary>
        private void colorTable_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Adding or removing brushes changes the number of bands, so values is resized while
            // Min and Max are kept. SetRange also sets dirty, so a replaced brush is redrawn too.
            SetRange(Min, Max);
            RaisePropertyChangedEvent(this, null);
        }

		#endregion

		#endregion
	}
}
