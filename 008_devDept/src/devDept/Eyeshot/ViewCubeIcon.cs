using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The view cube drawn in a corner of a viewport: its faces, their texts, colors and images, the
    /// compass ring around it and how a click on it moves the camera.
    /// </summary>
    public partial class ViewCubeIcon
    {
        public ViewCubeIcon(coordinateSystemPositionType position, bool visible, Color highlightColor,
            bool animateCamera, string frontText, string backText, string leftText, string rightText, string topText,
            string bottomText, Color frontColor, Color backColor, Color leftColor, Color rightColor, Color topColor,
            Color bottomColor, char frontRingLabel, char backRingLabel, char leftRingLabel, char rightRingLabel,
            bool showRing, Font font, Color textColor, Color edgeColor, int size, bool fitAfterViewChange,
            bool enabled, Image frontImage, Image backImage, Image leftImage, Image rightImage, Image topImage,
            Image bottomImage, bool lighting, Quaternion initialRotation, bool showShadow)
        {
            Position = position;
            Visible = visible;
            HighlightColor = highlightColor;
            AnimateCamera = animateCamera;
            FrontText = frontText;
            BackText = backText;
            LeftText = leftText;
            RightText = rightText;
            TopText = topText;
            BottomText = bottomText;
            FrontColor = frontColor;
            BackColor = backColor;
            LeftColor = leftColor;
            RightColor = rightColor;
            TopColor = topColor;
            BottomColor = bottomColor;
            FrontRingLabel = frontRingLabel;
            BackRingLabel = backRingLabel;
            LeftRingLabel = leftRingLabel;
            RightRingLabel = rightRingLabel;
            ShowRing = showRing;
            Font = font;
            TextColor = textColor;
            EdgeColor = edgeColor;
            Size = size;
            FitAfterViewChange = fitAfterViewChange;
            Enabled = enabled;
            FrontImage = frontImage;
            BackImage = backImage;
            LeftImage = leftImage;
            RightImage = rightImage;
            TopImage = topImage;
            BottomImage = bottomImage;
            Lighting = lighting;
            InitialRotation = initialRotation;
            ShowShadow = showShadow;
        }

        /// <summary>
        /// Gets or sets the corner of the viewport the cube is drawn in.
        /// </summary>
        public coordinateSystemPositionType Position { get; set; }

        public bool Visible { get; set; }

        /// <summary>
        /// Gets or sets the color of the face, edge or corner under the mouse.
        /// </summary>
        public Color HighlightColor { get; set; }

        /// <summary>
        /// Gets or sets whether a click on the cube moves the camera in steps rather than at once.
        /// </summary>
        public bool AnimateCamera { get; set; }

        public string FrontText { get; set; }

        public string BackText { get; set; }

        public string LeftText { get; set; }

        public string RightText { get; set; }

        public string TopText { get; set; }

        public string BottomText { get; set; }

        public Color FrontColor { get; set; }

        public Color BackColor { get; set; }

        public Color LeftColor { get; set; }

        public Color RightColor { get; set; }

        public Color TopColor { get; set; }

        public Color BottomColor { get; set; }

        /// <summary>
        /// Gets or sets the letter of the ring on the front side.
        /// </summary>
        public char FrontRingLabel { get; set; }

        public char BackRingLabel { get; set; }

        public char LeftRingLabel { get; set; }

        public char RightRingLabel { get; set; }

        /// <summary>
        /// Gets or sets whether the compass ring around the cube is drawn.
        /// </summary>
        public bool ShowRing { get; set; }

        public Font Font { get; set; }

        public Color TextColor { get; set; }

        public Color EdgeColor { get; set; }

        public int Size { get; set; }

        /// <summary>
        /// Gets or sets whether the scene is fitted to the view after a click on the cube.
        /// </summary>
        public bool FitAfterViewChange { get; set; }

        public bool Enabled { get; set; }

        public Image FrontImage { get; set; }

        public Image BackImage { get; set; }

        public Image LeftImage { get; set; }

        public Image RightImage { get; set; }

        public Image TopImage { get; set; }

        public Image BottomImage { get; set; }

        public bool Lighting { get; set; }

        /// <summary>
        /// Gets or sets the rotation of the cube before the camera's.
        /// </summary>
        public Quaternion InitialRotation { get; set; }

        public bool ShowShadow { get; set; }

        /// <summary>
        /// Gets or sets the part of the cube under the mouse, drawn highlighted; null for none.
        /// </summary>
        internal object PickedEntity { get; set; }

        /// <summary>
        /// The cube belongs to its viewport and is drawn in it whether it is the current one or not.
        /// </summary>
        internal bool ControlOverridesMe(bool isCurrentViewport, bool hasFocus)
        {
            return true;
        }

        /// <summary>
        /// Gets the entities the cube is drawn with (faces, edges and corners), on the workspace's
        /// internal layer.
        /// </summary>
        internal List<Entity> Entities { get; } = new List<Entity>();

        private readonly List<Entity> borderEntities = new List<Entity>();

        /// <summary>
        /// Gets the entities of the outline drawn around the cube and its ring.
        /// </summary>
        internal List<Entity> GetBorderEntities()
        {
            return borderEntities;
        }

        /// <summary>
        /// Gets or sets whether the cube is being dragged with the left button, turning the camera.
        /// </summary>
        internal bool Dragging { get; set; }

        /// <summary>
        /// Gets whether the mouse is over the cube.
        /// </summary>
        internal bool Hovered { get; private set; }
    }
}
