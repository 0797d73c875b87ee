/*
 * Extends the block-and-layer reader with model tables (line types, hatch patterns, text styles,
 * materials and a line type scale) and with a separate set of layers, blocks, sheets, line types,
 * hatch patterns and text styles for a drawing document. The two sets take separate paths.
 * FillAllCollectionsDataInternal copies the model tables into a Document and then defers to the
 * layer and block steps. AddTo(DrawingDocument) goes through FillAllDrawingCollectionsData and
 * touches only the drawing tables. No collection is created here; each stays null until a subclass
 * assigns it through its protected setter.
 */
using System.Diagnostics;
using System.IO;

namespace devDept.Eyeshot.Translators
{
    public abstract class ReadFileAsyncWithDrawing : ReadFileAsyncWithBlocksAndLayers
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private MaterialKeyedCollection materials;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LineTypeKeyedCollection lineTypes;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private HatchPatternKeyedCollection hatchPatterns;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TextStyleKeyedCollection textStyles;

        /// <summary>
        /// Separate from the inherited Layers field; only FillDrawingLayers reads it, and it copies
        /// into the drawing document.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LayerKeyedCollection drawingLayers;

        /// <summary>
        /// Separate from the inherited Blocks; FillBlocks never reads it, and only
        /// FillDrawingBlocks does.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BlockKeyedCollection drawingBlocks;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SheetKeyedCollection drawingSheets;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LineTypeKeyedCollection drawingLineTypes;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private HatchPatternKeyedCollection drawingHatchPatterns;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TextStyleKeyedCollection drawingTextStyles;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private float lineTypeScale;

        protected ReadFileAsyncWithDrawing(Stream stream) : base(stream)
        {
        }

        protected ReadFileAsyncWithDrawing(string filePath) : base(filePath)
        {
        }

        public MaterialKeyedCollection Materials
        {
            get
            {
                return materials;
            }

            protected set
            {
                materials = value;
            }
        }

        public LineTypeKeyedCollection LineTypes
        {
            get
            {
                return lineTypes;
            }

            protected set
            {
                lineTypes = value;
            }
        }

        public HatchPatternKeyedCollection HatchPatterns
        {
            get
            {
                return hatchPatterns;
            }

            protected set
            {
                hatchPatterns = value;
            }
        }

        public TextStyleKeyedCollection TextStyles
        {
            get
            {
                return textStyles;
            }

            protected set
            {
                textStyles = value;
            }
        }

        public LayerKeyedCollection DrawingLayers
        {
            get
            {
                return drawingLayers;
            }

            protected set
            {
                drawingLayers = value;
            }
        }

        public BlockKeyedCollection DrawingBlocks
        {
            get
            {
                return drawingBlocks;
            }

            protected set
            {
                drawingBlocks = value;
            }
        }

        public SheetKeyedCollection DrawingSheets
        {
            get
            {
                return drawingSheets;
            }

            protected set
            {
                drawingSheets = value;
            }
        }

        public LineTypeKeyedCollection DrawingLineTypes
        {
            get
            {
                return drawingLineTypes;
            }

            protected set
            {
                drawingLineTypes = value;
            }
        }

        public HatchPatternKeyedCollection DrawingHatchPatterns
        {
            get
            {
                return drawingHatchPatterns;
            }

            protected set
            {
                drawingHatchPatterns = value;
            }
        }

        public TextStyleKeyedCollection DrawingTextStyles
        {
            get
            {
                return drawingTextStyles;
            }

            protected set
            {
                drawingTextStyles = value;
            }
        }

        public float LineTypeScale
        {
            get
            {
                return lineTypeScale;
            }

            protected set
            {
                lineTypeScale = value;
            }
        }

        internal override void FillAllCollectionsDataInternal(Document a, bool b = false, RegenOptions c = null, bool d = false)
        {
            // Materials are copied only when the target is a DesignDocument; for any other
            // Document this step is skipped.
            var design = a as DesignDocument;
            if (design != null)
                FillMaterials(design);

            FillLineTypes(a);
            FillHatchPatterns(a);
            // The same flag b that replaces the root block further down the chain also replaces
            // the default text style.
            FillTextStyles(a, b);
            // The document's line type scale is overwritten only when the file set it; otherwise
            // the existing scale is kept.
            if (LineTypeScale != 0)
                a.LineTypeScale = LineTypeScale;
            // Runs after the model tables, so layers and then blocks are added once line types,
            // hatch patterns and text styles are already in the document.
            base.FillAllCollectionsDataInternal(a, b, c, d);
        }

