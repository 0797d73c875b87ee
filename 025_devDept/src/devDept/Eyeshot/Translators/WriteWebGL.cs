using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Graphics;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// WebGL exporter.
    /// </summary>
    public class WriteWebGL : WriteFileAsync
    {        
        string htmlTemplate;
        MaterialKeyedCollection matDict;
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="workspace">Active <see cref="IWorkspace"/>.</param>
        /// <param name="filePath">File path where the document is to be written.</param>
        /// <param name="selectedOnly">Export only selected entities.</param>
        /// <param name="pageBackgroundColor">Backround color of HTML viewer.</param>
        /// <param name="htmlTemplate">HTML Template path.</param>
        public WriteWebGL(IWorkspace workspace, string filePath, bool selectedOnly = false, Color? pageBackgroundColor = null, string htmlTemplate = null) : this(workspace.Document, filePath, selectedOnly, pageBackgroundColor, htmlTemplate) { }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="document">Active <see cref="Document"/> <see cref="Document"/>.</param>
        /// <param name="filePath">File path where the document is to be written.</param>
        /// <param name="selectedOnly">Export only selected entities.</param>
        /// <param name="pageBackgroundColor">Backround color of HTML viewer.</param>
        /// <param name="htmlTemplate">HTML Template path.</param>
        public WriteWebGL(Document document, string filePath, bool selectedOnly = false, Color? pageBackgroundColor = null, string htmlTemplate = null) : this(new WriteParamsWithMaterials(document, selectedOnly), ControlData.DefaultMaterialShaded, filePath, pageBackgroundColor, htmlTemplate) { }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="workspace">Active <see cref="IWorkspace"/>.</param>
        /// <param name="stream">Stream where the document is to be written.</param>
        /// <param name="selectedOnly">Export only selected entities.</param>
        /// <param name="pageBackgroundColor">Backround color of HTML viewer.</param>
        /// <param name="htmlTemplate">HTML Template path.</param>
        public WriteWebGL(IWorkspace workspace, Stream stream, bool selectedOnly = false, Color? pageBackgroundColor = null, string htmlTemplate = null) : this(workspace.Document, stream, selectedOnly, pageBackgroundColor, htmlTemplate) { }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="document">Active <see cref="Document"/> <see cref="Document"/>.</param>
        /// <param name="stream">Stream where the document is to be written.</param>
        /// <param name="selectedOnly">Export only selected entities.</param>
        /// <param name="pageBackgroundColor">Backround color of HTML viewer.</param>
        /// <param name="htmlTemplate">HTML Template path.</param>
        public WriteWebGL(Document document, Stream stream, bool selectedOnly = false, Color? pageBackgroundColor = null, string htmlTemplate = null) : this(new WriteParamsWithMaterials(document, selectedOnly), ControlData.DefaultMaterialShaded, stream, pageBackgroundColor, htmlTemplate) { }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="workspace">Active <see cref="IWorkspace"/>.</param>
        /// <param name="filePath">File path where the document is to be written.</param>
        /// <param name="deviation">Mesh tessellation deviation.</param>
        /// <param name="selectedOnly">Export only selected entities.</param>
        /// <param name="pageBackgroundColor">Backround color of HTML viewer.</param>
        /// <param name="htmlTemplate">HTML Template path.</param>
        public WriteWebGL(IWorkspace workspace, string filePath, double deviation, bool selectedOnly = false, Color? pageBackgroundColor = null, string htmlTemplate = null) : this(workspace.Document, filePath, deviation, selectedOnly, pageBackgroundColor, htmlTemplate) { }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="document">Active <see cref="Document"/> <see cref="Document"/>.</param>
        /// <param name="filePath">File path where the document is to be written.</param>
        /// <param name="deviation">Mesh tessellation deviation.</param>
        /// <param name="selectedOnly">Export only selected entities.</param>
        /// <param name="pageBackgroundColor">Backround color of HTML viewer.</param>
        /// <param name="htmlTemplate">HTML Template path.</param>
        public WriteWebGL(Document document, string filePath, double deviation, bool selectedOnly = false, Color? pageBackgroundColor = null, string htmlTemplate = null) : this(new WriteParamsWithMaterials(document, selectedOnly), ControlData.DefaultMaterialShaded, filePath, deviation, pageBackgroundColor, htmlTemplate) { }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="workspace">Active <see cref="IWorkspace"/>.</param>
        /// <param name="stream">Stream where the document is to be written.</param>
        /// <param name="deviation">Mesh tessellation deviation.</param>        
        /// <param name="selectedOnly">Export only selected entities.</param>
        /// <param name="pageBackgroundColor">Backround color of HTML viewer.</param>
        /// <param name="htmlTemplate">HTML Template path.</param>
        public WriteWebGL(IWorkspace workspace, Stream stream, double deviation, bool selectedOnly = false, Color? pageBackgroundColor = null, string htmlTemplate = null) : this(workspace.Document, stream, deviation,  selectedOnly, pageBackgroundColor, htmlTemplate) { }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="document">Active <see cref="Document"/> <see cref="Document"/>.</param>
        /// <param name="stream">Stream where the document is to be written.</param>
        /// <param name="deviation">Mesh tessellation deviation.</param>        
        /// <param name="selectedOnly">Export only selected entities.</param>
        /// <param name="pageBackgroundColor">Backround color of HTML viewer.</param>
        /// <param name="htmlTemplate">HTML Template path.</param>
        public WriteWebGL(Document document, Stream stream, double deviation, bool selectedOnly = false, Color? pageBackgroundColor = null, string htmlTemplate = null) : this(new WriteParamsWithMaterials(document, selectedOnly), ControlData.DefaultMaterialShaded, stream, deviation, pageBackgroundColor, htmlTemplate) { }        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="writeParams">An write params instance.</param>
        /// <param name="defaultMaterial">Material to apply to entities with invalid material.</param>
        /// <param name="filePath">File path where the document is to be written.</param>
        /// <param name="pageBackgroundColor">Backround color of HTML viewer.</param>
        /// <param name="htmlTemplate">HTML Template path.</param>        
        public WriteWebGL(WriteParamsWithMaterials writeParams, Material defaultMaterial, string filePath, Color? pageBackgroundColor = null, string htmlTemplate = null) : base(writeParams, filePath)
        {
            InitlWriteWebgl(writeParams, defaultMaterial, 0, pageBackgroundColor, htmlTemplate);
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="writeParams">An write params instance.</param>
        /// <param name="defaultMaterial">Material to apply to entities with invalid material.</param>
        /// <param name="stream">Stream where the document is to be written.</param>
        /// <param name="pageBackgroundColor">Backround color of HTML viewer.</param>
        /// <param name="htmlTemplate">HTML Template path.</param>        
        public WriteWebGL(WriteParamsWithMaterials writeParams, Material defaultMaterial, Stream stream, Color? pageBackgroundColor = null, string htmlTemplate = null) : base(writeParams, stream)
        {
            InitlWriteWebgl(writeParams, defaultMaterial, 0, pageBackgroundColor, htmlTemplate);
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="writeParams">An write params instance.</param>
        /// <param name="defaultMaterial">Material to apply to entities with invalid material.</param>
        /// <param name="filePath">File path where the document is to be written.</param>
        /// <param name="deviation">Mesh tessellation deviation.</param>
        /// <param name="pageBackgroundColor">Backround color of HTML viewer.</param>    
        /// <param name="htmlTemplate">HTML Template path.</param>        
        public WriteWebGL(WriteParamsWithMaterials writeParams, Material defaultMaterial, string filePath, double deviation, Color? pageBackgroundColor = null, string htmlTemplate = null) : base(writeParams, filePath)
        {
            InitlWriteWebgl(writeParams, defaultMaterial, deviation, pageBackgroundColor, htmlTemplate);
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="writeParams">An write params instance.</param>
        /// <param name="defaultMaterial">Material to apply to entities with invalid material.</param>
        /// <param name="stream">Stream where the document is to be written.</param>
        /// <param name="deviation">Mesh tessellation deviation.</param>
        /// <param name="pageBackgroundColor">Backround color of HTML viewer.</param>
        /// <param name="htmlTemplate">HTML Template path.</param>                
        public WriteWebGL(WriteParamsWithMaterials writeParams, Material defaultMaterial, Stream stream, double deviation, Color? pageBackgroundColor = null, string htmlTemplate = null) : base(writeParams, stream)
        {
            InitlWriteWebgl(writeParams, defaultMaterial, deviation, pageBackgroundColor, htmlTemplate);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="entList">List of entities to save.</param>
        /// <param name="layerList">Layers Collection.</param>
        /// <param name="blockDict">Blocks Collection.</param>
        /// <param name="matDict">Materials Collection.</param>
        /// <param name="defaultMaterial">Material to apply to entities with invalid material.</param>
        /// <param name="filePath">File path where the document is to be written.</param>
        /// <param name="selectedOnly">Export only selected entities.</param>
        /// <param name="pageBackgroundColor">Backround color of HTML viewer.</param>    
        /// <param name="htmlTemplate">HTML Template path.</param>        
        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteWebGL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, IDictionary<string, Material> matDict, Material defaultMaterial, string filePath, bool selectedOnly = false, Color? pageBackgroundColor = null, string htmlTemplate = null) : base(entList, layerList, blockDict, filePath)
        {
            InitlWriteWebgl(matDict, defaultMaterial, selectedOnly, 0, pageBackgroundColor, htmlTemplate);
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="entList">List of entities to save.</param>
        /// <param name="layerList">Layers Collection.</param>
        /// <param name="blockDict">Blocks Collection.</param>
        /// <param name="matDict">Materials Collection.</param>
        /// <param name="defaultMaterial">Material to apply to entities with invalid material.</param>
        /// <param name="stream">Stream where the document is to be written.</param>
        /// <param name="selectedOnly">Export only selected entities.</param>
        /// <param name="pageBackgroundColor">Backround color of HTML viewer.</param>    
        /// <param name="htmlTemplate">HTML Template path.</param>        
        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteWebGL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, IDictionary<string, Material> matDict, Material defaultMaterial, Stream stream, bool selectedOnly = false, Color? pageBackgroundColor = null, string htmlTemplate = null) : base(entList, layerList, blockDict, stream)
        {
            InitlWriteWebgl(matDict, defaultMaterial, selectedOnly, 0, pageBackgroundColor, htmlTemplate);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="entList">List of entities to save.</param>
        /// <param name="layerList">Layer Collection.</param>
        /// <param name="blockDict">Blocks Collection.</param>
        /// <param name="matDict">Materials Collection.</param>
        /// <param name="defaultMaterial">Material to apply to entities with invalid material.</param>
        /// <param name="filePath">File path where the document is to be written.</param>
        /// <param name="deviation">Mesh tessellation deviation.</param>
        /// <param name="selectedOnly">Export only selected entities.</param>
        /// <param name="pageBackgroundColor">Backround color of HTML viewer.</param>    
        /// <param name="htmlTemplate">HTML Template path.</param>        
        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteWebGL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, IDictionary<string, Material> matDict, Material defaultMaterial, string filePath, double deviation, bool selectedOnly = false, Color? pageBackgroundColor = null, string htmlTemplate = null) : base(entList, layerList, blockDict, filePath)
        {
            InitlWriteWebgl(matDict, defaultMaterial, selectedOnly, deviation, pageBackgroundColor, htmlTemplate);
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="entList">List of entities to save.</param>
        /// <param name="layerList">Layer Collection.</param>
        /// <param name="blockDict">Blocks Collection.</param>
        /// <param name="matDict">Materials Collection.</param>
        /// <param name="defaultMaterial">Material to apply to entities with invalid material.</param>
        /// <param name="stream">Stream where the document is to be written.</param>
        /// <param name="deviation">Mesh tessellation deviation.</param>
        /// <param name="selectedOnly">Export only selected entities.</param>
        /// <param name="pageBackgroundColor">Backround color of HTML viewer.</param>        
        /// <param name="htmlTemplate">HTML Template path.</param>        
        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteWebGL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, IDictionary<string, Material> matDict, Material defaultMaterial, Stream stream, double deviation, bool selectedOnly = false, Color? pageBackgroundColor = null, string htmlTemplate = null) : base(entList, layerList, blockDict, stream)
        {
            InitlWriteWebgl(matDict, defaultMaterial, selectedOnly, deviation, pageBackgroundColor, htmlTemplate);
        }

        #endregion

        #region SupportedLinearUnitsType

        /// <summary>
        /// Gets the supported linear unit type.
        /// </summary>
        public static supportedLinearUnitsType SupportedLinearUnitsType
        {
            get { return supportedLinearUnitsType.Unitless; }
        }
        #endregion

        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            LicenseManager.LicenseKeyManager.Check();

            try
            {                
                DoWritingToFile(worker, doWorkEventArgs);
                UpdateProgressTo100(ComposingText, worker);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                log.AppendLine(message);
                throw new EyeshotException(message, ex);
            }
            finally
            {
                CloseStream();
            }
        }
        void DoWritingToFile( BackgroundWorker worker, DoWorkEventArgs e)
        {           
            string template = htmlTemplate;
            if (string.IsNullOrEmpty(template)) template = WebGLResources.GetSecondString();
            else
            {
                try
                {
                    template = File.ReadAllText(template);
                }
                catch (Exception ex)
                {
                    throw new ArgumentException(StringLookup.GetString(1159915098) + ex.Message);
                }
            }

            var stream = Stream ?? File.Open(FilePath, FileMode.Create, FileAccess.Write);
            TextWriter sw = new StreamWriter(stream, Encoding.ASCII);
            SetWriter(sw);

            int done = 0;
                        
            IList<Entity> ents = GetEntities();
            int numOfEnts = ents.Count;

            RegenParams parameters = new RegenParams(Deviation, blocks);
            parameters.SkipTexts = true;

            List<Entity> entsToRender = new List<Entity>();
            foreach (var e2 in ents)
            {
                if (e2 is Text) continue;

                switch (e2.RegenMode)
                {
                    case regenType.RegenAndCompile:
                        e2.Regen(parameters);
                        break;
                    default:
                        break;
                }

                entsToRender.Add(e2);
            }
                        
            Utility.GetBoundingBoxForZoomAll(entsToRender, layers, out Point3D boxMin, out Point3D boxMax, out bool isEmpty);
            if (numOfEnts == 0 | isEmpty)
            {
                log.AppendLine(StringLookup.GetString(1159915122));
                return;
            }
            
            Point3D boxCenter = Point3D.MidPoint(boxMin, boxMax);
            Size3D boxSize = new Size3D(boxMin, boxMax);

            double rescaleFactor = MeshExporter.DefaultBoxSize.Diagonal / boxSize.Diagonal;

            Transformation transf = new Rotation(Utility.DegToRad(-90), Vector3D.AxisY, Point3D.Origin) *
                                    new Rotation(Utility.DegToRad(-90), Vector3D.AxisX, Point3D.Origin) *
                                    new Scaling(rescaleFactor, rescaleFactor, rescaleFactor) *
                                    new Translation(-boxCenter.X, -boxCenter.Y, -boxCenter.Z);
            
            StringBuilder entStr = new StringBuilder();
            string edition = LicenseManager.CheckLicensing(out _, out _, true, true);
            entStr.Append(string.Format(StringLookup.GetString(1159915170), edition));
            var context = new RenderContext(entStr, transf, layers, matDict, defaultMaterial, Deviation, Angle, blocks);
                        
            var defaultAttributes = (GfxAttributesRendered)context.Attributes.Clone();

            for (int i = 0; i < numOfEnts; i++)
            {
                var ent = ents[i];

                if (ent is Mesh mesh)
                {
                    if (mesh.Normals == null || mesh.Normals.Length == 0)                    
                        mesh.Regen(Deviation);
                    
                }

                if (IsVisible(ent, out Layer cacheLayer))
                {
                    context.Attributes.Assign(defaultAttributes);

                    if (cacheLayer != null)
                        context.Attributes.Propagate(ent, cacheLayer, matDict);

                    try
                    {
                        entStr.Append(Environment.NewLine);
                        ent.Write(context);
                    }
                    catch (Exception ex)
                    {
                        log.AppendLine(ex.Message);                        
                    }

                }
                if (!UpdateProgressAndCheckCancelled(++done, numOfEnts, ComposingText, worker, e)) return;
            }

            UpdateProgressTo100(ComposingText, worker);
            
            string outFile = template.Replace(StringLookup.GetString(1159915227), WebGLResources.GetFirstString()).Replace(StringLookup.GetString(1159915257), entStr.ToString());
            
            if (pageBackgroundColor != null)
            {
                Color pageBackgroundColorValue = pageBackgroundColor.Value;
                if (!pageBackgroundColorValue.IsEmpty)
                {
                    outFile = outFile.Replace(StringLookup.GetString(1159914776), StringLookup.GetString(1159914796) + GetColorHexValueWithPrefix(pageBackgroundColor.Value) + StringLookup.GetString(1159788891));
                }
            }                                    

            sw.Write(outFile);
        }
        
        string GetColorHexValueWithPrefix(System.Drawing.Color color)
        {
            return "#" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }

        #region DW.WriteFile private members
                
        Material defaultMaterial;
        Color? pageBackgroundColor;

        #endregion        

        private void InitlWriteWebgl(IDictionary<string, Material> matDict, Material defaultMaterial, bool selectedOnly, double deviation, Color? pageBackgroundColor, string htmlTemplate)
        {
            MaterialKeyedCollection tempList = new MaterialKeyedCollection();
            foreach (KeyValuePair<string, Material> pair in matDict)
                tempList.Add(pair.Value);

            this.selectedOnly = selectedOnly;
            InitlWriteWebgl(tempList, defaultMaterial, deviation, pageBackgroundColor, htmlTemplate);
        }
        private void InitlWriteWebgl(WriteParamsWithMaterials writeParams, Material defaultMaterial, double deviation, Color? pageBackgroundColor, string htmlTemplate)
        {
            InitlWriteWebgl(writeParams.Materials, defaultMaterial, deviation, pageBackgroundColor, htmlTemplate);
        }
        private void InitlWriteWebgl(MaterialKeyedCollection matDict, Material defaultMaterial, double deviation, Color? pageBackgroundColor,  string htmlTemplate)
        {

            #region Initialize WriteWebGL
            
            this.Deviation = deviation;           
            this.defaultMaterial = defaultMaterial;

            this.matDict = new MaterialKeyedCollection(matDict);

            this.pageBackgroundColor = pageBackgroundColor;
            this.htmlTemplate = htmlTemplate;
                        
            NormalizeMaterials(ref this.matDict);


            #endregion
        }
    }
}
