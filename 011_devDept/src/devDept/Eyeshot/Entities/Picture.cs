using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// An image laid on a rectangle of a plane: the rectangle starts at the plane origin and
    /// spans Width along the plane X axis and Height along its Y axis.
    /// </summary>
    [Serializable]
    public class Picture : Entity
    {
        private Plane plane;
        private Image image;
        private bool? hasTransparentImage;

        /// <summary>
        /// Constructor requiring plane, size, image and whether scene lights shade the picture.
        /// </summary>
        public Picture(Plane plane, double width, double height, Image image, bool lighting) : base(entityNatureType.Polygon)
        {
            this.plane = (Plane)plane.Clone();
            this.image = image;
            Lighting = lighting;
            DrawEdge = true;
            SetCorners(width, height);
        }

        /// <summary>
        /// Constructor requiring plane, size, the encoded image (any format the image decoder
        /// reads) and whether scene lights shade the picture.
        /// </summary>
        public Picture(Plane plane, double width, double height, byte[] image, bool lighting) : this(plane, width, height, Image.FromStream(new MemoryStream(image)), lighting)
        {
        }

        /// <summary>
        /// Copy constructor; the image is shared.
        /// </summary>
        public Picture(Picture another) : base(another)
        {
            plane = (Plane)another.plane.Clone();
            image = another.image;
            Lighting = another.Lighting;
            DrawEdge = another.DrawEdge;
        }

        private void SetCorners(double width, double height)
        {
            _vertices = new Point3D[] { plane.PointAt(0, 0), plane.PointAt(width, 0), plane.PointAt(width, height), plane.PointAt(0, height) };
            UpdateBoundingBox();
        }

        /// <summary>The plane of the picture; its origin is the lower left corner.</summary>
        public Plane Plane
        {
            get { return plane; }
        }

        /// <summary>Size along the plane X axis.</summary>
        public double Width
        {
            get { return Point3D.Distance(_vertices[0], _vertices[1]); }
        }

        /// <summary>Size along the plane Y axis.</summary>
        public double Height
        {
            get { return Point3D.Distance(_vertices[0], _vertices[3]); }
        }

        /// <summary>The image shown.</summary>
        public Image Image
        {
            get { return image; }
            set { image = value; hasTransparentImage = null; RegenMode = regenType.RegenAndCompile; }
        }

        /// <summary>Whether scene lights shade the picture.</summary>
        public bool Lighting { get; set; }

        /// <summary>Whether the border of the rectangle is drawn.</summary>
        public bool DrawEdge { get; set; }

        /// <summary>
        /// True when the image has an alpha channel and some pixel of it is not fully opaque.
        /// </summary>
        public bool HasTransparentImage
        {
            get
            {
                if (hasTransparentImage == null)
                    hasTransparentImage = FindTransparency(image as Bitmap);
                return hasTransparentImage.Value;
            }
        }

        private static bool FindTransparency(Bitmap bitmap)
        {
            if (bitmap == null || !Image.IsAlphaPixelFormat(bitmap.PixelFormat))
                return false;

            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    if (bitmap.GetPixel(x, y).A < 255)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves the corners and the plane with the transformation.
        /// </summary>
        public override void TransformBy(Transformation xform)
        {
            plane.TransformBy(xform);
            base.TransformBy(xform);
        }

        /// <inheritdoc/>
        public override object Clone()
        {
            return new Picture(this);
        }
    }
}
