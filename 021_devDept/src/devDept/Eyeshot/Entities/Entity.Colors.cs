using System.Drawing;

namespace devDept.Eyeshot.Entities
{
    public abstract partial class Entity
    {
        /// <summary>
        /// The colour the entity is drawn in: its own, its layer's or that of the block reference
        /// <paramref name="parent"/> it is drawn through, as <see cref="ColorMethod"/> says; the
        /// default colour of <paramref name="document"/> (black without one) when the layer is
        /// unknown.
        /// </summary>
        internal Color GetColor(BlockReference parent, LayerKeyedCollection layers, Document document)
        {
            if (ColorMethod == colorMethodType.byEntity)
                return Color;

            if (ColorMethod == colorMethodType.byParent && parent != null)
                return parent.GetColor(null, layers, document);

            if (layers != null && LayerName != null && layers.TryGetValue(LayerName, out Layer layer))
                return layer.Color;

            return document != null ? document.DefaultColor : Color.Black;
        }

        /// <summary>
        /// The material the entity is drawn with: the one named by the entity, by its layer or by
        /// the block reference <paramref name="parent"/>, as <see cref="ColorMethod"/> says; null
        /// when none is named or the name is not in <paramref name="materials"/>.
        /// </summary>
        internal Material GetMaterial(BlockReference parent, LayerKeyedCollection layers, MaterialKeyedCollection materials)
        {
            string materialName = null;

            if (ColorMethod == colorMethodType.byEntity)
                materialName = MaterialName;
            else if (ColorMethod == colorMethodType.byParent && parent != null)
                return parent.GetMaterial(null, layers, materials);
            else if (layers != null && LayerName != null && layers.TryGetValue(LayerName, out Layer layer))
                materialName = layer.MaterialName;

            return !string.IsNullOrEmpty(materialName) && materials != null && materials.TryGetValue(materialName, out Material material) ? material : null;
        }
    }
}
