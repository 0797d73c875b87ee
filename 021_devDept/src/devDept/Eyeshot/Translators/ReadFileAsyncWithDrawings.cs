/*
 * Extends the block- and layer-aware reader with line types and text styles for the model, and
 * with a separate set of layers, blocks, sheets, line types and text styles for drawings. Seven of
 * the AddToScene and AddToSceneAsSingleObject overloads copy the model line types and text styles
 * into the Environment before the layer and block filling done by the base classes. AddToDrawings
 * copies the drawing collections into a Drawings object. All copying goes through
 * CopyMissingItems, which adds only the items whose keys are missing and skips collections a
 * derived reader never set.
 */
using System;
using System.Drawing;
using System.IO;

using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System.Diagnostics;
using System.Linq;


namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// ReadFileAsync supporting Drawings.
    /// </summary>
    public abstract class ReadFileAsyncWithDrawings : ReadFileAsyncWithBlocksAndLayers
    {
        /// <summary>
        /// None of these collections is created here, so each one stays null until a derived reader
        /// assigns it through its protected setter.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LineTypeKeyedCollection lineTypes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TextStyleKeyedCollection textStyles;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LayerKeyedCollection drawingsLayers;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BlockKeyedCollection drawingsBlocks;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SheetKeyedCollection drawingsSheets;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LineTypeKeyedCollection drawingsLineTypes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TextStyleKeyedCollection drawingsTextStyles;

        protected ReadFileAsyncWithDrawings(Stream stream) : base(stream)
        {
        }

        protected ReadFileAsyncWithDrawings(string fileName) : base(fileName)
        {
        }

        public LineTypeKeyedCollection LineTypes
        {
            get { return lineTypes; }
            protected set { lineTypes = value; }
        }

        public TextStyleKeyedCollection TextStyles
        {
            get { return textStyles; }
            protected set { textStyles = value; }
        }

        public LayerKeyedCollection DrawingsLayers
        {
            get { return drawingsLayers; }
            protected set { drawingsLayers = value; }
        }

        public BlockKeyedCollection DrawingsBlocks
        {
            get { return drawingsBlocks; }
            protected set { drawingsBlocks = value; }
        }

        public SheetKeyedCollection DrawingsSheets
        {
            get { return drawingsSheets; }
            protected set { drawingsSheets = value; }
        }

        public LineTypeKeyedCollection DrawingsLineTypes
        {
            get { return drawingsLineTypes; }
            protected set { drawingsLineTypes = value; }
        }

        public TextStyleKeyedCollection DrawingsTextStyles
        {
            get { return drawingsTextStyles; }
            protected set { drawingsTextStyles = value; }
        }

        /// <summary>
        /// Line types and text styles are copied before the base override runs, so they are in
        /// place before layers, blocks and entities arrive.
        /// </summary>
        public override void AddToScene(Environment environment, RegenOptions ro = null, bool removeJittering = false, string blockName = null)
        {
            FillAllCollectionsData(environment);
            base.AddToScene(environment, ro, removeJittering, blockName);
        }

        public override void AddToScene(Environment environment, bool replaceRootBlock, RegenOptions ro = null)
        {
            FillAllCollectionsData(environment);
            base.AddToScene(environment, replaceRootBlock, ro);
        }

        public override void AddToScene(Environment environment, int layerIndex)
        {
            FillAllCollectionsData(environment);
            base.AddToScene(environment, layerIndex);
        }

        public override void AddToScene(Environment environment, int layerIndex, Color color)
        {
            FillAllCollectionsData(environment);
            base.AddToScene(environment, layerIndex, color);
        }

        public override void AddToScene(Environment environment, string layerName)
        {
            FillAllCollectionsData(environment);
            base.AddToScene(environment, layerName);
        }

        public override void AddToSceneAsSingleObject(Environment environment, string blockName, int layerIndex)
        {
            FillAllCollectionsData(environment);
            base.AddToSceneAsSingleObject(environment, blockName, layerIndex);
        }

        public override void AddToSceneAsSingleObject(Environment environment, string blockName, int layerIndex, Color color)
        {
            FillAllCollectionsData(environment);
            base.AddToSceneAsSingleObject(environment, blockName, layerIndex, color);
        }

        /// <summary>
        /// Derived readers can override this to copy more collections; an override that still calls
        /// this version keeps line types before text styles.
        /// </summary>
        protected virtual void FillAllCollectionsData(Environment environment)
        {
            FillLineTypes(environment);
            FillTextStyles(environment);
        }

        public void FillTextStyles(Environment environment)
        {
            CopyMissingItems(TextStyles, environment.TextStyles);
        }

        public void FillLineTypes(Environment environment)
        {
            CopyMissingItems(LineTypes, environment.LineTypes);
        }

        /// <summary>
        /// Only the drawing collections are copied here; the Blocks and Layers of the model are not
        /// touched.
        /// </summary>
        public virtual void AddToDrawings(Drawings drawings)
        {
            FillAllDrawingsCollectionsData(drawings);
        }

        /// <summary>
        /// Copies text styles and line types first, then blocks, layers and sheets. Any collection
        /// left null is skipped.
        /// </summary>
        protected virtual void FillAllDrawingsCollectionsData(Drawings drawings)
        {
            FillDrawingsTextStyles(drawings);
            FillDrawingsLineTypes(drawings);
            FillDrawingsBlocks(drawings);
            FillDrawingsLayers(drawings);
            FillDrawingsSheets(drawings);
        }

        public void FillDrawingsSheets(Drawings drawings)
        {
            CopyMissingItems(DrawingsSheets, drawings.Sheets);
        }

        public void FillDrawingsBlocks(Drawings drawings)
        {
            CopyMissingItems(DrawingsBlocks, drawings.Blocks);
        }

        public void FillDrawingsLayers(Drawings drawings)
        {
            CopyMissingItems(DrawingsLayers, drawings.Layers);
        }

        public void FillDrawingsTextStyles(Drawings drawings)
        {
            CopyMissingItems(DrawingsTextStyles, drawings.TextStyles);
        }

        public void FillDrawingsLineTypes(Drawings drawings)
        {
            CopyMissingItems(DrawingsLineTypes, drawings.LineTypes);
        }

        /// <summary>
        /// Merges by key, so when an item's key is already in the destination, the destination
        /// keeps its own item and the source item is dropped.
        /// </summary>
        internal static void CopyMissingItems<T>(EyeshotKeyedCollection<T> source, EyeshotKeyedCollection<T> destination) where T : IKeyedCollectionItem<T>
        {
            // A null source copies nothing. This lets the fill methods be called on readers that
            // never set one of the collections.
            if (source == null)
                return;

            foreach (T item in source)
            {
                // An item is added only if its key is not already in the destination. Items from
                // the same source that share a key are also skipped after the first one is added.
                if (!destination.Contains(item.GetKey()))
                    destination.Add(item);
            }
        }
    }
}
