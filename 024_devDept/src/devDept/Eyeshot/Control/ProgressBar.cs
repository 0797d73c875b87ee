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
        /// Whether the work reports a progress with no known end, shown running continuously
        /// rather than by its value.
        /// </summary>
        internal bool Continuous { get; private set; }

        private int _refreshedValue = -1;
        private string _refreshedText;

        internal void SetContinuous(bool continuous)
        {
            Continuous = continuous;
        }

        /// <summary>
        /// True when the value or the text changed since the last time it answered true, so the
        /// display shows the new progress at once; a continuous bar always wants the refresh.
        /// </summary>
        internal bool ShouldWorkHaveRefereshed()
        {
            if (!Continuous && Value == _refreshedValue && Text == _refreshedText)
                return false;

            _refreshedValue = Value;
            _refreshedText = Text;
            return true;
        }

        /// <summary>
        /// Gets or sets the rectangle, in control pixels, the bar was last drawn in; empty until
        /// it is drawn.
        /// </summary>
        internal Rectangle Bounds { get; set; }

        /// <summary>Set once cancelling the work under way was asked for.</summary>
        private bool cancelRequested;

        /// <summary>What the cancel button calls.</summary>
        private Action cancel;

        /// <summary>
        /// Tells whether the control point falls on the bar while it is shown.
        /// </summary>
        public bool Contains(Point location)
        {
            return Shown && Bounds.Contains(location);
        }

        /// <summary>
        /// True once cancelling was asked for: the bar then takes no more clicks.
        /// </summary>
        internal bool IsDisabled()
        {
            return cancelRequested;
        }

        /// <summary>
        /// Shows or hides the bar for the work about to start.
        /// </summary>
        internal void SetVisibility(bool visible)
        {
            Shown = visible;
        }

        /// <summary>
        /// Sets what the cancel button calls, making the button (a push button named Cancel) if the
        /// bar has none, and clears an earlier cancel request.
        /// </summary>
        internal void SetCancel(Action cancelWork, Font font)
        {
            cancel = cancelWork;
            cancelRequested = false;
            if (CancelButton == null)
                CancelButton = new ToolBarButton(null, "Cancel", "Cancel", ToolBarButton.styleType.PushButton, true, true);
        }

        /// <summary>
        /// Records that cancelling the work was asked for (true) or clears that (false).
        /// </summary>
        internal void AllowCancel(bool requested)
        {
            cancelRequested = requested;
        }

        /// <summary>
        /// Hands the bar back to <paramref name="control"/> when the work is over: it is hidden
        /// and forgets the cancel request.
        /// </summary>
        internal void SetControl(Workspace control)
        {
            ParentWorkspace = control;
            Shown = false;
            cancelRequested = false;
        }

        /// <summary>
        /// A mouse release on the pressed cancel button asks for the work to stop; true when it did.
        /// </summary>
        internal bool MouseUp(Workspace workspace, System.Windows.Forms.MouseEventArgs e)
        {
            if (CancelButton == null || cancelRequested || !Contains(e.Location) || CancelButton.GetState() != ToolBarButton.ToolBarButtonState.Down)
                return false;

            CancelButton.SetUpPressed();
            cancel?.Invoke();
            return true;
        }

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
        /// Redraws the parent environment once its viewports changed size or layout.
        /// </summary>
        internal void Resize()
        {
            ParentEnvironment?.Invalidate();
        }

        /// <summary>
        /// Gets or sets whether the bar is on screen now, a work unit running.
        /// </summary>
        internal bool Shown { get; set; }

        internal bool IsShown()
        {
            return Shown;
        }

        private bool hovered;

        /// <summary>
        /// A press on the bar is the bar's: on its enabled cancel button it pushes the button.
        /// Returns whether the press was on the bar.
        /// </summary>
        internal bool OnMouseDown(Workspace workspace, System.Windows.Forms.MouseEventArgs e)
        {
            if (!Visible || !Contains(e.Location))
                return false;

            if (CancelButton != null && CancelButton.Visible && CancelButton.IsSelectable())
                CancelButton.SetDownPressed();

            return true;
        }

        /// <summary>
        /// Follows the mouse over the bar; returns whether the mouse is over it, so the elements
        /// below take no hover.
        /// </summary>
        internal bool OnMouseMove(Workspace workspace, System.Windows.Forms.MouseEventArgs e)
        {
            bool over = Visible && Contains(e.Location);
            if (over != hovered)
            {
                hovered = over;
                workspace.Invalidate();
            }

            return over;
        }

        /// <summary>
        /// Lets go of the environment and workspace the bar belongs to.
        /// </summary>
        public void Dispose()
        {
            ParentEnvironment = null;
            ParentWorkspace = null;
        }

        /// <summary>
        /// Tells whether the bar can be shown now: it is visible and the viewport it is placed
        /// over exists in its workspace.
        /// </summary>
        internal bool EvaluateVisibility()
        {
            return Visible && ParentWorkspace != null && ViewportIndex >= 0 && ViewportIndex < ParentWorkspace.Viewports.Count;
        }

        /// <summary>
        /// Puts the bar over <paramref name="viewport"/> of <paramref name="workspace"/>.
        /// </summary>
        internal void AttachTo(Workspace workspace, Viewport viewport)
        {
            ParentWorkspace = workspace;
            ViewportIndex = workspace.Viewports.IndexOf(viewport);
        }
    
        /// <summary>
        /// Tells whether the bar is drawn in the scene: the workspace it belongs to takes touch
        /// input.
        /// </summary>
        internal bool TouchModeEnabled()
        {
            return ParentWorkspace?.MultiTouch != null && ParentWorkspace.MultiTouch.Enabled;
        }

        /// <summary>
        /// Draws the bar, while shown, across the bottom of its viewport: the background in
        /// <see cref="TextBackgroundColor"/>, the done part (<see cref="Value"/> percent) in
        /// <see cref="Color"/>, and the text with the percentage when <see cref="ShowPercentText"/>;
        /// keeps the rectangle it covers in <see cref="Bounds"/>.
        /// </summary>
        internal void Draw(Workspace.DrawSceneParams data)
        {
            if (!Shown || !EvaluateVisibility())
                return;

            Viewport viewport = (Viewport)data.Viewport;
            Graphics.RenderContextBase renderContext = data.RenderContext;
            float scale = (float)(DrawScale * data.DrawScale);
            float height = (float)(8 * scale * ThicknessFactor);
            float width = (float)(viewport.Size.Width * 0.5 * LengthFactor);
            float x = (viewport.Size.Width - width) / 2, y = 16 * scale;
            float done = width * Math.Max(0, Math.Min(100, Value)) / 100f;

            Rectangle r = viewport.GetViewportRectangle();
            Bounds = new Rectangle((int)(r.Left + x), (int)(r.Bottom - y - height), (int)width, (int)height);

            renderContext.PushMatrices();
            viewport.SetPixelProjection(0f, 0.001f);
            renderContext.SetShader(Graphics.shaderType.NoLights);
            if (TextBackgroundColor.A > 0)
            {
                renderContext.SetColorWireframe(TextBackgroundColor);
                renderContext.DrawQuad(new RectangleF(x, y, width, height));
            }
            renderContext.SetColorWireframe(Color);
            renderContext.DrawQuad(new RectangleF(x, y, done, height));
            renderContext.DrawLineLoop(new[] { new Geometry.Point3D(x, y, 0), new Geometry.Point3D(x + width, y, 0), new Geometry.Point3D(x + width, y + height, 0), new Geometry.Point3D(x, y + height, 0) });

            string text = ShowPercentText ? (string.IsNullOrEmpty(Text) ? "" : Text + " ") + Value + "%" : Text;
            using (Font font = new Font("Tahoma", 9f))
                OverlayImage.DrawText(renderContext, text, font, TextColor, scale, x, y + height + 2);

            renderContext.PopMatrices();
        }
}
}
