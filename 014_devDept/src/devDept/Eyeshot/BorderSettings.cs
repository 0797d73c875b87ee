using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using devDept.Graphics;
using devDept.Eyeshot.Converters;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Class that stores the border setting.
    /// </summary>
    [TypeConverter(typeof(BorderConverter))]
    [Serializable]
    public class BorderSettings : FrameworkElement
    {
        /// <summary>
        /// These fields mirror the dependency property values and are only written by the change
        /// callbacks.
        /// </summary>
        private Brush _color;
        private bool _visible;
        private int _cornerRadius;

        /// <summary>
        /// Initializes a new instance of the <see cref="BorderSettings" /> class. 
        /// </summary>
        public BorderSettings() : this(DefaultColor, DefaultCornerRadius, true) { }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="BorderSettings" /> class. 
        /// </summary>
        /// <param name="color"><see cref="System.Drawing.Color" /> smpecified by the user to set the border to highlight.</param>
        /// <param name="cornerRadius">Border's corner radius.</param>
        /// <param name="visible">Visibility status.</param>
        public BorderSettings(System.Drawing.Color color, int cornerRadius, bool visible)
        {                        
            // The Color setter also sets the isDirty.
            Color = color.ConvertColor();
            // If a value equals the registered default, no change callback fires and its mirror
            // field stays unset.
            CornerRadius = cornerRadius;
            Visible = visible;

            // Called explicitly because a constructor call that matches the defaults fires no
            // callbacks, yet a new instance must still start as modified.
            SetModified(true);
        }

        /// <summary>
        /// Identifies the <see cref="Color"/> dependency property that is stored in the control as a DependecyProperty instance, and is accessible through the SetValue and GetValue methods.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(BorderSettings),
            new FrameworkPropertyMetadata(DefaultColor.ConvertColor(), ColorColorChanged));

        /// <summary>
        /// Gets or sets the border's color.
        /// </summary>              
        [Description("Border's color.")]
        public Brush Color
        {
            // Reads come from the dependency property, not from _color.
            get { return (Brush)GetValue(ColorProperty); }
            // SetCurrentValue changes the value without replacing an existing binding or style
            // source.
            set { SetCurrentValue(ColorProperty, value); }
        }

        private static void ColorColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Abilitates border drawing.
            var borderSettings = (BorderSettings)d;
            // Every change marks the settings as modified, so the viewer knows the border must be
            // drawn again.
            borderSettings._color = (Brush)e.NewValue;
            borderSettings.SetModified(true);

            // No event is raised unless the static RaisePropertyEvents is true.
            borderSettings.RaisePropertyChangedEvent(borderSettings, e.Property);
        }

        /// <summary>
        /// Identifies the <see cref="Visible"/> dependency property that is stored in the control as a DependecyProperty instance, and is accessible through the SetValue and GetValue methods.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(BorderSettings),
            new FrameworkPropertyMetadata(true, VisibleChanged));

        /// <summary>
        /// Gets or sets visibility status.
        /// </summary>                      
        [Description("Visibility status.")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetCurrentValue(VisibleProperty, value); }
        }

        private static void VisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Abilitates border drawing.
            var borderSettings = (BorderSettings)d;
            // Same pattern as the colour callback: update the mirror, mark as modified, then
            // notify.
            borderSettings._visible = (bool)e.NewValue;
            borderSettings.SetModified(true);

            borderSettings.RaisePropertyChangedEvent(borderSettings, e.Property);
        }

        /// <summary>
        /// Identifies the <see cref="CornerRadius"/> dependency property that is stored in the control as a DependecyProperty instance, and is accessible through the SetValue and GetValue methods.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(int), typeof(BorderSettings),
            new FrameworkPropertyMetadata(DefaultCornerRadius, CornerRadiusChanged));

        /// <summary>
        /// Gets or sets border's corner radius.
        /// </summary>                      
        [Description("Border's corner radius.")]
        public int CornerRadius
        {
            get { return (int)GetValue(CornerRadiusProperty); }
            set { SetCurrentValue(CornerRadiusProperty, value); }
        }

        private static void CornerRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Abilitates border drawing.
            var borderSettings = (BorderSettings)d;
            // Any int is accepted; no range is enforced here.
            borderSettings._cornerRadius = (int)e.NewValue;
            borderSettings.SetModified(true);

            borderSettings.RaisePropertyChangedEvent(borderSettings, e.Property);
        }

        #region Events

        /// <summary>
        /// Identifies the <see cref="PropertyChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent PropertyChangedEvent = EventManager.RegisterRoutedEvent("PropertyChanged", RoutingStrategy.Direct, typeof(UIRoutedEventHandler), typeof(BorderSettings));

        /// <summary>
        /// Occurs when one of the exposed properties change.
        /// </summary>        
        public event UIRoutedEventHandler PropertyChanged
        {
            // The routing strategy is Direct, so only handlers attached to this element receive
            // the event.
            add { AddHandler(PropertyChangedEvent, value); }
            remove { RemoveHandler(PropertyChangedEvent, value); }
        }

        /// <summary>
        /// Raises the PropertyChanged event. This method is invoked whenever the PropertyChanged property changes.
        /// </summary>
        /// <param name="source">Object raising the event.</param>
        /// <param name="property">Property that has been modified.</param>        
        protected virtual void RaisePropertyChangedEvent(object source, DependencyProperty property)
        {
            // This static switch is false by default and is shared by every instance.
            if (RaisePropertyEvents)
            {
                var arguments = new UIRoutedEventArgs(PropertyChangedEvent, source, property);
                RaiseEvent(arguments);
            }
        }

        #endregion

        #region Helper members

        private static System.Drawing.Color DefaultColor
        {
            // An opaque mid-grey whose ARGB value HasNonDefaultValues compares against.
            get { return System.Drawing.Color.FromArgb(255, 130, 130, 130); }
        }

        private static int DefaultCornerRadius
        {
            get { return 0; }
        }

        #endregion        

        #region Static members

        /// <summary>
        /// The setting is process-wide; turning it on affects every BorderSettings at once.
        /// </summary>
        internal static bool RaisePropertyEvents = false;

        #endregion

        #region Modification members

        /// <summary>
        /// Stays true until an outside caller clears it with SetModified(false).
        /// </summary>
        bool isDirty = false;

        internal bool IsModified()
        {
            return isDirty;
        }

        internal void SetModified(bool value)
        {
            isDirty = value;
        }

        internal bool HasNonDefaultValues()
        {
            // Colours are compared by ARGB value, so an equal brush built elsewhere still counts
            // as the default. A hidden border counts as non-default.
            return (Color.ConvertColor().ToArgb()!=DefaultColor.ToArgb() || CornerRadius!=DefaultCornerRadius || !Visible);
        }

        #endregion

        #region Methods
        
        /// <summary>
        /// Callback to handle the change in the content of the ObservableCollection property and report it as change to the primary property object.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event data.</param>
        protected internal void ObservableCollectionPropertyChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Passing a null property means that something changed without naming which property.
            RaisePropertyChangedEvent(this, null);
        }

        #endregion
    }
}
