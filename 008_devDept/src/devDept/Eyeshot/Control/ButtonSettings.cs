/*
 * Holds toolbar button settings: size, corner radius, highlight color, gap, fill brush and
 * background visibility. Size is stored unscaled and read back multiplied by the vertical screen
 * scaling, taken from the owning workspace when one is set and from a global utility otherwise.
 * The GetDefault methods feed the constructors, the Is…Modified and Reset helpers, and
 * HasModifiedValues. The compiled flag is kept only for callers to set and query.
 */
using System.ComponentModel;
using System.Drawing;
#pragma warning disable 1591

namespace devDept.Eyeshot.Control
{
	[TypeConverter(typeof(devDept.Eyeshot.Control.Converters.ButtonSettingsConverter))]
	public class ButtonSettings
	{
		
		#region Constructors
		public ButtonSettings() : this(GetDefaultSize(), GetDefaultCornerRadius(), GetDefaultGap(), GetDefaultHighlightColor())
		{
		}
		
		public ButtonSettings(int buttonSize, int buttonCornerRadius, int gap, System.Drawing.Color buttonHighlightColor) : base()
		{
			this.Size = buttonSize;
			this.CornerRadius = buttonCornerRadius;
			this.HighlightColor = devDept.Graphics.RenderContextUtility.ConvertColor(buttonHighlightColor);
			this.Gap = gap;
		}
		#endregion
		
		
		#region Fields
		/// <summary>
		/// May be null; when null, GetScaling falls back to the global scaling level.
		/// </summary>
		internal Workspace workspace;
		
		private int _buttonSize;
		
		private int _buttonCornerRadius;
		
		private System.Drawing.Color _buttonHighlightColor;
		
		private int _gap;
		#endregion
		
		#region SetScaled()
        private System.Drawing.SizeF GetScaling()
        {
			return workspace?.GetScalingLevel() ?? Geometry.UtilityEx.GetScalingLevel();
        }
		#endregion
		
		
		#region DEFAULT_*Value
        internal static int GetDefaultSize()
        {
            return 32;
        }
		internal static int GetDefaultCornerRadius()
        {
            return 0;
        }
		internal static System.Drawing.Color GetDefaultHighlightColor()
        {
            return System.Drawing.Color.Crimson;
        }
		internal static int GetDefaultGap()
        {
            return 5;
        }
		#endregion
		
		
		#region ValueProperties
		[System.ComponentModel.Description("Button size.")]
		public int Size
		{
			get
			{
                SizeF scalingLevel = GetScaling();
				// The result is truncated, for example 32 at a scaling of 1.25 gives 40, and 30 at
				// 1.25 gives 37.
				return (int)(_buttonSize * scalingLevel.Height);
			}
			set
			{
				// Zero or negative sizes throw. The constructors and ResetSize both go through
				// this check.
				if (value <= 0)
					throw new devDept.Eyeshot.EyeshotException(global::ResourceStrings.GetString(984663654));
				_buttonSize = value;
			}
		}

		internal bool IsSizeModified()
        {
				// Compares the raw stored size rather than the scaled getter, so a scaled display
				// alone never counts as a modification.
				return !((_buttonSize == GetDefaultSize()));
        }

		internal void ResetSize()
        {
			this.Size = GetDefaultSize();
        }
		
		
		[System.ComponentModel.Description("Button corner radius.")]
		public int CornerRadius
		{
			get
			{
				return _buttonCornerRadius;
			}
			set
			{
				_buttonCornerRadius = value;
			}
		}

		internal bool IsCornerRadiusModified()
        {
				return !((CornerRadius == GetDefaultCornerRadius()));
        }

		internal void ResetCornerRadius()
        {
			this.CornerRadius = GetDefaultCornerRadius();
        }
		
		
		[System.ComponentModel.Description("The button highlight color.")]
		public System.Windows.Media.Brush HighlightColor
		{
			get
			{
				// The color is stored as System.Drawing.Color, and each read returns a brush
				// converted from it.
				return Graphics.RenderContextUtility.ConvertColor(_buttonHighlightColor);
			}
			set
			{
				_buttonHighlightColor = Graphics.RenderContextUtility.ConvertColor(value);
			}
		}
		
		
		[System.ComponentModel.Description("Distance between ToolBar Buttons.")]
		public int Gap
		{
			get
			{
				return _gap;
			}
			set
			{
				_gap = value;
			}
		}

		internal bool IsGapModified()
        {
				return !((Gap == GetDefaultGap()));
        }

		internal void ResetGap()
        {
			this.Gap = GetDefaultGap();
        }
		#endregion
		
		
		#region Appearance
		[System.ComponentModel.Description("The button fill color.")]
		public System.Windows.Media.Brush Color { get; set; }

		[System.ComponentModel.Description("Whether the button background is drawn.")]
		public bool Visible { get; set; }

		// False once the style changed and the corner images must be built again.
		private bool _compiled;

		internal void SetCompiled(bool value)
		{
			_compiled = value;
		}

		internal bool IsCompiled()
		{
			return _compiled;
		}
		#endregion


		#region SerializationMethods
		internal bool HasModifiedValues()
		{
			// Like IsSizeModified, this uses the unscaled size field. Color comparison uses ARGB
			// values, so an equal color from a different source still counts as default.
			return (_buttonSize != GetDefaultSize()
					|| this.CornerRadius != GetDefaultCornerRadius()
					|| _buttonHighlightColor.ToArgb() != GetDefaultHighlightColor().ToArgb()
					|| this.Gap != GetDefaultGap()
				);
		}
		#endregion
	}
}
