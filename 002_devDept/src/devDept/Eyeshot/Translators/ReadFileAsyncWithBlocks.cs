using devDept.Eyeshot.Control;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.IO;
using System.Linq;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// Represents an asynchronous abstract class for importing files containing blocks.
    /// <para>It provides access to the following properties: Blocks, ParsingBlocksText, Units</para>
    /// </summary>
    public abstract class ReadFileAsyncWithBlocks : ReadFileAsync
    {
        /// <summary>
        /// Represents a collection of block entities in a 3D model.
        /// </summary>
        private BlockKeyedCollection blocks;

        /// <summary>
        /// Represents the units of measurement used for linear dimensions in a model.
        /// </summary>
        private linearUnitsType units;
    
        /// <summary>
        /// Gets a collection of blocks in the file.
        /// </summary>
        public BlockKeyedCollection Blocks
        {
            get { return blocks; }
            protected set { blocks = value; }
        }

        /// <summary>
        /// A string that reports information about blocks parsing.
        /// </summary>
        private string parsingBlocksText = "";

        /// <summary>
        /// Gets or sets a description to be displayed in the progress bar about Blocks parsing.
        /// </summary>
        public string ParsingBlocksText
        {
            get { return parsingBlocksText; }
            set { parsingBlocksText = value; }
        }

        /// <summary>
        /// Gets or sets linear units as <c>linearUnitsType</c>
        /// </summary>
        public linearUnitsType Units
        {
            get { return units; }
            protected set { units = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <c>ReadFileAsyncWithBlocks</c> class.
        /// </summary>
        /// <param name="stream"></param>
        public ReadFileAsyncWithBlocks(Stream stream) : base(stream)
        {
            Blocks = new BlockKeyedCollection(StringComparer.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Initializes a new instance of the <c>ReadFileAsyncWithBlocks</c> class.
        /// </summary>
        /// <param name="fileName">The complete file path to be read.</param>
        protected ReadFileAsyncWithBlocks(string fileName) : base(fileName)
        {
            Blocks = new BlockKeyedCollection(StringComparer.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Rotates geometric entities around the X axis in the model, also for instances.
        /// </summary>
        /// <param name="angleInRadians">The angle in radians to rotate by. The default value is pi/2.</param>
        public override void RotateEverythingAroundX(double angleInRadians = Math.PI / 2)
        {
            if (Blocks.Contains())
            {
                foreach (var entity in Blocks.GetRootBlock().Entities)
                {
                    entity.Rotate(angleInRadians, Vector3D.AxisX);
                }
            }
            else
            {
                base.RotateEverythingAroundX(angleInRadians);
            }
                
        }

        /// <summary>
        /// Moves all read blocks to the <c>blocks</c> collection in an aimed environment.
        /// <para>All blocks needed for model xrefs are retrieved.</para>
        /// </summary>
        /// <param name="environment">Environment in which to add the block.</param>
        /// <param name="replaceRootBlock">If <c>false</c>, the Blocks collection read from file is moved to the requested <c>environment.Blocks</c> collection.
        /// If <c>true</c> <c>environment</c> root block is substituted with the read root block.</param>
        /// <param name="ro">If this parameter is specified, newly created geometry are regenerated and redraw immediately.
        /// This speeds up the process which is especially useful when calling this method from other libraries.</param>
        /// <param name="addBlockReference">If <c>true</c>, a reference to the read root block is added to the current block.</param>
        public void FillBlocks(Environment environment, bool replaceRootBlock = false, RegenOptions ro = null, bool addBlockReference = true)
        {
            Diagnostics2.GetInstance().Report(Diagnostics2.GetContext(), "", null);
            bool isOffline = environment.Blocks.isOffline;
            if (!isOffline)
                environment.Blocks.TakeOffline();

            foreach (var block in Blocks) 
            {
                if (block.Name.Equals(Blocks.RootBlockName) && replaceRootBlock)
                    continue;
                if (!environment.Blocks.Contains(block.Name))
                    environment.Blocks.Add(block);                
            }

            if (!isOffline)
                environment.Blocks.RestoreFromOffline(false);

            if (Blocks.Contains())
            {
                if (replaceRootBlock)
                {
                    if (ro != null)
                        environment.Blocks.UpdateWithOptions(environment.Blocks.IndexOf(environment.RootBlock), Blocks.GetRootBlock(), ro);
                    else
                        environment.Blocks[environment.Blocks.IndexOf(environment.RootBlock)] = Blocks.GetRootBlock();
                }
                else
                {
                    if (addBlockReference)
                    {
                        if (!EyeshotKeyedCollection<Block>.AreEqualStrings(Blocks.RootBlockName, environment.Blocks.RootBlockName))
                        {                            
                            if (ro != null)
                                environment.CurrentBlock.Entities.Add(new BlockReference(0,0,0, Blocks.RootBlockName, 0), ro);
                            else
                                environment.CurrentBlock.Entities.Add(new BlockReference(0, 0, 0, Blocks.RootBlockName, 0));
                        }
                    }
                }
                
            }
            else
            {
                if (replaceRootBlock && this.Units != default(linearUnitsType))
                    environment.RootBlock.Units = this.Units;
            }
        }

        internal override void FillEnvironment(Environment environment, bool replaceRootBlock = false, RegenOptions ro = null, bool addBlockReference = false)
        {
            FillBlocks(environment, replaceRootBlock, ro, addBlockReference);

            base.FillEnvironment(environment, replaceRootBlock, ro, addBlockReference);
        }
        /// <summary>
        /// Moves all read data to an <c>Environment</c>: layers, blocks, entities will be added to the corresponding environment collections.
        /// <para>A <c>replaceRootBlock</c> parameter is used to ensure proper retrieving of referenced blocks for successful xrefs handling</para>
        /// </summary>
        /// <param name="environment">The environment to fill.</param>
        /// <param name="ro"></param>
        public override void AddToScene(Environment environment, RegenOptions ro = null)
        {
            if (Blocks.Contains()&& Entities!=null && Entities.Length>0)
                throw new EyeshotException("File contains root entities as well as a Blocks collection: blocks insert unsupported.");

            FillEnvironment(environment, true, ro, true);

            DoRegenerateIfOptions(environment, ro);
        }

        /// <summary>
        /// Moves all read data to an <c>Environment</c>: layers, blocks, entities will be added to the corresponding environment collections.
        /// </summary>
        /// <param name="environment">The environment to fill.</param>
        /// <param name="replaceRootBlock">If <c>false</c> data will be appended to current environment <c>Entities</c>, <c>Blocks</c>, <c>Layers</c> and other collections.
        /// If <c>true</c>, current environment collections will be replaced by the read data.</param>
        /// <param name="ro"></param>
        public virtual void AddToScene(Environment environment, bool replaceRootBlock, RegenOptions ro = null)
        {
            if (Blocks.Contains() && Entities != null && Entities.Length>0)
                throw new EyeshotException("File contains root entities as well as a Blocks collection: blocks insert unsupported.");

            FillEnvironment(environment, replaceRootBlock, ro, true);

            DoRegenerateIfOptions(environment, ro);
        }
    }

    /// <summary>
    /// Represents an asynchronous abstract class for importing files containing data about layers and blocks.
    /// </summary>
    public abstract class ReadFileAsyncWithBlocksAndLayers : ReadFileAsyncWithBlocks
    {
        /// <summary>
        /// Initializes a new instance of the <c>ReadFileAsyncWithBlocksAndLayers</c> class to import from an already open stream.
        /// </summary>
        /// <param name="stream"></param>
        public ReadFileAsyncWithBlocksAndLayers(Stream stream) : base(stream)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <c>ReadFileAsyncWithBlocksAndLayers</c> class specifying the absolute path to the file to be read.
        /// </summary>
        /// <param name="fileName"></param>
        protected ReadFileAsyncWithBlocksAndLayers(string fileName) : base(fileName)
        {
        }

        /// <summary>
        /// Collection of model layers.
        /// </summary>
        public LayerKeyedCollection Layers = new LayerKeyedCollection();

        /// <summary>
        /// Adds all layers in <c>Layers</c> to specified environment.
        /// <para>All read information on layers is retrieved.</para> 
        /// </summary>
        /// <param name="environment">The aimed environment where to add layers.</param>
        public void FillLayers(Environment environment)
        {
            AddItemsToEyeshotKeyedCollection(Layers, environment.Layers);
        }

        internal override void FillEnvironment(Environment environment, bool replaceRootBlock = false, RegenOptions ro = null, bool addBlockReference = false)
        {
            FillLayers(environment);

            base.FillEnvironment(environment, replaceRootBlock, ro, addBlockReference);
        }
    }

    /// <summary>
    /// Represents an asynchronous abstract class for importing files containing data about layers, blocks and drawings.
    /// </summary>
    public abstract class ReadFileAsyncWithDrawings : ReadFileAsyncWithBlocksAndLayers
    {
        /// <summary>
        /// Represents a collection of material properties in a 3D model.
        /// </summary>
        private MaterialKeyedCollection materials;

        /// <summary>
        /// Represents a collection of line types that can be used to define the appearance of lines in a model.
        /// </summary>
        private LineTypeKeyedCollection lineTypes;

        /// <summary>
        /// Represents a collection of hatch patterns used for filling areas in a model.
        /// </summary>
        private HatchPatternKeyedCollection hatchPatterns;

        /// <summary>
        /// Represents a collection of text styles that can be used in a model.
        /// </summary>
        private TextStyleKeyedCollection textStyles;



        /// <summary>
        /// Represents a collection of layers in a drawing.
        /// </summary>
        private LayerKeyedCollection drawingsLayers;

        /// <summary>
        /// Represents a collection of blocks in a drawing.
        /// </summary>
        private BlockKeyedCollection drawingsBlocks;

        /// <summary>
        /// Represents a collection of sheets in a drawing.
        /// </summary>
        private SheetKeyedCollection drawingsSheets;

        /// <summary>
        /// Represents a collection of line types used in drawings.
        /// </summary>
        private LineTypeKeyedCollection drawingsLineTypes;

        /// <summary>
        /// Represents a collection of hatch patterns used in a drawing.
        /// </summary>
        private HatchPatternKeyedCollection drawingsHatchPatterns;

        /// <summary>
        /// Represents a collection of text styles used in drawings.
        /// </summary>
        private TextStyleKeyedCollection drawingsTextStyles;

        /// <summary>
        /// Initializes a new instance of the <c>ReadFileAsyncWithDrawings</c> class to import from an already open stream.
        /// </summary>
        /// <param name="stream"></param>
        protected ReadFileAsyncWithDrawings(Stream stream) : base(stream)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <c>ReadFileAsyncWithDrawings</c> class specifying the absolute path to the file to be read.
        /// </summary>
        /// <param name="fileName"></param>
        protected ReadFileAsyncWithDrawings(string fileName) : base(fileName)
        {
        }

        /// <summary>
        /// Gets a collection of the model materials.
        /// </summary>
        public MaterialKeyedCollection Materials
        {
            get { return materials; }
            protected set { materials = value; }
        }

        /// <summary>
        /// Gets a collection of line styles.
        /// </summary>
        public LineTypeKeyedCollection LineTypes
        {
            get { return lineTypes; }
            protected set { lineTypes = value; }
        }

        /// <summary>
        /// Gets a collection of hatch patterns.
        /// </summary>
        public HatchPatternKeyedCollection HatchPatterns
        {
            get { return hatchPatterns; }
            protected set { hatchPatterns = value; }
        }

        /// <summary>
        /// Gets a collection of text styles.
        /// </summary>
        public TextStyleKeyedCollection TextStyles
        {
            get { return textStyles; }
            protected set { textStyles = value; }
        }

        /// <summary>
        /// Gets a collection of layers.
        /// </summary>
        public LayerKeyedCollection DrawingsLayers
        {
            get { return drawingsLayers; }
            protected set { drawingsLayers = value; }
        }

        /// <summary>
        /// Represents a collection of blocks in a drawing.
        /// </summary>
        public BlockKeyedCollection DrawingsBlocks
        {
            get { return drawingsBlocks; }
            protected set { drawingsBlocks = value; }
        }

        /// <summary>
        /// Gets a collection of sheets.
        /// </summary>
        public SheetKeyedCollection DrawingsSheets
        {
            get { return drawingsSheets; }
            protected set { drawingsSheets = value; }
        }

        /// <summary>
        /// Gets a collection of line styles.
        /// </summary>
        public LineTypeKeyedCollection DrawingsLineTypes
        {
            get { return drawingsLineTypes; }
            protected set { drawingsLineTypes = value; }
        }

        /// <summary>
        /// Gets a collection of hatch patterns.
        /// </summary>
        public HatchPatternKeyedCollection DrawingsHatchPatterns
        {
            get { return drawingsHatchPatterns; }
            protected set { drawingsHatchPatterns = value; }
        }

        /// <summary>
        /// Gets a collection of text styles.
        /// </summary>
        public TextStyleKeyedCollection DrawingsTextStyles
        {
            get { return drawingsTextStyles; }
            protected set { drawingsTextStyles = value; }
        }

        /// <summary>
        /// Adds all read to data to the specified environment: layers, blocks, entities, lineTypes, hatchPatterns will be added to the corresponding environment collections.
        /// <para>All read to materials data is moved to the corresponding environment collection.</para>
        /// </summary>
        /// <param name="environment">The environment to fill.</param>
        internal override void FillEnvironment(Environment environment, bool replaceRootBlock = false, RegenOptions ro = null, bool addBlockReference = false)
        {
            if (environment is Design)
                FillMaterials((Design)environment);

            FillLineTypes(environment);
            FillHatchPatterns(environment);
            FillTextStyles(environment);

            base.FillEnvironment(environment, replaceRootBlock, ro, addBlockReference);
        }

        /// <summary>
        /// Adds the materials in the file to model <c>Materials</c> collection.
        /// </summary>
        /// <param name="environment">Target <c>Model</c>.</param>
        public void FillMaterials(Design environment)
        {
            AddItemsToEyeshotKeyedCollection(Materials, environment.Materials);
        }

        /// <summary>
        /// Adds the text styles in file to model <c>TextStyles</c> collection.
        /// </summary>
        /// <param name="environment">Target <c>Environment</c>.</param>
        public void FillTextStyles(Environment environment)
        {
            AddItemsToEyeshotKeyedCollection(TextStyles, environment.TextStyles);
        }

        /// <summary>
        /// Adds the line styles in file to model <c>LineTypes</c> collection.
        /// </summary>
        /// <param name="environment">Target <c>Environment</c>.</param>
        public void FillLineTypes(Environment environment)
        {
            AddItemsToEyeshotKeyedCollection(LineTypes, environment.LineTypes);
        }

        /// <summary>
        /// Adds hatch patterns in file to model <c>HatchPatterns</c> collection.
        /// </summary>
        /// <param name="environment">Target <c>Environment</c>.</param>
        public void FillHatchPatterns(Environment environment)
        {
            AddItemsToEyeshotKeyedCollection(HatchPatterns, environment.HatchPatterns);
        }



        /// <summary>
        /// Adds entities, blocks, layers, textStyles, lineTypes, hatchPatterns, sheets to our platform <c>Drawings</c> collections. 
        /// </summary>
        /// <param name="drawings">Target drawings.</param>
        public virtual void AddToDrawings(Drawing drawings)
        {
            FillAllDrawingsCollectionsData(drawings);
        }

        /// <summary>
        /// Adds possible data to the specified drawings collection.
        /// </summary>
        /// <param name="drawings">The aimed drawings collection where to add data.</param>
        protected virtual void FillAllDrawingsCollectionsData(Drawing drawings)
        {
            FillDrawingsTextStyles(drawings);
            FillDrawingsLineTypes(drawings);
            FillDrawingsHatchPatterns(drawings);
            FillDrawingsBlocks(drawings);
            FillDrawingsLayers(drawings);
            FillDrawingsSheets(drawings);
        }

        /// <summary>
        /// Adds the sheets in file to the collection of the <c>drawings</c> parameter object.
        /// </summary>
        /// <param name="drawings">The target <c>Drawings</c>.</param>
        public void FillDrawingsSheets(Drawing drawings)
        {
            AddItemsToEyeshotKeyedCollection(DrawingsSheets, drawings.Sheets);
        }

        /// <summary>
        /// Adds the blocks in file to the collection of the <c>drawings</c> parameter object.
        /// </summary>
        /// <param name="drawings">The target <c>Drawings</c>.</param>
        public void FillDrawingsBlocks(Drawing drawings)
        {
            AddItemsToEyeshotKeyedCollection(DrawingsBlocks, drawings.Blocks);
        }

        /// <summary>
        /// Adds the layers in file to the collection of the <c>drawings</c> parameter object.
        /// </summary>
        /// <param name="drawings">The target <c>Drawings</c>.</param>
        public void FillDrawingsLayers(Drawing drawings)
        {
            AddItemsToEyeshotKeyedCollection(DrawingsLayers, drawings.Layers);
        }

        /// <summary>
        /// Adds the text styles in file to the collection of the <c>drawings</c> parameter object.
        /// </summary>
        /// <param name="drawings">The target <c>Drawings</c>.</param>
        public void FillDrawingsTextStyles(Drawing drawings)
        {
            AddItemsToEyeshotKeyedCollection(DrawingsTextStyles, drawings.TextStyles);
        }

        /// <summary>
        /// Adds the line styles in file to the collection of the <c>drawings</c> parameter object.
        /// </summary>
        /// <param name="drawings">The target <c>Drawings</c>.</param>
        public void FillDrawingsLineTypes(Drawing drawings)
        {
            AddItemsToEyeshotKeyedCollection(DrawingsLineTypes, drawings.LineTypes);
        }

        /// <summary>
        /// Adds the hatch patterns in file to the collection of the <c>drawings</c> parameter object.
        /// </summary>
        /// <param name="drawings">The target <c>Drawings</c>.</param>
        public void FillDrawingsHatchPatterns(Drawing drawings)
        {
            AddItemsToEyeshotKeyedCollection(DrawingsHatchPatterns, drawings.HatchPatterns);
        }
    }

    /// <summary>
    /// Represents a class for asynchronously importing a file containing materials into a graphical Environment.
    /// </summary>
    public class ReadFileAsyncWithMaterials : ReadFileAsync
    {
        /// <summary>
        /// Represents a collection of material properties for rendering graphics in a 3D scene.
        /// </summary>
        protected MaterialKeyedCollection materials;

        /// <summary>
        /// Reads a file asynchronously.
        /// </summary>
        /// <param name="fileName">The absolute path of the file to read.</param>
        public ReadFileAsyncWithMaterials(string fileName) : base(fileName)
        {
            InitMaterialsCollection();
        }

        /// <summary>
        /// Initializes a new instance of the <c>ReadFileAsyncWithMaterials</c> class by reading from a stream.
        /// </summary>
        /// <param name="stream">The input stream to be read.</param>
        public ReadFileAsyncWithMaterials(Stream stream) : base(stream)
        {
            InitMaterialsCollection();
        }

        /// <summary>
        /// Gets a collection of materials.
        /// </summary>
        public MaterialKeyedCollection Materials
        {
            get { return materials; }
        }

        /// <inheritdoc/>
        public override supportedLinearUnitsType SupportedLinearUnitsType
        {
            get
            {
                return supportedLinearUnitsType.MetersMillimeters;
            }
        }

        /// <summary>
        /// Adds all read data into the specified environment.
        /// <para>Material data is moved to the corresponding environment collections.</para>
        /// </summary>
        /// <param name="environment">The environment to fill.</param>
        public void FillMaterials(Environment environment)
        {
            AddItemsToEyeshotKeyedCollection(Materials, environment.Materials2);
        }

        private void InitMaterialsCollection()
        {
            materials = new MaterialKeyedCollection();
        }

        internal override void FillEnvironment(Environment environment, bool replaceRootBlock = false, RegenOptions ro = null, bool addBlockReference = false)
        {
            FillMaterials(environment);

            base.FillEnvironment(environment, replaceRootBlock, ro, addBlockReference);
        }
    }
}
