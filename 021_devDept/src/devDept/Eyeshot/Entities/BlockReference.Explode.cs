using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// The block reference as the drawing code walks it: its entities, the attributes its parents
    /// hand down and its explosion into placed copies.
    /// </summary>
    public partial class BlockReference
    {
        /// <summary>
        /// Gets or sets the drawing attributes accumulated from the references above this one, kept
        /// while the reference is open for editing.
        /// </summary>
        internal Environment.GfxAttributesRendered AccumulatedParentsAttributes { get; set; }

        /// <summary>
        /// Gets the entities of the block: those of <paramref name="definition"/> when given, else
        /// those of the block named <see cref="BlockName"/> in <paramref name="blocks"/>.
        /// </summary>
        internal EntityList GetEntities(BlockKeyedCollection blocks, Block definition)
        {
            return (definition ?? blocks[BlockName]).Entities;
        }

        /// <summary>
        /// The transformation that places the entities of <paramref name="definition"/> when
        /// given, else of the block named <see cref="BlockName"/> in <paramref name="blocks"/>.
        /// </summary>
        internal Transformation GetFullTransformation(BlockKeyedCollection blocks, Block definition)
        {
            Point3D basePoint = (definition ?? blocks[BlockName]).BasePoint;
            return Transformation * new Translation(-basePoint.X, -basePoint.Y, -basePoint.Z);
        }

        /// <summary>
        /// The same, with the block looked up in a collection of blocks of type <typeparamref name="T"/>.
        /// </summary>
        internal Transformation GetFullTransformation<T>(BlockKeyedCollection<T> blocks, Block definition) where T : Block, devDept.Graphics.IKeyedCollectionDisposableItem<T>
        {
            Point3D basePoint = (definition ?? blocks[BlockName]).BasePoint;
            return Transformation * new Translation(-basePoint.X, -basePoint.Y, -basePoint.Z);
        }

        /// <summary>
        /// Explodes the reference: gives the entities of its block (copies with
        /// <paramref name="cloneEntities"/>, placed by the reference when <paramref name="transform"/>)
        /// and, in <paramref name="childAttributes"/>, the drawing attributes of each: those of the
        /// reference (<paramref name="attributes"/>, after the reference's own color and layer)
        /// resolved for the entity when <paramref name="propagateAttributes"/>. With
        /// <paramref name="includeAttributeReferences"/> the reference's attribute references come
        /// too; with <paramref name="recursive"/> nested references are exploded in their turn. The
        /// reference (and each nested one exploded) is pushed on <paramref name="parents"/>.
        /// </summary>
        internal Entity[] ExplodeInternal(bool transform, LayerKeyedCollection layers, TraversalParams data, GfxAttributesColorAndMaterial attributes, MaterialKeyedCollection materials,
            out GfxAttributesColorAndMaterial[] childAttributes, Stack<BlockReference> parents, bool cloneEntities, bool propagateAttributes, bool includeAttributeReferences, bool recursive)
        {
            Layer layer = layers.GetLayerOrDefault(LayerName);
            attributes.ApplyLayer(this, layer);
            attributes.Propagate(this, layer, materials);
            parents.Push(this);

            Transformation placement = GetFullTransformation(data.Blocks);
            if (data.Transformation != null)
                placement = data.Transformation * placement;

            List<Entity> result = new List<Entity>();
            List<GfxAttributesColorAndMaterial> resultAttributes = new List<GfxAttributesColorAndMaterial>();

            List<Entity> sources = new List<Entity>(GetEntities(data.Blocks, null));
            if (includeAttributeReferences)
                sources.AddRange(Attributes.Values);

            foreach (Entity source in sources)
            {
                Entity entity = cloneEntities ? (Entity)source.Clone() : source;
                if (transform && cloneEntities && !(source is AttributeReference))
                    entity.TransformBy(placement);

                GfxAttributesColorAndMaterial entityAttributes = (GfxAttributesColorAndMaterial)attributes.Clone();
                if (propagateAttributes)
                    entityAttributes.Propagate(source, layers.GetLayerOrDefault(source.LayerName), materials);

                if (recursive && entity is BlockReference nested)
                {
                    TraversalParams nestedData = new TraversalParams(nested, data.Blocks, data.Workspace);
                    Entity[] inner = nested.ExplodeInternal(transform, layers, nestedData, entityAttributes, materials, out GfxAttributesColorAndMaterial[] innerAttributes, parents, cloneEntities, propagateAttributes, includeAttributeReferences, true);
                    result.AddRange(inner);
                    resultAttributes.AddRange(innerAttributes);
                    continue;
                }

                result.Add(entity);
                resultAttributes.Add(entityAttributes);
            }

            childAttributes = resultAttributes.ToArray();
            return result.ToArray();
        }

        /// <summary>
        /// The entities of the block, placed by the reference: copies when <paramref name="cloneEntities"/>
        /// (moved by the reference's transformation and base point), the block's own entities
        /// otherwise. With <paramref name="includeAttributeReferences"/> the reference's attribute
        /// references come too; with <paramref name="recursive"/> nested references are exploded in
        /// their turn. Entities on <paramref name="layers"/> are not looked at: colors stay as set.
        /// </summary>
        public Entity[] Explode(BlockKeyedCollection blocks, bool cloneEntities = true, bool includeAttributeReferences = false, LayerKeyedCollection layers = null, bool recursive = false)
        {
            Transformation placement = GetFullTransformation(blocks, null);
            List<Entity> sources = new List<Entity>(GetEntities(blocks, null));
            if (includeAttributeReferences)
                sources.AddRange(Attributes.Values);

            List<Entity> result = new List<Entity>();
            foreach (Entity source in sources)
            {
                Entity entity = cloneEntities ? (Entity)source.Clone() : source;
                if (cloneEntities && !(source is AttributeReference))
                    entity.TransformBy(placement);

                if (recursive && entity is BlockReference nested)
                {
                    result.AddRange(nested.Explode(blocks, cloneEntities, includeAttributeReferences, layers, true));
                    continue;
                }
                result.Add(entity);
            }
            return result.ToArray();
        }
    }
}
