using devDept.Eyeshot.Control;
using System.Drawing;

using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Parameters used in the Eyeshot.Translators.WritePdf.DoWrite method.
	/// </summary>
	public class WritePdfParams : WritePrcParams
	{
		///<summary>
		///Constructs PDF parameter with default paper size and view rectangle.
		///</summary>
		public WritePdfParams(Environment model) : this(model, new Size(842, 595), new Rectangle(10, 10, 822, 575))
		{
		}

		///<summary>
		///Constructs PDF parameter with defined paper size and view rectangle.
		///</summary>
		///<param name="model">The model.</param>
		///<param name="paperSize">Param for PaperSize.</param>
		///<param name="viewRect">Param for ViewRect.</param>
		public WritePdfParams(Environment model, Size paperSize, Rectangle viewRect)
			: base(model)
		{
			PaperSize = paperSize;
			ViewRect = viewRect;
		    // Only the top color of the model background is copied. Any other background color is
		    // not carried into the export.
		    BackGroundColor = model.GetActiveViewport().Background.TopColor;
		}

		private Size paperSize;
		/// <summary>
		/// Gets/Sets paper size (width,height).
		/// Default is 842 x 595 (A4 landscape).
		/// </summary>
		public Size PaperSize
		{
			get { return paperSize; }
			set { paperSize = value; }
		}

		/// <summary>
		/// The default leaves a margin of 10 on every side of the default paper. Width is 10 + 822
		/// + 10 = 842 and height is 10 + 575 + 10 = 595. Change both sizes together to keep that
		/// margin.
		/// </summary>
		private Rectangle viewRect;
		/// <summary>
		/// Gets/Sets view rectangle. 
		/// Default is 10, 10, 822, 575
		/// </summary>
		public Rectangle ViewRect
		{
			get { return viewRect; }
			set { viewRect = value; }
		}

		private Color backGroundColor;
		/// <summary>
		/// Gets/Sets background color.
		/// </summary>
		public Color BackGroundColor
		{
			get { return backGroundColor; }
			set { backGroundColor = value; }
		}

	    /// <summary>
	    /// False unless set. BackGroundColor is still filled in by the constructor.
	    /// </summary>
	    private bool transparentBackground;
	    public bool TransparentBackground
	    {
	        get { return transparentBackground; }
            set { transparentBackground = value; }
	    }

	    // Width of the border around the viewport.
        private int viewBorderWidth = 2;
        /// <summary>
        /// Defaults to 2.
        /// </summary>
        public int ViewBorderWidth
        {
            get { return viewBorderWidth; }
            set { viewBorderWidth = value; }
        }

        // This property stores which rendering mode 
        // you would like the PDF to be created with.
        private WritePDF.renderMode renderMode;
        /// <summary>
        /// Holds the enum's zero value unless set.
        /// </summary>
        public WritePDF.renderMode RenderMode
        {
            get { return this.renderMode; }
            set { renderMode = value; }
        }

        // This property stores whether you would like to have a visible toolbar.
        private bool toolBarVisibility = false;
        /// <summary>
        /// The toolbar is hidden by default.
        /// </summary>
        public bool ToolbarVisibility
        {
            get { return toolBarVisibility; }
            set { toolBarVisibility = value; }
        }
    }
}