        public void FillMaterials(IDesign design)
        {
            // Each IWorkspace, IDesign or IDrawing overload only unwraps to its document and
            // delegates, so the logic is in the document overloads.
            FillMaterials(design.Document);
        }

        public void FillMaterials(DesignDocument design)
        {
            FillCollectionData(Materials, design.Materials);
        }

        public void FillTextStyles(IWorkspace workspace, bool replaceDefaultTextStyle = false)
        {
            FillTextStyles(workspace.Document, replaceDefaultTextStyle);
        }

        public void FillTextStyles(Document document, bool replaceDefaultTextStyle = false)
        {
            // Passes the fixed TextStyle.DefaultTextStyleName, not a name read from the document,
            // when the default style is to be replaced; otherwise it passes null.
            FillCollectionData(TextStyles, document.TextStyles, replaceDefaultTextStyle ? TextStyle.DefaultTextStyleName : null);
        }

        public void FillLineTypes(IWorkspace workspace)
        {
            FillLineTypes(workspace.Document);
        }

        public void FillLineTypes(Document document)
        {
            FillCollectionData(LineTypes, document.LineTypes);
        }

        public void FillHatchPatterns(IWorkspace workspace)
        {
            FillHatchPatterns(workspace.Document);
        }

        public void FillHatchPatterns(Document document)
        {
            FillCollectionData(HatchPatterns, document.HatchPatterns);
        }

        public void AddTo(IDrawing drawing)
        {
            AddTo(drawing.Document);
        }

        public virtual void AddTo(DrawingDocument drawing)
        {
            // replaceDefaultItems is true here, so the drawing's default line type and default
            // layer names are passed on to their fill steps.
            FillAllDrawingCollectionsData(drawing, true);
        }

        /// <summary>
        /// replaceDefaultItems reaches only the line type and layer steps; the other four steps are
        /// called without a default name.
        /// </summary>
        protected virtual void FillAllDrawingCollectionsData(DrawingDocument drawing, bool replaceDefaultItems)
        {
            FillDrawingTextStyles(drawing);
            FillDrawingLineTypes(drawing, replaceDefaultItems);
            FillDrawingHatchPatterns(drawing);
            FillDrawingBlocks(drawing);
            FillDrawingLayers(drawing, replaceDefaultItems);
            FillDrawingSheets(drawing);
        }

        public void FillDrawingSheets(DrawingDocument drawing)
        {
            FillCollectionData(DrawingSheets, drawing.Sheets);
        }

        public void FillDrawingBlocks(DrawingDocument drawing)
        {
            FillCollectionData(DrawingBlocks, drawing.Blocks);
        }

        public void FillDrawingLayers(DrawingDocument drawing, bool replaceDefaultLayers = false)
        {
            // Layers and line types go through FillDrawingCollectionData instead of
            // FillCollectionData. When replacing, the default name comes from the drawing document
            // itself; otherwise it is null.
            FillDrawingCollectionData(DrawingLayers, drawing.Layers, replaceDefaultLayers ? drawing.GetDefaultDrawingLayerName() : null);
        }

        public void FillDrawingTextStyles(DrawingDocument drawing)
        {
            FillCollectionData(DrawingTextStyles, drawing.TextStyles);
        }

        public void FillDrawingLineTypes(DrawingDocument drawing, bool replaceDefaultLineTypes = false)
        {
            FillDrawingCollectionData(DrawingLineTypes, drawing.LineTypes, replaceDefaultLineTypes ? drawing.GetDefaultDrawingLineTypeName() : null);
        }

        public void FillDrawingHatchPatterns(DrawingDocument drawing)
        {
            FillCollectionData(DrawingHatchPatterns, drawing.HatchPatterns);
        }
    }
}
