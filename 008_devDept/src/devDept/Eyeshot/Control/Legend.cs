/*
 * Shows a color scale in a viewport: a title, an optional subtitle, one colored rectangle per
 * ColorTable entry with the last color on top, and labels taken from an array of ColorTable.Count
 * + 1 evenly spaced values between Min and Max. Each setting is a dependency property whose change
 * callback copies the value into a mirror field, sets the dirty flag when drawn text, fonts or
 * colors change, and raises a change event. SetRange rebuilds the value array whenever the range
 * or the table changes. InternalDrawGdi refreshes the cached fonts, draws either render-context
 * textures (rebuilt only while dirty) or GDI+ output into a given Graphics, and records the
 * picking bounds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Security.Permissions;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
using devDept.Eyeshot.Control.Converters;
using DependencyProperty = System.Windows.DependencyProperty;
using FrameworkPropertyMetadata = System.Windows.FrameworkPropertyMetadata;
using FontFamily = System.Windows.Media.FontFamily;
using FontStyle = System.Windows.FontStyle;
using FontWeight = System.Windows.FontWeight;
namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// Displays a color table, min max values and the title. 
    /// </summary>
    /// <remarks>
    /// <para>The left-most color corresponds to the first element of the array while the rightmost color corresponds to the right element.</para>
    /// </remarks>
    [TypeConverter(typeof(LegendConverter))]
    [Serializable]
    public class Legend : UserInterfaceBase, IUserInterfaceElement, IUserInterfaceElementBase, ICloneable, ILegend
    {
        #region Data Members

        /// <summary>
        /// Texture of the title text, built by RecreateTextures and drawn only on the
        /// render-context path; DisposeTextures releases it and sets it to null.
        /// </summary>
        TextureBase titleTexture;
        /// <summary>
        /// Texture of the subtitle; it is built even when Subtitle is empty, but drawn only when it
        /// is not.
        /// </summary>
        TextureBase subtitleTexture;
        /// <summary>
        /// One texture per entry of values, with the same index, so textTextures[i] shows
        /// GetStringValue(i); GetMaxTextWidth and the label loop read it and rely on it having been
        /// rebuilt after values last changed size.
        /// </summary>
        TextureBase[] textTextures;

        /// <summary>
        /// Mirror of ColorTableProperty, written by its change callback together with the
        /// CollectionChanged subscription.
        /// </summary>
        private ObservableCollection<System.Windows.Media.Brush> _colorTable;

        /// <summary>
        /// Boundary values: values[0] is Min, the last entry is Max, and SetRange fills the entries
        /// between with equal steps. Its length is ColorTable.Count + 1, or 2 when the table is
        /// empty. The Min and Max callbacks read its ends to decide whether anything changed.
        /// </summary>
        double[] values;

        /// <summary>
        /// Set by every change that alters text, fonts or colors baked into the textures, and by
        /// DisposeTextures; the render-context draw rebuilds the textures while it is set and then
        /// clears it. It starts true so the first such draw builds them.
        /// </summary>
        internal bool dirty = true;
        private string _title;
        private string _subTitle;
        private bool _isSlave;
        private Point _position;
        private Size _itemSize;
        private bool _visible;
        private string _formatString;
        private bool _alignValuesRight;
        private bool _alignValuesVerticalMiddle;
        /// <summary>
        /// Kept as a System.Drawing color converted from the brush property; DrawText tests its
        /// alpha to decide whether to fill a box behind text, and the texture bitmaps use it as
        /// their background.
        /// </summary>
        private Color _textBackgroundColor;

        /// <summary>
        /// The text and title colors read by both drawing paths, stored here by the callbacks so
        /// drawing does not convert brushes.
        /// </summary>
        private Color _textColor;
        private Color _titleColor;

        /// <summary>
        /// Built from the effective font properties by UpdateTextFont; this instance owns it and
        /// disposes it when it is replaced or in Dispose.
        /// </summary>
        private System.Drawing.Font _internalTextFont;
        /// <summary>
        /// When not null this font wins over the internal one in TextFont; ResetInternalTextFont
        /// disposes it and sets it to null.
        /// </summary>
        private System.Drawing.Font _userTextFont;

        private System.Drawing.Font _internalTitleFont;
        private System.Drawing.Font _userTitleFont;
        /// <summary>
        /// Title size multiplier used when TitleFontSize has no local value: a text size of 10
        /// gives a title size of 15.
        /// </summary>
        private double _titleSizeFactor = 1.5;
        private bool _lighting;

        /// <summary>
        /// Picking rectangle relative to the viewport: its location is updated on every draw, its
        /// size only on the render-context path; GetBounds and GetThumbnail read it.
        /// </summary>
        private Rectangle boundsInViewport;
        /// <summary>
        /// Rectangle covering the rectangles and labels, its width running to the end of the widest
        /// label.
        /// </summary>
        private Rectangle fullBounds;

        #endregion

        ///<summary>
        ///Legend with a 9-colors RedToBlue9 table.
        ///</summary>
        public Legend()
            : this(DefaultMin, DefaultMax, DefaultTitle, DefaultSubtitle, DefaultPosition, DefaultItemSize, DefaultIsSlave, DefaultVisible, DefaultAlignValuesRight,
                    DefaultFormatString, DefaultTextBackgroundColor, DefaultTitleColor, DefaultTextColor, DefaultTitleFont, DefaultTextFont, RedToBlue9, true, DefaultAlignValuesVerticalMiddle)
        { }

        ///<summary>
        ///Legend with a custom color table.
        ///</summary>
        ///<param name="colorTable">Colors to use.</param>
        public Legend(ObservableCollection<System.Windows.Media.Brush> colorTable)
            : this(DefaultMin, DefaultMax, DefaultTitle, DefaultSubtitle, DefaultPosition, DefaultItemSize, DefaultIsSlave, DefaultVisible, DefaultAlignValuesRight,
                    DefaultFormatString, DefaultTextBackgroundColor, DefaultTitleColor, DefaultTextColor, DefaultTitleFont, DefaultTextFont, colorTable, false, DefaultAlignValuesVerticalMiddle)

        { }

        ///<summary>Copy constructor.</summary>
        ///<param name="another">The Legend to clone from.</param>
        protected Legend(Legend another)
            : this(another.Min, another.Max, another.Title, another.Subtitle, another.Position, another.ItemSize, another.IsSlave, another.Visible, another.AlignValuesRight,
                    another.FormatString, another._textBackgroundColor, another._titleColor, another._textColor, another.TitleFont, another.TextFont, another.ColorTable, another.Lighting, another.AlignValuesVerticalMiddle)
        { }

        ///<summary>
        ///Legend with all the parameters specified.
        ///</summary>
        ///<param name="min">The minimum value to be associated with the first color table element.</param>
        ///<param name="max">The maximum value to be associated with the last color table element.</param>
        ///<param name="title">Title to be displayed.</param>
        public Legend(double min, double max, string title, string subtitle, Point position, Size itemSize, bool slave, bool visible, bool alignRight,
                        string formatString, Color textBackgroundColor, Color titleColor, Color textColor, Font titleFont, Font textFont, ObservableCollection<System.Windows.Media.Brush> colorTable, bool lighting, bool alignVerticalMiddle)
        {
            // All public constructors end here; the parameterless one passes RedToBlue9 with
            // Lighting on, the color-table one passes Lighting off. Initialize is shared with
            // Update, so an update goes through the same setters and callbacks as construction.
            Initialize(min, max, title, subtitle, position, itemSize, slave, visible, alignRight, formatString, textBackgroundColor, titleColor, textColor, titleFont, textFont, colorTable, lighting, alignVerticalMiddle);
        }

        /// <summary>
        /// Applies every setting through its property setter, so each change callback runs, mirrors
        /// the value and raises its change event; the System.Drawing colors are turned into brushes
        /// on the way. Order matters at the start: SetRange must come before ColorTable is
        /// assigned, because the ColorTable callback reads both ends of values, which is null on a
        /// new instance until SetRange allocates it.
        /// </summary>
        private void Initialize(double min, double max, string title, string subtitle, Point position, Size itemSize, bool slave, bool visible, bool alignRight,
                        string formatString, Color textBackgroundColor, Color titleColor, Color textColor, Font titleFont, Font textFont, ObservableCollection<System.Windows.Media.Brush> colorTable, bool lighting, bool alignVerticalMiddle)
        {
            // On a new instance values is null, so SetRange sizes it from whatever table
            // ColorTable returns at this point; any Min or Max callback it triggers finds matching
            // ends and does nothing.
            SetRange(min, max);
            Position = position;
            FormatString = formatString;
            Title = title;
            Subtitle = subtitle;
            ItemSize = itemSize;
            IsSlave = slave;
            Visible = visible;
            AlignValuesRight = alignRight;
            AlignValuesVerticalMiddle = alignVerticalMiddle;
            TextBackgroundColor = RenderContextUtility.ConvertColor(textBackgroundColor);
            TextColor = RenderContextUtility.ConvertColor(textColor);
            TitleColor = RenderContextUtility.ConvertColor(titleColor);
            // A different collection fires the ColorTable callback, which resizes values to the
            // new Count + 1 while keeping the current Min and Max, and subscribes to the
            // collection's changes.
            ColorTable = colorTable;
            Lighting = lighting;
        }

        /// <summary>
        /// Dependency property ColorTable.
        /// </summary>
        public static readonly DependencyProperty ColorTableProperty = DependencyProperty.Register(">ix\"GI-E8*;8$p4-q\"tsvV>@:0\"Fk\"==60R9a/q−4Hu'G:-0oY_", typeof(ObservableCollection<System.Windows.Media.Brush>), typeof(Legend), new FrameworkPropertyMetadata(DefaultColorTable, (d, e) =>
        {
            Legend legend = (Legend)d;
            ObservableCollection<System.Windows.Media.Brush> newValue = (ObservableCollection<System.Windows.Media.Brush>)e.NewValue;
            // Unhooks the replaced collection, so later edits to it no longer recompute this
            // legend or raise its change event.
            if (e.OldValue != null)
                ((ObservableCollection<System.Windows.Media.Brush>)e.OldValue).CollectionChanged -= legend.ColorTable_CollectionChanged;

            legend._colorTable = newValue;

            // A null table is stored but not subscribed, and values keeps its previous size and
            // contents.
            if (newValue != null)
            {
                // Keeps the current ends and only resizes the array: with Min 0, Max 100 and a new
                // 4-color table, values becomes 0, 25, 50, 75, 100. It runs after the property
                // already holds the new table, since SetRange sizes from ColorTable.
                legend.SetRange(legend.values[0], legend.values[legend.values.Length - 1]);
                newValue.CollectionChanged += legend.ColorTable_CollectionChanged;
            }

            legend.RaisePropertyChangedEvent(legend, e.Property);
        }));

        /// <summary>
        /// Gets or sets the legend's color table.
        /// </summary>
        [Description("The legend's color table.")]
        public ObservableCollection<System.Windows.Media.Brush> ColorTable
        {
            get
            {
                return (ObservableCollection<System.Windows.Media.Brush>)GetValue(ColorTableProperty);
            }
            set
            {
                // SetCurrentValue changes the effective value while leaving any binding on the
                // property in place; every dependency-property setter in this class uses it.
                SetCurrentValue(ColorTableProperty, value);
            }
        }

        internal void ResetColorTable()
        {
            // Each read of DefaultColorTable builds a fresh RedToBlue9 collection, so a reset does
            // not leave two legends sharing one default table.
            ColorTable = DefaultColorTable;
        }

        private bool ColorTableSerializeContent(ObservableCollection<System.Windows.Media.Brush> colorTable, ObservableCollection<System.Windows.Media.Brush> defaultColorTable)
        {
            // True only when both tables have the same count and every pair of brushes converts to
            // the same ARGB value; brushes are compared by color, not by instance, so two
            // separately built RedToBlue9 tables match.
            if (colorTable.Count != defaultColorTable.Count)
                return false;

            for (int i = 0; i < colorTable.Count; i++)
            {
                if (RenderContextUtility.ConvertColor(colorTable[i]).ToArgb() != RenderContextUtility.ConvertColor(defaultColorTable[i]).ToArgb())
                    return false;
            }

            return true;
        }

        ///<summary>
        ///Values in the LegendData. This array contains the same number of elements as ColorTable plus one value for the max limit.
        ///The min limit is defined as min property.
        ///</summary>
        [Browsable(false)]
        public double[] Values
        {
            // Returns the live array, not a copy; SetRange overwrites its contents in place and
            // replaces it when the color count changes, so a held reference can go stale.
            get { return values; }
        }

        /// <summary>
        /// Returns the string representation of the n-th value in the Values array.
        /// </summary>
        /// <param name="n">Index</param>
        /// <returns>The string representation of the n-th value in the Values array</returns>
        protected virtual string GetStringValue(int n)
        {
            // FormatString is a composite format with the value as argument 0: "{0:#,###0.00}"
            // with 1234.5 gives "1,234.50" under a culture that groups with commas. Both drawing
            // paths, GetMaxTextWidth and the label textures take their text from here, so an
            // override changes every label at once.
            return string.Format(FormatString, values[n]);
        }

        /// <summary>
        /// Calculates the intermediate values based on the min and max values and the number of colors in the ColorTable + 1.
        /// </summary>
        ///<param name="max">The minimum value to be associated with the first color table element.</param>
        ///<param name="min">The max value to be associated with the last color table element.</param>
        public void SetRange(double min, double max)
        {
            int n;
            // The array is reallocated only when its length no longer matches ColorTable.Count +
            // 1; otherwise it is rewritten in place. For 9 colors, min 0 and max 100, n is 10 and
            // the step is 100 / 9, about 11.11, giving 0, 11.11, 22.22 and so on up to 88.89 and
            // 100.
            if (values == null || values.Length != ColorTable.Count + 1)
            {
                // An empty table still gets two entries, so Min and Max always have a place and
                // the loop below does nothing.
                if (ColorTable == null || ColorTable.Count == 0)
                    n = 2;
                else
                    n = ColorTable.Count + 1;

                values = new double[n];
            }
            else
                n = values.Length;

            // Both ends are written directly, so the last entry is exactly max and not the sum of
            // n - 2 rounded steps. Equal min and max give a zero step and all-equal values; min
            // above max gives a descending array.
            values[0] = min;
            values[n - 1] = max;

            double step = (max - min) / (n - 1);
            for (int i = 1; i < n - 1; i++)
                values[i] = values[i - 1] + step;

            // Pushes the ends back into the dependency properties. Their callbacks compare against
            // values, which already holds these numbers, so they return without calling SetRange
            // again.
            SetCurrentValue(MinProperty, values[0]);
            SetCurrentValue(MaxProperty, values[n - 1]);

            // Label texts depend on values, so the render-context path must rebuild its textures.
            dirty = true;
        }

        #region Default

        /// <summary>
        /// Defaults used by the constructors, the ShouldSerialize and Reset methods and several
        /// property registrations. Static initializers run in textual order, so each must be
        /// declared above any static field that reads it while registering a property.
        /// </summary>
        private static int DefaultMin = 0;
        private static int DefaultMax = 100;
        private static string DefaultTitle = "Title";
        private static string DefaultSubtitle = string.Empty;
        private static Point DefaultPosition = new Point(24, 24);
        private static Size DefaultItemSize = new Size(10, 30);
        private static bool DefaultIsSlave = true;
        private static bool DefaultVisible = true;
        private static Color DefaultTextBackgroundColor = Color.Transparent;
        private static Color DefaultTitleColor = Color.Black;
        private static Color DefaultTextColor = Color.Black;
        /// <summary>
        /// Bold, in the default workspace font family, two units larger than the default font; it
        /// is created once for the type.
        /// </summary>
        private static Font DefaultTitleFont = new Font(WorkspaceBase.GetDefaultFont().FontFamily, WorkspaceBase.GetDefaultFont().Size + 2, System.Drawing.FontStyle.Bold);
        private static Font DefaultTextFont = WorkspaceBase.GetDefaultFont();
        private static bool DefaultAlignValuesVerticalMiddle = false;
        /// <summary>
        /// Default label format, read from the resource table.
        /// </summary>
        private static string DefaultFormatString = ResourceStrings.GetString(984768238);

        /// <summary>
        /// Returns a new collection on each read rather than a stored instance.
        /// </summary>
        private static ObservableCollection<System.Windows.Media.Brush> DefaultColorTable
        {
            get { return RedToBlue9; }
        }
        #endregion

        /// <summary>
        /// Dependency property Min.
        /// </summary>
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register(">ix\"GI-E8*::s", typeof(double), typeof(Legend), new FrameworkPropertyMetadata(0.0, (d, e) =>
        {
            Legend legend = (Legend)d;
            double newValue = (double)e.NewValue;
            // Runs only when the new Min differs from values[0]; SetRange keeps the current upper
            // end. This comparison is what stops the loop formed by SetRange writing MinProperty
            // back.
            if (legend.values[0] != newValue)
            {
                legend.SetRange(newValue, legend.values[legend.values.Length - 1]);
                legend.RaisePropertyChangedEvent(legend, e.Property);
            }
        }));

        ///<summary>Min limit of the LegendData.</summary>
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

        /// <summary>
        /// Follows the ShouldSerializeX and ResetX naming pattern that designers and serializers
        /// find by reflection: a value is written only when it differs from its default, and reset
        /// restores it through the public setter so the change callback runs. Most properties below
        /// have the same pair.
        /// </summary>
        private bool ShouldSerializeMin()
        {
            return Min != DefaultMin;
        }

        private void ResetMin()
        {
            Min = DefaultMin;
        }

        /// <summary>
        /// Dependency property Max.
        /// </summary>
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register(">ix\"GI-E8*;9=", typeof(double), typeof(Legend), new FrameworkPropertyMetadata(0.0, (d, e) =>
        {
            Legend legend = (Legend)d;
            double newValue = (double)e.NewValue;
            // Counterpart of the Min callback for the upper end: only a real change of the last
            // value triggers SetRange, which keeps values[0].
            if (legend.values[legend.values.Length - 1] != newValue)
            {
                legend.SetRange(legend.values[0], newValue);
                legend.RaisePropertyChangedEvent(legend, e.Property);
            }
        }));

        ///<summary>Max limit of the LegendData.</summary>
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

        private bool ShouldSerializeMax()
        {
            return Max != DefaultMax;
        }

        private void ResetMax()
        {
            Max = DefaultMax;
        }

        /// <summary>
        /// Dependency property Title.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(">ix\"GI-E8*;>-{", typeof(string), typeof(Legend), new FrameworkPropertyMetadata(DefaultTitle, (d, e) =>
        {
            Legend legend = (Legend)d;
            string newValue = (string)e.NewValue;
            // The mirror field filters out repeated values; a changed title sets dirty because the
            // title texture bakes in its text. The GDI+ path reads Title directly at draw time.
            if (legend._title != newValue)
            {
                legend.dirty = true;
                legend._title = newValue;
                legend.RaisePropertyChangedEvent(legend, e.Property);
            }
        }));

        ///<summary>Title of to be displayed on the legend.</summary>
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

        private bool ShouldSerializeTitle()
        {
            return Title != DefaultTitle;
        }

        private void ResetTitle()
        {
            Title = DefaultTitle;
        }

        /// <summary>
        /// Dependency property Subtitle.
        /// </summary>
        public static readonly DependencyProperty SubtitleProperty = DependencyProperty.Register(">ix\"GI-E8*=!aq", typeof(string), typeof(Legend), new FrameworkPropertyMetadata(DefaultSubtitle, (d, e) =>
        {
            Legend legend = (Legend)d;
            string newValue = (string)e.NewValue;
            // An empty subtitle, the default, makes both drawing paths skip the subtitle row and
            // leave it out of the title height.
            if (legend._subTitle != newValue)
            {
                legend.dirty = true;
                legend._subTitle = newValue;
                legend.RaisePropertyChangedEvent(legend, e.Property);
            }
        }));

        ///<summary>Subtitle of to be displayed on the legend.</summary>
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

        private bool ShouldSerializeSubtitle()
        {
            return Subtitle != DefaultSubtitle;
        }

        private void ResetSubtitle()
        {
            Subtitle = DefaultSubtitle;
        }

        /// <summary>
        /// Dependency property IsSlave.
        /// </summary>
        public static readonly DependencyProperty IsSlaveProperty = DependencyProperty.Register(">ix\"GI-E8*=\"&", typeof(bool), typeof(Legend), new FrameworkPropertyMetadata(DefaultIsSlave, (d, e) =>
        {
            Legend legend = (Legend)d;
            bool newValue = (bool)e.NewValue;
            // Stores the flag in its mirror field and marks the legend dirty when it actually
            // changes.
            if (legend._isSlave != newValue)
            {
                legend.dirty = true;
                legend._isSlave = newValue;
                legend.RaisePropertyChangedEvent(legend, e.Property);
            }
        }));

        ///<summary>If true, min and max values are automatically managed as min and max of result.</summary>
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

        private bool ShouldSerializeIsSlave()
        {
            return IsSlave != DefaultIsSlave;
        }

        private void ResetIsSlave()
        {
            IsSlave = DefaultIsSlave;
        }

        ///<summary>
        ///for Internal use only.
        ///</summary>
        internal void SetPositionInternal(Point position)
        {
            // Moves the legend without raising a change event, unlike the Position setter.
            _position = position;
        }

        /// <summary>
        /// Position in pixel of the topmost left corner relative to the viewport that contains it.
        /// Default Legend position is at 24 pixel from left and top.
        /// </summary>

        [Description("Top left corner position.")]
        public Point Position
        {
            // Position is a plain property, not a dependency property, so it has no change
            // callback, binding support or dirty flag; the next draw just reads it.
            get
            {
                return _position;
            }
            set
            {
                SetPositionInternal(value);
                // A null property argument reports a change without naming the property.
                RaisePropertyChangedEvent(this, null);
            }
        }

        private bool ShouldSerializePosition()
        {
            return Position != DefaultPosition;
        }

        private void ResetPosition()
        {
            Position = DefaultPosition;
        }

        /// <summary>
        /// Dependency property ItemSize.
        /// </summary>
        public static readonly DependencyProperty ItemSizeProperty = DependencyProperty.Register(">ix\"GI-E8*;=.6<t", typeof(Size), typeof(Legend), new FrameworkPropertyMetadata(DefaultItemSize, (d, e) =>
        {
            Legend legend = (Legend)d;
            Size newValue = (Size)e.NewValue;
            // Neither compares nor sets dirty: item size only affects geometry computed at draw
            // time, not texture contents.
            legend._itemSize = newValue;
            legend.RaisePropertyChangedEvent(legend, e.Property);
        }));

        /// <summary>
        /// Size of each item (colored rectangle) in pixels. 
        /// </summary>

        [Description("Size of each color rectangle.")]
        public Size ItemSize
        {
            get
            {
                return (Size)GetValue(ItemSizeProperty);
            }
            set
            {
                SetCurrentValue(ItemSizeProperty, value);
            }
        }

        private bool ShouldSerializeItemSize()
        {
            return ItemSize != DefaultItemSize;
        }

        private void ResetItemSize()
        {
            ItemSize = DefaultItemSize;
        }

        /// <summary>
        /// Dependency property Visible.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(">ix\"GI-E8*;9.1q", typeof(bool), typeof(Legend), new FrameworkPropertyMetadata(DefaultVisible, (d, e) =>
        {
            Legend legend = (Legend)d;
            bool isVisible = (bool)e.NewValue;

            // Compares against the callback's old value rather than the mirror field.
            if ((bool)e.OldValue != isVisible)
            {
                legend._visible = isVisible;

                legend.RaisePropertyChangedEvent(legend, e.Property);
            }
        }));

        /// <summary>Allows to show / hide the Legend</summary> 

        [Description("Visibility status.")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set
            {
                SetCurrentValue(VisibleProperty, value);
            }
        }

        private bool ShouldSerializeVisible()
        {
            return Visible != DefaultVisible;
        }

        private void ResetVisible()
        {
            Visible = DefaultVisible;
        }

        /// <summary>
        /// Dependency property FormatString.
        /// </summary>
        public static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register(">ix\"GI-E8*>97b", typeof(string), typeof(Legend), new FrameworkPropertyMetadata(DefaultFormatString, (d, e) =>
        {
            Legend legend = (Legend)d;
            string newValue = (string)e.NewValue;

            // Label textures and measured widths depend on the format, so any change sets dirty.
            legend.dirty = true;
            legend._formatString = newValue;
            legend.RaisePropertyChangedEvent(legend, e.Property);
        }));

        /// <summary>
        /// Allows to change the way that the value is displayed (eg: number of decimals or exponential format).
        /// Here is sample format string: "{0:#,###0.00}".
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

        private bool ShouldSerializeFormatString()
        {
            return FormatString != DefaultFormatString;
        }

        private void ResetFormatString()
        {
            FormatString = DefaultFormatString;
        }

        #region Default

        /// <summary>
        /// Declared here, above AlignValuesRightProperty, because that registration reads it during
        /// static initialization.
        /// </summary>
        private static bool DefaultAlignValuesRight = false;
        #endregion

        /// <summary>
        /// Dependency property AlignValuesRight.
        /// </summary>
        public static readonly DependencyProperty AlignValuesRightProperty = DependencyProperty.Register(">ix\"GI-E8*=!&kM-+Mu6o0:Drf7bP", typeof(bool), typeof(Legend), new FrameworkPropertyMetadata(DefaultAlignValuesRight, (d, e) =>
        {
            Legend legend = (Legend)d;
            bool newValue = (bool)e.NewValue;
            // Sets dirty on every change; the alignment itself is read at draw time by
            // GetMaxTextWidth and DrawText.
            legend.dirty = true;
            legend._alignValuesRight = newValue;
            legend.RaisePropertyChangedEvent(legend, e.Property);
        }));

        ///<summary>If false, value are left aligned at position. If true, value are right aligned and positioned near the border color rectangle.</summary>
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

        private bool ShouldSerializeAlignValuesRight()
        {
            return AlignValuesRight != DefaultAlignValuesRight;
        }

        private void ResetAlignValuesRight()
        {
            AlignValuesRight = DefaultAlignValuesRight;
        }

        ///<summary>If false, the values are aligned to the left of the color rectangles. If true, the values are vertically aligned to the middle of the color rectangles. </summary>
        [Description("If true, the values are vertically aligned to the middle of the color rectangles.")]
        public bool AlignValuesVerticalMiddle
        {
            // When true, each label is centered on a color rectangle instead of sitting on a
            // boundary; the label loop then skips index 0 and shows values[i - 1] beside rectangle
            // i, so the last entry of values is not printed.
            get
            {
                return (bool)GetValue(AlignValuesVerticalMiddleProperty);
            }
            set
            {
                SetCurrentValue(AlignValuesVerticalMiddleProperty, value);
            }
        }

        /// <summary>
        /// Dependency property AlignValuesVerticalMiddleProperty.
        /// </summary>
        public static readonly DependencyProperty AlignValuesVerticalMiddleProperty = DependencyProperty.Register(">ix\"GI-E8*=!&kM-+Mu6/7l5y9jo1&eCgAx;Rq'botx", typeof(bool), typeof(Legend), new FrameworkPropertyMetadata(DefaultAlignValuesVerticalMiddle, (d, e) =>
        {
            Legend legend = (Legend)d;
            bool newValue = (bool)e.NewValue;

            // The drawing code reads the mirror field directly, so it is stored here along with
            // setting dirty.
            legend.dirty = true;
            legend._alignValuesVerticalMiddle = newValue;
            legend.RaisePropertyChangedEvent(legend, e.Property);
        }));

        private bool ShouldSerializeAlignValuesVerticalMiddle()
        {
            // Reads the mirror field rather than the property.
            return _alignValuesVerticalMiddle != DefaultAlignValuesVerticalMiddle;
        }

        private void ResetAlignValuesVerticalMiddle()
        {
            _alignValuesVerticalMiddle = DefaultAlignValuesVerticalMiddle;
        }

        /// <summary>
        /// Dependency property TextBackgroundColor.
        /// </summary>
        public static readonly DependencyProperty TextBackgroundColorProperty = DependencyProperty.Register(">ix\"GI-E8*;8$p4-Az;L>'96rlYCm", typeof(System.Windows.Media.Brush), typeof(Legend), new FrameworkPropertyMetadata(RenderContextUtility.ConvertColor(DefaultTextBackgroundColor), (d, e) =>
        {
            Legend legend = (Legend)d;
            System.Windows.Media.Brush newValue = (System.Windows.Media.Brush)e.NewValue;
            // Compares and stores the System.Drawing form of the brush, so a new brush instance of
            // the same color causes no rebuild. The mirror drives the texture backgrounds and the
            // alpha test in DrawText.
            if (legend._textBackgroundColor != RenderContextUtility.ConvertColor(newValue))
            {
                legend.dirty = true;
                legend._textBackgroundColor = RenderContextUtility.ConvertColor(newValue);
                legend.RaisePropertyChangedEvent(legend, e.Property);
            }
        }));

        /// <summary>
        /// Color of the legend. The background of the texture that's drawn behind the texts in the legend. 
        /// Supports semi transparent colors.
        /// </summary>
        [Description("Text background color (supports semi-transparent colors).")]
        public System.Windows.Media.Brush TextBackgroundColor
        {
            get
            {
                return (System.Windows.Media.Brush)GetValue(TextBackgroundColorProperty);
            }
            set
            {
                SetCurrentValue(TextBackgroundColorProperty, value);
            }
        }

        private bool ShouldSerializeTextBackgroundColor()
        {
            // Compares the brush against the default System.Drawing color through
            // RenderContextUtility.AreEqual, so a brush matching the default is not written.
            return !RenderContextUtility.AreEqual(TextBackgroundColor, DefaultTextBackgroundColor);
        }

        private void ResetTextBackgroundColor()
        {
            TextBackgroundColor = RenderContextUtility.ConvertColor(DefaultTextBackgroundColor);
        }

        /// <summary>
        /// Dependency property TextColor.
        /// </summary>
        public static readonly DependencyProperty TextColorProperty = DependencyProperty.Register(">ix\"GI-E8*;8$a<;4=", typeof(System.Windows.Media.Brush), typeof(Legend), new FrameworkPropertyMetadata(RenderContextUtility.ConvertColor(DefaultTextColor), (d, e) =>
        {
            Legend legend = (Legend)d;
            System.Windows.Media.Brush newValue = (System.Windows.Media.Brush)e.NewValue;
            // Same pattern as the background color: only a change in converted color sets dirty
            // and updates the mirror used for label and subtitle text.
            if (legend._textColor != RenderContextUtility.ConvertColor(newValue))
            {
                legend.dirty = true;
                legend._textColor = RenderContextUtility.ConvertColor(newValue);
                legend.RaisePropertyChangedEvent(legend, e.Property);
            }
        }));

        /// <summary>
        /// Text Color of values.
        /// </summary>

        [Description("Value text color.")]
        public System.Windows.Media.Brush TextColor
        {
            get
            {
                return (System.Windows.Media.Brush)GetValue(TextColorProperty);
            }
            set
            {
                SetCurrentValue(TextColorProperty, value);
            }
        }

        private bool ShouldSerializeTextColor()
        {
            return !RenderContextUtility.AreEqual(TextColor, DefaultTextColor);
        }

        private void ResetTextColor()
        {
            TextColor = RenderContextUtility.ConvertColor(DefaultTextColor);
        }

        /// <summary>
        /// Dependency property TitleColor.
        /// </summary>
        public static readonly DependencyProperty TitleColorProperty = DependencyProperty.Register(">ix\"GI-E8*;>-zc<;4=", typeof(System.Windows.Media.Brush), typeof(Legend), new FrameworkPropertyMetadata(RenderContextUtility.ConvertColor(DefaultTitleColor), (d, e) =>
        {
            Legend legend = (Legend)d;
            System.Windows.Media.Brush newValue = (System.Windows.Media.Brush)e.NewValue;
            // Same pattern; the mirror colors the title on both paths when Lighting is on.
            if (legend._titleColor != RenderContextUtility.ConvertColor(newValue))
            {
                legend.dirty = true;
                legend._titleColor = RenderContextUtility.ConvertColor(newValue);
                legend.RaisePropertyChangedEvent(legend, e.Property);
            }
        }));

        /// <summary>
        /// Color of title.
        /// </summary>

        [Description("Title text color.")]
        public System.Windows.Media.Brush TitleColor
        {
            get
            {
                return (System.Windows.Media.Brush)GetValue(TitleColorProperty);
            }
            set
            {
                SetCurrentValue(TitleColorProperty, value);
            }
        }

        private bool ShouldSerializeTitleColor()
        {
            return !RenderContextUtility.AreEqual(TitleColor, DefaultTitleColor);
        }

        private void ResetTitleColor()
        {
            TitleColor = RenderContextUtility.ConvertColor(DefaultTitleColor);
        }
        /// <summary>
        /// The font used to display the texts in the Legend.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [Description("Value font.")]
        internal System.Drawing.Font TextFont
        {
            get
            {
                // A user font, when set, wins over the internal one. Both can be null before the
                // first UpdateTextFont call; InternalDrawGdi runs that update before it draws.
                return _userTextFont ?? _internalTextFont;
            }
        }

        /// <summary>
        /// Gets or sets the name of the font family.
        /// </summary>
        [Description("Text font family.")]
        public FontFamily FontFamily
        {
            get { return (FontFamily)GetValue(FontFamilyProperty); }
            set { SetCurrentValue(FontFamilyProperty, value); }
        }

        internal FontFamily GetEffectiveFontFamily()
        {
            // Resolution order: a binding wins when it yields a non-null family; otherwise a
            // non-null local value; otherwise the parent workspace's effective family; otherwise
            // whatever GetValue returns, by default the family of DefaultTextFont.
            if (GetBindingExpression(FontFamilyProperty) != null)
            {
                if (FontFamily != null) return FontFamily;
            }
            else if (ReadLocalValue(FontFamilyProperty) != DependencyProperty.UnsetValue && FontFamily != null)
            {
                return FontFamily;
            }

            // The workspace fallback applies only when both the parent viewport and its workspace
            // exist.
            if (ParentViewport != null && ParentViewport.ParentWorkspace != null) return ParentViewport.ParentWorkspace.GetEffectiveFontFamily();

            return FontFamily;
        }

        /// <summary>
        /// Gets or sets the font style to be applied to the text.
        /// </summary>
        [Description("Text font style.")]
        public FontStyle FontStyle
        {
            get { return (FontStyle)GetValue(FontStyleProperty); }
            set { SetCurrentValue(FontStyleProperty, value); }
        }

        internal FontStyle GetEffectiveFontStyle()
        {
            // A local value wins; without one the workspace setting is used when the legend sits
            // in a viewport of a workspace, and the property's own value otherwise. Font weight
            // and size below follow the same order.
            if (ReadLocalValue(FontStyleProperty) != DependencyProperty.UnsetValue)
            {
                return FontStyle;
            }

            if (ParentViewport != null && ParentViewport.ParentWorkspace != null) return ParentViewport.ParentWorkspace.GetEffectiveFontStyle();

            return FontStyle;
        }

        /// <summary>
        /// Gets or sets the font weight to be applied to the text.
        /// </summary>
        [Description("Text font weight.")]
        public FontWeight FontWeight
        {
            get { return (FontWeight)GetValue(FontWeightProperty); }
            set { SetCurrentValue(FontWeightProperty, value); }
        }

        internal FontWeight GetEffectiveFontWeight()
        {
            if (ReadLocalValue(FontWeightProperty) != DependencyProperty.UnsetValue)
            {
                return FontWeight;
            }

            if (ParentViewport != null && ParentViewport.ParentWorkspace != null) return ParentViewport.ParentWorkspace.GetEffectiveFontWeight();

            return FontWeight;
        }

        /// <summary>
        /// Returns the scaling level ratio for the current font size.
        /// </summary>
        protected float GetScalingLevelRatio()
        {
            // Vertical component of the scaling level, from the parent workspace when the legend
            // has a viewport and from Geometry.UtilityEx otherwise. It is passed to font creation
            // so fonts follow the display scaling.
            return ParentViewport?.ParentWorkspace.GetScalingLevel().Height ?? Geometry.UtilityEx.GetScalingLevel().Height;
        }

        /// <summary>
        /// Gets or sets the font size.
        /// </summary>
        [Description("Text font size.")]
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetCurrentValue(FontSizeProperty, value); }
        }

        internal double GetEffectiveFontSize()
        {
            if (ReadLocalValue(FontSizeProperty) != DependencyProperty.UnsetValue)
            {
                return FontSize;
            }

            if (ParentViewport?.ParentWorkspace != null) return ParentViewport.ParentWorkspace.GetEffectiveFontSize();

            return FontSize;
        }

        /// <summary>
        /// Dependency property FontFamily.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register(">ix\"GI-E8*;+>)yf", typeof(FontFamily), typeof(Legend), new FrameworkPropertyMetadata(new FontFamily(DefaultTextFont.FontFamily.Name), (d, e) =>
        {
            Legend legend = (Legend)d;
            // Each of the four font callbacks rebuilds only the text font; the title font picks up
            // the change at the next draw, where InternalDrawGdi calls UpdateTitleFont.
            UpdateTextFont(legend);
            legend.RaisePropertyChangedEvent(legend, e.Property);
        }));

        /// <summary>
        /// Dependency property FontStyle.
        /// </summary>
        public static readonly DependencyProperty FontStyleProperty = DependencyProperty.Register(">ix\"GI-E8*;+?jdr=", typeof(FontStyle), typeof(Legend), new FrameworkPropertyMetadata(new FontStyle(), (d, e) =>
        {
            Legend legend = (Legend)d;
            UpdateTextFont(legend);
            legend.RaisePropertyChangedEvent(legend, e.Property);
        }));

        /// <summary>
        /// Dependency property FontWeight.
        /// </summary>
        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register(">ix\"GI-E8*;-.lkzw", typeof(FontWeight), typeof(Legend), new FrameworkPropertyMetadata(new FontWeight(), (d, e) =>
        {
            Legend legend = (Legend)d;
            UpdateTextFont(legend);
            legend.RaisePropertyChangedEvent(legend, e.Property);
        }));

        /// <summary>
        /// Dependency property FontSize.
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register(">ix\"GI-E8*;+>)c9ERe{;", typeof(double), typeof(Legend), new FrameworkPropertyMetadata(10.0, (d, e) =>
        {
            Legend legend = (Legend)d;
            UpdateTextFont(legend);
            legend.RaisePropertyChangedEvent(legend, e.Property);
        }));

        /// <summary>
        /// Dependency property TitleFontSize.
        /// </summary>
        public static readonly DependencyProperty TitleFontSizeProperty = DependencyProperty.Register(">ix\"GI-E8*;>-{Ak>Eh:ds", typeof(double), typeof(Legend), new FrameworkPropertyMetadata(double.NaN, (d, e) =>
        {
            Legend legend = (Legend)d;
            // Rebuilds the title font; GetEffectiveTitleFontSize decides by whether a local value
            // exists, not by this NaN default.
            UpdateTitleFont(legend);
            legend.RaisePropertyChangedEvent(legend, e.Property);
        }));

        internal static void UpdateTextFont(Legend legend)
        {
            // ResetInternalTextFont first disposes and clears any user font, so the branch below
            // then always runs. The new font combines the effective family, style, weight and size
            // with the scaling ratio and replaces the cache only when it differs, in which case
            // the legend becomes dirty.
            legend.ResetInternalTextFont();

            if (legend._userTextFont == null)
            {
                var font = Geometry.UtilityEx.GetFont(legend.GetEffectiveFontFamily(), legend.GetEffectiveFontStyle(), legend.GetEffectiveFontWeight(), legend.GetEffectiveFontSize(), legend.GetScalingLevelRatio());
                if (UpdateIfFontChanged(font, ref legend._internalTextFont))
                {
                    legend.dirty = true;
                }
                // The cache keeps a clone, so this temporary font is disposed whether or not it
                // was used.
                font.Dispose();
            }
        }

        private static bool UpdateIfFontChanged(Font newValue, ref System.Drawing.Font internalValue)
        {
            // Replaces the cached font with a clone of newValue when there is no cache or the two
            // differ, disposing the old one first; the caller keeps ownership of newValue. Returns
            // whether a replacement happened, which callers turn into a dirty flag.
            if (internalValue == null || !AreEqual(internalValue, newValue))
            {
                internalValue?.Dispose();
                internalValue = (System.Drawing.Font)newValue.Clone();
                return true;
            }

            return false;
        }

        private static bool AreEqual(Font f1, Font f2)
        {
            // Two fonts match when family name, style and Height agree; Height is the line spacing
            // in pixels, so size or scaling changes that round to the same pixel height count as
            // no change.
            return f1.FontFamily.Name == f2.FontFamily.Name && f1.Style == f2.Style && f1.Height == f2.Height;
        }

        private bool ShouldSerializeTextFont()
        {
            return TextFont != null;
        }

        private void ResetInternalTextFont()
        {
            // Disposes and forgets a user text font; after it, TextFont falls back to the internal
            // font.
            if (_userTextFont != null)
            {
                _userTextFont.Dispose();
                _userTextFont = null;
            }
        }

        /// <summary>
        /// Title font.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [Description("Title font.")]
        internal System.Drawing.Font TitleFont
        {
            get
            {
                // Same precedence as TextFont: a user title font wins over the internal one.
                return _userTitleFont ?? _internalTitleFont;
            }
        }

        /// <summary>
        /// Gets or sets the font size.
        /// </summary>
        [Description("Text font size.")]
        public double TitleFontSize
        {
            get { return (double)GetValue(TitleFontSizeProperty); }
            set { SetCurrentValue(TitleFontSizeProperty, value); }
        }

        internal double GetEffectiveTitleFontSize()
        {
            // Resolution order: local TitleFontSize; else a local FontSize times 1.5; else the
            // workspace font size times 1.5; else this legend's FontSize times 1.5. With nothing
            // set locally and no workspace, the default size 10 gives a title of 15.
            if (ReadLocalValue(TitleFontSizeProperty) != DependencyProperty.UnsetValue)
            {
                return TitleFontSize;
            }

            // A local text size scales the title as well, ahead of any workspace size.
            if (ReadLocalValue(FontSizeProperty) != DependencyProperty.UnsetValue)
            {
                return FontSize * _titleSizeFactor;
            }

            if (ParentViewport?.ParentWorkspace != null) return ParentViewport.ParentWorkspace.GetEffectiveFontSize() * _titleSizeFactor;

            return FontSize * _titleSizeFactor;
        }

        internal static void UpdateTitleFont(Legend legend)
        {
            // Same steps as UpdateTextFont, using the size from GetEffectiveTitleFontSize; a
            // changed result sets dirty so the title texture is rebuilt.
            legend.ResetInternalTitleFont();

            if (legend._userTitleFont == null)
            {
                var font = Geometry.UtilityEx.GetFont(legend.GetEffectiveFontFamily(), legend.GetEffectiveFontStyle(), legend.GetEffectiveFontWeight(), legend.GetEffectiveTitleFontSize(), legend.GetScalingLevelRatio());
                if (UpdateIfFontChanged(font, ref legend._internalTitleFont))
                {
                    legend.dirty = true;
                }
                font.Dispose();
            }
        }

        private bool ShouldSerializeTitleFont()
        {
            return TitleFont != null;
        }

        private void ResetInternalTitleFont()
        {
            if (_userTitleFont != null)
            {
                _userTitleFont.Dispose();
                _userTitleFont = null;
            }
        }

        /// <summary>
        /// Dependency property Lighting.
        /// </summary>
        public static readonly DependencyProperty LightingProperty = DependencyProperty.Register(">ix\"GI-E8*>g3K<9l", typeof(bool), typeof(Legend), new FrameworkPropertyMetadata(true, (d, e) =>
        {
            Legend legend = (Legend)d;
            bool newValue = (bool)e.NewValue;
            // Lighting decides which colors the texture bitmaps are built with, so a change sets
            // dirty.
            if (legend._lighting != newValue)
            {
                legend._lighting = newValue;
                legend.dirty = true;
                legend.RaisePropertyChangedEvent(legend, e.Property);
            }
        }));

        /// <summary>
        /// When false, the UI element is drawn with a flat color, otherwise it's lighted according to the lights in the scene.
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

        /// <summary>
        /// Written only when true; ResetLighting sets it to false, the value this pair treats as
        /// the baseline.
        /// </summary>
        private bool ShouldSerializeLighting()
        {
            return Lighting;
        }

        internal void ResetLighting()
        {
            Lighting = false;
        }

        /// <summary>
        /// Draws the legend on screen or on screenshot (saved image).
        /// </summary>
        /// <param name="control">The viewport or layout container into which draw the legend.</param>
        /// <param name="viewport">The viewport into which draw the legend</param>
        protected internal void Draw(Workspace control, Viewport viewport)
        {
            // Render-context draw at scale 1 with no offset: a null Graphics selects the texture
            // path.
            InternalDrawGdi(control, viewport, 1, 1, null, Point.Empty);
        }

        private Point _drawOffset = Point.Empty;

        /// <summary>
        /// Legends belong to their viewport and are drawn in it whether it is the current one or not.
        /// </summary>
        internal bool ControlOverridesMe(bool isCurrentViewport, bool hasFocus)
        {
            // Ignores both arguments and always returns true.
            return true;
        }

        /// <summary>
        /// Sets where the next <see cref="DrawScaled"/> places the legend: offset is in pixels of
        /// the image drawn at scale, kept in viewport pixels; reset goes back to no offset.
        /// </summary>
        internal void SetDrawOffset(float scale, Point offset, bool reset)
        {
            // Converts an offset in scaled-image pixels back to viewport pixels: an offset of (50,
            // 30) at scale 2 is stored as (25, 15). A scale of 0 is treated like a reset, avoiding
            // a division by zero.
            _drawOffset = reset || scale == 0 ? Point.Empty : new Point((int)Math.Round(offset.X / scale), (int)Math.Round(offset.Y / scale));
        }

        /// <summary>
        /// Draws the legend at the given scale, shifted by the offset set with <see cref="SetDrawOffset"/>.
        /// </summary>
        internal void DrawScaled(Workspace control, Viewport viewport, float scaleFactor, float viewportScaleRatio)
        {
            // Passes no Graphics, so the render-context path runs with the given scale factors.
            InternalDrawGdi(control, viewport, scaleFactor, viewportScaleRatio, null, _drawOffset);
        }

        /// <summary>
        /// Draws the Legend using the 2D platform in .NET. Useful when the platform does not support the 3D API or when drawing optimization is needed.
        /// </summary>
        /// <param name="control">The control containing the viewport.</param>
        /// <param name="viewport">The viewport containing the Legend.</param>
        /// <param name="scaleFactor">The scale factor that needs to be used when drawing legends. </param>
        /// <param name="g">The graphics into which draw the legend.</param>
        /// <param name="viewportScaleRatio">The scaling factor to apply on various properties to draw legends.</param>
        /// <param name="startPtViewport">Offset of the top-left corner of the viewport from the top-left corner of the bitmap.</param>
        protected internal void DrawGdi(float scaleFactor, float viewportScaleRatio, System.Drawing.Graphics g, Workspace control, Viewport viewport, Point startPtViewport)
        {
            // Supplies a Graphics, so the GDI+ path runs and startPtViewport is subtracted from
            // the legend position.
            InternalDrawGdi(control, viewport, scaleFactor, viewportScaleRatio, g, startPtViewport);
        }

        private void InternalDrawGdi(Workspace control, Viewport viewport, float scaleFactor, float viewportScaleRatio, System.Drawing.Graphics g, Point startPtViewport)
        {
            // Stored so the font fallbacks and scaling ratio below resolve against the viewport
            // being drawn.
            ParentViewport = viewport;

            // Height component of the scaling level; it multiplies ItemSize.Height for every
            // rectangle and row step.
            float scalingLevelRatio;
            if (ParentViewport == null)
                scalingLevelRatio = Geometry.UtilityEx.GetScalingLevel().Height;
            else
                scalingLevelRatio = ParentViewport.ParentWorkspace.GetScalingLevel().Height;


            // A null Graphics means drawing through the render context with prebuilt textures;
            // otherwise everything is drawn with GDI+ into g.
            var is3DRendering = g == null;

            // Fonts are refreshed on every draw so workspace font or scaling changes reach the
            // legend. This must come before RecreateTextures, which bakes TitleFont and TextFont
            // into the bitmaps, and a changed font sets dirty in time for the check below.
            UpdateTitleFont(this);
            UpdateTextFont(this);

            if (is3DRendering)
            {
                if (dirty)
                {
                    RecreateTextures(control, viewport);
                    // Cleared after the rebuild, since DisposeTextures inside RecreateTextures
                    // sets it again.
                    dirty = false;
                }
            }
            else
            {
                // High-quality smoothing, bilinear interpolation and grid-fitted antialiased text
                // for GDI+ output.
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            }

            // Both states are pushed on either path and popped near the end, so the shader
            // DrawColor selects does not carry into later drawing.
            control.RenderContext.PushShader();
            control.RenderContext.PushBlendState();

            // Number of colors, used to map boundary indexes to colors in the loop below.
            int numCol = ColorTable.Count;
            float viewportOffsetX = 0;
            float viewportOffsetY = 0;
            // Legend position in viewport pixels; on the GDI+ path it is shifted by
            // startPtViewport, and the same offset is passed to DrawColor.
            float l2 = Position.X;
            float t = Position.Y;
            if (!is3DRendering)
            {
                viewportOffsetX = startPtViewport.X;
                viewportOffsetY = startPtViewport.Y;
                l2 -= viewportOffsetX;
                t -= viewportOffsetY;
            }

            // Ratio between the output scale and the viewport scale; with scaleFactor 2 and
            // viewportScaleRatio 1, a left edge at 24 becomes 48 in the buffer.
            float viewportInverseScaleFactor = scaleFactor / viewportScaleRatio;
            // position in the bitmap buffer
            float l = l2 * viewportInverseScaleFactor;   // corresponds to left position in pixel

            Font titleFont2 = null, fontNumbers2 = null;
            bool fontCreated = false;
            // A scaled output needs fonts enlarged by scaleFactor; these are new instances
            // disposed at the end through fontCreated, while at scale 1 the cached fonts are
            // borrowed and must not be disposed.
            if (scaleFactor != 1)
            {
                titleFont2 = new System.Drawing.Font(TitleFont.FontFamily, TitleFont.Size * scaleFactor, TitleFont.Style);
                fontNumbers2 = new System.Drawing.Font(TextFont.FontFamily, TextFont.Size * scaleFactor, TextFont.Style);
                fontCreated = true;
            }
            else
            {
                titleFont2 = TitleFont;
                fontNumbers2 = TextFont;
            }

            SizeF titleSize = SizeF.Empty;
            SizeF subtitleSize = SizeF.Empty;
            // Records the top-left used for picking on both paths.
            boundsInViewport.Location = new Point((int)l, (int)t);   //used for picking in 2D even in 3D mode

            float top;
            if (is3DRendering)
            {
                // 3D Title
                Rectangle textureBounds;
                // The render context has its origin at the bottom-left, so the title's upper edge
                // is the viewport height minus t and the texture sits just below it: with a
                // 600-pixel viewport, t of 24 and a 20-pixel title texture, top is 556.
                var limit = viewport.Size.Height - t;
                top = limit - titleTexture.BitmapSize.Height;
                Workspace.DrawTextureAligned(control.RenderContext, titleTexture, (int)l, (int)top, ContentAlignment.BottomLeft, false, true, out textureBounds);
                // 3D Subtitle            
                if (!String.IsNullOrEmpty(Subtitle))
                {
                    // Moves down by the subtitle texture height so the subtitle sits directly
                    // below the title.
                    top -= subtitleTexture.BitmapSize.Height;
                    Workspace.DrawTextureAligned(control.RenderContext, subtitleTexture, (int)l, (int)top, ContentAlignment.BottomLeft, false, true, out textureBounds);
                }
            }
            else
            {
                // GDI+ Title
                top = t * viewportInverseScaleFactor;
                // In buffer coordinates y grows downward: the title is drawn at the scaled top and
                // the next row starts one title height lower.
                titleSize = DrawText(g, Title, titleFont2, _titleColor, l, top, false, viewport);

                top += titleSize.Height;
                // GDI+ Subtitle
                if (!String.IsNullOrEmpty(Subtitle))
                {
                    subtitleSize = DrawText(g, Subtitle, fontNumbers2, _textColor, l, (int)top, false, viewport);
                    top += titleSize.Height;
                }
            }

            if ((values.Length > 0))
            {
                // Height of the title block, counting only rows with text: texture heights on the
                // render-context path, measured heights on the GDI+ path.
                int titleHeight = 0;
                if (!String.IsNullOrEmpty(Title))
                    if (is3DRendering)
                        titleHeight += titleTexture.BitmapSize.Height;
                    else
                        titleHeight += (int)titleSize.Height;

                if (!String.IsNullOrEmpty(Subtitle))
                    if (is3DRendering)
                        titleHeight += subtitleTexture.BitmapSize.Height;
                    else
                        titleHeight += (int)subtitleSize.Height;

                // Calculates the height in pixel of bounding box for the respective number.

                var step = ItemSize.Height * scalingLevelRatio;
                // Row height in pixels for the current scaling: a 30-pixel ItemSize.Height at a
                // 1.25 ratio gives 37.5.
                float t1, subSpacing, t2;
                if (is3DRendering)
                {
                    // On the render-context path t1 is the bottom edge of the first rectangle in
                    // bottom-left coordinates and rows move down by subtracting step; the label
                    // line t2 sits on the rectangle's top edge, one step above t1, or half a step
                    // above with vertical-middle alignment.
                    t1 = top - step - titleHeight;      // t1 is screen pixel coordinates (has bottom-left as origin), it is used in 3D OpenGL rendering

                    subSpacing = step;
                    t2 = t1 + subSpacing;
                    if (_alignValuesVerticalMiddle)
                        t2 -= (float)(step / 2.0);
                }
                else
                {
                    // On the GDI+ path y grows downward, so subSpacing is negative and subtracting
                    // it moves each row down; labels are raised by half a text height so they
                    // center on the rectangle's top edge, or moved down half a row to center on
                    // the rectangle.
                    var size = g.MeasureString("0", fontNumbers2);
                    float halfSize = size.Height / 2.0f;

                    t1 = top + titleHeight * scaleFactor;  // t1 is in pixel coordinates in the buffer (has top-left as origin), it is used in GDI+ rendering
                    t2 = t1 - halfSize;
                    if (_alignValuesVerticalMiddle)
                        t2 += (float)(step / 2.0) * viewportInverseScaleFactor;

                    subSpacing = -step * scaleFactor;
                }

                // Moves past the rectangle width plus a 10-pixel gap, both scaled, to where labels
                // start.
                l += ((ItemSize.Width + 10) * scaleFactor);   // +10 adds some space

                ContentAlignment textAlignment;
                float maxTextWidth;
                // Adds the widest label width only for right alignment, so all labels end at the
                // same x; for left alignment it adds nothing.
                GetMaxTextWidth(is3DRendering, g, fontNumbers2, out textAlignment, out maxTextWidth);
                l += maxTextWidth;   // shift of the legend to make room for the number

                float maxWidth = 0;
                int firstLabelIndex = 0;
                // With vertical-middle alignment no label sits on the lowest boundary, so the loop
                // stops at index 1.
                if (_alignValuesVerticalMiddle)
                    firstLabelIndex++;

                // Draws Color Rectangles and printed numbers.
                var textBounds = Rectangle.Empty;
                // Walks from the top boundary down. Index 0 draws only a label, so n boundaries
                // produce n - 1 rectangles.
                for (int i = values.Length - 1; i >= firstLabelIndex; i--)
                {
                    if (i > 0)
                    {
                        // Maps a rectangle to a color. With 9 colors and 10 values: i = 1 gives 0,
                        // i = 5 gives 4 * 9 / 8 = 4.5 truncated to 4, i = 8 gives 7.875 truncated
                        // to 7, and i = 9 gives exactly 9, which the clamp lowers to the last
                        // index 8.
                        var number = (int)((float)(i - 1) * (float)numCol / (values.Length - 2));
                        Geometry.Utility.LimitRange(0, ref number, numCol - 1);

                        // DrawColor starts from Position.X, so the viewport offset is passed in
                        // negated to match the shifted label position.
                        DrawColor(control, is3DRendering, -viewportOffsetX, t1, RenderContextUtility.ConvertColor(ColorTable[number]), scaleFactor, viewportInverseScaleFactor, g, scalingLevelRatio);
                    }

                    // The label index equals i, or i - 1 when labels are centered on rectangles.
                    int numberOfValuesOffset = i;
                    if (_alignValuesVerticalMiddle)
                        numberOfValuesOffset--;

                    if (is3DRendering)
                    {
                        var texture = textTextures[numberOfValuesOffset];
                        // Textures share indices with values, so this shows the text for
                        // numberOfValuesOffset.
                        Workspace.DrawTextureAligned(control.RenderContext, texture, (int)l, (int)t2, textAlignment, false, true, out textBounds);

                        if (texture.BitmapSize.Width > maxWidth)
                            maxWidth = texture.BitmapSize.Width;
                    }
                    else
                    {
                        // DrawText returns the measured size, whose width feeds the bounds
                        // computed after the loop.
                        var sizeNum = DrawText(g, GetStringValue(numberOfValuesOffset), fontNumbers2, _textColor, l, (int)t2, AlignValuesRight, viewport);
                        if (sizeNum.Width > maxWidth)
                            maxWidth = sizeNum.Width;
                    }
                    // Moves both the rectangle line and the label line one row down.
                    t1 -= subSpacing;
                    t2 -= subSpacing;
                }

                // Updates bounding box.
                float height = viewport.Size.Height - t2 - boundsInViewport.Location.Y;
                // textBounds holds the last label texture's bounds on the render-context path and
                // stays empty on the GDI+ path; without middle alignment one more row spacing is
                // also taken off.
                if (!_alignValuesVerticalMiddle)
                    height -= subSpacing - textBounds.Height / 2f;
                else
                    height -= textBounds.Height / 2f;

                // Width runs from the recorded left edge to the end of the widest label.
                fullBounds = new Rectangle(boundsInViewport.Location, new Size((int)(l + maxWidth - boundsInViewport.Location.X), (int)height));

                // When the last label line lies below the viewport, the height becomes the
                // distance from the legend's top to the viewport's bottom before it is used as the
                // picking height.
                if (t2 > viewport.Size.Height)
                {
                    fullBounds.Size = new Size(fullBounds.Size.Width, (int)height);
                    height = viewport.Size.Height - boundsInViewport.Location.Y;
                }

                // Only the render-context path updates the picking size; the GDI+ path leaves the
                // size from the last such draw.
                if (is3DRendering)
                    boundsInViewport.Size = new Size(fullBounds.Size.Width, (int)height);
            }


            control.RenderContext.PopShader();
            control.RenderContext.PopBlendState();

            // Only fonts created here for a scaled draw are disposed.
            if (fontCreated)
            {
                titleFont2.Dispose();
                fontNumbers2.Dispose();
            }
        }

        private void GetMaxTextWidth(bool is3DRendering, System.Drawing.Graphics g, Font fontNumbers2, out ContentAlignment textAlignment, out float mW)
        {
            // Gives MiddleRight and the width of the widest label when values are right-aligned,
            // MiddleLeft and 0 otherwise. On the render-context path widths come from the label
            // textures, so one must exist for every index of values; on the GDI+ path each
            // formatted value is measured with the given font.
            mW = 0;

            if (AlignValuesRight)
            {
                textAlignment = ContentAlignment.MiddleRight;

                if (is3DRendering)
                {
                    // Starts from the first texture and keeps the widest across all values.Length
                    // textures.
                    mW = textTextures[0].BitmapSize.Width;
                    for (int i = 1; i < values.Length; i++)
                        if (textTextures[i].BitmapSize.Width > mW)
                            mW = textTextures[i].BitmapSize.Width;
                }
                else
                {
                    // Same search on the GDI+ path, measuring each formatted label.
                    var sizeNum = g.MeasureString(GetStringValue(0), fontNumbers2);
                    mW = sizeNum.Width;
                    for (int i = 1; i < values.Length; i++)
                    {
                        sizeNum = g.MeasureString(GetStringValue(i), fontNumbers2);
                        if (sizeNum.Width > mW)
                            mW = sizeNum.Width;
                    }
                }
            }
            else
                textAlignment = ContentAlignment.MiddleLeft;
        }

        private void RecreateTextures(Workspace control, Viewport viewport)
        {
            // Old textures are released first; this also sets dirty, which the caller clears after
            // this returns.
            DisposeTextures();

            Bitmap bitmap;

            // With Lighting off the bitmap gets the contrast and inverted contrast colors of the
            // viewport background; with it on, the configured title color. Bitmaps are built with
            // Rotate180FlipX, a vertical flip, and disposed as soon as the texture is created.
            if (!Lighting)
                bitmap = Workspace.CreateTextBitmap(Title, TitleFont, viewport.Background.GetContrastColor(), _textBackgroundColor, control.GetControlHandle(), RotateFlipType.Rotate180FlipX, true, true, viewport.Background.GetContrastColorInverted(), 0);
            else
                bitmap = Workspace.CreateTextBitmap(Title, TitleFont, _titleColor, _textBackgroundColor, control.GetControlHandle(), RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);

            titleTexture = control.RenderContext.CreateTexture2D(bitmap);
            bitmap.Dispose();

            // Generates texture for the subtitle.
            if (!Lighting)
                bitmap = Workspace.CreateTextBitmap(Subtitle, TextFont, viewport.Background.GetContrastColor(), _textBackgroundColor, control.GetControlHandle(), RotateFlipType.Rotate180FlipX, true, true, viewport.Background.GetContrastColorInverted(), 0);
            else
                bitmap = Workspace.CreateTextBitmap(Subtitle, TextFont, _textColor, _textBackgroundColor, control.GetControlHandle(), RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);

            // Built even for an empty subtitle; drawing skips it in that case.
            subtitleTexture = control.RenderContext.CreateTexture2D(bitmap);
            bitmap.Dispose();

            // Generates textures for each numerical value.
            textTextures = GetTextTextures(control, viewport);
        }

        private TextureBase[] GetTextTextures(Workspace control, Viewport viewport)
        {
            // One texture per boundary value, indexed like values, following the same color rules
            // as the title; each bitmap is disposed right after upload.
            TextureBase[] textTextures = new TextureBase[values.Length];

            for (int i = 0; i < values.Length; i++)
            {
                Bitmap bitmap;
                if (!Lighting)
                    bitmap = Workspace.CreateTextBitmap(GetStringValue(i), TextFont, viewport.Background.GetContrastColor(), _textBackgroundColor, control.GetControlHandle(), RotateFlipType.Rotate180FlipX, true, true, viewport.Background.GetContrastColorInverted(), 0);
                else
                    bitmap = Workspace.CreateTextBitmap(GetStringValue(i), TextFont, _textColor, _textBackgroundColor, control.GetControlHandle(), RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);

                var tex = control.RenderContext.CreateTexture2D(bitmap);
                bitmap.Dispose();

                textTextures[i] = tex;
            }

            return textTextures;
        }

        private void DisposeTextures()
        {
            // Disposes each texture and sets its slot to null, so a second call disposes nothing
            // twice.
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
                for (int i = 0; i < textTextures.Length; ++i)
                    if (textTextures[i] != null)
                    {
                        textTextures[i].Dispose();
                        textTextures[i] = null;
                    }
            }

            // Any later render-context draw rebuilds what was released here.
            dirty = true;   // to force recreation of textures
        }

        private SizeF DrawText(System.Drawing.Graphics g, string text, System.Drawing.Font font, System.Drawing.Color textColor, float x, float y, bool rightAlign, Viewport viewport)
        {
            // Measures first, so a right-aligned label is shifted left by its width and x becomes
            // its right edge. A box the size of the measured text is filled only when the
            // background color is not fully transparent. Returns the measured size, which callers
            // use to stack rows and size the bounds.
            Brush textBrush = new SolidBrush(textColor);
            SizeF size = g.MeasureString(text, font);

            if (rightAlign)
                x -= size.Width;

            if (_textBackgroundColor.A != 0)
            {
                var textBackgroundBrush = new SolidBrush(RenderContextUtility.ConvertColor(TextBackgroundColor));
                g.FillRectangle(textBackgroundBrush, new Rectangle((int)x, (int)y, (int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height)));
            }

            // Without lighting the text is drawn outlined in the viewport background's contrast
            // colors, and textColor is not used.
            if (!Lighting)
            {
                Workspace.DrawOutlinedString(text, font, viewport.Background.GetContrastColor(), viewport.Background.GetContrastColorInverted(), 1, g, x, y);
            }
            else
            {
                g.DrawString(text, font, textBrush, x, y);
            }

            return size;
        }

        private void DrawColor(Workspace control, bool is3DRendering, float x1, float y, System.Drawing.Color c, float scaleFactor, float viewportInverseScaleFactor, System.Drawing.Graphics g, float scalingLevelRatio)
        {
            // Selects a flat shader; InternalDrawGdi pushed the previous state before calling
            // this.
            control.RenderContext.SetShader(shaderType.PhongNoEffects, null);

            // Left edge 2 pixels right of the legend position, both scaled: Position.X of 24, no
            // offset and a ratio of 1 give 26.
            int x = (int)((Position.X + x1) * viewportInverseScaleFactor + 2 * viewportInverseScaleFactor);
            int y2 = (int)y;
            // Row height scaled by the same ratio as the row step in InternalDrawGdi.
            float h = ItemSize.Height * scalingLevelRatio;

            // Outline color comes from the background of the workspace's active viewport.
            var t = control.GetActiveViewport().Background.GetContrastColorInverted();
            if (is3DRendering)
            {
                var col = c;

                // Only push the alpha down to a minimum of 220. This will preserve the cylindrical shading of the color.
                if (Lighting)
                {
                    col = Color.FromArgb(220, c);
                }

                control.RenderContext.SetColorWireframe(col);
                // The quad uses the unscaled ItemSize.Width and the scaled height h.
                control.RenderContext.DrawQuad(new RectangleF(new PointF(x, y2), new SizeF(ItemSize.Width, h)));

                if (!Lighting)
                {
                    control.RenderContext.SetColorWireframe(t);
                    // Outlines the rectangle on three sides and extends the top and bottom edges a
                    // third of a width past it as tick marks; the next line closes the right side.
                    control.RenderContext.DrawLineStrip(new[] {
                        new Point2D(x + ItemSize.Width * 1.333f, y2),
                        new Point2D(x, y2),
                        new Point2D(x, y2 + h),
                        new Point2D(x + ItemSize.Width * 1.333f, y2 + h)});

                    control.RenderContext.DrawLine(new Point2D(x + ItemSize.Width, y2), new Point2D(x + ItemSize.Width, y2 + h));
                }
            }
            else
            {
                // The GDI+ rectangle is one pixel narrower than ItemSize.Width before scaling, and
                // its height is the scaled row height.
                var tick = (int)((ItemSize.Width - 1) * scaleFactor);
                var height = (int)(h * scaleFactor);
                g.FillRectangle(new SolidBrush(c), x, y, tick, height);
                if (!Lighting)
                {
                    var pen = new System.Drawing.Pen(t);
                    // Same outline as the render-context path, with ticks a third of the drawn
                    // width long.
                    g.DrawLines(pen, new[] { new PointF(x + tick * 1.333f, y2), new PointF(x, y2), new PointF(x, y2 + height),
                                                 new PointF(x + tick * 1.333f, y2 + height)});
                    g.DrawLine(pen, x + tick, y2, x + tick, y2 + height);
                }
            }
        }

        internal void ReleaseTextures()
        {
            // Releasing leaves dirty set, so the textures are rebuilt on the next render-context
            // draw.
            DisposeTextures();
        }

        /// <summary>
        /// Dispose method (revised to release the textures).
        /// </summary>
        public override void Dispose()
        {
            // Disposes the internal fonts this instance created, then the textures.
            base.Dispose();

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

            ReleaseTextures();
        }


        /// <summary>
        /// Builds a gradient from blue to red with the specified number of hue steps per segment.
        /// </summary>
        ///<example>
        /// <code>
        /// var legend = new Legend(Legend.BuildGradient());
        /// legend.SetRange(min, max);
        /// </code>
        ///</example>
        public static ObservableCollection<System.Windows.Media.Brush> BuildGradient(int hueSteps = 9)
        {
            // Builds four segments: blue to cyan, cyan to green, green to yellow and yellow to
            // red, giving 4 * hueSteps - 3 entries. With the default 9 that is 33 entries matching
            // RedToBlue33: the first segment's green is 255 * i / 8 in integers, so 31, 63, 95 and
            // so on. A hueSteps of 1 makes the integer division by hueSteps - 1 throw.
            var list = new List<System.Windows.Media.Brush>();

            // The first segment includes i = 0, pure blue; later loops start at 1 to skip the end
            // color the previous segment already added.
            for (int i = 0; i < hueSteps; i++)
                list.Add(RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, (int)(255 * i / (hueSteps - 1)), 255))); // blu - ciano

            for (int i = 1; i < hueSteps; i++)
                list.Add(RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(0, 255, (int)(255 - 255 * (i / (hueSteps - 1.0)))))); // ciano - verde

            for (int i = 1; i < hueSteps; i++)
                list.Add(RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb((int)(255 * i / (hueSteps - 1)), 255, 0))); // verde - giallo

            for (int i = 1; i < hueSteps; i++)
                list.Add(RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, (int)(255 - 255 * (i / (hueSteps - 1.0))), 0))); // giallo - rosso

            // Every call returns a new collection.
            return new ObservableCollection<System.Windows.Media.Brush>(list);
        }

        /// <summary>
        /// Blue to Red with equal brightness on 17 colors table legend.
        /// </summary>
        public static ObservableCollection<System.Windows.Media.Brush> RedToBlue17
        {
            // Each read builds a new collection, so callers can edit it without affecting other
            // legends; 17 colors stepping by about 64 through cyan, green and yellow.
            get
            {
                return new ObservableCollection<System.Windows.Media.Brush>() {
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
        /// Blue to Red with equal brightness.
        /// </summary>
        public static ObservableCollection<System.Windows.Media.Brush> RedToBlue9
        {
            // The default table: 9 colors stepping by 127 or 128 per channel, a new collection on
            // each read.
            get
            {
                return new ObservableCollection<System.Windows.Media.Brush>() {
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
        /// Blue to Red with equal brightness on 33 colors table legend.
        /// </summary>
        public static ObservableCollection<System.Windows.Media.Brush> RedToBlue33
        {
            // 33 colors stepping by 32 per channel; BuildGradient(9) yields the same values.
            get
            {
                return new ObservableCollection<System.Windows.Media.Brush>() {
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
        /// Sets a legend to represent different factors of safety. Colors include red, yellow, green, and blue.
        /// </summary>
        public static ObservableCollection<System.Windows.Media.Brush> FactorOfSafety15
        {
            get
            {
                // 15 bands: 1 red, 4 of (255, 180, 0), 5 green and 5 blue. After SetRange(0, 1.5)
                // each band is 0.1 wide, so red covers 0 to 0.1, (255, 180, 0) 0.1 to 0.5, green
                // 0.5 to 1.0 and blue 1.0 to 1.5.
                return new ObservableCollection<System.Windows.Media.Brush>() {
                    RenderContextUtility.ConvertColor(Color.FromArgb(255, 0, 0)),
                    RenderContextUtility.ConvertColor(Color.FromArgb(255, 180, 0)),
                    RenderContextUtility.ConvertColor(Color.FromArgb(255, 180, 0)),
                    RenderContextUtility.ConvertColor(Color.FromArgb(255, 180, 0)),
                    RenderContextUtility.ConvertColor(Color.FromArgb(255, 180, 0)),
                    RenderContextUtility.ConvertColor(Color.FromArgb(0, 255, 0)),
                    RenderContextUtility.ConvertColor(Color.FromArgb(0, 255, 0)),
                    RenderContextUtility.ConvertColor(Color.FromArgb(0, 255, 0)),
                    RenderContextUtility.ConvertColor(Color.FromArgb(0, 255, 0)),
                    RenderContextUtility.ConvertColor(Color.FromArgb(0, 255, 0)),
                    RenderContextUtility.ConvertColor(Color.FromArgb(0, 0, 255)),
                    RenderContextUtility.ConvertColor(Color.FromArgb(0, 0, 255)),
                    RenderContextUtility.ConvertColor(Color.FromArgb(0, 0, 255)),
                    RenderContextUtility.ConvertColor(Color.FromArgb(0, 0, 255)),
                    RenderContextUtility.ConvertColor(Color.FromArgb(0, 0, 255)),
                };
            }
        }

        public event EventHandler Disposed;

        internal bool IsDifferentFrom(Legend legend)
        {
            // True when any listed setting differs; fonts are compared through the resolved
            // TitleFont and TextFont with Equals, and color tables through CompareColorTables by
            // converted color.
            return Min != legend.Min || Max != legend.Max || Title != legend.Title || Subtitle != legend.Subtitle ||
                Position != legend.Position || ItemSize != legend.ItemSize || IsSlave != legend.IsSlave ||
                Visible != legend.Visible || AlignValuesRight != legend.AlignValuesRight || FormatString != legend.FormatString ||
                TextBackgroundColor != legend.TextBackgroundColor || TitleColor != legend.TitleColor || TextColor != legend.TextColor ||
                !TitleFont.Equals(legend.TitleFont) || !TextFont.Equals(legend.TextFont) || !CompareColorTables(ColorTable, legend.ColorTable) ||
                AlignValuesVerticalMiddle != legend.AlignValuesVerticalMiddle ||
                Lighting != legend.Lighting;
        }

        private bool CompareColorTables(ObservableCollection<System.Windows.Media.Brush> ct1, ObservableCollection<System.Windows.Media.Brush> ct2)
        {
            // Different counts differ; otherwise each pair of brushes is converted to
            // System.Drawing colors and compared in order.
            if (ct1.Count != ct2.Count)
                return false;

            for (int i = 0; i < ct1.Count; ++i)
            {
                if (RenderContextUtility.ConvertColor(ct1[i]) != RenderContextUtility.ConvertColor(ct2[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the entity's bounding box in the specified viewport.
        /// </summary>
        /// <param name="viewport">The viewport containing the entity for which calculate the bounding box.</param>
        /// <returns>The bounding box of the entity in the specified viewport.</returns>
        public override Rectangle GetBounds(Viewport viewport)
        {
            // Returns a copy shifted by the viewport's Location, so the stored viewport-relative
            // rectangle is left unchanged.
            var tmp = boundsInViewport;
            tmp.Location = new Point(tmp.X + viewport.Location.X, tmp.Y + viewport.Location.Y);
            return tmp;
        }

        /// <summary>
        /// Gets a snapshot (bitmap) of the legend.
        /// </summary>
        /// <param name="viewport">Viewport containing the entity.</param>
        /// <param name="size">size of the thumbnail to be generated - maximum bounds of the entity (at most a square).</param>
        /// <param name="backgroundColor">Color with which fill the background of the thumbnail. If empty (default) the preview uses the viewport background.</param>
        public override Image GetThumbnail(Viewport viewport, Size size, Color backgroundColor)
        {
            // With an explicit background the render context is cleared to it and the requested
            // size is replaced by the last drawn picking size.
            if (!backgroundColor.IsEmpty)
            {
                var renderContext = viewport.ParentWorkspace.RenderContext;
                renderContext.ClearColor(backgroundColor);
                renderContext.ClearDepthStencil(true, true);
                size = boundsInViewport.Size; // changes the desired size to force recalculation of textures to fit the buffer
            }

            // Temporarily moves the picking rectangle to Position for the base snapshot and
            // restores it afterwards, so the bounds from the last draw survive.
            var oldVal = boundsInViewport;
            boundsInViewport.Location = Position;
            var bitmap = base.GetThumbnail(viewport, size, backgroundColor);
            boundsInViewport = oldVal;
            return bitmap;
        }

        /// <summary>
        /// Do not override to draw the entity.
        /// </summary>
        protected override void DrawForBitmap(object drawSceneParams)
        {
        }

        /// <summary>
        /// Updates the current legend's parameter with another legend.
        /// </summary>
        /// <param name="another">An legend which has changed.</param>
        public override void Update(IUserInterfaceElement another)
        {
            // Throws InvalidCastException for anything that is not a Legend. Copies through
            // Initialize, so every change callback runs as in construction; colors pass through
            // the other legend's System.Drawing mirrors and are converted back to brushes, and the
            // ColorTable collection is shared rather than copied.
            var l = (Legend)another;
            Initialize(l.Min, l.Max, l.Title, l.Subtitle, l.Position, l.ItemSize, l.IsSlave, l.Visible, l.AlignValuesRight, l.FormatString,
                        l._textBackgroundColor, l._titleColor, l._textColor, l.TitleFont, l.TextFont, l.ColorTable, l.Lighting, l.AlignValuesVerticalMiddle);
        }

        /// <summary>
        /// Creates a deep copy of this legend.
        /// </summary>
        /// <returns>A copy of this legend.</returns>
        public virtual object Clone()
        {
            // The copy constructor carries the settings Initialize takes, and the font dependency
            // properties are set here on top. The new legend receives the same ColorTable
            // collection instance, so both subscribe to its changes.
            return new Legend(this)
            {
                FontFamily = FontFamily,
                FontStyle = FontStyle,
                FontWeight = FontWeight,
                FontSize = FontSize,
                TitleFontSize = TitleFontSize
            };
        }

        private void ColorTable_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Adding or removing colors resizes values while keeping Min and Max: going from 9 to
            // 10 colors over 0 to 100 gives 11 values 10 apart. Replacing a color keeps the count,
            // so the array is rewritten in place with the same numbers, and SetRange sets dirty
            // either way.
            SetRange(Min, Max);
            RaisePropertyChangedEvent(this, null);
        }

        ///<summary>
        ///Returns an array of colors referenced in the color palette.
        ///</summary>
        ///<returns>The color table.</returns>
        Color[] ILegend.GetColorTable()
        {
            // Converts each brush to a System.Drawing color in order; returns null when there is
            // no table.
            if (ColorTable == null)
                return null;

            var colorTable = new Color[ColorTable.Count];
            for (int i = 0; i < ColorTable.Count; i++)
                colorTable[i] = RenderContextUtility.ConvertColor(ColorTable[i]);

            return colorTable;
        }
    }
}
