/*
 * Exports a model's visible entities as one HTML text by filling placeholders in a template with a
 * generated scene string. The constructors only record the materials, default material,
 * tessellation deviation, optional body colour and template path; each initializeWebGL overload
 * ends in the MaterialKeyedCollection one. DoWork runs the export on a BackgroundWorker, and
 * exportToWebGL does the work: it loads the template, regenerates the entities, fits them into a
 * standard-size box at the origin, serializes each visible entity's geometry through
 * ExportTraversalParams, and writes the finished text in one call at the end. DoWork closes the
 * output stream in a finally block, so it is closed whether the export finishes, is cancelled or
 * fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// Writer that turns entities, layers, blocks and materials into a self-contained HTML page,
    /// with progress reporting and cancellation taken from WriteFileAsync.
    /// </summary>
    public class WriteWebGL : WriteFileAsync
    {
        /// <summary>
        /// Passed to ExportTraversalParams as its DefaultMaterial.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Material defaultMaterial;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private MaterialKeyedCollection materials;
        /// <summary>
        /// Path of a template file read in exportToWebGL; null or empty selects the built-in
        /// template from ImageResources2.GetString02().
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string htmlTemplate;
        /// <summary>
        /// Page background colour; null or Color.Empty leaves the template's
        /// Constants.EmbeddedStyle placeholder untouched.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? htmlBodyColorDef;

        /// <summary>
        /// Overloads without a deviation argument pass 0 as the Deviation used for regeneration and
        /// serialization.
        /// </summary>
        public WriteWebGL(WriteParamsWithMaterials writeParams,
            Material defaultMaterial,
            string fileName,
            Color? htmlBodyColor = null,
            string htmlTemplate = null)
            : base(writeParams, fileName)
        {
            initializeWebGL(
                writeParams,
                defaultMaterial,
                0,
                htmlBodyColor,
                htmlTemplate);
        }
        public WriteWebGL(WriteParamsWithMaterials writeParams,
            Material defaultMaterial,
            Stream stream,
            Color? htmlBodyColor = null,
            string htmlTemplate = null)
            : base(writeParams, stream)
        {
            initializeWebGL(
                writeParams,
                defaultMaterial,
                0,
                htmlBodyColor,
                htmlTemplate);
        }

        public WriteWebGL(WriteParamsWithMaterials writeParams,
            Material defaultMaterial,
            string fileName,
            double deviation,
            Color? htmlBodyColor = null,
            string htmlTemplate = null)
            : base(writeParams, fileName)
        {
            initializeWebGL(
                writeParams,
                defaultMaterial,
                deviation,
                htmlBodyColor,
                htmlTemplate);
        }
        public WriteWebGL(WriteParamsWithMaterials writeParams,
            Material defaultMaterial,
            Stream stream,
            double deviation,
            Color? htmlBodyColor = null,
            string htmlTemplate = null)
            : base(writeParams, stream)
        {
            initializeWebGL(
                writeParams,
                defaultMaterial,
                deviation,
                htmlBodyColor,
                htmlTemplate);
        }

        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteWebGL(Environment environment,
            string fileName,
            bool selectedOnly = false,
            Color? htmlBodyColor = null,
            string htmlTemplate = null)
            : base(environment, fileName, selectedOnly)
        {
            initializeWebGL(environment, 0, htmlBodyColor, htmlTemplate);
        }
        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteWebGL(Environment environment,
            Stream stream,
            bool selectedOnly = false,
            Color? htmlBodyColor = null,
            string htmlTemplate = null)
            : base(environment, stream, selectedOnly)
        {
            initializeWebGL(environment, 0, htmlBodyColor, htmlTemplate);
        }

        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteWebGL(Environment environment,
            string fileName,
            double deviation,
            bool selectedOnly = false,
            Color? htmlBodyColor = null,
            string htmlTemplate = null)
            : base(environment, fileName, selectedOnly)
        {
            initializeWebGL(environment, deviation, htmlBodyColor, htmlTemplate);
        }
        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteWebGL(Environment environment,
            Stream stream,
            double deviation,
            bool selectedOnly = false,
            Color? htmlBodyColor = null,
            string htmlTemplate = null)
            : base(environment, stream, selectedOnly)
        {
            initializeWebGL(environment, deviation, htmlBodyColor, htmlTemplate);
        }

        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteWebGL(IList<Entity> entList,
            IEnumerable<Layer> layerList,
            IDictionary<string, Block> blockDict,
            IDictionary<string, Material> matDict,
            Material defaultMaterial,
            string fileName,
            bool selectedOnly = false,
            Color? htmlBodyColor = null,
            string htmlTemplate = null)
            : base(entList, layerList, blockDict, fileName)
        {
            initializeWebGL(matDict, defaultMaterial, selectedOnly, 0, htmlBodyColor, htmlTemplate);
        }
        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteWebGL(IList<Entity> entList,
            IEnumerable<Layer> layerList,
            IDictionary<string, Block> blockDict,
            IDictionary<string, Material> matDict,
            Material defaultMaterial,
            Stream stream,
            bool selectedOnly = false,
            Color? htmlBodyColor = null,
            string htmlTemplate = null)
            : base(entList, layerList, blockDict, stream)
        {
            initializeWebGL(matDict, defaultMaterial, selectedOnly, 0, htmlBodyColor, htmlTemplate);
        }

        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteWebGL(IList<Entity> entList,
            IEnumerable<Layer> layerList,
            IDictionary<string, Block> blockDict,
            IDictionary<string, Material> matDict,
            Material defaultMaterial,
            string fileName,
            double deviation,
            bool selectedOnly = false,
            Color? htmlBodyColor = null,
            string htmlTemplate = null)
            : base(entList, layerList, blockDict, fileName)
        {
            initializeWebGL(matDict, defaultMaterial, selectedOnly, deviation, htmlBodyColor, htmlTemplate);
        }
        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteWebGL(IList<Entity> entList,
            IEnumerable<Layer> layerList,
            IDictionary<string, Block> blockDict,
            IDictionary<string, Material> matDict,
            Material defaultMaterial,
            Stream stream,
            double deviation,
            bool selectedOnly = false,
            Color? htmlBodyColor = null,
            string htmlTemplate = null)
            : base(entList, layerList, blockDict, stream)
        {
            initializeWebGL(matDict, defaultMaterial, selectedOnly, deviation, htmlBodyColor, htmlTemplate);
        }

        /// <summary>
        /// Used by the legacy list-based constructors. The dictionary keys are ignored and only the
        /// Material values are added. This is also the only path that sets selectedOnly here; the
        /// Environment overloads leave it to the base constructor.
        /// </summary>
        private void initializeWebGL(IDictionary<string, Material> matDict,
            Material defaultMat,
            bool selectedOnly,
            double deviation,
            Color? htmlBodyColor,
            string templatePath)
        {
            MaterialKeyedCollection materials = new MaterialKeyedCollection();
            foreach (KeyValuePair<string, Material> item in matDict)
                materials.Add(item.Value);
            this.selectedOnly = selectedOnly;
            initializeWebGL(materials, defaultMat, deviation, htmlBodyColor, templatePath);
        }

        private void initializeWebGL(Environment environment,
            double deviation,
            Color? htmlBodyColor,
            string templatePath)
        {
            initializeWebGL(environment.Materials2, environment.GetDefaultMaterial(), deviation, htmlBodyColor, templatePath);
        }

        private void initializeWebGL(WriteParamsWithMaterials writeParams,
            Material defaultMat,
            double deviation,
            Color? htmlBodyColor,
            string templatePath)
        {
            initializeWebGL(writeParams.Materials, defaultMat, deviation, htmlBodyColor, templatePath);
        }

        /// <summary>
        /// Builds a new MaterialKeyedCollection from matColl instead of keeping the caller's
        /// instance, and stores the remaining settings for exportToWebGL.
        /// </summary>
        private void initializeWebGL(MaterialKeyedCollection matColl,
            Material defaultMat,
            double deviation,
            Color? htmlBodyColor,
            string templatePath)
        {
            Deviation = deviation;
            defaultMaterial = defaultMat;
            materials = new MaterialKeyedCollection(matColl);
            htmlBodyColorDef = htmlBodyColor;
            htmlTemplate = templatePath;
        }

        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            // Records the call before any output is produced.
            EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "", null);
            try
            {
                exportToWebGL(worker, doWorkEventArgs);
                // This also runs when exportToWebGL returned early because nothing was visible or
                // the user cancelled.
                UpdateProgressTo100(ComposingText, worker);
            }
            catch (Exception ex)
            {
                log.AppendLine(ex.Message);
                // The original exception is logged and replaced by an EyeshotException that
                // carries only its message, so the stack trace and type are not passed on.
                throw new EyeshotException(ex.Message);
            }
            finally
            {
                // Closes the writer set by SetWriter in exportToWebGL, including after a cancel or
                // an early return.
                CloseStream();
            }
        }

        private void exportToWebGL(BackgroundWorker worker,
            DoWorkEventArgs doWorkEventArgs)
        {
            string content = htmlTemplate;

            // The template is resolved before the output stream is opened, so a bad template path
            // throws before any file is created or truncated.
            if (string.IsNullOrEmpty(content))
                content = ImageResources2.GetString02();
            else
            {
                try
                {
                    content = File.ReadAllText(content);
                }
                catch (Exception ex)
                {
                    // Any read failure, such as a missing file or denied access, is reported as an
                    // ArgumentException whose message starts with the resource prefix.
                    throw new ArgumentException(WriteWebGLResource.Exception + ex.Message);
                }
            }

            // A supplied Stream takes priority; otherwise FileName is created or truncated. ASCII
            // encoding turns any non-ASCII character in the template or the scene into '?'.
            TextWriter stream = new StreamWriter(Stream ?? File.Open(FileName, FileMode.Create, FileAccess.Write), Encoding.ASCII);
            SetWriter(stream);

            int count = 0;

            IList<Entity> entList = GetEntities();
            int entCount = entList.Count;

            // Text entities are skipped here and SkipTexts is set; Blocks lets block references
            // regenerate against this export's block collection.
            RegenParams regenParams = new RegenParams(this.Deviation, null);
            regenParams.SkipTexts = true;
            regenParams.Blocks = blocks;

            List<Entity> regeneratedEntities = new List<Entity>();

            foreach (Entity ent in entList)
            {
                if (ent is Text)
                    continue;

                // Only entities flagged RegenAndCompile are regenerated. All non-Text entities are
                // kept for the bounds computation, whatever their flag.
                if (ent.RegenMode == regenType.RegenAndCompile)
                    ent.Regen(regenParams);

                regeneratedEntities.Add(ent);
            }

            // Center model to 0,0,0 and scale
            Point3D min;
            Point3D max;
            bool someEntityIsInvisible;

            UtilityEx.GetVisibleBounds(regeneratedEntities, layers, out min, out max, out someEntityIsInvisible);
            // Returns after logging, before anything is written to the stream, so the output is
            // left empty.
            if (entCount == 0 || someEntityIsInvisible)
            {
                log.AppendLine(WriteWebGLResource.ThereAreNoVisibleEntities);
                return;
            }
            // Worked example: bounds (0,0,0)–(10,20,20) give setZero (5,10,10) and a diagonal of
            // 30, so scale = Constants.DefaultSize.Diagonal / 30.
            Point3D setZero = Point3D.MidPoint(min, max);
            Size3D sz = new Size3D(min, max);
            double scale = Constants.DefaultSize.Diagonal / sz.Diagonal;
            // Read right to left, the translation moves the bounds midpoint to the origin, then
            // the model is scaled uniformly, then rotated −90° about X and −90° about Y.
            Transformation transformation = new Rotation(Utility.DegToRad(-90), Vector3D.AxisY, Point3D.Origin) *
            new Rotation(Utility.DegToRad(-90), Vector3D.AxisX, Point3D.Origin) *
            new Scaling(scale, scale, scale) *
            new Translation(-setZero.X, -setZero.Y, -setZero.Z);

            StringBuilder HTMLScene = new StringBuilder();

            // The scene string starts with a comment holding the build version, even when no
            // entity is added later.
            HTMLScene.Append(string.Format(WriteWebGLResource.JsonComment,
                Environment.BuildVersionText(true, true)));

            ExportTraversalParams compiler = new ExportTraversalParams(HTMLScene,
                transformation, layers, materials, Deviation, Angle, blocks, new Dictionary<Material, int>()) { DefaultMaterial = defaultMaterial };
            Environment.GfxAttributesRendered gfxAttr = (Environment.GfxAttributesRendered)compiler.attributes.Clone();

            // With no layers, no entity is serialized and the Scene placeholder gets only the
            // header comment.
            if (layers.Count > 0)
            {
                for (int i = 0; i < entCount; i++)
                {
                    Entity ent = entList[i];

                    // Meshes without normals are regenerated before the visibility and selection
                    // checks, so hidden or unselected meshes are regenerated too.
                    if (ent is devDept.Eyeshot.Entities.Mesh curMesh && (curMesh.Normals == null || curMesh.Normals.Length == 0))
                        curMesh.Regen(Deviation);

                    if (ent.Visible)
                    {
                        if (selectedOnly && !ent.Selected)
                            continue;

                        // Entities whose layer name is not in layers are skipped, the same as
                        // entities on hidden layers.
                        if (layers.TryGetValue(ent.LayerName, out Layer layer) && layer.Visible)
                        {
                            compiler.attributes.Assign(gfxAttr);
                            compiler.attributes.ApplyEntityColor(ent, layer, materials);

                            try
                            {
                                // Each entity's geometry begins on a new line of the scene text.
                                HTMLScene.Append(System.Environment.NewLine);
                                ent.SerializeGeometry(compiler);
                            }
                            catch (Exception ex)
                            {
                                // A failure in one entity is logged and the loop continues with
                                // the next.
                                log.AppendLine(ex.Message);
                            }
                        }
                    }

                    // Progress counts every entity, including skipped ones. On cancel the method
                    // returns before the stream is written.
                    if (!UpdateProgressAndCheckCancelled(++count, entCount, ComposingText, worker, doWorkEventArgs))
                        return;
                }

                UpdateProgressTo100(ComposingText, worker);
            }
            // The Constants.Script placeholder gets the string from ImageResources2.GetString01()
            // and the Constants.Scene placeholder gets the generated scene; each Replace changes
            // every occurrence.
            string sceneContent = content.Replace(Constants.Script, ImageResources2.GetString01()).Replace(Constants.Scene, HTMLScene.ToString());

            if (htmlBodyColorDef != null)
            {
                // The whole Constants.EmbeddedStyle placeholder is replaced by a body style built
                // from the start and end constants around the colour.
                if (!htmlBodyColorDef.Value.IsEmpty)
                    sceneContent = sceneContent.Replace(Constants.EmbeddedStyle, Constants.EmbeddedStyleStartBody + ToHTMLColor((Color)htmlBodyColorDef)+ Constants.EmbeddedStyleEndBody);
            }

            // The page is written in one call; the writer is flushed and closed by CloseStream in
            // DoWork.
            stream.Write(sceneContent);
        }

        /// <summary>
        /// Alpha is dropped; for example R=255, G=128, B=0 gives "#FF8000".
        /// </summary>
        private string ToHTMLColor(Color c)
        {
            return "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
        }

        /// <summary>
        /// Reports meters as the only supported linear unit type.
        /// </summary>
        public static supportedLinearUnitsType SupportedLinearUnitsType
        {
            get { return supportedLinearUnitsType.Meters; }
        }
    }
}
