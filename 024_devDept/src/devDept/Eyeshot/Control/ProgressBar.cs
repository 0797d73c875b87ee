using System;
using System.ComponentModel;
using System.Drawing;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Control.Converters;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The progress indicator drawn over a viewport while a work unit runs: its style, value, text,
    /// colours, size and cancel button, and the environment or workspace it belongs to.
    /// </summary>
    [TypeConverter(typeof(ProgressBarConverter))]
    public class ProgressBar : IDisposable
    {
        /// <summary>Progress bar styles.</summary>
        public enum styleType
        {
            /// <summary>A straight bar.</summary>
            Linear,
            /// <summary>A ring.</summary>
            Circular,
            /// <summary>A half ring with a needle.</summary>
            Speedometer
        }

        private static readonly Color DefaultTextColor = Color.Black;
        private static readonly Color DefaultTextBackgroundColor = Color.Transparent;
        private static readonly Color DefaultColor = Color.FromArgb(0, 120, 215);

        public ProgressBar()
            : this(styleType.Linear, 0, string.Empty, DefaultTextColor, DefaultTextBackgroundColor, DefaultColor, 1, true, null, true, 1, 1, true)
        {
        }

        public ProgressBar(styleType styleMode, int value, string text, Color textColor, Color textBackgroundColor, Color color, double drawScale,
            bool visible, ToolBarButton cancelButton, bool lighting, double thicknessFactor, double lengthFactor, bool showPercentText)
        {
            StyleMode = styleMode;
            Value = value;
            Text = text;
            TextColor = textColor;
            TextBackgroundColor = textBackgroundColor;
            Color = color;
            DrawScale = drawScale;
            Visible = visible;
            CancelButton = cancelButton;
            Lighting = lighting;
            ThicknessFactor = thicknessFactor;
            LengthFactor = lengthFactor;
            ShowPercentText = showPercentText;
        }

        public styleType StyleMode { get; set; }

        /// <summary>Progress in percent.</summary>
        public int Value { get; set; }

        public string Text { get; set; }

        public Color TextColor { get; set; }

        public Color TextBackgroundColor { get; set; }

        public Color Color { get; set; }

        public double DrawScale { get; set; }

        public bool Visible { get; set; }

        public ToolBarButton CancelButton { get; set; }

        public bool Lighting { get; set; }

        public double ThicknessFactor { get; set; }

        public double LengthFactor { get; set; }

        public bool ShowPercentText { get; set; }

        /// <summary>Index of the viewport the bar is drawn over.</summary>
        public int ViewportIndex { get; set; }

        internal Environment ParentEnvironment { get; set; }

        internal Workspace ParentWorkspace { get; set; }

        /// <summary>
        /// True when any setting differs from the one a new bar has.
        /// </summary>
        internal bool ShouldSerialize()
        {
            return StyleMode != styleType.Linear || Value != 0 || !string.IsNullOrEmpty(Text) || TextColor != DefaultTextColor ||
                   TextBackgroundColor != DefaultTextBackgroundColor || Color != DefaultColor || DrawScale != 1 || !Visible ||
                   CancelButton != null || !Lighting || ThicknessFactor != 1 || LengthFactor != 1 || !ShowPercentText;
        }

        /// <summary>
        /// Redraws the parent environment after a setting changed.
        /// </summary>
        internal void _progressBarPropertyChanged(object sender, EventArgs e)
        {
            ParentEnvironment?.Invalidate();
        }

        /// <summary>
        /// Redraws the parent workspace after a setting changed.
        /// </summary>
        internal void workspacePropertyChanged(object sender, EventArgs e)
        {
            if (!updating)
                ParentWorkspace?.UpdateScene();
        }

        /// <summary>
        /// True between <see cref="BeginUpdate"/> and <see cref="EndUpdate"/>.
        /// </summary>
        private bool updating;

        /// <summary>
        /// Holds back the redraws setting changes ask for, while the workspace rearranges its
        /// viewports.
        /// </summary>
        internal void BeginUpdate()
        {
            updating = true;
        }

        /// <summary>
        /// Ends <see cref="BeginUpdate"/> and redraws the parent workspace once.
        /// </summary>
        internal void EndUpdate()
        {
            updating = false;
            ParentWorkspace?.UpdateScene();
        }

        /// <summary>
        /// Lets go of the environment and workspace the bar belongs to.
        /// </summary>
        public void Dispose()
        {
            ParentEnvironment = null;
            ParentWorkspace = null;
        }
    }
}
