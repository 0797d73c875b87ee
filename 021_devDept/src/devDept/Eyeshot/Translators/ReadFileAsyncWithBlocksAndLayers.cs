/*
 * Adds to the block-aware reader a set of layers plus header values such as Author, Organization,
 * OriginatingSystem, FileName, Timestamp and PreProcessor, which derived readers set. Each
 * override copies any missing layers into the Environment and then calls the block-aware override.
 * As a result, layers are added before blocks are merged and before entities are added. Layers
 * whose names already exist in the environment are left as they are.
 */
using System;
using System.Drawing;
using System.IO;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using System.Linq;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// abstract class ReadFileAsyncWithBlocksAndLayers
    /// </summary>
    public abstract class ReadFileAsyncWithBlocksAndLayers : ReadFileAsyncWithBlocks
    {
        /// <summary>
        /// Layers read from the file; unlike the block collection, it is created with the default
        /// key comparison.
        /// </summary>
        public LayerKeyedCollection Layers = new LayerKeyedCollection();

        public string Author { get; protected set; }

        public string Organization { get; protected set; }

        public string OriginatingSystem { get; protected set; }

        public string FileName { get; protected set; }

        public DateTime Timestamp { get; protected set; }

        public string PreProcessor { get; protected set; }

        /// <summary>
        /// Shared by all instances, this tag text is loaded once from the string resources.
        /// </summary>
        internal static string sourceTag = StringResources.GetString(923144279);

        public ReadFileAsyncWithBlocksAndLayers(Stream stream) : base(stream)
        {
        }

        protected ReadFileAsyncWithBlocksAndLayers(string fileName) : base(fileName)
        {
        }

        /// <summary>
        /// Adds each file layer whose name the environment lacks. A layer whose name is already
        /// present is not added, and the environment keeps its own layer under that name.
        /// </summary>
        public void FillLayers(Environment environment)
        {
            foreach (Layer layer in Layers)
            {
                if (!environment.Layers.Contains(layer.Name))
                    ((EyeshotKeyedCollection<Layer>)environment.Layers).Add(layer);
            }
        }

        /// <summary>
        /// Layers are filled before the base call, so they are already in the environment when the
        /// base reader puts entities on a layer chosen by index or name.
        /// </summary>
        public override void AddToScene(Environment environment, int layerIndex)
        {
            FillLayers(environment);
            base.AddToScene(environment, layerIndex);
        }

        public override void AddToScene(Environment environment, int layerIndex, Color color)
        {
            FillLayers(environment);
            base.AddToScene(environment, layerIndex, color);
        }

        public override void AddToScene(Environment environment, string layerName)
        {
            FillLayers(environment);
            base.AddToScene(environment, layerName);
        }

        public override void AddToScene(Environment environment, string layerName, Color color)
        {
            FillLayers(environment);
            base.AddToScene(environment, layerName, color);
        }

        public override void AddToScene(Environment environment, Color color)
        {
            FillLayers(environment);
            base.AddToScene(environment, color);
        }

        public override void AddToScene(Environment environment, RegenOptions ro = null, bool removeJittering = false, string blockName = null)
        {
            FillLayers(environment);
            base.AddToScene(environment, ro, removeJittering, blockName);
        }

        /// <summary>
        /// The block-aware override this calls goes straight to ReadFileAsync's AddToScene. Because
        /// it does not pass back through this class's other override, FillLayers runs only once per
        /// call.
        /// </summary>
        public override void AddToScene(Environment environment, bool replaceRootBlock, RegenOptions ro = null)
        {
            FillLayers(environment);
            base.AddToScene(environment, replaceRootBlock, ro);
        }

        public override void AddToSceneAsSingleObject(Environment environment, string blockName, int layerIndex)
        {
            FillLayers(environment);
            base.AddToSceneAsSingleObject(environment, blockName, layerIndex);
        }

        public override void AddToSceneAsSingleObject(Environment environment, string blockName, int layerIndex, Color color)
        {
            FillLayers(environment);
            base.AddToSceneAsSingleObject(environment, blockName, layerIndex, color);
        }

        public override void AddToSceneAsSingleObject(Environment environment, string blockName, string layerName)
        {
            FillLayers(environment);
            base.AddToSceneAsSingleObject(environment, blockName, layerName);
        }

        public override void AddToSceneAsSingleObject(Environment environment, string blockName, string layerName, Color color)
        {
            FillLayers(environment);
            base.AddToSceneAsSingleObject(environment, blockName, layerName, color);
        }

        public override void AddToSceneAsSingleObject(Environment environment, string blockName, Color color)
        {
            FillLayers(environment);
            base.AddToSceneAsSingleObject(environment, blockName, color);
        }
    }
}
