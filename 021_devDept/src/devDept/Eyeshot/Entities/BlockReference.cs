using System.Collections.Generic;
using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// An instance of a block: the entities of the block named <see cref="BlockName"/>, placed
    /// in the scene by <see cref="Transformation"/>.
    /// </summary>
    [Serializable]
    public partial class BlockReference : Entity
    {
        private Transformation transformation;

        /// <summary>
        /// Constructor requiring the transformation that places the block and the block name.
        /// </summary>
        public BlockReference(Transformation transformation, string blockName)
        {
            this.transformation = transformation ?? new Identity();
            BlockName = blockName;
        }

        /// <summary>
        /// Constructor for a reference placed in a block (or model) drawn in <paramref name="units"/>:
        /// when the block <paramref name="blockName"/> of <paramref name="blocks"/> is drawn in other
        /// units, it is first scaled to them, then placed by the transformation.
        /// </summary>
        public BlockReference(Transformation transformation, string blockName, linearUnitsType units, BlockKeyedCollection blocks)
            : this(blocks != null && blocks.Contains(blockName) && Utility.GetLinearUnitsConversionFactor(blocks[blockName].Units, units) != 1
                ? (transformation ?? new Identity()) * new Scaling(Utility.GetLinearUnitsConversionFactor(blocks[blockName].Units, units))
                : transformation, blockName)
        {
        }

        /// <summary>
        /// Constructor requiring the block name; the block is placed as it is.
        /// </summary>
        public BlockReference(string blockName) : this(new Identity(), blockName)
        {
        }

        /// <summary>
        /// Constructor requiring insertion point, block name and rotation about the Z axis.
        /// </summary>
        public BlockReference(Point3D insertionPoint, string blockName, double rotationInRadians) : this(Place(insertionPoint, rotationInRadians), blockName)
        {
        }

        /// <summary>
        /// Constructor requiring the insertion point coordinates, block name and rotation about
        /// the Z axis.
        /// </summary>
        public BlockReference(double x, double y, double z, string blockName, double rotationInRadians) : this(new Point3D(x, y, z), blockName, rotationInRadians)
        {
        }

        /// <summary>
        /// Serialization constructor: reads back what <see cref="GetObjectData"/> wrote.
        /// </summary>
        public BlockReference(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            transformation = (Transformation)info.GetValue("Transformation", typeof(Transformation));
            BlockName = info.GetString("BlockName");
            foreach (KeyValuePair<string, AttributeReference> pair in (Dictionary<string, AttributeReference>)info.GetValue("Attributes", typeof(Dictionary<string, AttributeReference>)))
                Attributes.Add(pair.Key, pair.Value);
        }

        /// <inheritdoc/>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            base.GetObjectData(info, ctxt);
            info.AddValue("Transformation", transformation, typeof(Transformation));
            info.AddValue("BlockName", BlockName);
            info.AddValue("Attributes", new Dictionary<string, AttributeReference>(Attributes), typeof(Dictionary<string, AttributeReference>));
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public BlockReference(BlockReference another) : base(another)
        {
            transformation = (Transformation)another.transformation.Clone();
            BlockName = another.BlockName;
            foreach (KeyValuePair<string, AttributeReference> pair in another.Attributes)
                Attributes.Add(pair.Key, (AttributeReference)pair.Value.Clone());
        }

        /// <summary>
        /// The attribute references of this block reference, by tag.
        /// </summary>
        public AttributeReferenceDictionary Attributes { get; } = new AttributeReferenceDictionary();

        /// <summary>
        /// The rotation about Z followed by the move to the insertion point.
        /// </summary>
        private static Transformation Place(Point3D insertionPoint, double rotationInRadians)
        {
            return new Translation(insertionPoint.X, insertionPoint.Y, insertionPoint.Z) * new devDept.Geometry.Rotation(rotationInRadians, Vector3D.AxisZ);
        }

        /// <summary>
        /// Name of the block this reference is an instance of.
        /// </summary>
        public string BlockName { get; set; }

        /// <summary>
        /// The transformation that places the block entities in the scene.
        /// </summary>
        public Transformation Transformation
        {
            get { return transformation; }
            set { transformation = value; RegenMode = regenType.RegenAndCompile; }
        }

        /// <summary>
        /// Where the block origin lands: the translation part of the transformation.
        /// </summary>
        public Point3D InsertionPoint
        {
            get { return new Point3D(transformation[0, 3], transformation[1, 3], transformation[2, 3]); }
        }

        /// <summary>
        /// Scale factor along the block X axis.
        /// </summary>
        public double GetScaleFactorX()
        {
            return transformation.ScaleFactorX;
        }

        /// <summary>
        /// Scale factor along the block Y axis.
        /// </summary>
        public double GetScaleFactorY()
        {
            return transformation.ScaleFactorY;
        }

        /// <summary>
        /// Scale factor along the block Z axis.
        /// </summary>
        public double GetScaleFactorZ()
        {
            return transformation.ScaleFactorZ;
        }

        /// <summary>
        /// Applies the transformation after the one the reference already has, and moves the
        /// bounding box with it.
        /// </summary>
        public override void TransformBy(Transformation xform)
        {
            transformation = xform * transformation;
            base.TransformBy(xform);
        }

        /// <inheritdoc/>
        public override object Clone()
        {
            return new BlockReference(this);
        }
    }
}
