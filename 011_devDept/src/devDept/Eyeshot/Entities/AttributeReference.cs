using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// The value a block reference gives to an attribute of its block: a text showing the value,
    /// with the flags of the attribute it fills in.
    /// </summary>
    [Serializable]
    public class AttributeReference : Text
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

        /// <summary>
        /// Set when the attribute this reference fills in changed, for
        /// <see cref="SynchronizeAttributes"/> to bring the reference up to date.
        /// </summary>
        internal bool needsSynchronization;

        /// <summary>
        /// Takes the flags, height, alignment and text style of the attribute definition
        /// <paramref name="attribute"/>, and its value when it is constant.
        /// </summary>
        internal void SynchronizeAttributes(Attribute attribute)
        {
            Invisible = attribute.Invisible;
            Constant = attribute.Constant;
            Verify = attribute.Verify;
            Preset = attribute.Preset;
            Height = attribute.Height;
            Alignment = attribute.Alignment;
            StyleName = attribute.StyleName;

            if (attribute.Constant)
                Value = attribute.Value;

            needsSynchronization = false;
        }

        /// <summary>
        /// Tells whether the reference is drawn under <paramref name="mode"/>: never with Off,
        /// always with On, else unless it is <see cref="Invisible"/>; and only while its layer is on.
        /// </summary>
        internal bool IsVisible(System.Collections.Generic.Stack<BlockReference> parents, LayerKeyedCollection layers, attributeReferenceVisibilityType mode)
        {
            if (mode == attributeReferenceVisibilityType.Off)
                return false;

            if (layers != null && !layers.GetLayerOrDefault(LayerName).Visible)
                return false;

            return mode == attributeReferenceVisibilityType.On || !Invisible;
        }

        /// <inheritdoc/>
        public override object Clone()
        {
            return new AttributeReference(this);
        }
    }
}
