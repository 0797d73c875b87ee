/*
 * Adds a layer table and file header metadata to the block-reading base; subclasses set the
 * metadata through the protected setters while parsing. Its link in FillAllCollectionsDataInternal
 * copies layers into the document before the base copies blocks, so the layers are already there
 * when the blocks arrive.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace devDept.Eyeshot.Translators
{
    public abstract class ReadFileAsyncWithBlocksAndLayers : ReadFileAsyncWithBlocks
    {
        /// <summary>
        /// Created empty along with the reader, so FillLayers always has a collection to read, even
        /// if parsing adds nothing to it.
        /// </summary>
        public LayerKeyedCollection Layers = new LayerKeyedCollection();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string author;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string organization;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string originatingSystem;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string fileName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime timestamp;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string preProcessor;

        protected ReadFileAsyncWithBlocksAndLayers(Stream stream) : base(stream)
        {
        }

        protected ReadFileAsyncWithBlocksAndLayers(string filePath) : base(filePath)
        {
        }

        private protected ReadFileAsyncWithBlocksAndLayers()
        {
        }

        public string Author
        {
            get
            {
                return author;
            }

            protected set
            {
                author = value;
            }
        }

        public string Organization
        {
            get
            {
                return organization;
            }

            protected set
            {
                organization = value;
            }
        }

        public string OriginatingSystem
        {
            get
            {
                return originatingSystem;
            }

            protected set
            {
                originatingSystem = value;
            }
        }

        public string FileName
        {
            get
            {
                return fileName;
            }

            protected set
            {
                fileName = value;
            }
        }

        public DateTime Timestamp
        {
            get
            {
                return timestamp;
            }

            protected set
            {
                timestamp = value;
            }
        }

        public string PreProcessor
        {
            get
            {
                return preProcessor;
            }

            protected set
            {
                preProcessor = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static string sourceTag = StringResources.GetString(923144279);

        public void FillLayers(IWorkspace workspace, bool replaceDefaultLayer = false)
        {
            FillLayers(workspace.Document, replaceDefaultLayer);
        }

        public void FillLayers(Document document, bool replaceDefaultLayer = false)
        {
            // Passes the document's default layer name only when replaceDefaultLayer is true, and
            // null otherwise.
            FillCollectionData(Layers, document.Layers, replaceDefaultLayer ? document.Layers.GetDefaultLayerName() : null);
        }

        internal override void FillAllCollectionsDataInternal(Document a, bool b = false, RegenOptions c = null, bool d = false)
        {
            // The flag that replaces the root block also decides whether the default layer is
            // replaced, so AddTo with replaceRootBlock true does both.
            FillLayers(a, b);
            base.FillAllCollectionsDataInternal(a, b, c, d);
        }
    }
}
