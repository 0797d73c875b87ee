using System.Collections.Generic;
using System.Drawing;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace devDept.Eyeshot
{
    /// <summary>
    /// What the coordinate system icon and the origin symbol share: the colors of the labels and
    /// arrows, the label texts and whether the item is shown.
    /// </summary>
    public abstract class CoordinateSystemBase
    {
        /// <summary>
        /// Gets the entities the icon is drawn with (axes, arrows and labels), on the workspace's
        /// internal layer.
        /// </summary>
        internal List<Entity> Entities { get; } = new List<Entity>();

        public Color LabelColorName { get; set; }

        public Color LabelColorX { get; set; }

        public Color LabelColorY { get; set; }

        public Color LabelColorZ { get; set; }

        public Color ArrowColorX { get; set; }

        public Color ArrowColorY { get; set; }

        public Color ArrowColorZ { get; set; }

        public string LabelOrigin { get; set; }

        public string LabelAxisX { get; set; }

        public string LabelAxisY { get; set; }

        public string LabelAxisZ { get; set; }

        public bool Visible { get; set; }

        public Font LabelFont { get; set; }

        /// <summary>
        /// Gets or sets the size in pixels.
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// Gets or sets the transformation that places the item; null for none.
        /// </summary>
        public devDept.Geometry.Transformation Transformation { get; set; }

        public bool Lighting { get; set; }
    }
}
