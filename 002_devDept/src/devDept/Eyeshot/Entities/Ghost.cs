using System;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// An entity with no geometry of its own that stands in for another one: it carries a box and a
    /// subdivision tree placed elsewhere, so that the entity it stands for is left unchanged.
    /// </summary>
    [Serializable]
    internal class Ghost : Entity
    {
        /// <summary>
        /// A ghost on the given layer (null: none).
        /// </summary>
        public Ghost(string layerName)
        {
            LayerName = layerName;
        }

        /// <summary>
        /// Copy constructor: the attributes, the box and the tree of another ghost.
        /// </summary>
        public Ghost(Ghost another) : base(another)
        {
            OrientedBounding = (Geometry.OrientedBoundingRect)another.OrientedBounding?.Clone();
            subdivisionTree = another.subdivisionTree;
        }

        /// <inheritdoc/>
        public override object Clone()
        {
            return new Ghost(this);
        }
    }
}
