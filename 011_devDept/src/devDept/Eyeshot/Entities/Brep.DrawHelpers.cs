using System.Drawing;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep
    {
        /// <summary>
        /// Makes the next primitives take the color of a face: wire color, front ambient and diffuse and
        /// back diffuse (the callers save and restore these four).
        /// </summary>
        internal static void SetEntityColorForFace(DrawParams data, Color color)
        {
            data.RenderContext.SetColorWireframe(color, false);
            data.RenderContext.SetMaterialFrontAmbientAndDiffuse(color, false);
            data.RenderContext.SetMaterialBackDiffuse(color, false);
        }

        /// <summary>
        /// Length the face normals are drawn with: a fiftieth of the bounding box diagonal (1 without a box).
        /// </summary>
        internal double GetNormalLength()
        {
            return BoxMin != null && BoxMax != null ? BoxMin.DistanceTo(BoxMax) / 50 : 1;
        }

        /// <summary>
        /// Makes the next primitives take the material of a face.
        /// </summary>
        internal static void SetEntityMaterialForFace(DrawParams data, Material material)
        {
            data.RenderContext.SetMaterial(material, material.Diffuse, false);
        }
    }
}
