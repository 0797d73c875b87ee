namespace devDept.Eyeshot.Entities
{
    public partial class AttributeReference
    {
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
    }
}
