/*
 * Reader base, deriving directly from ReadFileAsync, that keeps the materials read from a file and
 * adds them to the Environment before the base reader adds entities. It reports its linear units
 * as Unitless. Seven overloads fill materials first: the RegenOptions, layer-name and color
 * overloads of AddToScene and AddToSceneAsSingleObject. The overloads taking a layer index are
 * inherited unchanged and add no materials.
 */
using System;
using System.Drawing;
using System.IO;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// ReadFileAsync supporting Materials.
    /// </summary>
    public abstract class ReadFileAsyncWithMaterials : ReadFileAsync
    {
        /// <summary>
        /// Created empty by both constructors; it is protected, so derived readers can fill it or
        /// assign a new collection.
        /// </summary>
        protected MaterialKeyedCollection materials;

        public ReadFileAsyncWithMaterials(string fileName) : base(fileName)
        {
            InitializeMaterials();
        }

        public ReadFileAsyncWithMaterials(Stream stream) : base(stream)
        {
            InitializeMaterials();
        }

        public MaterialKeyedCollection Materials
        {
            get { return materials; }
        }

        /// <summary>
        /// Unitless means the reader offers no unit information for the geometry it reads.
        /// </summary>
        public override supportedLinearUnitsType SupportedLinearUnitsType
        {
            get { return supportedLinearUnitsType.Unitless; }
        }

        /// <summary>
        /// Adds each material whose name the environment lacks; an existing material with the same
        /// name stays in the environment, and the file's copy is dropped.
        /// </summary>
        public void FillMaterials(Environment environment)
        {
            foreach (Material material in Materials)
            {
                if (!environment.Materials.Contains(material.Name))
                    environment.Materials.Add(material);
            }
        }

        /// <summary>
        /// Both constructors share this method, so the collection exists whether reading starts
        /// from a file name or from a stream.
        /// </summary>
        private void InitializeMaterials()
        {
            materials = new MaterialKeyedCollection();
        }

        public override void AddToScene(Environment environment, RegenOptions ro = null, bool removeJittering = false, string blockName = null)
        {
            FillMaterials(environment);
            base.AddToScene(environment, ro, removeJittering, blockName);
        }

        public override void AddToScene(Environment environment, string layerName)
        {
            FillMaterials(environment);
            base.AddToScene(environment, layerName);
        }

        public override void AddToScene(Environment environment, string layerName, Color color)
        {
            FillMaterials(environment);
            base.AddToScene(environment, layerName, color);
        }

        public override void AddToScene(Environment environment, Color color)
        {
            FillMaterials(environment);
            base.AddToScene(environment, color);
        }

        public override void AddToSceneAsSingleObject(Environment environment, string blockName, string layerName)
        {
            FillMaterials(environment);
            base.AddToSceneAsSingleObject(environment, blockName, layerName);
        }

        public override void AddToSceneAsSingleObject(Environment environment, string blockName, string layerName, Color color)
        {
            FillMaterials(environment);
            base.AddToSceneAsSingleObject(environment, blockName, layerName, color);
        }

        public override void AddToSceneAsSingleObject(Environment environment, string blockName, Color color)
        {
            FillMaterials(environment);
            base.AddToSceneAsSingleObject(environment, blockName, color);
        }
    }
}
