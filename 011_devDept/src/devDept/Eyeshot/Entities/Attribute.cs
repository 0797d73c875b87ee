using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A block attribute definition: a text that shows its tag, with the value block references
    /// start from and the flags that say how that value is entered and shown.
    /// </summary>
    [Serializable]
    public partial class Attribute : Text
    {
        /// <summary>
        /// Constructor requiring plane, insertion point, tag, default value and text height.
        /// </summary>
        public Attribute(Plane plane, Point3D insertionPoint, string tag, string value, double height) : base(plane, insertionPoint, tag, height)
        {
            Value = value;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public Attribute(Attribute another) : base(another)
        {
            Value = another.Value;
            Prompt = another.Prompt;
            Invisible = another.Invisible;
            Constant = another.Constant;
            Verify = another.Verify;
            Preset = another.Preset;
        }

        /// <summary>The name the attribute is known by; it is the text shown.</summary>
        public string Tag
        {
            get { return TextString; }
            set { TextString = value; }
        }

        /// <summary>The default value.</summary>
        public string Value { get; set; }

        /// <summary>The question asked when a value is entered.</summary>
        public string Prompt { get; set; }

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
            return new Attribute(this);
        }
    }
}
