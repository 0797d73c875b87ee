using System;
using System.ComponentModel;
using System.Drawing;

namespace devDept.Eyeshot
{
    #region ObjectManipulatorPartProperties

    /// <summary>
    /// Defines the usual properties for a part of an <see cref="ObjectManipulator"/>.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Converters.ObjectManipulatorPartPropertiesConverter))]
    public class ObjectManipulatorPartProperties
    {
        /// <summary>
        /// Stores the three settings as given; no value is checked or adjusted here.
        /// </summary>
        public ObjectManipulatorPartProperties(Color color, bool visible, bool selectable)
        {
            Color = color;
            Visible = visible;
            Selectable = selectable;
        }

        /// <summary>
        /// The color of the part, defined using the <see cref="System.Drawing.Color"/> class.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color Color { get; set; }

        /// <summary>
        /// If <b>true</b> makes the part visible in the display.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Visible { get; set; }

        /// <summary>
        /// If <b>true</b> makes the part selectable in the display.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Selectable { get; set; }

        /// <summary>
        /// Compares the current instance with other <see cref="ObjectManipulatorPartProperties"/> instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            // If parameter is null, return false.
            if (ReferenceEquals(obj, null)) return false;

            // If parameter cannot be cast to ObjectManipulatorPartProperties return false.
            ObjectManipulatorPartProperties p = obj as ObjectManipulatorPartProperties;
            if (p == null) return false;

            // Two instances are equal when all three settings match, so a part with the same
            // colour but different visibility counts as different.
            return (Visible == p.Visible) && (Color == p.Color) && (Selectable == p.Selectable);
        }
    }

    #endregion
}
