using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A view of the design placed on a drawing sheet: a reference to the block a view builder
    /// makes of the design as <see cref="Camera"/> sees it, at <see cref="Scale"/>, centered at
    /// (<see cref="X"/>, <see cref="Y"/>) of the sheet.
    /// </summary>
    public abstract class View : BlockReference
    {
        /// <summary>
        /// A view centered at (<paramref name="x"/>, <paramref name="y"/>) of the sheet, showing the
        /// design from <paramref name="camera"/> at <paramref name="scale"/>, in a frame of
        /// <paramref name="width"/> by <paramref name="height"/> sheet units; its block is named
        /// <paramref name="blockName"/>.
        /// </summary>
        protected View(double x, double y, Camera camera, double scale, string blockName, double width, double height)
            : base(new Translation(x, y, 0), blockName)
        {
            Camera = camera;
            Scale = scale;
            Width = width;
            Height = height;
        }

        protected View(View another) : base(another)
        {
            Camera = another.Camera != null ? (Camera)another.Camera.Clone() : null;
            Scale = another.Scale;
            Width = another.Width;
            Height = another.Height;
            Window = another.Window;
            WindowCenter = another.WindowCenter != null ? (Point3D)another.WindowCenter.Clone() : null;
            EntitiesToHide = new List<Tuple<Stack<BlockReference>, Entity>>(another.EntitiesToHide);
        }

        /// <summary>
        /// Gets or sets the X coordinate of the view center on the sheet.
        /// </summary>
        public double X
        {
            get { return InsertionPoint.X; }
            set { TransformBy(new Translation(value - InsertionPoint.X, 0, 0)); }
        }

        /// <summary>
        /// Gets or sets the Y coordinate of the view center on the sheet.
        /// </summary>
        public double Y
        {
            get { return InsertionPoint.Y; }
            set { TransformBy(new Translation(0, value - InsertionPoint.Y, 0)); }
        }

        /// <summary>
        /// Gets or sets the camera the design is seen from.
        /// </summary>
        public Camera Camera { get; set; }

        /// <summary>
        /// Gets or sets the sheet units one design unit takes.
        /// </summary>
        public double Scale { get; set; }

        /// <summary>
        /// Gets or sets the width of the view frame, in sheet units.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Gets or sets the height of the view frame, in sheet units.
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// Gets or sets the size, in viewport pixels, of the part of the design the view shows
        /// around <see cref="WindowCenter"/>; empty for the whole design.
        /// </summary>
        public SizeF Window { get; set; }

        /// <summary>
        /// Gets or sets the design point at the center of <see cref="Window"/>.
        /// </summary>
        public Point3D WindowCenter { get; set; }

        /// <summary>
        /// Gets or sets whether the view must be built again; the view builder clears it when it builds the view.
        /// </summary>
        public bool Dirty { get; set; }

        /// <summary>
        /// Gets the design entities left out of the view, each with the block references it is
        /// reached through (empty for a top-level entity).
        /// </summary>
        public List<Tuple<Stack<BlockReference>, Entity>> EntitiesToHide { get; private set; } = new List<Tuple<Stack<BlockReference>, Entity>>();

        /// <summary>
        /// Whether the design must be fitted in the viewport before the view is framed: the view's
        /// camera has no target of its own (it still looks at the origin a new camera looks at).
        /// </summary>
        internal bool NeedsZoomFit()
        {
            return Camera.Target == null || Camera.Target.Equals(Point3D.Origin);
        }
    }

    /// <summary>
    /// A view drawn with lines: the visible edges and silhouettes of the design.
    /// </summary>
    public class VectorView : View
    {
        public VectorView(double x, double y, Camera camera, double scale, string blockName, double width, double height)
            : base(x, y, camera, scale, blockName, width, height)
        {
        }

        public VectorView(VectorView another) : base(another)
        {
            HiddenSegments = another.HiddenSegments;
            FillRegions = another.FillRegions;
            FillTexts = another.FillTexts;
            FontAccuracy = another.FontAccuracy;
            IgnoreTransparency = another.IgnoreTransparency;
        }

        /// <summary>
        /// How many of the first entities of the view's block are its hidden-line segments.
        /// </summary>
        internal int hdlCount;

        /// <summary>
        /// Whether the view is the one being worked in; outside it its hidden-line segments are
        /// skipped by selection.
        /// </summary>
        internal bool inScope;

        /// <summary>
        /// Indices of the hidden-line segments selected one by one.
        /// </summary>
        internal readonly List<int> selectedHdlSegments = new List<int>();

        /// <summary>
        /// Gets or sets whether the hidden parts of edges, silhouettes and wires are drawn too (on their own layers).
        /// </summary>
        public bool HiddenSegments { get; set; }

        /// <summary>
        /// Gets or sets whether regions are drawn filled in the view.
        /// </summary>
        public bool FillRegions { get; set; }

        /// <summary>
        /// Gets or sets whether texts are drawn filled in the view.
        /// </summary>
        public bool FillTexts { get; set; }

        /// <summary>
        /// Gets or sets the accuracy filled texts are drawn with.
        /// </summary>
        public double FontAccuracy { get; set; }

        /// <summary>
        /// Gets or sets whether transparent meshes hide what is behind them as opaque ones do.
        /// </summary>
        public bool IgnoreTransparency { get; set; }

        public override object Clone()
        {
            return new VectorView(this);
        }
    }

    /// <summary>
    /// A view drawn as a picture of the design rendered in <see cref="DisplayMode"/> at
    /// <see cref="Dpi"/> dots per inch of the sheet.
    /// </summary>
    public class RasterView : View
    {
        public RasterView(double x, double y, Camera camera, double scale, string blockName, double width, double height)
            : base(x, y, camera, scale, blockName, width, height)
        {
        }

        public RasterView(RasterView another) : base(another)
        {
            DisplayMode = another.DisplayMode;
            Dpi = another.Dpi;
            Shadow = another.Shadow;
        }

        /// <summary>
        /// Gets or sets the display mode the design is rendered in.
        /// </summary>
        public displayType DisplayMode { get; set; } = displayType.Shaded;

        /// <summary>
        /// Gets or sets the dots per inch of the picture on the sheet.
        /// </summary>
        public double Dpi { get; set; } = 96;

        /// <summary>
        /// Gets or sets whether the design casts its ground shadow in the picture.
        /// </summary>
        public bool Shadow { get; set; }

        public override object Clone()
        {
            return new RasterView(this);
        }
    }
}
