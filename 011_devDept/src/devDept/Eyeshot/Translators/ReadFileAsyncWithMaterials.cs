/*
 * Reader for formats that carry materials but no blocks or layers. It creates an empty material
 * table in each public constructor, and in the fill chain it copies those materials into the
 * target document before the ReadFileAsync step runs. It reports its supported linear units as
 * Unitless.
 */
using System.IO;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
    public class ReadFileAsyncWithMaterials : ReadFileAsync
    {
        protected MaterialKeyedCollection materials;

        public ReadFileAsyncWithMaterials(string filePath) : base(filePath)
        {
            InitializeMaterials();
        }

        public ReadFileAsyncWithMaterials(Stream stream) : base(stream)
        {
            InitializeMaterials();
        }

        public MaterialKeyedCollection Materials
        {
            get
            {
                return materials;
            }
        }

        public override supportedLinearUnitsType SupportedLinearUnitsType
        {
            get
            {
                return supportedLinearUnitsType.Unitless;
            }
        }

        public void FillMaterials(IWorkspace workspace)
        {
            FillMaterials(workspace.Document);
        }

        public void FillMaterials(Document document)
        {
            FillCollectionData(Materials, document.Materials);
        }

        /// <summary>
        /// Called from both public constructors, so Materials is non-null once either constructor
        /// finishes.
        /// </summary>
        private void InitializeMaterials()
        {
            materials = new MaterialKeyedCollection();
        }

        internal override void FillAllCollectionsDataInternal(Document a, bool b = false, RegenOptions c = null, bool d = false)
        {
            FillMaterials(a);
            base.FillAllCollectionsDataInternal(a, b, c, d);
        }
    }
}
