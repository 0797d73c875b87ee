using System;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// The workspace for modelling in 3D: a <see cref="Workspace"/> that also edits sketches.
    /// </summary>
    public class Design : Workspace
    {
        public Design()
        {
            SetDocument2(new DesignDocument());
            SketchManager = new SketchManager(this);
        }

        /// <summary>
        /// Draws and edits the sketch being worked on.
        /// </summary>
        public SketchManager SketchManager { get; }

        /// <summary>
        /// Gets or sets how the view is fitted to the model; <see cref="zoomFitType.None"/> leaves it as it is.
        /// </summary>
        public zoomFitType ZoomFitMode { get; set; }

        /// <summary>
        /// The sketch being edited; null when none is.
        /// </summary>
        public SketchEntity CurrentSketch => ((ISketchManager)SketchManager).SketchEntity;

        /// <summary>
        /// Gets or sets how the viewports are laid out in the control.
        /// </summary>
        public viewportLayoutType LayoutMode { get; set; }

        /// <summary>
        /// Gets or sets the units the model is drawn in.
        /// </summary>
        public linearUnitsType Units
        {
            get { return GetLinearUnits(); }
            set { SetLinearUnits(value); }
        }

        /// <summary>
        /// Whether work on the entities may run on several threads.
        /// </summary>
        internal bool isParallel = true;

        /// <summary>

        /// <summary>
        /// Lays the viewports over the control: one fills it, two stand side by side, three or
        /// more share it in a two by two grid.
        /// </summary>
        public void UpdateViewportsSizeAndLocation()
        {
            int count = Viewports.Count;
            if (count == 0)
                return;

            int columns = count == 1 ? 1 : 2;
            int rows = count <= 2 ? 1 : 2;
            int width = ClientSize.Width / columns, height = ClientSize.Height / rows;

            for (int i = 0; i < count; i++)
            {
                int column = i % columns, row = Math.Min(i / columns, rows - 1);
                Viewports[i].Location = new System.Drawing.Point(column * width, row * height);
                Viewports[i].Size = new System.Drawing.Size(width, height);
            }

            Invalidate();
        }

        /// <summary>
        /// Asks the licence manager for a licence of this workspace type under the serial number
        /// the application unlocked with; the licence runtime throws when there is none.
        /// </summary>
        private protected override void ValidateRenderState()
        {
            devDept.LicenseManager.Unlock(typeof(Design), null);
        }
    }
}
