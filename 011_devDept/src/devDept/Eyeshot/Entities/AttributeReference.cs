using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// The value a block reference gives to an attribute of its block: a text showing the value,
    /// with the flags of the attribute it fills in.
    /// </summary>
    [Serializable]
    public partial class AttributeReference : Text
    {
        /// <summary>
        /// Constructor requiring plane, insertion point, value and text height.
        /// </summary>
        public AttributeReference(Plane plane, Point3D insertionPoint, string value, double height) : base(plane, insertionPoint, value, height)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public AttributeReference(AttributeReference another) : base(another)
        {
            Invisible = another.Invisible;
            Constant = another.Constant;
            Verify = another.Verify;
            Preset = another.Preset;
        }

        /// <summary>The value; it is the text shown.</summary>
        public string Value
        {
            get { return TextString; }
            set { TextString = value; }
        }

        /// <summary>The value is not shown.</summary>
        public bool Invisible { get; set; }

        /// <summary>The value is the same in every block reference.</summary>
        public bool Constant { get; set; }

        /// <summary>The value is confirmed when entered.</summary>
        public bool Verify { get; set; }

        /// <summary>The default value is taken without asking.</summary>
        public bool Preset { get; set; }

        /// <inheritdoc/>
        public override object Clone()
        {
            return new AttributeReference(this);
        }
    }
}
