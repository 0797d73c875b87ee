/*
 * Holds a border's color, visibility and corner radius as WPF dependency properties whose defaults
 * are an opaque gray, visible, and a radius of 0. Each wrapper property writes through
 * SetCurrentValue. The matching change callback then copies the new value into a private field,
 * marks the settings invalidated, and raises the direct PropertyChanged routed event only while
 * the static RaisePropertyChangedEvents flag is true. Other code reads and clears the invalidated
 * flag through IsInvalidated and SetInvalidated. It also asks
 * detectScreenResolutionChangesIfApplicable whether corner images need rebuilding, and
 * HasNonDefaultValues whether any value differs from the defaults.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
#pragma warning disable 1591

namespace devDept.Eyeshot.Control
{
    [Serializable]
	[TypeConverter(typeof(Converters.BorderConverter))]
	public class BorderSettings : FrameworkElement
	{
		
		#region Constructors
		public BorderSettings() : this(GetDefaultColor(), GetDefaultCornerRadius(), true)
		{
		}
		
		/// <summary>
		/// The color is converted from System.Drawing to a WPF brush. Each assignment runs its
		/// change callback only if the value differs from the registered default.
		/// </summary>
		public BorderSettings(System.Drawing.Color color, int cornerRadius, bool visible) : base()
		{         
			this.Color = devDept.Graphics.RenderContextUtility.ConvertColor(color);
			this.CornerRadius = cornerRadius;
			this.Visible = visible;
			// This explicit call is needed because with all-default arguments no change callback
			// runs, so the invalidated flag would otherwise stay unset.
			this.SetInvalidated(true);
		}
		#endregion
		
		
		#region Fields
		private System.Windows.Media.Brush _color;
		
		private bool _visible;
		
		private int _cornerRadius;
		
		private bool _isInvalidated;

		/// <summary>
		/// Shared by every instance. While it is false, the change callbacks still update fields
		/// and the invalidated flag but raise no PropertyChanged event.
		/// </summary>
		internal static bool RaisePropertyChangedEvents = false;
		#endregion
		
		
		#region DependecyProperties
		#region Color Property
		public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(global::ResourceStrings.GetString(984663351), typeof(System.Windows.Media.Brush), typeof(devDept.Eyeshot.Control.BorderSettings), new FrameworkPropertyMetadata(devDept.Graphics.RenderContextUtility.ConvertColor(GetDefaultColor()), new PropertyChangedCallback(OnColorPropertyChanged)));
		
        [System.ComponentModel.Description("The border color.")]
		public System.Windows.Media.Brush Color
		{
			get
			{
				return ((System.Windows.Media.Brush)(GetValue(ColorProperty)));
			}
			set
			{
				// SetCurrentValue changes the effective value without replacing a binding or other
				// value source set on the property.
				SetCurrentValue(ColorProperty, value);
			}
		}
		
		private static void OnColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BorderSettings con = ((BorderSettings)(d));
				
			// WPF runs this callback only when the effective value actually changes, so setting
			// the same brush again leaves the invalidated flag alone.
			con._color = (System.Windows.Media.Brush)(e.NewValue);
			con.SetInvalidated(true);
		    con.RaisePropertyChangedEvent(con, e.Property);
		}
		#endregion
		
		#region Visible Property
		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(global::ResourceStrings.GetString(984663339), typeof(bool), typeof(devDept.Eyeshot.Control.BorderSettings), new FrameworkPropertyMetadata(true, new PropertyChangedCallback(OnVisiblePropertyChanged)));
		
        [System.ComponentModel.Description("The border visibility status.")]
		public bool Visible
		{
			get
			{
				return ((bool)(GetValue(VisibleProperty)));
			}
			set
			{
				SetCurrentValue(VisibleProperty, value);
			}
		}
		
		private static void OnVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BorderSettings con = ((BorderSettings)(d));
				
			con._visible = (bool)(e.NewValue);
			con.SetInvalidated(true);
		    con.RaisePropertyChangedEvent(con, e.Property);
		}
		#endregion
		
		#region CornerRadius Property
		public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(global::ResourceStrings.GetString(984663513), typeof(int), typeof(devDept.Eyeshot.Control.BorderSettings), new FrameworkPropertyMetadata(GetDefaultCornerRadius(), new PropertyChangedCallback(OnCornerRadiusPropertyChanged)));
		
        [System.ComponentModel.Description("The border corner radius.")]
		public int CornerRadius
		{
			get
			{
				return ((int)(GetValue(CornerRadiusProperty)));
			}
			set
			{
				SetCurrentValue(CornerRadiusProperty, value);
			}
		}
		
		private static void OnCornerRadiusPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BorderSettings con = ((BorderSettings)(d));
				
			con._cornerRadius = (int)(e.NewValue);
			con.SetInvalidated(true);
		    con.RaisePropertyChangedEvent(con, e.Property);
		}
		#endregion
		#endregion
		
		
		#region DEFAULT_*Value
		private static System.Drawing.Color GetDefaultColor()
		{
			return System.Drawing.Color.FromArgb(255, 130, 130, 130);
		}

		private static int GetDefaultCornerRadius()
		{
			return 0;
		}
		#endregion
		
		
		#region Supplementary Stuff
		/// <summary>
		/// With Direct routing, only handlers attached to this BorderSettings instance receive the
		/// event.
		/// </summary>
		public static readonly RoutedEvent PropertyChangedEvent = EventManager.RegisterRoutedEvent(global::ResourceStrings.GetString(984663282), RoutingStrategy.Direct, typeof(Graphics.UIRoutedEventHandler), typeof(BorderSettings));
		
		public event Graphics.UIRoutedEventHandler PropertyChanged
		{
			add
			{
				AddHandler(PropertyChangedEvent, value);
			}
			remove
			{
				RemoveHandler(PropertyChangedEvent, value);
			}
		}
		
		protected virtual void RaisePropertyChangedEvent(Object source, DependencyProperty property)
		{
	        if(RaisePropertyChangedEvents)
	        {
				Graphics.UIRoutedEventArgs e = new Graphics.UIRoutedEventArgs(PropertyChangedEvent, source, property);
				RaiseEvent(e);
			}
		}
		
		/// <summary>
		/// The property is passed as null, so handlers cannot tell which value changed. This still
		/// only fires while RaisePropertyChangedEvents is true.
		/// </summary>
		protected internal void ObservableCollectionPropertyChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Any change to the collection is reported as a property change.
			RaisePropertyChangedEvent(this, null);
		}
		#endregion

		internal bool IsInvalidated()
		{
			return _isInvalidated;
		}

		internal void SetInvalidated(bool value)
		{
			_isInvalidated = value;
		}

		private System.Drawing.SizeF _cornerImagesScaling;

		/// <summary>
		/// True once the screen scaling differs from the one the corner images were built for
		/// (the first call counts as a change); null while the border is hidden, when there are no
		/// corner images to rebuild.
		/// </summary>
		internal bool? detectScreenResolutionChangesIfApplicable()
		{
			if (!Visible)
				return null;

			System.Drawing.SizeF scaling = devDept.Geometry.Utility.GetScalingLevel();
			// The field starts as an empty SizeF of 0 by 0, which is why a real scaling on the
			// first call compares unequal.
			if (scaling == _cornerImagesScaling)
				return false;

			// For example, after storing 1.5 by 1.5, a later call at the same scaling returns
			// false until the scaling changes again.
			_cornerImagesScaling = scaling;
			return true;
		}

		internal bool HasNonDefaultValues()
		{
			// The brush is converted back to a System.Drawing color and compared by ARGB, so any
			// brush converting to 255,130,130,130 counts as the default.
			return (Graphics.RenderContextUtility.ConvertColor(Color).ToArgb() != GetDefaultColor().ToArgb()
					|| CornerRadius != GetDefaultCornerRadius()
					|| this.Visible != true
				);
		}
	}
}
