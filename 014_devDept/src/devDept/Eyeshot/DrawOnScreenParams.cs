using devDept.Geometry;
using devDept.Graphics;


namespace devDept.Eyeshot
{
    /// <summary>
    /// Class to pass parameters to the draw method of Entities.
    /// </summary>
	public class DrawOnScreenParams : DrawOnScreenWireframeParams
	{
		private short[] depthValues;
		private int stride;
		private int leftBorder;
		private int rightBorder;
		private int bottomBorder;
		private int topBorder;
		/// <summary>
		/// The base keeps the camera, view frame and digit texture. The depth array and the border
		/// values are stored as given, with no copy and no range check.
		/// </summary>
		public DrawOnScreenParams(RenderContextBase renderContext,Camera camera,short[] depthValues,int stride,
			int[] viewFrame,TextureMosaic digitsTexture,int leftBorder,int rightBorder,int bottomBorder,int topBorder)
			:base(camera,viewFrame,digitsTexture)
		{
			// RenderContext is assigned here because the base constructor takes only the camera,
			// view frame and texture.
			this.RenderContext = renderContext;
			this.DepthValues=depthValues;
			this.Stride = stride;
			this.LeftBorder=leftBorder;
			this.RightBorder=rightBorder;
			this.BottomBorder=bottomBorder;
			this.TopBorder=topBorder;
		}

		/// <summary>
        /// Gets or sets DepthValues.
		/// </summary>
		public short[] DepthValues
		{
			get { return depthValues; }
			set { depthValues = value; }
		}

        /// <summary>
        /// Gets or sets Stride.
        /// </summary>
		public int Stride
		{
			get { return stride; }
			set { stride = value; }
		}

        /// <summary>
        /// Gets or sets LeftBorder.
        /// </summary>
		public int LeftBorder
		{
			get { return leftBorder; }
			set { leftBorder = value; }
		}

        /// <summary>
        /// Gets or sets RightBorder.
        /// </summary>
		public int RightBorder
		{
			get { return rightBorder; }
			set { rightBorder = value; }
		}

        /// <summary>
        /// Gets or sets BottomBorder.
        /// </summary>
		public int BottomBorder
		{
			get { return bottomBorder; }
			set { bottomBorder = value; }
		}

        /// <summary>
        /// Gets or sets TopBorder.
        /// </summary>
		public int TopBorder
		{
			get { return topBorder; }
			set { topBorder = value; }
		}
		
	}

    /// <summary>
    /// Class to pass parameters to the methods that draw over a wireframe scene: the camera and
    /// view frame to project with, the digit images and the context to draw them with.
    /// </summary>
	public class DrawOnScreenWireframeParams
	{
		public DrawOnScreenWireframeParams(Camera camera, int[] viewFrame, TextureMosaic digitsTexture)
		{
			Camera = camera;
			ViewFrame = viewFrame;
			DigitsTexture = digitsTexture;
		}

		public Camera Camera { get; set; }

		/// <summary>X, Y, width and height of the viewport.</summary>
		public int[] ViewFrame { get; set; }

		/// <summary>The images of the digits 0 to 9, in this order.</summary>
		public TextureMosaic DigitsTexture { get; set; }

		public RenderContextBase RenderContext { get; set; }
	}
}
