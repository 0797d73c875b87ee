using System;
using System.IO;
using System.Drawing;
using System.Runtime;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// Abstract class for Read Translators of files which contains both Model and Drawings. Used for async reading.
    /// </summary>
    public abstract class ReadFileAsyncWithDrawings : ReadFileAsyncWithBlocksAndLayers
    {
        #region Constructors

        /// <summary>
        /// Creates an instance of ReadFile object using file stream.
        /// </summary>
        /// <param name="stream">Read passed stream rather than opening from file system.</param>
        protected ReadFileAsyncWithDrawings(Stream stream)
            : base(stream)
        {
        }

        /// <summary>
        /// Creates an instance of ReadFile object using file name.
        /// Only initializes the instance but does not start reading.
        /// </summary>
        /// <param name="fileName">The file to be read.</param>
        protected ReadFileAsyncWithDrawings(string fileName)
            : base(fileName)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// LineType collection of the item read from file.
        /// </summary>
        public LineTypeKeyedCollection LineTypes { get; protected set; }

        /// <summary>
        /// TextStyle collection of the item read from file.
        /// </summary>
        public TextStyleKeyedCollection TextStyles { get; protected set; }

        /// <summary>
        /// Drawings Layers collection of the item read from file.
        /// </summary>
        public LayerKeyedCollection DrawingsLayers { get; protected set; }

        /// <summary>
        /// Drawings Blocks collection of the item read from file.
        /// </summary>
        public BlockKeyedCollection DrawingsBlocks { get; protected set; }

        /// <summary>
        /// Sheets collection of the item read from file.
        /// </summary>
        public SheetKeyedCollection DrawingsSheets { get; protected set; }

        /// <summary>
        /// Drawings LineTypes collection of the item read from file.
        /// </summary>
        public LineTypeKeyedCollection DrawingsLineTypes { get; protected set; }

        /// <summary>
        /// Drawings TextStyles collection of the item read from file.
        /// </summary>
        public TextStyleKeyedCollection DrawingsTextStyles { get; protected set; }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the objects in the file to the entities collection and the blocks to the blocks collection.
        /// </summary>
        /// <param name="environment">Where to add the data from the file.</param>
        /// <param name="ro">The regeneration options.</param>
        /// <param name="removeJittering">When true, removes the jittering.</param>
        /// <param name="blockName">The name of the block.</param>
        public override void AddToScene(Environment environment, RegenOptions ro = null, bool removeJittering = false, string blockName = null)
        {
            // Line types and text styles are merged before the base call, so they are already in
            // the environment when the base adds the entities. Every AddToScene and
            // AddToSceneAsSingleObject override keeps this order.
            FillAllCollectionsData(environment);
            base.AddToScene(environment, ro, removeJittering, blockName);
        }

        /// <summary>
        /// Adds the objects in the file to the entities collection and the blocks to the blocks collection.
        /// </summary>
        /// <param name="environment">Where to add the data from the file.</param>
        /// <param name="layerIndex">The index of the layer to which all entities from this file will be added. If layerIndex is -1 the native layer is taken.</param>
        /// <param name="color">The color assigned to every entity, layer and pen.</param>
        public override void AddToScene(Environment environment, int layerIndex, Color color)
        {
            FillAllCollectionsData(environment);
            base.AddToScene(environment, layerIndex, color);
        }

        /// <summary>
        /// Adds the objects in the file to the entities collection and the blocks to the blocks collection.
        /// </summary>
        /// <param name="environment">Where to add the data from the file.</param>
        /// <param name="layerIndex">The index of the layer to which all entities from this file will be added. If layerIndex is -1 the native layer is taken.</param>
        public override void AddToScene(Environment environment, int layerIndex)
        {
            FillAllCollectionsData(environment);
            base.AddToScene(environment, layerIndex);
        }

        /// <summary>
        /// Adds the objects in the file to the entities collection and the blocks to the blocks collection.
        /// </summary>
        /// <param name="environment">Where to add the data from the file.</param>
        /// <param name="layerName">The name of the layer to which the layer having the specified index will be added. If null the native layer is taken.</param>
        public override void AddToScene(Environment environment, string layerName)
        {
            FillAllCollectionsData(environment);
            base.AddToScene(environment, layerName);
        }

        /// <summary>
        /// Adds all the objects from file to the entities collection as a single block.
        /// </summary>
        /// <param name="environment">Where to add the data from the file.</param>
        /// <param name="blockName">Name of the block to which all the data from the file will be added. If null a new unique name will be generated.</param>
        /// <param name="layerIndex">The index of the layer to which all entities from this file will be added. If layerIndex is -1 the native layer is taken.</param>
        public override void AddToSceneAsSingleObject(Environment environment, string blockName, int layerIndex)
        {
            FillAllCollectionsData(environment);
            base.AddToSceneAsSingleObject(environment, blockName, layerIndex);
        }

        /// <summary>
        /// Adds all the objects from file to the entities collection as a single block.
        /// </summary>
        /// <param name="environment">Where to add the data from the file.</param>
        /// <param name="blockName">Name of the block to which all the data from the file will be added. If null a new unique name will be generated.</param>
        /// <param name="layerIndex">The index of the layer to which all entities from this file will be added. If layerIndex is -1 the native layer is taken.</param>
        /// <param name="color">The color assigned to every entity, layer and pen.</param>
        public override void AddToSceneAsSingleObject(Environment environment, string blockName, int layerIndex, Color color)
        {
            FillAllCollectionsData(environment);
            base.AddToSceneAsSingleObject(environment, blockName, layerIndex, color);
        }

        /// <summary>
        /// Fills the data collections of the environment object with the corresponding ones of this object.
        /// </summary>
        /// <param name="environment">The environment to which this object adds.</param>
        protected virtual void FillAllCollectionsData(Environment environment)
        {
            // Only the model-side LineTypes and TextStyles are merged here. The Drawings
            // collections go to a Drawings object through AddToDrawings, never to the environment.
            // Overrides that add more collections should keep these two calls.
            FillLineTypes(environment);
            FillTextStyles(environment);
        }

        /// <summary>
        /// Adds the objects of the internal text styles collection that are missing to the environment collection.
        /// </summary>
        /// <param name="environment">The environment to which this object adds.</param>
        public void FillTextStyles(Environment environment)
        {
            TextStyleKeyedCollection envCol = environment.TextStyles;

            // The environment collection is only added to. Styles it already has are left
            // unchanged.
            MergeMissingItems(TextStyles, envCol);
        }

        /// <summary>
        /// Adds the objects of the internal line type collection that are missing to the environment collection.
        /// <param name="environment">The environment to which this object adds.</param>
        /// </summary>
        public void FillLineTypes(Environment environment)
        {
            LineTypeKeyedCollection envCol = environment.LineTypes;

            // The environment's line types are only added to. Existing ones with the same key are
            // not replaced.
            MergeMissingItems(LineTypes, envCol);
        }

        /// <summary>
        /// Adds all the drawings (sheets) contained in this object to the specified drawings object.
        /// </summary>
        /// <param name="drawings">Where to add the data read from the file.</param>
        public virtual void AddToDrawings(Drawings drawings)
        {
            // This touches only the drawings object. Calling it does not add anything to the
            // scene, and AddToScene does not add any sheets.
            FillAllDrawingsCollectionsData(drawings);
        }

        /// <summary>
        /// Fills the data collections of the drawings object with the corresponding ones of this object.
        /// </summary>
        /// <param name="drawings">The drawings object to which we are adding this object.</param>
        protected virtual void FillAllDrawingsCollectionsData(Drawings drawings)
        {
            // Text styles and line types are merged first, and sheets last, after the blocks and
            // layers.
            FillDrawingsTextStyles(drawings);
            FillDrawingsLineTypes(drawings);

            // Copy the items of the Drawings internal collection
            // in the drawings object that we are going to add.
            FillDrawingsBlocks(drawings);
            FillDrawingsLayers(drawings);
            // Sheets whose key is already in the drawings object are not added, so reading the
            // same file twice does not duplicate sheets.
            FillDrawingsSheets(drawings);
        }

        /// <summary>
        /// Adds the objects of the internal sheets collection that are missing to the sheets collection of the Drawings object.
        /// </summary>
        /// <param name="drawings">The drawings object to which we are adding this object.</param>
        public void FillDrawingsSheets(Drawings drawings)
        {
            SheetKeyedCollection dwgCol = drawings.Sheets;

            // A null DrawingsSheets adds nothing, so a file without sheets leaves the drawings
            // object unchanged.
            MergeMissingItems(DrawingsSheets, dwgCol);
        }

        /// <summary>
        /// Adds the objects of the internal drawings blocks collection that are missing to the blocks collection of the Drawings object.
        /// </summary>
        /// <param name="drawings">The drawings object to which we are adding this object.</param>
        public void FillDrawingsBlocks(Drawings drawings)
        {
            BlockKeyedCollection dwgCol = drawings.Blocks;

            // Blocks already in the drawings object are kept, so block references added later
            // resolve to the existing definition.
            MergeMissingItems(DrawingsBlocks, dwgCol);
        }

        /// <summary>
        /// Adds the objects of the internal drawings layers collection that are missing to the layers collection of the Drawings object.
        /// </summary>
        /// <param name="drawings">The drawings object to which we are adding this object.</param>
        public void FillDrawingsLayers(Drawings drawings)
        {
            LayerKeyedCollection dwgCol = drawings.Layers;

            // Layers already present keep their own settings, and same-keyed layers from the file
            // are ignored.
            MergeMissingItems(DrawingsLayers, dwgCol);
        }

        /// <summary>
        /// Adds the objects of the internal drawings text styles collection that are missing to the text styles collection of the Drawings object.
        /// </summary>
        /// <param name="drawings">The drawings object to which we are adding this object.</param>
        public void FillDrawingsTextStyles(Drawings drawings)
        {
            TextStyleKeyedCollection dwgCol = drawings.TextStyles;

            // Each call can be made on its own. It merges only the DrawingsTextStyles collection,
            // not the model-side TextStyles.
            MergeMissingItems(DrawingsTextStyles, dwgCol);
        }

        /// <summary>
        /// Adds the objects of the internal drawings line types collection that are missing to the line types collection of the Drawings object.
        /// </summary>
        /// <param name="drawings">The drawings object to which we are adding this object.</param>
        public void FillDrawingsLineTypes(Drawings drawings)
        {
            LineTypeKeyedCollection dwgCol = drawings.LineTypes;

            // This merges DrawingsLineTypes, not the model-side LineTypes that FillLineTypes uses.
            MergeMissingItems(DrawingsLineTypes, dwgCol);
        }

        /// <summary>
        /// Adds to the target collection the items of the source collection whose key it does not contain.
        /// </summary>
        /// <param name="source">The collection to copy the items from.</param>
        /// <param name="target">The collection to add the items to.</param>
        internal static void MergeMissingItems<T>(EyeshotKeyedCollection<T> source, EyeshotKeyedCollection<T> target) where T : IKeyedCollectionItem<T>
        {
            // A null source is skipped, since a reader may leave any of these collections unset
            // when the file has no such table. The target is not checked and must not be null.
            if (source != null)
            {
                foreach (T item in source)
                {
                    // Existing items win: when the target already holds the key, the file's item
                    // is dropped and the target's definition is kept, even if the two differ. The
                    // check runs against the target as it grows, so if Add stores items under
                    // GetKey, a later source item with an already added key is skipped too.
                    if (!target.Contains(item.GetKey()))
                    {
                        // The item itself is added, so the source and target collections then
                        // share it.
                        target.Add(item);
                    }
                }
            }
        }
        
        #endregion
    }
}
