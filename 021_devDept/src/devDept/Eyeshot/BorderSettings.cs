/*
 * Holds a border's color, visibility and corner radius as WPF dependency properties. Each setter
 * goes through SetCurrentValue, so the matching static callback runs whenever the effective value
 * changes. Each callback copies the new value into a private field, marks the settings as needing
 * a refresh and raises the direct routed PropertyChanged event. That event is raised only while
 * the shared RaiseChangeEvents switch is on. HasNonDefaultValues compares the current state with
 * the gray, zero-radius, visible defaults.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Color = System.Drawing.Color;
using devDept.Graphics;
using System.Windows;
using System.Windows.Media;
using devDept.Eyeshot.Converters;

namespace devDept.Eyeshot
{
    [Serializable(), TypeConverter(typeof(BorderConverter))]
    public class BorderSettings : FrameworkElement
    {
        /// <summary>
        /// Mirror of the Color dependency property, written only by OnColorChanged.
        /// </summary>
        private Brush _color;
        private bool _visible;
        private int _cornerRadius;

        public BorderSettings() : this(DefaultColor, DefaultCornerRadius, true)
        {
        }

        /// <summary>
        /// The color is converted from a System.Drawing color to a WPF brush before it is stored.
        /// </summary>
        public BorderSettings(Color color, int cornerRadius, bool visible)
        {
            // assignment
            Color = RenderContextUtility.ConvertColor(color);
            CornerRadius = cornerRadius;
            Visible = visible;

            // Property callbacks fire only when a value differs from the current one, so a value
            // equal to the registration default triggers no callback; the flag is set here so a
            // new instance is always marked for refresh.
            SetRefreshNeeded(true);
        }

        #region Dependency properties

        #region Color
        /// <summary>
        /// The border color assignment.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(StringResolver.Lookup(966145780), typeof(Brush), typeof(BorderSettings), new FrameworkPropertyMetadata(RenderContextUtility.ConvertColor(DefaultColor), new PropertyChangedCallback(OnColorChanged)));

        /// <summary>
        /// Gets or sets the border color.
        /// </summary>
        [DescriptionAttribute("The border color.")]
        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            // SetCurrentValue changes the effective value without replacing a binding or other
            // value source set on the property.
            set { SetCurrentValue(ColorProperty, value); }
        }

        /// <summary>
        /// Shared by every instance; d is the instance whose Color changed, and it is cast without
        /// a check because the property is registered only on BorderSettings.
        /// </summary>
        private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BorderSettings owner = (BorderSettings)d;
            owner._color = (Brush)e.NewValue;
            owner.SetRefreshNeeded(true);
            owner.RaisePropertyChangedEvent(owner, e.Property);
        }

        #endregion

        #region Visible
        /// <summary>
        /// The border visibility assignment.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(BorderSettings), new FrameworkPropertyMetadata(true, new PropertyChangedCallback(OnVisibleChanged)));

        /// <summary>
        /// Gets or sets the border visibility status.
        /// </summary>
        [DescriptionAttribute("The border visibility status.")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetCurrentValue(VisibleProperty, value); }
        }

        private static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BorderSettings owner = (BorderSettings)d;
            owner._visible = (bool)e.NewValue;
            owner.SetRefreshNeeded(true);
            owner.RaisePropertyChangedEvent(owner, e.Property);
        }

        #endregion

        #region CornerRadius
        /// <summary>
        /// The border corner radius assignment.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(StringResolver.Lookup(966226315), typeof(int), typeof(BorderSettings), new FrameworkPropertyMetadata(DefaultCornerRadius, new PropertyChangedCallback(OnCornerRadiusChanged)));

        /// <summary>
        /// Gets or sets the border corner radius.
        /// </summary>
        [DescriptionAttribute("The border corner radius.")]
        public int CornerRadius
        {
            get { return (int)GetValue(CornerRadiusProperty); }
            set { SetCurrentValue(CornerRadiusProperty, value); }
        }

        private static void OnCornerRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BorderSettings owner = (BorderSettings)d;
            owner._cornerRadius = (int)e.NewValue;
            owner.SetRefreshNeeded(true);
            owner.RaisePropertyChangedEvent(owner, e.Property);
        }

        #endregion

        /// <summary>
        /// Opaque medium gray, built fresh on each read; HasNonDefaultValues compares it by ARGB
        /// value, not by reference.
        /// </summary>
        static Color DefaultColor { get { return System.Drawing.Color.FromArgb(255, 130, 130, 130); } }

        static int DefaultCornerRadius { get { return 0; } }

        /// <summary>
        /// Set by every property callback and by the constructor; it is read through
        /// IsRefreshNeeded and changed only through SetRefreshNeeded.
        /// </summary>
        bool _refreshNeeded;

        internal bool IsRefreshNeeded()
        {
            return _refreshNeeded;
        }

        internal void SetRefreshNeeded(bool value)
        {
            _refreshNeeded = value;
        }

        internal bool HasNonDefaultValues()
        {
            // The brush is turned back into a System.Drawing color so both sides are compared as
            // packed ARGB integers. For example, a color of (255,130,130,130) with radius 0 and
            // Visible true counts as default, so this returns false.
            return RenderContextUtility.ConvertColor(Color).ToArgb() != DefaultColor.ToArgb() ||
                CornerRadius != DefaultCornerRadius ||
                Visible == false;
        }

        #endregion

        /// <summary>
        /// Occurs when a border setting changes.
        /// </summary>
        public event UIRoutedEventHandler PropertyChanged
        {
            add { AddHandler(PropertyChangedEvent, value); }
            remove { RemoveHandler(PropertyChangedEvent, value); }
        }

        /// <summary>
        /// With the direct strategy the event reaches only handlers on this element; it does not
        /// bubble or tunnel.
        /// </summary>
        public static readonly RoutedEvent PropertyChangedEvent = EventManager.RegisterRoutedEvent(StringResolver.Lookup(966226334), RoutingStrategy.Direct, typeof(UIRoutedEventHandler), typeof(BorderSettings));

        protected virtual void RaisePropertyChangedEvent(object source, DependencyProperty property)
        {
            // When the switch is off, the property still changes and the refresh flag is still
            // set; only the notification is dropped.
            if (RaiseChangeEvents)
            {
                UIRoutedEventArgs args = new UIRoutedEventArgs(PropertyChangedEvent, source, property);
                RaiseEvent(args);
            }
        }

        /// <summary>
        /// Static, so one switch governs all instances; it starts false, which leaves
        /// PropertyChanged silent until internal code turns it on.
        /// </summary>
        internal static bool RaiseChangeEvents = false;

        protected internal void ObservableCollectionPropertyChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Forwards a collection change as a general change; the event args carry a null
            // property, so handlers cannot tell which setting changed.
            RaisePropertyChangedEvent(this, null);
        }
    }
}
