/*
 * Holds the inputs for drawing direction markers: the viewport, the control height, and the view
 * frame and view normal taken from that viewport. Setting Viewport refreshes the frame and normal,
 * so the viewport constructor fills everything, while the parents-only constructor leaves all of
 * it unset.
 */
using System.Collections.Generic;
using devDept.Eyeshot.Entities;

using devDept.Geometry;

namespace devDept.Eyeshot
{

    public class DrawDirectionParams : DrawParams
    {
        #region Constructors
        public DrawDirectionParams(Viewport viewport, int controlHeight) : base((Stack<BlockReference>)null)
        {
            // Goes through the overridden setter, which also captures ViewFrame and ViewNormal.
            this.Viewport = viewport;
            this.Height = controlHeight;
        }

        public DrawDirectionParams(Stack<BlockReference> parents = null) : base(parents)
        {
        }

        #endregion

        /// <summary>
        /// A chevron with its tip at the origin, pointing along +X, 6 units long and 6 wide;
        /// static, so shared by all instances.
        /// </summary>
        public static Point3D[] ArrowPoints = new Point3D[] { new Point3D(-6, -3, 0), new Point3D(0, 0, 0), new Point3D(-6, 3, 0) };

        //it needs the view Frame, not all the viewport
        public override Viewport Viewport
        {
            get
            {
                return base.Viewport;
            }
            set
            {
                base.Viewport = value;
                // Calls into value directly, so assigning null throws NullReferenceException;
                // frame and normal are read only at assignment time.
                viewFrame = value.GetViewFrame();
                ViewNormal = value.Camera.ViewNormal;
            }
        }

        //control height
        private int _Height;
        public int Height
        {
            get { return _Height; }
            set { _Height = value; }
        }

        private int[] viewFrame;
        public int[] ViewFrame
        {
            get { return viewFrame; }
            set { viewFrame = value; }
        }

        private Vector3D viewNormal;
        /// <summary>
        /// Gets or sets ViewNormal.
        /// </summary>
        public Vector3D ViewNormal
        {
            get { return viewNormal; }
            set { viewNormal = value; }
        }

    }
}
